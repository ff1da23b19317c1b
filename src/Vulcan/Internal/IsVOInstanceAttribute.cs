/*
 * Field attribute with no data; only its presence carries information.
 */
using System;

namespace Vulcan.Internal
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class IsVOInstanceAttribute : Attribute
	{
		public IsVOInstanceAttribute()
		{
		}
	}
}
