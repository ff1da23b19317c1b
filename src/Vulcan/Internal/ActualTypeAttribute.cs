/*
 * Parameter attribute that holds a Type given to its constructor and returns it from value.
 */
using System;

namespace Vulcan.Internal
{
	[AttributeUsage(AttributeTargets.Parameter)]
	public sealed class ActualTypeAttribute: Attribute
	{
		private Type _value;
		
		public ActualTypeAttribute(Type t)
		{
			_value = t;
		}
		
		public Type value{ get{return(_value); } }
		
	}
}
