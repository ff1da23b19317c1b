using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using Vulcan;
using Vulcan.RDD;
using Error = Vulcan.Error;

namespace VulcanRTFuncs
{
	using System;
	
	/// <summary>
	/// The Functions class.
	/// </summary>
	public sealed partial class Functions
	{
		/// <summary>
		/// Convert an ANSI (0-255) character code to its corresponding character.
		/// </summary>
		/// <param name="c">Character code.</param>
		/// 
		/// <returns>Character.
		/// </returns>
		public static System.String Chr(System.UInt32 c)
		{
			var str = "";
			var byTmp = (byte)(c & 0xFF);
			if (byTmp <= 0x7F)
				str = Convert.ToChar(byTmp).ToString();
			else
			{
				Encoding ecEncoding;
				if (Vulcan.Runtime.State.Ansi)
					ecEncoding = Encoding.GetEncoding((int)Vulcan.Runtime.State.WinCodePage);
				else
					ecEncoding = Encoding.GetEncoding((int)Vulcan.Runtime.State.DosCodePage);
				var ch = new Char[1];
				var byTemp = new Byte[1];
				var oDecoder = ecEncoding.GetDecoder();
				byTemp[0] = byTmp;
				oDecoder.GetChars(byTemp, 0, 1, ch, 0);
				str = ch[0].ToString();
			}
			return str;
		}
		
		/// <summary>
		/// Get the disk space of the current drive.
		/// </summary>
		/// 
		/// <returns>Disk space in bytes.
		/// </returns>
		public static System.Int64 DiskSpace()
		{
			return Functions.DiskSpace(System.IO.Path.GetPathRoot(System.IO.Directory.GetCurrentDirectory()));
		}
		
		/// <summary>
		/// Get the disk space of a disk drive.
		/// </summary>
		/// <param name="nDrive">Drive index.</param>
		/// 
		/// <returns>Disk space on nDrive in bytes.
		/// </returns>
		/// <remarks>1 means the "A:" drive, 2 means the "B:" drive, etc.</remarks>
		/// <seealso cref='DiskSpace'/>
		public static System.Int64 DiskSpace(System.UInt32 nDrive)
		{
			return Functions.DiskSpace(((System.Char)(((int)'a') + nDrive - 1)).ToString());
		}
		
		/// <summary>
		/// Get the disk space of a disk drive.
		/// </summary>
		/// <param name="cDrive">Drive letter.</param>
		/// 
		/// <returns>Disk space on cDrive in bytes.
		/// </returns>
		public static System.Int64 DiskSpace(System.String cDrive)
		{
			var oDriveInfo = new System.IO.DriveInfo(cDrive);
			
			return oDriveInfo.AvailableFreeSpace;
		}
		
		/// <summary>
		/// Get the size of a file.
		/// </summary>
		/// 
		/// <returns>Size of the file in bytes.
		/// </returns>
		public static System.Int64 FSize64()
		{
			return FileFinder.FSize();
		}
		
		/// <summary>
		/// Create a shallow copy of an array.
		/// </summary>
		/// <param name="a">Array to be cloned.</param>
		/// 
		/// <returns>Clone.
		/// </returns>
		public static Vulcan.__Array ACloneShallow(Vulcan.__Array a)
		{
			return Functions.CopyArray(a, true);
		}
		
		
		/// <summary>
		/// Lock the current record.
		/// </summary>
		/// <param name="_args">Record to be locked.</param>
		/// 
		/// <returns>TRUE if the lock is successful; otherwise, FALSE.
		/// </returns>
		[Vulcan.Internal.ClipperCallingConvention(new string[] { "uRecord" })]
		public static System.Boolean DBRLock(params Vulcan.__Usual[] _args)
		{
			Vulcan.__Usual uRecord = default;
			if ((_args != null) && (_args.Length > 0))
				uRecord = _args[0];
			return Functions.VODBRLock(uRecord);
		}
		
		/// <summary>
		/// Get the number of fields in a work area.
		/// </summary>
		///
		/// <returns>Number of fields.
		/// </returns>
		public static System.UInt32 FCount()
		{
			object pResult = default;
			System.UInt32 nFields = default;
			if ((Vulcan.RDD.RDDBase.CurrentWorkarea != null) &&
					Vulcan.RDD.RDDBase.CurrentWorkarea.Info(Vulcan.RDD.DBInfo.DBI_FCOUNT, ref pResult))
				nFields = Convert.ToUInt32(pResult);
			return nFields;
		}
		
		/// <summary>
		/// Ignore network locking of the FLock() function.
		/// </summary>
		///
		/// <returns>TRUE if the FLock() function is ignoring network locking; otherwise, FALSE.
		/// </returns>
		public static System.Boolean SetHPLock()
		{
			return Vulcan.Runtime.State.HPLocking;
		}
		
		
		/// <summary>
		/// Ignore network locking of the FLock() function.
		/// </summary>
		/// <param name="value">Return FLock() to its normal circumstances.</param>
		/// 
		/// <returns>TRUE if the FLock() function is ignoring network locking; otherwise, FALSE.
		/// </returns>
		public static System.Boolean SetHPLock(System.Boolean value)
		{
			System.Boolean bOldLock = Vulcan.Runtime.State.HPLocking;
			Vulcan.Runtime.State.HPLocking = value;
			return bOldLock;
		}
		
		/// <summary>
		/// Get a description of the default settings of several international parameters.
		/// </summary>
		/// 
		/// <returns>String representing the present international settings.
		/// </returns>
		public static System.String SetInternational()
		{
			return Vulcan.Runtime.State.International;
		}
		
		
		/// <summary>
		/// Set the default international settings.
		/// </summary>
		/// <param name="c">New international settings.</param>
		/// 
		/// <returns>Return the previously set international settings as a string.
		/// </returns>
		public static System.String SetInternational(System.String c)
		{
			System.String c_old = Vulcan.Runtime.State.International;
			
			Vulcan.Runtime.State.International = c;
			return c_old;
		}
		
		/// <summary>
		/// Retrieve a portion of a character string.
		/// </summary>
		/// 
		/// <returns>Substring of a character string or empty string.
		/// <br/>SUBSTR("STRIBOG") returns the string, "STRIBOG".
		/// </returns>
		[Vulcan.Internal.ClipperCallingConvention(new string[] { "c", "nStart", "nLength" })]
		public static System.String SubStr(params Vulcan.__Usual[] _args)
		{
			Vulcan.__Usual c = default;
			Vulcan.__Usual nStart = default;
			Vulcan.__Usual nLength = default;
			if ((_args != null) && (_args.Length > 0)) {
				c = _args[0];
				if (_args.Length > 1) {
					nStart = _args[1];
					if (_args.Length > 2)
						nLength = _args[2];
				}
			}
			if (!c.IsString)
				throw Error.DataTypeError("Substr", "c", 1, new Vulcan.__Array(new Vulcan.__Usual[] { c }));
			if (nStart.IsNil)
				nStart = 1;
			else if (!nStart.IsNumeric)
				throw Error.DataTypeError("Substr", "nStart", 2, new Vulcan.__Array(new Vulcan.__Usual[] { nStart }));
			var nTo = (int)nStart;
			// SubStr() with a length of nil does not default to full length like
			// Left( and Right(; the remainder of the string is returned which is the same as
			// when nLength is less than the string length
			if (nLength == Vulcan.__Usual._NIL)
			{
				var nLen = ((string) c).Length;
				if (nTo < 0)
					nLen = (int)Abs(nTo);
				return (String)__SubStr((string) c, (int) nStart, (int) nLen-(int) nTo+1);
			}
			else if (nLength.IsNumeric)
				return (String)__SubStr((string) c, (int) nStart, (int) nLength);
			else
				throw Error.DataTypeError("Substr", "nLength", 3, new Vulcan.__Array(new Vulcan.__Usual[] { nLength }));
		}
		
		
		/// <summary>
		/// Get the work area number of a relation.
		/// </summary>
		/// <param name="nPos">Relation number (1 for the first relation).
		/// </param>
		/// <returns>The work area number of the related area, or 0.
		/// </returns>
		public static System.UInt32 VODBRSelect(System.UInt32 nPos)
		{
			//! Get the RDD object implementing the API.
			var oRDD = Functions.GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBRSELECT");
			
			if (nPos != 0)
				nPos--;
			
			//! Run RDD method.
			System.UInt32 nOldPos = default;
			if ((oRDD != null))
				oRDD.RelArea(nPos, ref nOldPos);
			
			return nOldPos;
		}
		
		/// <summary>
		/// Convert a binary 16-bit integer to a number.
		/// </summary>
		/// <param name="c">16-bit integer in binary format.</param>
		/// 
		/// <returns>Integer represented by the 16-bit string expression in c.
		/// </returns>
		public static System.Int16 Bin2I(System.String c)
		{
			if (c.Length >= 2)
			{
				var c2 = new byte[2];
				c2[0] = (byte)(((byte)c[0]) & 0xff);
				c2[1] = (byte)(((byte)c[1]) & 0xff);
				return BitConverter.ToInt16(c2, 0);
			}
			return 0;
		}
		
        public static unsafe String FReadLine2(void* pHandle, UInt32 dwCount) => FReadLine(pHandle, dwCount);

        /// <summary>
		/// Evaluate a code block expression.
		/// </summary>
		/// <param name="uBlock">A Vulcan.Codeblock object.</param>
		/// <param name="uCobFor">A VO/Vulcan.Codeblock object.</param>
		/// <param name="uCobWhile">A VO/Vulcan.Codeblock object.</param>
		/// <param name="nNext">Number of next entries to perform.</param>
		/// <param name="nRecNo">Table record number.</param>
		/// <param name="lRest">TRUE if the rest of the records should be processed, 
		/// otherwise FALSE.</param>
		/// 
		/// <returns>TRUE if operation succeeds, otherwise FALSE.
		/// </returns>
		public static System.Boolean VODBEval(Vulcan.__Usual uBlock, Vulcan.__Usual uCobFor, Vulcan.__Usual uCobWhile, Vulcan.__Usual nNext, Vulcan.__Usual nRecNo, System.Boolean lRest)
		{
			if (!uBlock.IsCodeBlock)
				throw Error.ArgumentError("VULCANRTFUNCS.FUNCTIONS:VODBEVAL", "uBlock", 1, new Vulcan.__Array(new Vulcan.__Usual[] { uBlock }));
			if (!(uCobFor.IsCodeBlock || uCobFor.IsNil))
				throw Error.ArgumentError("VULCANRTFUNCS.FUNCTIONS:VODBEVAL", "uCobFor", 2, new Vulcan.__Array(new Vulcan.__Usual[] { uCobFor }));
			if (!(uCobWhile.IsCodeBlock || uCobWhile.IsNil))
				throw Error.ArgumentError("VULCANRTFUNCS.FUNCTIONS:VODBEVAL", "uCobWhile", 3, new Vulcan.__Array(new Vulcan.__Usual[] { uCobWhile }));
			if (!(nRecNo.IsNumeric || nRecNo.IsNil))
				throw Error.ArgumentError("VULCANRTFUNCS.FUNCTIONS:VODBEVAL", "nRecNo", 5, new Vulcan.__Array(new Vulcan.__Usual[] { nRecNo }));
			if (!(nNext.IsNumeric || nNext.IsNil))
				throw Error.ArgumentError("VULCANRTFUNCS.FUNCTIONS:VODBEVAL", "nNext", 4, new Vulcan.__Array(new Vulcan.__Usual[] { nNext }));
			
			//! Get the RDD object implementing the API.
			var oRDD = Functions.GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBEVAL");
			
			System.Boolean bEval = default;
			if ((oRDD != null))
			{
				var dbEval = new DBEVALINFO();
				
				dbEval.itmBlock = Functions.AsCodeBlock(uBlock);
				dbEval.dbsci.itmCobFor = Functions.AsCodeBlock(uCobFor);
				dbEval.dbsci.itmCobWhile = Functions.AsCodeBlock(uCobWhile);
				dbEval.dbsci.lNext = ((!nNext.IsNil)?((Int32) nNext):0);
				dbEval.dbsci.itmRecID = Vulcan.__Usual.ToObject(nRecNo);
				dbEval.dbsci.fRest = lRest;
				
				//! Run RDD method.
				bEval = oRDD.DbEval(dbEval);
			}
			
			return bEval;
		}
		
		/// <summary>
		/// Recall a previously deleted record.
		/// </summary>
		/// 
		/// <returns>TRUE if record is recalled, otherwise FALSE.
		/// </returns>
		public static System.Boolean VODBRecall()
		{
			var oRDD = Functions.GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBRECALL");
			
			System.Boolean bRes = default;
			if ((oRDD != null))
				lock (oRDD)
					bRes = oRDD.Recall();
			return bRes;
		}
		
		/// <summary>
		/// Unlock a table or record that was locked by a multiuser operation.
		/// </summary>
		///
		/// <returns>TRUE if unlocking was successful; otherwise FALSE.
		/// </returns>
		public static System.Boolean DBUnlock()
		{
			var lResult = Functions.VODBUnlock(Vulcan.__Usual._NIL);
			if (!lResult)
				lResult = (System.Boolean) Functions.DoError("DBUNLOCK");
			return lResult;
		}
		
		/// <summary>
		/// Open a file. Not supported.
		/// </summary>
		/// <param name="cFile">Filename string.</param>
		/// <param name="dwMode">Access mode.</param>
		/// <param name="cPath">Path string.</param>
		///
		/// <returns>Always -1.
		/// </returns>
		[System.Obsolete("'FxOpen()' is not currently supported", true)]
		public static unsafe void * FxOpen(System.String cFile, System.UInt32 dwMode, System.String cPath)
		{
			return (void*) new System.IntPtr(- 1);
		}
		
		/// <summary>
		/// Cut a specified number of characters starting from the left of a character
		/// string.
		/// </summary>
		/// <param name="c">Input string.</param>
		/// <param name="nLength">Length of the string to be returned.
		/// </param>
		/// 
		/// <returns>Substring of c.
		/// </returns>
		/// <remarks>For example, LEFT("async", 2) returns "as", while LEFT("async", 0) returns "".
		/// If nLength is longer than the string, the entire string c is returned.</remarks>
		public static System.String Left(System.String c, System.UInt32 nLength)
		{
			if (nLength < c.Length)
			{
				return c.Substring(0, (int) nLength);
			}
			return c;
		}
		
		/// <summary>
		/// Convert a Float value to a string.
		/// </summary>
		/// <param name="nNumber">A value of the float type number.</param>
		/// <param name="nLength">Number of characters in the returned string.</param>
		/// <param name="nDecimals">Number of decimal places that the number will be rounded to.</param>
		/// 
		/// <returns>Returns a PSZ containing the string representation of the number.
		/// </returns>
		public static Vulcan.PszPointer StrFloat(Vulcan.__VOFloat nNumber, System.UInt32 nLength, System.UInt32 nDecimals)
		{
			return Functions.ToScratchPsz(Functions.Str3(nNumber, nLength, nDecimals));
		}
		
		/// <summary>
		/// Retrieve the field value of the record in another work area.
		/// </summary>
		/// <param name="wa">Unsigned integer which represents the target work area.</param>
		/// <param name="symField">Name of the field.</param>
		/// 
		/// <returns>Value of the field.
		/// </returns>
		/// <remarks>The function allows reading a field value from a record in a 
		/// specified, non-current work area.
		/// </remarks>
		public static Vulcan.__Usual FieldGetArea(System.UInt32 wa, Vulcan.__Symbol symField)
		{
			var nSelect = Functions.VODBGetSelect();
			var nPosition = (System.UInt32) 0;
			Vulcan.__Array aArgs;
			Vulcan.__Usual retValue;
			try
			{
				Functions.VODBSetSelect((Int32) wa);
				
				nPosition = Functions.FieldPosSym(symField);
				if (nPosition == 0)
				{
					Functions.VODBSetSelect((Int32) nSelect);
					aArgs = new Vulcan.__Array(new Vulcan.__Usual[] { symField });
					throw Error.VODBError(EG_ARG, (uint)Vulcan.Runtime.SubCodes.EDB_WRONGFIELDNAME, aArgs);
				}
				
				retValue = Functions.FieldGet(nPosition);
			}
			finally
			{
				Functions.VODBSetSelect((Int32) nSelect);
			}
			return retValue;
		}
		
		/// <summary>
		/// Test for non-NIL status of values passed to a Vulcan application from a C or
		/// OLE call.
		/// </summary>
		/// <param name="u">Value.</param>
		/// 
		/// <returns>Always FALSE.
		/// </returns>
		[System.Obsolete("'IsOldSpace()' is not supported and always returns FALSE")]
		public static System.Boolean IsOldSpace(Vulcan.__Usual u)
		{
			return false;
		}
		
		/// <summary>
		/// Print an array.
		/// </summary>
		/// <param name="_args">Array to show and name to show as name of the array.</param>
		/// 
		/// <returns>Length of aTest as returned by Alen().
		/// </returns>
		[Vulcan.Internal.ClipperCallingConvention(new string[] { "aTest", "cName" })]
		public static System.UInt32 ShowArray(params Vulcan.__Usual[] _args)
		{
			Vulcan.__Usual aTest = default, cName = default;
			if ((_args != null) && (_args.Length > 0))
			{
				aTest = _args[0];
				if (_args.Length > 1)
					cName = _args[1];
			}
			var cLong = "";
			var cNextName = "";
			if (cName == Vulcan.__Usual._NIL)
				cName = "a";
			var nLen = Functions.ALen((Vulcan.__Array) aTest);
			for (System.UInt32 i = 1; i <= nLen; i++)
			{
				cLong = (String)(cName + "[" + Functions.NTrim(i) + "]");
				// use a temp object otherwise we do the element access twice
				var oTemp = ((Vulcan.__Array) aTest).__GetElement((int) i - 1);
				var nType = Functions.UsualType(oTemp);
				if (nType == (uint)Vulcan.UsualType.ARRAY)
					cNextName = cLong;
				cLong += " = ";
				cLong += Functions.AsString(oTemp);
				cLong += " (";
				cLong += Functions.ValType(oTemp);
				cLong += ")";
				Functions.QOut(cLong);
				if (nType == (uint)Vulcan.UsualType.ARRAY)
					Functions.ShowArray(oTemp, cNextName);
			}
			return nLen;
		}
		
		/// <summary>
		/// Convert a numeric value to an unsigned integer.
		/// </summary>
		/// <param name="u">Number to convert.</param>
		/// 
		/// <returns>Unsigned integer.
		/// </returns>
		public static System.UInt32 ToWord(Vulcan.__Usual u)
		{
			return (System.UInt32) u;
		}
		
		
		/// <summary>
		/// Converts an international string to null terminated ANSI string.
		/// </summary>
		/// <param name="s">Double-byte string.</param>
		/// 
		/// <returns>Null terminated ANSI string.
		/// </returns>
		[System.Obsolete("DynToOldSpaceString() is not supported (System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi() may be a possible alternative)", true)]
		public static unsafe System.String DynToOldSpaceString(System.String s)
		{
			return null;
		}
		
		
		/// <summary>
		/// Get the default primary file extension.
		/// </summary>
		/// 
		/// <returns>Default primary file extension.
		/// </returns>
		public static System.String GetPMExt()
		{
			return Vulcan.Runtime.State.PMExt;
		}
		
		/// <summary>
		/// Get the line number of the first occurrence of a string in another string.
		/// </summary>
		/// <param name="cSearch">Character string to find.</param>
		/// <param name="cTarget">Character string to search.</param>
		/// 
		/// <returns>Number of lines before the position of cSearch.
		/// </returns>
		public static System.UInt32 AtLine(System.String cSearch, System.String cTarget)
		{
			var nOccurs = Functions.At(cSearch, cTarget);
			if (nOccurs == 0)
				return 0;
			return Math.Max(1u, Functions.MemLines(Functions.Left(cTarget, nOccurs - 1)));
		}
		
		/// <summary>
		/// Select a work area by a symbol alias name.
		/// </summary>
		/// <param name="symAlias">Alias reference.</param>
		///
		/// <returns>Work area number of the alias, zero if the alias was not found, or the current work area number if no alias was specified.
		/// </returns>
		public static System.UInt32 VODBSymSelect(Vulcan.__Symbol symAlias)
		{
			System.UInt32 nResult;
			if (symAlias == 0u)
				nResult = Vulcan.Runtime.State.CurrentWorkarea;
			else
			{
				nResult = Functions.AliasToWorkarea((string) symAlias);
				if (nResult != 0)
					Functions.VODBSetSelect((Int32) nResult);
			}
			return nResult;
		}
		
		/// <summary>
		/// Check if an alias is in use.
		/// </summary>
		/// <param name="cAlias">Alias to check.</param>
		/// 
		/// <returns>FALSE if the alias is in use, otherwise TRUE.
		/// </returns>
		internal static System.Boolean IsAliasFree(System.String cAlias)
		{
			return (0 == Functions.AliasToWorkarea(cAlias));
		}
		
		/// <summary>
		/// Commit pending transactions in all open tables.
		/// </summary>
		///
		/// <returns>TRUE if the changes were successful, FALSE if the commit action failed.
		/// </returns>
		public static System.Boolean DBCommitAll()
		{
			return Functions.VODBCommitAll();
		}
		
		/// <summary>
		/// Point to the first logically occurring record in the current table file.
		/// </summary>
		///
		/// <returns>TRUE if successful; otherwise FALSE.
		/// </returns>
		public static System.Boolean DBGoTop()
		{
			var lResult = Functions.VODBGoTop();
			if (!lResult)
				lResult = (System.Boolean) Functions.DoError("DBGOTOP");
			return lResult;
		}
		
		/// <summary>
		/// Return the handle of the current module.
		/// </summary>
		///
		/// <returns>The HANDLE of the current module.
		/// </returns>
		public static unsafe void * GetNatDllHandle()
		{
			return (void*) Marshal.GetHINSTANCE(typeof(Error).Module);
		}
		
		/// <summary>
		/// Get the number of occurrences of a substring in a character string, beginning
		/// from a character position.
		/// </summary>
		/// <param name="cSearch">Substring to find.</param>
		/// <param name="cTarget">String to be searched.</param>
		/// <param name="nOffSet">The index position to start from. 0 means from the beginning.</param>
		/// 
		/// <returns>Occurrences of cSearch in cTarget, if nOffSet is within cTarget. 0, otherwise.
		/// </returns>
		public static System.UInt32 Occurs3(System.String cSearch, System.String cTarget, System.UInt32 nOffSet)
		{
			if (String.IsNullOrEmpty(cSearch) || String.IsNullOrEmpty(cTarget))
				return 0;
			if (nOffSet != 0)
				nOffSet--;
			System.UInt32 nTimes = 0;
			if (nOffSet < cTarget.Length)
			{
				while (true)
				{
					var nFound = cTarget.IndexOf(cSearch, (Int32) nOffSet, StringComparison.Ordinal);
					if (nFound < 0)
						break;
					nTimes++;
					nOffSet = (UInt32) nFound + (UInt32) cSearch.Length;
				}
			}
			return nTimes;
		}
		
		/// <summary>
		/// Convert red, green and blue values into a color value.
		/// </summary>
		/// <param name="red">Red value (between 0 and 255).</param>
		/// <param name="green">Green value (between 0 and 255).</param>
		/// <param name="blue">Blue value (between 0 and 255).</param>
		/// 
		/// <returns>Returns an integer value that holds the RGB values.
		/// </returns>
		public static System.Int32 RGB(System.Byte red, System.Byte green, System.Byte blue)
		{
			return blue << 0x10 | green << 8 | red;							  
		}
		
		/// <summary>
		/// Return the error block. If there is no error block, default is used.
		/// </summary>
		/// 
		/// <returns>The current error block.
		/// </returns>
		internal static Vulcan.Codeblock __ErrorBlockNoWarning()
		{
			if (Functions.ActiveMacro == null)
				Functions.ActiveMacro = new Codeblocks.DefaultErrorBlock();
			return Functions.ActiveMacro;
		}
		
		/// <summary>
		/// Set the new error block and return the old one.
		/// </summary>
		/// <param name="cbNew">The new error block.</param>
		///  
		/// <returns>The current error block.
		/// </returns>
		internal static Vulcan.Codeblock __ErrorBlockNoWarning(Vulcan.Codeblock cbNew)
		{
			Vulcan.Codeblock cbRet = Functions.__ErrorBlockNoWarning();
			Functions.ActiveMacro = cbNew;
			return cbRet;
		}
		
		/// <summary>
		/// Send a message to an object.
		/// </summary>
		/// <param name="o">Receiver.</param>
		/// <param name="cName">Message.</param>
		/// <param name="args">Parameters for the message.</param>
		///  
		/// <returns>Return value of method call.
		/// </returns>
		public static Vulcan.__Usual _SendClassParams(object o, System.String cName, Vulcan.__Array args)
		{
			var size = args.Count;
			var paramlist = new Vulcan.__Usual[size];
			for (var index = 1; index <= size; index += 1)
				paramlist[(index) - 1] = args.__GetElement((index) - 1);
			return Functions.__Send(o, cName, paramlist);
		}
		
		/// <summary>
		/// Point to the last logically occurring record in the current table file.
		/// </summary>
		///
		/// <returns>TRUE if successful; otherwise FALSE.
		/// </returns>
		public static System.Boolean DBGoBottom()
		{
			var lResult = Functions.VODBGoBottom();
			if (!lResult)
				lResult = (System.Boolean) Functions.DoError("DBGOBOTTOM");
			return lResult;
		}
		
		/// <summary>
		/// Name of the default RDD for the application.
		/// </summary>
		/// <param name="_args">New default RDD.</param>
		/// 
		/// <returns>Name of the current default RDD.
		/// </returns>
		[Vulcan.Internal.ClipperCallingConvention(new string[] { "cDriver" })]
		public static System.String RDDSetDefault(params Vulcan.__Usual[] _args)
		{
			Vulcan.__Usual cDriver = default;
			if ((_args != null) && (_args.Length > 0))
				cDriver = _args[0];
			if (!IsString(cDriver))
				cDriver = Vulcan.__Usual._NIL;
			else if (cDriver == ""
					|| Empty((string) Trim((string) cDriver)))
				cDriver = Vulcan.__Usual._NIL;
			return (String)RDDInfo(102, cDriver);
		}
		
		/// <summary>
		/// Advance the pointer passed to _Send() to point to the next parameter.
		/// </summary>
		/// <param name="pptrStart">Pointer to a pointer to the memory containing the Arg pointer linked list.</param>
		/// <param name="ptrFirst">Pointer to the so-far-most-recent arg pointed to by the Arg list.</param>
		/// <param name="dwTypeFirst">Type of the first parameter.</param>
		/// <param name="dwType">Expected type of next parameter.</param>
		/// 
		/// <returns>Always NIL.
		/// </returns>
		[System.Obsolete("'_GetFirstParam()' is not supported", true)]
		public static unsafe Vulcan.__Usual _GetFirstParam(ref void * pptrStart, void * ptrFirst, System.UInt32 dwTypeFirst, System.UInt32 dwType)
		{
			return Vulcan.__Usual._NIL;
		}
		
		/// <summary>
		/// Evaluate all elements of an array.
		/// </summary>
		/// <param name="aArray">An array.</param>
		/// <param name="cbBlock">A code block.</param>
		/// 
		/// <returns>The evaluated array.
		/// </returns>
		public static Vulcan.__Array AEval(Vulcan.__Array aArray, Vulcan.Codeblock cbBlock)
		{
			if (aArray == null)
				return aArray;
			if (cbBlock == null)
				throw Error.NullArgumentError("VULCANRTFUNCS.FUNCTIONS:AEVAL", "cbBlock", 2);
			return Functions._AEvalHelper(aArray, cbBlock, 1, aArray.Length, false, false);
		}
		
		/// <summary>
		/// Evaluate elements of an array, starting with a specified index and continuing to
		/// the end of the array.
		/// </summary>
		/// <param name="aArray">An array.</param>
		/// <param name="cbBlock">A code block.</param>
		/// <param name="nStart">Starting index for evaluation.</param>
		/// 
		/// <returns>The evaluated array.
		/// </returns>
		public static Vulcan.__Array AEval(Vulcan.__Array aArray, Vulcan.Codeblock cbBlock, System.Int32 nStart)
		{
			if (aArray == null)
				return aArray;
			if (cbBlock == null)
				throw Error.NullArgumentError("VULCANRTFUNCS.FUNCTIONS:AEVAL", "cbBlock", 2);
			return Functions._AEvalHelper(aArray, cbBlock, nStart, aArray.Length, false, false);
		}
		
		/// <summary>
		/// Evaluate elements of an array.
		/// </summary>
		/// <param name="aArray">An array.</param>
		/// <param name="cbBlock">A code block.</param>
		/// <param name="nStart">Starting index for evaluation.</param>
		/// <param name="nCount">Number of elements to evaluate.</param>
		/// 
		/// <returns>The evaluated array.
		/// </returns>
		public static Vulcan.__Array AEval(Vulcan.__Array aArray, Vulcan.Codeblock cbBlock, Vulcan.__Usual nStart, Vulcan.__Usual nCount)
		{
			if (aArray == null)
				return aArray;
			if (cbBlock == null)
				throw Error.NullArgumentError("VULCANRTFUNCS.FUNCTIONS:AEVAL", "cbBlock", 2);
			System.Int32 pnStart = default, pnCount = default;
			Functions._xEvalCheckArgs(aArray.Length, nStart, nCount, ref pnStart, ref pnCount);
			return Functions._AEvalHelper(aArray, cbBlock, pnStart, pnCount, false, false);
		}
		
		/// <summary>
		/// Evaluate a range of array elements.
		/// </summary>
		/// <param name="aArray">An array.</param>
		/// <param name="cbBlock">A code block.</param>
		/// <param name="nStart">Starting index for evaluation.</param>
		/// <param name="nCount">Number of elements to evaluate.</param>
		/// 
		/// <returns>The evaluated array.
		/// </returns>
		public static Vulcan.__Array AEval(Vulcan.__Array aArray, Vulcan.Codeblock cbBlock, System.Int32 nStart, System.Int32 nCount)
		{
			if (aArray == null)
				return aArray;
			if (cbBlock == null)
				throw Error.NullArgumentError("VULCANRTFUNCS.FUNCTIONS:AEVAL", "cbBlock", 2);
			return Functions._AEvalHelper(aArray, cbBlock, nStart, nCount, false, false);
		}
		
		/// <summary>
		/// Return the text for a runtime error message ID.
		/// </summary>
		/// <param name="uiMsg">The message ID.</param>
		/// 
		/// <returns>The message text.
		/// </returns>
		public static System.String ErrString(System.UInt32 uiMsg)
		{
			var resName = "";
			if ((int)uiMsg > 59)
			{
				resName = "RT_MSG_ERR_UNKNOWN";
			}
			else
			{
				resName = "RT_MSG_ERR_" + uiMsg.ToString();
			}
			return SR.GetString(resName);
		}
		
		/// <summary>
		/// Get the default MODULE file extension.
		/// </summary>
		///  
		/// <returns>Default MODULE file extension.
		/// </returns>
		public static System.String GetAMExt()
		{
			return Vulcan.Runtime.State.AMExt;
		}
		
		
		/// <summary>
		/// Remove object from collection.
		/// </summary>
		/// <param name="o">The object.</param>
		[System.Obsolete("'UnregisterKid()' is not supported", true)]
		public static void UnRegisterKid(object o)
		{
		}
		
		/// <summary>
		/// Check if a character is an alphabetic character.
		/// </summary>
		/// <param name="c">Check the first character of this string to determine if it represent a 
		/// character in the alphabetic.</param>
		/// 
		/// <returns>TRUE if the first character of c is an alphabetic one; 
		/// otherwise, FALSE
		/// </returns>
		public static System.Boolean IsAlpha(System.String c)
		{
			System.Boolean lResult = default;
			if (!String.IsNullOrEmpty(c))
				lResult = Char.IsLetter(c, 0);
			return lResult;
		}
		
		/// <summary>
		/// Check if a character is an alphabetic character.
		/// </summary>
		/// <param name="c">Check the first character of this PSZ to determine if it represent a character in
		/// the alphabetic.</param>
		/// 
		/// <returns>TRUE if the first character of c is an alphabetic one; otherwise, FALSE.
		/// </returns>
		public static System.Boolean IsAlpha(Vulcan.PszPointer c)
		{
			System.Boolean lResult = default;
			if (c != new Vulcan.PszPointer((string) null))
				lResult = Char.IsLetter((char) c[0]);
			return lResult;
		}
		
		/// <summary>
		/// Check pointer to a memory block.
		/// </summary>
		/// <param name="p">Memory block pointer.</param>
		/// <param name="wBytes">Size of pointer.</param>
		/// 
		/// <returns>TRUE, if s is a valid pointer; otherwise, FALSE.
		/// </returns>
		[System.CLSCompliant(false)]
		public static unsafe System.Boolean MemCheckPtr(void * p, System.UInt32 wBytes)
		{
			var isOk = false;
			MemBlockStart* pPtrBackup = default;
			try
			{
				if (Functions.GetMemBlockStart(p, ref pPtrBackup))
					if ((*pPtrBackup).dwSize == wBytes)
						isOk = true;
			}
			catch
			{
				isOk = false;
			}
			return isOk;
		}
		
		/// <summary>
		/// Show an error dialog.
		/// </summary>
		/// <param name="e">An exception.</param>
		/// 
		/// <returns>Return value of ShowDialog().
		/// </returns>
		public static System.Windows.Forms.DialogResult ErrorDialog(System.Exception e)
		{
			var ed = new Vulcan.ErrorDialog(e);
			return ed.ShowDialog();
		}
		
		/// <summary>
		/// Show an error dialog.
		/// </summary>
		/// <param name="txt">The error title.</param>
		/// 
		/// <returns>Return value of ShowDialog().
		/// </returns>
		public static System.Windows.Forms.DialogResult ErrorDialog(System.String txt)
		{
			var ed = new Vulcan.ErrorDialog(txt);
			return ed.ShowDialog();
		}
		
		/// <summary>
		/// Clear relations.
		/// </summary>
		///
		/// <returns>TRUE if operation succeeds, otherwise FALSE.
		/// </returns>
		public static System.Boolean VODBClearRelation()
		{
			var oRDD = Functions.GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBCLEARRELATION");
			
			System.Boolean lRelation = default;
			if ((oRDD != null))
				lRelation = oRDD.ClearRel();
			return lRelation;
		}
		
		/// <summary>
		/// Get the value of an instance variable of an object from the context of the
		/// object's class.
		/// </summary>
		/// <param name="oObject">Object.</param>
		/// <param name="sInstanceVar">Instance-variable name (unformatted).</param>
		/// 
		/// <returns>Instance variable value.
		/// </returns>
		public static Vulcan.__Usual IVarGetSelf(System.Object oObject, System.String sInstanceVar)
		{
			if (oObject == null)
				throw Error.NullArgumentError("VULCANRTFUNCS.FUNCTIONS:IVARGETSELF", "oObject", 1);
			if (String.IsNullOrEmpty(sInstanceVar))
				throw Error.NullArgumentError("VULCANRTFUNCS.FUNCTIONS:IVARGETSELF", "sInstanceVar", 2);
			return Functions.GetInstanceVariable(oObject, sInstanceVar, true);
		}
		
		/// <summary>
		/// Create a double word value from a low and a high word.
		/// </summary>
		/// <param name="wLow">The low word.</param>
		/// <param name="wHigh">The high word.</param>
		/// 
		/// <returns>The double word value.
		/// </returns>
		public static System.UInt32 MakeDWord(System.UInt16 wLow, System.UInt16 wHigh)
		{
			return (UInt32) (wHigh << 0x10 | wLow);
		}
		
		/// <summary>
		/// Search for the last occurrence of a substring in a target string.
		/// </summary>
		/// <param name="cSearch">String to find.</param>
		/// <param name="cTarget">Target string to be searched.</param>
		/// 
		/// <returns>Last position of the substring if cSearch is a substring of cTarget; otherwise, 0.
		/// </returns>
		public static System.UInt32 RAt2(System.String cSearch, System.String cTarget)
		{
			return Functions.RAt(cSearch, cTarget);
		}


        /// <summary>
        /// Make a complete copy of a String.
        /// </summary>
        /// <param name="c">A string to be cloned.</param>
        /// <returns>A deep copy of the string.
        /// </returns>
        public static System.String SClone(System.String c)
        {
            return System.String.Copy(c);
        }

        /// <summary>
        /// Return the last line number that contains a specified string.
        /// </summary>
        /// <param name="cSearch">The string to search for.</param>
        /// <param name="cTarget">The string to evaluate containing, possibly, cSearch and carriage-return/linefeed combinations.</param>
        /// 
        /// <returns>The line number of the last occurrence of cSearch in cTarget.
        /// </returns>
        public static System.UInt32 RAtLine2(System.String cSearch, System.String cTarget)
        {
            return Functions.RAtLine(cSearch, cTarget);
        }

        /// <summary>
        /// Test if memory check is on.
        /// </summary>
        /// 
        /// <returns>FALSE.
        /// </returns>
        [System.Obsolete("'InCollect()' is not supported and always returns FALSE")]
        public static System.Boolean InCollect()
        {
            return false;
        }

        /// <summary>
        /// Convert a string of bytes to a word (UInt16) type.
        /// </summary>
        /// <param name="c">A string of bytes.</param>
        /// 
        /// <returns>Word contained in the leftmost two characters of c.
        /// </returns>
        /// <remarks>If c is shorter than two characters, Bin2W() returns 0.</remarks>
        public static System.UInt16 Bin2W(System.String c)
        {
            return (UInt16) Functions.Bin2I(c);
        }

        /// <summary>
        /// Remove records from a table that have previously been marked for deletion.
        /// </summary>
        ///
        /// <returns>TRUE if successful; otherwise FALSE.
        /// </returns>
        public static System.Boolean DBPack()
        {
            var result = Functions.VODBPack();
            if (!result)
                result = (System.Boolean) Functions.DoError("DBPACK");
            return result;
        }

        /// <summary>
        /// Retrieve the elapsed time since Windows started from the system timer.
        /// </summary>
        /// 
        /// <returns>The elapsed milliseconds since Windows started, multiplied by 10.
        /// </returns>
        public static System.UInt32 GetTickCountLow()
        {
            return (UInt32) (System.Environment.TickCount * 10);
        }

        /// <summary>
        /// Enable or disable scientific notation.
        /// </summary>
        /// <param name="l">TRUE enables scientific notation; FALSE disables it.</param>
        /// 
        /// <returns>Return the last setting of scientific notation (before this call).
        /// </returns>
        public static System.Boolean SetScience(System.Boolean l)
        {
            var oldScience = Vulcan.Runtime.State.Science;
            Vulcan.Runtime.State.Science = l;
            return oldScience;
        }

        /// <summary>
        /// Return the enablement status of scientific notation.
        /// </summary>
        /// 
        /// <returns>TRUE enables scientific notation; FALSE disables it.
        /// </returns>
        public static System.Boolean SetScience()
        {
            return Vulcan.Runtime.State.Science;
        }

        /// <summary>
        /// Return the element number in an array with a given value.
        /// </summary>
        /// <param name="a">An array.</param>
        /// <param name="x">A value.</param>
        /// <param name="nStart">The index to begin the search at.</param>
        /// <param name="nCount">The number of values to search.</param>
        /// <param name="nSize">The index to end the search at.</param>
        /// 
        /// <returns>Index of x in the array, starting at nStart, and examining at most nCount
        /// elements, or 0 if it was not found.
        /// </returns>
        internal static System.UInt32 FindInArray(Vulcan.__Array a, Vulcan.__Usual x, System.UInt32 nStart, System.UInt32 nCount, System.UInt32 nSize)
        {
            System.UInt32 nFound = default;
            if (nStart < nSize)
            {
                for (var nIndex = nStart; nIndex <= nSize; nIndex += 1)
                {
                    if (nCount != 0)
                    {
                        var oTmp = a.__GetElement((int) nIndex - 1);
                        if (Vulcan.__Usual.__InexactEquals(oTmp, x))
                        {
                            nFound = nIndex;
                            break;
                        }
                        else
                            nCount = nCount - 1;
                    }
                    else
                        break;
                }
            }
            else
            {
                for (var nIndex = nStart; nIndex >= nSize; nIndex--)
                {
                    if (nCount != 0)
                    {
                        var oTmp = a.__GetElement((int) nIndex - 1);
                        if (Vulcan.__Usual.__InexactEquals(oTmp, x))
                        {
                            nFound = nIndex;
                            break;
                        }
                        else
                            nCount = nCount - 1;
                    }
                    else
                        break;
                }
            }
            return nFound;
        }

        /// <summary>
        /// Convert a type number to a string.
        /// </summary>
        /// <param name="nType">Type number.</param>
        /// 
        /// <returns>The string representation of the specified type number.
        /// </returns>
        public static System.String TypeString(System.UInt32 nType)
        {
            var sType = "";

            if (nType == 0)
                sType = "NIL";
            else if (nType == 1)
                sType = "LONGINT";
            else if (nType == 2)
                sType = "DATE";
            else if (nType == 3)
                sType = "NUMERIC";
            else if (nType == 4)
                sType = "FIXED";
            else if (nType == 5)
                sType = "ARRAY";
            else if (nType == 6)
                sType = "OBJECT";
            else if (nType == 7)
                sType = "STRING";
            else if (nType == 8)
                sType = "LOGIC";
            else if (nType == 9)
                sType = "CODEBLOCK";
            else if (nType == 10)
                sType = "SYMBOL";
            else if (nType == 11)
                sType = "BYTE";
            else if (nType == 12)
                sType = "SHORTINT";
            else if (nType == 13)
                sType = "WORD";
            else if (nType == 14)
                sType = "DWORD";
            else if (nType == 15)
                sType = "REAL4";
            else if (nType == 16)
                sType = "REAL8";
            else if(nType == 17)
                sType = "PSZ";
            else if (nType == 18)
                sType = "PTR";
            else if (nType == 19)
                sType = "USUAL";
            else if (nType == 20)
                sType = "UNKNOWN";
            else if (nType == 21)
                sType = "@";
            else if (nType == 22)
                sType = "CLASSOBJECT";
            else
                sType = "UNKNOWN";
            return sType;
        }

        /// <summary>
        /// Compute the absolute value of a numeric value.
        /// </summary>
        /// <param name="u">A numeric value.</param>
        /// 
        /// <returns>Absolute value of u.
        /// </returns>
        /// 
        /// <remarks>
        /// <para>The return value is the same type as u.
        /// </para>
        /// </remarks>
        public static Vulcan.__Usual Abs(Vulcan.__Usual u)
        {
            Vulcan.__Usual result;
            var utType = u.UsualType;
            if (utType == Vulcan.UsualType.INT64)
                result = Math.Abs((System.Int64) u);
            else if (utType == Vulcan.UsualType.INT)
                result = Math.Abs((System.Int32) u);
            else if (utType == Vulcan.UsualType.FLOAT)
                result = Functions.AbsFloat((Vulcan.__VOFloat) u);
            else
                throw Error.ArgumentError("VULCANRTFUNCS.FUNCTIONS:ABS", "u", 1, SR.GetString("ArgNotNumeric"), new Vulcan.__Array(new Vulcan.__Usual[] { u }));
            return result;
        }

        /// <summary>
        /// Convert an 8-byte, binary floating-point number to a real number (Float).
        /// </summary>
        /// <param name="c">A string of at least eight bytes in binary format.</param>
        /// 
        /// <returns>Real number (Float) represented by the first eight bytes of c.
        /// </returns>
        public static System.Double Bin2Real8(System.String c)
        {
            if (c.Length >= 8)
            {
                var c2 = new byte[8];
                c2[0] = (byte)(((byte)c[0]) & 0xff);
                c2[1] = (byte)(((byte)c[1]) & 0xff);
                c2[2] = (byte)(((byte)c[2]) & 0xff);
                c2[3] = (byte)(((byte)c[3]) & 0xff);
                c2[4] = (byte)(((byte)c[4]) & 0xff);
                c2[5] = (byte)(((byte)c[5]) & 0xff);
                c2[6] = (byte)(((byte)c[6]) & 0xff);
                c2[7] = (byte)(((byte)c[7]) & 0xff);
                return BitConverter.ToDouble(c2, 0);
            }
            return 0;
        }

        /// <summary>
        /// Attempt to lock a table file.
        /// </summary>
        /// 
        /// <returns>TRUE if the lock is successful, FALSE if unsuccessful.
        /// </returns>
        public static System.Boolean VODBFLock()
        {
            var oRDD = Functions.GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBFLOCK");
            var dbFLock = default(Vulcan.RDD.DBLOCKINFO);
            dbFLock.fResult = false;
            dbFLock.uiMethod = DBLOCKINFO.LockMethod.DBLM_FILE;

            System.Boolean bResult = default;
            if (oRDD != null)
                lock (oRDD)
                {
                    oRDD.Lock(ref dbFLock);
                    bResult = dbFLock.fResult;
                }
            return bResult;
        }

        /// <summary>
        /// Open a table file in a new or used work area.
        /// </summary>
        /// <param name="lNew">TRUE if USE should search for the lowest numbered empty work area; 
        /// otherwise, FALSE.</param>
        /// <param name="rddList"><see cref='_RDDLIST'>_RDDLIST</see> structure.</param>
        /// <param name="cName">Name of a table to open.A file name or an expression that evaluates to a
        /// character string.</param>
        /// <param name="cAlias">Alias to associate with the new work area.</param>
        /// <param name="lShare">TRUE if opening in shared mode; otherwise, FALSE (exclusive mode).</param>
        /// <param name="lReadOnly">TRUE if opening in read-only mode; otherwise, FALSE (read-write mode).</param>
        /// 
        /// <returns>TRUE if a table has been opened in a work area; otherwise, FALSE.
        /// </returns>
        /// <remarks>Only the last name of the rddList is used.
        /// </remarks>
        public static System.Boolean VODBUseArea(System.Boolean lNew, Vulcan._RDDLIST rddList, System.String cName, System.String cAlias, System.Boolean lShare, System.Boolean lReadOnly)
        {
            if (rddList.atomRddName.Length == 0u)
                Functions.RaiseDbError("VULCANRTFUNCS.FUNCTIONS:VODBUSEAREA", 0x3ed, "rddList", 2);
            else
                return Functions.VODBUseArea(lNew, rddList.atomRddName[(Int32) rddList.uiRddCount - 1], cName, cAlias, lShare, lReadOnly);
            return false;
        }

        /// <summary>
        /// Open a table file in a new or used work area with the given RDD.
        /// </summary>
        /// <param name="lNew">TRUE if USE should search for the lowest numbered empty work area; 
        /// otherwise, FALSE.</param>
        /// <param name="rddName">Name if the RDD to use.</param>
        /// <param name="cName">Name of a table to open.A file name or an expression that evaluates to a
        /// character string.</param>
        /// <param name="cAlias">Alias to associate with the new work area.</param>
        /// <param name="lShare">TRUE if opening in shared mode; otherwise, FALSE (exclusive mode).</param>
        /// <param name="lReadOnly">TRUE if opening in read-only mode; otherwise, FALSE (read-write mode).</param>
        /// 
        /// <returns>TRUE if a table has been opened in a work area, FALSE otherwise.
        /// </returns>
        public static System.Boolean VODBUseArea(System.Boolean lNew, System.String rddName, System.String cName, System.String cAlias, System.Boolean lShare, System.Boolean lReadOnly)
        {
            var rddType = Functions.GetRddType(rddName);
            if (rddType == null)
                Functions.RaiseDbError("VULCANRTFUNCS.FUNCTIONS:VODBUSEAREA", 0x3f7, "rddName", 3, new Vulcan.__Array(new Vulcan.__Usual[] { rddName }));
            else
                return Functions.VODBUseArea(lNew, rddType, cName, cAlias, lShare, lReadOnly);
            return false;
        }

        /// <summary>
        /// Open a table file in a new or used work area with the given RDD.
        /// </summary>
        /// <param name="lNew">TRUE if USE should search for the lowest numbered empty work area; 
        /// otherwise, FALSE.</param>
        /// <param name="rddType">RDD to use.</param>
        /// <param name="cName">Name of a table to open.A file name or an expression that evaluates to a
        /// character string.</param>
        /// <param name="cAlias">Alias to associate with the new work area.</param>
        /// <param name="lShare">TRUE if opening in shared mode; otherwise, FALSE (exclusive mode).</param>
        /// <param name="lReadOnly">TRUE if opening in read-only mode; otherwise, FALSE (read-write mode).</param>
        /// 
        /// <returns>TRUE if a table has been opened in a work area, FALSE otherwise.
        /// </returns>
        public static System.Boolean VODBUseArea(System.Boolean lNew, System.Type rddType, System.String cName, System.String cAlias, System.Boolean lShare, System.Boolean lReadOnly)
        {
            var lEr = false;
            if (String.IsNullOrEmpty(cName))
                Functions.RaiseDbError("VULCANRTFUNCS.FUNCTIONS:VODBUSEAREA", 0x3ed, "cName", 3);
            else
            {
                lEr = true;
                Functions.NetErr(false);
                cName = cName.Trim();
                if (String.IsNullOrEmpty(cAlias))
                {
                    try
                    {
                        cAlias = Path.GetFileNameWithoutExtension(cName);
                    }
                    catch (ArgumentException)
                    {
                        Functions.RaiseDbError("VULCANRTFUNCS.FUNCTIONS:VODBUSEAREA", 0x3ed, "cName", 3);
                        lEr = false;
                    }
                }
                if (lNew)
                {
                    System.UInt32 nNewArea = RDDBase.FindEmptyArea(true);
                    if (nNewArea > RDDBase.MaxWorkareas)
                    {
                        lEr = false;
                    }
                    else
                    {
                        Vulcan.Runtime.State.CurrentWorkarea = nNewArea;
                    }
                }
                if (lEr)
                {
                    RDDBase.CloseArea(Vulcan.Runtime.State.CurrentWorkarea);

                    RDDBase oRDD = Functions.CreateRddInstance(rddType);
                    if (oRDD == null)
                    {
                        Functions.RaiseDbError("VULCANRTFUNCS.FUNCTIONS:VODBUSEAREA", 0x406, "rddType", 3, new Vulcan.__Array(new Vulcan.__Usual[] { rddType }));
                        lEr = false;
                    }             
                    else if (!Functions.IsAliasFree(cAlias))
                    {
                        Functions.RaiseDbError("VULCANRTFUNCS.FUNCTIONS:VODBUSEAREA", 0x3f3, "cAlias", 4, new Vulcan.__Array(new Vulcan.__Usual[] { cAlias }));
                        lEr = false;
                    }                    
                    else
                    {
                        cAlias = cAlias.ToUpperInvariant();
                        var pDBOpenInfo = new Vulcan.RDD.DBOPENINFO();
                        
                        var nArea = Vulcan.Runtime.State.CurrentWorkarea;

                        pDBOpenInfo.sName = Path.ChangeExtension(cName, null);
                        pDBOpenInfo.sExt = Path.GetExtension(cName);
                        pDBOpenInfo.fShared = lShare;
                        pDBOpenInfo.fReadOnly = lReadOnly;
                        pDBOpenInfo.sAlias = cAlias;
                        pDBOpenInfo.uiArea = nArea;

                        lEr = RDDBase.SetArea(nArea, cAlias, oRDD);
                        if (lEr) 
                        {
                            lEr = oRDD.Open(pDBOpenInfo);
                        }

                        if (!lEr)
                        {
                            // this removes the workarea
                            oRDD.Dispose();
                            RDDBase.SetArea(nArea, null, null);
                        }
                    }
                }
            }
            return lEr;
        }

        /// <summary>
        /// Check if a class is a subclass of a given class.
        /// </summary>
        /// <param name="cName">Class name.</param>
        /// <param name="cSuperName">Parent class name.</param>
        /// <returns>TRUE if cName is cSuperName or a subclass of cSuperName.
        /// </returns>
        public static System.Boolean IsClassOf(System.String cName, System.String cSuperName)
        {
            var oClass = Functions.__FindClass(cName);
            var oSuperClass = Functions.__FindClass(cSuperName);

            if (oClass == null)
                return false;
            if (oSuperClass == null)
                return false;
            if (oClass == oSuperClass)
                return true;
            return oClass.IsSubclassOf(oSuperClass);
        }

        /// <summary>
        /// Find the occurrence of a string in a body of text.
        /// </summary>
        /// <param name="cSearch">Character string to find.</param>
        /// <param name="cTarget">Character string to find within.</param>
        /// 
        /// <returns>Line number of the line that contains the indicated string.
        /// </returns>
        public static System.UInt32 AtCLine2(System.String cSearch, System.String cTarget)
        {
            return Functions.AtCLine(cSearch, cTarget);
        }

        /// <summary>
        /// Return an anonymous code block that returns the current value of a variable in
        /// the current work area.
        /// </summary>
        /// <param name="sFieldName">Name of the table field.</param>
        /// 
        /// <returns>A code block.
        /// </returns>
        public static Vulcan.Codeblock FieldBlockSym(Vulcan.__Symbol sFieldName)
        {
            return Functions.FieldBlock((string) sFieldName);
        }

        /// <summary>
        /// Test for a blank field value.
        /// </summary>
        /// <param name="n">Position of the field.</param>
        /// 
        /// <returns>TRUE when the field is blank; otherwise, FALSE.
        /// </returns>
        public static System.Boolean EmptyField(System.Int32 n)
        {
            System.Boolean lResult = default;
            var cText = "";
            if (Functions.Used())
            {
                lResult = Functions.EmptyRecord();
            }
            if (!lResult && Functions.Used())
            {
                var aRecord = Functions.VODBRecordGet();
                var aFieldDef = Functions.DBStruct();
                System.UInt32 ix = 2;
                System.UInt32 kx = 1;
                for (var jx = 1; jx <= n - 1; jx++)
                {
                    ix = (UInt32) ((Vulcan.__Usual) ix + aFieldDef.__GetElement(new int[] { jx - 1, 2 }));
                }
                var fields = (System.UInt32) ((Vulcan.__Usual) ix + aFieldDef.__GetElement(new int[] { n - 1, 2 }) - 1);
                lResult = true;
                for (kx = ix; kx <= fields; kx++)
                {
                    if (aRecord[(Int32) kx - 1] != 32)
                    {
                        lResult = false;
                        break;
                    }
                }
            }
            return lResult;
        }

        /// <summary>
        /// Generate an anonymous codeblock that accesses a single field in a work area.
        /// </summary>
        /// <param name="cFieldName">Name of the desired field.</param>
        /// <param name="dwArea">Number of the requested work area.</param>
        /// 
        /// <returns>A valid codeblock, or NULL if the field was not found.
        /// </returns>
        public static Vulcan.Codeblock FieldWBlock(System.String cFieldName, System.UInt32 dwArea)
        {
            System.UInt32 nPosition = default;
            if (!String.IsNullOrEmpty(cFieldName))
            {
                nPosition = Functions.FieldPos(cFieldName, dwArea);
            }
            Vulcan.Codeblock cb = null;
            if (nPosition != 0)
            {
                cb = Functions.MCompile(String.Format("{{|SetVal| IIF( SetVal == NIL, __FieldGetWaNum({0},{1}), __FieldSetWaNum({0},{1},SetVal) ) }}", dwArea, nPosition.ToString()));
            }
            return cb;
        }

        /// <summary>
        /// Get the size of an opened file.
        /// </summary>
        /// 
        /// <returns>Size of the file in bytes.
        /// </returns>
        public static System.UInt32 FSize()
        {
            return (UInt32) FileFinder.FSize();
        }
	}
}
