/*
 * Drives the runtime's modal dialogs, bitmap drawing, registry integers and OLE automation
 * wrappers from tests. Each dialog call blocks until its form closes, so Modal starts a WinForms
 * timer on the same thread; the timer ticks while the dialog's message loop runs, and it hands the
 * first open form to the test's action. NoConsole makes console input throw so the runtime shows
 * its own boxes, and Sample is the plain object that the OLE wrapper calls into.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Vulcan;
using VulcanRTFuncs;
using Xunit;

namespace BrateRa.Tests
{
	// The runtime's dialogs, bitmaps, registry and OLE objects under Mono and Xvfb.
	public unsafe class DialogTests
	{
		// Runs open() while a timer on the same thread hands the first open form to act, once.
		static T Modal<T>(Func<T> open, Action<Form> act)
		{
			// A Windows Forms timer ticks on this thread's message loop, which the modal form
			// keeps running while open() blocks.
			var timer = new Timer { Interval = 100 };
			int seen = 0;
			timer.Tick += (s, e) => {
				foreach (Form f in Application.OpenForms) {
					// Stopping before act means that forms still open, or opened by act, are never
					// handed over a second time.
					timer.Stop();
					seen++;
					act(f);
					break;
				}
			};
			timer.Start();
			try {
				return open();
			}
			finally {
				timer.Stop();
				timer.Dispose();
				// Exactly one call is required, so a dialog that never showed fails the test
				// instead of hanging it.
				Assert.Equal(1, seen);
			}
		}

		/// <summary>
		/// Finds the button by its Name among the form's top-level controls and clicks it as the
		/// user would.
		/// </summary>
		static void Click(Form f, string name) => ((Button)f.Controls[name]).PerformClick();

		// no console: reading a line throws, as the runtime expects then
		sealed class NoConsole : TextReader
		{
			public override string ReadLine() => throw new InvalidOperationException();
		}

		public class Sample
		{
			public string Name { get; set; } = "";
			public DateTime When { get; set; }
			/// <summary>
			/// Returns a * 100 + b so the result shows the order of the arguments: Add(1, 2) is
			/// 102.
			/// </summary>
			public int Add(int a, int b) => a * 100 + b;
		}

		[Fact]
		public void ErrorDialogShowsTheTextCopiesItAndCloses()
		{
			string shown = null;
			var r = Modal(() => Functions.ErrorDialog("Disk full"), f => {
				shown = ((ErrorDialog)f).ErrorText.Text;
				Click(f, "CopyButton");
				Click(f, "CloseButton");
			});
			Assert.Equal(DialogResult.OK, r);
			Assert.Equal("Disk full", shown);
			Assert.Equal("Disk full", Clipboard.GetText());
		}

		[Fact]
		public void AcceptAsksInItsDialogWithoutConsole()
		{
			TextReader old = Console.In;
			string prompt = null;
			bool whole = false;
			Console.SetIn(new NoConsole());
			try {
				string r = Modal(() => Functions._accept("Name?"), f => {
					prompt = f.Controls["PromptText"].Text;
					// Checks that the OK button lies wholly inside the client area, that is, the
					// dialog is large enough to show it.
					whole = f.ClientRectangle.Contains(f.Controls["OKButton"].Bounds);
					f.Controls["InputText"].Text = "Ann";
					Click(f, "OKButton");
				});
				Assert.Equal("Ann", r);
				Assert.Equal("Name?", prompt);
				Assert.True(whole);
			}
			finally {
				Console.SetIn(old);
			}
		}

		[Fact]
		public void WaitShowsItsBoxWithoutConsole()
		{
			Assert.Equal("", Modal(() => Functions._wait("Press a key"), f => f.Close()));
		}

		[Fact]
		public void DoEventsRunsPendingMessages()
		{
			using (var f = new Form()) {
				bool ran = false;
				f.Show();
				// BeginInvoke only queues the call as a message, so ran becomes true only if
				// DoEvents pumps pending messages.
				f.BeginInvoke((Action)(() => ran = true));
				Functions.DoEvents();
				Assert.True(ran);
			}
		}

		[Fact]
		public void ShowAndStretchBitmapReadTheFile()
		{
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".bmp");
			using (var w = new BinaryWriter(File.Create(file))) {
				// 2 x 2 pixels, 24 bits: file header, info header, two rows of 8 bytes
				w.Write((ushort)0x4D42); w.Write(70); w.Write(0); w.Write(54);
				w.Write(40); w.Write(2); w.Write(2); w.Write((ushort)1); w.Write((ushort)24);
				// The 32 zero bytes are the last 16 info-header bytes (resolutions and colour
				// counts) and the 16 pixel bytes.
				w.Write(0); w.Write(16); w.Write(new byte[16 + 16]);
			}
			using (var f = new Form()) {
				void* h = (void*)f.Handle;
				Assert.True(Functions.ShowBitmap(h, file, "bitmap"));
				Assert.True(Functions.StretchBitmap(h, file, "bitmap"));
				Assert.False(Functions.ShowBitmap(h, file + ".missing", "bitmap"));
			}
			File.Delete(file);
		}

		[Fact]
		public void RuntimeRegistryIntegers()
		{
			// A fresh key name per run, so a missing value reads 0 before it is set and again
			// after the key is deleted.
			string key = "BrateRaTest" + Guid.NewGuid().ToString("N");
			Assert.Equal(0u, Functions.QueryRTRegInt(key, "Count"));
			Assert.True(Functions.SetRTRegInt(key, "Count", 42));
			Assert.Equal(42u, Functions.QueryRTRegInt(key, "Count"));
			Assert.True(Functions.DeleteRTRegKey(key));
			Assert.Equal(0u, Functions.QueryRTRegInt(key, "Count"));
		}

		[Fact]
		public void OleObjectSendsMethodsWithNamedArguments()
		{
			var ole = new OleAutoObject(new Sample());
			__Usual o = __Usual.op_Implicit(ole);
			Assert.True(ole.fInit);
			Assert.Equal(102, (int)Functions.Send(o, "Add", 1, 2));
			// Named arguments bind by name without regard to case or order: b = 4 and A = 3 give 3
			// * 100 + 4 = 304. The method name is matched without case too.
			Assert.Equal(304, (int)Functions.Send(o, "add", __Usual.op_Implicit(new NamedArg("b", 4)), __Usual.op_Implicit(new NamedArg("A", 3))));
		}

		[Fact]
		public void OleObjectGetsAndPutsProperties()
		{
			var s = new Sample();
			var o = new OleAutoObject(s);
			Functions.IVarPut(o, "Name", "Ann");
			Assert.Equal("Ann", s.Name);
			s.Name = "Bob";
			Assert.Equal("Bob", (string)Functions.IVarGetSelf(o, "name"));
			var d = new System.Collections.Generic.Dictionary<string, int>();
			// With the indexer property Item and the extra argument "k", the put becomes d["k"] =
			// 7.
			OleAutoObject.OleIVarPut(d, "Item", 7, "k");
			Assert.Equal(7, d["k"]);
		}

		[Fact]
		public void OleDateTimeConvertsBothWays()
		{
			var o = new OleAutoObject(new Sample { When = new DateTime(2024, 2, 29, 18, 0, 0) });
			var d = (OleDateTime)__Usual.ToObject(Functions.IVarGetSelf(o, "When"));
			// OLE automation dates count days from 30 December 1899, with the time as a fraction
			// of a day: 18:00 adds 0.75. DateVal keeps only the day.
			Assert.Equal(45351.75, d.AsReal8());
			Assert.Equal(new DateTime(2024, 2, 29, 18, 0, 0), new OleDateTime(45351.75).DateTime);
			Assert.Equal(new __VODate(2024, 2, 29), d.DateVal);
			Assert.Equal(new DateTime(2024, 2, 29), new OleDateTime(d.DateVal).DateTime);
		}
	}
}
