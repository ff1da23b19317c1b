/*
 * Wraps a COM object that is bound from a file name through a moniker, and records that file name
 * for the read-only cFileName property.
 */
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

		public OleAutoObjectFromFile(string cFileName) : base(BindToFile(cFileName))
		{
			_cFileName = cFileName;
		}

		// Without monikers (Mono throws NotImplementedException) the object is not initialised, as with an unknown ProgID.
		private static object BindToFile(string cFileName)
		{
			// Any failure, not just the Mono case, yields null for the base constructor.
			try
			{
				return Marshal.BindToMoniker(cFileName);
			}
			catch (Exception)
			{
				return null;
			}
		}

		public string cFileName
		{ get { return _cFileName; } }
	}
}
