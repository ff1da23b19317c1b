/*
 * Assembly attribute that stores one namespace string from its constructor and returns it
 * unchanged through Namespace.
 */
using System;

namespace Vulcan
{
	[AttributeUsage(AttributeTargets.Assembly)]
	public sealed class VulcanImplicitNamespaceAttribute: System.Attribute
	{
		private string _namespace;
		
		public VulcanImplicitNamespaceAttribute(string Namespace)
		{
			_namespace = Namespace;	
		}
		
		public string Namespace{ get{return (_namespace);} }
		
	}
}
