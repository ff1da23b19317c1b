using System;

namespace Vulcan.Internal
{
	// VOStructAttribute indicates the real size of a struct
	//
	[AttributeUsage (AttributeTargets.Struct)] 
	public sealed class VOStructAttribute : Attribute
	{
		public int size;
		public int largestMemberSize;
		
		public VOStructAttribute(int _size, int _largestMemberSize) {size = _size; largestMemberSize = _largestMemberSize;}
	}
}
