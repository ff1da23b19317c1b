// Macro compilation through the runtime's public functions (issue 5).
using Vulcan;
using VulcanRTFuncs;
using Xunit;

namespace BrateRa.Tests
{
	public class MacroTests
	{
		[Fact]
		public void EvaluateKeepsOperatorPrecedence()
		{
			Assert.Equal(7, (int)Functions.Evaluate("1+2*3"));
		}

		[Fact]
		public void EvaluateCallsRuntimeFunctions()
		{
			Assert.Equal("ABCx", (string)Functions.Evaluate("Upper('abc') + 'x'"));
		}

		[Fact]
		public void MCompiledCodeblockTakesArguments()
		{
			Codeblock cb = Functions.MCompile("{|a, b| a * b}");
			Assert.Equal(42, (int)Functions.Eval(cb, 6, 7));
		}

		[Fact]
		public void MExecRunsCompiledExpression()
		{
			Assert.Equal(5, (int)Functions.MExec(Functions.MCompile("2 + 3")));
		}

		[Fact]
		public void EvaluateOfBadSyntaxRaisesRuntimeError()
		{
			Error e = Assert.Throws<Error>(() => Functions.Evaluate("1 +"));
			Assert.Equal(1u, e.GenCode);
		}
	}
}
