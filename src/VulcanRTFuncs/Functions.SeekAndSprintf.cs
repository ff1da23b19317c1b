/*
 * Runtime helper functions share one partial static class. They cover memo line extraction and
 * position-to-line/column mapping built on WrapLineLength and GetMemoLine. Database wrappers
 * resolve the current work area, call into the RDD, and route failures through DoError or
 * RaiseDbError. Paired global-setting functions read a value from Vulcan.Runtime.State or a static
 * field, and the one-argument overload writes the new value and returns the old one. The rest are
 * string, symbol, time, process and reflection utilities. Clipper-convention functions unpack
 * their params array by position, so missing trailing arguments stay at their default (NIL) before
 * per-argument defaults are applied.
 */
using System;
using Vulcan;

namespace VulcanRTFuncs {
    public sealed partial class Functions {

		// This is a callable function
		public static string MLine(Vulcan.__Usual cMemo, Vulcan.__Usual nLineNum, ref uint nIndex) {
			string sMemo = "";
			string sLine = "";
			// A non-string memo raises a data type error naming argument 1 instead of being
			// treated as empty.
			if (cMemo.IsString)
				sMemo = (string)cMemo;
			else
				throw Vulcan.Error.DataTypeError("MLine", "cMemo", 1u, new Vulcan.__Array(new Vulcan.__Usual[] { cMemo }));
			// This is a 1 based function
			// Specify a default if the caller does not specify a line number
			uint nLn;
			// A NIL line number defaults to the first line, because the line number is 1-based.
			if (nLineNum == Vulcan.__Usual._NIL)
				nLn = 1;
			else if (nLineNum.IsNumeric)
				nLn = (uint)nLineNum;
			else
				throw Vulcan.Error.DataTypeError("MLine", "nLineNum", 2u, new Vulcan.__Array(new Vulcan.__Usual[] { nLineNum }));
			// Lines are only extracted while the caller's index still lies inside the memo; past
			// the end the result is an empty string.
			if (nIndex < (uint)sMemo.Length)
				sLine = Trim(GetMemoLine(sMemo, nLn, 79, 4, true, false, ref nIndex));
			else
				sLine = "";
			// The index is advanced by the wrapped length of the line at nIndex, using the same
			// width 79 and tab size 4 as GetMemoLine. Repeated calls with the same nIndex variable
			// therefore step through the memo one wrapped line at a time. GetMemoLine also
			// receives nIndex by reference, so the advance starts from whatever value it leaves
			// there.
			nIndex += (uint)WrapLineLength(sMemo, (int)nIndex, 79, 4, true);

			return sLine;
		}

		[Vulcan.Internal.ClipperCallingConvention(new string[] { "cMemo", "nLineLen", "nPos", "nTabSize", "lWrap" })]
		public static Vulcan.__Array MPosToLc(params Vulcan.__Usual[] a) {
			Vulcan.__Usual cMemo = default;
			Vulcan.__Usual nLineLen = default;
			Vulcan.__Usual nPos = default;
			Vulcan.__Usual nTabSize = default;
			Vulcan.__Usual lWrap = default;
			// Arguments are unpacked positionally. A caller passing only the memo leaves the other
			// four parameters NIL, and they take the defaults below.
			if (a != null && a.Length > 0) {
				cMemo = a[0];
				if (a.Length > 1) {
					nLineLen = a[1];
					if (a.Length > 2) {
						nPos = a[2];
						if (a.Length > 3) {
							nTabSize = a[3];
							if (a.Length > 4)
								lWrap = a[4];
						}
					}
				}
			}
			// Check for any errors
			string sMemo = "";
			// lErr makes the function return {0, 0} for a non-string memo or a missing position,
			// while wrongly typed optional arguments throw instead.
			bool lErr = false;
			if (cMemo.IsString)
				sMemo = (string)cMemo;
			else
				lErr = true;
			int iLineLen;
			// A NIL line length defaults to 79 columns, the same width MLine uses.
			if (nLineLen == Vulcan.__Usual._NIL)
				iLineLen = 79;
			else if (nLineLen.IsNumeric)
				iLineLen = (int)nLineLen;
			else
				throw Vulcan.Error.DataTypeError("MPosToLc", "nLineLen", 2u, new Vulcan.__Array(new Vulcan.__Usual[] { nLineLen }));
			int iPos = 0;
			// Without a position there is nothing to locate, so this is flagged as an error result
			// rather than defaulted.
			if (nPos == Vulcan.__Usual._NIL)
				lErr = true;
			else if (nPos.IsNumeric)
				iPos = (int)nPos;
			else
				throw Vulcan.Error.DataTypeError("MPosToLc", "nPos", 3u, new Vulcan.__Array(new Vulcan.__Usual[] { nPos }));
			int iTabSize;
			if (nTabSize == Vulcan.__Usual._NIL)
				iTabSize = 4;
			else if (nTabSize.IsNumeric)
				iTabSize = (int)nTabSize;
			else
				throw Vulcan.Error.DataTypeError("MPosToLc", "nTabSize", 4u, new Vulcan.__Array(new Vulcan.__Usual[] { nTabSize }));
			bool lWrapLines;
			// Word wrapping is on unless the caller passes a logical false.
			if (lWrap == Vulcan.__Usual._NIL)
				lWrapLines = true;
			else if (lWrap.IsLogic)
				lWrapLines = (bool)lWrap;
			else
				throw Vulcan.Error.DataTypeError("MPosToLc", "lWrap", 5u, new Vulcan.__Array(new Vulcan.__Usual[] { lWrap }));
			int iLine = 0;
			int iOffset = 0;
			int iLineStart = 0;
			int iCol = 0;
			// These stay zero unless the memo is a string, a position is given, the position is no
			// greater than the memo length, and the line length is within 1 to 254. In that case
			// the tab size is first capped at the line length.
			int iCrLf = 0;
			// Return 0's for any errors
			if (!lErr && iPos <= sMemo.Length && iLineLen > 0 && iLineLen <= 254) {
				// If the tab size is greater than the line size then cut it down to
				// the line length.
				if (iTabSize > iLineLen)
					iTabSize = iLineLen;
				// Seeding iLen with 1 lets the first loop pass run; a later zero length from
				// WrapLineLength stops the loop so it cannot spin on an empty remainder.
				int iLen = 1;
				iLine = 1;
				while (iOffset < iPos && iLen != 0) {
					iLen = WrapLineLength(sMemo, iOffset, iLineLen, iTabSize, lWrapLines);
					iOffset += iLen;
					if (iOffset <= iPos) {
						iLineStart = iOffset;
						iLine++;
					}
				}
				// Walks from the start of the found line up to the position to compute a 0-based
				// column. Continuing the example, five ordinary characters from offset 10 to 15
				// yield iCol 5.
				while (iLineStart < iPos) {
					int nChar = sMemo[iLineStart];
					// Character code 9 is a tab, which jumps to the next tab stop. Characters that
					// IsLineBreak recognises count as two columns, and all other characters count
					// as one.
					if (nChar == 9)
						iCol = NextTabStop(iCol, iTabSize);
					else if (IsLineBreak(sMemo, iLineStart, ref iCrLf))
						iCol += 2;
					else
						iCol++;
					iLineStart++;
				}
			}
			// Return the line number and the column of the position
			return new Vulcan.__Array(new Vulcan.__Usual[] { iLine, iCol });
		}

		public static bool NewIndexLock() {
			// Gets the lock mechanism
			Vulcan.__Usual uLock = default;
			// The info call fills uLock by reference; its result is then converted to a logical.
			VODBRDDInfo(107, ref uLock);
			// Return it
			return (bool)uLock;
		}

		public static bool NewIndexLock(bool lFlag) {
			// gets the lock mechanism
			bool lOld = NewIndexLock();
			// set the lock mechanism to the new one
			Vulcan.__Usual uFlag = lFlag;
			VODBRDDInfo(107, ref uFlag);
			// return the old one
			return lOld;
		}

		/// <summary>
		/// Swaps the two bytes of a 16-bit value; for example, 0x1234 becomes 0x3412. Masking the
		/// right shift with 0xFF drops sign-extension bits for negative inputs, and the cast keeps
		/// only the low 16 bits of the left shift.
		/// </summary>
		public static short SwapShort(short s) => (short)((s << 8) | ((s >> 8) & 0xFF));

		/// <summary>
		/// Builds an array of public instance method names, including inherited ones, as symbols,
		/// with each name appearing once even when overloaded.
		/// </summary>
		internal static Vulcan.__Array GetMethodNames(Type t) {
			Vulcan.__Array aList = new Vulcan.__Array(new Vulcan.__Usual[0]);
			System.Reflection.MethodInfo[] aMethods;
			int i = 0;
			int iLen = 0;

			aMethods = t.GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
			iLen = aMethods.Length;
			for (i = 1; i <= iLen; i++) {
				// A zero result from AScanExact means the symbol is not yet in the list, so
				// duplicates from overloads are skipped.
				if (AScanExact(new Vulcan.__Usual[] { aList, (Vulcan.__Symbol)aMethods[i - 1].Name }) == 0u)
					AAdd(aList, (Vulcan.__Symbol)aMethods[i - 1].Name);
			}

			return aList;
		}

		// Dataserver / RDD functions:
		/// <summary>Acquires a lock on a currently open database or file.</summary>
		public static bool FLock() => VODBFLock();

		/// <summary>
		/// Normalises a scope argument to 0 or 1. A non-numeric value becomes 0, and numbers are
		/// truncated to int and clamped, so 5 becomes 1 and -3 becomes 0.
		/// </summary>
		internal static short ClampScope(Vulcan.__Usual nScope) {
			if (!IsNumeric(nScope))
				nScope = 0;
			nScope = (int)nScope;
			if (nScope < 0)
				nScope = 0;
			if (nScope > 1)
				nScope = 1;
			return (short)nScope;
		}

		public static bool SetSoftSeek() => Vulcan.Runtime.State.SoftSeek;
		/// <summary>
		/// The previous global soft-seek flag is returned after the new one is stored.
		/// </summary>
		public static bool SetSoftSeek(bool value) {
			// get
			Vulcan.__Usual ret = Vulcan.Runtime.State.SoftSeek;
			// set
			Vulcan.Runtime.State.SoftSeek = value;
			// Give back previous value
			return (bool)ret;
		}

		public static bool _SetDict() => DictionaryEnabled;
		/// <summary>
		/// Same get-then-set pattern as SetSoftSeek, applied to the DictionaryEnabled field.
		/// </summary>
		public static bool _SetDict(bool lNewValue) {
			// grab our previous value
			bool lOldValue = DictionaryEnabled;
			// set our new value
			DictionaryEnabled = lNewValue;
			// return our old value
			return lOldValue;
		}

		public static string Symbol2String(Vulcan.__Symbol s) => s.ToString();

		/// <summary>
		/// Calls a function in another assembly by name. The assembly's VulcanClassLibraryAttribute
		/// names its global class, and the method is looked up case-insensitively among public
		/// static methods taking a single __Usual[]. Returns false and leaves funcret untouched
		/// when there is not exactly one such attribute or no matching method exists.
		/// </summary>
		internal static bool CallGlobalFunction(System.Reflection.Assembly a, string funcname, Vulcan.__Array args, ref Vulcan.__Usual funcret) {
			bool found = false;
			string classname = "";
			System.Reflection.MethodInfo meth;
			int i;

			object[] customAttributes = a.GetCustomAttributes(typeof(Vulcan.Internal.VulcanClassLibraryAttribute), false);
			if (customAttributes.Length == 1) {
				classname = ((Vulcan.Internal.VulcanClassLibraryAttribute)customAttributes[0]).globalClassName;

				Type type = a.GetType(classname);
				meth = type.GetMethod(funcname, System.Reflection.BindingFlags.IgnoreCase | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public, null, System.Reflection.CallingConventions.Standard, new Type[] { typeof(Vulcan.__Usual[]) }, null);
				if (meth != null) {
					found = true;
					// The __Array elements are copied into a plain __Usual[] so they match the
					// clipper-style signature the method was looked up with.
					Vulcan.__Usual[] aFuncArgs = new Vulcan.__Usual[args.Count];
					for (i = 1; i <= args.Count; i++)
						aFuncArgs[i - 1] = args.__GetElement(i - 1);
					funcret = __Usual.op_Implicit(meth.Invoke(null, new object[] { aFuncArgs }));
				}
			}
			return found;
		}

		/// <summary>Get the current Order Bag extension.</summary>
		public static string OrdBagExt() => (string)DBOrderInfo(new Vulcan.__Usual[] { (int)Vulcan.RDD.DBOrderInfo.DBOI_BAGEXT });

		/// <summary>
		/// Marked obsolete with error set to true, so any call is rejected at compile time; the
		/// body only returns 0.
		/// </summary>
		[Obsolete("'CreateGCDump()' is not supported", true)]
		public static unsafe uint CreateGCDump(void* pDump, uint nValType) => 0;
		// dummy return

		// Database functions
		/// <summary>Return the path for the opened database file.</summary>
		public static string FPathName() => Vulcan.Runtime.State.FPathName;

		[Vulcan.Internal.ClipperCallingConvention(new string[] { "uOrder", "cOrdBag" })]
		public static Vulcan.__Usual OrdNumber(params Vulcan.__Usual[] a) {
			Vulcan.__Usual uOrd = default;
			Vulcan.__Usual cOrdBag = default;
			if (a != null && a.Length > 0) {
				uOrd = a[0];
				if (a.Length > 1)
					cOrdBag = a[1];
			}

			// A NIL order bag is passed as an empty string, and the request array carries the info
			// code, then the bag, then the order.
			if (IsNil(cOrdBag))
				cOrdBag = "";

			return DBOrderInfo(new Vulcan.__Usual[] { (int)Vulcan.RDD.DBOrderInfo.DBOI_NUMBER, cOrdBag, uOrd });
		}

		public static string VODBRDDName() {
			string cRetVal = "";
			// The work area is read directly and may be null, in which case the result is an empty
			// string rather than an error.
			Vulcan.RDD.RDDBase oRdd = Vulcan.RDD.RDDBase.CurrentWorkarea;
			if (oRdd != null)
				oRdd.SysName(ref cRetVal);
			else
				cRetVal = "";

			return cRetVal;
		}

		[Vulcan.Internal.ClipperCallingConvention(new string[] { "xValue", "lSoft", "lLast" })]
		public static bool DBSeek(params Vulcan.__Usual[] a) {
			Vulcan.__Usual xValue = default;
			Vulcan.__Usual lSoft = default;
			Vulcan.__Usual lLast = default;
			if (a != null && a.Length > 0) {
				xValue = a[0];
				if (a.Length > 1) {
					lSoft = a[1];
					if (a.Length > 2)
						lLast = a[2];
				}
			}

			// Soft seek falls back to the global SetSoftSeek setting, and lLast falls back to
			// false.
			Default(ref lSoft, SetSoftSeek());
			Default(ref lLast, false);
			// An empty string replaces a NIL key, because VODBSeek raises a database error for
			// NIL.
			Default(ref xValue, "");
			// When VODBSeek returns false, the DoError result becomes the return value; otherwise
			// the found flag is read separately from VODBFound.
			if (!VODBSeek(xValue, (bool)lSoft, (bool)lLast))
				// Error Block called
				return (bool)DoError("DBSEEK");

			return VODBFound();
		}

		[Vulcan.Internal.ClipperCallingConvention(new string[] { "uOrder", "cOrdBag", "cFor" })]
		public static Vulcan.__Usual OrdFor(params Vulcan.__Usual[] a) {
			Vulcan.__Usual uOrd = default;
			Vulcan.__Usual cOrdBag = default;
			Vulcan.__Usual cFor = default;
			if (a != null && a.Length > 0) {
				uOrd = a[0];
				if (a.Length > 1) {
					cOrdBag = a[1];
					if (a.Length > 2)
						cFor = a[2];
				}
			}

			if (IsNil(cOrdBag))
				cOrdBag = "";
			// Any non-string condition is replaced by NIL, so the order info call receives either
			// a condition string or NIL.
			if (!IsString(cFor))
				cFor = Vulcan.__Usual._NIL;

			return DBOrderInfo(new Vulcan.__Usual[] { (int)Vulcan.RDD.DBOrderInfo.DBOI_CONDITION, cOrdBag, uOrd, cFor });
		}

		/// <summary>
		/// This two-argument overload seeks for the first matching key.
		/// </summary>
		public static bool VODBSeek(Vulcan.__Usual xValue, bool lSoft) => VODBSeek(xValue, lSoft, false);
		public static bool VODBSeek(Vulcan.__Usual xValue, bool lSoft, bool lLast) {
			Vulcan.RDD.RDDBase rdd = GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBSEEK");
			// The scope info only carries the last flag; it is set on the RDD just for this seek
			// and cleared afterwards.
			Vulcan.RDD.DBSCOPEINFO sci = new Vulcan.RDD.DBSCOPEINFO();
			sci.fLast = lLast;
			IntPtr nPtrDummy = IntPtr.Zero;
			bool llSeekResult = false;
			if (rdd != null) {
				// A NIL key or a string longer than 256 characters raises a seek error, and the
				// function then returns false. For example, a 257-character key fails this check.
				if (IsNil(xValue) || IsString(xValue) && ((string)xValue).Length > 256) {
					RaiseDbError("VULCANRTFUNCS.FUNCTIONS:VODBSEEK", (uint)Vulcan.Runtime.SubCodes.EDB_SEEK, "xValue", 1u, new Vulcan.__Array(new Vulcan.__Usual[] { xValue }));
				} else {
					Vulcan.RDD.DBSEEKINFO dbsi = new Vulcan.RDD.DBSEEKINFO();
					dbsi.lpval = Vulcan.__Usual.ToObject(xValue);
					dbsi.fSoft = lSoft;
					dbsi.fLast = lLast;
					// Locking the RDD object keeps the scope set, seek and scope clear together
					// for other threads that lock the same object; finally releases the lock even
					// when an exception is thrown.
					System.Threading.Monitor.Enter(rdd);
					try {
						rdd.SetScope(sci, ref nPtrDummy);
						llSeekResult = rdd.Seek(dbsi);
						rdd.ClearScope(IntPtr.Zero);
					} finally {
						System.Threading.Monitor.Exit(rdd);
					}
				}
			}
			return llSeekResult;
		}

		/// <summary>
		/// A numeric format is treated as a string resource id and a string as the format itself;
		/// any other type raises an argument error.
		/// </summary>
		public static string VO_Sprintf(Vulcan.__Usual format, params object[] args) {
			if (IsNumeric(format))
				return VO_Sprintf((uint)format, args);
			else if (IsString(format))
				return VO_Sprintf((string)format, args);
			throw Vulcan.Error.ArgumentError("VULCANRTFUNCS.FUNCTIONS:VO_SPRINTF", "format", 1u, new Vulcan.__Array(new Vulcan.__Usual[] { format }));
		}

		public static string VO_Sprintf(uint format, params object[] args) => VO_Sprintf(__CavoStr(format), args);

		/// <summary>
		/// Three cases. An empty format yields a marker followed by " | arg" for each argument, a
		/// format beginning with %V is converted to composite-format placeholders, and any other
		/// format is returned unchanged with args ignored.
		/// </summary>
		public static string VO_Sprintf(string format, params object[] args) {
			int nArgs = args.Length;
			string cRetVal = "";
			bool lError = false;
			if (string.IsNullOrEmpty(format)) {
				cRetVal = "<missing format string>";
				for (int i = 1; i <= nArgs; i++)
					cRetVal = string.Concat(cRetVal, " | ", args[i - 1]);
			} else if (format.StartsWith("%V")) {
				// newargs keeps the original argument order, while args slots are overwritten with
				// the reordered values.
				object[] newargs = (object[])args.Clone();
				cRetVal = format;
				int nArg = 1;
				// Each leading block is four characters: %V, a digit selecting the source
				// argument, and a marker character. For "%V1a%V2b%%a is %b" with two arguments,
				// the first pass maps argument 1 and turns the first "%a" into "{0}". The string
				// then becomes "%V2b%{0} is %b".
				while (cRetVal.StartsWith("%V") && nArg <= nArgs) {
					// Digits are 1-based, so '2' selects newargs[1]; a character not greater than
					// '0' ends processing with an error result.
					char cDigit = cRetVal[2];
					if (cDigit > '0') {
						args[nArg - 1] = newargs[cDigit - '0' - 1];
					} else {
						lError = true;
						break;
					}
					// Finds the first "%" plus marker in the remaining text. In the example the
					// second pass turns "%b" into "{1}" and the four-character removal leaves
					// "%{0} is {1}".
					int n = cRetVal.IndexOf("%" + cRetVal[3].ToString());
					if (n == -1) {
						lError = true;
						break;
					}
					cRetVal = cRetVal.Remove(n, 2);
					cRetVal = cRetVal.Insert(n, "{" + (nArg - 1).ToString() + "}");
					cRetVal = cRetVal.Remove(0, 4); // remove "%Vn%n"
					++nArg;
				}
				if (lError) {
					cRetVal = "<error in format string: '" + format + "'>";
					for (int i = 1; i <= nArgs; i++)
						cRetVal = string.Concat(cRetVal, " | ", newargs[i - 1]);
				} else {
					// Remove leading % for compatibility with VO_Sprintf:
					cRetVal = cRetVal.Remove(0, 1);
					// After the leading "%" is stripped, the example is formatted as "{0} is {1}"
					// with the reordered args.
					cRetVal = string.Format(cRetVal, args);
				}
			} else {
				cRetVal = format;
			}
			return cRetVal;
		}

		/// <summary>
		/// Returns the string unchanged; no conversion is performed.
		/// </summary>
		public static string Wide2Multi(string cStr) => cStr;

		public static uint AtLine2(string cSearch, string cTarget) => AtLine(cSearch, cTarget);

		/// <summary>Dinamically Array Creation.This Function Create A Dinamically Array</summary>
		public static Vulcan.__Array ArrayCreate(uint nSize) => Vulcan.__Array.__ArrayNew((int)nSize);

		[Obsolete("'SBToDB()' is not supported", true)]
		public static string SBToDB(string s) => s;
		// dummy return

		public static Vulcan.__Array DBRLockList() {
			// The result stays null when the lock count cannot be read; DoError is called and its
			// return value is not used.
			Vulcan.__Array aList = null;
			Vulcan.__Usual nCount = 0;

			if (!VODBInfo((uint)Vulcan.RDD.DBInfo.DBI_LOCKCOUNT, ref nCount)) {
				// Error Block called
				DoError("DBRLOCKLIST");
			} else {
				// The lock array is fetched as uint[] and copied into a new array sized by the
				// lock count, so a count of zero gives an empty array.
				uint[] pLocklist = (uint[])Vulcan.__Usual.ToObject(DBInfo(new Vulcan.__Usual[] { (int)Vulcan.RDD.DBInfo.DBI_GETLOCKARRAY }));
				aList = ArrayNew(new Vulcan.__Usual[] { nCount });
				for (uint dw = 1; dw <= (uint)nCount; dw++)
					aList.__SetElement(pLocklist[(int)dw - 1], (int)dw - 1);
			}

			return aList;
		}

		[Vulcan.Internal.ClipperCallingConvention(new string[] { "uOrder", "cOrdBag" })]
		public static string OrdKey(params Vulcan.__Usual[] a) {
			Vulcan.__Usual uOrd = default;
			Vulcan.__Usual cOrdBag = default;
			if (a != null && a.Length > 0) {
				uOrd = a[0];
				if (a.Length > 1)
					cOrdBag = a[1];
			}

			if (IsNil(cOrdBag))
				cOrdBag = "";

			Vulcan.__Usual cRetVal = default;
			// The order key expression falls back to an empty string when the order info call
			// fails.
			if (!VODBOrderInfo((uint)Vulcan.RDD.DBOrderInfo.DBOI_EXPRESSION, (string)cOrdBag, uOrd, ref cRetVal))
				cRetVal = "";

			return (string)cRetVal;
		}

		public static Vulcan._RDDLIST __AllocRddList(Vulcan.__Array aRdds) => new Vulcan._RDDLIST(aRdds);

		public static Vulcan.__Symbol AsSymbol(string s) => new Vulcan.__Symbol(s, true);

		public static Vulcan.__Symbol AsSymbol(Vulcan.__Symbol s) => s;
		public static Vulcan.__Symbol AsSymbol(PszPointer p) => new Vulcan.__Symbol(Psz2String(p), true);
		/// <summary>
		/// Only string, PSZ and symbol values can become symbols; PSZ is converted to a string
		/// first, and any other type raises a data type error.
		/// </summary>
		public static Vulcan.__Symbol AsSymbol(Vulcan.__Usual uValue) {
			// Get the param type
			Vulcan.UsualType nType = uValue.UsualType;
			switch (nType) {
				case Vulcan.UsualType.STRING:
					// Just convert it
					return new Vulcan.__Symbol((string)uValue, true);
				case Vulcan.UsualType.PSZ:
					// Convert a PSZ to STRING and then to SYMBOL
					return new Vulcan.__Symbol(Psz2String((PszPointer)uValue), true);
				case Vulcan.UsualType.SYMBOL:
					// Just return it here
					return (Vulcan.__Symbol)uValue;
				default:
					// Not a type we can convert
					throw Vulcan.Error.DataTypeError("VULCANRTFUNCS.FUNCTIONS:ASSYMBOL", "uValue", 1u, new Vulcan.__Array(new Vulcan.__Usual[] { uValue }));
			}
		}

		/// <summary>
		/// Marked obsolete with error set to true, so calls do not compile; the body would ignore
		/// nGroup and forward the size to MemAlloc.
		/// </summary>
		[Obsolete("'MemGrpAlloc()' is not supported, returning MemAlloc in stead", true)]
		public static unsafe void* MemGrpAlloc(uint nGroup, uint nSize) => MemAlloc(nSize);
		// dummy return

		internal static Vulcan.__Usual FormatDouble(double xd, uint nSize, uint nDec) {
			// Built in string function for numeric to string conversions
			string cString = "";
			// A culture that uses "." separator for decimals
			if (EnUsNumberFormat == null)
				EnUsNumberFormat = System.Globalization.CultureInfo.GetCultureInfo("en-us").NumberFormat;
			// A pattern of "0." plus nDec zeros gives fixed decimals, and the en-us format forces
			// '.' as the separator. For example, 3.14159 with nDec 2 uses pattern "0.00" and
			// yields "3.14"; with nDec 0 the pattern "0" rounds to a whole number.
			if (nDec != 0) {
				System.Text.StringBuilder sb = new System.Text.StringBuilder("0.");
				sb.Append('0', (int)nDec);
				cString = xd.ToString(sb.ToString(), EnUsNumberFormat);
			} else {
				cString = xd.ToString("0", EnUsNumberFormat);
			}
			return cString;
		}

		public static string ChrW(uint c) {
			// Only values up to 0xFFFF fit one UTF-16 char; larger code points raise an argument
			// error. For example, 0x41 yields "A".
			if (c > 0xFFFF)
				throw Vulcan.Error.ArgumentError("VULCANRTFUNCS.FUNCTIONS:CHRW", "dwChar", 1u, new Vulcan.__Array(new Vulcan.__Usual[] { c }));
			return Convert.ToChar((int)(c & 0xFFFF)).ToString();
		}

		public static bool VODBBof() {
			Vulcan.RDD.RDDBase oCurrent = GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBBOF");
			// With no current work area the result is false instead of an error.
			bool lBof = false;
			if (oCurrent != null)
				oCurrent.Bof(ref lBof);
			return lBof;
		}

		public static bool FFirst(PszPointer pszFile, uint wAttr) => FileFinder.FFirst(Psz2String(pszFile), wAttr);
		public static bool FFirst(string sFile, uint wAttr) => FileFinder.FFirst(sFile, wAttr);

		public static uint SetTimeSep(uint n) {
			uint nRetVal = Vulcan.Runtime.State.TimeSep;
			Vulcan.Runtime.State.TimeSep = n;
			return nRetVal;
		}

		/// <summary>
		/// Splits a command line into program and arguments, then starts it. A leading quoted
		/// program name ends at the closing quote, so "\"my tool\" -v" starts "my tool" with args "
		/// -v". Otherwise the split is at the first space, so "tool a.txt" gives "tool" and
		/// "a.txt". A null or empty command does nothing.
		/// </summary>
		public static void __run(string cmd) {
			string args = "";
			if (!string.IsNullOrEmpty(cmd)) {
				int i;
				if (cmd.StartsWith("\"")) {
					i = cmd.IndexOf('"', 1);
					// Without a closing quote, cmd is started as given, leading quote included.
					if (i > -1) {
						args = cmd.Substring(i + 1);
						cmd = cmd.Substring(1, i - 1);
					}
				} else {
					i = cmd.IndexOf(' ');
					if (i > -1) {
						args = cmd.Substring(i + 1);
						cmd = cmd.Substring(0, i);
					}
				}
				if (!string.IsNullOrEmpty(args))
					System.Diagnostics.Process.Start(cmd, args);
				else
					System.Diagnostics.Process.Start(cmd);
			}
		}

		public static bool VODBSetRelation(string cAlias, Vulcan.__Usual uCobKey, string cKey) {
			Vulcan.RDD.RDDBase oCurr;
			Vulcan.RDD.RDDBase oRDD = null;
			bool lResult = false;

			oCurr = GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBSETRELATION");
			if (oCurr != null) {
				// The assignment inside the condition only runs for a non-empty alias, so oRDD is
				// resolved exactly when needed. An empty or unknown alias raises a relation error
				// and the result stays false.
				if (string.IsNullOrEmpty(cAlias) || (oRDD = AreaFromAlias(cAlias)) == null) {
					RaiseDbError("VULCANRTFUNCS.FUNCTIONS:VODBSETRELATION", (uint)Vulcan.Runtime.SubCodes.EDB_RELATION, "cAlias", 1u, new Vulcan.__Array(new Vulcan.__Usual[] { cAlias }));
				} else {
					Vulcan.RDD.DBRELINFO dbri = new Vulcan.RDD.DBRELINFO();
					// The key argument is turned into a codeblock, and the relation links the
					// current area as parent and the aliased area as child; a non-empty key text
					// is stored trimmed.
					dbri.itmCobExpr = AsCodeBlock(uCobKey);
					dbri.lpaParent = oCurr;
					dbri.lpaChild = oRDD;
					if (!string.IsNullOrEmpty(cKey))
						dbri.abKey = cKey.Trim();
					lResult = oCurr.SetRel(dbri);
				}
			}

			return lResult;
		}

		public static bool VODBUnlock(Vulcan.__Usual uRecID) {
			Vulcan.RDD.RDDBase oCurr = GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBUNLOCK");
			bool lResult = false;

			if (oCurr != null) {
				Vulcan.RDD.RDDBase oTemp = oCurr;
				// The unlock runs while holding the work area object's monitor, the same object
				// VODBSeek locks.
				System.Threading.Monitor.Enter(oTemp);
				try {
					lResult = oCurr.Unlock(Vulcan.__Usual.ToObject(uRecID));
				} finally {
					System.Threading.Monitor.Exit(oTemp);
				}
			}

			return lResult;
		}

		[Vulcan.Internal.ClipperCallingConvention(new string[] { "cClassName" })]
		public static object CreateInstance(params Vulcan.__Usual[] a) {
			Vulcan.__Usual cClassName = default;
			if (a != null && a.Length > 0)
				cClassName = a[0];

			if (!cClassName.IsSymbol && !cClassName.IsString)
				throw Vulcan.Error.DataTypeError("CreateInstance", "cClassName", 1u, new Vulcan.__Array(new Vulcan.__Usual[] { cClassName }));
			Type classType = __FindClass((string)cClassName);
			if (classType == null)
				throw Vulcan.Error.VOError(27u, "CreateInstance", "cClassName", 1u, new Vulcan.__Array(new Vulcan.__Usual[] { cClassName }));
			System.Reflection.ConstructorInfo[] ci;
			Vulcan.__Usual[] __ufparams;
			object[] parameters;
			object uResult;
			int params_count = a != null ? a.Length : 0;
			ci = classType.GetConstructors();
			if (ci.Length == 0)
				throw Vulcan.Error.VOError(13u, "CreateInstance", "cClassName", 1u, new Vulcan.__Array(new Vulcan.__Usual[] { cClassName }));
			if (ci.Length > 1)
				throw Vulcan.Error.VOError(56u, "CreateInstance", "cClassName", 0u, new Vulcan.__Array(new Vulcan.__Usual[0]));
			// A clipper-convention constructor receives the remaining arguments as one packed
			// __Usual[]. A compiler-generated default constructor is invoked with no arguments.
			// Any other constructor gets each argument unwrapped with ToObject, and invocation
			// failures are rethrown as VO errors carrying the arguments.
			if (ci[0].IsDefined(typeof(Vulcan.Internal.ClipperCallingConventionAttribute), false)) {
				__ufparams = new Vulcan.__Usual[params_count - 1];
				for (int i = 2; i <= params_count; i++)
					__ufparams[i - 1 - 1] = __GetFParam__((uint)i, a);
				try {
					uResult = ci[0].Invoke(new object[] { __ufparams });
				} catch (Exception e) {
					throw Vulcan.Error.VOError(13u, "CreateInstance", "", 0u, new Vulcan.__Array(__ufparams), e);
				}
			} else if (ci[0].IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute), false)) {
				// default constructor
				uResult = ci[0].Invoke((object[])null);
			} else {
				// not a clipper calling convention, (probably) not declared with <untyped> params
				// so call with object calling convention with unpacking of usual parameters:
				parameters = new object[params_count - 1];
				for (int i = 2; i <= params_count; i++)
					parameters[i - 1 - 1] = Vulcan.__Usual.ToObject(__GetFParam__((uint)i, a));
				try {
					uResult = ci[0].Invoke(parameters);
				} catch (Exception e) {
					throw Vulcan.Error.VOError(13u, "CreateInstance", "", 0u, new Vulcan.__Array(parameters), e);
				}
			}
			return uResult;
		}

		[Vulcan.Internal.ClipperCallingConvention(new string[] { "nOrdinal", "nPos", "xNewVal" })]
		public static Vulcan.__Usual DBFieldInfo(params Vulcan.__Usual[] a) {
			Vulcan.__Usual nOrdinal = default;
			Vulcan.__Usual nPos = default;
			Vulcan.__Usual uNewVal = default;
			if (a != null && a.Length > 0) {
				nOrdinal = a[0];
				if (a.Length > 1) {
					nPos = a[1];
					if (a.Length > 2)
						uNewVal = a[2];
				}
			}

			// Ordinal and position are cast to uint, and uNewVal is passed by reference. The
			// function returns whatever VODBFieldInfo leaves in it, even after DoError has handled
			// a failure.
			if (!VODBFieldInfo((uint)nOrdinal, (uint)nPos, ref uNewVal))
				DoError("DBFIELDINFO");

			return uNewVal;
		}

		public static Vulcan.__Usual CParamCount(Vulcan.Codeblock cbBlock) {
			// A null codeblock raises a null-argument error rather than returning a count.
			if (cbBlock == null)
				throw Vulcan.Error.NullArgumentError("VULCANRTFUNCS.FUNCTIONS:CPARAMCOUNT", "cbBlock", 1u);

			return cbBlock.PCount();
		}

		public static Vulcan.__VODate FDate() => FileFinder.FDate();

		/// <summary>
		/// Only the first character is tested; a null or empty string gives false.
		/// </summary>
		public static bool IsUpper(string c) {
			bool lResult = false;
			if (!string.IsNullOrEmpty(c))
				lResult = char.IsUpper(c, 0);
			return lResult;
		}

		public static bool IsUpper(PszPointer c) {
			bool lResult = false;
			// A pointer equal to one built from a null string counts as empty and gives false.
			if (c != new PszPointer((string)null))
				lResult = char.IsUpper((char)c[0u]);
			return lResult;
		}

		[System.Diagnostics.DebuggerStepThrough]
		public static void __popWorkarea() => Vulcan.Runtime.State.PopCurrentWorkarea();

		[Obsolete("'CollectCount()' is not supported", true)]
		public static uint CollectCount() => 0;
		// dummy return

		internal static string _SEvalHelper(string cString, Vulcan.Codeblock cbBlock, int nStart, int nCount) {
			// A zero start raises an error and a zero count does nothing. A negative start counts
			// from the right, so with length 10 a start of -3 becomes 8. A positive count
			// evaluates the block with each character and its 1-based position forward, capped at
			// the string end (start 8, count 5 visits 8, 9, 10). A negative count walks backwards,
			// stopping at position 1 (start 5, count -3 visits 5, 4, 3).
			int nLen = cString.Length;
			int i = 0;
			int nEnd = 0;
			string cRetVal = "";
			// Check for nStart=0 and throw an argument error.
			if (nStart == 0)
				throw Vulcan.Error.ArgumentError("VULCANRTFUNCS.FUNCTIONS:_SEVALHELPER", "nStart", 3u, SR.GetString("ArgCannotBeZero"), new Vulcan.__Array(new Vulcan.__Usual[] { nStart }));

			if (nCount != 0) { // Ignore if zero.
				if (nStart < 0) {
					// In this case, change it to a positive number relative to the right
					nStart = nLen + 1 + nStart;
				}
				if (nCount > 0) {
					nEnd = Math.Min(nStart + (nCount - 1), nLen);
					for (i = nStart; i <= nEnd; i++) {
						Eval(cbBlock, new Vulcan.__Usual[] { __Usual.op_Implicit((object)cString[i - 1]), i });
						cRetVal += cString[i - 1].ToString();
					}
				} else {
					nEnd = Math.Max(1, nStart + nCount + 1);
					for (i = nStart; i >= nEnd; i--) {
						Eval(cbBlock, new Vulcan.__Usual[] { __Usual.op_Implicit((object)cString[i - 1]), i });
						cRetVal += cString[i - 1].ToString();
					}
				}
			}
			return cString;
		}

		[Obsolete("DynToOldSpace() is not supported", true)]
		public static Vulcan.__Usual DynToOldSpace(Vulcan.__Usual u) => Vulcan.__Usual._NIL;
		// dummy return

		public static unsafe string FGets(void* pHandle) => FReadLine(pHandle);
		public static unsafe string FGets(void* pHandle, uint dwCount) => FReadLine(pHandle, dwCount);
		public static bool IsNumeric(Vulcan.__Usual u) => u.IsNumeric;

		public static bool SetAMPM() => Vulcan.Runtime.State.AmPm;
		public static bool SetAMPM(bool l) {
			bool bOld = Vulcan.Runtime.State.AmPm;
			Vulcan.Runtime.State.AmPm = l;
			return bOld;
		}

		/// <summary>
		/// NIL formats midnight, floats are rounded to whole seconds, integers are formatted
		/// directly, and any other type yields an empty string.
		/// </summary>
		public static string TString(Vulcan.__Usual nSeconds) {
			if (nSeconds.IsNil)
				return _TimeString(0, 0, 0, SetAMPM(), GetAMExt(), GetPMExt());
			else if (nSeconds.IsFloat)
				return TString((Vulcan.__VOFloat)nSeconds);
			else if (nSeconds.IsInteger)
				return TString((uint)nSeconds);
			else
				return "";
		}

		/// <summary>
		/// Rounding uses banker's rounding, so 2.5 seconds becomes 2 and 3.5 becomes 4.
		/// </summary>
		public static string TString(Vulcan.__VOFloat nSeconds) => TString((uint)Math.Round((double)nSeconds, MidpointRounding.ToEven));
		public static string TString(int nSeconds) => TString((uint)nSeconds);
		public static string TString(uint seconds) {
			uint nHours = 0;
			uint nMinutes = 0;

			// Seconds wrap at one day before being split. For example, 90061 becomes 3661, which
			// is 1 hour, 1 minute and 1 second.
			seconds %= 86400;
			nHours = seconds / 3600;
			seconds %= 3600;
			nMinutes = seconds / 60;
			seconds %= 60;

			return _TimeString((int)nHours, (int)nMinutes, (int)seconds, SetAMPM(), GetAMExt(), GetPMExt());
		}

		public static void QQOut(Vulcan.__Usual o) => Console.Write(AsString(o));
		/// <summary>
		/// Values are separated by single spaces with no trailing space or newline.
		/// </summary>
		public static void QQOut(params Vulcan.__Usual[] o) {
			int n = o.Length;
			for (int i = 1; i <= n; i++) {
				QQOut(o[i - 1]);
				if (i < n)
					Console.Write(" ");
			}
		}

		[Obsolete("DynToOldSpaceArray() is not supported", true)]
		public static Vulcan.__Array DynToOldSpaceArray(Vulcan.__Array a) => null;

		public static string FTime() => FileFinder.FTime();

		public static Vulcan.__Usual FieldPutArea(uint wa, Vulcan.__Symbol symField, Vulcan.__Usual uValue) {
			uint dwField;
			Vulcan.__Usual uRet;

			// The selected work area is saved so it can be restored in finally after switching to
			// wa. This happens even when the field name is unknown and an error is thrown.
			uint tempSelect = VODBGetSelect();
			try {
				VODBSetSelect((int)wa);
				dwField = FieldPosSym(symField);
				if (dwField == 0) {
					VODBSetSelect((int)tempSelect);
					throw Vulcan.Error.VODBError(EG_ARG, (uint)Vulcan.Runtime.SubCodes.EDB_WRONGFIELDNAME, new Vulcan.__Array(new Vulcan.__Usual[] { symField }));
				}
				uRet = FieldPut(new Vulcan.__Usual[] { dwField, uValue });
			} finally {
				VODBSetSelect((int)tempSelect);
			}

			return uRet;
		}

		[Vulcan.Internal.ClipperCallingConvention(new string[] { "cbFilter", "cFilter" })]
		public static bool DBSetFilter(params Vulcan.__Usual[] a) {
			Vulcan.__Usual cbFilter = default;
			Vulcan.__Usual cFilter = default;
			if (a != null && a.Length > 0) {
				cbFilter = a[0];
				if (a.Length > 1)
					cFilter = a[1];
			}

			// A missing filter text becomes "UNKNOWN"; the first argument is cast to a codeblock,
			// and a false result is replaced by the DoError result.
			if (IsNil(cFilter))
				cFilter = "UNKNOWN";
			bool lRetVal = VODBSetFilter((Vulcan.Codeblock)cbFilter, (string)cFilter);
			if (!lRetVal)
				// Error Block called
				lRetVal = (bool)DoError("DBSETFILTER");

			return lRetVal;
		}

		public static unsafe string Crypt(string sSource, string sKey) {
			// An empty source is returned unchanged. Otherwise both strings are copied to
			// unmanaged buffers, Crypt4 transforms the source buffer in place using both lengths,
			// and the result is read back at the source length before both buffers are freed.
			if (sSource.Length > 0) {
				PszPointer pSource = __String2MemNoEncoding(sSource);
				PszPointer pKey = __String2MemNoEncoding(sKey);
				Crypt4((byte*)pSource, (byte*)pKey, (uint)sSource.Length, (uint)sKey.Length);
				sSource = __Mem2StringNoEncoding(pSource, (uint)sSource.Length);
				MemFree((void*)pSource);
				MemFree((void*)pKey);
			}

			return sSource;
		}

		public static double Pow(double nBase, double nExponent) => Math.Pow(nBase, nExponent);
		/// <summary>
		/// The integer decoded by Bin2L is reinterpreted as a pointer value.
		/// </summary>
		public static unsafe void* Bin2Ptr(string c) => (void*)Bin2L(c);
		public static string ValType(Vulcan.__Usual u) => u.ValType;

		/// <summary>
		/// Marked obsolete with error set to true, so calls do not compile; the body only returns
		/// NIL.
		/// </summary>
		[Obsolete("ErrorFunc() is not supported", true)]
		public static unsafe Vulcan.__Usual ErrorFunc(void* ptrErrInfo) => Vulcan.__Usual._NIL;
		// dummy return
	}
}
