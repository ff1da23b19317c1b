/*
 * Drives the runtime's low-level file, locking, code page, collation and wide-string functions
 * through xunit facts, checking each return value and the error code that failing calls leave
 * behind. Each fact stands alone. The ones that change shared runtime settings (collation, Windows
 * code page) set the old value back before they end.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Vulcan;
using VulcanRTFuncs;
using Xunit;

namespace BrateRa.Tests
{
	// The runtime's Windows calls, answered by the stand-in in stubs/win32.
	public unsafe class Win32Tests
	{
		/// <summary>
		/// A GUID in the name gives every call its own file, so facts running side by side never
		/// share a path.
		/// </summary>
		static string Temp() => Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".txt");

		[Fact]
		public void LowLevelFilesRoundTrip()
		{
			string file = Temp(), copy = Temp();
			void* h = Functions.FCreate(file);
			Assert.Equal(5u, Functions.FWrite(h, "hello"));
			// The 8 counts the six characters of " world" plus the two line-end bytes that
			// FWriteLine appends.
			Assert.Equal(8u, Functions.FWriteLine(h, " world"));
			Functions.FPuts(h, "line2");
			Assert.True(Functions.FCommit(h));
			// The file now holds "hello world", a line end and "line2". Seeking to offset 6 lands
			// on "world", and reading 5 bytes moves the position to 6 + 5 = 11.
			Assert.Equal(6, Functions.FSeek(h, 6, 0));
			string c = "";
			Assert.Equal(5u, Functions.FRead(h, ref c, 5));
			Assert.Equal("world", c);
			Assert.Equal(11, Functions.FTell(h));
			Functions.FSeek(h, 0, 0);
			Assert.Equal("hello world", Functions.FReadLine(h));
			// After FReadLine consumes the first line and its line end, FreadStr takes four bytes,
			// which leaves only "2" for FGets.
			Assert.Equal("line", Functions.FreadStr(h, 4));
			Assert.Equal("2", Functions.FGets(h));
			Functions.FFlush(h);
			// Truncating to 5 bytes is why the file reads back as just "hello" once it is closed.
			Assert.Equal(5u, Functions.FChSize(h, 5));
			Assert.True(Functions.FClose(h));
			Assert.Equal("hello", File.ReadAllText(file));

			void* h1 = Functions.FOpen(file, 0x42), h2 = Functions.FOpen(file, 0x42);
			// Bytes 0 to 9 are locked through h1, so the overlapping one-byte lock at offset 4
			// through h2 fails until h1 unlocks.
			Assert.True(Functions.FFLock(h1, 0, 10));
			Assert.False(Functions.FFLock(h2, 4, 1));
			Assert.Equal(33u, Functions.FError());
			Assert.True(Functions.FFUnlock(h1, 0, 10));
			Assert.True(Functions.FFLock(h2, 4, 1));
			Assert.True(Functions.DBFileCopy(new __Usual[] { (IntPtr)h1, copy, file }));
			Assert.Equal("hello", File.ReadAllText(copy));
			// A failed FOpen returns a handle equal to -1 and sets FError; FError is read right
			// after each such call.
			Assert.Equal(-1, ((IntPtr)Functions.FOpen(file, 0x20)).ToInt32());
			Assert.Equal(32u, Functions.FError());
			Functions.FClose(h1);
			Functions.FClose(h2);
			h1 = Functions.FOpen(file, 0x10);
			Assert.Equal(-1, ((IntPtr)Functions.FOpen(file)).ToInt32());
			Assert.Equal(32u, Functions.FError());
			Assert.True(Functions.FClose(h1));

			Assert.True(Functions.MemoWrit(copy, "memo"));
			Assert.Equal("memo", Functions.MemoRead(copy));
			// The code page is a runtime-wide setting, so it is saved here and set back once the
			// two lines have been read.
			uint acp = Vulcan.Runtime.State.WinCodePage;
			Vulcan.Runtime.State.WinCodePage = 932;
			File.WriteAllBytes(copy, Encoding.GetEncoding(932).GetBytes("\u65e5\u672c\r\nab"));
			h = Functions.FOpen(copy);
			Assert.Equal("\u65e5\u672c", Functions.FReadLine(h));
			Assert.Equal("ab", Functions.FReadLine(h));
			Functions.FClose(h);
			Vulcan.Runtime.State.WinCodePage = acp;
			Assert.Equal(-1, ((IntPtr)Functions.FOpen(file + ".missing")).ToInt32());
			Assert.Equal(2u, Functions.FError());
			Assert.Equal(2u, Functions.GetDOSError());
		}

		[Fact]
		public void StringsOrderAsWindowsCollation()
		{
			// SetCollation returns the previous setting, and the finally block sets it back even
			// when an assertion throws.
			string old = Functions.SetCollation("WINDOWS");
			try {
				Assert.True((__Usual)"a" < (__Usual)"B");
				Assert.True((__Usual)"a" < (__Usual)"A");
				Assert.True((__Usual)"\u00e4" < (__Usual)"b");
				__Array a = new __Array(new __Usual[] { "b", "B", "A", "a", "1" });
				Functions.ASort(new __Usual[] { a });
				// Letters sort ahead of case, and the lower-case form comes first for the same
				// letter, which gives "1aAbB".
				Assert.Equal("1aAbB", string.Concat((string)a.__GetElement(0), (string)a.__GetElement(1),
					(string)a.__GetElement(2), (string)a.__GetElement(3), (string)a.__GetElement(4)));
			}
			finally {
				Functions.SetCollation(old);
			}
		}

		[Fact]
		public void CodePagesAndOemText()
		{
			// OEM bytes 84 8E E1 (cp437 a-umlaut, A-umlaut, sharp s) read in the Windows code page
			Assert.Equal("\u00e4\u00c4\u00df", Functions.Oem2Ansi("\u201e\u017d\u00e1"));
			Assert.Equal("\u201e\u017d\u00e1", Functions.Ansi2Oem("\u00e4\u00c4\u00df"));
			PszPointer p = new PszPointer((IntPtr)Functions.MemAlloc(2));
			Marshal.WriteByte((IntPtr)p, 0, 0x94);
			Functions.Oem2AnsiBuff(p, p, 1);
			// Converting the byte in place there and back must give the starting byte again.
			Assert.Equal(0xf6, Marshal.ReadByte((IntPtr)p));
			Functions.Ansi2OemBuff(p, p, 1);
			Assert.Equal(0x94, Marshal.ReadByte((IntPtr)p));
			Functions.MemFree((void*)p);
		}

		[Fact]
		public void WFileStreamWorksOnItsHandle()
		{
			string file = Temp();
			var open = new Func<Vulcan.RDD.WFileStream>(() => new Vulcan.RDD.WFileStream(file, FileMode.OpenOrCreate,
				FileAccess.ReadWrite, FileShare.ReadWrite, 4096, FileOptions.None));
			using (var fs = open())
			using (var other = open()) {
				fs.Write(Encoding.ASCII.GetBytes("0123456789"), 0, 10);
				Assert.Equal(10, fs.Length);
				Assert.Equal(4, fs.Seek(4, SeekOrigin.Begin));
				var b = new byte[3];
				Assert.Equal(3, fs.Read(b, 0, 3));
				Assert.Equal("456", Encoding.ASCII.GetString(b));
				fs.Lock(0, 5);
				// The second stream has its own handle, so the first stream's lock blocks it until
				// the range is unlocked.
				Assert.Throws<IOException>(() => other.Lock(2, 1));
				fs.Unlock(0, 5);
				other.Lock(2, 1);
				fs.SetLength(6);
				fs.Flush(true);
				// Flush(true) writes through to the file, so the second handle sees the new length
				// of 6.
				Assert.Equal(6, other.Length);
				using (var writeOnly = new Vulcan.RDD.WFileStream(file, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 4096, FileOptions.None))
					Assert.Throws<IOException>(() => writeOnly.Read(b, 0, 3));
			}
			Assert.Equal("012345", File.ReadAllText(file));
		}

		[Fact]
		public void RestOfTheWindowsCallsAnswer()
		{
			Assert.Equal("default", Functions.LoadResString(new __Usual[] { "default", 1 }));
			void* w = Functions.String2W("h\u00e9\u20ac");
			// String2W returns a BSTR, so it is read and then released with the BSTR marshalling
			// calls.
			Assert.Equal("h\u00e9\u20ac", Marshal.PtrToStringBSTR((IntPtr)w));
			Marshal.FreeBSTR((IntPtr)w);
		}
	}
}
