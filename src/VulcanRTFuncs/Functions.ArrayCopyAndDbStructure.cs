/*
 * Implements Visual Objects-style runtime functions as static members of the shared Functions
 * class: one-based array scanning and copying, workarea and index commands, codeblock evaluation,
 * numeric formatting and global settings. Database helpers fetch the current workarea with
 * GetCurrentWorkarea, return false when there is none, and otherwise fill a DBFILTERINFO,
 * DBORDERCREATEINFO or DBORDERINFO record and pass it to the RDDBase object. Global settings and
 * the shared ErrorInfo live in State, so getters and setters such as SetMath and SetUnique read
 * and write the same values other functions use. Variadic functions marked
 * ClipperCallingConvention take their parameters from a __Usual array and treat missing entries as
 * NIL.
 */
using System;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Drawing.Imaging;
using System.Security.Permissions;
using System.Reflection;
using System.Windows.Forms;
using Vulcan;
using Vulcan.Internal;
using Vulcan.Runtime;
using Vulcan.RDD;
using System.Runtime.CompilerServices;



namespace VulcanRTFuncs
{
	// this class contains all kind of miscellaneous (mostly undocumented)
	// pre-defined functions, mainly from the runtime DLL
	public sealed partial class Functions
	{
		/// <summary>
		/// Returns the one-based position of the first element that inexactly equals seekVal, or 0
		/// if none matches. nStart is the first position checked and nSize is the last, so nStart
		/// below nSize walks forward and any other pair walks backward. nCount caps how many
		/// elements are compared: with nStart 2, nSize 10 and nCount 3, only positions 2, 3 and 4
		/// are tested.
		/// </summary>
		internal static uint ScanArrayForValue(__Array a, __Usual seekVal, uint nStart, uint nCount, uint nSize) {
			uint i = default(uint);
			uint nFound = 0;
			if (nStart < nSize) {
				for (i = nStart; i <= nSize; i += 1) {
					if (nCount == 0) {
						break;
					}
					if (__Usual.__InexactEquals(a.__GetElement((int)(i - 1)), seekVal)) {
						nFound = i;
						break;
					}
					--nCount;
				}
			}
			else {
				// reverse search
				for (i = nStart; i >= nSize; --i) {
					if (nCount == 0) {
						break;
					}
					// Positions are one-based, so the element index is i - 1 in both directions.
					if (__Usual.__InexactEquals(a.__GetElement((int)(i - 1)), seekVal)) {
						nFound = i;
						break;
					}
					--nCount;
				}
			}
			return nFound;
		}

		public static int AbsInt(int n) {
			return Math.Abs(n);
		}

		/// <summary>
		/// Copies elements of the source array into the existing target array and returns the
		/// target. Both arguments must be arrays or an argument error is thrown. Empty source or
		/// target leaves the target unchanged. Start, count and target position are clamped to the
		/// array sizes before copying.
		/// </summary>
		[ClipperCallingConvention("uSource", "uTarget", "uStart", "uCount", "uTargetPos")]
		public static __Array ACopy(params __Usual[] a) {
			__Usual uSource = (a!= null && a.Length>0 ? a[0] : __Usual._NIL);
			__Usual uTarget = (a!= null && a.Length>1 ? a[1] : __Usual._NIL);
			__Usual uStart = (a!= null && a.Length>2 ? a[2] : __Usual._NIL);
			__Usual uCount = (a!= null && a.Length>3 ? a[3] : __Usual._NIL);
			__Usual uTargetPos = (a!= null && a.Length>4 ? a[4] : __Usual._NIL);
			__Array aSource;
			if (!IsArray(uSource)) {
				throw Error.ArgumentError("ACopy", "aSource", 1, new __Array(uSource));
			}
			else {
				aSource = ((__Array)(uSource));
			}
			__Array aTarget;
			if (!IsArray(uTarget)) {
				throw Error.ArgumentError("ACopy", "aTarget", 2, new __Array(uTarget));
			}
			else {
				aTarget = ((__Array)(uTarget));
			}
			int nSrcLen = aSource.Length;
			// nSrcLen is reused from here on as the last source position to copy, not as the
			// source length.
			if (nSrcLen > 0 && aTarget.Length > 0) {
				int nStart = 1;
				if (a.Length > 2) {
					if (IsNumeric(uStart)) {
						// A negative start begins at the last source element; a start past the end
						// is lowered to the last element.
						nStart = (Int32)uStart;
						// uStart<0 should mean indexing the array from the end
						if (nStart < 0) {
							nStart = nSrcLen;
						}
						else {
							// clamp to array size - copies all elements
							// not lower than nStart
							nStart = Math.Min(nStart, nSrcLen);
						}
					}
				}
				int nEnd;
				if (a.Length > 3) {
					if (IsNumeric(uCount)) {
						nEnd = (Int32)uCount;
						// A positive count ends the copy at nStart + count - 1, capped at the
						// source length: length 5, start 2, count 3 gives end 4. Zero or negative
						// counts end at nStart + count + 1, at most nStart and at least 1: start
						// 4, count -2 gives end 3, so elements 4 and 3 are copied in that order. A
						// count of 0 gives end equal to start, copying one element.
						if (nEnd > 0) {
							// clamp copy to not go above source array size
							nSrcLen = Math.Min(nSrcLen, nStart + nEnd - 1);
						}
						else {
							// negative count, copy backwards to start
							// but not lower than 1
							nSrcLen = Math.Max(1, Math.Min(nStart, nStart + nEnd + 1));
						}
					}
				}
				// uElem is the one-based write position in the target, clamped to 1..target
				// length.
				int uElem = 1;
				int nDestLen = aTarget.Length;
				if (a.Length > 4) {
					if (IsNumeric(uTargetPos)) {
						uElem = (Int32)uTargetPos;
						// clamp target start position
						uElem = Math.Min(uElem, nDestLen);
						uElem = Math.Max(1, uElem);
					}
				}
				// Each branch stops early once the write position passes the target's end, so the
				// target never grows.
				if (nStart < nSrcLen) {
					for (int nSrcElem = nStart; nSrcElem <= nSrcLen; ++nSrcElem) {
						aTarget.__SetElement(aSource.__GetElement(nSrcElem - 1), uElem++ - 1);
						if (uElem > nDestLen) {
							break;
						}
					}
				}
				else {
					for (int nSrcElem = nStart; nSrcElem >= nSrcLen; --nSrcElem) {
						aTarget.__SetElement(aSource.__GetElement(nSrcElem - 1), uElem++ - 1);
						if (uElem > nDestLen) {
							break;
						}
					}
				}
			}
			
			
			return aTarget;
		}

		[Obsolete("'SetWipeDynSpace()' is not supported and has no effect", false)]
		public static bool SetWipeDynSpace(bool iWipe) {
			return false;
		}

		/// <summary>
		/// The false argument is passed straight to the _FIELDNAMES constructor along with the
		/// structure array.
		/// </summary>
		public static _FIELDNAMES __allocNames(__Array aStru) {
			return new _FIELDNAMES(aStru, false);
		}

		/// <summary>
		/// Collects the short names of public types in every assembly loaded in the current
		/// AppDomain, as symbols. Types with the same short name in different namespaces or
		/// assemblies each add an entry.
		/// </summary>
		public static __Array ClassList() {
			__Array aClasses = new __Array();
			Assembly[] aAssemblies = AppDomain.CurrentDomain.GetAssemblies();
			Int32 nAss = aAssemblies.Length;
			for (int i = 1; i <= nAss; i++) {
				Type[] aTypes = aAssemblies[i - 1].GetTypes();
				Int32 nType = aTypes.Length;
				for (int j = 1; j <= nType; j++) {
					// Visual Objects returns the short name of the class 
					// so we will do the same here ...
					Type tp = aTypes[j - 1];
					if (tp.IsPublic) {
						AAdd(aClasses, (__Usual)(__Symbol)tp.Name);
					}
				}
			}
			return aClasses;
		}

		/// <summary>
		/// Stores the filter text and codeblock together in one DBFILTERINFO. If AllowAccess
		/// rejects the codeblock, EDB_FILTER error info is recorded and false is returned without
		/// touching the workarea's filter.
		/// </summary>
		public static bool VODBSetFilter(Codeblock uCobFilter, string cFilter) {
			RDDBase rdd = GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBSETFILTER");
			if (rdd != null) {
				DBFILTERINFO filt = new DBFILTERINFO();
				filt.abFilterText = cFilter;
				filt.itmCobExpr = AsCodeBlock(uCobFilter);
				bool Ret = AllowAccess(rdd, uCobFilter);
				if (!Ret)
					SetErrorInfo("VULCANRTFUNCS.FUNCTIONS:VODBSETFILTER", EG_ARG, (uint)SubCodes.EDB_FILTER);
				else
					Ret = rdd.SetFilter(filt);
				return Ret;
			}
			return false;
		}

		/// <summary>
		/// Interleaves the two strings, taking one character of cOdd and then one of cEven, and
		/// wraps around cEven when it runs out. "abc" with "12" gives "a1b2c1". The result length
		/// is always twice the length of cOdd. An empty cEven returns an empty string whatever cOdd
		/// holds.
		/// </summary>
		public static string CharMix(string cOdd, string cEven) {
			if (cEven.Length == 0) {
				return "";
			}
			StringBuilder sb = new StringBuilder(cOdd.Length * 2);
			int nOdd = cOdd.Length - 1;
			int nEven = cEven.Length - 1;
			int j = 0;
			for (int i = 0; i <= nOdd; i++) {
				sb.Append(cOdd[i]);
				if (j > nEven) {
					j = 0;
				}
				sb.Append(cEven[j++]);
			}
			return sb.ToString();
		}

		public static bool DBCloseAll() {
			return VODBCloseAll();
		}

		[Obsolete("SEvalA is not supported - strings in .NET are immutable", true)]
		public static string SEvalA(string cString, Codeblock cbBlock) {
			return "";
		}

		[Obsolete("SEvalA is not supported - strings in .NET are immutable", true)]
		public static string SEvalA(string cString, Codeblock cbBlock, int nStart) {
			return "";
		}

		[Obsolete("SEvalA is not supported - strings in .NET are immutable", true)]
		public static string SEvalA(string cString, Codeblock cbBlock, __Usual nStart, __Usual nCount) {
			return "";
		}

		[Obsolete("SEvalA is not supported - strings in .NET are immutable", true)]
		public static string SEvalA(string cString, Codeblock cbBlock, int nStart, int nCount) {
			return "";
		}

		/// <summary>
		/// A length of 0 takes the global digit setting, the value ~0 (uint.MaxValue) is passed
		/// through unchanged, and any other length is capped at 30. Decimals always come from the
		/// float value itself.
		/// </summary>
		public static string Str2(__VOFloat nNumber, uint nLength) {
			if (nLength == 0)
				nLength = (uint)State.Digits;
			else
				if (nLength != ~((uint)0))
				nLength = Math.Min(nLength, 30);
			return FormatFloat(nNumber, nLength, (uint)nNumber.Decimals);
		}
		/// <summary>
		/// Exchanges the high and low bytes: 0x1234 becomes 0x3412. The left shift overflows past
		/// 16 bits, and the cast drops those bits.
		/// </summary>
		public static ushort SwapWord(ushort w) {
			return (ushort)((w << 8) | (w >> 8));
		}

		/// <summary>
		/// Empty bag name or expression strings leave the matching DBORDERCREATEINFO fields unset
		/// instead of storing empty text.
		/// </summary>
		public static bool VODBOrdCreate(string cBagName, __Usual uOrder, string cExpr, __Usual uCobExpr, bool lUnique, DBORDERCONDINFO ordCondInfo) {
			RDDBase rdd = GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBORDCREATE");
			if (rdd == null) {
				return false;
			}
			DBORDERCREATEINFO oci = new DBORDERCREATEINFO();
			oci.fUnique = lUnique;
			if (!String.IsNullOrEmpty(cBagName))
				oci.abBagName = cBagName;

			oci.itmCobExpr = (ICodeblock)__Usual.ToObject(uCobExpr);

			if (!String.IsNullOrEmpty(cExpr))
				oci.abExpr = cExpr;
			oci.itmOrder = __Usual.ToObject(uOrder);
			oci.lpdbOrdCondInfo = ordCondInfo;
			bool ret;
			// The lock makes the condition and the creation one step on this workarea. The
			// creation runs only if the condition was accepted, or if no condition was given.
			lock (rdd) {
				if (ordCondInfo != null)
					ret = rdd.OrderCondition(ordCondInfo);
				else
					ret = true;
				if (ret)
					ret = rdd.OrderCreate(oci);
			}
			return ret;
		}


		/// <summary>
		/// A NIL record id means the current record, read from the workarea's Recno. A non-NIL
		/// uValue is passed in as input to RecInfo, and the result always replaces uValue.
		/// </summary>
		public static bool VODBRecordInfo(uint nOrdinal, __Usual uRecID, ref __Usual uValue) {
			RDDBase rdd = GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBRECORDINFO");
			if (rdd == null) {
				return false;
			}
			if (IsNil(uRecID)) {
				object rec = null;
				rdd.Recno(ref rec);
				uRecID = __Usual.op_Implicit(rec);
			}
			if (!IsNil(uValue)) {
				object dummy = __Usual.ToObject(uValue);
				bool ret = rdd.RecInfo(__Usual.ToObject(uRecID), (DBRecordInfo)nOrdinal, ref dummy);
				uValue = __Usual.op_Implicit(dummy);
				return ret;
			}
			else {
				object dummy = null;
				bool res = rdd.RecInfo(__Usual.ToObject(uRecID),			// record position
			  (DBRecordInfo)nOrdinal,						// info slot
			  ref dummy
			  );
				uValue = __Usual.op_Implicit(dummy);
				return res;
			}
		}

		public static float Bin2Real4(string c) {
			if (c.Length < 4) {
				return 0;
			}
			byte[] a = new byte[4];
			a[0] = unchecked((byte)(c[0] & 0xFF));
			a[1] = unchecked((byte)(c[1] & 0xFF));
			a[2] = unchecked((byte)(c[2] & 0xFF));
			a[3] = unchecked((byte)(c[3] & 0xFF)); // note: Intel order
			return System.BitConverter.ToSingle(a, 0);
		}

		// helper function for error handling
		internal static void RaiseDbError(string funcName, uint subcode, string argName, uint argNum, __Array args) {
			ErrorInfo ei = State.ErrInfo;
			ei.Clear();
			ei.SubSystem = "DBCMD";
			ei.Severity = 2;
			ei.GenCode = EG_ARG;
			ei.SubCode = subcode;
			ei.Arg = argName;
			ei.ArgNum = argNum;
			ei.FuncSym = funcName;
			ei.Args = new System.Object[ALen(args)];
			for (uint i = 1; i <= ALen(args); ++i) {
				ei.Args[i - 1] = __Usual.ToObject(args.__GetElement((int)(i - 1)));
			}
		}

		internal static void RaiseDbError(string funcName, uint subcode, string argName, uint argNum) {
			RaiseDbError(funcName, subcode, argName, argNum, new __Array());
		}

		public static __Usual OrdBagName(uint uOrder) {
			return DBOrderInfo(DBOI_BAGNAME, "", uOrder);
		}

		/// <summary>
		/// A numeric argument equal to the current area returns that area without calling
		/// SelectArea. Otherwise the area SelectArea reports is returned, and the previous
		/// selection is put back if the two differ, so the current area stays the same afterwards.
		/// </summary>
		[ClipperCallingConvention("xValue")]
		public static uint Select(params __Usual[] a) {
			__Usual xValue = (a!= null && a.Length>0 ? a[0] : __Usual._NIL);
			uint old = VODBGetSelect();
			uint ret = old;
			if (!IsNumeric(xValue) || xValue != old) {
				ret = SelectArea(xValue);
				if (old != ret)
					VODBSetSelect((int)old);
			}
			return ret;
		}

		public static string DiskName() {
			return CurDrive();
		}

		/// <summary>
		/// NetErr is reset before the call. An empty bag name records an EDB_ORDERBAG error and
		/// returns false. A NIL order asks the workarea to open all tags in the bag instead of one
		/// named or numbered order.
		/// </summary>
		public static bool VODBOrdListAdd(string cOrdBag, __Usual uOrder) {
			RDDBase rdd = GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBORDLISTADD");
			if (rdd == null) {
				return false;
			}
			NetErr(false);
			if (String.IsNullOrEmpty(cOrdBag)) {
				RaiseDbError("VULCANRTFUNCS.FUNCTIONS:VODBORDLISTADD", (uint)SubCodes.EDB_ORDERBAG, "cOrdBag", 1,
						  new __Array(cOrdBag));
				return false;
			}
			DBORDERINFO oi = new DBORDERINFO();
			oi.sBagName = cOrdBag;
			if (IsNil(uOrder)) {
				oi.fAllTags = true;
			}
			else {
				oi.itmOrder = __Usual.ToObject(uOrder);
			}
			bool res;
			lock (rdd) {
				res = rdd.OrderListAdd(oi, oi.sBagName);
			}
			return res;
		}

		[Obsolete("'MAssign()' is not supported", true)]
		public static __Usual MAssign(string cExp, __Usual xValue) {
			return __Usual._NIL;
		}



		/// <summary>
		/// The first call fills State.Math from SetCPU, mapping 386, 486 and 586 to 387, 487 and
		/// 587 and keeping any other value as is. Later calls return the stored value.
		/// </summary>
		public static uint SetMath() {
			if (State.Math == 0) {
				uint ret = SetCPU();
				if (ret == 386)
					State.Math = 387;
				else if (ret == 486)
					State.Math = 487;
				else if (ret == 586)
					State.Math = 587;
				else
					State.Math = ret;
			}
			return State.Math;
		}

		/// <summary>
		/// Calls the getter first so the returned old value is initialised even when no setting was
		/// stored yet.
		/// </summary>
		public static uint SetMath(uint nNewSetting) {
			uint ret = SetMath();
			State.Math = nNewSetting;
			return ret;
		}

		/// <summary>
		/// Returns 0 for a non-array, an empty array or a numeric start past the end. A missing
		/// count means the whole array. A negative count searches backward: for 10 elements and
		/// count -3 with no start, the search starts at 10, its bound nSize becomes 1 and the count
		/// becomes 3. The current exact-comparison setting is passed to SearchArray.
		/// </summary>
		[ClipperCallingConvention("a", "x", "nStart", "nCount")]
		public static uint AScan(params __Usual[] a) {
			__Usual uArr = (a!= null && a.Length>0 ? a[0] : __Usual._NIL);
			__Usual uTarget = (a!= null && a.Length>1 ? a[1] : __Usual._NIL);
			__Usual uStart = (a!= null && a.Length>2 ? a[2] : __Usual._NIL);
			__Usual uCount = (a!= null && a.Length>3 ? a[3] : __Usual._NIL);
			uint nSize;
			if (IsArray(uArr)) {
				nSize = ALen((__Array)uArr);
				if (nSize == 0) {
					return 0;
				}
			}
			else {
				return 0;
			}
			if (!IsNumeric(uCount)) uCount = nSize;
			if (!IsNumeric(uStart)) {
				if (uCount < (__Usual)0)
					uStart = nSize;	// Search backwards to the beginning of the Array
				else
					uStart = 1;
			}
			else if (uStart > (__Usual)nSize)
				return 0;

			// If nCount is negative, do the search backward
			if (uCount < (__Usual)0) {
				nSize = 1;
				uCount *= new __Usual(-1);
			}

			return SearchArray((__Array)uArr, uTarget, (uint)uStart, (uint)uCount, SetExact(), nSize);
		}

		/// <summary>
		/// Writes the current workarea's structure as records in a new table created by _DBCreate,
		/// one record per field. Without an open workarea an error is thrown into the catch block.
		/// errHandler holds the value returned when DBCopyXStructErrorBlock is installed; on error
		/// that value is evaluated with the error, and finally passes it back to
		/// __ErrorBlockNoWarning.
		/// </summary>
		public static bool DBCopyXStruct(string cFile) {
			Codeblock errHandler = (Codeblock)__ErrorBlockNoWarning((Codeblock)new Codeblocks.DBCopyXStructErrorBlock());
			uint nArea = default(uint);
			bool lRet = false;
			try {
				Vulcan.Internal.CompilerServices.EnterBeginSequence();
				try {
					if (!Used()) {
						object oBreak = __Usual.ToObject(BuildDbCmdError());
						if (!(oBreak is Exception)) {
							oBreak = new VulcanWrappedException(oBreak);
						}
						throw (Exception)oBreak;
					}
					__Array stru = DBStruct();
					uint nElem = Len(stru);
					VODBSelect(0, ref nArea);
					_DBCreate(cFile);
					for (uint i = 1; i <= nElem; ++i) {
						// Character fields longer than 255 store the length in two columns: 300
						// becomes decimals 1 (300 / 256) and length 44 (300 % 256). Column index 1
						// is the type, 2 the length and 3 the decimals.
						if ((stru.__GetElement((int)i - 1, 1) == "C") && (stru.__GetElement((int)i - 1, 2) > (__Usual)255)) {
							stru.__SetElement((short)(stru.__GetElement((int)i - 1, 2) / (__Usual)256), (int)i - 1, 3);
							stru.__SetElement(stru.__GetElement((int)i - 1, 2) % (__Usual)256, (int)i - 1, 2);
						}
						lRet = DBAppend();
						__FieldSet("field_name", stru.__GetElement((int)i - 1, 0));
						__FieldSet("field_type", stru.__GetElement((int)i - 1, 1));
						__FieldSet("field_len", stru.__GetElement((int)i - 1, 2));
						__FieldSet("field_dec", stru.__GetElement((int)i - 1, 3));
					}
					// nArea came from VODBSelect; if the current area moved away from it, that
					// area is closed and nArea is selected again.
					if (VODBGetSelect() != nArea) {
						DBCloseArea();
						VODBSetSelect((int)nArea);
					}
				}
				finally {
					Vulcan.Internal.CompilerServices.ExitBeginSequence();
				}
			}
			catch (Exception vwe) {
				// Unwraps the exception into a single error value: a RuntimeWrappedException gives
				// its wrapped object, a VulcanWrappedException gives its value, and any other
				// exception that is not an Error is wrapped by Error._WrapRawException.
				object vwev = (vwe is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException)(vwe)).WrappedException : vwe);
				object oErrorValue = (vwev is VulcanWrappedException ? ((VulcanWrappedException)(vwev)).value : ((vwev is Error) || !(vwev is Exception) ? vwev : Error._WrapRawException((Exception)vwev)));
				__Usual oErr = new __Usual(oErrorValue);
				// The nArea != 0 test skips the area cleanup when the failure happened before
				// VODBSelect set nArea.
				if (nArea != 0 && VODBGetSelect() != nArea) {
					DBCloseArea();
					VODBSetSelect((int)nArea);
				}
				((Error)(__Usual.ToObject(oErr))).FuncSym = new __Symbol("DBCOPYXSTRUCT");
				Eval(errHandler, oErr);
				lRet = false;
			}
			finally {
				__ErrorBlockNoWarning(errHandler);
			}
			return lRet;
		}

		public static String RTrim(String s) {
			return s.TrimEnd(TrimChars);
		}

		[ClipperCallingConvention("c", "nStart", "nLength")]
		public static string Subs(params __Usual[] a) {
			__Usual target = (a!= null && a.Length>0 ? a[0] : __Usual._NIL);
			__Usual nStart = (a!= null && a.Length>1 ? a[1] : __Usual._NIL);
			__Usual nLength = (a!= null && a.Length>2 ? a[2] : __Usual._NIL);
			return SubStr(target, nStart, nLength);
		}

		/// <summary>
		/// Formats the value with nDec decimals, cuts the text after nDec decimal digits and rounds
		/// away from zero by one unit of the last kept digit if the first digit dropped is 5 to 9.
		/// With text "1.2371" and nDec 2, '7' is dropped, "1.23" is kept and 0.01 is added, giving
		/// 1.24. Empty formatted text yields 0.
		/// </summary>
		internal static double TruncateToDecimals(__VOFloat xd, uint nDec) {
			string result = "";
			bool fNeg = ((xd) < new __VOFloat(0d, 0, 0));
			result = (string)FormatDouble((double)xd, 30, nDec);
			bool lRound = false;
			if (!String.IsNullOrEmpty(result)) {
				// check for rounded digit before truncating decimals
				int n = result.IndexOf('.') + 1;
				if (n > 0) {
					int nSumDec = n + (int)nDec;
					if (nSumDec < 30 && nSumDec < result.Length) {
						char ch = result[nSumDec];
						lRound = (ch >= '5' && ch <= '9');
						result = result.Substring(0, nSumDec);
					}
				}
			}
			else
				result = "0";

			// Parsing with en-us number format matches the '.' the code searched for above.
			double res = System.Convert.ToDouble(result, CultureInfo.GetCultureInfo("en-us").NumberFormat);

			double d = 0;
			if (lRound) {
				// Decimals above 15 leave d at 0, so the rounding adjustment adds nothing.
				switch (nDec) {
					case 0: d = 1; break;
					case 1: d = .1; break;
					case 2: d = .01; break;
					case 3: d = .001; break;
					case 4: d = .0001; break;
					case 5: d = .00001; break;
					case 6: d = .000001; break;
					case 7: d = .0000001; break;
					case 8: d = .00000001; break;
					case 9: d = .000000001; break;
					case 10: d = .0000000001; break;
					case 11: d = .00000000001; break;
					case 12: d = .000000000001; break;
					case 13: d = .0000000000001; break;
					case 14: d = .00000000000001; break;
					case 15: d = .000000000000001; break;
				}

				if (fNeg)
					res -= d;
				else
					res += d;
			}
			return res;
		}

		[CFUnavailable]
		public static bool IsBiDi() {
			return SystemInformation.MidEastEnabled;
		}

		/// <summary>
		/// Only the file name without extension is compared, in upper case, so "German.dll" matches
		/// GERMAN. VO28NAT installs an empty collation table. Any other listed name loads a byte
		/// table of that name from RES_Collation, and failures while loading or installing it
		/// return false. Unlisted names return false without changing State.
		/// </summary>
		public static bool SetNatDll(string cNewDLL) {
			string strFile = "";
			string strRet = "";
			if (cNewDLL == null) {
				return false;
			}
			bool ret = true;
			strFile = Path.GetFileNameWithoutExtension(cNewDLL).ToUpper();
			if (strFile == "VO28NAT") {
				State.SetNatDLL("VO28NAT", new byte[] { });
				return true;
			}
			else {
				if (strFile == "BRAZIL") strRet = strFile;
				else if (strFile == "CROATIA")
					strRet = strFile;
				else if (strFile == "CZECH852")
					strRet = strFile;
				else if (strFile == "CZECH895")
					strRet = strFile;
				else if (strFile == "DANISH")
					strRet = strFile;
				else if (strFile == "DUTCH")
					strRet = strFile;
				else if (strFile == "FINNISH")
					strRet = strFile;
				else if (strFile == "FRENCH")
					strRet = strFile;
				else if (strFile == "GERMAN")
					strRet = strFile;
				else if (strFile == "GERMAN2")
					strRet = strFile;
				else if (strFile == "HUNG852")
					strRet = strFile;
				else if (strFile == "HUNGCWI")
					strRet = strFile;
				else if (strFile == "ITALIAN")
					strRet = strFile;
				else if (strFile == "NORWEGN")
					strRet = strFile;
				else if (strFile == "POL-ISO")
					strRet = strFile;
				else if (strFile == "POL-MAZ")
					strRet = strFile;
				else if (strFile == "POL852")
					strRet = strFile;
				else if (strFile == "PORT850")
					strRet = strFile;
				else if (strFile == "PORT860")
					strRet = strFile;
				else if (strFile == "ROMANIA")
					strRet = strFile;
				else if (strFile == "RUSSIAN")
					strRet = strFile;
				else if (strFile == "SERBIA")
					strRet = strFile;
				else if (strFile == "SL-W-95")
					strRet = strFile;
				else if (strFile == "SL-W-AS7")
					strRet = strFile;
				else if (strFile == "SL-W-EE")
					strRet = strFile;
				else if (strFile == "SLOV852")
					strRet = strFile;
				else if (strFile == "SLOV895")
					strRet = strFile;
				else if (strFile == "SPANISH")
					strRet = strFile;
				else if (strFile == "SWEDISH")
					strRet = strFile;
				else if (strFile == "UK")
					strRet = strFile;
				else
					ret = false;
				if (ret) {
					try {
						RES_Collation reCol = new RES_Collation();
						object natColl = reCol.GetObject(strRet);
						byte[] natdata = (byte[])natColl;
						ret = State.SetNatDLL(cNewDLL, natdata);
					}
					catch {
						ret = false;
					}
				}
				return ret;

			}
		}


		/// <summary>
		/// A null block throws a null-argument error; otherwise the block's own Eval receives the
		/// arguments.
		/// </summary>
		public static __Usual Eval(Codeblock cbCodeBlock, params __Usual[] args) {
			if (cbCodeBlock == null) {
				throw Error.NullArgumentError("VULCANRTFUNCS.FUNCTIONS:EVAL", "uCodeBlock", 1);
			}
			if (cbCodeBlock is Codeblock) {
				return cbCodeBlock.Eval(args);
			}
			// Create the argument array for the CodeBlock.EvalBlock() function
			Int32 nArgs = args.Length;
			object[] evalArgs = new object[nArgs];
			for (Int32 i = 1; i <= nArgs; i++) {
				evalArgs[i - 1] = __Usual.ToObject(args[i - 1]);
			}
			return __Usual.op_Implicit(cbCodeBlock.EvalBlock(evalArgs));
		}

		/// <summary>
		/// A NIL value throws; a codeblock goes to the Codeblock overload and anything else to the
		/// object overload.
		/// </summary>
		public static __Usual Eval(__Usual uCodeBlock, params __Usual[] args) {
			if (uCodeBlock.IsNil) {
				throw Error.NullArgumentError("VULCANRTFUNCS.FUNCTIONS:EVAL", "uCodeBlock", 1);
			}
			if (!(uCodeBlock.IsCodeBlock)) {
				return (Eval(__Usual.ToObject(uCodeBlock), args));
			}
			else {
				return (Eval((Codeblock)uCodeBlock, args));
			}
		}

		/// <summary>
		/// For objects that are not codeblocks, looks by reflection for a public instance method
		/// named Eval in any letter case that takes a single __Usual[]. The whole argument array is
		/// passed as that one parameter. Objects without such a method raise an argument error.
		/// </summary>
		public static __Usual Eval(object obj, params __Usual[] args) {
			if (obj == null) {
				throw Error.NullArgumentError("VULCANRTFUNCS.FUNCTIONS:EVAL", "obj", 1);
			}
			if (obj is Codeblock) {
				return (__Usual)(Eval((Codeblock)obj, args));
			}

			// look for an Eval() method
			Type[] parameters = new[] { typeof(__Usual[]) };
			System.Reflection.MethodInfo mi = obj.GetType().GetMethod("Eval",
				System.Reflection.BindingFlags.Public |
				System.Reflection.BindingFlags.Instance |
				System.Reflection.BindingFlags.IgnoreCase, null,
				parameters, null);
			if (mi != null) {
				object[] aInvokeArgs = { args };

				// a method has been found. Use it
				return (__Usual)(mi.Invoke(mi.IsStatic ? null : obj, aInvokeArgs));
			}
			throw Error.ArgumentError("VULCANRTFUNCS.FUNCTIONS:EVAL", "obj", 1, SR.GetString("ArgNotCodeBlock"), new __Array(new __Usual[] { __Usual.op_Implicit(obj) }));
		}

		public static uint MBAtC(string cSearch, string cTarget) {
			return AtC(cSearch, cTarget);
		}

		[Obsolete("'_VOLoadLibrary()' is not supported, use VulcanLoadLibrary() instead.", true)]
		public static unsafe void* _VOLoadLibrary(string libPath) {
			return null;
		}

		/// <summary>
		/// When unlocking fails, the result of DoError becomes the return value, cast to bool.
		/// </summary>
		[ClipperCallingConvention("uRecID")]
		public static bool DBRUnlock(params __Usual[] a) {
			__Usual uRecID = (a!= null && a.Length>0 ? a[0] : __Usual._NIL);
			bool b = VODBUnlock(uRecID);
			if (!b) {
				b = (bool)DoError("DBRUNLOCK");
			}
			return b;
		}

		/// <summary>
		/// SetAnsi is negated before being passed as the last argument of ReadFileText.
		/// </summary>
		public static unsafe uint FReadText(void* pHandle, ref string refC, uint dwCount) {
			return ReadFileText(pHandle, ref refC, dwCount, !(SetAnsi()));
		}

		public static bool IsMethodClass(string c, string cName) {
			Type t = __FindClass(c);
			bool ret = false;
			if (t != null) {
				ret = __IsMethodHelper(t, cName);
			}
			return ret;
		}

		public static unsafe bool StretchBitmap(void* hWnd, string cFileName, string cTitle) {
			return ShowBitmapCore(hWnd, cFileName, cTitle, true);
		}

		public static uint GetDOSError() {
			return gDOSErrorCode;
		}

		[Obsolete("'SetMaxRegisteredAxitMethods()' is not supported and has no effect", false)]
		public static uint SetMaxRegisteredAxitMethods(uint dwCount) {
			return 0;
		}

		/// <summary>
		/// Exchanges the two 4-bit halves: 0x1F becomes 0xF1, since the cast drops bits shifted
		/// past 8.
		/// </summary>
		public static byte SwapByte(byte b) {
			return (byte)((b << 4) | (b >> 4));
		}

		// DBFLEDIT.PRG
		public static __Array __DBFLEDIT(__Array aStruct, __Array aNames, __Array aMatch) {
			FieldNameContext oNameContext = new FieldNameContext();
			oNameContext.cName = "";

			if (Empty(aNames)) {
				return aStruct;
			}

			bool matchType;
			if (Empty(aMatch)) {
				matchType = false;
			}
			else {
				matchType = true;
			}

			__Array temp = new __Array();
			uint len = Len(aNames);
			for (uint i = 1; i <= len; i++) {
				AAdd(temp, StripAliasPrefix(AllTrim((string)aNames.__GetElement((int)i - 1))));
			}
			aNames = temp;
			temp = new __Array();
			// The block reads oNameContext.cName, so updating that shared field before each AScan
			// changes which name the scan looks for.
			Codeblock f = new Codeblocks.FieldNameMatchBlock(oNameContext);
			for (uint i = 1; i <= len; i++) {
				oNameContext.cName = (string)aNames.__GetElement((int)i - 1);
				uint res = AScan(aStruct, f);
				if (res != 0)
					if (matchType) {
						if (aMatch.__GetElement((int)i - 1, 1) == aStruct.__GetElement((int)res - 1, 1)) {
							AAdd(temp, aStruct.__GetElement((int)res - 1));
						}
					}
					else
						AAdd(temp, aStruct.__GetElement((int)res - 1));
			}
			return temp;
		}

		public static __VOFloat AbsFloat(__VOFloat f) {
			f.Value = Math.Abs(f.Value);
			return f;
		}

		[Obsolete("'IsOldSpaceArray()' is not supported and always returns FALSE")]
		public static bool IsOldSpaceArray(__Array a) {
			return false;
		}
		
		public static bool SetUnique() {
			return State.Unique;
		}
		
		/// <summary>
		/// Returns the previous setting, read before the new value is stored.
		/// </summary>
		public static bool SetUnique(bool value) {
			bool oldvalue = State.Unique;
			State.Unique = value;
			return oldvalue;
		}
		
		public static __VODate Today() {
			return (__VODate)DateTime.Today;
		}

		/// <summary>
		/// Decimals come from the global setting when fixed decimals are on, otherwise from the
		/// value. Digits come from the value only when fixed digits are on and the value has a
		/// digit count. Otherwise the state digits are used, or 30 if they are -1, plus decimals
		/// plus one for the separator, capped at 30. State digits 10 with 2 decimals give 13; -1
		/// with 2 decimals gives 33, capped to 30.
		/// </summary>
		internal static string FormatFloatDigits(__VOFloat voflTemp, int iStateDigits) {
			// The number of decimals
			uint ndec;
			if (State.Fixed)
				ndec = State.Decimals;
			else
				ndec = (uint)voflTemp.Decimals;

			// now decide the number of digits before the decimal separator
			uint cDigits;
			if (State.DigitFixed && voflTemp.Digits != 0)
				cDigits = (uint)voflTemp.Digits;
			else {
				cDigits = (uint)((iStateDigits != -1) ? iStateDigits : 30);		// if no digits specified, take the full 30
				if (ndec != 0) {								// if there are decimlas, we take less digit before the decimal separator
					cDigits += ndec + 1;
					cDigits = Math.Min(cDigits, 30);			// but we take not more than 30 digits
				}
			}
			return FormatFloat(voflTemp, cDigits, ndec, iStateDigits);
		}
	}

}
