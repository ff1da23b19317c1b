// Macro compilation through the runtime's public functions (issue 5).
using Vulcan;
using VulcanRTFuncs;
using Xunit;

namespace BrateRa.Tests
{
	public class MacroTests
	{
		[Fact]
		public void EvaluateCallsRuntimeFunctions()
		{
			// Macro text uses single-quoted strings, and calls to runtime functions in it resolve
			// at evaluation.
			Assert.Equal("ABCx", (string)Functions.Evaluate("Upper('abc') + 'x'"));
			Assert.Equal("U", Functions.ValType(Functions.Evaluate("NIL")));
			Assert.Equal(3u, Functions.ALen((__Array)Functions.Evaluate("{1, 'two', .T.}")));
			Assert.Throws<Error>(() => Functions.Evaluate("NoSuchFunc(1)"));
		}

		[Fact]
		public void MCompiledCodeblockTakesArguments()
		{
			Codeblock cb = Functions.MCompile("{|a, b| a * b}");
			// Block parameters bind in order, a = 6 and b = 7.
			Assert.Equal(42, (int)Functions.Eval(cb, 6, 7));
		}

		[Fact]
		public void MExecRunsCompiledExpression()
		{
			Assert.Equal(5, (int)Functions.MExec(Functions.MCompile("2 + 3")));
			Assert.Equal("U", Functions.ValType(Functions.MExec(Functions.MCompile("NIL"))));
		}

		[Fact]
		public void EvaluateOfBadSyntaxRaisesRuntimeError()
		{
			Error e = Assert.Throws<Error>(() => Functions.Evaluate("1 +"));
			// A syntax error raises an Error with GenCode 1 from both Evaluate and MCompile, while
			// Type reports "UE" instead of throwing.
			Assert.Equal(1u, e.GenCode);
			Assert.StartsWith("VN", e.Description);
			Assert.Equal(1u, Assert.Throws<Error>(() => Functions.MCompile("1 +")).GenCode);
			Assert.Equal("UE", Functions.Type("1 +"));
		}

		[Fact]
		public void FieldBlockAndTextFilterWorkOnAnOpenTable()
		{
			string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "brmc" + System.Guid.NewGuid().ToString("N"));
			System.IO.Directory.CreateDirectory(dir);
			string file = System.IO.Path.Combine(dir, "names");
			try {
				Assert.True(Functions.DBCreate(file, new __Array(new __Usual[] { new __Array(new __Usual[] { "NAME", "C", 10, 0 }) })));
				Assert.True(Functions.DBUseArea(true, __Usual._NIL, file));
				foreach (string name in new[] { "Anna", "Bert", "Carl" }) {
					Functions.DBAppend();
					Functions.FieldPut(1, name);
				}
				Functions.DBGoTop();
				Codeblock cb = Functions.FieldBlock("NAME");
				Assert.Equal("Anna", ((string)Functions.Eval(cb)).Trim());
				// Called with an argument, the field block assigns to the field of the current
				// record; without one, it reads it.
				Functions.Eval(cb, "Abel");
				Assert.Equal("Abel", ((string)Functions.FieldGet(1)).Trim());
				// Only the text is given, so the runtime compiles the filter itself. The =
				// comparison matches "B" against Bert's longer value, and Bert is the only record
				// left visible.
				Assert.True(Functions.DBSetFilter(__Usual._NIL, "NAME = 'B'"));
				Functions.DBGoTop();
				Assert.Equal("Bert", ((string)Functions.FieldGet(1)).Trim());
				Functions.DBSkip(1);
				Assert.True(Functions.VODBEof());
			}
			finally {
				Functions.DBCloseAll();
				System.IO.Directory.Delete(dir, true);
			}
		}
	}
}
