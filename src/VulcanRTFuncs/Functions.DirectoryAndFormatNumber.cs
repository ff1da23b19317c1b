/*
 * Implements a set of runtime library functions over the Vulcan runtime. They build directory
 * listings as nested arrays, format numbers into fixed-width text, pad values, and run codeblocks
 * over or search array ranges. Workarea wrappers turn a false result from the lower VODB-level
 * call into a DoError call, and small helpers handle strings and raw memory. Public functions with
 * a ClipperCallingConvention attribute take a params array and unpack it by position, leaving
 * missing arguments at their default before delegating. Shared settings in Vulcan.Runtime.State,
 * such as the decimal separator, current workarea, Digits and WinCodePage, are read here, and some
 * functions change them for a while.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using Vulcan;
using Vulcan.Internal;
using Vulcan.RDD;

namespace VulcanRTFuncs
{
    public sealed partial class Functions
    {
        /// <summary>
        /// Returns an array of rows {name, size, date, time, attribute letters}, sorted at the end.
        /// In dwAttributes, 16 adds directories, 2 lets hidden files through and 4 lets system
        /// files through. The exact value 8 returns only the volume label.
        /// </summary>
        public static __Array Directory(string cFileSpec, uint dwAttributes)
        {
            string[] aDir = null;
            string cFile = "";
            string cTime = "";
            string cAttr = "";
            string cPath = "";
            string cFileName = "";
            __Array aRet = new __Array(new __Usual[0]);
            // This is an equality test, not a bit test, so 8 combined with any other bit takes the
            // file path below. A failing DriveInfo lookup is swallowed and leaves the empty array.
            if (dwAttributes == 8u) // volume label
            {
                // A one-character spec is not tried. "C:" or a longer spec goes to DriveInfo, and
                // the single label row gets size 0, the date from CToD(""), time "00:00:00" and
                // attribute "V".
                if (cFileSpec.Length > 1)
                {
                    try
                    {
                        aRet = new __Array(new __Usual[] { (__Usual)new __Array(new __Usual[] { (__Usual)new DriveInfo(cFileSpec).VolumeLabel, (__Usual)0, (__Usual)CToD(""), (__Usual)"00:00:00", (__Usual)"V" }) });
                    }
                    catch
                    {
                    }
                }
            }
            else
            {
                string cCurDir;
                // A spec that names only a directory is widened to every file. For example
                // "C:\data\" becomes "C:\data\*.*".
                if (cFileSpec.EndsWith("\\"))
                {
                    cFileSpec += "*.*";
                }
                else if (cFileSpec.Length == 2 && cFileSpec[1] == ':' && char.IsLetter(cFileSpec, 0))
                {
                    cCurDir = System.Environment.CurrentDirectory;
                    if (char.ToUpper(cFileSpec[0]) == char.ToUpper(cCurDir[0]))
                        cFileSpec = cCurDir + "\\*.*";
                    else
                        cFileSpec += "\\*.*";
                }
                // GetDirectoryName can throw on a malformed path. The exception is swallowed,
                // cPath stays empty, and the current directory is used instead.
                try
                {
                    cPath = Path.GetDirectoryName(cFileSpec);
                }
                catch
                {
                }
                // A spec with no directory part, such as "*.dbf", gives an empty directory name
                // and so searches the current directory.
                if (string.IsNullOrEmpty(cPath))
                    cPath = System.IO.Directory.GetCurrentDirectory();
                cFileName = Path.GetFileName(cFileSpec);
                // When the directory bit is set, the full spec is also passed to
                // CollectDirectoryEntries before any files are added.
                if ((dwAttributes & 16u) == 16u)
                    CollectDirectoryEntries(aRet, cFileSpec, dwAttributes, null);
                try
                {
                    // If GetFiles throws, aDir stays null and the file loop below is skipped.
                    aDir = System.IO.Directory.GetFiles(cPath, cFileName);
                }
                catch
                {
                }
                if (aDir != null)
                {
                    // The loop index is 1-based, so each file is read at i - 1.
                    for (int i = 1; i <= aDir.Length; i++)
                    {
                        cAttr = "";
                        cFile = aDir[i - 1];
                        FileInfo oFile = new FileInfo(cFile);
                        __VODate dLastWrite = (__VODate)oFile.LastWriteTime;
                        cTime = ConTime((uint)oFile.LastWriteTime.Hour, (uint)oFile.LastWriteTime.Minute, (uint)oFile.LastWriteTime.Second);
                        // A file is kept unless it is hidden without bit 2 or system without bit
                        // 4. For example, a file marked both hidden and system is dropped when
                        // dwAttributes is 2, because the system test fails.
                        bool lMatch = true;
                        // Letters are appended in the fixed order R, H, S, A. A read-only archived
                        // file therefore shows "RA".
                        if ((oFile.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                            cAttr += "R";
                        if ((oFile.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden)
                        {
                            cAttr += "H";
                            if (lMatch)
                                lMatch = (dwAttributes & 2u) == 2u;
                        }
                        if ((oFile.Attributes & FileAttributes.System) == FileAttributes.System)
                        {
                            cAttr += "S";
                            if (lMatch)
                                lMatch = (dwAttributes & 4u) == 4u;
                        }
                        if ((oFile.Attributes & FileAttributes.Archive) == FileAttributes.Archive)
                            cAttr += "A";
                        if (lMatch)
                            AAdd(aRet, (__Usual)new __Array(new __Usual[] { (__Usual)oFile.Name, (__Usual)oFile.Length, (__Usual)dLastWrite, (__Usual)cTime, (__Usual)cAttr }));
                    }
                }
                // If we are looking for the directories then determine which ones
                // fit the wildcard pattern and add those to the array.
                if ((dwAttributes & 16u) == 16u && (cFileSpec.Contains("*") || cFileSpec.Contains("?")))
                {
                    // The "." and ".." rows are added only for an all-matching pattern outside a
                    // drive root. "C:\data\*.*" qualifies because its directory "C:\data" differs
                    // from the root "C:\". "C:\*.*" does not qualify, because its directory is the
                    // root itself.
                    if (Path.GetDirectoryName(cFileSpec) != Path.GetPathRoot(cFileSpec) && (Path.GetFileName(cFileSpec) == "*.*" || Path.GetFileName(cFileSpec) == "*"))
                    {
                        CollectDirectoryEntries(aRet, Path.GetDirectoryName(cFileSpec), dwAttributes, ".");
                        CollectDirectoryEntries(aRet, Path.GetDirectoryName(cFileSpec), dwAttributes, "..");
                    }

                    // Exceptions from GetDirectories are swallowed, so an unreadable path adds no
                    // directory rows.
                    try
                    {
                        aDir = System.IO.Directory.GetDirectories(cPath, Path.GetFileName(cFileSpec));
                    }
                    catch
                    {
                    }
                    if (aDir != null)
                    {
                        for (int i = 1; i <= aDir.Length; i++)
                        {
                            CollectDirectoryEntries(aRet, aDir[i - 1], dwAttributes, null);
                        }
                    }
                }
            }
            // ASort covers the whole array, from element 1 through aRet.Length, and uses
            // ArrayFirstLessBlock as the comparison codeblock.
            return ASort(new __Usual[] { (__Usual)aRet, (__Usual)1, (__Usual)aRet.Length, (__Usual)(Codeblock)new Codeblocks.ArrayFirstLessBlock() });
        }

        /// <summary>
        /// Formats through Str with '.' as the decimal separator, whatever the current setting.
        /// SetDecimalSep('.') returns the previous separator, which is put back afterwards. When
        /// the setting is already '.', nothing is changed or restored.
        /// </summary>
        public static string __Str(__Usual nNumber)
        {
            bool lSetDecSep = false;
            uint dwSetDecSep = 0;
            string cRes;
            if (SetDecimalSep() != '.')
            {
                lSetDecSep = true;
                dwSetDecSep = SetDecimalSep('.');
            }

            cRes = Str(new __Usual[] { nNumber });

            if (lSetDecSep)
                SetDecimalSep(dwSetDecSep);
            return cRes;
        }

        /// <summary>
        /// Same separator handling as the one-argument form, with the width passed on to Str.
        /// </summary>
        public static string __Str(__Usual nNumber, __Usual nLength)
        {
            bool lSetDecSep = false;
            uint dwSetDecSep = 0;
            string cRes;
            if (SetDecimalSep() != '.')
            {
                lSetDecSep = true;
                dwSetDecSep = SetDecimalSep('.');
            }

            cRes = Str(new __Usual[] { nNumber, nLength });

            if (lSetDecSep)
                SetDecimalSep(dwSetDecSep);
            return cRes;
        }

        /// <summary>
        /// Same separator handling again, passing both the width and the decimal count to Str.
        /// </summary>
        public static string __Str(__Usual nNumber, __Usual nLength, __Usual nDecimals)
        {
            bool lSetDecSep = false;
            uint dwSetDecSep = 0;
            string cRes;
            if (SetDecimalSep() != '.')
            {
                lSetDecSep = true;
                dwSetDecSep = SetDecimalSep('.');
            }

            cRes = Str(new __Usual[] { nNumber, nLength, nDecimals });

            if (lSetDecSep)
                SetDecimalSep(dwSetDecSep);
            return cRes;
        }

        /// <summary>
        /// Turns optional start and count arguments into a 1-based start and a signed count. A
        /// negative count means the range is walked backwards.
        /// </summary>
        internal static void _xEvalCheckArgs(int elementCount, __Usual nStart, __Usual nCount, ref int start, ref int count)
        {
            if (nStart == __Usual._NIL || nCount == __Usual._NIL)
            {
                // With both omitted, the whole array is covered: start 1 and count elementCount.
                if (nStart == __Usual._NIL && nCount == __Usual._NIL)
                {
                    start = 1;
                    count = elementCount;
                }
                else if (nStart == __Usual._NIL)
                {
                    // With only a count given, its sign picks the end to start from. For example,
                    // with 5 elements and nCount -2, start becomes 5 so the walk runs backwards
                    // from the last element.
                    count = (int)nCount;
                    if (count >= 0)
                        start = 1;
                    else
                        start = elementCount;
                }
                else
                {
                    // With only a start given, the count is the full element count. _AEvalHelper
                    // later clips it at the array end.
                    start = (int)nStart;
                    count = elementCount;
                }
            }
            else
            {
                // When both arguments are present they must be numeric. Errors report them as
                // arguments 3 and 4.
                if (!nStart.IsNumeric)
                    throw Error.ArgumentError("VULCANRTFUNCS.FUNCTIONS:_XEVALCHECKARGS", "nStart", 3u, SR.GetString("ArgNotNumeric"), new __Array(new __Usual[] { nStart }));
                if (!nCount.IsNumeric)
                    throw Error.ArgumentError("VULCANRTFUNCS.FUNCTIONS:_XEVALCHECKARGS", "nCount", 4u, SR.GetString("ArgNotNumeric"), new __Array(new __Usual[] { nCount }));

                start = (int)nStart;
                count = (int)nCount;
            }
        }

        public static uint Bin2DW(string c)
        {
            // The signed value from Bin2L is cast to uint, so negative values wrap in C#'s default
            // unchecked context. For example, -1 becomes 4294967295.
            return (uint)Bin2L(c);
        }

        /// <exclude />
        public static unsafe string MemoRead(string cFile)
        {
            IntPtr hFile = IntPtr.Zero;
            string cText = "";
            void* pBuffer = null;

            try
            {
                // open file
                hFile = (IntPtr)FOpen(cFile, 64u);

                // read it!
                if (hFile.ToInt32() != -1)
                {
                    // The size is found by seeking to the end and reading the position. The file
                    // pointer must then go back to the start before FRead3 reads dwFileSize bytes
                    // into the buffer.
                    FSeek((void*)hFile, 0, 2u);                    //	--> move to end-of-file
                    uint dwFileSize = (uint)FTell((void*)hFile);   //	--> get filesize
                    FSeek((void*)hFile, 0, FS_SET);                    //	--> move back to start of file
                    pBuffer = MemAlloc(dwFileSize);                //	--> alloc buffer
                    FRead3((void*)hFile, pBuffer, dwFileSize);
                    // Mem2String converts exactly dwFileSize bytes, so the text does not depend on
                    // a terminator in the buffer.
                    cText = Mem2String(pBuffer, dwFileSize);
                }
            }
            finally
            {
                // The finally block closes the handle and frees the buffer even when a read or
                // conversion throws, so neither is left open.
                if (hFile != IntPtr.Zero)
                    FClose((void*)hFile);
                if (pBuffer != null)
                    MemFree(pBuffer);
            }

            return cText;
        }

        /// <summary>
        /// The int, uint and __Usual width overloads all pad with a space through the four-argument
        /// int form.
        /// </summary>
        public static string PadL(object uValue, int nLength)
        {
            return PadL(uValue, nLength, " ");
        }

        public static string PadL(object uValue, uint nLength)
        {
            return PadL(uValue, (int)nLength, " ");
        }

        public static string PadL(object uValue, __Usual nLength)
        {
            return PadL(uValue, (int)nLength, " ");
        }

        /// <summary>
        /// Right-aligns the text of uValue in nLength characters and uses only the first character
        /// of cFillStr. For example, value "7", width 3 and fill "0" give "007". Longer text is cut
        /// to its leftmost characters, so "12345" at width 3 gives "123".
        /// </summary>
        public static string PadL(object uValue, int nLength, string cFillStr)
        {
            // An empty or null fill string falls back to a space, which keeps cFillStr[0] valid.
            if (string.IsNullOrEmpty(cFillStr))
                cFillStr = " ";
            string cValue = "";
            // Floats are formatted with the runtime Digits setting, and leading TrimChars are
            // removed so that only the padding below sets the width.
            if (uValue.GetType() == typeof(__VOFloat))
                cValue = FormatFloatDigits((__VOFloat)uValue, Vulcan.Runtime.State.Digits).TrimStart(TrimChars);
            else
                cValue = uValue.ToString();
            return cValue.Length <= nLength ? cValue.PadLeft(nLength, cFillStr[0]) : cValue.Remove(nLength);
        }

        public static string PadL(object uValue, uint nLength, string cFillStr)
        {
            return PadL(uValue, (int)nLength, cFillStr);
        }

        public static string PadL(object uValue, __Usual nLength, string cFillStr)
        {
            return PadL(uValue, (int)nLength, cFillStr);
        }

        /// <summary>
        /// Right-justifies a numeric string into uiLen characters of a 256-space buffer, with uiDec
        /// decimals. Missing decimals are filled with '0', and an added decimal point uses the
        /// runtime DecimalSep. For example, "12.5" with width 6 and 2 decimals gives " 12.50". "7"
        /// with width 5 and 2 decimals gives " 7.00" with the current separator.
        /// </summary>
        internal static string FormatNumber(string lpbNum, uint uiLen, uint uiDec)
        {
            StringBuilder PTemp;
            uint uiPos;
            uint uiEnd;
            int iSignPos;
            int iTemp;
            uint dwTempPos;
            PTemp = new StringBuilder(256);
            PTemp.Append(' ', 256);
            // uiEnd starts as the output index of the decimal point, uiLen - uiDec - 1. A value of
            // 0 means no decimal handling is done.
            if (uiDec != 0)
                uiEnd = uiLen - uiDec - 1;
            else
                uiEnd = 0;
            if (!string.IsNullOrEmpty(lpbNum))
            {
                uiPos = (uint)lpbNum.Length;
                // uiPos is the last input index that can be used, limited to uiLen - 1. Input
                // longer than the width therefore loses its rightmost characters.
                uiPos = Math.Min(uiLen, uiPos) - 1;
                iSignPos = (int)uiPos;
                iTemp = (int)uiLen;
                if (uiEnd != 0)
                {
                    // Trailing spaces are skipped, so uiPos ends on the last non-space character.
                    dwTempPos = uiPos + 1;
                    while (dwTempPos != 0)
                    {
                        if (lpbNum[(int)dwTempPos - 1] == ' ')
                            uiPos--;
                        else
                            break;
                        dwTempPos--;
                    }
                    // find last dec separator
                    dwTempPos = uiPos + 1;
                    uint tmpX = 0;
                    // Searches backwards for the last '.'. tmpX is left at 0 when none is found,
                    // and 0 also serves as the not-found mark.
                    while (dwTempPos != 0)
                    {
                        if (lpbNum[(int)dwTempPos - 1] == '.')
                        {
                            tmpX = dwTempPos - 1;
                            break;
                        }
                        dwTempPos--;
                    }
                    if (tmpX != 0)
                    {
                        // With a '.' in the input, uiPos is moved to where the last requested
                        // decimal would sit. uiEnd becomes the input index of the '.'. In the
                        // "12.5" example, tmpX is 2, so uiPos becomes 4 and uiEnd becomes 2.
                        uiPos = tmpX + uiDec;
                        uiEnd = uiPos - uiDec;
                    }
                    else
                    {
                        // Without a '.', the point is placed just after the last digit and uiDec
                        // positions are reserved past it. For "7" with 2 decimals, uiEnd becomes 1
                        // and uiPos becomes 3.
                        uiPos++;
                        uiEnd = uiPos;
                        uiPos = uiPos + uiDec;
                    }
                }
                else if (uiPos != 0)
                {
                    // With no decimals, the copy start moves to the rightmost space found in the
                    // input, and copying runs right to left from there.
                    dwTempPos = uiPos + 1;
                    while (dwTempPos != 0)
                    {
                        if (lpbNum[(int)dwTempPos - 1] == ' ')
                        {
                            iSignPos = (int)dwTempPos - 1;
                            uiPos = (uint)iSignPos;
                            break;
                        }
                        dwTempPos--;
                    }
                }
                // The '\0' is written at index uiLen, which lies just past the range that is
                // returned.
                PTemp[iTemp] = '\0';
                iTemp--;
                // Fills the positions beyond the input from the right: zeros, and the runtime
                // separator when uiPos reaches uiEnd. For "7" this writes "0", "0" and then the
                // separator.
                while (uiPos > (uint)iSignPos)
                {
                    if (uiPos == uiEnd)
                        PTemp[iTemp] = (char)Vulcan.Runtime.State.DecimalSep;
                    else
                        PTemp[iTemp] = '0';
                    iTemp--;
                    uiPos--;
                }
                bool lTestSign = uiEnd != 0;
                iSignPos = (int)uiPos;
                // Copies the input right to left into the buffer. While lTestSign is set, embedded
                // spaces become '0', or the separator at uiEnd. The first '+' or '-' stops this
                // translation, and everything to its left is copied unchanged.
                while (iSignPos >= 0 && iTemp >= 0)
                {
                    if (lTestSign) // test sign
                    {
                        if (lpbNum[iSignPos] == '-' || lpbNum[iSignPos] == '+')
                        {
                            PTemp[iTemp] = lpbNum[iSignPos];
                            lTestSign = false;
                        }
                        else if (lpbNum[iSignPos] == ' ')
                        {
                            if (iSignPos == (int)uiEnd)
                                PTemp[iTemp] = (char)Vulcan.Runtime.State.DecimalSep;
                            else
                                PTemp[iTemp] = '0';
                        }
                        else if (lpbNum[iSignPos] == '.')
                        {
                            PTemp[iTemp] = lpbNum[iSignPos];
                        }
                        else
                        {
                            PTemp[iTemp] = lpbNum[iSignPos];
                        }
                    }
                    else
                    {
                        PTemp[iTemp] = lpbNum[iSignPos];
                    }
                    // After the input's decimal position is copied, uiEnd is set to the output
                    // index that character went to.
                    if (iSignPos == (int)uiEnd)
                        uiEnd = (uint)iTemp;
                    iSignPos--;
                    iTemp--;
                }
            }
            // Only the first uiLen characters are returned, capped at the buffer's 256.
            return PTemp.ToString(0, Math.Min((int)uiLen, 256));
        }

        /// <summary>
        /// Writes xValue into field nPos of the current workarea. On success the written value is
        /// returned. On failure DoError is called and the default __Usual is returned.
        /// </summary>
        [ClipperCallingConvention(new string[] { "nPos", "xValue" })]
        public static __Usual FieldPut(params __Usual[] a)
        {
            __Usual nFieldPos = default(__Usual);
            __Usual xValue = default(__Usual);
            if (a != null && a.Length > 0)
            {
                nFieldPos = a[0];
                if (a.Length > 1)
                    xValue = a[1];
            }
            __Usual retVal = default(__Usual);
            if (VODBFieldPut((uint)nFieldPos, xValue))
                retVal = xValue;
            else
                DoError("FIELDPUT");
            return retVal;
        }

        [Obsolete("'OldSpaceFreeArray()' is not supported and has no effect")]
        public static void OldSpaceFreeArray(__Array a)
        {
        }

        /// <summary>
        /// Returns 0 when no workarea is selected. Otherwise the record number comes from the RDD
        /// through the ref argument.
        /// </summary>
        public static __Usual VODBRecno()
        {
            RDDBase oArea = RDDBase.CurrentWorkarea;
            object oRet = null;
            if (oArea == null)
                oRet = 0;
            else
                oArea.Recno(ref oRet);
            return __Usual.op_Implicit(oRet);
        }

        /// <summary>
        /// Runs cbBlock over a 1-based range of the array, optionally passing the index as a second
        /// argument and optionally storing each result back into its element. The same array
        /// instance is returned. A zero start raises an argument error, and a zero count does
        /// nothing.
        /// </summary>
        internal static __Array _AEvalHelper(__Array aArray, Codeblock cbBlock, int nStart, int nCount, bool bUpdateArray, bool bPassIndex)
        {
            int nLength;
            __Usual uVal;
            nLength = aArray.Length;
            if (nStart == 0)
                throw Error.ArgumentError("VULCANRTFUNCS.FUNCTIONS:_AEVALHELPER", "nStart", 3u, SR.GetString("ArgCannotBeZero"), new __Array(new __Usual[] { (__Usual)nStart }));
            if (nCount != 0)
            {
                // A negative start counts from the end. With 5 elements, -1 becomes 5 and -2
                // becomes 4.
                if (nStart < 0)
                    nStart = nLength + 1 + nStart;
                if (nCount > 0)
                {
                    // A forward range is clipped at the array end. Start 2 with count 10 over 5
                    // elements visits elements 2 to 5.
                    int nEnd = Math.Min(nStart + (nCount - 1), nLength);
                    for (int n = nStart; n <= nEnd; n++)
                    {
                        if (bPassIndex)
                            uVal = Eval(cbBlock, new __Usual[] { aArray.__GetElement(n - 1), (__Usual)n });
                        else
                            uVal = Eval(cbBlock, new __Usual[] { aArray.__GetElement(n - 1) });
                        if (bUpdateArray)
                            aArray.__SetElement(uVal, n - 1);
                    }
                }
                else
                {
                    // A backward range stops at element 1. Start 5 with count -2 gives nEnd 4, so
                    // elements 5 and 4 are visited in that order.
                    int nEnd = Math.Max(1, nStart + nCount + 1);
                    for (int n = nStart; n >= nEnd; n--)
                    {
                        if (bPassIndex)
                            uVal = Eval(cbBlock, new __Usual[] { aArray.__GetElement(n - 1), (__Usual)n });
                        else
                            uVal = Eval(cbBlock, new __Usual[] { aArray.__GetElement(n - 1) });
                        if (bUpdateArray)
                            aArray.__SetElement(uVal, n - 1);
                    }
                }
            }

            return aArray;
        }

        /// <summary>
        /// Returns n unchanged when nBase is 0, which avoids a division by zero.
        /// </summary>
        public static __Usual Mod(__Usual n, __Usual nBase)
        {
            __Usual uResult;
            if (nBase == (__Usual)0)
                return n;
            uResult = n % nBase;
            // When the remainder and the base have opposite signs, their product is negative and
            // the base is added. The result then takes the base's sign. For example, a remainder
            // of -1 with base 3 gives 2.
            return uResult * nBase < (__Usual)0 ? uResult + nBase : uResult;
        }

        public static string MLine3(string cMemo, uint nLineNum, ref uint nIndex)
        {
            nIndex = 0;
            return GetMemoLine(cMemo, nLineNum, 79, 4, true, false, ref nIndex);
        }

        public static bool DBDelete()
        {
            // A failed delete goes through DoError, and whatever DoError returns becomes the
            // result.
            bool l = VODBDelete();
            if (!l)
                l = (bool)DoError("DBDELETE");
            return l;
        }

        [Obsolete("'SetMaxThreadDynSpace()' is not supported and has no effect", false)]
        public static uint SetMaxThreadDynSpace(uint dwBytes)
        {
            return 0;
        }

        // DBF functions
        public static uint VODBSetSelect(int siNewArea)
        {
            // -1 and 0 both ask RDDBase for an empty area, with different flags to FindEmptyArea.
            // Any other value names the area directly.
            if (siNewArea == -1)
                siNewArea = (int)RDDBase.FindEmptyArea(false);
            else if (siNewArea == 0)
                siNewArea = (int)RDDBase.FindEmptyArea(true);
            // Area 0 or a number above MaxWorkareas raises a database error and leaves the current
            // area unchanged. The requested number is still returned.
            if (siNewArea == 0 || siNewArea > (int)RDDBase.MaxWorkareas)
                RaiseDbError("VULCANRTFUNCS.FUNCTIONS:VODBSETSELECT", (uint)Vulcan.Runtime.SubCodes.EDB_SELECT, "siNewArea", 1u);
            else
                Vulcan.Runtime.State.CurrentWorkarea = (uint)siNewArea;
            return (uint)siNewArea;
        }

        // Eval functions
        public static bool __CanEval(__Usual oBlock)
        {
            // A value can be evaluated when it is a codeblock, or an object that has a method
            // named EVAL.
            if (IsCodeBlock(oBlock))
                return true;
            if (oBlock.IsObject)
            {
                if (IsMethod(__Usual.ToObject(oBlock), "EVAL"))
                    return true;
            }
            return false;
        }

        public static void Default(ref __Usual uVar, __Usual uValue)
        {
            // Assigns uValue only when uVar is NIL, so an argument the caller supplied, even a
            // false or empty one, is kept.
            if (IsNil(uVar))
                uVar = uValue;
        }

        [SuppressUnmanagedCodeSecurity]
        public static unsafe bool FFLock(void* pHandle, int lOffset, uint dwLength)
        {
            // The offset is passed as the low 32 bits and the high parts are 0. The result also
            // sets NetErr and FError: on failure the error is recorded through __SetFError, and on
            // success FError is cleared to 0.
            bool lLocked = LockFile((IntPtr)pHandle, (uint)lOffset, 0u, dwLength, 0u);
            if (!lLocked)
            {
                NetErr(true);
                __SetFError();
            }
            else
            {
                NetErr(false);
                FError(0u);
            }
            return lLocked;
        }

        public static string Version()
        {
            return "Vulcan.NET 1.1.212.0";
        }

        public static __Array ArrayProtect(__Array a)
        {
            // Locks the array in place. The caller gets back the same instance, not a copy.
            a.Lock(true);
            return a;
        }

        [ClipperCallingConvention(new string[] { "cAlias", "bKey", "cKey" })]
        public static __Usual OrdSetRelation(params __Usual[] a)
        {
            __Usual cAlias = default(__Usual);
            __Usual cCobKey = default(__Usual);
            __Usual cKey = default(__Usual);
            if (a != null)
            {
                if (a.Length > 0)
                {
                    cAlias = a[0];
                    if (a.Length > 1)
                    {
                        cCobKey = a[1];
                        if (a.Length > 2)
                            cKey = a[2];
                    }
                }
            }
            // Sets the relation first, then sets both OrdScope values, 0 and 1, to the key
            // argument inside the alias's workarea. Each scope call is wrapped in push and pop, so
            // the selected workarea is restored after each one.
            DBSetRelation(new __Usual[] { cAlias, cCobKey, cKey });
            __pushWorkarea(cAlias);
            OrdScope(new __Usual[] { (__Usual)0, cCobKey });
            __popWorkarea();
            __pushWorkarea(cAlias);
            OrdScope(new __Usual[] { (__Usual)1, cCobKey });
            __popWorkarea();

            return __Usual._NIL;
        }

        public static string ProperA(ref string c)
        {
            // overwrite string with Proper version (see Proper())
            c = Proper(c);
            return c;
        }

        /// <summary>
        /// Returns the 1-based index of the first element for which the block returns true, or 0.
        /// nSize acts as the end index. Direction comes from comparing the ends, and nCount limits
        /// how many elements are tested. For example, nStart 2, nSize 5 and nCount 2 test only
        /// elements 2 and 3.
        /// </summary>
        internal static uint FindIndex(__Array a, __Usual x, uint nStart, uint nCount, uint nSize)
        {
            uint nPos = 0;
            __Usual xVal;
            if (nStart < nSize)
            {
                for (uint nInd = nStart; nInd <= nSize; nInd++)
                {
                    if (nCount != 0)
                    {
                        xVal = a.__GetElement((int)nInd - 1);
                        if ((bool)Eval(x, new __Usual[] { xVal }))
                        {
                            nPos = nInd;
                            break;
                        }
                        nCount--;
                    }
                    else
                    {
                        break;
                    }
                }
            }
            else
            {
                // When nStart is not below nSize, the search runs backwards. Equal ends test that
                // single element.
                for (uint nInd = nStart; nInd >= nSize; nInd--)
                {
                    if (nCount != 0)
                    {
                        xVal = a.__GetElement((int)nInd - 1);
                        if ((bool)Eval(x, new __Usual[] { xVal }))
                        {
                            nPos = nInd;
                            break;
                        }
                        nCount--;
                    }
                    else
                    {
                        break;
                    }
                }
            }
            return nPos;
        }

        /// <summary>
        /// Same search as the __Usual overload, but with a Codeblock as the test.
        /// </summary>
        internal static uint FindIndex(__Array a, Codeblock seekVal, uint nStart, uint nCount, uint nSize)
        {
            uint nPos = 0;
            __Usual xVal;
            if (nStart < nSize)
            {
                for (uint nInd = nStart; nInd <= nSize; nInd++)
                {
                    if (nCount != 0)
                    {
                        xVal = a.__GetElement((int)nInd - 1);
                        if ((bool)Eval(seekVal, new __Usual[] { xVal }))
                        {
                            nPos = nInd;
                            break;
                        }
                        nCount--;
                    }
                    else
                    {
                        break;
                    }
                }
            }
            else
            {
                for (uint nInd = nStart; nInd >= nSize; nInd--)
                {
                    if (nCount != 0)
                    {
                        xVal = a.__GetElement((int)nInd - 1);
                        if ((bool)Eval(seekVal, new __Usual[] { xVal }))
                        {
                            nPos = nInd;
                            break;
                        }
                        nCount--;
                    }
                    else
                    {
                        break;
                    }
                }
            }
            return nPos;
        }

        internal static __Array GetTypeHierarchy(Type t)
        {
            // Collects type names as symbols from t up through each BaseType, most derived first.
            // A class that derives directly from object gives its own name, then Object.
            __Array a = new __Array(new __Usual[0]);
            while (t != null)
            {
                AAdd(a, (__Usual)(__Symbol)t.Name);
                t = t.BaseType;
            }
            return a;
        }

        [SuppressUnmanagedCodeSecurity]
        public static unsafe PszPointer Ansi2OemBuff(PszPointer pszDest, PszPointer pszSource, uint dwCount)
        {
            // CharToOemBuffA converts dwCount bytes from the source buffer into the destination.
            // The destination pointer is returned so calls can be chained.
            CharToOemBuffA((void*)pszSource, (void*)pszDest, dwCount);
            return pszDest;
        }

        public static unsafe uint FPuts3(void* pHandle, string c, uint dwCount)
        {
            return unchecked(FPuts(pHandle, c, dwCount));
        }

        /// <summary>
        /// The pointer overload converts the buffer to a string and uses the same FileFinder count
        /// as the string overload.
        /// </summary>
        public static uint FFCount(PszPointer pszFile, uint wAttr)
        {
            return FileFinder.FFCount(Psz2String(pszFile), wAttr);
        }

        public static uint FFCount(string sFile, uint wAttr)
        {
            return FileFinder.FFCount(sFile, wAttr);
        }

        public static PszPointer Cast2Psz(string s)
        {
            return new PszPointer(s);
        }

        [ClipperCallingConvention(new string[] { "uOrder", "cOrdBag" })]
        public static string OrdSetFocus(params __Usual[] a)
        {
            __Usual uOrder = default(__Usual);
            __Usual cOrdBag = default(__Usual);
            string retVal = "";
            if (a != null)
            {
                if (a.Length > 0)
                {
                    uOrder = a[0];
                    if (a.Length > 1)
                        cOrdBag = a[1];
                }
            }
            // A missing order bag becomes "", so VODBOrdSetFocus always receives a string. The
            // returned text is whatever that call writes back through retVal.
            Default(ref cOrdBag, (__Usual)"");
            VODBOrdSetFocus((string)cOrdBag, uOrder, ref retVal);
            return retVal;
        }

        [ClipperCallingConvention(new string[] { "xAlias", "uCobKey", "cKey" })]
        public static bool DBSetRelation(params __Usual[] a)
        {
            __Usual xAlias = default(__Usual);
            __Usual uCobKey = default(__Usual);
            __Usual cKey = default(__Usual);
            bool retVal;
            string cAlias = "";
            if (a != null)
            {
                if (a.Length > 0)
                {
                    xAlias = a[0];
                    if (a.Length > 1)
                    {
                        uCobKey = a[1];
                        if (a.Length > 2)
                            cKey = a[2];
                    }
                }
            }
            // A missing key expression is passed on as an empty string.
            if (IsNil(cKey))
                cKey = (__Usual)"";
            uint xType = UsualType(xAlias);
            // A string alias that Val reads as non-zero is treated as an area number and mapped to
            // that area's alias. For example, "3" gives the alias of area 3, while "CUSTOMER"
            // reads as 0 and is used as given.
            if (xType == (uint)Vulcan.UsualType.STRING)
            {
                uint nArea = (uint)Val((string)xAlias);
                if (nArea == 0)
                    cAlias = (string)xAlias;
                else
                    cAlias = Alias(new __Usual[] { (__Usual)nArea });
            }
            else
            {
                cAlias = Alias(new __Usual[] { xAlias });
            }
            retVal = VODBSetRelation(cAlias, uCobKey, (string)cKey);
            // On failure the result of DoError replaces false.
            if (!retVal)
                retVal = (bool)DoError("DBSETRELATION");
            return retVal;
        }

        public static uint FAttrib()
        {
            return FileFinder.FAttrib();
        }

        [Obsolete("'Oem2OAnsiA()' is not supported, use Oem2Ansi() or Oem2AnsiBuff() instead", true)]
        public static string Oem2OAnsiA(string c)
        {
            return c;
        }

        /// <exclude/>
        public static unsafe uint _NGet(PszPointer p, uint dwOffset)
        {
            uint b = 0;
            // Reads one byte at dwOffset. A null pointer returns 0 without being dereferenced.
            if (p != new PszPointer((string)null))
                b = ((byte*)p)[(int)dwOffset];
            return b;
        }

        public static uint AtCLine(string cSearch, string cTarget)
        {
            // Both strings are uppercased before AtLine, which makes the search case-insensitive.
            return AtLine(cSearch.ToUpper(), cTarget.ToUpper());
        }

        public static uint MBRat2(string cSearch, string cTarget)
        {
            return RAt(cSearch, cTarget);
        }

        public static __Usual UsualVal(__Usual u)
        {
            return u;
        }

        public static uint MemTotal()
        {
            return LastErrorCode;
        }

        public static bool DBCopyStruct(string cFile, __Array aFields)
        {
            // The current workarea's structure is passed through __DBFLEDIT with aFields, and the
            // result becomes the structure of the new file cFile.
            return DBCreate(new __Usual[] { (__Usual)cFile, (__Usual)__DBFLEDIT(DBStruct(), aFields, null) });
        }

        public static unsafe string FGets2(void* pHandle, uint dwCount)
        {
            return FGets(pHandle, dwCount);
        }

        [Obsolete("'_VOFreeLibrary()' is not supported. Assemblies cannot be unloaded.", true)]
        public static unsafe bool _VOFreeLibrary(void* hModule)
        {
            return false;
        }

        public static __Usual _GetCmdLine()
        {
            return (__Usual)System.Environment.CommandLine;
        }

        public static int DirRemove(string c)
        {
            // Returns 0 on success and -1 on any exception. DirectoryInfo.Delete() without
            // arguments does not recurse, so a directory that is not empty gives -1.
            int ret = 0;
            try
            {
                new DirectoryInfo(c).Delete();
            }
            catch
            {
                ret = -1;
            }
            return ret;
        }

        public static string DToS(__VODate d)
        {
            string r;
            // A date with value 0 becomes eight spaces, the same width as the eight-digit
            // year-month-day text used for other dates.
            if (d == new __VODate(0L))
                r = "        ";
            else
                r = d.ToDateTime().ToString("yyyyMMdd");
            return r;
        }

        internal static uint CheckWorkarea(string sFuncName)
        {
            // Returns the current area number when it has a workarea. Otherwise error info is set
            // for sFuncName and 0 is returned.
            uint nArea = Vulcan.Runtime.State.CurrentWorkarea;
            if (RDDBase.GetArea(nArea) == null)
            {
                SetErrorInfo(sFuncName);
                nArea = 0;
            }
            return nArea;
        }

        public static string CharEven(string c)
        {
            return TakeAlternateChars(c, true);
        }

        [ClipperCallingConvention(new string[] { })]
        [Obsolete("'GetDefaultDir()' is not supported", true)]
        public static string GetDefaultDir(params __Usual[] a)
        {
            return "";
        }

        [System.Diagnostics.DebuggerStepThrough]
        public static __Usual __FieldGetNum(uint fieldpos)
        {
            __Usual uValue = default(__Usual);
            VODBFieldGet(fieldpos, ref uValue);
            return uValue;
        }

        [SuppressUnmanagedCodeSecurity]
        [ClipperCallingConvention(new string[] { })]
        public static void DebOut(params __Usual[] a)
        {
            // Joins all arguments as strings with ", " between them and sends the line through
            // OutputDebugStringW. __GetFParam__ is called with 1-based positions.
            StringBuilder sb = new StringBuilder();
            int nCount = a != null ? a.Length : 0;
            for (int i = 1; i <= nCount; i++)
            {
                if (i != 1)
                    sb.Append(", ");
                sb.Append(AsString(__GetFParam__((uint)i, a)));
            }
            OutputDebugStringW(sb.ToString());
        }

        [ClipperCallingConvention(new string[] { "c", "nStart", "nLength" })]
        public static string MBSubStr(params __Usual[] a)
        {
            __Usual c = default(__Usual);
            __Usual nStart = default(__Usual);
            __Usual nLength = default(__Usual);
            if (a != null && a.Length > 0)
            {
                c = a[0];
                if (a.Length > 1)
                {
                    nStart = a[1];
                    if (a.Length > 2)
                        nLength = a[2];
                }
            }
            // Missing arguments go to SubStr as default values.
            return SubStr(new __Usual[] { c, nStart, nLength });
        }

        public static bool IsNil(__Usual u)
        {
            return u.IsNil;
        }

        public static __Array OOPTree(object o)
        {
            return BuildTypeDescriptor(o.GetType());
        }

        public static __Symbol ConcatAtom(__Symbol s1, __Symbol s2)
        {
            return new __Symbol(s1, s2);
        }

        public static string DosErrString(uint strid)
        {
            string str;
            // The resource key is built from the number, so code 2 looks up "RT_MSG_DOSERR_2". A
            // missing or empty entry falls back to the unknown-error message.
            str = SR.GetString("RT_MSG_DOSERR_" + strid.ToString());
            if (string.IsNullOrEmpty(str))
                str = SR.GetString("RT_MSG_ERR_UNKNOWN");
            return str;
        }

        public static __Usual IVarPut(object oObject, string sInstanceVar, __Usual uValue)
        {
            // A null object and an empty member name are rejected as arguments 1 and 2 before any
            // member lookup.
            if (oObject == null)
                throw Error.NullArgumentError("VULCANRTFUNCS.FUNCTIONS:IVARPUT", "oObject", 1u);
            if (string.IsNullOrEmpty(sInstanceVar))
                throw Error.NullArgumentError("VULCANRTFUNCS.FUNCTIONS:IVARPUT", "sInstanceVar", 2u);
            return SetInstanceVariable(oObject, sInstanceVar, uValue, false);
        }

        public static PszPointer StringAlloc(string s)
        {
            return new PszPointer(s);
        }

        public static unsafe PszPointer PszAlloc(PszPointer p)
        {
            // Copies Length + 1 bytes, the terminating byte included, into a new MemAlloc block. A
            // null pointer is returned as is. The copy is MemAlloc memory, which MemoRead shows
            // being released with MemFree.
            return p.IsNull ? p : new PszPointer((IntPtr)MemCopy(MemAlloc(p.Length + 1), p, p.Length + 1));
        }

        /// <exclude/>
        [CLSCompliant(false)]
        public static unsafe void* String2Mem(string s)
        {
            void* bData = null;
            if (s != null)
            {
                // Bytes come from the Windows code page in the runtime state. One extra byte is
                // allocated past the data, and it is not written here.
                Encoding encCodePage = Encoding.GetEncoding((int)Vulcan.Runtime.State.WinCodePage);
                byte[] byteData = encCodePage.GetBytes(s);
                int dwTmpLen = byteData.Length;
                bData = MemAlloc((uint)(dwTmpLen + 1));
                Marshal.Copy(byteData, 0, (IntPtr)bData, dwTmpLen);
            }
            return bData;
        }

        public static bool DBUnlockAll()
        {
            return VODBUnlockAll();
        }

        [ClipperCallingConvention(new string[] { "uOrder", "cOrdBag" })]
        public static string OrdName(params __Usual[] a)
        {
            __Usual uOrder = default(__Usual);
            __Usual cOrdBag = default(__Usual);
            string retVal;
            if (a != null)
            {
                if (a.Length > 0)
                {
                    uOrder = a[0];
                    if (a.Length > 1)
                        cOrdBag = a[1];
                }
            }
            // A missing order bag becomes "" before DBOrderInfo is asked for the DBOI_NAME of
            // uOrder.
            if (IsNil(cOrdBag))
                cOrdBag = (__Usual)"";
            retVal = (string)DBOrderInfo(new __Usual[] { (__Usual)(int)Vulcan.RDD.DBOrderInfo.DBOI_NAME, cOrdBag, uOrder });

            return retVal;
        }

        /// <summary>
        /// Formats an integer into uiLen characters. With decimals, there must be room for at least
        /// one integer digit before the point, or the result is all '*'. Width 3 with 2 decimals
        /// gives 0 and "***". Width 2 with 2 decimals wraps in uint and reads as -1 after the int
        /// cast, so it also gives stars.
        /// </summary>
        internal static string FormatFixedNumber(int lSource, uint uiLen, uint uiDec)
        {
            string cRetVal = "";
            int nLen = (int)uiLen;
            try
            {
                if (uiDec != 0)
                {
                    if ((int)(uiLen - uiDec - 1) > 0)
                        cRetVal = FormatFloat((__VOFloat)lSource, uiLen, uiDec, nLen);
                    else
                        cRetVal = new string('*', (int)uiLen);
                }
                else
                {
                    cRetVal = FormatIntFixedWidth(lSource, nLen);
                }
            }
            catch
            {
            }

            return cRetVal;
        }

        [ClipperCallingConvention(new string[] { "nRelation" })]
        public static string DBRelation(params __Usual[] a)
        {
            __Usual nRelation = default(__Usual);
            string cAlias = "";
            if (a != null)
            {
                if (a.Length > 0)
                    nRelation = a[0];
            }
            // Relation 1 is used when none is given. A failed lookup returns "" after DoError.
            Default(ref nRelation, (__Usual)1);
            if (!VODBRelation((uint)nRelation, ref cAlias))
            {
                cAlias = "";
                DoError("DBRELATION");
            }
            return cAlias;
        }

        public static short Row()
        {
            return (short)System.Console.CursorTop;
        }

        public static bool DBJoinAppend(uint nSelect, _JOINLIST struList)
        {
            bool retValue;
            retValue = VODBJoinAppend(nSelect, struList);
            // A failed join goes through DoError, and its result is returned instead of false.
            if (!retValue)
                retValue = (bool)DoError("DBJOINAPPEND");
            return retValue;
        }

        public static string SetColor()
        {
            return Vulcan.Runtime.State.Color;
        }

        /// <summary>
        /// Reports a line break when the character at nPos is 13 or 141 and the next character is
        /// '\n'. The pair is returned as a combined code, 0x0D0A or 0x8D0A. For "a\r\nb" at nPos 1,
        /// the result is true with 0x0D0A. A position at the last character gives false, because
        /// nPos + 1 must be in range.
        /// </summary>
        internal static bool IsLineBreak(string cMemo, int nPos, ref int nCrLf)
        {
            nCrLf = 0;
            if (nPos + 1 < cMemo.Length && cMemo[nPos + 1] == '\n')
            {
                int nChar = cMemo[nPos];
                if (nChar == 13)
                    nCrLf = 0x0D0A;
                else if (nChar == 141)
                    nCrLf = 0x8D0A;
            }
            return nCrLf != 0;
        }

        public static uint IVarPutInfo(object o, string cName)
        {
            // Asks GetMemberAccessKind about cName with false as its flag.
            return GetMemberAccessKind(o, cName, false);
        }
    }
}
