/*
 * Assembly attribute that stores the version string given to its constructor and returns it from
 * version.
 */
using System;

namespace Vulcan.Internal
{
	[AttributeUsage (AttributeTargets.Assembly)] 
	public sealed class VulcanCompilerVersionAttribute : Attribute
	{
		private string _version;
		
		public VulcanCompilerVersionAttribute(string version){_version = version;}
		
		public string version{ get{ return _version;} }	
	}
}
