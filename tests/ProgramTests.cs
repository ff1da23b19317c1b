/*
 * Runs the program's Start method by reflection on XML files written to the temp folder and checks
 * the exit code for each kind of input: 0 for a valid document, 1 for one whose entry has a
 * non-numeric id and no name, 2 for unparsable or missing files, 3 with no argument. The entry
 * point is found as a type in the same assembly as the runtime's __Usual.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// The runtime's settings and work areas are process-wide: the test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BrateRa.Tests
{
	public class ProgramTests
	{
		/// <summary>
		/// The namespace that the valid and the invalid documents declare; the broken one has none.
		/// </summary>
		const string Ns = "http://www.lverma.nrw.de/namespaces/geobasis/4.0/erh";

		// Start shows its verdict in a modal box; a timer on the same thread closes it.
		static int StartAndClose(params string[] args)
		{
			// Start runs with the test output folder as its current directory.
			Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
			var start = typeof(Vulcan.__Usual).Assembly.GetType("BrateRa.Exe.Functions").GetMethod("Start");
			var timer = new Timer { Interval = 200 };
			int boxes = 0;
			// Closes whatever form is open at each tick, since Start may show its verdict box
			// after work that takes a while.
			timer.Tick += (s, e) => {
				foreach (Form f in Application.OpenForms) {
					boxes++;
					f.Close();
					break;
				}
			};
			timer.Start();
			try {
				return (int)start.Invoke(null, new object[] { args });
			}
			finally {
				timer.Stop();
				// At least one box must have been closed, so each verdict is shown as well as
				// returned.
				Assert.True(boxes > 0);
			}
		}

		static string Write(string text)
		{
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
			File.WriteAllText(file, text);
			return file;
		}

		[Fact]
		public void StartGivesTheVerdictAsExitCode()
		{
			string valid = Write("<erhebung xmlns=\"" + Ns + "\"><kopf>K</kopf><eintrag><id>1</id><name>A</name></eintrag></erhebung>");
			string invalid = Write("<erhebung xmlns=\"" + Ns + "\"><kopf>K</kopf><eintrag><id>x</id></eintrag></erhebung>");
			string broken = Write("<erhebung><kopf>");
			Assert.Equal(0, StartAndClose(valid));
			Assert.Equal(1, StartAndClose(invalid));
			Assert.Equal(2, StartAndClose(broken));
			Assert.Equal(2, StartAndClose(Path.Combine(Path.GetTempPath(), "missing.xml")));
			Assert.Equal(3, StartAndClose());
		}
	}
}
