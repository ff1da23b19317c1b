using System.Diagnostics;
using System.Runtime.InteropServices;
using Vulcan;

namespace Codeblocks
{
	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
	internal sealed class BreakBlockOne : Codeblock
	{
		private __Usual BreakWith(__Usual o)
		{
			return VulcanRTFuncs.Functions._Break(o);
		}

		public override __Usual Eval(params __Usual[] a)
		{
			BreakBlockOne block = this;
			return block.BreakWith(Codeblock._BlockArg(a, 0));
		}

		[DebuggerNonUserCode]
		internal BreakBlockOne()
			: base(1)
		{
		}
	}

	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
	internal sealed class BreakBlockTwo : Codeblock
	{
		private __Usual BreakWith(__Usual o)
		{
			return VulcanRTFuncs.Functions._Break(o);
		}

		public override __Usual Eval(params __Usual[] a)
		{
			BreakBlockTwo block = this;
			return block.BreakWith(Codeblock._BlockArg(a, 0));
		}

		[DebuggerNonUserCode]
		internal BreakBlockTwo()
			: base(1)
		{
		}
	}

	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
	internal sealed class BreakBlockThree : Codeblock
	{
		private __Usual BreakWith(__Usual o)
		{
			return VulcanRTFuncs.Functions._Break(o);
		}

		public override __Usual Eval(params __Usual[] a)
		{
			BreakBlockThree block = this;
			return block.BreakWith(Codeblock._BlockArg(a, 0));
		}

		[DebuggerNonUserCode]
		internal BreakBlockThree()
			: base(1)
		{
		}
	}
}
