// Tables through the runtime's work-area functions on real files in a temporary folder (issue 6):
// one test a job group of the database layer.
using System;
using System.IO;
using System.Text;
using Vulcan;
using Xunit;
using F = VulcanRTFuncs.Functions;

namespace BrateRa.Tests
{
	/// <summary>
	/// Codeblock that runs the given action at each Eval, ignores its arguments and always returns
	/// true; VODBEval uses it to count the records it visits.
	/// </summary>
	class DbBlock : Codeblock
	{
		readonly Action a;
		public DbBlock(Action a) : base(0) { this.a = a; }
		public override __Usual Eval(params __Usual[] args) { a(); return true; }
	}

	/// <summary>
	/// Shares the "runtime state" xUnit collection with RuntimeTests, so the two classes never run
	/// at the same time. Work areas and settings belong to the whole process, and parallel tests
	/// would see each other's tables.
	/// </summary>
	[Collection("runtime state")]
	public class DatabaseTests : IDisposable
	{
		static readonly __Usual NIL = __Usual._NIL;
		/// <summary>
		/// xUnit builds a new instance for every test, so each test gets its own empty folder under
		/// the temp path.
		/// </summary>
		readonly string dir = Path.Combine(Path.GetTempPath(), "brdb" + Guid.NewGuid().ToString("N"));

		public DatabaseTests() => Directory.CreateDirectory(dir);

		/// <summary>
		/// Closes every work area before the folder is deleted, so no table, memo or index file is
		/// still held open. It also resets SET DELETED and the default driver, which
		/// NavigateAndSkipDeletedRecords and RddInfoListAndDefaultDriver change and which outlive
		/// the test.
		/// </summary>
		public void Dispose()
		{
			F.DBCloseAll();
			F.SetDeleted(false);
			F.RDDSetDefault("DBFNTX");
			Directory.Delete(dir, true);
		}

		/// <summary>
		/// Names are given without extension and the runtime adds its own: DBCreate of "t" yields
		/// t.dbf and t.dbt, as the header test reads.
		/// </summary>
		string P(string name) => Path.Combine(dir, name);
		static __Array A(params __Usual[] x) => new __Array(x);
		static Codeblock B(string s) => F.MCompile(s);
		/// <summary>
		/// Character fields come back padded to their width ("Zoe" in a C10 field reads as "Zoe"
		/// plus seven spaces), so the name is trimmed before comparing.
		/// </summary>
		static string Name() => ((string)F.FieldGet(1)).Trim();

		/// <summary>
		/// Creates the table, opens it and appends one record per pair of rows, filling fields 1
		/// and 2. For example ("A", 1, "B", 2) gives two records, and callers always pass an even
		/// count. With a null alias the runtime derives one from the file name: people opens as
		/// PEOPLE.
		/// </summary>
		void Table(string name, __Array stru, string alias, params __Usual[] rows)
		{
			Assert.True(F.DBCreate(P(name), stru));
			Assert.True(F.DBUseArea(true, NIL, P(name), alias ?? NIL));
			for (int i = 0; i < rows.Length; i += 2) {
				Assert.True(F.DBAppend());
				F.FieldPut(1, rows[i]);
				F.FieldPut(2, rows[i + 1]);
			}
		}

		// people: NAME C10, AGE N5.1, BORN D, OK L, NOTE M
		void People(params __Usual[] rows)
			=> Table("people", A(A("NAME", "C", 10, 0), A("AGE", "N", 5, 1), A("BORN", "D", 8, 0), A("OK", "L", 1, 0), A("NOTE", "M", 10, 0)), null, rows);

		/// <summary>
		/// Reads the raw DBF header of a two-field table. Byte 0 is the memo-bearing dBASE III
		/// marker 0x83 and the record count at offset 4 is 0. Header length is 32 + 32 per field +
		/// 1 = 97, and record length is 1 deletion byte + 10 + 10 = 21. Descriptors start at 32 and
		/// are 32 bytes each, so the second field's type byte sits at 64 + 11. DBCreate leaves no
		/// area open.
		/// </summary>
		[Fact]
		public void CreateWritesTableHeaderAndMemoFile()
		{
			Assert.True(F.DBCreate(P("t"), A(A("NAME", "C", 10, 0), A("NOTE", "M", 10, 0))));
			Assert.False(F.Used());
			byte[] h = File.ReadAllBytes(P("t.dbf"));
			Assert.Equal(0x83, h[0]);
			Assert.Equal(0u, BitConverter.ToUInt32(h, 4));
			Assert.Equal(32 * 2 + 33, BitConverter.ToUInt16(h, 8));
			Assert.Equal(21, BitConverter.ToUInt16(h, 10));
			Assert.Equal("NAME", Encoding.ASCII.GetString(h, 32, 4));
			Assert.Equal((byte)'M', h[64 + 11]);
			Assert.True(File.Exists(P("t.dbt")));
		}

		/// <summary>
		/// The area opened last is current. A create that fails because its folder is missing
		/// throws but leaves the current area and its record as they were. DBCloseArea closes only
		/// the current area, while DBCloseAll closes the rest.
		/// </summary>
		[Fact]
		public void WorkAreasOpenSelectAndClose()
		{
			People("Ann", 30);
			Table("other", A(A("X", "N", 3, 0)), "OT");
			Assert.Equal("OT", F.Alias());
			Assert.True(F.DBSelectArea("PEOPLE"));
			Assert.Equal("PEOPLE", F.Alias());
			Assert.Throws<Error>(() => F.DBCreate(P("none/t"), A(A("X", "N", 3, 0))));
			Assert.Equal("PEOPLE", F.Alias());
			Assert.Equal("Ann", Name());
			Assert.True(F.DBCloseArea());
			Assert.False(F.Used());
			Assert.True(F.DBSelectArea("OT"));
			Assert.True(F.Used());
			Assert.True(F.DBCloseAll());
			Assert.False(F.Used());
		}

		/// <summary>
		/// DBFieldInfo takes the kind of information first and the field second. Here it gives
		/// field 3's type "D" and field 2's width 5. RecSize is the deletion byte plus the widths,
		/// 1 + 10 + 5 + 8 + 1 + 10 = 35, and Header is 32 * 5 + 33 = 193 for five fields.
		/// </summary>
		[Fact]
		public void StructureAndTableInfo()
		{
			People("Ann", 30);
			Assert.Equal(5u, F.FCount());
			Assert.Equal(5u, F.ALen(F.DBStruct()));
			Assert.Equal("AGE", F.FieldName(2));
			Assert.Equal(3u, F.FieldPos("BORN"));
			Assert.Equal("D", (string)F.DBFieldInfo(2, 3));
			Assert.Equal(5, (int)F.DBFieldInfo(3, 2));
			Assert.Equal(1 + 10 + 5 + 8 + 1 + 10, F.RecSize());
			Assert.Equal(32 * 5 + 33, F.Header());
			Assert.Equal(DateTime.Today, F.LUpdate().Value);
		}

		/// <summary>
		/// Values are checked after close and reopen, so they come from the file. 123456 does not
		/// fit the N5.1 field, and a number does not go into a character field; both raise an Error
		/// and leave the stored 12.5 unchanged.
		/// </summary>
		[Fact]
		public void FieldsReadAndWriteEveryTypeAndRejectBadValues()
		{
			People();
			F.DBAppend();
			F.FieldPut(1, "Zoe");
			F.FieldPut(2, 12.5);
			F.FieldPut(3, new __VODate(2003, 2, 1));
			F.FieldPut(4, true);
			F.DBCloseAll();
			Assert.True(F.DBUseArea(true, NIL, P("people")));
			Assert.Equal("Zoe       ", (string)F.FieldGet(1));
			Assert.Equal(12.5, (double)F.FieldGet(2));
			Assert.Equal(new DateTime(2003, 2, 1), ((__VODate)F.FieldGet(3)).Value);
			Assert.True((bool)F.FieldGet(4));
			Assert.False(F.EmptyField(2));
			Assert.Throws<Error>(() => F.FieldPut(2, 123456));
			Assert.Throws<Error>(() => F.FieldPut(1, 5));
			Assert.Equal(12.5, (double)F.FieldGet(2));
		}

		/// <summary>
		/// Skipping past the last of four records gives EOF with RecNo at LastRec + 1 = 5. Skipping
		/// back ten from there stops on record 1 with BOF set. With SET DELETED on, deleted record
		/// 2 is hidden, so top then one skip lands on C.
		/// </summary>
		[Fact]
		public void NavigateAndSkipDeletedRecords()
		{
			People("A", 1, "B", 2, "C", 3, "D", 4);
			F.DBGoTop();
			Assert.Equal(1, (int)F.RecNo());
			F.DBSkip(2);
			Assert.Equal(3, (int)F.RecNo());
			F.DBGoBottom();
			F.DBSkip();
			Assert.True(F.VODBEof());
			Assert.Equal(5, (int)F.RecNo());
			Assert.Equal(4u, F.LastRec());
			F.DBSkip(-10);
			Assert.True(F.BOF());
			Assert.Equal(1, (int)F.RecNo());
			F.DBGoTo(2);
			F.DBDelete();
			F.SetDeleted(true);
			F.DBGoTop();
			F.DBSkip();
			Assert.Equal("C", Name());
		}

		/// <summary>
		/// Records 1 and 2 are marked and 2 is recalled, so pack removes only A and leaves B and C.
		/// After zap the empty table reports both EOF and BOF.
		/// </summary>
		[Fact]
		public void DeleteRecallPackAndZap()
		{
			People("A", 1, "B", 2, "C", 3);
			F.DBGoTo(1);
			F.DBDelete();
			F.DBGoTo(2);
			F.DBDelete();
			Assert.True(F.Deleted());
			F.DBRecall();
			Assert.False(F.Deleted());
			Assert.True(F.DBPack());
			Assert.Equal(2u, F.LastRec());
			Assert.Equal("B", Name());
			Assert.True(F.DBZap());
			Assert.Equal(0u, F.LastRec());
			Assert.True(F.VODBEof() && F.BOF());
		}

		/// <summary>
		/// OrdSetFocus returns the order it replaces, and OrdDescend returns the previous
		/// direction. DBSeek("Br") matches a key prefix. A soft seek for "C" fails but stops on the
		/// next key, Smith. Renaming the first record by name, Adams, to Zed moves it to the end of
		/// the order, and the change persists in byname after the orders are closed and reopened.
		/// With scope B to S only Brown and Smith remain, and a seek of Zed outside the scope
		/// fails. Passing NIL returns the bottom scope "S" and clears it, so the bottom is Zed
		/// again.
		/// </summary>
		[Fact]
		public void OrdersSeekChangeFocusAndReopen()
		{
			People("Smith", 40, "Adams", 30, "Brown", 20);
			Assert.True(F.OrdCreate(P("byname"), NIL, "NAME"));
			Assert.True(F.OrdCreate(P("byage"), NIL, "AGE"));
			Assert.Throws<Error>(() => F.OrdCreate(P("bad"), NIL, "NOSUCHFIELD+1"));
			Assert.Equal("Brown", Name());
			Assert.Equal("BYAGE", F.OrdSetFocus("BYNAME"));
			F.DBGoTop();
			Assert.Equal("Adams", Name());
			Assert.False(F.OrdDescend(NIL, NIL, true));
			F.DBGoTop();
			Assert.Equal("Smith", Name());
			Assert.True(F.OrdDescend(NIL, NIL, false));
			Assert.True(F.DBSeek("Br"));
			Assert.Equal("Brown", Name());
			Assert.False(F.DBSeek("C", true));
			Assert.Equal("Smith", Name());
			Assert.False(F.DBSeek("Z"));
			Assert.True(F.VODBEof());
			F.DBGoTop();
			F.FieldPut(1, "Zed");
			F.DBGoTop();
			Assert.Equal("Brown", Name());
			Assert.True(F.OrdListClear());
			Assert.Equal(0u, F.IndexCount());
			Assert.True(F.OrdListAdd(P("byname")));
			Assert.Equal("NAME", (string)F.IndexKey());
			F.DBGoBottom();
			Assert.Equal("Zed", Name());
			Assert.Equal(3, F.OrdKeyCount());
			Assert.True(F.IsNil(F.OrdScope(0, "B")));
			F.OrdScope(1, "S");
			F.DBGoTop();
			Assert.Equal("Brown", Name());
			F.DBSkip();
			Assert.Equal("Smith", Name());
			F.DBSkip();
			Assert.True(F.VODBEof());
			Assert.False(F.DBSeek("Zed"));
			Assert.Equal("S", (string)F.OrdScope(1, NIL));
			F.DBGoBottom();
			Assert.Equal("Zed", Name());
		}

		/// <summary>
		/// The filter keeps B, C and D (ages 40, 20, 50), so the eval block runs three times. The
		/// locate for AGE &lt; 45 inside the filter finds B, continue finds C, and the next
		/// continue finds nothing because D is 50. A filter text that does not compile raises an
		/// Error.
		/// </summary>
		[Fact]
		public void FilterLocateContinueAndEval()
		{
			People("A", 10, "B", 40, "C", 20, "D", 50);
			Assert.True(F.DBSetFilter(B("{|| AGE > 15}"), "AGE > 15"));
			Assert.Equal("AGE > 15", F.DBFilter());
			Assert.Throws<Error>(() => F.DBSetFilter(NIL, "NOPE >"));
			int n = 0;
			Assert.True(F.VODBEval(new DbBlock(() => n++), NIL, NIL, NIL, NIL, false));
			Assert.Equal(3, n);
			Assert.True(F.VODBLocate(B("{|| AGE < 45}"), NIL, 0, NIL, false));
			Assert.True(F.Found());
			Assert.Equal("B", Name());
			F.DBContinue();
			Assert.True(F.Found());
			Assert.Equal("C", Name());
			F.DBContinue();
			Assert.False(F.Found());
			F.DBClearFilter();
			F.DBGoTop();
			Assert.Equal("A", Name());
		}

		/// <summary>
		/// Children are ordered by ID, so the parent's AGE seeks the first child with that key. Age
		/// 1 gives One, and age 2 gives Two, which was appended before Too. OrdSetRelation also
		/// limits the child to the related key: within KIDS only Two and Too are visible before
		/// EOF, and Name reads KNAME there.
		/// </summary>
		[Fact]
		public void RelationMovesTheChild()
		{
			Table("kids", A(A("KNAME", "C", 10, 0), A("ID", "N", 3, 0)), "KIDS", "Two", 2, "One", 1, "Too", 2, "Six", 6);
			Assert.True(F.OrdCreate(P("kid"), NIL, "ID"));
			People("Ann", 1, "Bob", 2);
			Assert.True(F.DBSetRelation("KIDS", B("{|| AGE}"), "AGE"));
			Assert.Equal("AGE", F.DBRelation(1));
			F.DBGoTop();
			Assert.Equal("One", ((string)F.Evaluate("KIDS->KNAME")).Trim());
			F.DBSkip();
			Assert.Equal("Two", ((string)F.Evaluate("KIDS->KNAME")).Trim());
			Assert.True(F.DBClearRelation());
			F.OrdSetRelation("KIDS", B("{|| AGE}"), "AGE");
			F.DBGoTop();
			F.DBSkip();
			Assert.True(F.DBSelectArea("KIDS"));
			F.DBGoTop();
			Assert.Equal("Two", Name());
			F.DBSkip();
			Assert.Equal("Too", Name());
			F.DBSkip();
			Assert.True(F.VODBEof());
		}

		/// <summary>
		/// The SDF line is NAME padded to 10 and then AGE right-aligned in 5, so "Ann" is followed
		/// by eight spaces and "30.0". The delimited line quotes the trimmed name and trims the
		/// number. Each text file ends with CR LF and 0x1A. Appending the DBF, SDF and delimited
		/// copies adds two records each, 6 in all, the last being the final delimited row.
		/// </summary>
		[Fact]
		public void CopyAndAppendWithDbfSdfAndDelimitedText()
		{
			Table("plain", A(A("NAME", "C", 10, 0), A("AGE", "N", 5, 1)), "PLAIN");
			People("Ann", 30, "Bob", 40);
			Assert.True(F.DBCopy(P("copy.dbf")));
			Assert.True(F.DBCopySDF(P("out.txt"), A("NAME", "AGE")));
			Assert.Equal("Ann        30.0\r\nBob        40.0\r\n\x1A", File.ReadAllText(P("out.txt")));
			Assert.True(F.DBCopyDelim(P("out.csv"), NIL, A("NAME", "AGE")));
			Assert.Equal("\"Ann\",30.0\r\n\"Bob\",40.0\r\n\x1A", File.ReadAllText(P("out.csv")));
			Assert.True(F.DBSelectArea("PLAIN"));
			Assert.True(F.DBApp(P("copy.dbf")));
			Assert.True(F.DBAppSDF(P("out.txt")));
			Assert.True(F.DBAppDelim(P("out.csv")));
			Codeblock eb = F.ErrorBlock();
			// With a field list of NAME only and a FOR block that reads AGE, the append raises an
			// Error. Afterwards the error block is the same object and PLAIN is still current, so
			// the failed append restores both.
			Assert.Throws<Error>(() => F.DBAppDelim(P("out.csv"), NIL, A("NAME"), B("{|| AGE > 0}")));
			Assert.Same(eb, F.ErrorBlock());
			Assert.Throws<Error>(() => F.DBAppSDF(P("out.txt"), A("NAME"), B("{|| AGE > 0}")));
			Assert.Equal("PLAIN", F.Alias());
			Assert.Equal(6u, F.LastRec());
			F.DBGoBottom();
			Assert.Equal("Bob", Name());
			Assert.Equal(40.0, (double)F.FieldGet(2));
		}

		/// <summary>
		/// Sorting by NAME and then AGE descending gives Ann 4, Ann 1, Bob 2, Cid 3. Totals group
		/// consecutive equal keys, so NAME gives three records with Ann's AGE 4 + 1 = 5. Passing 1
		/// as the seventh DBTotal argument leaves one record. The join from the sorted area pairs
		/// both Ann rows with Cat and Bob with Dog, three records in all.
		/// </summary>
		[Fact]
		public void SortTotalAndJoin()
		{
			Table("pets", A(A("OWNER", "C", 10, 0), A("PET", "C", 10, 0)), "PETS", "Ann", "Cat", "Bob", "Dog");
			People("Cid", 3, "Ann", 1, "Bob", 2, "Ann", 4);
			Assert.True(F.DBSort(P("sorted"), A("NAME", "AGE/D")));
			Assert.True(F.DBUseArea(true, NIL, P("sorted")));
			Assert.Equal(4.0, (double)F.FieldGet(2));
			F.DBSkip(3);
			Assert.Equal("Cid", Name());
			F.DBGoTop();
			Assert.True(F.DBTotal(P("total"), B("{|| NAME}"), A("AGE")));
			Assert.True(F.DBTotal(P("trimmed"), B("{|| Trim(NAME)}"), A("AGE")));
			Assert.True(F.DBTotal(P("first"), B("{|| NAME}"), A("AGE"), NIL, NIL, NIL, 1));
			Assert.True(F.DBJoin("PETS", P("joined"), A("NAME", "PETS->PET"), B("{|| NAME = PETS->OWNER}")));
			Assert.True(F.DBUseArea(true, NIL, P("total")));
			Assert.Equal(3u, F.LastRec());
			Assert.Equal(5.0, (double)F.FieldGet(2));
			Assert.True(F.DBUseArea(true, NIL, P("trimmed")));
			Assert.Equal(3u, F.LastRec());
			Assert.True(F.DBUseArea(true, NIL, P("first")));
			Assert.Equal(1u, F.LastRec());
			Assert.True(F.DBUseArea(true, NIL, P("joined")));
			Assert.Equal(3u, F.LastRec());
			F.DBGoBottom();
			Assert.Equal("Dog", ((string)F.FieldGet(2)).Trim());
		}

		[Fact]
		public void MemoFieldsKeepLongTextAcrossReopen()
		{
			// The 700-character text with CR LF inside is first written to record 1. Record 2 then
			// gets a short memo before record 1 is rewritten with a longer text, and after reopen
			// each record must read back its own memo.
			People("Ann", 1);
			string text = new string('x', 700) + "\r\nend";
			F.FieldPut(5, text);
			F.DBAppend();
			F.FieldPut(5, "short");
			F.DBGoTop();
			F.FieldPut(5, "changed " + text);
			F.DBCloseAll();
			Assert.True(F.DBUseArea(true, NIL, P("people")));
			Assert.Equal("changed " + text, (string)F.FieldGet(5));
			F.DBSkip();
			Assert.Equal("short", (string)F.FieldGet(5));
		}

		[Fact]
		public void LocksAndCommit()
		{
			People("Ann", 1, "Bob", 2);
			F.DBCloseAll();
			// The fifth argument opens the table shared, which the second open as TWO needs. A
			// later open of the same file without it fails and sets NetErr.
			Assert.True(F.DBUseArea(true, NIL, P("people"), NIL, true));
			Assert.True(F.DBRLock(1));
			Assert.True(F.DBRLock(2));
			Assert.Equal(2u, F.ALen(F.DBRLockList()));
			// A record number given as text is not locked and gives false, while DBRUnlock with
			// text raises an Error instead.
			Assert.False(F.DBRLock("abc"));
			Assert.True(F.DBRUnlock(1));
			Assert.Throws<Error>(() => F.DBRUnlock("abc"));
			Assert.Equal(2, (int)F.DBRLockList().__GetElement(0));
			Assert.True(F.FLock());
			Assert.True(F.DBUnlock());
			Assert.Equal(0u, F.ALen(F.DBRLockList()));
			Assert.True(F.DBUseArea(true, NIL, P("people"), "TWO", true));
			Assert.True(F.DBAppend());
			Assert.True(F.DBAppend());
			Assert.False(F.DBUseArea(true, NIL, P("people"), "THREE", false));
			Assert.True(F.NetErr());
			Assert.True(F.DBSelectArea("PEOPLE"));
			// TWO appended records 3 and 4, and the test expects 3 to be free and 4 still locked
			// by TWO, so each append leaves only its newest record locked.
			Assert.True(F.DBRLock(3));
			Assert.False(F.DBRLock(4));
			F.DBGoTo(1);
			F.FieldPut(1, "Cy");
			Assert.True(F.DBCommit());
			Assert.True(F.DBCommitAll());
			byte[] b = new byte[2];
			using (var fs = new FileStream(P("people.dbf"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
				// After the commit the bytes are read straight from the file: header 32 * 5 + 33 =
				// 193, plus 1 deletion byte, is where record 1's NAME starts. FileShare.ReadWrite
				// lets the file be read while the areas keep it open.
				fs.Seek(32 * 5 + 33 + 1, SeekOrigin.Begin);
				fs.Read(b, 0, 2);
			}
			Assert.Equal("Cy", Encoding.ASCII.GetString(b));
		}

		[Fact]
		public void RddInfoListAndDefaultDriver()
		{
			// Starts from the DBFNTX default that Dispose restores. RDDSetDefault returns the
			// driver it replaces, and a table opened with plain DBF has no orders.
			Assert.Equal("DBFNTX", (string)F.RDDInfo(102));
			Assert.Equal("DBFNTX", F.RDDSetDefault("DBF"));
			Table("plain", A(A("X", "N", 3, 0)), null);
			Assert.Equal("DBF", F.DBDriver());
			Assert.Equal(0u, F.IndexCount());
			F.RDDSetDefault("DBFNTX");
			People();
			Assert.Equal("DBFNTX", F.DBDriver());
			Assert.Equal(new string[] { "CAVODBF", "DBFNTX" }, ((_RDDLIST)__Usual.ToObject(F.DBInfo(103))).atomRddName);
			__Array list = F.RDDList();
			Assert.Equal(2u, F.ALen(list));
			Assert.Equal("DBF", (string)list.__GetElement(0));
		}
	}
}
