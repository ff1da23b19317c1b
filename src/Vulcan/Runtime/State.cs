/*
 * Holds the runtime's global settings in one static class: data-driver options, number and date
 * formatting, string collation, search paths, the current workarea and a scratch buffer for native
 * calls. The static constructor sets defaults. It binds the native CompareStringA entry points
 * from Coreloc.dll on WinCE or kernel32.dll elsewhere, and builds the identity weight table.
 * Setting International drives the DateFormat, DecimalSep and ThousandSep setters, and the
 * separator setters replace the calling thread's CultureInfo. Fields marked ThreadStatic (paths,
 * defaults, workarea, scratch memory, sequence depth) are per thread; all other fields are shared
 * by every thread.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Collections.Generic;

using System.IO;
using System.Text;

using System.Globalization;
namespace Vulcan.Runtime
{
	using SDWORD = System.UInt32;
	using PSZ = System.String;

	public static class State
	{
		/// <summary>
		/// Size of the RddInfo slot array used by SetRddInfo for ordinals from _SET_USER upward.
		/// </summary>
		const int RDD_INFO = 100;
		/// <summary>
		/// Lowest ordinal SetRddInfo handles; anything below it returns false with a null value.
		/// </summary>
		const int _SET_MEMOBLOCKSIZE = 101;
		const int _SET_DEFAULTRDD = 102;
		const int _SET_MEMOEXT = 103;
		const int _SET_AUTOOPEN = 104;
		const int _SET_AUTOORDER = 105;
		const int _SET_HPLOCKING = 106;
		const int _SET_NEWINDEXLOCK = 107;
		const int _SET_AUTOSHARE = 108;
		const int _SET_STRICTREAD = 109;
		const int _SET_BLOB_CIRCULAR_ARRAY_REF = 110;
		const int _SET_OPTIMIZE = 111;
		const int _SET_FOXLOCK = 112;
		const int _SET_WINCODEPAGE = 113;
		const int _SET_DOSCODEPAGE = 114;
		const int RDD_INFO_MAX = 114;
		/// <summary>
		/// Ordinals at or above this are offsets into RddInfo: 200 maps to slot 0, 299 to slot 99,
		/// and 300 is rejected.
		/// </summary>
		const int _SET_USER = 200;
		const SDWORD SORT_STRINGSORT = 0x00001000;   // STRING SORT is used by CompareString for some reason

		/// <summary>
		/// SetRddInfo casts an integer to this enum by position, so 0 is NoChange, 1 Auto and 2
		/// ForceExclusive; reordering members changes stored meanings.
		/// </summary>
		public enum AutoShareMode
		{
			NoChange,		// Keep as is
			Auto,			// Reset to platform default
			ForceExclusive,	// Set Exclusive
		}
		/// <summary>
		/// Captured in the static constructor; WinCE selects the Coreloc.dll bindings and skips the
		/// unload hook.
		/// </summary>
		public static PlatformID	Platform;

		public static bool		UseWinApiFileStream;
		public static bool		Exclusive;
		static public bool		SoftSeek;
		static public bool		Unique;
		static public bool		Ansi;
		static public bool		Deleted;
		public static bool		NetErr;
		static public bool		AutoOrder;
		static public AutoShareMode	AutoShare;
		static public bool		AutoOpen;
		static public bool		Optimize;
		static public bool		FoxLock;
		static public bool		HPLocking;
		static public bool		NewIndexLock;
		static public bool		BlobCircularRef;
		static public bool		StrictRead;
		static public string	MemoExt;
		static public SDWORD	MemoBlockSize;
		static public string	DefaultRDD;
		public static uint LockRetries;
		static public uint		RddCodePage;
		public static ErrorInfo		ErrInfo;
		/// <summary>
		/// Holds user-defined values for SetRddInfo ordinals 200 to 299; slots start null.
		/// </summary>
		static object[] RddInfo;
		public static bool Fixed;
		public static uint Decimals;
		private static uint _DecimalSep;
		/// <summary>
		/// The setter stores the character code and builds a copy of the current culture with that
		/// decimal separator. If the result clashes with the group separator, the group separator
		/// is moved aside. Only the calling thread's culture is replaced, while _DecimalSep is
		/// shared.
		/// </summary>
		public static uint DecimalSep
		{
			get {return _DecimalSep;}
			set
			{
				_DecimalSep = value;
                CultureInfo CurCulture = (CultureInfo)CultureInfo.CurrentCulture.Clone();
                StringBuilder sb = new StringBuilder(1);
                sb.Append((char)value);
                string str = sb.ToString();

                // Nothing is cloned into place when the culture already uses this separator.
                if (CurCulture.NumberFormat.NumberDecimalSeparator != str)
                {
                    CurCulture.NumberFormat.NumberDecimalSeparator = str;
                    // Example: a culture with "." decimal and "," group, set to ',' gives decimal
                    // "," and group "."; a clash on any other character turns the group separator
                    // into a space.
                    if (CurCulture.NumberFormat.NumberDecimalSeparator == CurCulture.NumberFormat.NumberGroupSeparator)
                        if (CurCulture.NumberFormat.NumberGroupSeparator == ".")
                            CurCulture.NumberFormat.NumberGroupSeparator = ",";
                        else if (CurCulture.NumberFormat.NumberGroupSeparator == ",")
                            CurCulture.NumberFormat.NumberGroupSeparator = ".";
                        else CurCulture.NumberFormat.NumberGroupSeparator = " ";
                    // Affects only the current thread; other threads keep their own culture.
                    System.Threading.Thread.CurrentThread.CurrentCulture = CurCulture;
                }
			}
		}
		private static uint _ThousandSep;
		/// <summary>
		/// Mirror of DecimalSep. It sets the group separator and, on a clash, moves the decimal
		/// separator between "." and ",", or to a space for any other character.
		/// </summary>
		public static uint ThousandSep
		{
			get {return _ThousandSep;}
			set
			{
				_ThousandSep = value;

                CultureInfo CurCulture = (CultureInfo)CultureInfo.CurrentCulture.Clone();
                StringBuilder sb = new StringBuilder(1);
                sb.Append((char)value);
                string str = sb.ToString();

                if (CurCulture.NumberFormat.NumberGroupSeparator != str)
                {
                    CurCulture.NumberFormat.NumberGroupSeparator = str;
                    if (CurCulture.NumberFormat.NumberDecimalSeparator == CurCulture.NumberFormat.NumberGroupSeparator)
                        if (CurCulture.NumberFormat.NumberDecimalSeparator == ".")
                            CurCulture.NumberFormat.NumberDecimalSeparator = ",";
                        else if (CurCulture.NumberFormat.NumberDecimalSeparator == ",")
                            CurCulture.NumberFormat.NumberDecimalSeparator = ".";
                        else CurCulture.NumberFormat.NumberDecimalSeparator = " ";
                    System.Threading.Thread.CurrentThread.CurrentCulture = CurCulture;
                }
            }
		}

		public static bool		Science;
		public static double	FloatDelta;
		public static bool		DigitFixed;
		public static int		Digits;
		public static uint		CPU;
		public static uint		Math;
		static public string	Color;
		public static bool		Bell;
		public static bool		Exact;

		public static Exception	LastError;

		/// <summary>
		/// The code page and CompareStringA imports come in pairs: Coreloc.dll for WinCE and
		/// kernel32.dll otherwise. Only the pair matching Platform is called.
		/// </summary>
		[DllImport("Coreloc.dll", EntryPoint="GetACP")]
		static extern uint GetACPCF();
		[DllImport("Coreloc.dll", EntryPoint="GetOEMCP")]
		static extern uint GetOEMCPCF();
		[DllImport("kernel32.dll", EntryPoint = "GetACP")]
		static extern uint GetACPWin();
		[DllImport("kernel32.dll", EntryPoint = "GetOEMCP")]
		static extern uint GetOEMCPWin();
		/// <summary>
		/// Pointer and array overloads of CompareStringA; the static constructor binds one of each
		/// pair to oCompareString_DelP and oCompareString_DelA.
		/// </summary>
		[DllImport("Coreloc.dll", EntryPoint="CompareStringA")]
		static unsafe extern int CompareString_CFP(SDWORD LCID, SDWORD cmpFlags, byte* bString1, SDWORD chCount1,
			byte* bString2, SDWORD chCount2);
		[DllImport("Coreloc.dll", EntryPoint="CompareStringA")]
		static extern int CompareString_CFA(SDWORD LCID, SDWORD cmpFlags, byte[] bString1, SDWORD chCount1,
			byte[] bString2, SDWORD chCount2);
		[DllImport("kernel32.dll", EntryPoint = "CompareStringA")]
		static unsafe extern int CompareString_WinP(SDWORD LCID, SDWORD cmpFlags, byte* bString1, SDWORD chCount1,
			byte* bString2, SDWORD chCount2);
		[DllImport("kernel32.dll", EntryPoint = "CompareStringA")]
		static extern int CompareString_WinA(SDWORD LCID, SDWORD cmpFlags, byte[] bString1, SDWORD chCount1,
			byte[] bString2, SDWORD chCount2);

		/// <summary>
		/// Runs once before the first use of State. The International setter runs early, so the
		/// thread that first touches State gets its culture rewritten. MacroCompilerClass ends null
		/// here; the MacroCompiler getter falls back to MacroCompilerWrapper on first use.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		static unsafe State()
		{
			MacroCompilerClass = typeof(MacroCompilerWrapper);
			// Replaced by the International setter on the next line, which also sets _Collation to
			// WINDOWS and loads date and number settings from the current culture.
			_International = CollationMode.CLIPPER;
			International = "WINDOWS";

			Ansi = true;   // AnsiCDP is the default on Windows!
			AutoOrder = true;
			AutoOpen = true;
			AutoShare = AutoShareMode.Auto;
			Optimize = true;

			MemoBlockSize = 32;
			DefaultRDD = "DBFNTX";
			LockRetries = 1;

			RddInfo = new object[RDD_INFO];

		    ErrInfo = new ErrorInfo();
            Exclusive = true;

			Color = "W/N,N/W,N/N,N/N,N/W";
			Bell = true;

			Digits = 10;
			FloatDelta = 1e-13;

			RddCodePage = 0;
        	Platform = Environment.OSVersion.Platform;

			// The compare delegates must be bound before StringCompare is used in WINDOWS
			// collation, or the call fails on a null delegate.
			if (Platform != PlatformID.WinCE)
			{
				oCompareString_DelA = CompareString_WinA;
				oCompareString_DelP = CompareString_WinP;
			}
			else
			{
				oCompareString_DelA = CompareString_CFA;
				oCompareString_DelP = CompareString_CFP;
			}

            // Must run before CharWeight is assigned below, because it creates the USCharWeight
            // array that CharWeight starts out referencing.
            SetUSCollation();

			CharWeight = USCharWeight;
			_MacroCompiler = null;
			MacroCompilerClass = null;
			UseWinApiFileStream = true;

			if (Platform != PlatformID.WinCE)
				WireProcessExitEvent();
		}

		/// <summary>
		/// Subscribes to DomainUnload of the current AppDomain, so cleanup runs when the domain is
		/// unloaded.
		/// </summary>
		private static void WireProcessExitEvent()
		{
			AppDomain.CurrentDomain.DomainUnload += new EventHandler(CurrentDomain_ProcessExit);
		}

		/// <summary>
		/// Disposes the cached macro compiler if it implements IDisposable and clears the field, so
		/// a later MacroCompiler read would build a new one, then forces a collection.
		/// </summary>
		static void CurrentDomain_ProcessExit(object sender, EventArgs e)
		{
			IDisposable disp = _MacroCompiler as IDisposable;
			if (disp != null)
				disp.Dispose();
			_MacroCompiler = null;
			GC.Collect();
		}

		// This function SHOULD send back info from the selected RDD, but it doesn't.
		public static bool SetRddInfo(int nOrdinal, ref object oValue)
		{
			// Ordinals 101 to 199 swap a named setting. The old value comes back through oValue,
			// and a null oValue only queries. An unhandled ordinal in that range, such as 150,
			// returns false with oValue null. Ordinals of 200 and above read or write RddInfo
			// slots.
			if (nOrdinal >= _SET_MEMOBLOCKSIZE)
			{
				if (nOrdinal < _SET_USER)
				{
					object oldVal;
					bool result;

					result = true;
					switch (nOrdinal)
					{
						case _SET_MEMOBLOCKSIZE:
							oldVal = MemoBlockSize;
							// Null means query only; the current value is still returned through
							// oValue.
							if (oValue != null)
								MemoBlockSize = System.Convert.ToUInt32(oValue);
							break;
						case _SET_DEFAULTRDD:
							oldVal = DefaultRDD;
							if (oValue != null)
								DefaultRDD = System.Convert.ToString(oValue);
							break;
						case _SET_MEMOEXT:
							oldVal = MemoExt;
							if (oValue != null)
								MemoExt = System.Convert.ToString(oValue);
							break;
						case _SET_AUTOOPEN:
							oldVal = AutoOpen;
							if (oValue != null)
								AutoOpen = System.Convert.ToBoolean(oValue);
							break;
						case _SET_AUTOORDER:
							oldVal = AutoOrder;
							if (oValue != null)
								AutoOrder = System.Convert.ToBoolean(oValue);
							break;
						case _SET_HPLOCKING:
							oldVal = HPLocking;
							if (oValue != null)
								HPLocking = System.Convert.ToBoolean(oValue);
							break;
						case _SET_NEWINDEXLOCK:
							oldVal = NewIndexLock;
							if (oValue != null)
								NewIndexLock = System.Convert.ToBoolean(oValue);
							break;
						case _SET_AUTOSHARE:
							oldVal = AutoShare;
							if (oValue != null)
								AutoShare = (AutoShareMode) System.Convert.ToInt32(oValue);
							break;
						case _SET_STRICTREAD:
							oldVal = StrictRead;
							if (oValue != null)
								StrictRead = System.Convert.ToBoolean(oValue);
							break;
						case _SET_BLOB_CIRCULAR_ARRAY_REF:
							oldVal = BlobCircularRef;
							if (oValue != null)
								BlobCircularRef = System.Convert.ToBoolean(oValue);
							break;
						case _SET_OPTIMIZE:
							oldVal = Optimize;
							if (oValue != null)
								Optimize = System.Convert.ToBoolean(oValue);
							break;
						case _SET_FOXLOCK:
							oldVal = FoxLock;
							if (oValue != null)
								FoxLock = System.Convert.ToBoolean(oValue);
							break;
						case _SET_WINCODEPAGE :
							// Reading WinCodePage asks the OS when the stored value is zero, so
							// the old value reported is the real code page, never 0.
							oldVal = WinCodePage;
							if (oValue != null)
								WinCodePage = System.Convert.ToUInt32(oValue);
							break;
						case _SET_DOSCODEPAGE :
							oldVal = DosCodePage;
							if (oValue != null)
								DosCodePage = System.Convert.ToUInt32(oValue);
							break;
						default:
							result = false;
							oldVal = null;
							break;
					}
					oValue = oldVal;
					return result;
				}
				else
				{
					object oldVal;
					// Example: ordinal 250 becomes slot 50.
					nOrdinal -= _SET_USER;
					// Out-of-range slots return false and leave oValue untouched, unlike the
					// named-setting branch, which sets it to null.
					if (nOrdinal < RddInfo.Length)
					{
						oldVal = RddInfo[nOrdinal];
						if (oValue != null)
							RddInfo[nOrdinal] = oValue;
						oValue = oldVal;
						return true;
					}
					return false;
				}
			}

			// Default branch if nothing matched. Set to null.
			oValue = null;

			return false;
		}

		/// <summary>
		/// Builds the compiler lazily through reflection with the parameterless constructor of
		/// MacroCompilerClass, public or not. If the object is not an IMacroCompiler, or
		/// construction throws, the getter returns null and tries again on the next read. A throw
		/// also fills ErrInfo.
		/// </summary>
		public static IMacroCompiler MacroCompiler
		{
			get
			{
				if (_MacroCompiler == null)
				{
					try
					{
						if (MacroCompilerClass == null)
							MacroCompilerClass = typeof(MacroCompilerWrapper);

						if (MacroCompilerClass != null)
						{
							// A null member name with CreateInstance invokes the type's
							// constructor with no arguments.
							object o = MacroCompilerClass.InvokeMember(null, BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic |
													BindingFlags.Instance | BindingFlags.CreateInstance, null, null, null);
							if (o is IMacroCompiler)
								_MacroCompiler = (IMacroCompiler)o;
						}
					}
                    catch (Exception ex)
                    {
                        _MacroCompiler = null;
                        ErrInfo.Description = ex.Message;
                        ErrInfo.SubSystem = "VulcanRT";
                        ErrInfo.GenCode = (uint)GenCodes.EG_CORRUPTION;
                        ErrInfo.SubCode = (uint)SubCodes.EDB_CREATEINSTANCE;
                        ErrInfo.Severity = 3;
                        ErrInfo.CanDefault = false;
                    }
				}
				return _MacroCompiler;
			}
		}
		public static Module AppModule;
		public static bool CompilerOptionOvf;    // command-line -ovf
		public static bool CompilerOptionFOvf;   // command-line -fovf
		public static bool CompilerOptionVO11;
		public static Type MacroCompilerClass;
		private static IMacroCompiler _MacroCompiler;
		private static byte[] CharWeight;

		/// <summary>
		/// The getter joins the current thread's entries with ';'. The setter turns '/' into the
		/// directory separator, splits on ',' or ';' and drops empty pieces. It counts first, then
		/// fills an array of that exact size. Example on Windows: "c:/a;;b,c" stores
		/// ["c:\a","b","c"] and reads back as "c:\a;b;c".
		/// </summary>
		static public string Path
		{
			get
			{
				StringBuilder path = new StringBuilder();
				bool bFirst = true;
				foreach (string lptstrPath in PathArray)
				{
					if (bFirst)
						bFirst = false;
					else
						path.Append(";");
					path.Append(lptstrPath);
				}
				return path.ToString();
			}
			set
			{
				value = value.Replace('/', System.IO.Path.DirectorySeparatorChar);
				int iSize = 0;
				foreach (string lptstrPath in value.Split(new char[] { ',', ';' }))
					if (!String.IsNullOrEmpty(lptstrPath))
						iSize++;
				lpstrPath = new string[iSize];
				iSize = 0;
				foreach (string lptstrPath in value.Split(new char[] { ',', ';' }))
					if (!String.IsNullOrEmpty(lptstrPath))
						lpstrPath[iSize++] = lptstrPath;
			}
		}
		/// <summary>
		/// Per thread: each new thread starts with no paths, and PathArray turns that into an empty
		/// array.
		/// </summary>
		[System.ThreadStatic]
		static internal string[] lpstrPath;
		static public string[] PathArray
		{
			get
			{
				if (lpstrPath == null)
					lpstrPath = new string[0];
				return lpstrPath;
			}
		}
		[System.ThreadStatic]
		static internal string lptstrDefault;
		/// <summary>
		/// Reads "" when unset; assigning null or "" clears it, and other values are normalized by
		/// fixupPath.
		/// </summary>
		static public string Default
		{
			get
			{
				if (lptstrDefault != null)
					return lptstrDefault;
				else
					return "";
			}
			set
			{
				lptstrDefault = fixupPath(value);
			}
		}
		[System.ThreadStatic]
		static internal string lptstrDefaultDir;
		static public string DefaultDir
		{
			get
			{
				if (lptstrDefaultDir != null)
					return lptstrDefaultDir;
				else
					return "";
			}
			set
			{
				lptstrDefaultDir = fixupPath(value);
			}
		}

		/// <summary>
		/// Null or empty becomes null. Otherwise '/' becomes the directory separator, and a path
		/// already ending in ':' or the separator is kept. A single character gets ':' where that
		/// is the volume separator ("C" becomes "C:"), and anything else gets a trailing separator
		/// ("C:/data" becomes "C:\data\").
		/// </summary>
		private static string fixupPath(string path)
		{
			if (String.IsNullOrEmpty(path))
				path = null;
			else
			{
				path = path.Replace('/', System.IO.Path.DirectorySeparatorChar);
				if (path.EndsWith(":") || path[path.Length - 1] == System.IO.Path.DirectorySeparatorChar)
				{
					// OK
				}
				else if (path.Length == 1 && System.IO.Path.VolumeSeparatorChar == ':')
					path += ':';
				else
					path += System.IO.Path.DirectorySeparatorChar;
			}
			return path;
		}
		[System.ThreadStatic]
		static internal string noMethodName;
		/// <summary>
		/// The stored name keeps its case; the getter uppercases it with the current culture on
		/// every read and passes null through.
		/// </summary>
		static public string NoMethod
		{
			get { return noMethodName == null ? null : noMethodName.ToUpper(); }
			set { noMethodName = value; }
		}
		[System.ThreadStatic]
		static internal string fpathname;
		/// <summary>
		/// Lazily replaces null with an empty string, per thread.
		/// </summary>
		static public string FPathName
		{
			get
			{
				if (fpathname == null)
					fpathname = String.Empty;
				return fpathname;
			}
			set { fpathname = value; }
		}

		/// <summary>
		/// Identity weights, byte i maps to i, so CLIPPER collation without a nation table compares
		/// raw byte values.
		/// </summary>
		private static void SetUSCollation()
		{
			USCharWeight = new byte[256];
			for (int i = 0; i < 256; i++) USCharWeight[i] = (byte)i;
		}
		/// <summary>
		/// Names are parsed case-insensitively; an unknown or null name is swallowed and the
		/// previous mode kept.
		/// </summary>
		public static string Collation
		{
			get { return _Collation.ToString().ToUpper(CultureInfo.InvariantCulture); }
			set
			{
				try
				{
					_Collation = (CollationMode)Enum.Parse(typeof(CollationMode), value, true);
				}
				catch
				{
				}
			}
		}
		// NationDLL merely sets the CharWeight Table
		public static string 		NationDLL		{ get { return _NationDLL; } }

		/// <summary>
		/// Only bData is used. At least 256 bytes makes that array the weight table (by reference,
		/// extra bytes never indexed) and records the name. A shorter array restores the identity
		/// table and clears the name. A null array throws inside the try and returns false with the
		/// table unchanged.
		/// </summary>
		public static bool SetNatDLL(PSZ cNewDLL, byte[] bData)
		{
			// We can not load the DLL in Vulcan.NET.
			// Just use it to check if we have 256 bytes worth of data.

			bool bResult;

			try
			{
				if (bData.Length >= 256)
				{
					CharWeight = bData;
					_NationDLL = cNewDLL;
					bResult = true;
				}
				else
				{
					CharWeight = USCharWeight;
					_NationDLL = null;
					bResult = false;
				}
			}
			catch // IOException
			{
				// we failed, keep default as is.
				bResult = false;
			}

			return bResult;
		} // SetNatDLL

		// Do NOT make this readonly!
		private static byte[] USCharWeight;
		/// <summary>
		/// Shared by Collation and International; the getters report these names in upper case.
		/// </summary>
		public enum CollationMode
		{
			WINDOWS,
			CLIPPER
		} // CollationMode
		/// <summary>
		/// Selects the StringCompare path: WINDOWS calls the OS, CLIPPER uses CharWeight. Shared by
		/// all threads.
		/// </summary>
		private static CollationMode _Collation;
		[System.ThreadStatic]
		private static uint currentWorkarea;
		/// <summary>
		/// A thread that never set a workarea reads 1; storing 0 also reads back as 1, and the
		/// getter writes the 1 into the field.
		/// </summary>
		static public uint CurrentWorkarea
		{
			get
			{
				if (currentWorkarea == 0)
					currentWorkarea = 1;
				return currentWorkarea;
			}
			set { currentWorkarea = value; }
		}

		[System.ThreadStatic]
		private static Stack<uint> workareaStack;
		/// <summary>
		/// Saves the raw field, not the property, so a thread that never read its workarea saves 0,
		/// which the getter later maps to 1 after a pop. Pushes and pops must pair.
		/// </summary>
		public static void PushCurrentWorkarea(uint newWorkarea)
		{
			if (workareaStack == null)
				workareaStack = new Stack<uint>();
			workareaStack.Push(currentWorkarea);
			currentWorkarea = newWorkarea;
		}

		/// <summary>
		/// A thread with no stack yet gets an empty one and keeps its workarea; popping an existing
		/// empty stack throws InvalidOperationException.
		/// </summary>
		public static void PopCurrentWorkarea()
		{
			if (workareaStack == null)
			{
				workareaStack = new Stack<uint>();
				return;
			}
			currentWorkarea = workareaStack.Pop();
		}
		[System.ThreadStatic]
		static internal int dbAvgCount;
		public static int DBAvgCount
		{
			get { return dbAvgCount; }
			set { dbAvgCount = value; }
		}
		/// <summary>
		/// WINDOWS mode passes the same length for both buffers to CompareStringA, which returns 1,
		/// 2 or 3 for less, equal or greater; subtracting 2 gives -1, 0 or 1, and a failure result
		/// of 0 gives -2. CLIPPER mode compares weights byte by byte and the first difference
		/// decides; with identity weights, 'A' (65) against 'a' (97) gives -1. Both buffers must
		/// hold uiLen bytes; zero length returns 0.
		/// </summary>
		public static unsafe int StringCompare(byte* abLHS, byte* abRHS, uint uiLen)
		{
			if (_Collation == CollationMode.WINDOWS)
			{
				int result = oCompareString_DelP(LCID, SORT_STRINGSORT, abLHS, uiLen, abRHS, uiLen);
				result -= 2;
				return result;
			}
			else
			{
				for (uint i = 0; i < uiLen; i++)
				{
					byte bLHSChar = abLHS[i];
					byte bRHSChar = abRHS[i];
					bLHSChar = CharWeight[bLHSChar];
					bRHSChar = CharWeight[bRHSChar];
					if (bLHSChar < bRHSChar)
						return -1;
					if (bLHSChar > bRHSChar)
						return 1;
				}
				return 0;
			}
		}
		/// <summary>
		/// Same two paths as the pointer overload, working on managed arrays through the
		/// array-bound delegate.
		/// </summary>
		public static int StringCompare(byte[] abLHS, byte[] abRHS, uint uiLen)
		{
			if (_Collation == CollationMode.WINDOWS)
			{
				int result = oCompareString_DelA(LCID, SORT_STRINGSORT, abLHS, uiLen, abRHS, uiLen);
				result -= 2;
				return result;
			}
			else
			{
				for (uint i = 0; i < uiLen; i++)
				{
					byte bLHSChar = abLHS[i];
					byte bRHSChar = abRHS[i];
					bLHSChar = CharWeight[bLHSChar];
					bRHSChar = CharWeight[bRHSChar];
					if (bLHSChar < bRHSChar)
						return -1;
					if (bLHSChar > bRHSChar)
						return 1;
				}
				return 0;
			}
		}

		/// <summary>
		/// The signatures match the CompareStringA imports, so either DLL's function can be bound
		/// without changing callers.
		/// </summary>
		public unsafe delegate int CompareString_DelP(SDWORD LCID, SDWORD cmpFlags, byte* bString1, SDWORD chCount1,
			byte* bString2, SDWORD chCount2);
		public delegate int CompareString_DelA(SDWORD LCID, SDWORD cmpFlags, byte[] bString1, SDWORD chCount1,
			byte[] bString2, SDWORD chCount2);
		public static CompareString_DelA oCompareString_DelA;
		public static CompareString_DelP oCompareString_DelP;

		/// <summary>
		/// Zero means unknown: each read while zero asks the OS again, so assigning 0 restores the
		/// system code page.
		/// </summary>
		public static uint WinCodePage
		{
			get
			{
				if (_WinCodePage == 0)
					// Avoid a TypeLoadException resulting from static initializers
					// not running under CE
					if (Environment.OSVersion.Platform != PlatformID.WinCE)
						_WinCodePage = GetACPWin();
					else
						_WinCodePage = GetACPCF();
				return _WinCodePage;
			}
			set { _WinCodePage = value; }
		}
		public static uint DosCodePage
		{
			get
			{
				if (_DosCodePage == 0)
					// Avoid a TypeLoadException resulting from static initializers
					// not running under CE
					if (Environment.OSVersion.Platform != PlatformID.WinCE)
						_DosCodePage = GetOEMCPWin();
					else
						_DosCodePage = GetOEMCPCF();
				return _DosCodePage;
			}
			set { _DosCodePage = value; }
		}
		/// <summary>
		/// Cached from the culture current at first read, including the static constructor's
		/// compares; later culture changes are not picked up unless _LCID is reset to 0.
		/// </summary>
		public static uint LCID
		{
			get
			{
				if (_LCID == 0)
					_LCID = (uint)CultureInfo.CurrentCulture.LCID;
				return _LCID;
			}
		}

		/// <summary>
		/// Setting derives Century from "YYYY" and a blank mask with D, M and Y turned into spaces
		/// ("DD.MM.YYYY" gives "  .  .    "). It also derives a .NET pattern with d and y
		/// lowercased and '/' quoted as a literal ("MM/DD/YYYY" gives "MM'/'dd'/'yyyy"), plus a
		/// DateCountry code from an exact, case-sensitive match; other formats give 0.
		/// </summary>
		static public string DateFormat
		{
			get { return _DateFormat; }
			set
			{
				_DateFormat = value;
				Century = value.IndexOf("YYYY") != -1;
				_DateFormat_Empty = value.Replace('D', ' ').Replace('M', ' ').Replace('Y', ' ');
				_DateFormat_Internal = value.Replace('D', 'd').Replace('Y', 'y').Replace("/", "'/'");
				switch (_DateFormat)
				{
					case "MM/DD/YY":
					case "MM/DD/YYYY":
						DateCountry = 1;
						break;
					case "YY.MM.DD":
					case "YYYY.MM.DD":
						DateCountry = 2;
						break;
					case "DD/MM/YY":
					case "DD/MM/YYYY":
						DateCountry = 3;
						break;
					case "DD.MM.YY":
					case "DD.MM.YYYY":
						DateCountry = 5;
						break;
					case "DD-MM-YY":
					case "DD-MM-YYYY":
						DateCountry = 6;
						break;
					case "YY/MM/DD":
					case "YYYY/MM/DD":
						DateCountry = 7;
						break;
					case "MM-DD-YY":
					case "MM-DD-YYYY":
						DateCountry = 8;
						break;
					default:
						DateCountry = 0;
						break;
				}
			}
		}
		static public string DateFormat_Empty		{ get { return _DateFormat_Empty; } }
		static public string DateFormat_Internal	{ get { return _DateFormat_Internal; } }

		/// <summary>
		/// The name is parsed case-insensitively. CLIPPER loads fixed settings; WINDOWS derives
		/// them from the current culture. In both cases the separator setters rewrite the thread
		/// culture, DecimalSep first. Example: under "," decimal and "." group, CLIPPER's
		/// DecimalSep '.' pushes the group to ',', so ThousandSep ',' then changes nothing.
		/// </summary>
		public static string International
		{
			get { return _International.ToString().ToUpper(CultureInfo.InvariantCulture); }
			set
			{
				try
				{
					_International = (CollationMode)Enum.Parse(typeof(CollationMode), value, true);

					if (_International == CollationMode.CLIPPER)
					{
						AMExt = String.Empty;
						PMExt = String.Empty;
						AmPm = false;
						Century = false;
						DateCountry = 1;
						TimeSep = ':';
						Decimals = 2;
						DecimalSep = (uint)'.';
						ThousandSep = (uint)',';
						DateFormat = "MM/DD/YY";
						_Collation = CollationMode.CLIPPER;
					}
					else
					{
						DateTimeFormatInfo dfi = DateTimeFormatInfo.CurrentInfo;
						AMExt = dfi.AMDesignator;
						PMExt = dfi.PMDesignator;
						AmPm = (dfi.ShortTimePattern.IndexOf("tt") != -1);
						TimeSep = dfi.TimeSeparator[0];
						// Runs of m collapse to one m and then double, and runs of d likewise:
						// "M/d/yyyy" becomes "mm/dd/yyyy", giving DateFormat "MM/DD/YYYY" and
						// DateCountry 1. Year letters are left as they are.
						string pattern = dfi.ShortDatePattern.ToLower();
						while (pattern.IndexOf("mm") != -1) pattern = pattern.Replace("mm", "m");
						pattern = pattern.Replace("mmmm", "m");
						pattern = pattern.Replace("mmm", "m");
						pattern = pattern.Replace("m", "mm");
						while (pattern.IndexOf("dd") != -1) pattern = pattern.Replace("dd", "d");
						pattern = pattern.Replace("d", "dd");

						Century = pattern.IndexOf("yyyy") != -1;

						DateFormat = pattern.ToUpper();

						Decimals = 2;
						NumberFormatInfo nfi = NumberFormatInfo.CurrentInfo;
						DecimalSep = nfi.NumberDecimalSeparator[0];
						ThousandSep = nfi.NumberGroupSeparator[0];
						// Only the WINDOWS branch sets the epoch fields; switching to CLIPPER
						// leaves their previous values.
						Epoch = 1910;
						EpochCent = 2000;
						EpochYear = 10;

						_Collation = CollationMode.WINDOWS;
					}
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Per-thread nesting depth: CanBreak is true while any Enter lacks its matching Exit, so
		/// the two calls must pair.
		/// </summary>
		[System.ThreadStatic]
		static internal uint inBeginSequence;
		public static void EnterBeginSequence() { ++inBeginSequence; }
		public static void ExitBeginSequence() { --inBeginSequence; }
		public static bool CanBreak { get { return inBeginSequence != 0; } }

		private static uint _WinCodePage;
		private static uint _DosCodePage;
		/// <summary>
		/// Releases the current block first, then allocates at least 256 bytes: a request for 100
		/// yields 256. Any earlier contents are lost.
		/// </summary>
		private static void InitializeScratchData(int size)
		{
			try
			{
				Marshal.FreeHGlobal(scratchData);
			}
			catch (Exception)
			{
			}
			size = System.Math.Max(size, 256);
			scratchDataSize = size;
			scratchData = Marshal.AllocHGlobal(scratchDataSize);
		}
		[System.ThreadStatic]
		static internal IntPtr scratchData;
		// One location for any scratch/temporary/etc data that needs to be passed to/from external modules or across different programming languages
		public static unsafe byte* ScratchData { get { return ((byte*)scratchData.ToPointer()); } }
		[System.ThreadStatic]
		static internal int scratchDataSize;
		/// <summary>
		/// The first read allocates 256 bytes. A set allocates on first use, then grows only to a
		/// larger size with a fresh block whose contents are not kept, and never shrinks. Example:
		/// 100 gives 256, then 1000 gives 1000, then 500 stays 1000.
		/// </summary>
		public static int ScratchDataSize
		{
			get
			{
				if (scratchDataSize == 0)
					InitializeScratchData(0);
				return scratchDataSize;
			}
			set
			{
				if (scratchDataSize == 0)
					InitializeScratchData(value);
				if (value > scratchDataSize)
				{
					try
					{
						Marshal.FreeHGlobal(scratchData);
					}
					catch (Exception)
					{
					}

					scratchDataSize = value;
					scratchData = Marshal.AllocHGlobal(scratchDataSize);
				}
			}
		}

		private static string _DateFormat;
		private static string _DateFormat_Empty;
		private static string _DateFormat_Internal;
		public static bool Century;
		public static uint Epoch;
		public static uint EpochYear;
		public static uint EpochCent;
		public static uint DateCountry;
		/// <summary>
		/// Stores a character code: ':' under CLIPPER, or the first character of the culture's time
		/// separator.
		/// </summary>
		public static uint TimeSep;
		public static string AMExt;
		public static string PMExt;
		public static bool AmPm;
		/// <summary>
		/// Cache behind LCID; zero triggers a fresh read from the current culture.
		/// </summary>
		public static uint _LCID;
		private static CollationMode _International;
		private static string _NationDLL;
	}
}
