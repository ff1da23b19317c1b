using System;

namespace Vulcan.Internal
{
	// CFUnavailableAttribute indicates a function isn't supported by the Compact Framework.
	[AttributeUsage (AttributeTargets.Method)] 
	public sealed class CFUnavailableAttribute : Attribute
	{
		public CFUnavailableAttribute()
		{
		}	
	}
}
