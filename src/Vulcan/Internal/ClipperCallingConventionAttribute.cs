/*
 * Method attribute that keeps the parameter names given to its constructor and returns that same
 * array from ParameterNames.
 */
using System;

namespace Vulcan.Internal
{
	[AttributeUsage (AttributeTargets.Method)] 
	public sealed class ClipperCallingConventionAttribute :  Attribute
	{
		private string[] _parameterNames;
		
		public ClipperCallingConventionAttribute(params string[] parameterNames){ _parameterNames = parameterNames; }	
	
		public string[] ParameterNames{ get{ return _parameterNames;} }
	}
}
