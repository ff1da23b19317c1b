/*
 * Static runtime helpers, kept in one uninstantiable class. The class holds process-wide static
 * state, declares the Win32 entry points the runtime calls directly, and implements a set of small
 * runtime functions. Those functions cover resource string lookup, reading a field through a
 * workarea alias, building a field transfer map between two data sources, copying and inserting
 * into arrays, and string helpers. The alias read and the go-bottom call depend on the runtime's
 * current workarea. The alias read switches that workarea only for the duration of the read and
 * restores it in a finally block.
 */
using System;
using Vulcan;
using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Security;
using System.Diagnostics;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Text;
using System.Reflection;
using Vulcan.Internal;

namespace VulcanRTFuncs
{
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [CompilerGlobalScope]
    public sealed partial class Functions
    {
		/// <summary>
		/// Static, so one value is shared by every caller and every thread in the process; any
		/// method that changes one of these changes it for all.
		/// </summary>
		protected internal static unsafe void* hDIBInfo;
		protected internal static unsafe void* hDDBitmap;
		protected internal static ushort offBits;
		protected internal static unsafe void* hOldBitmap;
		protected internal static unsafe void* hMemDC;
		protected internal static ushort MaxRecordLength;
		protected internal static ushort FirstFieldPosition;
		protected internal static bool IsShared;
		protected internal static ushort LastFieldPosition;
		protected internal static ushort BufferSize;
		protected internal static bool IsCaseSensitive;
		protected internal static Random RandomSource;
		protected internal static uint LastFileError;
		protected internal static Codeblock ActiveMacro;
		protected internal static uint CurrentErrorLevel;
		protected internal static uint gDOSErrorCode;
		protected internal static Regex _ValRegex;
		protected internal static bool ImplicitSymbolUppercase;

		internal static bool OleDateAsDate;
		internal static Hashtable FindClassTypeCache;
		internal static Hashtable IVarCache;
		internal static Hashtable MemberCache;
		internal static __Array LiteralTable;
		internal static bool LiteralTableLoaded;
		internal static NumberFormatInfo EnUsNumberFormat;

		/// <summary>
		/// SetLastError = true on every import here means Marshal.GetLastWin32Error is valid right
		/// after a call returns false or a null handle.
		/// </summary>
		[DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern unsafe Boolean InvalidateRect(void* hwnd, RECT* lpRect, Boolean bErase);

		[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern unsafe Boolean SetFileTime(void* hFile, _WINFILETIME* lpCreationTime, _WINFILETIME* lpLastAccessTime, _WINFILETIME* lpLastWriteTime);

		[DllImport("gdi32.dll", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern unsafe void* SelectObject(void* hdc, void* hgdiobj);

		/// <summary>
		/// Bound to the wide entry point by exact name, so the path is marshaled as UTF-16;
		/// CharSet.Auto yields Unicode on NT-based Windows, which matches that entry.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "CreateFileW", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern unsafe IntPtr CreateFile(String lpFileName, UInt32 dwDesiredAccess, UInt32 dwShareMode, void* lpSecurityAttributes, UInt32 dwCreationDisposition, UInt32 dwFlagsAndAttributes, IntPtr hTemplateFile);

		[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern unsafe Boolean GlobalUnlock(void* hMem);

		[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern Boolean SetEndOfFile(IntPtr hFile);

		[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern IntPtr GetCurrentProcess();

		[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern Boolean FlushFileBuffers(IntPtr hFile);

		[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern unsafe Boolean FileTimeToDosDateTime(_WINFILETIME* lpFileTime, UInt16* lpFatDate, UInt16* lpFatTime);

		[DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern unsafe void* BeginPaint(void* hwnd, PAINTSTRUCT* lpPaint);

		[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern unsafe Boolean DosDateTimeToFileTime(UInt16 wFatDate, UInt16 wFatTime, _WINFILETIME* lpFileTime);

		[DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern unsafe Boolean GetWindowRect(void* hwnd, RECT* lpRect);

		[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern unsafe void* GlobalLock(void* hMem);

		/// <summary>
		/// Takes raw pointers, so the caller owns both buffers; cchDstLength counts characters, and
		/// source and destination must each hold at least that many.
		/// </summary>
		[DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern unsafe Boolean OemToCharBuffA(void* lpszSrc, void* lpszDst, UInt32 cchDstLength);

		[DllImport("gdi32.dll", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern unsafe Int32 StretchDIBits(void* hdc, Int32 XDest, Int32 yDest, Int32 nDestWidth, Int32 nDestHeight, Int32 XSrc, Int32 YSrc, Int32 nSrcWidth, Int32 nSrcHeight, void* lpBits, BITMAPINFO* lpBitsInfo, UInt32 iUsage, UInt32 Rop);

		/// <summary>
		/// CharSet.Unicode is stated explicitly here to match the wide entry point named in
		/// EntryPoint.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "SetWindowTextW", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern unsafe Boolean SetWindowText(void* hwnd, String lpString);

		[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern Boolean UnlockFile(IntPtr hFile, UInt32 dwFileOffsetLow, UInt32 dwFileOffsetHigh, UInt32 nNumberOfBytesToUnLockLow, UInt32 nNumberOfBytesToUnLockHigh);

		/// <summary>
		/// Binds the ANSI entry, so the pointer must address a zero-terminated 8-bit string; a
		/// managed string cannot be passed here directly.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "OutputDebugStringA", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern void OutputDebugString([ActualType(typeof(PszPointer))] IntPtr lpOutputString);

		/// <summary>
		/// nBufferSize is in characters; the return value is the number of characters copied, and 0
		/// means the resource was not found.
		/// </summary>
		[DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern Int32 LoadStringW(IntPtr hInst, UInt32 uID, System.Text.StringBuilder lpBuffer, Int32 nBufferSize);

		[DllImport("gdi32.dll", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern unsafe void* CreateCompatibleBitmap(void* hdc, Int32 nWidth, Int32 nHeight);

		/// <summary>
		/// SysAllocString returns a BSTR allocated by OLE Automation; the caller owns it and must
		/// release it with SysFreeString.
		/// </summary>
		[DllImport("oleaut32.dll", EntryPoint = "SysAllocString", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
		[SuppressUnmanagedCodeSecurity]
		public static extern unsafe void* String2W(String sz);

		[DllImport("gdi32.dll", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern unsafe Int32 SetDIBitsToDevice(void* hdc, Int32 xDest, Int32 YDest, UInt32 dwWidth, UInt32 deHeight, Int32 XSrc, Int32 YSrc, UInt32 uStartScan, UInt32 cScanLines, void* lpvBits, BITMAPINFO* lpbmi, UInt32 fuColorUse);

		[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern IntPtr GetModuleHandleW(String name);

		[DllImport("gdi32.dll", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern unsafe Boolean DeleteDC(void* hdc);

		[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern unsafe void* GlobalFree(void* hMem);

		[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern unsafe void* GlobalReAlloc(void* hMem, UInt32 dwBytes, UInt32 uFlags);

		[DllImport("gdi32.dll", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern unsafe void* CreateHalftonePalette(void* hdc);

		[DllImport("gdi32.dll", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern unsafe Int32 GetDeviceCaps(void* hdc, Int32 nIndex);

		[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern unsafe Boolean LocalFileTimeToFileTime(_WINFILETIME* lpLocalFileTime, _WINFILETIME* lpFileTime);

		[DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern unsafe Boolean GetClientRect(void* hwnd, RECT* lpRect);

		[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern void OutputDebugStringA([ActualType(typeof(PszPointer))] IntPtr p);

		[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern unsafe void GetSystemInfo(_winSYSTEM_INFO* lpSystemInfo);

		[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern unsafe Boolean FileTimeToLocalFileTime(_WINFILETIME* lpFileTime, _WINFILETIME* lpLocalFileTime);

		[DllImport("gdi32.dll", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern unsafe UInt32 RealizePalette(void* hdc);

		[DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern unsafe void* GetFocus();

		/// <summary>
		/// Binds the ANSI SendMessage entry with 32-bit parameter types; whatever lParam carries is
		/// passed through as a plain Int32.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "SendMessageA", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
		[SuppressUnmanagedCodeSecurity]
		public static extern unsafe Int32 VOSendMessage(void* hwnd, UInt32 nMsg, UInt32 dwParam, Int32 lParam);

		[DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern unsafe Boolean EndPaint(void* hwnd, PAINTSTRUCT* lpPaint);

		[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern Boolean CloseHandle(IntPtr p);

		[DllImport("gdi32.dll", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern unsafe void* CreatePalette(LOGPALETTE* lplgpl);

		/// <summary>
		/// Same ReadFile entry as ReadFile below, but it takes a managed byte array, which the
		/// marshaler pins for the duration of the call; counts are signed here.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "ReadFile", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern unsafe Boolean ReadFileByteArray(IntPtr hFile, Byte[] aBytes, Int32 nNumberOfBytesToRead, Int32* lpNumberOfBytesRead, void* lpOverlapped);

		[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern void OutputDebugStringW(String s);

		[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern unsafe UInt32 VirtualQueryEx(IntPtr hProcess, IntPtr lpAddress, MEMORY_BASIC_INFORMATION* lpBuffer, UInt32 dwLength);

		/// <summary>
		/// Returns the new low 32 bits of the file position; passing IntPtr.Zero for the high part
		/// limits the move to a signed 32-bit distance, and failure returns 0xFFFFFFFF.
		/// </summary>
		[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern unsafe UInt32 SetFilePointer(IntPtr fFile, Int32 lDistanceToMove, IntPtr lpDistanceToMoveHigh, UInt32 dwMoveMethod);

		[DllImport("gdi32.dll", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern unsafe void* CreateCompatibleDC(void* hDc);

		[DllImport("gdi32.dll", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern unsafe Boolean DeleteObject(void* hObject);

		[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern unsafe Boolean ReadFile(IntPtr hFile, void* lpBuffer, UInt32 nNumberOfBytesToRead, UInt32* lpNumberOfBytesRead, void* lpOverlapped);

		[DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern unsafe Boolean SetWindowPos(void* hwnd, void* hwndInsertAfter, Int32 x, Int32 y, Int32 cx, Int32 cy, UInt32 uFlags);

		[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern unsafe Boolean WriteFile(IntPtr hFile, void* lpBuffer, UInt32 nNumberOfBytesToWrite, UInt32* lpNumberOfBytesWritten, void* lpOverlapped);

		[DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern unsafe Boolean CharToOemBuffA(void* lpszSrc, void* lpszDst, UInt32 cchDstLength);

		[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern unsafe void* GlobalAlloc(UInt32 uFlags, UInt32 dwBytes);

		/// <summary>
		/// Offset and length are each split into low and high 32-bit halves; the region stays
		/// locked until UnlockFile is called with the same values.
		/// </summary>
		[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern Boolean LockFile(IntPtr hFile, UInt32 dwFileOffsetLow, UInt32 dwFileOffsetHigh, UInt32 nNumberOfBytesToLockLow, UInt32 nNumberOfBytesToLockHigh);

		[DllImport("gdi32.dll", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern unsafe void* SelectPalette(void* hdc, void* hpal, Boolean bForceBackground);

		[DllImport("gdi32.dll", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern unsafe void* GetStockObject(Int32 fnObject);

		/// <summary>
		/// Byte-array overload of the WriteFile entry; the array is pinned while the call runs.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "WriteFile", CharSet = CharSet.Auto, SetLastError = true, ExactSpelling = true)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern unsafe Boolean WriteFileByteArray(IntPtr hFile, Byte[] aBytes, Int32 nNumberOfBytesToWrite, Int32* lpNumberOfBytesWritten, void* lpOverlapped);

		/// <summary>
		/// Private constructor, so the class cannot be instantiated and every member is reached
		/// statically.
		/// </summary>
		private Functions()
		{
		}

        public static string __CavoStr(uint resid)
        {
            string suffix = "";
            string txt = "";

            // Enum.GetName returns null when no VOStringResources member has this numeric value,
            // and that case takes the unknown-id branch below.
            suffix = Enum.GetName(typeof(VOStringResources), resid);

            if (String.IsNullOrEmpty(suffix))
                txt = ": attempted to load unknown string resource id " + resid;
            else
            {
                // The enum member name is the lookup key; SR is tried first, and SR_VOSDK is
                // consulted only when SR gives null or empty.
                txt = SR.GetString(suffix);
                if (String.IsNullOrEmpty(txt))
                    txt = SR_VOSDK.GetString(suffix);
                            
                // If both tables miss, the caller gets a descriptive text instead of an empty
                // string, so callers never receive null from here.
                if (String.IsNullOrEmpty(txt))
                    txt = ": canot load string resource '" + suffix + "'";
            }

            return txt;
        }

		[DebuggerStepThroughAttribute]
		public static __Usual __FieldGetWa(
			string alias, 
			string fieldName)
		{
			// Select returns 0 when the alias names no open workarea; any other value is the area
			// number to switch to.
			uint newArea = Select(alias);
			uint oldArea = Vulcan.Runtime.State.CurrentWorkarea;
			__Usual value;
			
			if (newArea != 0)
			{
				// Temporarily makes the aliased area current, because __FieldGet reads from
				// whatever area is current.
				Vulcan.Runtime.State.CurrentWorkarea = newArea;
				try
				{
					value = __FieldGet(fieldName);
				}
				finally
				{
					// Restores the previous area in finally, so an exception thrown by __FieldGet
					// does not leave the caller working in the aliased area.
					Vulcan.Runtime.State.CurrentWorkarea = oldArea;
				}
			}
			else
				throw Error.VODBError(
					EG_ARG, (uint)Vulcan.Runtime.SubCodes.EDB_BADALIAS, new __Array(new __Usual[] {alias}));

			return value;
		} // __FieldGetWa

		public static __Array ClassTree(object o)
		{
			// GetType is called on o directly, so a null argument throws NullReferenceException.
			return GetTypeHierarchy(o.GetType());
		} // ClassTree        
        
        public static uint MBSLen(string c)
        {
            // Returns the count of UTF-16 code units, not bytes; a null string throws.
            return (uint) c.Length;
        }
        public static bool VODBGoBottom()
        {
			bool retVal = false;
			// GetCurrentWorkarea is given the function's name, and a null result means there is no
			// current area; in that case false is returned without moving.
			Vulcan.RDD.RDDBase oRDD = GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBGOBOTTOM");
			if (oRDD != null ) 
				lock (oRDD) retVal = oRDD.GoBottom();
			return retVal;
        }
		/// <summary>
		/// Maps each name in lpfn to a 0-based source and destination field number in
		/// dbti.lpTransItems. It returns true only when the counts agree and every name exists in
		/// both sources at the same position with the same field structure type. Example: for names
		/// A, B, C where B is missing in dst, entries are written for A and C at slots 0 and 1,
		/// uiItemCount becomes 2, and the result is false.
		/// </summary>
		internal static bool BuildFieldTransferMap(
			Vulcan.RDD.DBTRANSINFO dbti,
			_FIELDNAMES lpfn,
			Vulcan.RDD.RDDBase src,
			Vulcan.RDD.RDDBase dst)
		{
			// One object slot is reused as the output of each Info and FieldInfo call; it is
			// converted or cast immediately after each call.
			object oFCount = null; 
			uint nSourceCount, nDestCount;
			uint nSrcPos = 0, nDstPos = 0;
			bool fSuccess;
			uint nItem;

			src.Info(Vulcan.RDD.DBInfo.DBI_FCOUNT, ref oFCount);
			nSourceCount = Convert.ToUInt32(oFCount);

			dst.Info(Vulcan.RDD.DBInfo.DBI_FCOUNT, ref oFCount);
			nDestCount = Convert.ToUInt32(oFCount);

			// Uses the incoming uiItemCount, which must equal the field count of both sources; it
			// is overwritten at the end with the number of mapped pairs.
			fSuccess = dbti.uiItemCount == nSourceCount && nSourceCount == nDestCount;
			nItem = 1;

			for (uint nField = 1; nField <= lpfn.uiFieldCount; nField++)
			{
				// FieldIndex reports 1-based positions, and 0 means the name was not found in that
				// source.
				src.FieldIndex(lpfn.lpbName[nField - 1], ref nSrcPos);
				dst.FieldIndex(lpfn.lpbName[nField - 1], ref nDstPos);

				if ((nSrcPos == 0) || (nDstPos == 0))
					fSuccess = false;
				else 
				{
					// Matched pairs are packed with no gaps, so unmatched names leave no slot
					// behind.
					dbti.lpTransItems[nItem - 1].uiSource = nSrcPos - 1;
					dbti.lpTransItems[nItem - 1].uiDest   = nDstPos - 1;

					nItem++;

					// Once fSuccess is false it never returns to true, and the structure
					// comparison is skipped for all later fields.
					if (fSuccess)
					{
						src.FieldInfo(nSrcPos - 1, Vulcan.RDD.DBFieldInfo.DBS_STRUCT, ref oFCount);
						Vulcan.RDD.DBFFIELD lpFSrc = (Vulcan.RDD.DBFFIELD)oFCount;
						dst.FieldInfo(nDstPos - 1, Vulcan.RDD.DBFieldInfo.DBS_STRUCT, ref oFCount);
						Vulcan.RDD.DBFFIELD lpFDst = (Vulcan.RDD.DBFFIELD)oFCount;

						// Both sources must hold the field at the same position and of the same
						// type for the transfer to count as a direct match.
						fSuccess = nSrcPos == nDstPos && lpFSrc.SameTypeAs(lpFDst);
					}
				}
			}

			// nItem starts at 1 and is incremented after each store, so subtracting one gives the
			// number of pairs written.
			dbti.uiItemCount = nItem - 1;
			return fSuccess;
		} // BuildFieldTransferMap

        public static uint DBGetSelect()
        {
            return (VODBGetSelect());
        }

		public static PszPointer StrInt(
			int nNumber,
			uint nLength, 
			uint nDecimals)
		{
            // Str3 formats the number, and the text is copied into scratch storage to produce a
            // PszPointer.
            return ToScratchPsz(Str3(nNumber, nLength, nDecimals));
        } // StrInt

		public static __Array MethodListClass(string c)
		{
			__Array aRet = null;
			// __FindClass yields null for an unknown class name, and the method then returns a
			// null array rather than an empty one.
			Type cType = __FindClass(c);
			
			if (cType != null)
				aRet = GetMethodNames(cType);
			return aRet;
		} // MethodListClass

        public static  uint RAt(string cSearch, string cTarget)
        {
            uint retVal = 0;
            
            if (!String.IsNullOrEmpty(cSearch))
                retVal = (uint) (cTarget.LastIndexOf(cSearch, StringComparison.Ordinal)+1);
            
            return retVal;
        }

		public static string Space(uint n)
		{
			// Values above int.MaxValue wrap to a negative count, and the string constructor then
			// throws ArgumentOutOfRangeException.
			return new string(' ', (int)n);
		} // Space

		/// <summary>
		/// A null input gives null. Elements that are arrays are either shared (shallow) or copied
		/// recursively (deep), and all other elements are cloned. Example: for {1, {2}}, shallow
		/// returns a new outer array whose second element is the same inner array, while deep
		/// returns a new inner array as well.
		/// </summary>
		internal static __Array CopyArray(
			__Array a,
			bool lShallow)
		{
			__Array aNew = null;

			if (a != null)
			{
				int size = a.Count;

				aNew = __Array.__ArrayNew(size);
				// The loop counts from 1 but every element access subtracts 1, so indices 0
				// through size-1 are visited.
				for (int i = 1; i <= size; i++)
				{
					if (a.__GetElement(i - 1).IsArray)
						if (lShallow)
							aNew.__SetElement(a.__GetElement(i - 1), i - 1);
						else
							aNew.__SetElement(CopyArray((__Array)a.__GetElement(i - 1), false), i - 1);
					else
						aNew.__SetElement(a.__GetElement(i - 1).Clone(), i - 1);
				} // for
			} // if
			return aNew;
		} // CopyArray
        public static int AbsLong(int n)
        {
            // Math.Abs throws OverflowException for int.MinValue, because its positive value does
            // not fit in an int.
            return Math.Abs(n);
        }
        public static __Usual MExec(Codeblock macro)
        {
            __Usual uMacroRetVal;
            // Only a codeblock whose PCount is -1 is evaluated; any other codeblock is returned as
            // the result value without being run.
            if (macro.PCount() == -1)
            {
                uMacroRetVal = macro.Eval();
            }
            else
            {
                uMacroRetVal = macro;
            }
            return uMacroRetVal;
        }
        public static __Array AIns(__Array a, uint nPos)
        {
            // a vulcan array has a max element count of int32.Max
            a.Insert((int)nPos, __Usual._NIL);
            // Insert adds an element, and shrinking back by one drops the last element, so the
            // length is unchanged. Example: a 3-element array becomes 4 elements and is then cut
            // back to 3, losing its former last element.
            ASize(a, (uint) a.Count-1);
            return a;
        }
        public static uint ALen(__Array aTarget)
        {
            uint uiRet = 0;
            // A null array yields 0 instead of throwing.
            if (aTarget != null)
                uiRet = (uint) aTarget.Count;
            return uiRet;
        }
        public static bool DBClearOrderCondition()
        {
            // Calls OrdCondSet with an empty condition and NIL, zero or false for every other
            // setting, and returns OrdCondSet's result.
            return OrdCondSet("", __Usual._NIL, false, __Usual._NIL, __Usual._NIL, 0, 0, 0, 0, false, false);
        }
    } // Functions 
} // VulcanRTFuncs
