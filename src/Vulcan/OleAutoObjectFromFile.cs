using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Resources;
using System.Windows.Forms;
using System.IO;
using Vulcan;
using Vulcan.Internal;

namespace Vulcan
{
	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
	[DebuggerDisplay("Type= {__ComObject}, File={cFileName}",
		Type="OleAutoObjectFromFile")]
	public class OleAutoObjectFromFile : OleAutoObject
	{
		protected string _cFileName;

		public OleAutoObjectFromFile(string cFileName) : base(Marshal.BindToMoniker(cFileName))
		{
			_cFileName = cFileName;
		}

		public string cFileName
		{ get { return _cFileName; } }
	}
}
