using System;
using System.Runtime.InteropServices;
using System.Text;
using Vulcan;
using Vulcan.RDD;
using Vulcan.Runtime;

namespace VulcanRTFuncs
{
	/// <summary>
	/// Small array, string and number functions, date reading, work-area commands, low-level
	/// file reads and writes, memory blocks, showing a bitmap, and macro and environment helpers.
	/// </summary>
	public sealed partial class Functions
	{
		public const uint EG_ARG = 1;
		public const uint DBOI_BAGNAME = (uint)Vulcan.RDD.DBOrderInfo.DBOI_BAGNAME;
		public const uint FS_SET = 0;
		public const uint FS_RELATIVE = 1;

		#region Arrays, strings and numbers

		/// <summary>Append a value to an array and return the value.</summary>
		public static __Usual AAdd(__Array a, __Usual x)
		{
			a.Add(x);
			return x;
		}

		public static double ATan(double n) => Math.Atan(n);

		/// <summary>The ANSI code of the first character of a string.</summary>
		public static uint Asc(string c)
		{
			if (String.IsNullOrEmpty(c))
				return 0;
			if (c[0] < 128)
				return c[0];
			byte[] b = Encoding.GetEncoding((int)(State.Ansi ? State.WinCodePage : State.DosCodePage)).GetBytes(c.Substring(0, 1));
			return b.Length > 0 ? b[0] : 0u;
		}

		/// <summary>The 1-based position of cSearch in cTarget, searching from after nOffset characters.</summary>
		public static uint At3(string cSearch, string cTarget, uint nOffset)
		{
			if (String.IsNullOrEmpty(cSearch) || cTarget == null || nOffset >= cTarget.Length)
				return 0;
			return (uint)(cTarget.IndexOf(cSearch, (int)nOffset, StringComparison.Ordinal) + 1);
		}

		public static bool IsDigit(PszPointer c)
		{
			bool lResult = false;
			if (c != new PszPointer((string)null))
				lResult = c[0] >= '0' && c[0] <= '9';
			return lResult;
		}

		/// <summary>A 32-bit integer as a string of its 4 bytes, low byte first: the inverse of Bin2L.</summary>
		public static string L2Bin(int n)
		{
			byte[] b = BitConverter.GetBytes(n);
			return new string(new char[] { (char)b[0], (char)b[1], (char)b[2], (char)b[3] });
		}

		/// <summary>A number as a string without leading or trailing blanks.</summary>
		public static string NTrim(__Usual n) => AllTrim(Str(n));

		/// <summary>
		/// Rewrites a formatted number in scientific notation, keeping its width.
		/// </summary>
		public static string ScientificOperation(string cNumber, int iDigits)
		{
			double d;
			if (!Double.TryParse(cNumber.Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d))
				return cNumber;
			int iDec = Math.Max(0, Math.Min(iDigits, cNumber.Length - 7));
			string cRet = d.ToString("0." + new string('0', iDec) + "E+000", System.Globalization.CultureInfo.InvariantCulture);
			if (State.DecimalSep != '.')
				cRet = cRet.Replace('.', (char)State.DecimalSep);
			return cRet.Length < cNumber.Length ? cRet.PadLeft(cNumber.Length) : cRet;
		}

		/// <summary>Read a logical from its text as a picture shows it: T, Y or the YES literal mean true.</summary>
		public static bool TryUnformatLOG(string cValue, string cSayPicture, bool lNullable)
		{
			string c = (cValue ?? "").Trim().ToUpperInvariant();
			if (c.Length == 0)
				return false;
			return c[0] == 'T' || c[0] == 'Y' || c == ((string)SetLiteral((int)VOStringResources.RT_MSG_SHORT_YES)).ToUpperInvariant();
		}

		public static uint SetCPU() => State.CPU;

		#endregion

		#region Dates

		public static __VODate CToD(string cDate) => CToD(cDate, State.DateFormat);

		/// <summary>
		/// Reads a date by a format such as "DD/MM/YYYY". A text as long as the format is read by the
		/// positions of D, M and Y; otherwise its groups of digits are taken in the format's order.
		/// A text that is not a valid date gives an empty date.
		/// </summary>
		public static __VODate CToD(string cDate, string cDateFormat)
		{
			if (String.IsNullOrEmpty(cDate) || String.IsNullOrEmpty(cDateFormat))
				return new __VODate();
			string cFormat = cDateFormat.ToUpperInvariant();
			int nDay = -1, nMonth = -1, nYear = -1, nYearLen = 0;
			if (cDate.Length == cFormat.Length) {
				var part = new StringBuilder[] { new StringBuilder(), new StringBuilder(), new StringBuilder() };
				for (int i = 0; i < cFormat.Length; i++) {
					int k = "DMY".IndexOf(cFormat[i]);
					if (k >= 0)
						part[k].Append(cDate[i]);
				}
				if (!Int32.TryParse(part[0].ToString().Trim(), out nDay) || !Int32.TryParse(part[1].ToString().Trim(), out nMonth) || !Int32.TryParse(part[2].ToString().Trim(), out nYear))
					return new __VODate();
				nYearLen = part[2].ToString().Trim().Length;
			}
			else {
				var groups = System.Text.RegularExpressions.Regex.Matches(cDate, "[0-9]+");
				int g = 0;
				char cLast = ' ';
				foreach (char ch in cFormat) {
					if ("DMY".IndexOf(ch) < 0 || ch == cLast) {
						cLast = ch;
						continue;
					}
					cLast = ch;
					if (g >= groups.Count)
						return new __VODate();
					int n = Int32.Parse(groups[g].Value);
					if (ch == 'D') nDay = n;
					else if (ch == 'M') nMonth = n;
					else { nYear = n; nYearLen = groups[g].Value.Length; }
					g++;
				}
			}
			if (nYear < 0 || nMonth < 1 || nMonth > 12 || nDay < 1 || nDay > 31)
				return new __VODate();
			if (nYearLen <= 2) {
				if (nYear >= State.EpochYear)
					nYear -= 100;
				nYear += (int)State.EpochCent;
			}
			if (nYear < 1 || nYear > 9999 || nDay > DateTime.DaysInMonth(nYear, nMonth))
				return new __VODate();
			return new __VODate(nYear, nMonth, nDay);
		}

		#endregion

		#region Work areas

		public static string Alias0() => VODBAlias(VODBGetSelect());

		public static bool VODBCloseAll() => RDDBase.CloseAll();

		public static bool VODBContinue()
		{
			RDDBase rdd = GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBCONTINUE");
			bool lResult = false;
			if (rdd != null)
				lock (rdd)
					lResult = rdd.Continue();
			return lResult;
		}

		/// <summary>Lock one record, the current one when uRecord is NIL, keeping the other locks.</summary>
		public static bool VODBRLock(__Usual uRecord)
		{
			RDDBase rdd = GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBRLOCK");
			var dbLock = default(DBLOCKINFO);
			dbLock.fResult = false;
			dbLock.itmRecID = __Usual.ToObject(uRecord);
			dbLock.uiMethod = DBLOCKINFO.LockMethod.DBLM_MULTIPLE;
			if (rdd != null)
				lock (rdd) {
					rdd.Lock(ref dbLock);
				}
			return dbLock.fResult;
		}

		public static bool VODBOrdDestroy(string cOrdBag, __Usual uOrder)
		{
			RDDBase rdd = GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBORDDESTROY");
			bool lResult = false;
			if (rdd != null) {
				DBORDERINFO oInfo = new DBORDERINFO();
				oInfo.sBagName = cOrdBag;
				oInfo.itmOrder = __Usual.ToObject(uOrder);
				lock (rdd)
					lResult = rdd.OrderDestroy(oInfo);
			}
			return lResult;
		}

		/// <summary>Set the top (0) or bottom (1) scope of the controlling order; returns the old one.</summary>
		public static __Usual OrdScope(params __Usual[] a)
		{
			__Usual nScope = a != null && a.Length > 0 ? a[0] : __Usual._NIL;
			__Usual uValue = a != null && a.Length > 1 ? a[1] : __Usual._NIL;
			__Usual uOld = __Usual._NIL;
			bool lTop = IsNil(nScope) || (int)nScope == 0;
			uint nOrdinal = (uint)(lTop ? Vulcan.RDD.DBOrderInfo.DBOI_SCOPETOP : Vulcan.RDD.DBOrderInfo.DBOI_SCOPEBOTTOM);
			VODBOrderInfo(nOrdinal, "", __Usual._NIL, ref uOld);
			if (a != null && a.Length > 1) {
				__Usual uNew = uValue;
				if (IsNil(uValue))
					nOrdinal = (uint)(lTop ? Vulcan.RDD.DBOrderInfo.DBOI_SCOPETOPCLEAR : Vulcan.RDD.DBOrderInfo.DBOI_SCOPEBOTTOMCLEAR);
				VODBOrderInfo(nOrdinal, "", __Usual._NIL, ref uNew);
			}
			return uOld;
		}

		public static bool OrdCondSet(string cFor, __Usual uCobFor, bool lAll, __Usual uCobWhile, __Usual uCobEval, int nStep, int nStart, int nNext, int nRecno, bool lRest, bool lDescending)
		{
			DBORDERCONDINFO info = new DBORDERCONDINFO();
			info.abFor = cFor;
			info.itmCobFor = AsCodeBlock(uCobFor);
			info.fAll = lAll;
			info.itmCobWhile = AsCodeBlock(uCobWhile);
			info.itmCobEval = AsCodeBlock(uCobEval);
			info.lStep = nStep;
			info.lStartRecno = nStart;
			info.lNextCount = nNext;
			info.lRecno = nRecno;
			info.fRest = lRest;
			info.fDescending = lDescending;
			info.fActive = !String.IsNullOrEmpty(cFor) || info.itmCobFor != null || info.itmCobWhile != null || info.itmCobEval != null
				|| nStep != 0 || nStart != 0 || nNext != 0 || nRecno != 0 || lRest || lDescending;
			return VODBOrdCondSet(info);
		}

		public static bool VODBTrans(uint nDest, _FIELDNAMES fldNames, __Usual uCobFor, __Usual uCobWhile, __Usual nNext, __Usual nRecno, bool lRest)
		{
			RDDBase rdd = GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBTRANS");
			bool lResult = false;
			if (rdd != null && RDDBase.GetArea(nDest) == null)
				SetErrorInfo("VULCANRTFUNCS.FUNCTIONS:VODBTRANS");
			else if (rdd != null) {
				DBTRANSINFO oInfo = new DBTRANSINFO(fldNames.uiFieldCount);
				oInfo.lpaSource = rdd;
				oInfo.lpaDest = RDDBase.GetArea(nDest);
				oInfo.uiItemCount = fldNames.uiFieldCount;
				if (BuildFieldTransferMap(oInfo, fldNames, rdd, oInfo.lpaDest)) {
					object oValue = null;
					oInfo.uiFlags |= DBTRANSINFO.DBTF_MATCH;
					if (rdd.Info(Vulcan.RDD.DBInfo.DBI_CANPUTREC, ref oValue) && (bool)oValue
						&& oInfo.lpaDest.Info(Vulcan.RDD.DBInfo.DBI_CANPUTREC, ref oValue) && (bool)oValue)
						oInfo.uiFlags |= DBTRANSINFO.DBTF_PUTREC;
				}
				oInfo.dbsci.itmCobFor = AsCodeBlock(uCobFor);
				oInfo.dbsci.itmCobWhile = AsCodeBlock(uCobWhile);
				oInfo.dbsci.lNext = IsNil(nNext) ? 0 : (int)nNext;
				oInfo.dbsci.itmRecID = IsNil(nRecno) ? null : __Usual.ToObject(nRecno);
				oInfo.dbsci.fRest = lRest;
				lock (rdd)
					lResult = rdd.Trans(oInfo);
			}
			return lResult;
		}

		public static bool VODBCreate(string cName, __Array aStru, string cDriver, bool lNew, string cAlias, string cDelim, bool lKeep, bool lJustOpen)
			=> VODBCreate(cName, aStru, GetRddType(String.IsNullOrEmpty(cDriver) ? RDDSetDefault() : cDriver), lNew, cAlias, cDelim, lKeep, lJustOpen);

		/// <summary>
		/// The fields of a join: each name in aFields (all fields of both areas when it is empty),
		/// looked up first in the current area and then in cAlias, or in the area an "alias->"
		/// prefix names. Fills the join list and returns the structure of the target.
		/// </summary>
		public static __Array __TargetFields(string cAlias, __Array aFields, ref _JOINLIST joinList)
		{
			uint nCurrent = VODBGetSelect();
			uint nOther = Select(new __Usual[] { cAlias });
			var names = new System.Collections.Generic.List<string>();
			if (aFields == null || aFields.Count == 0) {
				foreach (uint nArea in new uint[] { nCurrent, nOther }) {
					VODBSetSelect((int)nArea);
					for (uint i = 1; i <= FCount(); i++)
						if (!names.Contains(FieldName(i)))
							names.Add(FieldName(i));
				}
				VODBSetSelect((int)nCurrent);
			}
			else
				for (int i = 0; i < aFields.Count; i++)
					names.Add(((string)aFields.__GetElement(i)).Trim().ToUpperInvariant());
			var aStruct = new __Array();
			var fields = new System.Collections.Generic.List<_JOINFIELD>();
			foreach (string cEntry in names) {
				int nArrow = cEntry.IndexOf("->");
				string cField = nArrow < 0 ? cEntry : cEntry.Substring(nArrow + 2).Trim();
				uint[] areas = nArrow < 0 ? new uint[] { nCurrent, nOther } : new uint[] { Select(new __Usual[] { cEntry.Substring(0, nArrow).Trim() }) };
				foreach (uint nArea in areas) {
					RDDBase rdd = RDDBase.GetArea(nArea);
					uint nPos = 0;
					if (rdd == null || !rdd.FieldIndex(cField, ref nPos) || nPos == 0)
						continue;
					VODBSetSelect((int)nArea);
					__Array aField = new __Array();
					for (uint nInfo = (uint)Vulcan.RDD.DBFieldInfo.DBS_NAME; nInfo <= (uint)Vulcan.RDD.DBFieldInfo.DBS_DEC; nInfo++) {
						__Usual uValue = __Usual._NIL;
						VODBFieldInfo(nInfo, nPos, ref uValue);
						aField.Add(uValue);
					}
					VODBSetSelect((int)nCurrent);
					aStruct.Add((__Usual)aField);
					var jf = new _JOINFIELD();
					jf.uiSrcSel = nArea;
					jf.uiSrcPos = nPos - 1;
					fields.Add(jf);
					break;
				}
			}
			joinList = new _JOINLIST(fields.Count);
			fields.CopyTo(joinList.jfldInfo);
			return aStruct;
		}

		#endregion

		#region Low-level files

		/// <summary>
		/// Reads up to dwCount bytes into a string in the Windows code page, turned from OEM to ANSI
		/// when lOem2Ansi is set. Returns the count read.
		/// </summary>
		public static unsafe uint ReadFileText(void* pHandle, ref string refC, uint dwCount, bool lOem2Ansi)
		{
			byte[] aBytes = new byte[dwCount];
			uint nRead = 0;
			bool lOk;
			fixed (byte* p = aBytes)
				lOk = ReadFile((IntPtr)pHandle, p, dwCount, &nRead, null);
			if (!lOk) {
				__SetFError();
				nRead = 0;
			}
			else
				FError(0);
			refC = Encoding.GetEncoding((int)State.WinCodePage).GetString(aBytes, 0, (int)nRead);
			if (lOem2Ansi)
				refC = Oem2Ansi(refC);
			return nRead;
		}

		/// <summary>
		/// Writes up to dwCount characters of a string in the Windows code page, turned from ANSI to
		/// OEM when lAnsi2Oem is set. Returns the count written.
		/// </summary>
		public static unsafe uint FWriteCore(void* pHandle, string c, uint dwCount, bool lAnsi2Oem)
		{
			if (lAnsi2Oem)
				c = Ansi2Oem(c);
			byte[] aBytes = Encoding.GetEncoding((int)State.WinCodePage).GetBytes(c.Substring(0, (int)Math.Min(dwCount, (uint)c.Length)));
			uint nWritten = 0;
			bool lOk;
			fixed (byte* p = aBytes)
				lOk = WriteFile((IntPtr)pHandle, p, (uint)aBytes.Length, &nWritten, null);
			if (!lOk) {
				__SetFError();
				nWritten = 0;
			}
			else
				FError(0);
			return nWritten;
		}

		/// <summary>Reads one line of at most nBuffLen characters (256 when 0) and moves past its end.</summary>
		public static unsafe string FReadLine(void* pHandle, uint nBuffLen)
		{
			if (nBuffLen == 0)
				nBuffLen = 256;
			int nStart = FTell(pHandle);
			string c = "";
			uint nRead = ReadFileText(pHandle, ref c, nBuffLen, false);
			if (nRead == 0)
				return "";
			int nEnd = c.IndexOfAny(new char[] { '\r', '\n' });
			if (nEnd < 0)
				return c;
			int nSkip = (c[nEnd] == '\r' && nEnd + 1 < c.Length && c[nEnd + 1] == '\n') ? 2 : 1;
			FSeek(pHandle, nStart + Encoding.GetEncoding((int)State.WinCodePage).GetByteCount(c.Substring(0, nEnd + nSkip)), FS_SET);
			return c.Substring(0, nEnd);
		}

		public static unsafe uint FRead3(void* pHandle, void* pBuffer, uint dwCount)
		{
			uint nRead = 0;
			if (!ReadFile((IntPtr)pHandle, pBuffer, dwCount, &nRead, null)) {
				__SetFError();
				return 0;
			}
			FError(0);
			return nRead;
		}

		public static unsafe uint FWrite3(void* pHandle, void* pBuffer, uint dwCount)
		{
			uint nWritten = 0;
			if (!WriteFile((IntPtr)pHandle, pBuffer, dwCount, &nWritten, null)) {
				__SetFError();
				return 0;
			}
			FError(0);
			return nWritten;
		}

		#endregion

		#region Memory

		/// <summary>
		/// Allocates a zeroed block of dwBytes behind a MemBlockStart header that records its size;
		/// MemFree, MemLen and MemCheckPtr read it.
		/// </summary>
		public static unsafe void* MemAlloc(uint dwBytes)
		{
			int nTotal = sizeof(MemBlockStart) + (int)dwBytes;
			byte* p = (byte*)Marshal.AllocHGlobal(nTotal);
			for (int i = 0; i < nTotal; i++)
				p[i] = 0;
			MemBlockStart* pBlock = (MemBlockStart*)p;
			pBlock->dwMagic = MemBlockStart.MAGIC;
			pBlock->dwSize = dwBytes;
			LastErrorCode += dwBytes;
			return pBlock + 1;
		}

		/// <summary>Finds the header in front of a MemAlloc block; false for any other pointer.</summary>
		public static unsafe bool GetMemBlockStart(void* p, ref MemBlockStart* pBlock)
		{
			if (p == null)
				return false;
			MemBlockStart* pStart = (MemBlockStart*)p - 1;
			if (pStart->dwMagic != MemBlockStart.MAGIC)
				return false;
			pBlock = pStart;
			return true;
		}

		public static unsafe byte* MemChr(void* pBuffer, byte b, uint dwCount)
		{
			byte* p = (byte*)pBuffer;
			for (uint i = 0; i < dwCount; i++)
				if (p[i] == b)
					return p + i;
			return null;
		}

		public static unsafe int* MemInt(void* pBuffer, int i, uint dwCount)
		{
			int* p = (int*)pBuffer;
			for (uint n = 0; n < dwCount; n++)
				if (p[n] == i)
					return p + n;
			return null;
		}

		public static unsafe void* MemCopy(void* pDest, void* pSource, uint dwCount)
		{
			System.Buffer.MemoryCopy(pSource, pDest, dwCount, dwCount);
			return pDest;
		}

		public static uint PszLen(PszPointer p) => p.Length;

		/// <summary>dwCount bytes of memory as a string, read in the Windows code page as String2Mem writes it.</summary>
		public static unsafe string Mem2String(void* p, uint dwCount)
		{
			if (p == null || dwCount == 0)
				return "";
			return Encoding.GetEncoding((int)State.WinCodePage).GetString((byte*)p, (int)dwCount);
		}

		/// <summary>A string copied into a MemAlloc block a byte per character, NUL-terminated.</summary>
		public static unsafe void* __String2MemNoEncoding(string s)
		{
			byte* p = (byte*)MemAlloc((uint)s.Length + 1);
			for (int i = 0; i < s.Length; i++)
				p[i] = (byte)s[i];
			return p;
		}

		#endregion

		#region Bitmaps

		/// <summary>
		/// Shows a .bmp file in a window with the given title: the file's header and bits go into
		/// a global block (hDIBInfo), are drawn into a memory device context (hMemDC, hDDBitmap) and
		/// from there to the window, at the bitmap's size or stretched to the client area.
		/// </summary>
		public static unsafe bool ShowBitmapCore(void* hWnd, string cFileName, string cTitle, bool lStretch)
		{
			byte[] aFile;
			try {
				aFile = System.IO.File.ReadAllBytes(cFileName);
			}
			catch (Exception) {
				return false;
			}
			if (aFile.Length < 54 || aFile[0] != 'B' || aFile[1] != 'M')
				return false;
			offBits = (ushort)(BitConverter.ToUInt32(aFile, 10) - 14);
			hDIBInfo = GlobalAlloc(0x42, (uint)aFile.Length - 14);
			byte* pInfo = (byte*)GlobalLock(hDIBInfo);
			Marshal.Copy(aFile, 14, (IntPtr)pInfo, aFile.Length - 14);
			BITMAPINFO* pbmi = (BITMAPINFO*)pInfo;
			int nWidth = pbmi->biWidth, nHeight = Math.Abs(pbmi->biHeight);
			SetWindowText(hWnd, cTitle);
			PAINTSTRUCT ps;
			RECT rc;
			void* hdc = BeginPaint(hWnd, &ps);
			GetClientRect(hWnd, &rc);
			void* hPal = CreateHalftonePalette(hdc);
			void* hOldPal = SelectPalette(hdc, hPal, false);
			RealizePalette(hdc);
			hMemDC = CreateCompatibleDC(hdc);
			hDDBitmap = CreateCompatibleBitmap(hdc, nWidth, nHeight);
			hOldBitmap = SelectObject(hMemDC, hDDBitmap);
			SetDIBitsToDevice(hMemDC, 0, 0, (uint)nWidth, (uint)nHeight, 0, 0, 0, (uint)nHeight, pInfo + offBits, pbmi, 0);
			int nResult = lStretch
				? StretchDIBits(hdc, 0, 0, rc.right - rc.left, rc.bottom - rc.top, 0, 0, nWidth, nHeight, pInfo + offBits, pbmi, 0, 0x00CC0020)
				: SetDIBitsToDevice(hdc, 0, 0, (uint)nWidth, (uint)nHeight, 0, 0, 0, (uint)nHeight, pInfo + offBits, pbmi, 0);
			SelectObject(hMemDC, hOldBitmap);
			DeleteObject(hDDBitmap);
			DeleteDC(hMemDC);
			SelectPalette(hdc, hOldPal, false);
			DeleteObject(hPal);
			EndPaint(hWnd, &ps);
			GlobalUnlock(hDIBInfo);
			GlobalFree(hDIBInfo);
			hDIBInfo = null;
			return nResult != 0;
		}

		#endregion

		#region Macros, environment and resources

		/// <summary>Compiles a macro text to a codeblock through the runtime's macro compiler.</summary>
		public static Codeblock MCompile(string cMacro)
		{
			bool isCodeblock = false;
			ICodeblock oBlock;
			try
			{
				oBlock = State.MacroCompiler.Compile(cMacro, true, State.AppModule, ref isCodeblock);
			}
			catch (Exception e)
			{
				throw Error.ArgumentError("VULCANRTFUNCS.FUNCTIONS:MCOMPILE", "cMacro", 1u, e.Message, new __Array(new __Usual[] { cMacro }));
			}
			return new _Codeblock(oBlock, cMacro);
		}

		public static string GetEnv(string cVar) => Environment.GetEnvironmentVariable(cVar) ?? "";

		/// <summary>The program's file name, with its path when lFull is set.</summary>
		public static string ExecName(bool lFull) => lFull ? _ExecName() : System.IO.Path.GetFileName(_ExecName());

		public static string _GetStringDXAX(VOStringResources id) => __CavoStr((uint)id);

		/// <summary>Whether OLE date values come back as DATE (true) or as OleDateTime.</summary>
		public static bool OleDateTimeAsDate() => OleDateAsDate;

		#endregion
	}
}
