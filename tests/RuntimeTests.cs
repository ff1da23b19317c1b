// The runtime's job groups under Mono (issue 7): one test a group, through the public functions.
using System;
using System.IO;
using Vulcan;
using Vulcan.Runtime;
using VulcanRTFuncs;
using Xunit;
using F = VulcanRTFuncs.Functions;

[assembly: Vulcan.Internal.VulcanClassLibrary("BrateRa.Tests.RtPerson", "BrateRa.Tests")]

namespace BrateRa.Tests
{
	/// <summary>
	/// Registered by the assembly attribute above, so CreateInstance can find it by its full name.
	/// </summary>
	public class RtPerson
	{
		public string Name = "Ann";
		public int Age;
		public string Greet(string c) => c + " " + Name;
	}

	/// <summary>
	/// Codeblock that hands its arguments array to the given function; the number is passed on to
	/// the base constructor.
	/// </summary>
	class RtBlock : Codeblock
	{
		readonly Func<__Usual[], __Usual> f;
		public RtBlock(int n, Func<__Usual[], __Usual> f) : base(n) { this.f = f; }
		public override __Usual Eval(params __Usual[] args) => f(args);
	}

	[Collection("runtime state")]
	public class RuntimeTests
	{
		static __Usual U(object o) => __Usual.op_Implicit(o);

		[Fact]
		public void UsualValuesComputeCompareAndConvert()
		{
			// Dividing the integers 7 and 2 yields the numeric 3.5, not an integer quotient.
			__Usual q = (__Usual)7 / (__Usual)2;
			Assert.Equal("N", F.ValType(q));
			Assert.Equal(3.5, (double)q);
			Assert.True((__Usual)3 < (__Usual)4.5);
			Assert.Equal("C", F.ValType("x"));
			Assert.Equal("L", F.ValType(true));
			Assert.Equal("U", F.ValType(__Usual._NIL));
			Assert.Equal("D", F.ValType(DateTime.Today));
			// The complement keeps all 64 bits: ~0x100000000 is -0x100000001, that is -4294967297.
			Assert.Equal(-4294967297L, (long)~(__Usual)0x100000000L);
			Assert.Equal("O", F.ValType(F.EmptyUsual(6)));
		}

		[Fact]
		public void ArraysGrowShrinkSearchSortAndCopy()
		{
			__Array a = F.ArrayNew(2);
			F.AAdd(a, 5); F.AAdd(a, 3); F.AAdd(a, 4);
			Assert.Equal(5u, F.ALen(a));
			// ADel shifts later elements left and puts NIL at the end without shrinking. [NIL,
			// NIL, 5, 3, 4] becomes [5, 3, 4, NIL, NIL] after two deletes, and ASize 3 leaves [5,
			// 3, 4].
			F.ADel(a, 1); F.ADel(a, 1);
			F.ASize(a, 3);
			Assert.Equal(2u, F.AScan(a, 3));
			F.ASize(a, 4);
			// AIns at 1 shifts right and drops the last element: [5, 3, 4, NIL] becomes [NIL, 5,
			// 3, 4], then [1, 5, 3, 4].
			F.AIns(a, 1); a[0] = 1;
			F.ASort(a);
			Assert.Equal(new[] { 1, 3, 4, 5 }, new[] { (int)a[0], (int)a[1], (int)a[2], (int)a[3] });
			// The block returns true when its first argument should come first, so this sort is
			// descending: [5, 4, 3, 1], whose sum is 13.
			F.ASort(a, __Usual._NIL, __Usual._NIL, U(new RtBlock(2, x => (int)x[0] > (int)x[1])));
			Assert.Equal(5, (int)a[0]);
			int sum = 0;
			F.AEval(a, new RtBlock(1, x => sum += (int)x[0]));
			Assert.Equal(13, sum);
			__Array c = F.AClone(a), t = F.ArrayNew(4);
			a[0] = 9;
			Assert.Equal(5, (int)c[0]);
			// Copies two elements starting at c's second, 4 and 3, into t from its first element.
			F.ACopy(c, t, 2, 2);
			Assert.Equal(4, (int)t[0]);
			Assert.Equal(0u, F.ALen(F.ACopy(c, F.ArrayNew(0))));
			// A count of 0 fills nothing, so t[0] keeps 4.
			F.AFill(t, 7, 1, 0);
			Assert.Equal(4, (int)t[0]);
			__Usual[] dims = { 2, 3 };
			Assert.Equal(1u, F.ALen(F.ArrayInit(1, ref dims)));
			__Array r = F.ArrayNew(4);
			// A negative count copies backwards from position 4 of [5, 4, 3, 1]: first 1, then 3.
			// The rest of r stays NIL.
			F.ACopy(c, r, 4, -2);
			Assert.Equal(new[] { 1, 3 }, new[] { (int)r[0], (int)r[1] });
			Assert.True(F.IsNil(r[2]));
			Error e = Assert.Throws<Error>(() => F.ACopy(1, t));
			Assert.Equal(1, (int)e.Args[0]);
			// Adding an array appends its elements rather than nesting it: 4 + 4 = 8.
			c.Add(c);
			Assert.Equal(8u, F.ALen(c));
		}

		[Fact]
		public void StringsReplaceFormatAndPickCharacters()
		{
			Assert.Equal("a-b-c", F.StrTran("a b c", " ", "-", __Usual._NIL, __Usual._NIL));
			// Start at the second match and replace one, so only the second space changes.
			Assert.Equal("a b-c", F.StrTran("a b c", " ", "-", 2, 1));
			Assert.Equal("two one", F.VO_Sprintf("%V21%V12%%1 %2", "one", "two"));
			Assert.StartsWith("<error", F.VO_Sprintf("%V01%1", "x"));
			Assert.Equal("AB-12", F.Transform("ab12", "@R! XX-XX"));
			Assert.Equal(2u, F.Occurs("ab", "abcab"));
			Assert.Equal("HELLO", F.Upper("hello"));
			// 70000 characters is more than 65535, so the crypt round trip is checked beyond a
			// 16-bit length.
			string big = new string('a', 70000);
			Assert.Equal(big, F.Crypt(F.Crypt(big, "key"), "key"));
			// Code page 1252 maps 200 to È and carries é and € through the psz round trip.
			State.WinCodePage = 1252;
			Assert.Equal("\u00c8", F.Chr(200));
			Assert.Equal("\u00e9\u20ac", F.Psz2String(F.String2Psz("\u00e9\u20ac")));
			Assert.Throws<Error>(() => F.StrTran(1, "a"));
		}

		[Fact]
		public void MemoLinesBreakAtCrLf()
		{
			string dos = "one\r\ntwo\r\nthree";
			Assert.Equal(3u, F.MemLines(dos));
			Assert.Equal(3u, F.MLCount(dos, 10));
			Assert.Equal("two", F.MemoLine(dos, 10, 2).Trim());
			Assert.Equal(2u, F.AtLine("two", dos));
			Assert.Equal(1u, F.AtLine("one", dos));
			Assert.Equal(0u, F.AtLine("four", dos));
			Assert.Equal(0u, F.RAtLine("four", dos));
			Assert.Equal(3u, F.RAtLine("t", dos));
			uint n = 0;
			Assert.Equal("two", F.MLine(dos, 2, ref n));
			Assert.Equal(10u, n);
			Assert.Equal("three", F.MLine(dos, 1, ref n));
			Assert.Equal(9u, F.MLcToPos(dos, 10, 2, 9));
			Assert.Equal("one;two;three", F.MemoTran(dos, ";", " "));
			Assert.Throws<Error>(() => F.MLCount(dos, "x"));
		}

		[Fact]
		public void NumbersFormatParseAndRound()
		{
			F.SetDecimal(2); F.SetFixed(false);
			Assert.Equal("     12", F.Str(12, 7));
			Assert.Equal("0012.50", F.StrZero(12.5, 7, 2));
			Assert.Equal("12", F.NTrim(12));
			Assert.Equal(1.5, (double)F.Val("1.5"));
			// Leading spaces are skipped and a 0x prefix reads as hexadecimal, 31.
			Assert.Equal(31, (int)F.Val(" 0x1F"));
			Assert.Equal(0, (int)F.Val("abc"));
			Assert.Equal(" 12.35", F.Transform(U(12.346), "999.99"));
			// 3e9 is beyond the Int32 range, and Transform still writes all ten digits.
			Assert.Equal("3000000000", F.Transform(U(3e9), "9999999999"));
			Assert.Equal(1234.5, (double)F.Unformat("1,234.50", "9,999.99", "N"));
			Assert.Equal(2.35, (double)F.Round(2.346, 2), 9);
			Assert.Equal(Math.PI / 4, F.ACot(1), 9);
			Assert.Throws<Error>(() => F.Round("x", 1));
		}

		[Fact]
		public void DatesConvertAndFormat()
		{
			F.SetDateFormat("DD.MM.YYYY");
			__VODate d = F.CToD("24.12.2021");
			Assert.Equal("24.12.2021", F.DToC(d));
			Assert.Equal("20211224", F.DToS(d));
			Assert.Equal(d, F.SToD("20211224"));
			Assert.Equal("24/12/2021", F.Transform(d, "@EZ"));
			F.SetDateFormat("DD.MM.YY");
			// With epoch 1950 two-digit years fall in 1950 to 2049, so 49 is 2049 and 50 is 1950.
			uint old = F.SetEpoch(1950);
			Assert.Equal("20490101", F.DToS(F.CToD("01.01.49")));
			Assert.Equal("19500101", F.DToS(F.CToD("01.01.50")));
			F.SetEpoch(old);
			Assert.Equal("01:01:01", F.TString(3661));
			Assert.Matches("^\\d\\d:\\d\\d:\\d\\d$", F.Time());
			// 31 February is no date, so CToD returns an empty date and DToS gives blanks.
			Assert.Equal("", F.DToS(F.CToD("31.02.21")).Trim());
			Assert.Equal("", F.ConvertTimeToAmPm("10:60:00"));
			F.SetDateCountry(4);
			// SetDateCountry(0) returns 4 and leaves it in place, as the next query shows.
			Assert.Equal(4u, F.SetDateCountry(0));
			Assert.Equal(4u, F.SetDateCountry());
			// Sets the date format to MM/DD/YYYY at the end, which later tests read.
			F.SetDateFormat("MM/DD/YYYY");
		}

		[Fact]
		public void SymbolsAndAtomsIntern()
		{
			__Symbol s = F.String2Symbol("RtAtom");
			// String2Symbol upper-cases its text, while SysAddAtom keeps the case it is given.
			Assert.Equal("RTATOM", F.Symbol2String(s));
			Assert.Equal(s, F.SysFindAtom("RTATOM"));
			Assert.Equal("RTATOMX", F.Symbol2String(F.ConcatAtom(s, F.String2Symbol("x"))));
			Assert.Equal("Keep", F.Symbol2String(F.SysAddAtom("Keep")));
			Assert.Equal("#RTATOM", s.AsSymString());
			// An unknown atom gives an empty symbol, which is not equal to any name.
			Assert.Equal("", F.Symbol2String(F.SysFindAtom("NoSuchAtomHere")));
			Assert.False(F.SysFindAtom("NoSuchAtomHere") == "RTATOM");
		}

		[Fact]
		public void CodeblocksEvaluateThroughAnyForm()
		{
			var add = new RtBlock(2, x => (int)x[0] + (int)x[1]);
			__Usual ub = U((object)add);
			Assert.Equal("B", F.ValType(ub));
			Assert.Equal(5, (int)F.Eval(ub, 2, 3));
			// Eval accepts the block as a usual, as an object or as a Codeblock, and passes the
			// arguments on.
			Assert.Equal(7, (int)F.Eval((object)add, 3, 4));
			Assert.Equal(9, (int)F.Eval((Codeblock)ub, 4, 5));
			Assert.Equal(3, (int)__Usual.op_Implicit(add.EvalBlock(1, 2)));
			Assert.Throws<Error>(() => F.Eval(__Usual._NIL));
		}

		[Fact]
		public void ErrorsReachBlocksAndRecover()
		{
			// The new error block breaks with the error it receives, so evaluating it throws that
			// Error and the catch recovers the object with its SubCode and Cargo.
			Codeblock old = F.ErrorBlock(new RtBlock(1, x => F._Break(x[0])));
			try
			{
				__Usual got = __Usual._NIL;
				try { F.Eval(F.ErrorBlock(), U(F.ErrorBuild(new ErrorInfo { GenCode = 5, SubCode = 77, Cargo = 3 }))); }
				catch (Error e) { got = U(e); }
				Error r = (Error)__Usual.ToObject(got);
				Assert.Equal(77u, r.SubCode);
				Assert.Equal(3, (int)r.Cargo);
				Assert.Throws<Error>(() => ErrorInfo.Throw(1234));
				Assert.Throws<Error>(() => F.DoError("RTTEST"));
				// The previous default block returns false for an error that allows a default,
				// instead of throwing.
				Assert.False((bool)F.Eval(old, U(F.ErrorBuild(new ErrorInfo { GenCode = 40, CanDefault = true }))));
			}
			finally { F.ErrorBlock(old); }
		}

		[Fact]
		public void SettingsChangeComparisons()
		{
			F.SetInternational("CLIPPER");
			Assert.False(F.SetCentury());
			F.SetCollation("CLIPPER");
			bool exact = F.SetExact(false);
			Assert.True((__Usual)"abc" == (__Usual)"abc");
			// With SET EXACT off, "abc" != "ab" is false because the right side matches as a
			// prefix; SET EXACT on makes them differ.
			Assert.False((__Usual)"abc" != (__Usual)"ab");
			F.SetExact(true);
			Assert.True((__Usual)"abc" != (__Usual)"ab");
			Assert.True((__Usual)"abc" < (__Usual)"abd");
			F.SetExact(exact);
			uint dec = F.SetDecimal(3);
			F.SetFixed(true);
			Assert.EndsWith(" 1.500", F.Str(1.5));
			F.SetFixed(false); F.SetDecimal(dec);
			// An unknown collation name returns the current one and leaves it set.
			Assert.Equal("CLIPPER", F.SetCollation("NO SUCH"));
			Assert.Equal("CLIPPER", F.SetCollation());
		}

		[Fact]
		public void ConsoleWritesLinesAndPieces()
		{
			TextWriter was = Console.Out;
			var sw = new StringWriter();
			Console.SetOut(sw);
			try
			{
				F.QOut("a", 1);
				F.QQOut("b");
				F.QQOut(__Usual._NIL);
			}
			finally { Console.SetOut(was); }
			// QOut starts a new line and separates its arguments by a space, while QQOut continues
			// on the same line and writes NIL as its name.
			Assert.Equal(Environment.NewLine + "a 1bNIL", sw.ToString());
		}

		[Fact]
		public void ObjectsAreCreatedAndCalledByName()
		{
			object o = F.CreateInstance("BrateRa.Tests.RtPerson");
			F.IVarPut(o, "Name", "Bo");
			Assert.Equal("Bo", (string)F.IVarGetSelf(o, "Name"));
			// Same short name in another namespace; the full name picks the class.
			Assert.IsType<Other.RtPerson>(F.CreateInstance("BrateRa.Tests.Other.RtPerson"));
			Assert.Equal("hi Bo", (string)F.Send(U(o), "Greet", "hi"));
			Assert.True(F.IsMethod(o, "Greet"));
			Assert.False(F.IsMethod(o, "Fly"));
			Assert.True(F.AScan(F.MethodList(o), "GREET") > 0);
			__Array ml = F.MethodList(new System.Text.StringBuilder());
			uint g = F.AScan(ml, "APPEND");
			Assert.True(g > 0);
			// StringBuilder has many Append overloads, yet MethodList holds APPEND once: no second
			// match after g.
			Assert.Equal(0u, F.AScan(ml, "APPEND", g + 1));
			Assert.True(F.ALen(F.ClassList()) > 0);
			Assert.Throws<Error>(() => F.CreateInstance("NoSuchClassAnywhere"));
		}

		[Fact]
		public unsafe void MemoryAndPszRoundTrip()
		{
			void* p = F.MemAlloc(10);
			Assert.Equal(10u, F.MemLen(p));
			// MemFree returns 0 for an allocated block and 65535 for null.
			Assert.Equal((ushort)0, F.MemFree(p));
			PszPointer z = F.String2Psz("hello");
			Assert.Equal(5u, F.PszLen(z));
			Assert.Equal("hello", F.Psz2String(z));
			PszPointer y = F.PszAlloc(z);
			// PszAlloc copies the text into a new block at another address.
			Assert.NotEqual(z.Address, y.Address);
			Assert.Equal("hello", F.Psz2String(y));
			y.Free();
			Assert.Equal("abc", F.Psz2String(F.Cast2Psz("abc")));
			z.Free();
			Assert.Equal((ushort)65535, F.MemFree(null));
		}

		[Fact]
		public void DirectoriesAreMadeSearchedAndRemoved()
		{
			string here = System.IO.Directory.GetCurrentDirectory(), root = Path.Combine(Path.GetTempPath(), "rt" + Guid.NewGuid().ToString("N"));
			Assert.Equal(0, F.DirMake(root));
			try
			{
				Assert.Equal(0, F.DirChange(root));
				F.SetCollation("CLIPPER");
				Assert.Equal(root.TrimStart('/'), F.CurDir());
				File.WriteAllText("a.txt", "x"); File.WriteAllText("b.txt", "yy");
				Assert.True(F.File("a.txt"));
				Assert.False(F.File("nosuch/*.txt"));
				Assert.False(F.File(Path.Combine(root, "nosuch", "*.txt")));
				// The 16 attribute lists folders too: two files and sub make three.
				Assert.Equal(2u, F.ALen(F.Directory("*.txt", 0)));
				Assert.Equal(0, F.DirMake("sub"));
				Assert.Equal(3u, F.ALen(F.Directory("*", 16)));
				Assert.True(F.FFirst("*.txt", 0));
				string n1 = F.FName();
				Assert.True(F.FNext());
				Assert.NotEqual(n1, F.FName());
				Assert.False(F.FNext());
				// FWriteLine writes only the first character, as the 1 asks, followed by CR LF.
				unsafe { void* h = F.FCreate("c.log"); F.FWriteLine(h, "abc", 1); F.FClose(h); }
				Assert.Equal("a\r\n", File.ReadAllText("c.log"));
				string dr = null, di = null, fi = null, ex = null;
				F.SplitPath("/data/x/file.dbf", ref dr, ref di, ref fi, ref ex);
				Assert.Equal(new[] { "", "/data/x/", "file", ".dbf" }, new[] { dr, di, fi, ex });
				F.SetDefault(root);
				Assert.Equal(root + "/", State.Default);
				Assert.True(F.DiskSpace() > 0);
			}
			finally { F.SetDefault(""); System.IO.Directory.SetCurrentDirectory(here); Directory.Delete(root, true); }
			// The folder is already gone, so removing it again gives a nonzero result.
			Assert.NotEqual(0, F.DirRemove(root));
		}

		[Fact]
		public void ProcessAndEnvironmentAreReported()
		{
			// ProcName contains the running test method's name.
			Assert.Contains("PROCESSANDENVIRONMENTAREREPORTED", F.ProcName().ToUpperInvariant());
			Assert.NotEqual("", F.ExecName(true));
			Assert.True(F.SetEnv("RT_TEST_VAR", "one", false));
			Assert.Equal("one", F.GetEnv("RT_TEST_VAR"));
			// A variable that is not set reads as an empty string.
			Assert.Equal("", F.GetEnv("RT_NO_SUCH_VAR"));
			Assert.NotEqual("", F.OS());
			Assert.NotEqual("", F.Version());
		}
	}
}

namespace BrateRa.Tests.Other
{
	/// <summary>
	/// Empty class with the same short name as BrateRa.Tests.RtPerson;
	/// ObjectsAreCreatedAndCalledByName checks that CreateInstance tells the two apart by full
	/// name.
	/// </summary>
	public class RtPerson { }
}
