/*
 * More members of the same partial Functions class: shared static fields, array sorting and
 * searching, table copying, memo line and column positions, number formatting, table opening, and
 * native file helpers. DBCopy copies the selected table either byte for byte with DBFileCopy or
 * record by record through DBCreate, DBUseArea and DBTrans. Like DBApp, it restores the selected
 * area, the ANSI setting and the error block on every path. MLcToPos and MLPos check and default
 * their loosely typed arguments, then walk wrapped memo text with WrapLineLength or GetMemoLine.
 * DefError is the fallback error handler: certain network and sharing errors set NetErr and return
 * false instead of throwing.
 */
using System;
using System.Collections;
using System.Data;

using Vulcan;

namespace VulcanRTFuncs
{
	/// <summary>
	/// vulcanrtfuncs Functions
	/// </summary>
	public sealed partial class Functions
	{


		#region Fields

		protected internal static bool DictionaryEnabled=true;
		protected internal static bool IsDisabled=false;
		protected internal static string DefaultPath="";
		protected internal static string BlankText="";
		protected internal static string DateFormatString="";
		protected internal static string ErrorText="";
		protected internal static UInt32 LastErrorCode=0u;
		/// <summary>
		/// A single space, used by MBTrim and by PadR/PadC when they trim formatted floats.
		/// </summary>
		protected internal static char[] TrimChars=new char[]{' '};

		[System.Runtime.CompilerServices.SpecialName]
			internal static Vulcan.Internal.StaticLocalInitFlag SortInitFlag = new Vulcan.Internal.StaticLocalInitFlag();

		[System.Runtime.CompilerServices.SpecialName]
			internal static Vulcan.Internal.StaticLocalInitFlag TypeCacheInitFlag = new Vulcan.Internal.StaticLocalInitFlag();

		[System.Runtime.CompilerServices.SpecialName]
			internal static Vulcan.Internal.StaticLocalInitFlag IVarCacheInitFlag = new Vulcan.Internal.StaticLocalInitFlag();

		[System.Runtime.CompilerServices.SpecialName]
			internal static Vulcan.Internal.StaticLocalInitFlag MemberCacheInitFlag = new Vulcan.Internal.StaticLocalInitFlag();

		[System.Runtime.CompilerServices.SpecialName]
			internal static Vulcan.Internal.StaticLocalInitFlag FieldInitFlag = new Vulcan.Internal.StaticLocalInitFlag();

		[System.Runtime.CompilerServices.SpecialName]
			internal static Vulcan.Internal.StaticLocalInitFlag LiteralLoadedInitFlag = new Vulcan.Internal.StaticLocalInitFlag();


		#endregion

		#region StaticLocals

		#endregion


		#pragma warning disable 1591

		/// <summary>
		/// Sorts aArray in place and returns the same array. startIndex defaults to 1, and nCount
		/// defaults to the rest of the array, so ten elements from index 4 gives 10 - 4 + 1 = 7. A
		/// non-array argument raises an error for argument 1. A cbOrder that is not a codeblock
		/// with exactly two parameters raises an error for argument 4.
		/// </summary>
		[Vulcan.Internal.ClipperCallingConvention(new string[] { "aArray", "startIndex", "nCount", "cbOrder" })]
			public static Vulcan.__Array ASort(params Vulcan.__Usual[] a) {
			Vulcan.__Usual aArray = default(Vulcan.__Usual);
			Vulcan.__Usual startIndex = default(Vulcan.__Usual);
			Vulcan.__Usual nCount = default(Vulcan.__Usual);
			Vulcan.__Usual cbOrder = default(Vulcan.__Usual);
			if (a != null && a.Length > 0) {
				aArray = a[0];
				if (a.Length > 1) {
					startIndex = a[1];
					if (a.Length > 2) {
						nCount = a[2];
						if (a.Length > 3) {
							cbOrder = a[3];
						}
					}
				}
			}
			if (!aArray.IsArray)
				throw Vulcan.Error.ArgumentError("VULCANRTFUNCS.FUNCTIONS:ASORT", "aArray", 1u, new Vulcan.__Array(new Vulcan.__Usual[] {
							  aArray
							  }));
			Default(ref startIndex, 1);
			Default(ref nCount, (Vulcan.__Usual)ALen((Vulcan.__Array)aArray) - startIndex + (Vulcan.__Usual)1);
			if (Vulcan.__Usual.__InexactNotEquals(cbOrder, Vulcan.__Usual._NIL) && (!cbOrder.IsCodeBlock || ((Vulcan.Codeblock)cbOrder).PCount() != 2))
				throw Vulcan.Error.ArgumentError("VULCANRTFUNCS.FUNCTIONS:ASORT", "cbOrder", 4u, new Vulcan.__Array(new Vulcan.__Usual[] {
							  cbOrder
							  }));
			EnforceNumeric(ref startIndex);
			EnforceNumeric(ref nCount);
			if (cbOrder == Vulcan.__Usual._NIL)
				((Vulcan.__Array)aArray).Sort((int)startIndex, (int)nCount, null);
			else
				((Vulcan.__Array)aArray).Sort((int)startIndex, (int)nCount, (System.Collections.IComparer)new ArraySortComparer((Vulcan.Runtime.ICodeblock)Vulcan.__Usual.ToObject(cbOrder)));
			return (Vulcan.__Array)aArray;
		}

		public static string MBTrim(string s)
		{
			// Removes trailing spaces only, not leading spaces or other whitespace.
			return s.TrimEnd(TrimChars);
		}

		/// <summary>
		/// Asks the current workarea's order driver for its bag extension. With no workarea open it
		/// returns ".NTX".
		/// </summary>
		public static string GetBagExtension()
		{
			string ret = "";

			Vulcan.RDD.RDDBase dbc = GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBORDBAGEXT");
			if (dbc != null)
			{
				Vulcan.RDD.DBORDERINFO oOrderInfo = new Vulcan.RDD.DBORDERINFO ( );
				dbc.OrderInfo(Vulcan.RDD.DBOrderInfo.DBOI_BAGEXT, oOrderInfo);
				ret = (string)oOrderInfo.itmResult;
			}
			else
				ret = ".NTX";
			return ret;
		}

		/// <summary>
		/// Only an 8-character "HH:MM:SS" string is converted. Two-character numbers are read at
		/// offsets 0, 3 and 6, and the separators are not checked. A value out of range or any
		/// other length gives "". Otherwise the 12-hour string uses the AM and PM extensions
		/// currently set.
		/// </summary>
		public static string ConvertTimeToAmPm(string c )
		{
			string ret="";
			if (c.Length==8 )
			{
				int Hour = (int)GetNumber(c, 0, 2);
				int Minute = (int)GetNumber(c, 3, 2);
				int Second = (int)GetNumber(c, 6, 2);
				if ((Hour >= 0 )) {
					if ((Hour <= 23 )) {
						if ((Minute >= 0 )) {
							if ((Minute <= 59)) {
								if ((Second >= 0 )) {
									if ((Second <= 59)) {
										ret = _TimeString(Hour, Minute, Second, true, GetAMExt(), GetPMExt());
									}
								}
							}
						}
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// Arguments are positional. The selected table is the source and cFile is the target.
		/// </summary>
		[Vulcan.Internal.ClipperCallingConvention(new string[] { "cFile", "acFields", "cbForCondition", "cbWhileCondition", "nNext", "nRecord", "lRest", "cDriver", "acRDDs" })]
			public static bool DBCopy(params Vulcan.__Usual[] a) {
			Vulcan.__Usual cFile = default(Vulcan.__Usual);
			Vulcan.__Usual acFields = default(Vulcan.__Usual);
			Vulcan.__Usual cbForCondition = default(Vulcan.__Usual);
			Vulcan.__Usual cbWhileCondition = default(Vulcan.__Usual);
			Vulcan.__Usual nNext = default(Vulcan.__Usual);
			Vulcan.__Usual nRecord = default(Vulcan.__Usual);
			Vulcan.__Usual lRest = default(Vulcan.__Usual);
			Vulcan.__Usual cDriver = default(Vulcan.__Usual);
			Vulcan.__Usual acRDDs = default(Vulcan.__Usual);
			if (a != null) {
				if (a.Length > 0) {
					cFile = a[0];
					if (a.Length > 1) {
						acFields = a[1];
						if (a.Length > 2) {
							cbForCondition = a[2];
							if (a.Length > 3) {
								cbWhileCondition = a[3];
								if (a.Length > 4) {
									nNext = a[4];
									if (a.Length > 5) {
										nRecord = a[5];
										if (a.Length > 6) {
											lRest = a[6];
											if (a.Length > 7) {
												cDriver = a[7];
												if (a.Length > 8) {
													acRDDs = a[8];
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			bool lAnsi = SetAnsi();
			// The source area is captured before any table is opened, so every path can select it
			// again.
			UInt32 nSourceArea = VODBGetSelect();
			bool success = false;
			Vulcan.__Usual oldBlock = (Vulcan.__Usual)__ErrorBlockNoWarning((Vulcan.Codeblock)new Codeblocks.DBCopyErrorBlock());
			Vulcan.__Array aTargetStruct;
			UInt32 nTargetArea = 0u;
			try {
				Vulcan.Internal.CompilerServices.EnterBeginSequence();
				try {
					if (!Used()) {
						object value = Vulcan.__Usual.ToObject(BuildDbCmdError());
						if (!(value is Exception)) {
							value = new Vulcan.Internal.VulcanWrappedException(value);
						}
						throw (Exception)value;
					}
					bool lTableAnsi = (bool)DBInfo(new __Usual[] { (int)Vulcan.RDD.DBInfo.DBI_ISANSI });
					bool lFileCopy = false;
					// A raw file copy is used only when no field list, conditions, scope, driver
					// or RDD list is given and the table's ANSI flag matches the current setting.
					// The next checks also require no memo handle and no open orders, so the data
					// file alone holds everything.
					if (Empty(acFields) && IsNil(cbForCondition) && IsNil(cbWhileCondition) && IsNil(nNext) && IsNil(nRecord) && Empty(lRest) && IsNil(cDriver) && IsNil(acRDDs) && lTableAnsi == lAnsi) {
						if (DBInfo(new __Usual[] { (int)Vulcan.RDD.DBInfo.DBI_MEMOHANDLE }) == new Vulcan.__Usual((object)null)) {
							lFileCopy = (DBOrderInfo(new __Usual[] { (int)Vulcan.RDD.DBOrderInfo.DBOI_ORDERCOUNT }) == (Vulcan.__Usual)0);
						}
					}
					if (lFileCopy) {
						// The file is copied through the table's open file handle and full path,
						// without going through records.
						success = DBFileCopy(new __Usual[] { DBInfo(new __Usual[] { (int)Vulcan.RDD.DBInfo.DBI_FILEHANDLE }), cFile, DBInfo(new __Usual[] { (int)Vulcan.RDD.DBInfo.DBI_FULLPATH }) });
					} else {
						// The target structure is the source structure filtered by acFields. An
						// empty result is raised as an argument error.
						aTargetStruct = __DBFLEDIT(DBStruct(), (Vulcan.__Array)acFields, null);
						if (Empty((Vulcan.__Usual)aTargetStruct)) {
							object oArgError = Vulcan.__Usual.ToObject(BuildArgError(5u, 2u));
							if (!(oArgError is Exception)) {
								oArgError = new Vulcan.Internal.VulcanWrappedException(oArgError);
							}
							throw (Exception)oArgError;
						}
						// The target is created with an alias made unique from the file name and
						// is opened in a new area on the next line.
						DBCreate(new __Usual[] { cFile, (Vulcan.__Usual)aTargetStruct, cDriver, __Usual._NIL, (Vulcan.__Usual)__UniqueAlias((string)cFile), __Usual._NIL, __Usual._NIL, acRDDs });
						if (!lAnsi && (bool)DBInfo(new __Usual[] { (int)Vulcan.RDD.DBInfo.DBI_ISANSI }))
							SetAnsi(true);
						DBUseArea(new __Usual[] { true, cDriver, cFile, (Vulcan.__Usual)__UniqueAlias((string)cFile), __Usual._NIL, __Usual._NIL, __Usual._NIL, __Usual._NIL, acRDDs });
						// Opening the target selected it, so VODBSelect switches back to the
						// source and writes the target's area number into nTargetArea.
						VODBSelect(nSourceArea, ref nTargetArea);
						success = DBTrans(new __Usual[] { nTargetArea, (Vulcan.__Usual)aTargetStruct, cbForCondition, cbWhileCondition, nNext, nRecord, lRest });
						// The target area is closed, and only if it was opened, before the source
						// is selected again. The catch block repeats this.
						if (nTargetArea != 0u) {
							VODBSetSelect((int)nTargetArea);
							VODBCloseArea();
						}
						VODBSetSelect((int)nSourceArea);
					}
				} finally {
					Vulcan.Internal.CompilerServices.ExitBeginSequence();
				}
			} catch (Exception ex) {
				// The error is unwrapped the same way as in DBApp, then tagged with DBCOPY before
				// the saved error block is called.
				object error = ex is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException)ex).WrappedException : ex;
				if (error is Vulcan.Internal.VulcanWrappedException)
					error = ((Vulcan.Internal.VulcanWrappedException)error).value;
				else if (!(error is Vulcan.Error) && error is Exception)
					error = Vulcan.Error._WrapRawException((Exception)error);
				Vulcan.__Usual oError = new Vulcan.__Usual(error);
				if (nTargetArea != 0u) {
					VODBSetSelect((int)nTargetArea);
					VODBCloseArea();
				}
				VODBSetSelect((int)nSourceArea);
				SetAnsi(lAnsi);
				((Vulcan.Error)Vulcan.__Usual.ToObject(oError)).FuncSym = new Vulcan.__Symbol("DBCOPY");
				Eval(oldBlock, new __Usual[] { oError });
			} finally {
				__ErrorBlockNoWarning((Vulcan.Codeblock)oldBlock);
				SetAnsi(lAnsi);
			}
			bool result = success;
			return result;
		}

		/// <summary>
		/// Flushes each open workarea from 1 to MaxWorkareas and keeps going after a failure.
		/// Returns false if any flush failed.
		/// </summary>
		public static bool VODBCommitAll()
		{
			UInt32 dwWorkArea;
			bool retVal = true;

			for (dwWorkArea=1u;dwWorkArea<=Vulcan.RDD.RDDBase.MaxWorkareas;++dwWorkArea)
			{
				if (Vulcan.RDD.RDDBase.GetArea(dwWorkArea)!=null)
					if (! Vulcan.RDD.RDDBase.GetArea(dwWorkArea).Flush())
						retVal=false;
			}
			return retVal;
		}

		/// <summary>
		/// When State.Exact is set this is plain inequality. Otherwise r only has to be a prefix of
		/// l: "ABCD" vs "AB" is not unequal, "AB" vs "ABCD" is unequal, and an empty r matches
		/// anything. Two nulls are equal, and one null is unequal.
		/// </summary>
		public static bool __StringNotEquals(string l, string r)
		{
			bool bResult;
			if(Vulcan.Runtime.State.Exact)
				bResult = l != r;
			else if(l != null && r != null )
			{
				int len = r.Length;
				if (len == 0)
					bResult = false;
				else if (len <= l.Length)
					bResult = String.Compare(l, 0, r, 0, len, StringComparison.Ordinal) != 0;
				else
					bResult = true;
			}
			else if( l == null && r == null )
				bResult = false;
			else
				bResult = true;
			return bResult;
		}

		[Vulcan.Internal.ClipperCallingConvention(new string[] { "uOrder" })]
			public static Vulcan.__Usual IndexKey(params Vulcan.__Usual[] a) {
			Vulcan.__Usual uOrder = default(Vulcan.__Usual);
			if (a != null && a.Length > 0) {
				uOrder = a[0];
			}
			// A NIL order becomes 0 before the key expression is requested. A NIL result becomes
			// "", so callers always get a string.
			if (IsNil(uOrder)) {
				uOrder = 0;
			}
			__Usual uKey = DBOrderInfo(new __Usual[] { (int)Vulcan.RDD.DBOrderInfo.DBOI_EXPRESSION, "", uOrder });
			if (IsNil(uKey)) {
				uKey = "";
			}
			return uKey;
		}

		public static UInt32 MBAtLine2(string cSearch, string cTarget)
		{
			return AtLine(cSearch, cTarget);
		}

		public static string Upper(string s)
		{
			// Uses the parameterless ToUpper, which follows the current culture.
			return s.ToUpper();
		}

		/// <summary>
		/// Obsolete only as a warning, so calls still compile and do nothing. SendClass and
		/// MemVarBlockSym below are compile errors.
		/// </summary>
		[
		 Obsolete("'Collect()' is not supported and has no effect")
		]
		public static void Collect()
		{ }

		[Vulcan.Internal.ClipperCallingConvention(new string[] { "o", "symMethod", "symClassName" })]
			[
		 Obsolete("'SendClass()' is not supported", true)
		]
		public static Vulcan.__Usual SendClass(params Vulcan.__Usual[] a) {
			Vulcan.__Usual o = default(Vulcan.__Usual);
			Vulcan.__Usual symMethod = default(Vulcan.__Usual);
			Vulcan.__Usual symClassName = default(Vulcan.__Usual);
			if (a != null && a.Length > 0) {
				o = a[0];
				if (a.Length > 1) {
					symMethod = a[1];
					if (a.Length > 2) {
						symClassName = a[2];
					}
				}
			}
			return __Usual._NIL;
		}

		[
		 Obsolete("'MemVarBlockSym()' is not supported", true)
		]
		public static object MemVarBlockSym(Vulcan.__Symbol cVar)
		{
			return null;
		}

		internal static string ApplySayPicture(string cValue, string cSayPicture, bool lNullable)
		{
			bool lPaste = false;
			string cFunc = "";
			string cPaste = "";
			UInt32 dwLenValue = Len(cValue);
			UInt32 dwLenSayPicture = Len(cSayPicture);
			UInt32 dwCt = 1;
			if (SubStr(new __Usual(cSayPicture), new __Usual(1), new __Usual(1)) == "@")
			{
				// Function letters run from position 2 up to just before the first space. dwCt is
				// set to the position right after that space, where the template begins.
				int nEndIndex = (int)At(" ", cSayPicture) - 2;
				dwCt = (UInt32)(nEndIndex + 3);
				if (nEndIndex < 0)
					nEndIndex = (int)Len(cSayPicture) - 1;
				cFunc = Upper(SubStr(new __Usual(cSayPicture), new __Usual(2), new __Usual(nEndIndex)));
				if (InStr("R", cFunc))
					lPaste = true;
			}
			if (lPaste)
			{
				UInt32 dwValueCt = 0;
				for (UInt32 dwPictureCt = dwCt; dwPictureCt <= dwLenSayPicture; dwPictureCt++)
				{
					dwValueCt++;
					if (dwValueCt > dwLenValue)
						break;
					// Each template position consumes one value character, but only the
					// placeholder characters "ANX9#YL!" copy it. A literal position skips the
					// value character under it.
					if (!InStr(SubStr(new __Usual(cSayPicture), new __Usual(dwPictureCt), new __Usual(1)), "ANX9#YL!"))
						continue;
					cPaste = cPaste + SubStr(new __Usual(cValue), new __Usual(dwValueCt), new __Usual(1));
				}
				// Value characters beyond the end of the template are added unchanged.
				if (dwValueCt < dwLenValue)
					cPaste = cPaste + SubStr(new __Usual(cValue), new __Usual(dwValueCt + 1), new __Usual(dwLenValue - dwValueCt));
			}
			else
				cPaste = cValue;
			// With lNullable, a result that Empty considers blank, such as all spaces, is returned
			// as "".
			if (!Empty(cPaste) || !lNullable)
				return cPaste;
			return "";
		}

		[Vulcan.Internal.ClipperCallingConvention(new string[] { "cMemo", "nLineLen", "nLineNum", "nColumn", "nTabSize", "lWrap" })]
			public static UInt32 MLcToPos(params Vulcan.__Usual[] a) {
			Vulcan.__Usual cMemo = default(Vulcan.__Usual);
			Vulcan.__Usual lineLen = default(Vulcan.__Usual);
			Vulcan.__Usual lineNum = default(Vulcan.__Usual);
			Vulcan.__Usual column = default(Vulcan.__Usual);
			Vulcan.__Usual tabSize = default(Vulcan.__Usual);
			Vulcan.__Usual wrap = default(Vulcan.__Usual);
			if (a != null) {
				if (a.Length > 0) {
					cMemo = a[0];
					if (a.Length > 1) {
						lineLen = a[1];
						if (a.Length > 2) {
							lineNum = a[2];
							if (a.Length > 3) {
								column = a[3];
								if (a.Length > 4) {
									tabSize = a[4];
									if (a.Length > 5) {
										wrap = a[5];
									}
								}
							}
						}
					}
				}
			}
			string s = "";
			bool lError = false;
			if (cMemo.IsString)
				s = (string)cMemo;
			else
				lError = true;
			int iLineLen;
			if (lineLen == __Usual._NIL)
				iLineLen = 79;
			else if (lineLen.IsNumeric)
				iLineLen = (int)lineLen;
			else
				throw Vulcan.Error.DataTypeError("MLcToPos", "nLineLen", 2, new Vulcan.__Array(new Vulcan.__Usual[] {
							  lineLen
							  }));
			UInt32 dwLineNum;
			if (lineNum == __Usual._NIL)
				dwLineNum = 1;
			else if (lineNum.IsNumeric)
				dwLineNum=(UInt32)(Int32)lineNum;
			else
				throw Vulcan.Error.DataTypeError("MLcToPos", "nLineNum", 3, new Vulcan.__Array(new Vulcan.__Usual[] {
							  lineNum
							  }));
			int iColumn = 0;
			if (column == __Usual._NIL)
				lError = true;
			else if (column.IsNumeric)
				iColumn = (int)column;
			else
				throw Vulcan.Error.DataTypeError("MLcToPos", "nColumn", 4, new Vulcan.__Array(new Vulcan.__Usual[] {
							  column
							  }));
			int iTabSize;
			if (tabSize == __Usual._NIL)
				iTabSize = 4;
			else if (tabSize.IsNumeric)
				iTabSize = (int)tabSize;
			else
				throw Vulcan.Error.DataTypeError("MLcToPos", "nTabSize", 5, new Vulcan.__Array(new Vulcan.__Usual[] {
							  tabSize
							  }));
			bool lWrapLines;
			if (wrap == __Usual._NIL)
				lWrapLines = true;
			else if (wrap.IsLogic)
				lWrapLines = (bool)wrap;
			else
				throw Vulcan.Error.DataTypeError("MLcToPos", "lWrap", 6, new Vulcan.__Array(new Vulcan.__Usual[] {
							  wrap
							  }));
			int iStartPos=0, iLen;
			int iCol=0;
			// Only line lengths from 5 to 254 and a line number of at least 1 are worked out. Any
			// other input returns 1.
			if (lError==false && dwLineNum!=0 && iLineLen>4 && iLineLen<=254)
			{
				if (iTabSize >= iLineLen)
					iTabSize = iLineLen - 1;
				iLen = 1;
				--dwLineNum;
				// Earlier lines are skipped by adding their wrapped lengths. A zero length means
				// the text has ended, which stops the skip early.
				while((dwLineNum != 0) && (iLen != 0))
				{
					iLen = WrapLineLength(s, iStartPos, iLineLen, iTabSize, lWrapLines);
					iStartPos += iLen;
					--dwLineNum;
				}
				int iCrLf = 0;
				// Only a line break whose code is 0x8d0a is stepped over here.
				if ((IsLineBreak(s, iStartPos, ref iCrLf) && iCrLf == 0x8d0a))
					iStartPos += 2;
				// For "abc\tdef" with column 5 and tab size 4, a, b and c give position 3 and
				// column 3. The tab goes to stop 4 and is consumed, 'd' gives position 5 and
				// column 5, and the result is 6. A line break or the end of the text ends the walk
				// at the current position.
				while(iCol < iColumn)
				{
					char cChar;
					if (iStartPos < s.Length)
						cChar = s[iStartPos];
					else
						cChar = '\x1a';
					if (IsLineBreak(s, iStartPos, ref iCrLf) || cChar == '\x1a')
					{
						iCol = iColumn;
					}
					else if (cChar == '\t')
					{
						iCol = NextTabStop(iCol, iTabSize);
						// A tab whose stop lies beyond the requested column is not consumed, so
						// the position stays on the tab.
						if (iCol <= iColumn)
							++iStartPos;
					}
					else
					{
						++iStartPos;
						++iCol;
					}
				}
			}
			return (UInt32)(iStartPos + 1);
		}

		/// <summary>
		/// Same defaults and type checks as MLcToPos, but the line length only has to be 1 to 254.
		/// Invalid input gives 0. Otherwise GetMemoLine fills in the start position of the line.
		/// </summary>
		[Vulcan.Internal.ClipperCallingConvention(new string[] { "cMemo", "nLineLen", "nLineNum", "nTabSize", "lWrap" })]
			public static UInt32 MLPos(params Vulcan.__Usual[] a) {
			Vulcan.__Usual cMemo = default(Vulcan.__Usual);
			Vulcan.__Usual lineLen = default(Vulcan.__Usual);
			Vulcan.__Usual lineNum = default(Vulcan.__Usual);
			Vulcan.__Usual tabSize = default(Vulcan.__Usual);
			Vulcan.__Usual wrap = default(Vulcan.__Usual);
			if (a != null) {
				if (a.Length > 0) {
					cMemo = a[0];
					if (a.Length > 1) {
						lineLen = a[1];
						if (a.Length > 2) {
							lineNum = a[2];
							if (a.Length > 3) {
								tabSize = a[3];
								if (a.Length > 4) {
									wrap = a[4];
								}
							}
						}
					}
				}
			}
			string s = "";
			bool lError = false;
			if (cMemo.IsString)
				s = (string)cMemo;
			else
				lError = true;
			
			int iLineLen;
			if (lineLen == __Usual._NIL)
				iLineLen = 79;
			else if (lineLen.IsNumeric)
				iLineLen = (int)lineLen;
			else
				throw Vulcan.Error.DataTypeError("MLPos", "nLineLen", 2, new Vulcan.__Array(new Vulcan.__Usual[] {
							  lineLen
							  }));
			
			UInt32 dwLineNum;
			if (lineNum == __Usual._NIL)
				dwLineNum = 1;
			else if (lineNum.IsNumeric)
				dwLineNum=(UInt32)(Int32)lineNum;
			else
				throw Vulcan.Error.DataTypeError("MLPos", "nLineNum", 3, new Vulcan.__Array(new Vulcan.__Usual[] {
							  lineNum
							  }));
			
			int iTabSize;
			if (tabSize == __Usual._NIL)
				iTabSize = 4;
			else if (tabSize.IsNumeric)
				iTabSize = (int)tabSize;
			else
				throw Vulcan.Error.DataTypeError("MLPos", "nTabSize", 4, new Vulcan.__Array(new Vulcan.__Usual[] {
							  tabSize
							  }));
			
			bool lWrapLines;
			if (wrap == __Usual._NIL)
				lWrapLines = true;
			else if (wrap.IsLogic)
				lWrapLines = (bool)wrap;
			else
				throw Vulcan.Error.DataTypeError("MLPos", "lWrap", 5, new Vulcan.__Array(new Vulcan.__Usual[] {
							  wrap
							  }));

			UInt32 dwPos=0;
			if (lError==false && dwLineNum!=0 && iLineLen>0 && iLineLen<=254)
				GetMemoLine(s, dwLineNum, iLineLen, iTabSize, lWrapLines, true, ref dwPos);
			return dwPos;
		}

		/// <summary>
		/// Reads the 1-based field with a 0-based index. A null value becomes NIL, DBFloat becomes
		/// __VOFloat, DateTime becomes __VODate, and any other object is wrapped unchanged. With no
		/// workarea open it returns false and leaves uRetVal untouched.
		/// </summary>
		public static bool VODBFieldGet(UInt32 dwFieldPos, ref Vulcan.__Usual uRetVal)
		{
			Vulcan.RDD.RDDBase dbc = GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBFIELDGET");
			object objRetVal = null;
			bool ret;

			if (dbc != null)
			{
				ret = dbc.GetValue(dwFieldPos - 1, ref objRetVal);

				if (objRetVal == null)
					uRetVal = __Usual._NIL;
				else
				{
					//Check for numerics
					Type objType = objRetVal.GetType();
					if (objType == typeof(Vulcan.Runtime.DBFloat))
					{
						objRetVal = new __VOFloat((Vulcan.Runtime.DBFloat)objRetVal);
					}
					else if (objType == typeof(System.DateTime))
					{
						objRetVal = new __VODate((System.DateTime)objRetVal);
					}
					uRetVal = new __Usual(objRetVal);
				}
			}
			else
				ret = false;

			return ret;
		}

		/// <summary>
		/// Same bounded, bidirectional 1-based search as ArrayIndexOfFrom, reading elements through
		/// __GetElement.
		/// </summary>
		public static UInt32 AFind(__Array a, __Usual seekVal, UInt32 nStart, UInt32 nCount, UInt32 nEnd)
		{
			UInt32 uRetVal = 0;
			UInt32 dwCount;
			__Usual val;
			
			if(nStart < nEnd)
			{
				for(dwCount=nStart; (dwCount <= nEnd); ++dwCount)
				{
					if(nCount != 0) 
					{
						val = a.__GetElement((Int32)dwCount - 1);
						if(val == seekVal) 
						{
							uRetVal = dwCount;
							break;
						}
						--nCount;
					}
					else
						break;
				}
			}
			else
			{
				for(dwCount=nStart; (dwCount >= nEnd); --dwCount)
				{
					if(nCount != 0) 
					{
						val = a.__GetElement((Int32)dwCount - 1);
						if(val == seekVal) 
						{
							uRetVal = dwCount;
							break;
						}
						--nCount;
					}
					else
						break;
				}
			}

			return uRetVal;
		}

		public static __Array ArrayDeprotect(__Array a)
		{
			// Unlocks the array and returns the same instance, so the call can be chained.
			a.Lock(false);
			return a;
		}

		public static __Usual BLOBRootGet()
		{
			return (DBInfo(new __Usual[] { 211 }));
		}

		public static string CryptA(ref string cSource, string cKey)
		{
			// The encrypted text replaces cSource through ref and is also returned.
			cSource = Crypt(cSource, cKey);
			return cSource;
		}

		public static unsafe UInt32 FWriteLine(void* pHandle, string c)
		{
			// Adds a CR LF pair, so the byte count is the text length plus 2.
			return FWrite(pHandle, c + "\r" + "\n", (UInt32)c.Length + 2);
		}

		public static unsafe UInt32 FWriteLine(void* pHandle, string c, UInt32 dwCount )
		{
			// The text is cut to dwCount characters before the line break is added.
			return FWriteLine(pHandle, Left(c, dwCount));
		}

		public static unsafe int FTell(void* pHandle)
		{
			// A zero move relative to the current position returns the current offset.
			return FSeek(pHandle, 0, FS_RELATIVE);
		}

		public static string HardCR(string c)
		{
			// Every character with code 141 becomes a carriage return (13). Other characters are
			// left as they are.
			return c.Replace ( (char)141 , (char)13);
		}

		public static bool IsMethodUsual(Vulcan.__Usual u, string cName)
		{
			// True only when UsualType reports 6 and the wrapped object has a method of that name.
			return (UsualType(u) == 6) && IsMethod(Vulcan.__Usual.ToObject(u), cName);
		}

		[
		 Obsolete ( "'SetMaxThreadDynSize()' is not supported and has no effect" )
		]
		public static UInt32 SetMaxThreadDynSize(UInt32 dwBytes)
		{
			return 0;
		}

		public static UInt32 DoW(__VODate d)
		{
			DateTime dtCalc = d.ToDateTime();
			// DayOfWeek counts from Sunday as 0, so adding 1 gives Sunday 1 through Saturday 7.
			int iRes = ((int)dtCalc.DayOfWeek + 1);
			return (UInt32)iRes;
			
		}

		[System.Security.SuppressUnmanagedCodeSecurity()]
			public static unsafe UInt32 FChSize(void* pHandle, UInt32 uiOffset)
		{
			// Moves the file pointer to uiOffset from the start of the file, then SetEndOfFile
			// makes that the file's length. 0xFFFFFFFF is the Win32 failure value. Any failure
			// records the OS error through __SetFError and returns 0xFFFFFFFF, and success clears
			// FError and returns the new offset.
			UInt32 u32Result = SetFilePointer((IntPtr)pHandle, (int)uiOffset, (IntPtr)0, 0u);
			if (u32Result == 0xFFffFFff)
				__SetFError();
			else if (SetEndOfFile((IntPtr)pHandle))
				FError(0u);
			else
			{
				__SetFError();
				u32Result = 0xFFffFFff;
			}
			return u32Result;
		}

		internal static __Usual DefError(Vulcan.Error oError)
		{
			// Errors are downgraded only when CanDefault is set. Those are gen code 21 with OS
			// code 32 or 33, or gen code 40. Everything else is thrown.
			if (oError.CanDefault)
				if (oError.GenCode == 21u && (oError.OsCode == 32 || oError.OsCode == 33) || oError.GenCode == 40u)
				{
					NetErr(true);	// We don't want to error on shared net file conditions, just return false
					return false;
				}
			oError.Throw();
			return __Usual._NIL;
		}

		[
		 Obsolete ( "'SetKidStackSize()' is not supported and has no effect" )
		]
		public static UInt32 SetKidStackSize(UInt32 dwBytes)
		{
			return 0;
		}

		/// <summary>
		/// Formats a number according to how many arguments were passed. With no arguments or more
		/// than three it returns "". A non-numeric number raises an ArgumentError.
		/// </summary>
		[Vulcan.Internal.ClipperCallingConvention(new string[] { "number", "digits", "decimals" })]
		public static string Str(params Vulcan.__Usual[] a) {
			Vulcan.__Usual number = default(Vulcan.__Usual);
			Vulcan.__Usual digits = default(Vulcan.__Usual);
			Vulcan.__Usual decimals = default(Vulcan.__Usual);
			if (a != null) {
				if (a.Length > 0) {
					number = a[0];
					if (a.Length > 1) {
						digits = a[1];
						if (a.Length > 2) {
							decimals = a[2];
						}
					}
				}
			}
			string cResult = "";
			if (((a == null) ? 0 : a.Length) >= 1 && ((a != null) ? a.Length : 0) <= 3) {
				if (!number.IsNumeric) {
					throw Vulcan.Error.ArgumentError("Str", "number", 1u, SR.GetString("InvalidArgType"), new __Array(new __Usual[] {
									  number
									  }));
				}
				int nDigits = Vulcan.Runtime.State.Digits;
				// With one argument, a float goes through Str1 and an integer is right-aligned to
				// State.Digits.
				if (((a == null) ? 0 : a.Length) == 1) {
					if (number.IsFloat)
						cResult = Str1((__VOFloat)number);
					else
						cResult = FormatIntFixedWidth((int)number, nDigits);
				} else {
					int nLen;
					// A NIL width means 0, and any negative width becomes -1.
					if (digits == __Usual._NIL)
						nLen = 0;
					else if (digits.IsNumeric) {
						nLen = (int)digits;
						if (nLen < 0)
							nLen = -1;
					} else
						throw Vulcan.Error.ArgumentError("Str", "digits", 2u, SR.GetString("InvalidArgType"), new __Array(new __Usual[] {
										  digits
										  }));
					if (((a == null) ? 0 : a.Length) == 2) {
						if (number.IsFloat)
							cResult = Str2((__VOFloat)number, (UInt32)nLen);
						else
							cResult = FormatFixedNumber((int)number, (UInt32)nLen, 0u);
					} else {
						int nDec;
						if (decimals == __Usual._NIL)
							nDec = 0;
						else if (decimals.IsNumeric)
							nDec = (int)decimals;
						else
							throw Vulcan.Error.ArgumentError("Str", "decimals", 3u, SR.GetString("InvalidArgType"), new __Array(new __Usual[] {
											  decimals
											  }));
						// When there is no room for at least one digit, a decimal point and the
						// decimals, the width is filled with asterisks, so Str(1.5, 3, 2) gives
						// "***".
						if (nDec > 0 && nLen > 0 && nLen < nDec + 2)
							cResult = new string('*', nLen);
						else if (number.IsFloat) {
							if (nDec < 0)
								nDec = -1;
							if (nLen < 0)
								nLen = -1;
							cResult = Str3((__VOFloat)number, (UInt32)nLen, (UInt32)nDec);
						} else {
							// For integers a negative decimal count takes State.Decimals. A
							// negative width becomes State.Digits, plus decimals + 1 when there
							// are decimals. With Digits 10, Str(5,-1,2) gets width 13.
							if (nDec < 0)
								nDec = (int)Vulcan.Runtime.State.Decimals;
							if (nLen < 0) {
								nLen = nDigits;
								if (nDec > 0)
									nLen += nDec + 1;
							}
							cResult = FormatFixedNumber((int)number, (UInt32)nLen, (UInt32)nDec);
						}
					}
				}
			}
			return cResult;
		}

		public static
			void __pause(string entity, int line) {
			// Shows the entity and line in an OK/Cancel box. Cancel calls _Quit, and OK returns
			// normally.
			if (System.Windows.Forms.MessageBox.Show(
					  string.Format("{0}, Line {1}", entity, (int)line),
					  "pause()",
					  System.Windows.Forms.MessageBoxButtons.OKCancel,
					  System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Cancel) {
				Functions._Quit ();
			}
		}

		[Vulcan.Internal.ClipperCallingConvention(new string[] { "lNew", "xDriver", "cName", "cAlias", "lShare", "lReadOnly", "aStru", "cDelim", "aHidden" })]
		public static bool DBUseArea(params Vulcan.__Usual[] a) {
			Vulcan.__Usual lNew = default(Vulcan.__Usual);
			Vulcan.__Usual xDriver = default(Vulcan.__Usual);
			Vulcan.__Usual cName = default(Vulcan.__Usual);
			Vulcan.__Usual cAlias = default(Vulcan.__Usual);
			Vulcan.__Usual lShare = default(Vulcan.__Usual);
			Vulcan.__Usual lReadOnly = default(Vulcan.__Usual);
			Vulcan.__Usual aStru = default(Vulcan.__Usual);
			Vulcan.__Usual cDelim = default(Vulcan.__Usual);
			Vulcan.__Usual aHidden = default(Vulcan.__Usual);
			if (a != null) {
				if (a.Length > 0) {
					lNew = a[0];
					if (a.Length > 1) {
						xDriver = a[1];
						if (a.Length > 2) {
							cName = a[2];
							if (a.Length > 3) {
								cAlias = a[3];
								if (a.Length > 4) {
									lShare = a[4];
									if (a.Length > 5) {
										lReadOnly = a[5];
										if (a.Length > 6) {
											aStru = a[6];
											if (a.Length > 7) {
												cDelim = a[7];
												if (a.Length > 8) {
													aHidden = a[8];
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// The defaults are: same area, an empty alias, shared unless SetExclusive is on,
			// read-write, no delimiter, and the default RDD.
			Default(ref lNew, false);
			Default(ref cAlias, (Vulcan.__Usual)"");
			Default(ref lShare, (Vulcan.__Usual)(SetExclusive()==false));
			Default(ref lReadOnly, false);
			Default(ref cDelim, (Vulcan.__Usual)"");
			Default(ref xDriver, (Vulcan.__Usual)RDDSetDefault());
			
			UInt32 nNumTries = 1u;
			// The driver and the hidden RDDs are built into a single RDD list. When a structure is
			// given, the last name in that list is used to create the table.
			Vulcan.__Array RddArray = __RddList(xDriver,aHidden);
			Vulcan._RDDLIST aStructRddList = __AllocRddList(RddArray);
			bool success;
			while (true)
			{
				if (!Empty ( aStru ) )
					success = DBCreate(new __Usual[] { cName , aStru , (Vulcan.__Usual)aStructRddList.atomRddName[aStructRddList.atomRddName.Length - 1] , lNew , cAlias , cDelim , true });
				else
					success = VODBUseArea((bool)lNew, aStructRddList, (string)cName, (string)cAlias, (bool)lShare, (bool)lReadOnly);
				if (success)
					break;
				// The handler gets the attempt count, starting at 1. The open is retried only when
				// the handler returns the number 1, and any other answer ends with the last
				// result.
				Vulcan.__Usual uRetry = DoError("DBUSEAREA", (Vulcan.__Usual)nNumTries);
				if (!uRetry.IsNumeric || uRetry != (Vulcan.__Usual)1)
					break;
				nNumTries++;
			}
			return success;
		}

		public static unsafe void *FOpen(string cFile)
		{
			// Opens with attribute value 0.
			return FOpen(cFile,0u);
		}

		public static unsafe void *FOpen(string cFile, UInt32 dwAttributes)
		{
			VulcanFileMode fuAttr = new VulcanFileMode(dwAttributes,0);
			return OpenFileHandle(cFile , fuAttr);
		}

		public static UInt32 RAtLine(string cSearch, string cTarget)
		{
			// Returns 0 when cSearch does not occur. Otherwise it counts the memo lines before the
			// last occurrence, with a minimum of 1.
			UInt32 dwPos = RAt(cSearch, cTarget);
			if (dwPos == 0)
				return 0;
			return Math.Max(1u, MemLines(Left(cTarget, dwPos - 1)));
		}

		[CLSCompliant(false)]
		public static unsafe void * MemCAlloc(UInt32 wCount, UInt32 wElSize)
		{
			// Requests wCount * wElSize bytes from MemAlloc as one block.
			return MemAlloc(wCount * wElSize);
		}

		/// <summary>
		/// Swaps the two 16-bit halves, so 0x00010002 becomes 0x00020001.
		/// </summary>
		public static Int32 SwapInt(Int32 i)
		{
	        Int32 result;
        	result = i << 16;                         // Shift bits left
	        i = i >> 16;
	        // The mask clears the bits copied in from the sign by the arithmetic right shift, so a
	        // negative input does not corrupt the upper half.
	        i = i & 0x0000FFFF;
	        result = result | i;
	        return result;
		}



		#pragma warning restore 1591

	}
}
