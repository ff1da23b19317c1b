/*
 * Runtime functions for an xBase-style language, covering database commands, padding and
 * formatting, date helpers, array searches, macro evaluation and settings. The database commands
 * call VODB* primitives that act on State.CurrentWorkarea through GetCurrentWorkarea, and turn a
 * false result into a runtime error with DoError. DBApp opens a source table in a new workarea and
 * copies its records with DBTrans into the area that was selected on entry. On every exit path it
 * restores the error block, the ANSI setting and the selected area. The setters SetDecimalSep,
 * SetBeep, NetErr(bool), SetDigit and SetImplicitString2SymbolUppercase each store the new value
 * in shared state and return the old one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using IL = Vulcan.Internal;

using Vulcan.Runtime;
using Vulcan;
using Vulcan.RDD;

namespace VulcanRTFuncs
{
public sealed partial class Functions {
		/// <summary>
		/// A string becomes two hex digits plus a space for each character, taken through Asc of a
		/// one-character SubStr, so "AB" gives "41 42 " with a trailing space. A numeric value is
		/// formatted as at least eight hex digits. Any other type gives an empty string.
		/// </summary>
		public static string AsHexString(__Usual u) {
			string a = "";
			StringBuilder sb = new StringBuilder();
			if (IsString(u)) {
			int w = ((string)u).Length;
				sb = new StringBuilder();
				// The counter starts at 1 because SubStr positions are 1-based.
				for (uint i = 1; i <= ((uint) w); i++) {
					sb.Append(string.Concat(string.Format("{0:X2}", Asc(SubStr(new __Usual[] { u, i, 1 }))), " "));
				}
				a = sb.ToString();
			}
			else
				if (IsNumeric(u)) {
					// A float is cast to long first, which drops its fraction, because the X
					// format specifier only accepts integral values.
					if (IsFloat(u)) a = string.Format("{0:X8}", (long) u);
					else a = string.Format("{0:X8}", __Usual.ToObject(u));
				}
			return a;
		}

		public static bool CanBreak() => State.CanBreak;  
		/// <summary>
		/// The "YYYYMMDD" picture is fixed, so the result does not depend on the current date
		/// format setting.
		/// </summary>
		public static __VODate SToD(string c) => CToD(c, "YYYYMMDD");

		/// <summary>
		/// Only years below 100 are expanded. A year at or above State.EpochYear goes into the
		/// century before State.EpochCent, and a smaller year goes into EpochCent itself. With
		/// EpochYear 30 and EpochCent 2000, year 45 becomes 45 - 100 + 2000 = 1945 and year 10
		/// becomes 2010. The unsigned subtraction can wrap, but adding EpochCent brings the value
		/// back.
		/// </summary>
		public static __VODate ConDate(uint nYear, uint nMonth, uint nDay) {
			if (nYear < 100U) {
				if (! (nYear < State.EpochYear)) nYear -= 100U;
				nYear += State.EpochCent;
			}
			return new __VODate((int) nYear, (int) nMonth, (int) nDay);
		}
		
		public static bool DBZap() {
			bool a = VODBZap();
			// If the zap fails, the return value comes from the error handler, so a handler that
			// defaults can turn the failure into true.
			if (! a) a = (bool) DoError("DBZAP");
			return a;
		}
		
		public static uint IVarGetInfo(object o, string cName) => GetMemberAccessKind(o, cName, true);
	

	public static bool IsLogic(__Usual u)  =>u.IsLogic;


		/// <summary>
		/// Arguments are positional and any that are missing stay NIL. The table in the currently
		/// selected area is the target, and cFile is opened as the source. Returns the result of
		/// DBTrans, or false when an error is handled.
		/// </summary>
		[IL.ClipperCallingConvention(new string[] { "cFile", "acFields", "cbForCondition", "cbWhileCondition", "nNext", "nRecord", "lRest", "cDriver", "acRDDs" })]
		public static bool DBApp(params __Usual[] a) {
			__Usual cSourceFile = default(__Usual), curArray = default(__Usual), cbForCondition = default(__Usual), cbWhileCondition = default(__Usual), nNext = default(__Usual), nRecord = default(__Usual), lRest = default(__Usual), cDriver = default(__Usual), acRDDs = default(__Usual);
			uint nSourceArea = 0U, nTargetArea = 0U;
			bool lRetVal = false;
			if ((a != null) && (a.Length > 0)) {
				cSourceFile = a[0];
				if (a.Length > 1) {
					curArray = a[1];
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
											if (a.Length > 8) acRDDs = a[8];
										}
									}
								}
							}
						}
					}
				}
			}
			// The ANSI setting read here is put back in the finally block, because opening an ANSI
			// source can change it.
			bool lAnsi = SetAnsi();
			// The DBApp error block is installed for the duration of the command. The previous
			// block is kept so the catch block can call it and the finally block can reinstall it.
			__Usual cbOldError = (__Usual) __ErrorBlockNoWarning((Codeblock) new Codeblocks.DBAppErrorBlock());
			try {
				// EnterBeginSequence and ExitBeginSequence are paired by the inner try/finally, so
				// the sequence is always closed even when the body throws.
				IL.CompilerServices.EnterBeginSequence();
				try {
					nTargetArea = VODBGetSelect();
					if (! Used()) {
						// Objects that are not Exceptions are wrapped in VulcanWrappedException so
						// they can be thrown. The catch block unwraps them again.
						object oError = __Usual.ToObject(BuildDbCmdError());
						if (!(oError is Exception)) oError = new IL.VulcanWrappedException(oError);
						throw (Exception) oError;
					}
					// The target structure is first cut down to the requested field list. An empty
					// result (no usable fields) is raised as an argument error before any file is
					// opened.
					__Array aSourceStruct = __DBFLEDIT(DBStruct(), (__Array) curArray, null);
					if (Empty((__Usual) aSourceStruct)) {
						object oError = __Usual.ToObject(BuildArgError(5U, 2U));
						if (!(oError is Exception)) oError = new IL.VulcanWrappedException(oError);
						throw (Exception) oError;
					}
					// The source is opened in a new area, shared and read-only, under an alias
					// made unique from the file name. Opening it selects that area, so the next
					// line records its number.
					DBUseArea(new __Usual[] { true, cDriver, cSourceFile, __UniqueAlias((string) cSourceFile), true, true, __Usual._NIL, __Usual._NIL, acRDDs });
					nSourceArea = VODBGetSelect();
					// The field list is rebuilt as the source table's own field names, and the
					// next __DBFLEDIT matches the target structure against them and against the
					// source structure.
					curArray = new __Array(new __Usual[0]);
					uint nCount = FCount();
					__Array aFileStruct = DBStruct();
					for (uint i = 1U; i <= nCount; i++) AAdd((__Array) curArray, (__Usual) FieldName(i));
					if (lAnsi && (bool) DBInfo(new __Usual[] { (int)Vulcan.RDD.DBInfo.DBI_ISANSI })) SetAnsi(true);
					aSourceStruct = __DBFLEDIT(aSourceStruct, (__Array) curArray, aFileStruct);
					if (!Empty((__Usual) aSourceStruct)) {
						// DBTrans runs with the source area selected and writes into nTargetArea,
						// applying the FOR/WHILE blocks and the NEXT/RECORD/REST scope.
						lRetVal = DBTrans(new __Usual[] { (__Usual) nTargetArea, (__Usual) aSourceStruct, cbForCondition, cbWhileCondition, nNext, nRecord, lRest });
					}
					// At this point the source area is the selected area, so DBCloseArea closes
					// the source, and then the target is selected again.
					if (nSourceArea != 0U) {
						DBCloseArea();
					}
					VODBSetSelect((int) nTargetArea);
				}
				finally {
					IL.CompilerServices.ExitBeginSequence();
				}
			}
			catch (Exception exception) {
				// The thrown object is brought back to an Error in three steps: a
				// RuntimeWrappedException yields its wrapped object, a VulcanWrappedException
				// yields its value, and any other non-Error exception is wrapped by
				// Error._WrapRawException.
				object o = (exception is System.Runtime.CompilerServices.RuntimeWrappedException) ? ((System.Runtime.CompilerServices.RuntimeWrappedException) exception).WrappedException : exception;
				if (o is IL.VulcanWrappedException) o = ((IL.VulcanWrappedException) o).value;
				else
					if (!(o is Error) && (o is Exception)) o = Error._WrapRawException((Exception) o);
				__Usual v = new __Usual(o);
				// Cleanup mirrors the normal path: the source area is closed if it was opened, and
				// the target area is selected again before the old error block sees the error.
				if (nSourceArea != 0U) {
					VODBSetSelect((int) nSourceArea);
					DBCloseArea();
				}
				VODBSetSelect((int) nTargetArea);
				((Error) __Usual.ToObject(v)).FuncSym = new __Symbol("DBAPP");
				// The previous error block decides what happens next. lRetVal keeps whatever value
				// it had when the exception was thrown.
				Eval(cbOldError, new __Usual[] { v });
			}
			finally {
				__ErrorBlockNoWarning((Codeblock) cbOldError);
				SetAnsi(lAnsi);
			}
			return lRetVal;
		}
		

		/// <summary>
		/// Performs a 1-based linear search from nStart toward nSize and looks at no more than
		/// nCount elements, returning the first matching position or 0. The search runs forward
		/// when nStart &lt; nSize and backward otherwise, including when the two are equal. For
		/// {5,7,9} with x=9, nStart 1, nCount 3 and nSize 3, it checks positions 1, 2 and 3 and
		/// returns 3. With nCount 2 it stops after position 2 and returns 0.
		/// </summary>
		internal 
		static uint ArrayIndexOfFrom(__Array a, __Usual x, uint nStart, uint nCount, uint nSize) 
		{
			uint nRet = default(uint);
			uint i;
			__Usual curOperand;
			if (nStart < nSize) 
			{
				for(i=nStart; i <= nSize; i++) 
				{
					if (nCount!=0) 
					{
						curOperand=a[(int) (i-1)];
						if (curOperand==x) 
						{
							nRet=i;
							break;
						}
						nCount--;
					} 
					else break;
				}
			} 
			else 
			{
				for(i=nStart; i >= nSize; i--) 
				{
					if (nCount!=0) 
					{
						curOperand=a[(int) (i-1)];
						if (curOperand==x) 
						{
							nRet=i;
							break;
						}
						nCount--;
					}
					else break;
				}
			}
			return nRet;
		}


		/// <summary>
		/// Produces a 24-hour string with no AM/PM suffixes.
		/// </summary>
		public static string ConTime(uint nHour, uint nMinute, uint nSecond) => _TimeString((int) nHour, (int) nMinute, (int) nSecond, false, "", "");
	
		/// <summary>
		/// These overloads convert the length and use a single space as the fill.
		/// </summary>
		public static string PadR(object uValue, int nLength) => PadR(uValue, nLength, " ");
		public static string PadR(object uValue, uint nLength) => PadR(uValue, (int) nLength, " ");
		public static string PadR(object uValue, __Usual nLength) => PadR(uValue, (int) nLength, " ");

	/// <summary>
	/// Pads on the right or cuts down to exactly nLength characters. A __VOFloat is formatted with
	/// State.Digits and loses its leading spaces first. Only the first character of cFillStr is
	/// used, and a null or empty fill becomes a space. PadR("abc",5,"*-") gives "abc**" and
	/// PadR("abcdef",3) gives "abc".
	/// </summary>
	public static string PadR(object uValue, int nLength, string cFillStr) {
			if (string.IsNullOrEmpty(cFillStr)) cFillStr = " ";
			string cRetVal = "";

			if (uValue.GetType() == typeof(__VOFloat)) 
			cRetVal = FormatFloatDigits((__VOFloat) uValue, State.Digits).TrimStart(TrimChars); else cRetVal = uValue.ToString();
			if (cRetVal.Length > nLength) return cRetVal.Remove(nLength);
			return cRetVal.PadRight(nLength, cFillStr[0]);
		}
		public static string PadR(object uValue, uint nLength, string cFillStr) => PadR(uValue, (int) nLength, cFillStr);
		public static string PadR(object uValue, __Usual nLength, string cFillStr) => PadR(uValue, (int) nLength, cFillStr);

		/// <summary>
		/// Obsolete with error set to true, so any call to this stub fails at compile time. The
		/// same holds for the other Dyn* and IsDynPtr stubs here.
		/// </summary>
		[Obsolete("'RegisterKid()' is not supported. Use System.Runtime.InteropServices.GCHandle instead.", true)]

		public static void RegisterKid(object o, int count, bool isPoly) {}


		[Obsolete("'DynProtect()' is not supported", true)]
		public static bool DynProtect(bool lSet) => false;

		/// <summary>
		/// _ValRegex is reset to null whenever the separator is set, so nothing keeps a value built
		/// under the old separator.
		/// </summary>
		public static uint SetDecimalSep(uint sep)
		{
			var previous = State.DecimalSep;
			State.DecimalSep = sep;
			_ValRegex = null;
			return previous;
		}

		public static uint SetDecimalSep() => State.DecimalSep;

		[Obsolete("'DynInfoSize()' is not supported", true)]
		public static uint DynInfoSize() => 0;
		
		public static __Usual Evaluate(string macroExpression) => Evaluate(macroExpression, true);
		
		/// <summary>
		/// Compiles with State.AppModule, or with this assembly's module when that is null. A
		/// compile exception becomes an ArgumentError carrying the expression and the syntax flag,
		/// and a missing macro compiler raises EG_CORRUPTION.
		/// </summary>
		public static __Usual Evaluate(string macroExpression, bool voCompatibleSyntax) {
			var oModule = State.AppModule;
			if (oModule == null) oModule = typeof(Functions).Module;
			bool lRetCode = false;
			ICodeblock macroBlock;
			_Codeblock curBlock;
			if (State.MacroCompiler != null) {
			try {
				macroBlock = State.MacroCompiler.Compile(macroExpression, voCompatibleSyntax, oModule, ref lRetCode);
				curBlock = new _Codeblock(macroBlock, macroExpression);
			}
			catch (Exception e) 
			{
				throw Error.ArgumentError("VULCANRTFUNCS.FUNCTIONS:EVALUATE", "macroExpression", 1U, e.Message, new __Array(new __Usual[] { (__Usual) macroExpression, (__Usual) voCompatibleSyntax }));
			} 
			}
			else {
			throw new Error((uint)GenCodes.EG_CORRUPTION, "Could not load the macro compiler");
			}
			// When Compile leaves lRetCode false, the block is run at once and its value returned.
			// Otherwise the codeblock itself is returned to the caller.
			if ((curBlock != null) && (lRetCode == false)) return ((Codeblock) curBlock).Eval();
			return (__Usual) (Codeblock) curBlock;
		}

		public static bool IsByRef(__Usual u) => u.IsByRef;


		public static string CMonth(__VODate d) => NToCMonth((uint) d.Month);
	
		/// <summary>
		/// Processes pending Windows Forms messages, then returns NIL so the call can be used as an
		/// expression.
		/// </summary>
		public static __Usual DoEvents() {
			Application.DoEvents();
			return __Usual._NIL;
		}

		[Obsolete("'DynInfoFree()' is not supported", true)]
		public static uint DynInfoFree() => 0;
	
		/// <summary>
		/// The workarea object is locked while it moves, and a missing workarea gives false. Other
		/// VODB* functions here also take that lock.
		/// </summary>
		public static bool VODBSkip(int nRecords) {
			var rda = GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBSKIP");
			bool lRetVal = false;
			if (rda != null) {
				lock (rda) {
					lRetVal = rda.Skip(nRecords);
				}
			}
			return lRetVal;
		}


		/// <summary>
		/// Returns the next multiple of nTabSize that is strictly greater than nPos. With tab size
		/// 4, position 5 gives 5+4-1=8, and position 8 gives 12, so the result always advances.
		/// </summary>
		internal static int NextTabStop(int nPos, int nTabSize) => nPos + nTabSize - (nPos % nTabSize);
	public static string MBLeft(string c, uint nLength) => Left(c, nLength);
	
		
	/// <summary>
	/// An area of 0 counts as no selection, so area 1 is selected and written back to State.
	/// </summary>
	public static uint VODBGetSelect() {
			if (State.CurrentWorkarea == 0U) State.CurrentWorkarea = 1U;
			return State.CurrentWorkarea;
		}
		public static string GetCurPath() => State.Path;
		public static __Usual FieldGet() => FieldGet(1);
		public static __Usual FieldGet(uint nPos) {
			__Usual pResult = default(__Usual);
			// A failed read goes to DoError, and pResult is returned whatever the handler did.
			if (((bool ) VODBFieldGet(nPos, ref pResult))== false) DoError("FIELDGET");
			return pResult;
		}

		public static bool DBReindex() => OrdListRebuild();

		[Obsolete("'IsDynPtr()' is not supported", true)]
		public static unsafe bool IsDynPtr(void* ptrVar) => false;
	
		/// <summary>
		/// Right("hello",3) gives "llo". A length equal to or greater than the string length
		/// returns the string unchanged.
		/// </summary>
		public static string Right(string c, uint nLength) => ((nLength < ((uint) c.Length))) ? c.Substring(c.Length - ((int) nLength), (int) nLength) : c;

		public static string FieldName(uint dwPos) {
			__Usual cRetVal = default(__Usual);
			// Field info that cannot be read yields an empty name instead of an error.
			if (VODBFieldInfo((uint)Vulcan.RDD.DBFieldInfo.DBS_NAME, dwPos, ref cRetVal)==false) cRetVal = "";
			return (string) cRetVal;
		}



		/// <summary>
		/// The two arguments are passed as a single object[] value to DBInfo, whose result is
		/// returned.
		/// </summary>
		[IL.ClipperCallingConvention(new string[] { "nOldPointer", "cSourceFile" })]
		public static __Usual BLOBDirectImport(params __Usual[] a) {
			__Usual nOldPointer = default(__Usual), cSourceFile = default(__Usual);
			if ((a != null) && (a.Length > 0)) {
				nOldPointer = a[0];
				if (a.Length > 1) {
					cSourceFile = a[1];
				}
			}
			return DBInfo( new __Usual[] { 218, new __Usual((object) new object[] { __Usual.ToObject(nOldPointer), __Usual.ToObject(cSourceFile) }) });
		}

		public static __Array IVarList(object o) => GetMemberNames(o.GetType());

		/// <summary>
		/// Uppercases each character that starts a run of non-whitespace and lowercases all the
		/// others, so "hELLO wORLD" becomes "Hello World". Punctuation does not start a new word,
		/// so "o'NEIL" becomes "O'neil". A null argument raises a null-argument error.
		/// </summary>
		public static string Proper(string cText) {
			if (cText == null) throw Error.NullArgumentError("VULCANRTFUNCS.FUNCTIONS:PROPER", "cText", 1U);
			int nPos = cText.Length-1;
			StringBuilder cb = new StringBuilder(cText);
			var lAfterWhiteSpace = true;
			for (int i=0; i <= nPos; i++) {
				var c = cb[i];
				if (char.IsWhiteSpace(c)) {
					lAfterWhiteSpace = true;
				} else if (lAfterWhiteSpace) {
						cb[i] = char.ToUpper(c);
					lAfterWhiteSpace = false;
				} else {
					cb[i] = char.ToLower(c);
				}
			}
			return cb.ToString();
		}

		public static bool SetBeep(bool n) {
			var old = State.Bell;
			State.Bell = n;
			return old;
		}
		public static bool SetBeep() => State.Bell;

		/// <summary>
		/// The current default is read before anything is written. A null or empty argument leaves
		/// the default unchanged, and in every case the old value is returned.
		/// </summary>
		public static string VODBRDDSetDefault(string cNewSetting) {
			__Usual cResult = default;
			VODBRDDInfo(102, ref cResult);
			if (!string.IsNullOrEmpty(cNewSetting)) {
				__Usual u = cNewSetting;
				VODBRDDInfo(102, ref u);
			}
			return (string) cResult;
		}
	
		public static __Usual BLOBRootUnlock() => DBInfo(new __Usual[] { 209 });
		
		/// <summary>
		/// nOld always receives the current area. A request for area 0 is replaced by an empty area
		/// found by RDDBase.FindEmptyArea. A number above MaxWorkareas raises a database error and
		/// returns false without changing the selection.
		/// </summary>
		public static bool VODBSelect(uint nNew, ref uint nOld) {
			var retVal = true;
			nOld = State.CurrentWorkarea;
			if ((nNew != nOld)) {
			if (nNew == 0U) nNew = RDDBase.FindEmptyArea(true);
				if (!(retVal = nNew <= RDDBase.MaxWorkareas))
					RaiseDbError("VULCANRTFUNCS.FUNCTIONS:VODBSELECT", 1018U, "nNew", 1U, new __Array(new __Usual[] { (__Usual) nNew }));
				else State.CurrentWorkarea = nNew;
			}
			return retVal;
		}



		[IL.ClipperCallingConvention(new string[] { "nOrdinal", "xNewVal" })]
		public static __Usual DBInfo(params __Usual[] a) {
			__Usual ordinal = default(__Usual), pNewVal = default(__Usual);
			if ((a != null) && (a.Length > 0)) {
				ordinal = a[0];
				if (a.Length > 1) pNewVal = a[1];
			}
			// pNewVal carries the new value in and the resulting info value out, so it is returned
			// even after DoError has handled a failure.
			if (! VODBInfo((uint) ordinal, ref pNewVal)) DoError("DBINFO");
			return pNewVal;
		}


		/// <summary>
		/// Binary search over an array sorted in ascending order, returning a 1-based position or
		/// 0. After a hit it walks downward while neighbours still compare equal, so the lowest
		/// position of an equal run is returned. For {1,3,3,3,5} and seek 3, middle is 3, the walk
		/// records 2, stops at 1, and the result is 2. A codeblock is called with each element, and
		/// its numeric result steers the search: negative looks lower and positive looks higher.
		/// </summary>
		internal static uint BinarySearchLastMatch(__Array a, __Usual seekVal, bool lExact) {
			uint middle, start=1, stop = (uint) a.Count, nRecno = default(uint);
			bool blockIsPassed = IsCodeBlock(seekVal);
			__Usual aResult;
			uint lastRun=0;
			int retVal = 0;
			while (true) {
				if (start > stop) {
					break;
				}
				// Writing the midpoint as start + (stop - start) / 2 keeps the sum from
				// overflowing.
				middle = start + (stop - start) / 2;

				// The bounds move to middle, not to middle plus or minus 1, so middle can repeat.
				// When it repeats on a two-element range the upper element is tried, and on a
				// wider range the search stops.
				if (lastRun==middle)
					if (stop - start==1) {
						middle++;
						start++;
					} else
						break;
				lastRun=middle;
				if (blockIsPassed) {
					aResult = Eval(seekVal, new __Usual[] { a[(int) middle-1] });
					if (IsNumeric(aResult))
						retVal = (int) aResult;
				} else {
					if (lExact) retVal = (seekVal != a[(int) middle-1]) ? ((seekVal < a[(int) middle-1]) ? -1 : 1) : 0; else retVal = (!__Usual.__InexactEquals((__Usual) seekVal, (__Usual) a[(int) middle-1])) ? ((seekVal < a[(int) middle-1]) ? -1 : 1) : 0;
				}
				if (retVal < 0) stop = middle;
				else
					if (retVal > 0) start = middle;
				else {
					nRecno = middle;
					middle--;
					while (true) {
						if (start > middle) {
							break;
						}
						if (blockIsPassed) {
							aResult = Eval(seekVal, new __Usual[] { a[(int) middle-1] });
							if (IsNumeric(aResult))
								retVal = (int) aResult;
						} else {
							if (lExact) retVal = (seekVal != a[(int) middle-1]) ? ((seekVal < a[(int) middle-1]) ? -1 : 1) : 0; else retVal = (!__Usual.__InexactEquals((__Usual) seekVal, (__Usual) a[(int) middle-1])) ? ((seekVal < a[(int) middle-1]) ? -1 : 1) : 0;
						}
						if (retVal != 0)  {
							break;
						}
						nRecno = middle;
						middle--;
					}
					// Setting start past stop ends the outer loop once the downward walk is done.
					start = stop + 1;
				}
			}
			return nRecno;
		}
	

		public static PszPointer AsPsz(__Usual uValue) => ToPsz(uValue.ToString());

		public static bool IsInstanceOfUsual(__Usual o, string cName) => IsInstanceOf(__Usual.ToObject(o), cName);

		/// <summary>
		/// Arguments are positional. A NIL lUnique takes the SetUnique() setting.
		/// </summary>
		[IL.ClipperCallingConvention(new string[] { "cName", "cOrder", "cExpr", "cobExpr", "lUnique" } )]
public static
bool OrdCreate(params __Usual[] a) {
			__Usual name = default(__Usual), order = default(__Usual), expression = default(__Usual), blockExpression = default(__Usual), unique = default(__Usual);
			if ((a != null) && (a.Length > 0)) {
				name = a[0];
				if (a.Length > 1) {
					order = a[1];
					if (a.Length > 2) {
						expression = a[2];
						if (a.Length > 3) {
							blockExpression = a[3];
							if (a.Length > 4) unique = a[4];
						}
					}
				}
			}

			if (IsNil(unique)) unique = SetUnique();
			ErrorInfo errInfo;

			// An index needs a file name or an order name. When both are NIL, an EDB_ORDERNAME
			// argument error is prepared and DoError is called. When only the order is given, the
			// file name becomes "".
			if (IsNil(name)) 
			{
				 if (IsNil(order)) 
				 {
				 	errInfo = _VODBErrInfoPtr();
				 	errInfo.GenCode=EG_ARG;
				 	errInfo.SubCode=(uint)SubCodes.EDB_ORDERNAME;
				 	errInfo.Severity=2;
				 	errInfo.Arg=name.ToString();
				 	errInfo.CanDefault = true;
				 	DoError("OrdCreate");
				 } 
				 else name="";
			}
			// A key needs either a text expression or a codeblock, and having neither is reported
			// as EDB_KEYEXPR. Text given without a block is wrapped as "{||" + expression + "}"
			// and passed to Evaluate to produce the block.
			if (IsNil(expression)) 
			{
				expression = "";
				if (IsNil(blockExpression))
				{
					errInfo = _VODBErrInfoPtr();
					errInfo.GenCode=EG_ARG;
					errInfo.SubCode=(uint)SubCodes.EDB_KEYEXPR;
					errInfo.Severity=2;
					errInfo.CanDefault = true;
					DoError("OrdCreate");
				}
			} 
			else 
			{
				if (IsNil(blockExpression)) 
					blockExpression = Evaluate((string) (((__Usual) "{||" + expression) + (__Usual) "}"));
			}
			bool retVal = VODBOrdCreate((string) name, order, (string) expression, blockExpression, (bool) unique, null);
			// A failed create returns whatever the error handler gives back.
			if (!retVal) retVal = (bool) DoError("ORDCREATE");
			return retVal;
		}
	
		/// <summary>
		/// Numbers are compared as double if either value is a float, then as long if either is
		/// Int64, else as int. So Max(3, 2.5) returns 3 as a double. Dates use &gt;. Strings use
		/// __StringCompare, and a tie returns u2. Mixed or other types raise an ArgumentError that
		/// names u2.
		/// </summary>
		public static __Usual Max(__Usual u1, __Usual u2) {
			var lIllegalType = false;
			__Usual result=default;
			if (u1.IsNumeric) {
				if (u2.IsNumeric) {
					if (u1.IsFloat || u2.IsFloat)
						result = Math.Max((double) (__VOFloat) u1, (double) (__VOFloat) u2);
					else if (u1.IsInt64 || u2.IsInt64)
						result = Math.Max((long) u1, (long) u2);
					else result = Math.Max((int) u1, (int) u2);
				} else lIllegalType = true;
			} else if (u1.IsDate) {
				if (u2.IsDate) result = ((__VODate) u1 > (__VODate) u2) ? u1 : u2;
				else lIllegalType = true;
			} else if (u1.IsString) {
				if (u2.IsString) result = ((__StringCompare((string) u1, (string) u2) > 0)) ? u1 : u2;
				else lIllegalType = true;
			} else lIllegalType = true;
			if (lIllegalType) throw Error.ArgumentError("VULCANRTFUNCS.FUNCTIONS:MAX", "u2", 1U, SR.GetString("InvalidArgType"), new __Array(new __Usual[] { u1, u2 }));
			return result;
		}

		public static bool SetImplicitString2SymbolUppercase(bool lUppercase) {
			var result = ImplicitSymbolUppercase;
			ImplicitSymbolUppercase = lUppercase;
			return result;
		}

		public static bool VODBClearFilter() {
			var retVal = true;
			RDDBase oArea = GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBCLEARFILTER");
			// With no workarea open there is nothing to clear, so true is returned.
			if (oArea != null) retVal = oArea.ClearFilter();
			return retVal;
		}

		public static bool VODBGoTop() {
			var oArea = GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBGOTOP");
			bool lRetVal = false;
			if (oArea != null ) { lock (oArea) { lRetVal = oArea.GoTop(); }}
			return lRetVal;
		}

		/// <summary>
		/// Swaps the two 32-bit halves, so 0x0000000100000002 becomes 0x0000000200000001.
		/// </summary>
		public static ulong SwapQWord(ulong qw) => (qw << 32) | (qw >> 32);
		
		/// <summary>
		/// Both bounds are included and the usual's own comparison operators are used.
		/// </summary>
		public static bool Between(__Usual Value, __Usual Min, __Usual Max) => (Value >= Min) && (Value <= Max);
		public static uint MBAtLine(string cSearch, string cTarget) => AtLine(cSearch, cTarget);

		/// <summary>
		/// Start positions are 1-based, and 0 counts as 1. A negative start counts from the end, so
		/// -1 is the last character. A negative length means the rest of the string. A start
		/// outside the string gives "". For ("hello", -3, 2), the start becomes 5-3+1=3 and the
		/// result is "ll". The length is clamped to the characters that remain.
		/// </summary>
		internal
		static string __SubStr(string c, int nStart, int nLength) {
			string result = "";
			if (nStart == 0) nStart = 1;
			if (nStart < 0) nStart = (c.Length + nStart) + 1;
			if (nLength < 0) nLength = c.Length;
			if ((((int) nStart) <= c.Length) && (((int) nStart) > 0)) {
				nLength = Math.Min((c.Length - ((int) nStart)) + 1, nLength);
				result = c.Substring(((int) nStart) - 1, ((int) nLength));
			}
			return result;
		}

		[IL.ClipperCallingConvention(new string[] { "nRecords" })]
		public static bool DBSkip(params __Usual[] a) {
			__Usual nRecords = default(__Usual);
			if ((a != null) && (a.Length > 0)) nRecords = a[0];
			// Skips one record when no count is given. A failed skip returns the value from
			// DoError.
			if (IsNil(nRecords)) nRecords = 1;
			bool retVal = VODBSkip((int) nRecords);
			if (!retVal) retVal = (bool)DoError("DBSKIP");
			return retVal;
		}


		public static string PadC(object uValue, int nLength) => PadC(uValue, nLength, " ");
		public static string PadC(object uValue, uint nLength) => PadC(uValue, (int)nLength, " ");
		public static string PadC(object uValue, __Usual nLength) => PadC(uValue, (int)nLength, " ");

	/// <summary>
	/// Centers the text, with the left pad being half the free space rounded down, so any odd extra
	/// goes on the right. Centering "ab" in 5 gives PadLeft(2+3/2=3) = " ab" and then " ab  ". Text
	/// that is too long is cut from the right. Float formatting and fill handling match PadR.
	/// </summary>
	public static string PadC(object uValue, int nLength, string cFillStr) {
			if (string.IsNullOrEmpty(cFillStr)) cFillStr = " ";
			var cRetVal = "";

			if (uValue.GetType() == typeof(__VOFloat)) cRetVal = FormatFloatDigits((__VOFloat) uValue, State.Digits).TrimStart(TrimChars); 
			    else cRetVal = uValue.ToString();
			var a = cRetVal.Length;

			if (a > nLength)
				cRetVal = cRetVal.Remove(nLength);
			else 
				cRetVal = cRetVal.PadLeft(a + (nLength - a) / 2, cFillStr[0]).PadRight(nLength, cFillStr[0]);
			return cRetVal;
		}

		public static string PadC(object uValue, uint nLength, string cFillStr) => PadC(uValue, (int) nLength, cFillStr);
		public static string PadC(object uValue, __Usual nLength, string cFillStr) => PadC(uValue, (int) nLength, cFillStr);
		
		
		[Obsolete("'DynSize()' is not supported", true)]
		public static uint DynSize() => 0;
	
		public static bool Deleted() => VODBDeleted();
		public static float AbsReal4(float n) => Math.Abs(n);

		[IL.ClipperCallingConvention(new string[] { "nFieldPos", "cFileName" } )]
public static
__Usual BLOBImport(params __Usual[] a) {
			__Usual nFieldPos = default(__Usual), cFileName = default(__Usual);
			if ((a != null) && (a.Length > 0)) {
				nFieldPos = a[0];
				if (a.Length > 1) cFileName = a[1];
			}
			// nFieldPos is 1-based here, and VODBFilePut converts it.
			bool lRetVal = VODBFilePut((uint) nFieldPos, (string) cFileName);
			if (!lRetVal) DoError("BLOBIMPORT");
			return lRetVal;
		}

		/// <summary>
		/// Keeps only the low 32 bits.
		/// </summary>
		public static uint LoDWord(ulong ldwValue) => (uint)(ldwValue & ((ulong)0x0ffffffffL));

		public static bool NetErr() => State.NetErr;
		public static bool NetErr(bool l) {
			var result = State.NetErr;
			State.NetErr = l;
			return result;
		}

		public static bool VODBFilePut(uint nFieldPos, string cFile) {
			var rda = GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBFILEPUT");
			bool lRetVal = false;
			// The workarea's field index is 0-based, hence nFieldPos-1.
			if (rda != null) lRetVal = rda.PutValueFile(nFieldPos-1, cFile);
			return lRetVal;
		}

		public static uint MBAt(string cSearch, string cTarget) => At(cSearch, cTarget);
		public static __VODate CToDAnsi(string cDate) => CToD(cDate, "YYYY.MM.DD");
		internal
		static uint AliasToWorkarea(string cAlias) {
			// A position above MaxWorkareas counts as not found and gives 0.
			uint nRet = RDDBase.FindAlias(cAlias);
			if (nRet>RDDBase.MaxWorkareas) nRet=0;
			return nRet;
		}



		public static uint Occurs2(string cSearch, string cTarget) => Occurs3(cSearch, cTarget, 0);

		/// <summary>
		/// The value is converted to a plain object before the area is locked. A failed write
		/// reaches DoError only when State.ErrInfo.SubCode is ERDD_DATATYPE, and other failures
		/// just return false.
		/// </summary>
		public static bool VODBFieldPut(uint nFieldPos, __Usual uValue) {
			var rda = GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBFIELDPUT");
			var lRetVal=false;
			if (rda != null) {
				var value = __Usual.ToObject(uValue);
				lock (rda) {
					lRetVal=rda.PutValue(nFieldPos-1, value);
				}
				if (!lRetVal)
				if (State.ErrInfo.SubCode == (uint)SubCodes.ERDD_DATATYPE)
					DoError("VODBFIELDPUT");
			}
			return lRetVal;
		}

		internal
		static string StripAliasPrefix(string cName) => Trim(Upper(SubStr(new __Usual[] { (__Usual) cName, (__Usual) (At(">", cName) + 1) })));

		public static string FName() => FileFinder.FName();

		public static int SetDigit(int n) {
			var previous = State.Digits;
			// Values above 30 are stored as 30, and the old setting is returned.
			State.Digits = Math.Min(n, 30);
			return previous;
		}
	
		public static int SetDigit() => State.Digits;

	public static bool VODBFound() {
			var rda = GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBFOUND");
			bool found = false;
			if (rda != null) rda.Found(ref found);
			return found;
		}

		public static __Array AClone(__Array a) => CopyArray(a, false);

		/// <summary>
		/// Uuencodes one line. aChars[0] holds (nLength &amp; 63) + 32. Each group of three bytes
		/// becomes four characters of 6 bits plus 32, and bytes beyond nLength count as 0. The
		/// return value is the number of characters written, 1 + 4 per group, so aChars must hold
		/// that many. The bytes 77,97,110 give 19,22,5,46, which are written as "36%N" after "#".
		/// </summary>
		internal
		static int UuEncode(byte[] aBytes, char[] aChars, int nLength) {
			int nPos = 1;
			uint nByte = (uint)((nLength & 63) + 32);
			aChars[nPos - 1] = (char) nByte;
			for (int i=1; i <= nLength; i+=3) {
				int nLast1 = ((i > nLength) ? 0 : aBytes[i-1]);
				int nLast2 = ((i+1 > nLength) ? 0 : aBytes[(i+1)-1]);
				int nLast3 = ((i+2 > nLength) ? 0 : aBytes[(i+2)-1]);
				nByte = (uint) (nLast1 >> 2);
				nPos++;
				aChars[nPos-1] = (char) (((nByte & 63) + 32));
				nByte = (uint) ((nLast1 << 4) & 48);
				uint nByte1 = (uint) ((nLast2 >> 4) & 15);
				nPos++;
				aChars[nPos-1] = (char) ((((nByte | nByte1) & 63) + 32));
				nByte = (uint) ((nLast2 << 2) & 60);
				nByte1 = (uint) ((nLast3 >> 6) & 3);
				nPos++;
				aChars[nPos-1] = (char) ((((nByte | nByte1) & 63) + 32));
				nByte = (uint) (nLast3 & 63);
				nPos++;
				aChars[nPos-1] = (char) (((nByte & 63) + 32));
			}
			return nPos;
		}

	}
}
