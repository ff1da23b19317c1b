/*
 * Provides the runtime commands that total, sort and export the records of the current work area
 * into new files, plus small helpers for aliases, scopes, filters, strings, dates, times, type
 * tests, environment variables, reflection and debug output. DBTotal, DBSort and DBCopyDelim share
 * one pattern: they install a break-raising error block, enter a begin-sequence region and check
 * that the current area is open. They then create the target file, select back to the source while
 * capturing the new area's number, transfer the records, close the target and reselect the source.
 * Explicit checks throw through MakeBreakException, and anything caught is turned back into a
 * value by UnwrapCaughtException, stamped with the command name and handed to the caller's
 * previous error block, which is reinstalled before returning. Most other helpers wrap a work-area
 * call and route a false result to DoError.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using Vulcan;
using Vulcan.Internal;
using Vulcan.RDD;

namespace VulcanRTFuncs
{
	public sealed partial class Functions
	{
		/// <summary>Total numeric fields of records sharing the same key value into a new file</summary>
		/// <remarks><div class="tablenoborder"><table cellpadding="4" cellspacing="0" width="100%">
		///  <tr> 
		///    <td class="cell" valign="top" width="50%"><i>Return Type</i></td>
		///    <td class="cell" valign="top" width="50%">Logical true (.T.) or false (.F.). 
		///    </td>
		///  </tr>
		///  <tr> 
		///    <td class="cell" valign="top" width="50%"><i>Platform</i></td>
		///    <td class="cell" valign="top" width="50%">Windows and Unix</td>
		///  </tr>
		///  <tr>
		///    <td class="cell" valign="top" width="50%"><i>Dialect</i></td>
		///    <td class="cell" valign="top" width="50%">Standard XSharp, VO, Vulcan, Core.</td>
		///  </tr>
		/// </table></div></remarks>
		/// <param name="cFile">Name of new copied file.</param>
		/// <param name="bKey">Key value to set for copied file.</param>
		/// <param name="aFields">Fields to copy.</param>
		/// <param name="uCobFor">Codeblock to evaluate for each record. If the evaluation result is true (.T.), the record is copied.</param>
		/// <param name="uCobWhile">Codeblock to evaluate as the loop condition. If the evaluation result is false (.F.), the loop ends.</param>
		/// <param name="nNext">Records to process starting with the current record.</param>
		/// <param name="nRec">Record number to process. </param>
		/// <param name="lRest">When lRest is TRUE (.T.), the function starts at the current record and processes only those records conforming to the scope. By default, or when lRest is FALSE (.F.), the function processes all records from the beginning of the current work area.</param>
		/// <param name="xDriver">Database driver (RDD) to use for creating new file. If RDD is not passed (or passed as NIL) then the default RDD will be used, which can be set with <see cref="RDDSetDefault" />.</param>
		/// <returns>
		///    Returns true (.T.) or false (.F.). </returns>
		/// <seealso cref="DBApp"/>
		/// <seealso cref="__DBFLEDIT"/>  
		/// <seealso cref="DBStruct"/>
		/// <seealso cref="DBSort"/>
		/// <seealso cref="DBTrans"/>
		/// <threadsafety static="true" instance="false"/>
		[ClipperCallingConvention(new[] { "cFile", "bKey", "aFields", "uCobFor", "uCobWhile", "nNext", "nRec", "lRest", "xDriver" })]
		public static bool DBTotal(params __Usual[] a)
		{
			// Unpacks the Clipper-style positional arguments by index; a null or short array
			// leaves each trailing parameter at default(__Usual).
			__Usual cFile = a != null && a.Length > 0 ? a[0] : default;
			__Usual bKey = a != null && a.Length > 1 ? a[1] : default;
			__Usual aFields = a != null && a.Length > 2 ? a[2] : default;
			__Usual uCobFor = a != null && a.Length > 3 ? a[3] : default;
			__Usual uCobWhile = a != null && a.Length > 4 ? a[4] : default;
			__Usual nNext = a != null && a.Length > 5 ? a[5] : default;
			__Usual nRec = a != null && a.Length > 6 ? a[6] : default;
			__Usual lRest = a != null && a.Length > 7 ? a[7] : default;
			__Usual xDriver = a != null && a.Length > 8 ? a[8] : default;
			__Array aStruct;
			uint dwArea = 0u;
			// Receives the work area of the newly created target file through VODBSelect below;
			// the cleanup closes an area only when this is non-zero.
			uint targetWa = 0u;
			// Initialised to default so the catch block can pass it to _freeFieldNames even when
			// the failure happens before allocation.
			_FIELDNAMES fnTo = default(_FIELDNAMES);
			uint cnt;
			__Usual oldError;
			// Holds the result of the most recent VODBTransRec, so it stays false when no group
			// ever produced a target record.
			bool bRtVal = false;
			// A supplied WHILE condition forces REST scope, so processing starts at the current
			// record instead of the top.
			if (IsNil(uCobWhile))
				uCobWhile = (__Usual)(Codeblock)new Codeblocks.DBTotalWhileBlock();
			else
				lRest = true;
			// A missing FOR block is replaced by Codeblocks.DBTotalForBlock so the inner loop can
			// evaluate the FOR test unconditionally.
			if (IsNil(uCobFor))
				uCobFor = (__Usual)(Codeblock)new Codeblocks.DBTotalForBlock();
			// REST defaults to false only after the WHILE and NEXT rules have had a chance to set
			// it.
			if (IsNil(lRest))
				lRest = false;
			// A record number takes precedence over NEXT and REST: the table is positioned on that
			// record and exactly one record is processed.
			if (!IsNil(nRec))
			{
				DBGoTo(nRec);
				nNext = 1;
			}
			else
			{
				// -1 means no limit: the decrement in the inner loop never brings it to zero in
				// practice, so the whole scope is read. An explicit NEXT count implies starting at
				// the current record.
				if (IsNil(nNext))
					nNext = -1;
				else
					lRest = true;
				// Without REST the scan starts from the first record of the current work area.
				if (!lRest)
					DBGoTop();
			}
			// Holds the field positions of the fields to total, resolved once by name so the inner
			// loop can read them by number.
			__Array aFieldsT = new __Array();
			uint cntFields = Len(aFields);
			// The 1-based counter i is mapped to the 0-based array index i - 1; the same
			// pattern is used in every loop below.
			for (uint i = 1u; i <= cntFields; i += 1)
			{
				// Names are trimmed before lookup, so " AMOUNT " matches the field AMOUNT; an
				// unknown name yields position 0.
				AAdd(aFieldsT, FieldPos(AllTrim((string)((__Array)aFields).__GetElement((int)i - 1))));
			}
			// One accumulator per requested field; all of them are reset to 0 at the start of each
			// key group.
			__Array aFieldsToTotal = ArrayNew(new __Usual[] {(int)cntFields});
			// Swaps in a break-raising error block; the previous block is kept so it can receive
			// any caught error and be restored before returning.
			oldError = (__Usual)__ErrorBlockNoWarning((Codeblock)new Codeblocks.DBTotalErrorBlock());
			try
			{
				// EnterBeginSequence is paired with ExitBeginSequence in the finally, so the exit
				// runs whether the body completes or throws.
				CompilerServices.EnterBeginSequence();
				try
				{
					// current work area used ?
					if (!Used())
						throw MakeBreakException(BuildDbCmdError());
					aStruct = DBStruct();
					// The source area number is remembered so it can be reselected after DBCreate
					// and after every write to the target.
					dwArea = VODBGetSelect();
					// The target structure is rebuilt from the source fields, leaving out those
					// whose type (DBS_TYPE) is "M"; each entry holds the field name, type, length
					// and decimals.
					aStruct = new __Array();
					cntFields = FCount();
					for (uint i = 1u; i <= cntFields; i += 1)
					{
						if (__Usual.__InexactNotEquals(DBFieldInfo(new __Usual[] {(int)Vulcan.RDD.DBFieldInfo.DBS_TYPE, i}), "M"))
							AAdd(aStruct, new __Array(new __Usual[] {FieldName(i), DBFieldInfo(new __Usual[] {(int)Vulcan.RDD.DBFieldInfo.DBS_TYPE, i}), DBFieldInfo(new __Usual[] {(int)Vulcan.RDD.DBFieldInfo.DBS_LEN, i}), DBFieldInfo(new __Usual[] {(int)Vulcan.RDD.DBFieldInfo.DBS_DEC, i})}));
					}
					// some fields?
					if (Empty(aStruct))
						throw MakeBreakException(BuildArgError((uint)Vulcan.UsualType.ARRAY, 3u));
					// The field-name list built from the target structure drives VODBTransRec and
					// must be freed on both the success and the error path.
					fnTo = _allocFieldNames(aStruct);
					// When no driver is passed the target uses whatever RDDSetDefault() currently
					// reports.
					if (IsNil(xDriver))
						xDriver = RDDSetDefault();
					// DBCreate leaves the new file selected, which is why the source has to be
					// reselected next.
					DBCreate(new __Usual[] {cFile, aStruct, xDriver, true});
					// Switches back to the source area and stores the previously selected area,
					// the new target, in targetWa.
					VODBSelect(dwArea, ref targetWa);
					cnt = Len(aFieldsT);
					// Each pass of the outer loop handles one run of consecutive records sharing a
					// key value. It stops at end of file, when the NEXT count reaches 0, or when
					// WHILE turns false.
					while (!(VODBEof() || nNext == (__Usual)0 || !((bool)Eval((Codeblock)uCobWhile))))
					{
						// Records whether this group already has a target record; the first
						// FOR-matching record creates it, and later matches only add to the
						// totals.
						bool groupHasRecord = false;
						AFill(aFieldsToTotal, 0);
						// remember the key value
						__Usual last = Eval((Codeblock)bKey);
						// Only adjacent records with an inexactly equal key join a group, so the
						// table should be ordered by the key. nNext is decremented for each record
						// read; with nNext = 1 one record is read, nNext becomes 0, and both loops
						// end. End of file ends the group too, as the blank key of the phantom
						// record can match inexactly.
						while (nNext != (__Usual)0 && !VODBEof() && (bool)Eval((Codeblock)uCobWhile) && __Usual.__InexactEquals(last, Eval((Codeblock)bKey)))
						{
							// evaluate the FOR condition
							if ((bool)Eval((Codeblock)uCobFor))
							{
								// don't change the target's record buffer until we know we need it
								if (!groupHasRecord)
								{
									// Copies the current source record into the target through
									// fnTo, so the non-totalled fields of the new record come from
									// the group's first matching record.
									bRtVal = VODBTransRec(targetWa, fnTo);
									groupHasRecord = true;
								}
								// total the current record
								for (uint i = 1u; i <= cnt; i += 1)
								{
									// Adds the current record's value of each listed field to
									// its accumulator, reading from the source area, which is
									// still selected.
									aFieldsToTotal.__SetElement(aFieldsToTotal.__GetElement((int)i - 1) + FieldGet((uint)aFieldsT.__GetElement((int)i - 1)), (int)i - 1);
								}
							}
							// Moves to the next record; the loop condition then re-evaluates WHILE
							// and the key against that record.
							nNext--;
							DBSkip(new __Usual[] {(int)1, false});
						}
						// add total to file
						if (groupHasRecord)
						{
							// Selects the target so the totals overwrite the fields of the record
							// just appended by VODBTransRec, then returns to the source. Example:
							// keys A, A, B with amounts 10, 5, 7 give target records A = 15 and B
							// = 7. A group with no FOR match adds nothing to the target.
							VODBSetSelect((int)targetWa);
							for (uint i = 1u; i <= cnt; i += 1)
							{
								FieldPut(aFieldsT.__GetElement((int)i - 1), aFieldsToTotal.__GetElement((int)i - 1));
							}
							VODBSetSelect((int)dwArea);
						}
					}
					// Normal-path cleanup: free the name list, close the target area if one was
					// captured, and leave the source area selected.
					_freeFieldNames(fnTo);
					if (targetWa != 0u)
					{
						VODBSetSelect((int)targetWa);
						VODBCloseArea();
					}
					VODBSetSelect((int)dwArea);
				}
				finally
				{
					CompilerServices.ExitBeginSequence();
				}
			}
			catch (Exception ex)
			{
				// Converts whatever was thrown back into a runtime value so it can be stamped with
				// the function name and passed to the caller's previous error block.
				__Usual e = UnwrapCaughtException(ex);
				_freeFieldNames(fnTo);
				if (targetWa != 0u)
				{
					VODBSetSelect((int)targetWa);
					VODBCloseArea();
				}
				if (dwArea != 0u)
					VODBSetSelect((int)dwArea);
				((Error)__Usual.ToObject(e)).FuncSym = new __Symbol("DBTOTAL");
				Eval(oldError, new __Usual[] {(__Usual)e});
				// Any failure reports false, whatever earlier transfers returned.
				bRtVal = false;
			}
			finally
			{
				// Restores the caller's error block on both the normal and the error path.
				__ErrorBlockNoWarning((Codeblock)oldError);
			}
			return bRtVal;
		}

		/// <summary>Get string containing name of symbol</summary>
		/// <param name="s">The symbol to get the atom name from.</param>
		/// <returns>Returns a string containing the name of the symbol.</returns>
		/// <exclude />
		public static PszPointer SysGetAtomName(__Symbol s)
		{
			// Delegates to the symbol's own SysGetAtomName.
			return s.SysGetAtomName();
		}

		/// <summary>) Name of executable file</summary>
		/// <remarks><div class="tablenoborder"><table cellpadding="4" cellspacing="0" width="100%">
		///  <tr> 
		///    <td class="cell" valign="top" width="50%%"><i>Return Type</i></td>
		///    <td class="cell" valign="top" width="50%%">Character string that contains 
		///      the name of the current running executable. </td>
		///  </tr>
		///  <tr> 
		///    <td class="cell" valign="top" width="50%%"><i>Platform</i></td>
		///    <td class="cell" valign="top" width="50%%">Windows and Unix </td>
		///  </tr>
		///  <tr> 
		///    <td class="cell" valign="top" width="50%%"><i>Dialect</i></td>
		///    <td class="cell" valign="top" width="50%%">Standard XSharp, VO, Vulcan, Core.</td>
		///  </tr>
		/// </table></div></remarks>
		/// <param name="lFull">Indicates if a path should be included with the filename. If TRUE is passed then path will be returned, if FALSE only the file name will be returned.</param>
		/// <seealso cref="ExecName"/>
		/// <seealso cref="WinExec"/>
		public static string ModuleName(bool lFull)
		{
			// Same result as ExecName with the same lFull flag.
			return ExecName(lFull);
		}

		/// <summary>) Write all entries in the current work area related buffers to permanent storage</summary>
		/// <remarks><div class="tablenoborder"><table cellpadding="4" cellspacing="0" width="100%">
		///  <tr> 
		///    <td class="cell" valign="top" width="50%%"> <i>Return Type</i></td>
		///    <td class="cell" valign="top" width="50%%"> TRUE or FALSE</td>
		///  </tr>
		///  <tr> 
		///    <td class="cell" valign="top" width="50%%"> <i>Platform</i></td>
		///    <td class="cell" valign="top" width="50%%"> Windows and Unix </td>
		///  </tr>
		///  <tr> 
		///    <td class="cell" valign="top" width="50%%"> <i>Category</i></td>
		///    <td class="cell" valign="top" width="50%%"> Database: Table updating </td>
		///  </tr>
		/// </table></div></remarks>
		/// <seealso cref="DBUnlockAll"/>
		public static bool VODBCommit()
		{
			// GetCurrentWorkarea returns null when no table is open in the current area, and the
			// function name is passed to it for error reporting; in that case the result stays
			// false.
			RDDBase rdd = GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBCOMMIT");
			bool bResult = default(bool);
			if (rdd != null)
				bResult = rdd.Flush();
			return bResult;
		}

		/// <summary>) Rebuild all open indexes</summary>
		/// <remarks><div class="tablenoborder"><table cellpadding="4" cellspacing="0" width="100%">
		///  <tr> 
		///    <td class="cell" valign="top" width="50%"><i>Return Type</i></td>
		///    <td class="cell" valign="top" width="50%">Logical true (.T.) or false (.F.).</td>
		///  </tr>
		///  <tr> 
		///    <td class="cell" valign="top" width="50%"><i>Platform</i></td>
		///    <td class="cell" valign="top" width="50%">Windows and Unix</td>
		///  </tr>
		///  <tr> 
		///    <td class="cell" valign="top" width="50%"><i>Category</i></td>
		///    <td class="cell" valign="top" width="50%">Indexing: General Purpose</td>
		///  </tr>
		/// </table></div></remarks>
		/// <see cref="OrdListCreate"/>
		/// <returns>
		///    Returns true (.T.) or false (.F.). 
		/// </returns>
		/// <seealso cref="DBCloseAll"/> 
		/// <seealso cref="DBCloseArea"/> 
		/// <seealso cref="DBUseArea"/>
		public static bool OrdListRebuild()
		{
			// A failed rebuild is reported through DoError, and DoError's result becomes the
			// return value.
			bool ok = VODBOrdListRebuild();
			if (!ok)
				ok = (bool)DoError("ORDLISTREBUILD");
			return ok;
		}

		/// <summary>) Get the character at a given position of a string</summary>
		/// <remarks><div class="tablenoborder"><table cellpadding="4" cellspacing="0" width="100%">
		///  <tr> 
		///    <td class="cell" valign="top" width="50%">
		///      <i>Return Type</i></td>
		///    <td class="cell" valign="top" width="50%">
		///      String</td>
		///  </tr>
		///  <tr> 
		///    <td class="cell" valign="top" width="50%">
		///      <i>Platform</i></td>
		///    <td class="cell" valign="top" width="50%">
		///      Windows</td>
		///  </tr>
		/// </table></div></remarks>
		public static string CharPos(string c, uint n)
		{
			// Positions are 1-based; for n of 0 or past the end the result is "". Example:
			// CharPos("abc", 2) returns "b".
			string s = "";
			if (n > 0 && n <= c.Length)
				s = c.Substring((int)(n - 1), 1);
			return s;
		}

		/// <summary>) Create a string containing the logical value of a parameter</summary>
		/// <remarks><div class="tablenoborder"><table cellpadding="4" cellspacing="0" width="100%">
		///  <tr> 
		///    <td class="cell" valign="top" width="50%"> <i>Return Type</i></td>
		///    <td class="cell" valign="top" width="50%"> String. </td>
		///  </tr>
		///  <tr> 
		///    <td class="cell" valign="top" width="50%"> <i>Platform</i></td>
		///    <td class="cell" valign="top" width="50%"> Windows and Unix </td>
		///  </tr>
		///  <tr> 
		///    <td class="cell" valign="top" width="50%"> <i>Category</i></td>
		///    <td class="cell" valign="top" width="50%"> Conversion</td>
		///  </tr>
		/// </table></div></remarks>
		/// <seealso cref="CToL"/>
		/// <seealso cref="CToBool"/>
		/// <seealso cref="LToC"/>
		/// <seealso cref="BoolToC"/>
		/// <seealso cref="LToBool"/>
		/// <seealso cref="BoolToL"/>
		public static string LToC(bool value)
		{
			// Produces the single letter "T" or "F", without surrounding dots.
			return value ? "T" : "F";
		}

		/// <exclude/>
		public static __Array AEvalA(__Array aArray, Codeblock cbBlock)
		{
			// A null array is returned as is without evaluating the block; a null block raises an
			// argument error naming it as parameter 2.
			if (aArray == null)
				return aArray;
			if (cbBlock == null)
				throw Error.NullArgumentError("VULCANRTFUNCS.FUNCTIONS:AEVALA", "cbBlock", 2u);
			// Walks the whole array from element 1 for aArray.Length elements.
			return _AEvalHelper(aArray, cbBlock, 1, aArray.Length, true, false);
		}

		/// <exclude/>
		public static __Array AEvalA(__Array aArray, Codeblock cbBlock, int nStart)
		{
			if (aArray == null)
				return aArray;
			if (cbBlock == null)
				throw Error.NullArgumentError("VULCANRTFUNCS.FUNCTIONS:AEVALA", "cbBlock", 2u);
			// Starts at nStart and keeps aArray.Length as the count.
			return _AEvalHelper(aArray, cbBlock, nStart, aArray.Length, true, false);
		}

		/// <exclude/>
		public static __Array AEvalA(__Array aArray, Codeblock cbBlock, __Usual nStart, __Usual nCount)
		{
			int startIndex = 0;
			int count = 0;
			if (aArray == null)
				return aArray;
			if (cbBlock == null)
				throw Error.NullArgumentError("VULCANRTFUNCS.FUNCTIONS:AEVALA", "cbBlock", 2u);
			// _xEvalCheckArgs turns the __Usual start and count into the int startIndex and count
			// used below.
			_xEvalCheckArgs(aArray.Length, nStart, nCount, ref startIndex, ref count);
			return _AEvalHelper(aArray, cbBlock, startIndex, count, true, false);
		}

		/// <exclude/>
		public static __Array AEvalA(__Array aArray, Codeblock cbBlock, int nStart, int nCount)
		{
			if (aArray == null)
				return aArray;
			if (cbBlock == null)
				throw Error.NullArgumentError("VULCANRTFUNCS.FUNCTIONS:AEVALA", "cbBlock", 2u);
			// The int start and count are passed straight to _AEvalHelper, without the
			// _xEvalCheckArgs step used by the __Usual overload.
			return _AEvalHelper(aArray, cbBlock, nStart, nCount, true, false);
		}

		/// <summary>) Remove filters from current work area</summary>
		/// <remarks><div class="tablenoborder"><table cellpadding="4" cellspacing="0" width="100%">
		///  <tr> 
		///    <td class="cell" valign="top" width="50%"><i>Return Type</i></td>
		///    <td class="cell" valign="top" width="50%">Logical true (.T.) or false (.F.). 
		///    </td>
		///  </tr>
		///  <tr> 
		///    <td class="cell" valign="top" width="50%"><i>Platform</i></td>
		///    <td class="cell" valign="top" width="50%">Windows and Unix</td>
		///  </tr>
		///  <tr> 
		///    <td class="cell" valign="top" width="50%"><i>Category</i></td>
		///    <td class="cell" valign="top" width="50%">File Positioning and Scoping; 
		///      Database: Filtering Data</td>
		///  </tr>
		/// </table></div></remarks>
		/// <seealso cref="DBSetFilter"/> 
		/// <seealso cref="DBUseArea"/>
		public static bool DBClearFilter()
		{
			// As with the other wrappers, a false result from VODBClearFilter is routed to
			// DoError, whose result is returned.
			bool ok = VODBClearFilter();
			if (!ok)
				ok = (bool)DoError("DBCLEARFILTER");
			return ok;
		}

		/// <summary>) Create a codeblock expression from a given database field</summary>
		/// <remarks><div class="tablenoborder"><table cellpadding="4" cellspacing="0" width="100%">
		///  <tr> 
		///    <td class="cell" valign="top" width="50%%"><i>Return Type</i></td>
		///    <td class="cell" valign="top" width="50%%">Codeblock (field evaluation codeblock)</td>
		///  </tr>
		///  <tr> 
		///    <td class="cell" valign="top" width="50%%"><i>Platform</i></td>
		///    <td class="cell" valign="top" width="50%%">Windows and Unix</td>
		///  </tr>
		///  <tr> 
		///    <td class="cell" valign="top" width="50%%"><i>Category</i></td>
		///    <td class="cell" valign="top" width="50%%">Codeblocks; Symbols and Code blocks</td>
		///  </tr>
		///  </table></div></remarks>
		/// 
		/// <seealso cref="CodeBlock"/>
		/// <seealso cref="FieldGet"/>
		/// <seealso cref="FieldPut"/>
		/// <seealso cref="FieldPos"/>
		/// <seealso cref="Symbol"/>
		/// <seealso cref="VarSet"/>
		/// <seealso cref="VarGet"/>
		public static Codeblock FieldWBlockSym(__Symbol sFieldName, uint dwArea)
		{
			// Converts the symbol to its name string and builds the block through FieldWBlock for
			// the given area.
			return FieldWBlock((string)sFieldName, dwArea);
		}

		/// <summary>) Get the odd characters of a string</summary>
		/// <remarks><div class="tablenoborder"><table cellpadding="4" cellspacing="0" width="100%">
		///  <tr> 
		///    <td class="cell" valign="top" width="50%"><i>Platform</i></td>
		///    <td class="cell" valign="top" width="50%">Windows and Unix </td>
		///  </tr>
		///  <tr> 
		///    <td class="cell" valign="top" width="50%"><i>Category</i></td>
		///    <td class="cell" valign="top" width="50%">String</td>
		///  </tr>
		/// </table></div></remarks> 
		/// <seealso cref="IsOdd"/>
		public static __Usual CharOdd(string c)
		{
			// TakeAlternateChars does the work; the false argument selects the odd-character
			// variant for this function.
			return (__Usual)TakeAlternateChars(c, false);
		}

		/// <summary>) Get alias for a work area</summary>
		/// <remarks><div class="tablenoborder"><table cellpadding="4" cellspacing="0" width="100%">
		///  <tr> 
		///    <td class="cell" valign="top" width="50%"><i>Return Type</i></td>
		///    <td class="cell" valign="top" width="50%">Character string that contains 
		///      the alias name for the work area. If no alias is in use for the work area, 
		///      DBAlias() returns a zero-length string (""). 
		///    </td>
		///  </tr>
		///  <tr> 
		///    <td class="cell" valign="top" width="50%"><i>Platform</i></td>
		///    <td class="cell" valign="top" width="50%">Windows and Unix</td>
		///  </tr>
		/// </table></div></remarks>
		/// <seealso cref="DBSelectArea"/>
		public static string VODBAlias(uint nArea)
		{
			// Stays "" when the area holds no table, in which case error info is recorded instead.
			string strRet = "";
			// Area 0 stands for the currently selected work area; a number above
			// RDDBase.MaxWorkareas raises database error 1031.
			if (nArea == 0)
				nArea = Vulcan.Runtime.State.CurrentWorkarea;
			else if (nArea > RDDBase.MaxWorkareas)
				RaiseDbError("VULCANRTFUNCS.FUNCTIONS:VODBALIAS", (uint)Vulcan.Runtime.SubCodes.EDB_AREANUMBER, "nArea", 1u, new __Array(new __Usual[] {nArea}));
			if (RDDBase.GetArea(nArea) == null)
				SetErrorInfo("VULCANRTFUNCS.FUNCTIONS:VODBALIAS");
			else
				strRet = RDDBase.GetAlias(nArea);
			return strRet;
		}

		/// <summary>) Clear the bottom and top scope settings</summary>
		/// <remarks><div class="tablenoborder"><table cellpadding="4" cellspacing="0" width="100%">
		///  <tr> 
		///    <td class="cell" valign="top" width="50%"> <i>Return Type</i></td>
		///    <td class="cell" valign="top" width="50%"> Logical true (.T.) or false (.F.). 
		///    </td>
		///  </tr>
		///  <tr> 
		///    <td class="cell" valign="top" width="50%"> <i>Platform</i></td>
		///    <td class="cell" valign="top" width="50%"> Windows and Unix</td>
		///  </tr>
		///  <tr> 
		///    <td class="cell" valign="top" width="50%"> <i>Category</i></td>
		///    <td class="cell" valign="top" width="50%"> Database: Filtering Data</td>
		///  </tr>
		/// </table></div></remarks>
		/// <seealso cref="DBOrderInfo"/>
		public static bool VODBClearScope()
		{
			// Returns false when no table is open; otherwise it returns the RDD's ClearScope
			// result for the IntPtr.Zero argument.
			RDDBase rdd = GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBCLEARSCOPE");
			bool bResult = default(bool);
			if (rdd != null)
				bResult = rdd.ClearScope(IntPtr.Zero);
			return bResult;
		}

		/// <summary>) Key value of current order</summary>
		/// <remarks><div class="tablenoborder"><table cellpadding="4" cellspacing="0" width="100%">
		///  <tr> 
		///    <td class="cell" valign="top" width="50%">
		///      <i>Return Type</i></td>
		///    <td class="cell" valign="top" width="50%">
		///      Character string or numeric value of indexed field or key expression.</td>
		///  </tr>
		///  <tr> 
		///    <td class="cell" valign="top" width="50%">
		///      <i>Platform</i></td>
		///    <td class="cell" valign="top" width="50%">
		///      Windows and Unix</td>
		///  </tr>
		///  <tr> 
		///    <td class="cell" valign="top" width="50%">
		///      <i>Category</i></td>
		///    <td class="cell" valign="top" width="50%">
		///      File I/O: File Positioning; Indexing and Ordering: Multi-tag</td>
		///  </tr>
		/// </table></div></remarks>
		/// <seealso cref="DBOrderInfo"/>
		/// <seealso cref="OrdKeyAdd"/>
		/// <seealso cref="OrdKeyDel"/>
		public static __Usual OrdKeyVal()
		{
			// Queries DBOrderInfo with info code 38 and NIL for the remaining arguments, so the
			// current order of the current area is used.
			return DBOrderInfo(new __Usual[] {38, __Usual._NIL, __Usual._NIL, __Usual._NIL});
		}

		/// <summary>) Convert an A2c string to an OEM character string</summary>
		/// <remarks><div class="tablenoborder"><table cellpadding="4" cellspacing="0" width="100%">
		///  <tr>
		///    <td class="cell" valign="top" width="50%%">
		///      <i>Return Type</i></td>
		///    <td class="cell" valign="top" width="50%%">
		///      Character string. Ansi2OemA() returns c unchanged.</td>
		///  </tr>
		///  <tr>
		///    <td class="cell" valign="top" width="50%%">
		///      <i>Platform</i></td>
		///    <td class="cell" valign="top" width="50%%">
		///      Windows and Unix</td>
		///  </tr>
		///  <tr>
		///    <td class="cell" valign="top" width="50%%">
		///      <i>Category</i></td>
		///    <td class="cell" valign="top" width="50%%">
		///      Language and localization: Charset conversions</td>
		///  </tr>
		/// </table></div></remarks>
		/// <seealso cref="Ansi2Oem"/>
		/// <seealso cref="Ansi2OemBuff"/>
		[Obsolete("'Ansi2OemA()' is not supported, use Ansi2Oem() or Ansi2OemBuff() instead", true)]
		public static string Ansi2OemA(string c)
		{
			// Marked obsolete with error set to true, so calls are rejected at compile time; the
			// body only returns c.
			return c;
		}

		/// <summary>) Convert a number from 1-7 representing a weekday and return the Day of Week as a character string. </summary>
		/// <remarks><div class="tablenoborder"><table cellpadding="4" cellspacing="0" width="100%">
		///  <tr>
		///     <td class="cell" valign="top" width="50%%">
		///      <i>Return Type</i></td>
		///    <td class="cell" valign="top" width="50%%">
		///      String</td>
		///  </tr>
		///  <tr>
		///    <td class="cell" valign="top" width="50%%">
		///      <i>Platform</i></td>
		///    <td class="cell" valign="top" width="50%%">
		///      Windows and Unix</td>
		///  </tr>
		///  <tr>
		///    <td class="cell" valign="top" width="50%%">
		///      <i>Category</i></td>
		///    <td class="cell" valign="top" width="50%%">
		///      Conversion: Base datatype</td>
		///  </tr>
		/// </table></div></remarks>
		/// <param name="n">Positive integer from 1-7 corresponding to the day of the week. </param>
		/// <seealso cref="NToCDoW" />
		/// <seealso cref="NToCMonth" />
		/// <seealso cref="CToDoW" />
		/// <seealso cref="CMonth" />
		/// <seealso cref="CDoW" />
		/// <seealso cref="CTod" />
		/// <seealso cref="Day" />
		/// <seealso cref="Dow" />
		/// <seealso cref="Month" />
		/// <seealso cref="Year" />
		public static string NToCDoW(uint n)
		{
			// Stays "" when n is not in 1 to 7, because no day then matches.
			string s = "";
			// January 1 to 7 of year 1 covers every weekday exactly once. DayOfWeek counts Sunday
			// as 0, so adding 1 maps Sunday to 1 and Saturday to 7. Example: n = 1 matches January
			// 7, a Sunday, and returns its full name in the current culture.
			for (int i = 1; i <= 7; i += 1)
			{
				DateTime d = new DateTime(1, 1, i);
				if (d.DayOfWeek + 1 == (DayOfWeek)n)
				{
					s = d.ToString("dddd");
					break;
				}
			}
			return s;
		}

		/// <summary>) Get the last element value of an Array</summary>
		/// <remarks><div class="tablenoborder"><table cellpadding="4" cellspacing="0" width="100%">
		///  <tr> 
		///    <td class="cell" valign="top" width="50%"><i>Return Type</i></td>
		///    <td class="cell" valign="top" width="50%">The last element, or NIL for an empty array.</td>
		///  </tr>
		///  <tr> 
		///    <td class="cell" valign="top" width="50%"><i>Platform</i></td>
		///    <td class="cell" valign="top" width="50%">Windows and Unix</td>
		///  </tr>
		///  <tr> 
		///    <td class="cell" valign="top" width="50%"><i>Category</i></td>
		///    <td class="cell" valign="top" width="50%">Arrays</td>
		///  </tr>
		/// </table></div></remarks>
		public static __Usual ATail(__Array a)
		{
			// An empty array returns default(__Usual) instead of reading an element.
			int cnt = a.Count;
			__Usual u = default(__Usual);
			if (cnt > 0)
				u = a.__GetElement(cnt - 1);
			return u;
		}

		/// <summary>) Return the largest whole number that is less than or equal to a specified numeric value.</summary>
		/// <remarks><div class="tablenoborder"><table cellpadding="4" cellspacing="0" width="100%">
		///  <tr> 
		///    <td class="cell" valign="top" width="50%"> <i>Return Type</i></td>
		///    <td class="cell" valign="top" width="50%"> Numeric </td>
		///  </tr>
		///  <tr> 
		///    <td class="cell" valign="top" width="50%"> <i>Platform</i></td>
		///    <td class="cell" valign="top" width="50%"> Windows and Unix</td>
		///  </tr>
		///  <tr> 
		///    <td class="cell" valign="top" width="50%"> <i>Category</i></td>
		///    <td class="cell" valign="top" width="50%"> Mathematical</td>
		///  </tr>
		/// </table></div></remarks>
		public static __Usual Floor(__Usual nValue)
		{
			__Usual retVal;
			// Integers are already whole and are returned unchanged.
			if (nValue.IsInteger)
				retVal = nValue;
			else if (nValue.IsFloat)
			{
				// A float is floored and narrowed to an integer when it fits in Int32. Example:
				// 3.7 gives 3, -2.5 gives -3, and 1e12 stays the float 1e12.
				double d = (double)nValue;
				d = Math.Floor(d);
				if (d <= Int32.MaxValue && d >= Int32.MinValue)
					retVal = Convert.ToInt32(d);
				else
					retVal = d;
			}
			else
				throw Error.ArgumentError("VULCANRTFUNCS.FUNCTIONS:FLOOR", "nValue", 1u, SR.GetString("ArgNotNumeric"), new __Array(new __Usual[] {nValue}));
			return retVal;
		}

		/// <exclude/>
		[Obsolete("'DynCheckError()' is not supported and always returns 0")]
		public static uint DynCheckError()
		{
			// Kept only so existing calls compile; it does nothing.
			return 0u;
		}

		/// <summary>) Get the name of the procedure and module for the specified activation record.</summary>
		/// <remarks><div class="tablenoborder"><table cellpadding="4" cellspacing="0" width="100%">
		///  <tr> 
		///    <td class="cell" valign="top" width="50%"><i>Return Type</i></td>
		///    <td class="cell" valign="top" width="50%">A string containing the qualified uppercase name of procedure.</td>
		///  </tr>
		///  <tr> 
		///    <td class="cell" valign="top" width="50%"><i>Platform</i></td>
		///    <td class="cell" valign="top" width="50%">Windows and Unix</td>
		///  </tr>
		///  <tr> 
		///    <td class="cell" valign="top" width="50%"><i>Category</i></td>
		///    <td class="cell" valign="top" width="50%">Debugging</td>
		///  </tr>
		/// </table></div></remarks>
		/// <seealso cref="ProcFile"/>
		/// <seealso cref="ProcLine"/>
		/// <seealso cref="ProcName"/>
		public static string ProcName()
		{
			// Activation 1 makes the int overload skip this wrapper's frame, so the name returned
			// is that of the code calling ProcName().
			return ProcName(1);
		}

		/// <exclude/>
		public static string ProcName(uint activation)
		{
			// Adds 1 for this overload's own frame, so activation 0 names this method's caller.
			return ProcName((int)activation + 1);
		}

		/// <exclude/>
		public static string ProcName(__Usual activation)
		{
			// Same frame adjustment as the uint overload, after converting the __Usual to int.
			return ProcName((int)activation + 1);
		}

		/// <exclude/>
		public static string ProcName(int activation)
		{
			// Returns "" when the requested frame lies beyond the current stack.
			string res = "";
			StackTrace st = new StackTrace();
			// Frame 0 is this method, so activation + 1 is the frame reported. Example: ProcName()
			// passes 1 and reads frame 2, which is ProcName()'s caller.
			if (activation + 1 < st.FrameCount)
			{
				MethodBase mb = st.GetFrame(activation + 1).GetMethod();
				Type declaringType = mb.DeclaringType;
				// Methods of compiler global-scope types, or of no type at all, are shown by
				// method name alone; otherwise the result is "TYPE:METHOD", all in upper case.
				if (declaringType == null || declaringType.IsDefined(typeof(CompilerGlobalScopeAttribute), false))
					res = mb.Name.ToUpperInvariant();
				else
					res = (mb.DeclaringType.Name + ":" + mb.Name).ToUpperInvariant();
			}
			return res;
		}

		/// <summary>) Set the contents of the specified field</summary>
		/// <remarks><div class="tablenoborder"><table cellpadding="4" cellspacing="0" width="100%">
		///  <tr> 
		///    <td class="cell" valign="top" width="50%"><i>Return Type</i></td>
		///    <td class="cell" valign="top" width="50%">Any. The value that is stored to 
		///      the field. The return value isn't dependent on the success of the operation. 
		///    </td>
		///  </tr>
		///  <tr> 
		///    <td class="cell" valign="top" width="50%"><i>Platform</i></td>
		///    <td class="cell" valign="top" width="50%">Windows and Unix</td>
		///  </tr>
		///  <tr> 
		///    <td class="cell" valign="top" width="50%"><i>Category</i></td>
		///    <td class="cell" valign="top" width="50%">File Access; File I/O: Field 
		///      Access; Database: Maintaining Data </td>
		///  </tr>
		/// </table></div></remarks>
		/// <exception cref="Error">Error 1009 Invalid field name. FIELDSET() was passed a string handle that doesn't match a field name in the current Workarea.</exception>
		/// <seealso cref="FieldPut"/> 
		/// <threadsafety instance="false"/>
		[DebuggerStepThrough]
		public static __Usual __FieldSet(string fieldName, __Usual value)
		{
			// An unknown field name raises error 1009 before anything is written.
			uint fieldPos = FieldPos(fieldName);
			if (fieldPos == 0)
				throw Error.VODBError(EG_ARG, (uint)Vulcan.Runtime.SubCodes.EDB_WRONGFIELDNAME, new __Array(new __Usual[] {fieldName}));
			// A failed write goes through DoError, but the value passed in is still returned, so
			// the return value does not show success.
			if (!VODBFieldPut(fieldPos, value))
				DoError("__FIELDSET");
			return value;
		}

		/// <exclude/>
		[SuppressUnmanagedCodeSecurity]
		public static void _DebOut32(string s)
		{
			// Strings go to the Unicode debug output API.
			Functions.OutputDebugStringW(s);
			return;
		}

		/// <exclude/>
		[SuppressUnmanagedCodeSecurity]
		public static void _DebOut32(PszPointer p)
		{
			// A PszPointer is already a byte string, so it goes to the ANSI variant.
			OutputDebugStringA(p);
			return;
		}

		/// <exclude/>
		[SuppressUnmanagedCodeSecurity]
		public static void _DebOut32(__Usual u)
		{
			// Any value is first converted with AsString and then sent like a string.
			Functions.OutputDebugStringW(AsString(u));
			return;
		}

		/// <summary>) Convert a date into a 4-byte string holding its Julian number. </summary>
		/// <remarks><div class="tablenoborder"><table cellpadding="4" cellspacing="0" width="100%">
		///  <tr> 
		///    <td class="cell" valign="top" width="50%"> <i>Return Type</i></td>
		///    <td class="cell" valign="top" width="50%"> String. </td>
		///  </tr>
		///  <tr> 
		///    <td class="cell" valign="top" width="50%"> <i>Platform</i></td>
		///    <td class="cell" valign="top" width="50%">Windows and Unix</td>
		///  </tr>
		///  <tr> 
		///    <td class="cell" valign="top" width="50%"> <i>Category</i></td>
		///    <td class="cell" valign="top" width="50%"> Compression and Encoding</td>
		///  </tr>
		/// </table></div></remarks>
		/// <seealso cref="Bin2XXX"/> 
		/// <seealso cref="XXX2Bin"/>
		public static string Date2Bin(__VODate d)
		{
			// The date is converted to its unsigned Julian day number and packed by L2Bin into a
			// 4-character string.
			return L2Bin((int)(uint)d);
		}

		/// <summary>
		/// Copies the string into the shared runtime scratch buffer as a zero-terminated byte
		/// string. Only the low byte of each char is kept, so chars above 255 lose their high byte;
		/// the pointer refers to shared state and is valid only until the next use of that buffer.
		/// </summary>
		internal static unsafe PszPointer ToScratchPsz(string s)
		{
			int l = s.Length;
			// The size is set to length plus one for the terminating zero before the buffer
			// pointer is fetched.
			Vulcan.Runtime.State.ScratchDataSize = l + 1;
			byte* b = Vulcan.Runtime.State.ScratchData;
			for (int i = 0; i <= l - 1; i += 1)
				b[i] = (byte)(((ushort)s[i]) & 255);
			b[l] = 0;
			return new PszPointer((IntPtr)b);
		}

		internal static void __SetFError()
		{
			// Marshal.GetLastWin32Error returns the error of the most recent P/Invoke call that
			// set it, so this must run immediately after that call.
			FError((uint)Marshal.GetLastWin32Error());
			gDOSErrorCode = LastFileError;
		}

		/// <summary> ) Record count of current file</summary>
		/// <remarks><div class="tablenoborder"><table cellpadding="4" cellspacing="0" width="100%">
		///  <tr> 
		///    <td class="cell" valign="top" width="50%%"><i>Return Type</i></td>
		///    <td class="cell" valign="top" width="50%%">numeric value of total number 
		///      of records</td>
		///  </tr>
		///  <tr> 
		///    <td class="cell" valign="top" width="50%%"><i>Platform</i></td>
		///    <td class="cell" valign="top" width="50%%">Windows and Unix </td>
		///  </tr>
		///  <tr> 
		///    <td class="cell" valign="top" width="50%%"><i>Category</i></td>
		///    <td class="cell" valign="top" width="50%%">File I/O; "Check retrieved data"</td>
		///  </tr>
		/// </table></div></remarks>
		/// 
		/// <seealso cref="LastRec"/> 
		/// <seealso cref="DBGoBottom"/> 
		/// <seealso cref="DBGoTo"/> 
		public static uint RecCount()
		{
			// Same value as VODBLastRec for the current work area.
			return VODBLastRec();
		}

		/// <summary>) Determine if expression is a pointer</summary>
		/// <remarks><div class="tablenoborder"><table cellpadding="4" cellspacing="0" width="100%">
		///  <tr> 
		///    <td class="cell" valign="top" width="50%"><i>Return Type</i></td>
		///    <td class="cell" valign="top" width="50%">Logical true (.T.) or false (.F.).</td>
		///  </tr>
		///  <tr> 
		///    <td class="cell" valign="top" width="50%"><i>Platform</i></td>
		///    <td class="cell" valign="top" width="50%">Windows and Unix</td>
		///  </tr>
		///  <tr> 
		///    <td class="cell" valign="top" width="50%"><i>Category</i></td>
		///    <td class="cell" valign="top" width="50%">Type/Class Information</td>
		///  </tr>
		/// </table></div></remarks>
		/// <seealso cref="ValType"/> 
		/// <seealso cref="VarType"/> 
		/// <seealso cref="IsArray"/> 
		/// <seealso cref="IsBlock"/> 
		/// <seealso cref="IsChar"/> 
		/// <seealso cref="IsDate"/> 
		/// <seealso cref="IsFloat"/> 
		/// <seealso cref="IsLogic"/> 
		/// <seealso cref="IsMemo"/> 
		/// <seealso cref="IsNil"/> 
		/// <seealso cref="IsNumeric"/> 
		/// <seealso cref="IsPtr"/> 
		/// <seealso cref="IsPtrHandle"/> 
		/// <seealso cref="IsPtrHandle"/> 
		/// <seealso cref="IsPtrHandle"/> 
		/// <seealso cref="IsFunPtr"/> 
		/// <seealso cref="IsStruct"/> 
		/// <seealso cref="IsSymbol"/>
		public static bool IsPtr(__Usual u)
		{
			return u.IsPtr;
		}

		/// <summary>) Copy records of current workarea to a new file in sorted order</summary>
		/// <remarks><div class="tablenoborder"><table cellpadding="4" cellspacing="0" width="100%">
		///  <tr> 
		///    <td class="cell" valign="top" width="50%">
		///      <i>Return Type</i></td>
		///    <td class="cell" valign="top" width="50%">
		///      Logical true (.T.) or false (.F.).</td>
		///  </tr>
		///  <tr> 
		///    <td class="cell" valign="top" width="50%">
		///      <i>Platform</i></td>
		///    <td class="cell" valign="top" width="50%">
		///      Windows and Unix</td>
		///  </tr>
		///  <tr> 
		///    <td class="cell" valign="top" width="50%">
		///      <i>Category</i></td>
		///    <td class="cell" valign="top" width="50%">
		///      File I/O: Copying; Database: Transferring Data</td>
		///  </tr>
		/// </table></div></remarks>
		/// <seealso cref="DBApp"/> 
		/// <seealso cref="__DBFLEDIT"/>  
		/// <seealso cref="DBStruct"/> 
		/// <seealso cref="DBSort"/> 
		/// <seealso cref="DBTotal"/> 
		/// <seealso cref="DBTrans"/> 
		/// <seealso cref="DBUseArea"/>
		[ClipperCallingConvention(new[] { "cFile", "aFields", "uCobFor", "uCobWhile", "nNext", "nRec", "lRest" })]
		public static bool DBSort(params __Usual[] a)
		{
			// Unpacks the positional arguments the same way as DBTotal; missing ones stay
			// default(__Usual).
			__Usual cFile = a != null && a.Length > 0 ? a[0] : default;
			__Usual aFields = a != null && a.Length > 1 ? a[1] : default;
			__Usual uCobFor = a != null && a.Length > 2 ? a[2] : default;
			__Usual uCobWhile = a != null && a.Length > 3 ? a[3] : default;
			__Usual nNext = a != null && a.Length > 4 ? a[4] : default;
			__Usual nRecord = a != null && a.Length > 5 ? a[5] : default;
			__Usual lRest = a != null && a.Length > 6 ? a[6] : default;
			string rddName = "";
			// The starting area is saved so it can be reselected after the target file has been
			// created and closed.
			uint startWa = VODBGetSelect();
			// Without REST the sort scope starts from the top of the source.
			Default(ref lRest, (__Usual)false);
			// Installs a break-raising error block whose previous value is restored at the end and
			// receives any caught error.
			__Usual oldError = (__Usual)__ErrorBlockNoWarning((Codeblock)new Codeblocks.DBSortErrorBlock());
			__Array aStruct;
			_FIELDNAMES fnTarget = default(_FIELDNAMES);
			_FIELDNAMES fnSort = default(_FIELDNAMES);
			uint targetWa = 0u;
			bool bResult = false;
			try
			{
				CompilerServices.EnterBeginSequence();
				try
				{
					// current workarea used ?
					if (!Used())
						throw MakeBreakException(BuildDbCmdError());
					aStruct = DBStruct();
					// The target is created with the source's structure and the source's driver
					// name.
					rddName = VODBRDDName();
					fnTarget = _allocFieldNames(aStruct);
					// fields specified ?
					if (Empty(aFields))
						throw MakeBreakException(BuildArgError((uint)Vulcan.UsualType.ARRAY, 2u));
					// Sort keys come from aFields, while fnTarget covers every field of the
					// structure, so all fields are copied and only the listed ones order the
					// records.
					fnSort = __allocNames((__Array)aFields);
					DBCreate(new __Usual[] {cFile, aStruct, rddName, true});
					// Reselects the source and captures the newly created target area in targetWa.
					VODBSelect(startWa, ref targetWa);
					// The scope arguments go to VODBSort unchanged; the sorting and copying are
					// done there.
					bResult = VODBSort(targetWa, fnTarget, uCobFor, uCobWhile, nNext, nRecord, (bool)lRest, fnSort);
					if (!bResult)
						throw new Error(_VODBErrInfoPtr());
					// Normal-path cleanup mirrors DBTotal: free both name lists, close the target
					// if captured, and reselect the starting area.
					_freeFieldNames(fnTarget);
					_freeFieldNames(fnSort);
					if (targetWa != 0)
					{
						VODBSetSelect((int)targetWa);
						VODBCloseArea();
					}
					VODBSetSelect((int)startWa);
				}
				finally
				{
					CompilerServices.ExitBeginSequence();
				}
			}
			catch (Exception ex)
			{
				// Both name lists are freed, the target closed and the starting area reselected
				// here as well, since the normal-path cleanup was skipped.
				__Usual e = UnwrapCaughtException(ex);
				_freeFieldNames(fnTarget);
				_freeFieldNames(fnSort);
				if (targetWa != 0)
				{
					VODBSetSelect((int)targetWa);
					VODBCloseArea();
				}
				VODBSetSelect((int)startWa);
				((Error)__Usual.ToObject(e)).FuncSym = new __Symbol("DBSORT");
				Eval(oldError, new __Usual[] {(__Usual)e});
			}
			finally
			{
				__ErrorBlockNoWarning((Codeblock)oldError);
			}
			return bResult;
		}

		/// <exclude />
		internal static bool CompareValues(__Usual x, __Usual y)
		{
			// Returns whether x orders before y. Strings compare case-insensitively. For two
			// logicals false orders before true. Across types,
			// numbers and dates come before everything else, strings come before logicals, and
			// logicals come before nothing.
			string lType = "";
			string rType = "";
			lType = ValType(x);
			rType = ValType(y);
			bool bResult = default(bool);
			if (lType == rType)
				if (lType == "C")
					bResult = ((int)__StringCompare(Upper((string)x), Upper((string)y))) < 0;
				else if (lType == "L")
					bResult = !( (bool)x ) && (bool)y;
				else
					bResult = x < y;
			else if (lType == "N" || lType == "D")
				if (rType != "N" && rType != "D")
					bResult = true;
				else
				{
					// Dates become Julian day numbers so they can be compared with numbers.
					// Example: a date compared with the number 2450000 compares its day number
					// with that value.
					if (lType == "D")
						x =(uint) (__VODate)x;
					if (rType == "D")
						y = (uint)(__VODate)y;
					bResult = x < y;
				}
			else if (lType == "C")
			{
				// A string never precedes a number or date; it precedes a logical, and against any
				// other type the default false remains.
				if (rType == "N" || rType == "D")
					bResult = false;
				else if (rType == "L")
					bResult = true;
			}
			else if (lType == "L")
				bResult = false;
			return bResult;
		}

		internal static string _TimeString(DateTime d)
		{
			// Formats with the current SetAMPM setting and AM/PM suffix strings.
			return _TimeString(d.Hour, d.Minute, d.Second, SetAMPM(), GetAMExt(), GetPMExt());
		}

		internal static string _TimeString(int h, int m, int s, bool lAMPM, string cAM, string cPM)
		{
			// Validates each component, formats with the current time separator, and switches to
			// 12-hour notation when lAMPM is set.
			string date = "";
			// Out-of-range hours, minutes or seconds raise an argument error carrying the bad
			// value.
			if (h < 0 || h > 23)
				throw Error.ArgumentError("VULCANRTFUNCS.FUNCTIONS:_TIMESTRING", "h", 1u, SR.GetString("InvalidArgValue"), new __Array(new __Usual[] {h}));
			if (m < 0 || m > 59)
				throw Error.ArgumentError("VULCANRTFUNCS.FUNCTIONS:_TIMESTRING", "m", 2u, SR.GetString("InvalidArgValue"), new __Array(new __Usual[] {m}));
			if (s < 0 || s > 59)
				throw Error.ArgumentError("VULCANRTFUNCS.FUNCTIONS:_TIMESTRING", "s", 3u, SR.GetString("InvalidArgValue"), new __Array(new __Usual[] {s}));
			if (s == 60)
			{
				s = 0;
				m++;
				if (m == 60)
				{
					m = 0;
					h++;
				}
				if (h == 24)
					h = 0;
			}

			// The separator code returned by GetTimeSep is turned into a one-character string with
			// Chr.
			date = Chr(GetTimeSep());
			// AM or PM is decided from the 24-hour value before the hour is rewritten for 12-hour
			// display.
			bool lPM = h >= 12;
			// In 12-hour mode 13 to 23 become 1 to 11, 0 becomes 12, and 12 stays 12 with the PM
			// suffix.
			if (lAMPM)
				if (h > 12)
					h -= 12;
				else if (h == 0)
					h = 12;
			// Each part is padded to two digits, and the suffix is empty in 24-hour mode. Example:
			// 0:05:09 with ':' gives "12:05:09" plus cAM in 12-hour mode and "00:05:09" otherwise.
			return String.Format("{0:00}{3}{1:00}{3}{2:00}{4}", h, m, s, date,!lAMPM ? "" : (!lPM ? cAM : cPM));
		}

		/// <summary>) Determine if parameter is a symbol</summary>
		/// <remarks><div class="tablenoborder"><table cellpadding="4" cellspacing="0" width="100%">
		///  <tr> 
		///    <td class="cell" valign="top" width="50%"><i>Return Type</i></td>
		///    <td class="cell" valign="top" width="50%">Logical true (.T.) or false (.F.).</td>
		///  </tr>
		///  <tr> 
		///    <td class="cell" valign="top" width="50%"><i>Platform</i></td>
		///    <td class="cell" valign="top" width="50%">Windows and Unix</td>
		///  </tr>
		///  <tr> 
		///    <td class="cell" valign="top" width="50%"><i>Category</i></td>
		///    <td class="cell" valign="top" width="50%">Type/Class Information</td>
		///  </tr>
		/// </table></div></remarks>
		/// <seealso cref="ValType"/> 
		/// <seealso cref="VarType"/> 
		/// <seealso cref="IsArray"/> 
		/// <seealso cref="IsBlock"/> 
		/// <seealso cref="IsChar"/> 
		/// <seealso cref="IsDate"/> 
		/// <seealso cref="IsFloat"/> 
		/// <seealso cref="IsLogic"/> 
		/// <seealso cref="IsMemo"/> 
		/// <seealso cref="IsNil"/> 
		/// <seealso cref="IsNumeric"/> 
		/// <seealso cref="IsPtr"/> 
		/// <seealso cref="IsPtrHandle"/> 
		/// <seealso cref="IsPtrHandle"/> 
		/// <seealso cref="IsPtrHandle"/> 
		/// <seealso cref="IsFunPtr"/> 
		/// <seealso cref="IsStruct"/> 
		/// <seealso cref="IsSymbol"/>
		public static bool IsSymbol(__Usual u)
		{
			// Tests the symbol flag of the value.
			return u.IsSymbol;
		}

		/// <exclude />
		[ClipperCallingConvention(new[] { "cFile", "cDelim", "acFields", "cbForCondition", "cbWhileCondition", "nNext", "nRecord", "lRest" })]
		public static bool DBCopyDelim(params __Usual[] a)
		{
			// Unpacks the positional arguments; cDelim is passed unchanged to the DELIM driver
			// when the target is created.
			__Usual cTargetFile = a != null && a.Length > 0 ? a[0] : default;
			__Usual cDelim = a != null && a.Length > 1 ? a[1] : default;
			__Usual acFields = a != null && a.Length > 2 ? a[2] : default;
			__Usual cbForCondition = a != null && a.Length > 3 ? a[3] : default;
			__Usual cbWhileCondition = a != null && a.Length > 4 ? a[4] : default;
			__Usual nNext = a != null && a.Length > 5 ? a[5] : default;
			__Usual nRecord = a != null && a.Length > 6 ? a[6] : default;
			__Usual lRest = a != null && a.Length > 7 ? a[7] : default;
			__Usual oldError;
			__Array aStruct;
			// The global SetAnsi state is saved so it can be restored after the export on both
			// paths.
			bool oldAnsi = SetAnsi();
			// The source area is saved so it can be reselected after the target is created and
			// closed.
			uint dwArea = VODBGetSelect();
			uint dotPos;
			uint targetWa = 0u;
			bool sourceIsAnsi;
			bool bResult = default;
			// Installs a break-raising error block; the previous block is restored at the end and
			// receives any caught error.
			oldError = (__Usual)__ErrorBlockNoWarning((Codeblock)new Codeblocks.DBCopyDelimErrorBlock());
			try
			{
				CompilerServices.EnterBeginSequence();
				try
				{
					// current workarea used ?
					if (!Used())
						throw MakeBreakException(BuildDbCmdError());
					// The export structure comes from __DBFLEDIT applied to the source structure
					// and acFields; an empty result fails as an argument error.
					aStruct = __DBFLEDIT(DBStruct(), (__Array)acFields, null);
					// fields specified ?
					if (Empty(aStruct))
						throw MakeBreakException(BuildArgError((uint)Vulcan.UsualType.ARRAY, 3u));
					if (Empty(cTargetFile))
						throw MakeBreakException(BuildArgError((uint)Vulcan.UsualType.STRING, 1u));
					// At returns 0 when the name has no dot, and only then is ".TXT" appended.
					// Example: "out" becomes "out.TXT", while "out.csv" is kept.
					dotPos = At(".", (string)cTargetFile);
					if (Empty((__Usual)dotPos))
						cTargetFile += (__Usual)".TXT";
					// Whether the source is ANSI (DBI_ISANSI) is read from the source area before the
					// target exists.
					sourceIsAnsi = (bool)DBInfo(new __Usual[] {(int)Vulcan.RDD.DBInfo.DBI_ISANSI});
					// The target uses the DELIM driver with a unique alias derived from the file
					// name, so it cannot clash with an alias that is already open.
					DBCreate(new __Usual[] {cTargetFile, aStruct, "DELIM", true, __UniqueAlias((string)cTargetFile), cDelim});
					// SetAnsi is switched on for the transfer only when the source reported true
					// and it was off globally; the saved value is restored after the catch.
					if (!oldAnsi && sourceIsAnsi)
					{
						SetAnsi(true);
					}
					// Reselects the source and captures the delimited target's area number for
					// DBTrans.
					VODBSelect(dwArea, ref targetWa);
					// DBTrans copies the scoped records from the source into targetWa using the
					// export structure.
					bResult = DBTrans(new __Usual[] {targetWa, aStruct, cbForCondition, cbWhileCondition, nNext, nRecord, lRest});
					VODBSetSelect((int)targetWa);
					// The target is closed and the source reselected before the function returns
					// on the normal path.
					DBCloseArea();
					VODBSetSelect((int)dwArea);
				}
				finally
				{
					CompilerServices.ExitBeginSequence();
				}
			}
			catch (Exception ex)
			{
				__Usual e = UnwrapCaughtException(ex);
				if (targetWa != 0)
				{
					VODBSetSelect((int)targetWa);
					DBCloseArea();
					VODBSetSelect((int)dwArea);
				}
				((Error)__Usual.ToObject(e)).FuncSym = new __Symbol("DBCOPYDELIM");
				Eval(oldError, new __Usual[] {(__Usual)e});
			}
			finally
			{
				__ErrorBlockNoWarning((Codeblock)oldError);
				// Runs after both the normal and the error path, so the caller always gets its
				// original ANSI setting back.
				SetAnsi(oldAnsi);
			}
			return bResult;
		}

		/// <summary> ) Set an environment variable</summary>
		/// <remarks><div class="tablenoborder"><table cellpadding="4" cellspacing="0" width="100%">
		///  <tr> 
		///    <td class="cell" valign="top" width="50%"><i>Return Type</i></td>
		///    <td class="cell" valign="top" width="50%">Logical true (.T.) or false (.F.).</td>
		///  </tr>
		///  <tr> 
		///    <td class="cell" valign="top" width="50%"><i>Platform</i></td>
		///    <td class="cell" valign="top" width="50%">Windows and Unix</td>
		///  </tr>
		///  <tr> 
		///    <td class="cell" valign="top" width="50%"><i>Category</i></td>
		///    <td class="cell" valign="top" width="50%">Operating Environment</td>
		///  </tr>
		/// </table></div></remarks>
		/// <seealso cref="OSName"/>
		/// <seealso cref="GetEnv"/>
		/// <seealso cref="GetEnv"/>
		/// <seealso cref="GetDrive"/>
		/// <seealso cref="OSVersion"/>
		/// <seealso cref="SysDrive"/>
		/// <seealso cref="WinDir"/>
		/// <seealso cref="GetWinDir"/>
		public static bool SetEnv(string cVar, string cValue, bool lAppend)
		{
			// In append mode the new value follows the current one after the system's path separator
			// (';' on Windows, ':' on Unix), and an empty or unset variable just receives
			// cValue.
			string s = "";
			if (lAppend)
			{
				s = GetEnv(cVar);
				if (!string.IsNullOrEmpty(s))
					s += System.IO.Path.PathSeparator;
			}
			else
				s = "";
			s += cValue;
			// SetEnvironmentVariable with two arguments changes the variable for the current
			// process only.
			System.Environment.SetEnvironmentVariable(cVar, s);
			// Success is judged by reading the variable back and comparing it with the value just
			// written.
			return GetEnv(cVar) == s;
		}

		/// <exclude />
		internal static __Array GetMemberNames(Type t)
		{
			// A null type yields an empty array.
			__Array res = new __Array();
			if (t == null)
				return res;
			// Instance fields of every visibility are fetched, but only public ones and protected
			// ones marked with IsVOInstanceAttribute are kept.
			FieldInfo[] fields = t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			int elementCount = fields.Length;
			for (int i = 1; i <= elementCount; i += 1)
			{
				FieldInfo fi = fields[i - 1];
				// AScan returns 0 when the symbol is not yet in the list, which keeps names
				// unique.
				if (fi.IsPublic || (fi.IsFamily && fi.IsDefined(typeof(IsVOInstanceAttribute), false)))
					if (AScan(new __Usual[] {res, (__Symbol)fi.Name}) == 0u)
						AAdd(res, (__Symbol)fi.Name);
			}
			// Public instance properties are appended after the fields; a property that shares a
			// name with a listed field is not added again.
			PropertyInfo[] properties = t.GetProperties(BindingFlags.Public | BindingFlags.Instance);
			elementCount = properties.Length;
			for (int i = 1; i <= elementCount; i += 1)
			{
				PropertyInfo pi = properties[i - 1];
				if (AScan(new __Usual[] {res, (__Symbol)pi.Name}) == 0u)
					AAdd(res, (__Symbol)pi.Name);
			}
			return res;
		}

		/// <summary>
		/// Any break value can be thrown: an Exception is thrown as is, and anything else is
		/// wrapped in VulcanWrappedException.
		/// </summary>
		private static Exception MakeBreakException(__Usual value)
		{
			object breakValue = __Usual.ToObject(value);
			if (!(breakValue is Exception))
				breakValue = new VulcanWrappedException(breakValue);
			return (Exception)breakValue;
		}

		/// <summary>
		/// Reverses MakeBreakException for the catch blocks. A RuntimeWrappedException yields its
		/// wrapped object, a VulcanWrappedException yields the original break value, an Error is
		/// passed through, and any other exception is wrapped into an Error by
		/// Error._WrapRawException.
		/// </summary>
		private static __Usual UnwrapCaughtException(Exception ex)
		{
			object caught = ex is RuntimeWrappedException ? ((RuntimeWrappedException)ex).WrappedException : ex;
			if (caught is VulcanWrappedException)
				caught = ((VulcanWrappedException)caught).value;
			else if (!(caught is Error) && caught is Exception)
				caught = Error._WrapRawException((Exception)caught);
			return new __Usual(caught);
		}
	}

}
