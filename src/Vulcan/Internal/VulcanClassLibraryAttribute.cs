/*
 * Assembly attribute that carries two strings, a global class name and a default namespace. The
 * constructor sets both once, and read-only properties return them unchanged.
 */
using System;

namespace Vulcan.Internal
{
	[AttributeUsage(AttributeTargets.Assembly)]
	public class VulcanClassLibraryAttribute : Attribute
	{
		private string _globalClassName;
		private string _defaultNamespace;
		
		public VulcanClassLibraryAttribute(string globalClassName, string defaultNamespace)
		{
			_globalClassName = globalClassName;
			_defaultNamespace = defaultNamespace;
		}
		
		public string globalClassName{get { return _globalClassName; } }
		
		public string defaultNamespace{get { return _defaultNamespace; } }
		
	}
}
