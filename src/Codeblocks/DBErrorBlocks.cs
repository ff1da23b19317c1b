/*
 * Defines three one-argument code blocks whose Eval passes its first argument to the runtime's
 * _Break and returns whatever that call gives back. The classes have identical bodies and differ
 * only in name.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using Vulcan;

namespace Codeblocks
{
	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
	internal sealed class DBTotalErrorBlock : Codeblock
	{
		private __Usual BreakWith(__Usual o)
		{
			return VulcanRTFuncs.Functions._Break(o);
		}

		/// <summary>
		/// Only argument 0 is read, through _BlockArg. Any further arguments are ignored.
		/// </summary>
		public override __Usual Eval(params __Usual[] a)
		{
			return this.BreakWith(Codeblock._BlockArg(a, 0));
		}

		[DebuggerNonUserCode]
		internal DBTotalErrorBlock()
			: base(1)
		{
		}
	}

	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
	internal sealed class BreakBlock : Codeblock
	{
		private __Usual BreakWith(__Usual o)
		{
			return VulcanRTFuncs.Functions._Break(o);
		}

		public override __Usual Eval(params __Usual[] a)
		{
			return this.BreakWith(Codeblock._BlockArg(a, 0));
		}

		[DebuggerNonUserCode]
		internal BreakBlock()
			: base(1)
		{
		}
	}

	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
	internal sealed class DBCreateErrorBlock : Codeblock
	{
		private __Usual BreakWith(__Usual o)
		{
			return VulcanRTFuncs.Functions._Break(o);
		}

		public override __Usual Eval(params __Usual[] a)
		{
			return this.BreakWith(Codeblock._BlockArg(a, 0));
		}

		[DebuggerNonUserCode]
		internal DBCreateErrorBlock()
			: base(1)
		{
		}
	}
}
