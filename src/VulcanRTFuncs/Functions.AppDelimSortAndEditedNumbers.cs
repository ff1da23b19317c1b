using System;
using System.Collections.Generic;
using System.Diagnostics;
using Vulcan;
using Vulcan.Internal;
using Vulcan.RDD;
using Vulcan.Runtime;

namespace VulcanRTFuncs
{
	/// <summary>
	/// Functions and Globals for this project
	/// </summary>
	public sealed partial class Functions
	{
		/// <summary>
		/// Error block that breaks out of the surrounding sequence with the error it receives.
		/// </summary>
		private sealed class BreakErrorBlock : Codeblock
		{
			public BreakErrorBlock() : base(1)
			{
			}

			public override __Usual Eval(params __Usual[] args)
			{
				throw WrapBreakValue(args != null && args.Length > 0 ? args[0] : default(__Usual));
			}
		}

		private static Exception WrapBreakValue(__Usual value)
		{
			object breakValue = __Usual.ToObject(value);
			if (!(breakValue is Exception))
				breakValue = new VulcanWrappedException(breakValue);
			return (Exception)breakValue;
		}

		/// <summary>
		/// Copy data records from the current work area to a delimited file
		/// </summary>
		[ClipperCallingConvention(new string[] { "cFile", "cDelim", "acFields", "cbForCondition", "cbWhileCondition", "nNext", "nRecord", "lRest" })]
		public static bool DBAppDelim(params __Usual[] args)
		{
			__Usual cFile = args != null && args.Length > 0 ? args[0] : default(__Usual);
			__Usual cDelim = args != null && args.Length > 1 ? args[1] : default(__Usual);
			__Usual aFields = args != null && args.Length > 2 ? args[2] : default(__Usual);
			__Usual cbForCondition = args != null && args.Length > 3 ? args[3] : default(__Usual);
			__Usual cbWhileCondition = args != null && args.Length > 4 ? args[4] : default(__Usual);
			__Usual nNext = args != null && args.Length > 5 ? args[5] : default(__Usual);
			__Usual nRecord = args != null && args.Length > 6 ? args[6] : default(__Usual);
			__Usual lRest = args != null && args.Length > 7 ? args[7] : default(__Usual);

			bool lOldSetAnsi = SetAnsi();
			__Usual bErrBlock = (__Usual)__ErrorBlockNoWarning(new BreakErrorBlock());
			bool lSuccess = false;
			uint kSelect = VODBGetSelect();
			try
			{
				CompilerServices.EnterBeginSequence();
				try
				{
					__Array aTypes = __DBFLEDIT(DBStruct(), (__Array)aFields, null);

					// Detect and respond to empty arrays returned from __DBFLEDIT().
					if (Empty((__Usual)aTypes))
						throw WrapBreakValue(BuildArgError((uint)Vulcan.UsualType.ARRAY, 3u));

					if (Empty(cFile))
						throw WrapBreakValue(BuildArgError((uint)Vulcan.UsualType.STRING, 1u));

					uint kPos = At(".", (string)cFile);
					if (Empty((__Usual)kPos))
						cFile += (__Usual)".TXT";

					bool lSetAnsi = (bool)DBInfo((__Usual)(int)Vulcan.RDD.DBInfo.DBI_ISANSI);

					DBCreate(cFile,    // Filename
						(__Usual)aTypes,   // DBSTRUCT()
						"DELIM",           // Export type
						true,              // Shared
						__UniqueAlias((string)cFile),  // RDD Alias
						cDelim,
						true);

					if (!lOldSetAnsi && lSetAnsi)
						SetAnsi(true);

					lSuccess = DBTrans(kSelect, (__Usual)aTypes, cbForCondition, cbWhileCondition, nNext, nRecord, lRest);

					DBCloseArea();
					VODBSetSelect((int)kSelect);
				}
				finally
				{
					CompilerServices.ExitBeginSequence();
				}
			}
			catch (Exception ex)
			{
				object oCaught = ex is System.Runtime.CompilerServices.RuntimeWrappedException
					? ((System.Runtime.CompilerServices.RuntimeWrappedException)ex).WrappedException
					: ex;
				if (oCaught is VulcanWrappedException)
					oCaught = ((VulcanWrappedException)oCaught).value;
				else if (!(oCaught is Vulcan.Error) && oCaught is Exception)
					oCaught = Vulcan.Error._WrapRawException((Exception)oCaught);
				__Usual oErr = new __Usual(oCaught);
				if (VODBGetSelect() != kSelect)
				{
					DBCloseArea();
					VODBSetSelect((int)kSelect);
				}
				((Vulcan.Error)__Usual.ToObject(oErr)).FuncSym = new __Symbol("DBAPPDELIM");
				Eval(bErrBlock, oErr);
			}
			finally
			{
				__ErrorBlockNoWarning((Codeblock)bErrBlock);
				SetAnsi(lOldSetAnsi);
			}

			return lSuccess;
		}

		/// <summary>
		/// Get the value of a field in a RDD given it's name
		/// </summary>
		public static __Usual FieldGetSym(__Symbol symField)
		{
			uint dwPos = FieldPosSym(symField);
			if (dwPos == 0u)
				throw Vulcan.Error.VODBError(EG_ARG, (uint)SubCodes.EDB_WRONGFIELDNAME, new __Array(new __Usual[] { symField }));
			return FieldGet(dwPos);
		}

		public static uint MemoAt2(string cSearch, string cTarget)
		{
			return At2(cSearch, cTarget);
		}

		/// <summary>
		/// Returns the number of lines contained in a memo field in a DBF file.
		/// </summary>
		/// <param name="cMemo">Character string contents of a memo field.</param>
		/// <returns>The number of lines in the specified memo field.</returns>
		/// <remarks>
		/// Every carriage return in the specified memo field starts a new line.
		/// </remarks>
		public static uint MLCount1(string cMemo)
		{
			int iLen = cMemo.Length - 1;
			uint dwLines = 1u;
			for (int i = 0; i <= iLen; i++)
			{
				if (cMemo[i] == '\r')
					dwLines++;
			}

			return dwLines;
		}

		/// <summary>
		/// Sorts the records of the current work area into another work area based on specified key fields.
		/// </summary>
		/// <param name="nDest">Destination area where the sorted records are placed.</param>
		/// <param name="fNames">List of target fields to copy to sorted output area.</param>
		/// <param name="uCobFor">Codeblock to evaluate against each record.</param>
		/// <param name="uCobWhile">Condition to test before every record.</param>
		/// <param name="nNext">Next number of records to process.</param>
		/// <param name="uRecID">Record to start operation at and/or process only that record.</param>
		/// <param name="lRest">Perform action starting at the current record.</param>
		/// <param name="fSortNames">List of key fields used to place records in their new order in the work area.</param>
		/// <returns>True or False on return.</returns>
		public static bool VODBSort(uint nDest, _FIELDNAMES fNames, __Usual uCobFor, __Usual uCobWhile, __Usual nNext,
			__Usual uRecID, bool lRest, _FIELDNAMES fSortNames)
		{
			bool lSuccess = false;
			object uCanPutRec = null;
			uint uiItem = 0u;
			RDDBase oRdd = GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBSORT");
			if (oRdd != null)
			{
				lSuccess = true;
				RDDBase oRddDest = RDDBase.GetArea(nDest);
				DBSORTINFO dbsrt = new DBSORTINFO(fNames.uiFieldCount, fSortNames.uiFieldCount);
				dbsrt.dbtri.lpaDest = oRddDest;
				dbsrt.dbtri.uiItemCount = fNames.uiFieldCount;
				bool lSame = BuildFieldTransferMap(dbsrt.dbtri, fNames, oRdd, oRddDest);
				if (dbsrt.dbtri.uiItemCount == 0)
				{
					RaiseDbError("VULCANRTFUNCS.FUNCTIONS:VODBSORT", (uint)SubCodes.EDB_FIELDMAP, "fNames", 1u);
				}
				else
				{
					dbsrt.dbtri.uiFlags = lSame ? (uint)DBTRANSINFO.DBTF_MATCH : 0u;
					if (lSame && oRdd.Info(Vulcan.RDD.DBInfo.DBI_CANPUTREC, ref uCanPutRec))
					{
						if ((bool)uCanPutRec)
							dbsrt.dbtri.uiFlags |= DBTRANSINFO.DBTF_PUTREC;
					}
					if (IsCodeBlock(uCobFor))
						dbsrt.dbtri.dbsci.itmCobFor = (ICodeblock)__Usual.ToObject(uCobFor);
					if (IsCodeBlock(uCobWhile))
						dbsrt.dbtri.dbsci.itmCobWhile = (ICodeblock)__Usual.ToObject(uCobWhile);
					if (IsNumeric(nNext))
						dbsrt.dbtri.dbsci.lNext = (int)nNext;
					if (IsNumeric(uRecID))
						dbsrt.dbtri.dbsci.itmRecID = __Usual.ToObject(uRecID);
					if (IsLogic((__Usual)lRest))
						dbsrt.dbtri.dbsci.fRest = lRest;
					for (int i = 1; i <= dbsrt.uiItemCount; i++)
					{
						string[] aFields = fSortNames.lpbName[i - 1].Split(new char[] { '/' });
						if (aFields.Length > 1)
						{
							if (aFields[1].IndexOf('A') > -1)
								dbsrt.lpdbsItem[i - 1].iFlags |= 0;
							if (aFields[1].IndexOf('C') > -1)
								dbsrt.lpdbsItem[i - 1].iFlags |= 1;
							if (aFields[1].IndexOf('D') > -1)
								dbsrt.lpdbsItem[i - 1].iFlags |= 256;
							if (aFields[1].IndexOf('B') > -1)
								dbsrt.lpdbsItem[i - 1].iFlags |= 4;
						}
						oRdd.FieldIndex(aFields[0], ref uiItem);
						if (uiItem == 0u)
						{
							RaiseDbError("VULCANRTFUNCS.FUNCTIONS:VODBSORT", (uint)SubCodes.EDB_WRONGFIELDNAME, "fSortNames", 8u, new __Array(new __Usual[] { fSortNames.lpbName[i - 1] }));
							lSuccess = false;
							break;
						}
						else
						{
							dbsrt.lpdbsItem[i - 1].iField = (int)uiItem - 1;
						}
					}
					if (lSuccess)
						lSuccess = oRdd.Sort(dbsrt);
				}
			}
			return lSuccess;
		}

		/// <summary>
		/// Read RDD information about the current work area
		/// </summary>
		[ClipperCallingConvention(new string[] { "nOrdinal", "xNewVal" })]
		public static __Usual RDDInfo(params __Usual[] args)
		{
			__Usual nOrdinal = args != null && args.Length > 0 ? args[0] : default(__Usual);
			__Usual xNewVal = args != null && args.Length > 1 ? args[1] : default(__Usual);
			VODBRDDInfo((int)nOrdinal, ref xNewVal);
			return xNewVal;
		}

		/// <summary>
		/// Converts a value edited through a picture back into a number.
		/// </summary>
		internal static __Usual ParseEditedNumber(string cValue, string cSayPicture, bool lNullable)
		{
			List<IntPtr> pszList = null;
			bool lNegFlag = false;
			__Usual nResult = default(__Usual);
			bool lFoundDecimal = false;
			try
			{
				pszList = new List<IntPtr>();
				string cApplicablePic = "";
				string cCopyVariable = "";
				string cVariable = "";
				string cComma = "";
				string cTmpStr = "";
				string cOutputPic = "";
				string cDateFormat = "";
				string cNewStr = "";
				__Array aPos = __Array.__ArrayNew(new int[] { 3, 2 });

				cOutputPic = cSayPicture; // keeps a picture marking point for later use

				cTmpStr = AllTrim(cValue);
				uint iNumberPos = Len(cTmpStr);

				// looking at and dealing with functions..
				if (SubStr(cSayPicture, 1, 1) == "@")
				{
					int iIPos = (int)At(" ", cSayPicture) - 2;
					if (iIPos < 0)
						iIPos = (int)Len(cSayPicture) - 1;

					cOutputPic = AllTrim(SubStr(cSayPicture, iIPos + 2));
					cApplicablePic = Upper(SubStr(cSayPicture, 2, iIPos));

					if (InStr("X", cApplicablePic) && SubStr(cTmpStr, iNumberPos - 1u, 2) == "DB")
					{
						lNegFlag = true;
						cTmpStr = AllTrim(SubStr(cTmpStr, 1, iNumberPos - 2u));
						iNumberPos = Len(cTmpStr);
					}

					if ((InStr(")", cApplicablePic) || InStr("(", cApplicablePic)) &&
						SubStr(cTmpStr, 1, 1) == "(" &&
						SubStr(cTmpStr, iNumberPos, 1) == ")")
					{
						lNegFlag = true;
						cTmpStr = AllTrim(SubStr(cTmpStr, 2, Len(cTmpStr) - 2u));
						iNumberPos = Len(cTmpStr);
					}
					else if (InStr("C", cApplicablePic) && SubStr(cTmpStr, iNumberPos - 1u, 2) == "CR")
					{
						cTmpStr = AllTrim(SubStr(cTmpStr, 1, iNumberPos - 2u));
						iNumberPos = Len(cTmpStr);
					}

					if (InStr("D", cApplicablePic))
					{
						// Transfer order, Val() waits for the date parts as MM DD YY
						cDateFormat = GetDateFormat();

						aPos.__SetElement(At("MM", cDateFormat), new int[] { 0, 0 });
						aPos.__SetElement(2, new int[] { 0, 1 });
						aPos.__SetElement(At("DD", cDateFormat), new int[] { 1, 0 });
						aPos.__SetElement(2, new int[] { 1, 1 });

						if (InStr("YYYY", cDateFormat))
						{
							aPos.__SetElement(At("YYYY", cDateFormat), new int[] { 2, 0 });
							aPos.__SetElement(4, new int[] { 2, 1 });
						}
						else
						{
							aPos.__SetElement(At("YY", cDateFormat), new int[] { 2, 0 });
							aPos.__SetElement(2, new int[] { 2, 1 });
						}

						// Reorder
						for (uint iPass = 1u; iPass <= 2u; iPass++)
						{
							for (int iPointer = 0; iPointer < 2; iPointer++)
							{
								if (aPos.__GetElement(new int[] { iPointer, 0 }) > aPos.__GetElement(new int[] { iPointer + 1, 0 }))
								{
									uint iDatePos = (uint)aPos.__GetElement(new int[] { iPointer + 1, 0 });
									uint iDateLen = (uint)aPos.__GetElement(new int[] { iPointer + 1, 1 });
									aPos.__SetElement(aPos.__GetElement(new int[] { iPointer, 0 }), new int[] { iPointer + 1, 0 });
									aPos.__SetElement(aPos.__GetElement(new int[] { iPointer, 1 }), new int[] { iPointer + 1, 1 });
									aPos.__SetElement(iDatePos, new int[] { iPointer, 0 });
									aPos.__SetElement(iDateLen, new int[] { iPointer, 1 });
								}
							}
						}
						for (int iPart = 0; iPart < 3; iPart++)
						{
							cNewStr += SubStr(cValue, aPos.__GetElement(new int[] { iPart, 0 }), aPos.__GetElement(new int[] { iPart, 1 }));
						}

						return Val(cNewStr);
					}
				}

				// checking for "-" in the value
				uint iMinusCount = Occurs("-", cTmpStr);
				if (iMinusCount != 0u)
				{
					if (iMinusCount > Occurs("-", cOutputPic))
						lNegFlag = true;
				}

				if (cOutputPic == "")
				{
					// Nothing to do
					nResult = Abs(Val(cTmpStr));
				}
				else
				{
					// Begin tracking for the occurrence of the decimal separator
					cComma = Chr(SetDecimalSep());

					uint iPicLen = Len(cOutputPic);
					uint iCommaPos = At(cComma, cTmpStr);
					if (iCommaPos == 0u)
						iCommaPos = iNumberPos + 1u;

					uint iPointPos = At(".", cOutputPic);
					if (iPointPos == 0u)
						iPointPos = iPicLen + 1u;

					uint iValuePos, iFirstPos;
					if (iCommaPos > iPointPos)
					{
						iValuePos = iCommaPos - iPointPos;
						iFirstPos = 1u;
					}
					else
					{
						iFirstPos = iPointPos - iCommaPos + 1u;
						iValuePos = 0u;
					}

					for (uint iLoop = iFirstPos; iLoop <= iPicLen; iLoop++)
					{
						iValuePos++;

						if (iValuePos > iNumberPos)
							break;

						cCopyVariable = SubStr(cTmpStr, iValuePos, 1);

						// dealing with the decimal separator
						if (cCopyVariable == cComma && !lFoundDecimal)
						{
							if (Empty(cVariable) && lNullable)
								nResult = __Usual._NIL;
							else
								nResult = Val(cVariable);

							cVariable = "";
							lFoundDecimal = true;
						}

						if (InStr(SubStr(cOutputPic, iLoop, 1), "9#$*"))
						{
							if (IsDigit(new PszPointer(CompilerServices.String2Psz(cCopyVariable, pszList))))
								cVariable += cCopyVariable;
							else if (cCopyVariable == "-")
								lNegFlag = true;
						}
					}
					if (iValuePos < iNumberPos)
						cVariable += SubStr(cTmpStr, iValuePos + 1u, iNumberPos - iValuePos);
					if (lFoundDecimal)
					{
						uint dwDigits = Len(cVariable);
						if (dwDigits != 0u)
						{
							uint dwOldPlace = SetDecimal(dwDigits);
							if (!(Empty(cVariable) && lNullable))
								nResult += Val(cVariable) / (__Usual)System.Math.Pow(10d, (double)dwDigits);
							SetDecimal(dwOldPlace);
						}
					}
					else
					{
						if (Empty(cVariable) && lNullable)
							nResult = __Usual._NIL;
						else
							nResult = Val(cVariable);
					}
				}
				if (lNegFlag)
					nResult = -nResult;

				return nResult;
			}
			finally
			{
				CompilerServices.String2PszRelease(pszList);
			}
		}

		/// <summary>
		/// Return the work area number of a relation's child
		/// </summary>
		[ClipperCallingConvention(new string[] { "nRelation" })]
		public static uint DBRSelect(params __Usual[] args)
		{
			__Usual nRelation = args != null && args.Length > 0 ? args[0] : default(__Usual);
			Default(ref nRelation, 1);
			return VODBRSelect((uint)nRelation);
		}

		[Obsolete("'_RegisterExit()' is not supported.  Use an event handler added to the AppDomain.CurrentDomain:ProcessExit event instead", true)]
		public static unsafe bool _RegisterExit(void* ptrFunc)
		{
			return false;
		}

		/// <summary>
		/// Change the current directory; returns -1 on failure
		/// </summary>
		public static int DirChange(string c)
		{
			int nResult = 0;
			try
			{
				CompilerServices.EnterBeginSequence();
				try
				{
					System.IO.Directory.SetCurrentDirectory(c);
				}
				finally
				{
					CompilerServices.ExitBeginSequence();
				}
			}
			catch
			{
				nResult = -1;
			}
			return nResult;
		}

		[Obsolete("DynToOldSpaceObject() is not supported", true)]
		public static object DynToOldSpaceObject(object o)
		{
			return null;
		}

		public static string Lower(string s)
		{
			return s.ToLower();
		}

		/// <summary>
		/// Returns the Filter expression for the current work area.
		/// </summary>
		public static string VODBFilter()
		{
			string cFilter = "";
			RDDBase oRdd = GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBFILTER");
			if (oRdd != null)
				oRdd.FilterText(ref cFilter);
			return cFilter;
		}

		/// <summary>
		/// Transfers Records From One Area into Another
		/// </summary>
		/// <returns>A logical True or False value.</returns>
		[ClipperCallingConvention(new string[] { "nTo", "aStru", "uCobFor", "uCobWhile", "nNext", "nRecNo", "lRest" })]
		public static bool DBTrans(params __Usual[] args)
		{
			__Usual nTo = args != null && args.Length > 0 ? args[0] : default(__Usual);
			__Usual aStru = args != null && args.Length > 1 ? args[1] : default(__Usual);
			__Usual uCobFor = args != null && args.Length > 2 ? args[2] : default(__Usual);
			__Usual uCobWhile = args != null && args.Length > 3 ? args[3] : default(__Usual);
			__Usual nNext = args != null && args.Length > 4 ? args[4] : default(__Usual);
			__Usual nRecNo = args != null && args.Length > 5 ? args[5] : default(__Usual);
			__Usual lRest = args != null && args.Length > 6 ? args[6] : default(__Usual);

			if (!IsNil(nNext))
				lRest = true;

			if (IsNil(lRest))
				lRest = false;

			_FIELDNAMES fNames = _allocFieldNames((__Array)aStru);
			bool lSuccess = VODBTrans((uint)nTo, fNames, uCobFor, uCobWhile, nNext, nRecNo, (bool)lRest);
			_freeFieldNames(fNames);
			if (!lSuccess)
				lSuccess = (bool)DoError("DBTRANS");

			return lSuccess;
		}

		/// <summary>
		/// Logarithm to the base 10.
		/// </summary>
		public static double Log10(double n)
		{
			return System.Math.Log10(n);
		}

		/// <summary>
		/// Return the computer name
		/// </summary>
		public static string NetName()
		{
			return System.Environment.MachineName;
		}

		/// <summary>
		/// Assigns a value to a field in a work area (specified via its alias).
		/// </summary>
		[DebuggerStepThrough]
		public static __Usual __FieldSetWa(string alias, string fieldName, __Usual value)
		{
			uint newArea = Select(alias);
			uint oldArea = State.CurrentWorkarea;
			if (newArea != 0u)
			{
				State.CurrentWorkarea = newArea;
				try
				{
					__FieldSet(fieldName, value);
				}
				finally
				{
					State.CurrentWorkarea = oldArea;
				}
			}
			else
			{
				throw Vulcan.Error.VODBError(EG_ARG, (uint)SubCodes.EDB_BADALIAS, new __Array(new __Usual[] { alias }));
			}

			return value;
		}

		/// <summary>
		/// Returns the current error information within the RDD
		/// </summary>
		public static ErrorInfo _VODBErrInfoPtr()
		{
			return State.ErrInfo;
		}

		/// <summary>
		/// Return the type of the expression in a string.
		/// </summary>
		[ClipperCallingConvention(new string[] { "cString" })]
		public static string Type(params __Usual[] args)
		{
			__Usual cString = args != null && args.Length > 0 ? args[0] : default(__Usual);
			string cRetVal = "";

			if (string.IsNullOrEmpty((string)cString))
			{
				cRetVal = "UE";
			}
			else
			{
				try
				{
					__Usual uExpression = Evaluate((string)cString);
					cRetVal = ValType(uExpression);
				}
				catch (MacroCompilerException e)
				{
					cRetVal = e.ErrorNumber > 2799 ? "U" : "UE";
				}
				catch (Vulcan.Error e)
				{
					if (e.GenCode == 14u || e.SubCode == (uint)SubCodes.EDB_WRONGFIELDNAME)
						cRetVal = "U";
					else
						cRetVal = "UE";
				}
			}

			return cRetVal;
		}

		public static __Array ArrayInit(uint dwElement, ref __Usual[] aDim)
		{
			if (dwElement > (uint)aDim.Length)
				throw Vulcan.Error.ArgumentError("VULCANRTFUNCS.FUNCTIONS:ARRAYINIT", "dwElement", 1u, SR.GetString("ArrayBounds"), new __Array(new __Usual[] { dwElement }));
			__Array aTemplate = new __Array(new __Usual[0]);

			for (int i = 1; i <= dwElement; i++)
			{
				AAdd(aTemplate, aDim[i - 1]);
			}

			return aTemplate;
		}

		/// <summary>
		/// Locates the first record in the current work area that matches the scope.
		/// </summary>
		public static bool VODBLocate(__Usual uCobFor, __Usual uCobWhile, int nNext, __Usual uRecId, bool lRest)
		{
			RDDBase oRdd = GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBLOCATE");
			IntPtr nResult = IntPtr.Zero;
			bool lFound = false;
			if (oRdd != null)
			{
				DBSCOPEINFO oScope = new DBSCOPEINFO();
				oScope.itmCobFor = (ICodeblock)__Usual.ToObject(uCobFor);
				oScope.itmCobWhile = (ICodeblock)__Usual.ToObject(uCobWhile);
				oScope.fRest = lRest;
				oScope.lNext = nNext;
				if (!IsNil(uRecId))
					oScope.itmRecID = __Usual.ToObject(uRecId);
				lock (oRdd)
				{
					oRdd.SetScope(oScope, ref nResult);
					lFound = oRdd.SkipScope(nResult, 1);
				}
			}
			return lFound;
		}

		internal static __Usual BuildDbCmdError()
		{
			Vulcan.Error oError = ErrorBuild(_VODBErrInfoPtr());

			oError.GenCode = 35u;
			oError.SubCode = (uint)SubCodes.EDB_NOTABLE;
			oError.SubSystem = "DBCMD";
			oError.Severity = 2u;
			oError.CanDefault = false;

			return oError;
		}

		/// <summary>
		/// Return <paramref name="iSource"/> as a right aligned number string of <paramref name="iStateDigits"/> characters, or asterisks if it does not fit.
		/// </summary>
		/// <param name="iSource">The value which should be converted to a string </param>
		/// <param name="iStateDigits">The desired length of the resulting string; -1 trims the result</param>
		internal static string FormatIntFixedWidth(int iSource, int iStateDigits)
		{
			bool lTrim;
			int iDigits;

			if (iStateDigits == -1)
			{
				lTrim = true;
				iDigits = 30;
			}
			else
			{
				lTrim = false;
				iDigits = iStateDigits;
			}

			bool lIsNeg = false;
			uint dwTemp;
			bool lDigitLimitCheck = false;
			if (iSource < 0)
			{
				lIsNeg = true;
				dwTemp = (uint)(-1 * iSource);

				if (dwTemp > 999999999u)
				{
					++iDigits;
					lDigitLimitCheck = true;
				}
			}
			else
			{
				dwTemp = (uint)iSource;
			}

			uint dw = (uint)iDigits;
			System.Text.StringBuilder sb = new System.Text.StringBuilder((int)dw);
			sb.Append(' ', (int)dw);

			int i = (int)dw - 1;

			if (dwTemp == 0u)
			{
				sb[i] = '0';
				iDigits--;
				i--;
			}

			while (true)
			{
				if (dwTemp == 0u)
					break;

				uint c = dwTemp % 10u;

				dwTemp /= 10u;
				sb[i] = (char)('0' + c);
				iDigits--;

				if (iDigits == 0 && dwTemp != 0u)
					return new string('*', iStateDigits);

				i--;
			}

			if (lIsNeg)
			{
				if (iDigits == 0)
					return new string('*', iStateDigits);

				sb[i] = '-';

				if (lDigitLimitCheck)
				{
					if (i > -1)
					{
						sb.Remove(0, i);
						i = -1;
					}
				}
			}
			else
			{
				i++;
				iDigits++;
			}

			if (lTrim && i > -1)
				sb.Remove(0, i);

			return sb.ToString();
		}

		/// <summary>
		/// Absolute value of a Short n.
		/// </summary>
		public static short AbsShort(short n)
		{
			return System.Math.Abs(n);
		}

		/// <summary>
		/// Clear an order index.
		/// </summary>
		[ClipperCallingConvention(new string[] { "uOrder", "cOrdBag" })]
		public static bool DBClearIndex(params __Usual[] args)
		{
			__Usual uOrder = args != null && args.Length > 0 ? args[0] : default(__Usual);
			__Usual cOrdBag = args != null && args.Length > 1 ? args[1] : default(__Usual);
			return OrdListClear(cOrdBag, uOrder);
		}

		public static unsafe uint FWriteText(void* pHandle, string c)
		{
			return FWriteCore(pHandle, c, (uint)c.Length, !SetAnsi());
		}

		public static unsafe uint FWriteText(void* pHandle, string c, uint dwCount)
		{
			return FWriteCore(pHandle, c, dwCount, !SetAnsi());
		}

		/// <summary>
		/// Calculates the length of a memo line of <paramref name="cMemo"/> starting at <paramref name="nStart"/> within <paramref name="nLineLen"/>, using <paramref name="nTabSize"/> and word wrapping.
		/// </summary>
		internal static int WrapLineLength(string cMemo, int nStart, int nLineLen, int nTabSize, bool lWrap)
		{
			int nMemoLen = cMemo.Length;
			int nLoopCounter = nStart;
			bool lStop = true;
			int nCount = 0;
			int nChar;
			int nLastBlank = 0;
			int nLineBreak = 0;
			while (lStop && nLoopCounter < nMemoLen && nCount <= nLineLen)
			{
				nChar = cMemo[nLoopCounter];
				if (nChar == 9)
				{
					nLastBlank = nLoopCounter;
					nCount = NextTabStop(nCount, nTabSize);
				}
				else if (nChar == 32)
				{
					nLastBlank = nLoopCounter;
					nCount++;
				}
				else if (IsLineBreak(cMemo, nLoopCounter, ref nLineBreak))
				{
					if (nLineBreak == 0x0D0A)
						lStop = false;
					else if (!lWrap)
						lStop = false;
					nLoopCounter++;
				}
				else
				{
					nCount++;
				}
				nLoopCounter++;
			}
			if (nCount > nLineLen)
			{
				if (lWrap)
				{
					if (nLastBlank > 0)
						nLoopCounter = nLastBlank + 1;
					else
						nLoopCounter--;
				}
				else
				{
					nLoopCounter--;
				}
			}

			return nLoopCounter - nStart;
		}

		/// <summary>
		/// Send a message dynamically, at runtime.
		/// </summary>
		internal static __Usual __Send(object oObject, string cName, params __Usual[] args)
		{
			__Usual uResult = default(__Usual);

			if (!LateBoundSend(oObject, cName, args, ref uResult))
			{
				__Usual[] uargs = new __Usual[args.Length + 1];

				cName = cName.ToUpperInvariant();
				State.NoMethod = cName;
				uargs[0] = cName;
				System.Array.Copy(args, 0, uargs, 1, args.Length);
				if (!LateBoundSend(oObject, "NoMethod", uargs, ref uResult))
					throw Vulcan.Error.VOError(13u, "Send", "cName", 2u, new __Array(new __Usual[] { cName }));
			}

			return uResult;
		}

		/// <summary>
		/// Convert a string into a symbol
		/// </summary>
		public static __Symbol String2Atom(string s)
		{
			return new __Symbol(s);
		}

		/// <summary>
		/// Clear a database index list
		/// </summary>
		[ClipperCallingConvention(new string[] { "cOrdBag", "uOrder" })]
		public static bool OrdListClear(params __Usual[] args)
		{
			__Usual cOrdBag = args != null && args.Length > 0 ? args[0] : default(__Usual);
			__Usual uOrder = args != null && args.Length > 1 ? args[1] : default(__Usual);
			if (IsNil(cOrdBag))
				cOrdBag = "";
			bool lRetVal = VODBOrdListClear((string)cOrdBag, uOrder);
			if (!lRetVal)
				lRetVal = (bool)DoError("ORDLISTCLEAR");
			return lRetVal;
		}

		[Obsolete("'RegisterAxit()' is not supported and has no effect.  Destructor method are registered automatically by the CLR.")]
		public static void RegisterAxit(object o)
		{
		}

		/// <summary>
		/// Read the relation expression of the current work area
		/// </summary>
		/// <param name="nRelation">Relation number</param>
		/// <param name="sRelation">Receives the expression of the relation</param>
		/// <returns>TRUE when the relation exists in the current work area, otherwise FALSE is returned.</returns>
		public static bool VODBRelation(uint nRelation, ref string sRelation)
		{
			RDDBase oRdd = GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBRELATION");
			if (nRelation != 0u)
				nRelation--;
			bool lReadOk = false;
			if (oRdd != null)
				lReadOk = oRdd.RelText(nRelation, ref sRelation);
			return lReadOk;
		}

		/// <summary>
		/// Converts a structure array to an array of DBFFIELD structures
		/// </summary>
		internal static DBFFIELD[] ToDbfFields(__Array aStru)
		{
			int iLen = aStru.Length;
			DBFFIELD[] aFld = new DBFFIELD[iLen];
			for (int i = 1; i <= iLen; i++)
			{
				aFld[i - 1] = new DBFFIELD(
					(string)aStru.__GetElement(new int[] { i - 1, 0 }),
					(string)aStru.__GetElement(new int[] { i - 1, 1 }),
					(uint)aStru.__GetElement(new int[] { i - 1, 2 }),
					(uint)aStru.__GetElement(new int[] { i - 1, 3 }));
			}
			return aFld;
		}

		/// <summary>
		/// Delete an order in an index
		/// </summary>
		/// <returns>TRUE if the order was destroyed.</returns>
		[ClipperCallingConvention(new string[] { "uOrder", "cOrdBag" })]
		public static bool DBDeleteOrder(params __Usual[] args)
		{
			__Usual uOrder = args != null && args.Length > 0 ? args[0] : default(__Usual);
			__Usual cOrdBag = args != null && args.Length > 1 ? args[1] : default(__Usual);
			// Check the order type
			if (IsNumeric(uOrder))
			{
				__Usual uTag = __Usual._NIL;
				VODBOrderInfo((uint)Vulcan.RDD.DBOrderInfo.DBOI_NAME, "", uOrder, ref uTag);
				uOrder = uTag;
			}
			return OrdDestroy(uOrder, cOrdBag);
		}

		/// <summary>
		/// Return the default extension for the database driver's index.
		/// </summary>
		public static string IndexExt()
		{
			return GetBagExtension();
		}

		/// <summary>
		/// True if cSearch exists anywhere in cTarget
		/// </summary>
		public static bool InStr(string cSearch, string cTarget)
		{
			bool lRetVal = false;

			if (!string.IsNullOrEmpty(cSearch))
				lRetVal = cTarget.IndexOf(cSearch, StringComparison.Ordinal) > -1;
			return lRetVal;
		}

		/// <summary>
		/// Read or set the descending flag of an order
		/// </summary>
		[ClipperCallingConvention(new string[] { "xOrder", "cOrdBag", "lDescend" })]
		public static bool OrdDescend(params __Usual[] args)
		{
			__Usual xOrder = args != null && args.Length > 0 ? args[0] : default(__Usual);
			__Usual cOrdBag = args != null && args.Length > 1 ? args[1] : default(__Usual);
			__Usual lDescend = args != null && args.Length > 2 ? args[2] : default(__Usual);

			if (!IsLogic(lDescend))
				lDescend = __Usual._NIL;
			return (bool)DBOrderInfo((int)Vulcan.RDD.DBOrderInfo.DBOI_ISDESC, cOrdBag, xOrder, lDescend);
		}

		[ClipperCallingConvention(new string[] { })]
		[Obsolete("'SetDefaultDir()' is not supported", true)]
		public static void SetDefaultDir(params __Usual[] args)
		{
		}

		[Obsolete("'DynShrink()' is not supported", true)]
		public static uint DynShrink()
		{
			return 0u;
		}

		/// <summary>
		/// The LoWord function returns the low order 16 bits from the specified value.
		/// </summary>
		public static ushort LoWord(uint dwValue)
		{
			return (ushort)(dwValue & 0xFFFFu);
		}

		[Obsolete("'SysObject()' is not supported", true)]
		public static __Usual SysObject()
		{
			return __Usual._NIL;
		}

		[Obsolete("'SysObject()' is not supported", true)]
		public static __Usual SysObject(object oSys)
		{
			return __Usual._NIL;
		}

		/// <summary>
		/// Release any field names allocated by _allocFieldNames().
		/// </summary>
		public static void _freeFieldNames(_FIELDNAMES fldNames)
		{
		}

		/// <summary>
		/// Enforces the data type of <paramref name="refu"/> to type <paramref name="wType"/>.
		/// </summary>
		public static void EnforceType(ref __Usual refu, uint wType)
		{
			if (refu == __Usual._NIL)
				refu = EmptyUsual(wType);
			else if (UsualType(refu) != wType)
				throw Vulcan.Error.DataTypeError("EnforceType", "refu", 1u, new __Array(new __Usual[] { refu }));
		}

		/// <summary>
		/// Determine whether a class with the given name exists.
		/// </summary>
		/// <param name="cName">Name of the class to check.</param>
		public static bool IsClass(string cName)
		{
			return (object)__FindClass(cName) != null;
		}
	}
}
