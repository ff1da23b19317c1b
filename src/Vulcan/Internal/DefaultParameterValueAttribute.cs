/*
 * Parameter attribute that holds an object value and an integer flag, both set by the constructor
 * and exposed read-only.
 */
using System;

namespace Vulcan.Internal
{
	[AttributeUsage(AttributeTargets.Parameter)]
	public sealed class DefaultParameterValueAttribute : Attribute
	{
		private object _value;
		private int _flag;
		
		public DefaultParameterValueAttribute(object value, int flag)
		{
			_value = value;
			_flag= flag;
		}
		
		public object Value{ get{ return _value;} }


		public int Flag{get{ return _flag;} }
	}
}
