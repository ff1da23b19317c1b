using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Vulcan;
using Vulcan.Internal;
using System.Windows.Forms;
using System.IO;
#pragma warning disable 1591

namespace VulcanRTFuncs
{
    public sealed partial class Functions
	{
        /// <summary>
        /// Create (or open) a table with the given structure in a workarea using the given RDD.
        /// </summary>
        /// <param name="cName">Name of the table file</param>
        /// <param name="aStru">Array with the field structure</param>
        /// <param name="rddType">Type of the RDD to use</param>
        /// <param name="lNew">True to select a new workarea, false to use (and close) the current one</param>
        /// <param name="cAlias">Alias for the workarea; derived from the file name when empty</param>
        /// <param name="cDelim">Delimiter for delimited files</param>
        /// <param name="lKeep">True to keep the table open afterwards</param>
        /// <param name="lJustOpen">True to open the table instead of creating it</param>
        /// <returns>True if successful, false otherwise</returns>
        /// <seealso cref="Functions.VODBCreate"/>
        public static bool VODBCreate(string cName, Vulcan.__Array aStru, Type rddType, bool lNew, string cAlias, string cDelim, bool lKeep, bool lJustOpen)
        {
            uint nPrevArea = 0;
            bool lOk = false;

            if (String.IsNullOrEmpty(cName))
                RaiseDbError("VULCANRTFUNCS.FUNCTIONS:VODBCREATE", (uint)Vulcan.Runtime.SubCodes.EDB_USE, "cName", 1, new Vulcan.__Array(new Vulcan.__Usual[] { (Vulcan.__Usual)cName }));
            else if (aStru == null)
                RaiseDbError("VULCANRTFUNCS.FUNCTIONS:VODBCREATE", (uint)Vulcan.Runtime.SubCodes.EDB_USE, "aStru", 2);
            else if (lNew && !VODBSelect(0, ref nPrevArea))
                SetErrorInfo("VULCANRTFUNCS.FUNCTIONS:VODBCREATE", 20, (uint)Vulcan.Runtime.SubCodes.EDB_NOFREEAREA);
            else
                lOk = true;

            uint nArea = Vulcan.Runtime.State.CurrentWorkarea;
            if (lOk && !lNew)
                Vulcan.RDD.RDDBase.CloseArea(nArea);

            if (lOk && String.IsNullOrEmpty(cAlias))
            {
                lOk = TryGetAliasFromFile(cName, ref cAlias);
                if (!lOk)
                    RaiseDbError("VULCANRTFUNCS.FUNCTIONS:VODBCREATE", (uint)Vulcan.Runtime.SubCodes.EDB_BADALIAS, "cAlias", 5, new Vulcan.__Array(new Vulcan.__Usual[] { (Vulcan.__Usual)cAlias }));
            }

            if (lOk)
            {
                lOk = IsAliasFree(cAlias);
                if (!lOk)
                    RaiseDbError("VULCANRTFUNCS.FUNCTIONS:VODBCREATE", (uint)Vulcan.Runtime.SubCodes.EDB_DUPALIAS, "cAlias", 5, new Vulcan.__Array(new Vulcan.__Usual[] { (Vulcan.__Usual)cAlias }));
            }

            if (lOk)
            {
                Vulcan.RDD.RDDBase rdd = CreateRddInstance(rddType);
                if (rdd == null)
                {
                    RaiseDbError("VULCANRTFUNCS.FUNCTIONS:VODBCREATE", (uint)Vulcan.Runtime.SubCodes.EDB_CREATEINSTANCE, "rddType", 3, new Vulcan.__Array(new Vulcan.__Usual[] { __Usual.op_Implicit(rddType) }));
                    lOk = false;
                }
                else
                {
                    cAlias = cAlias.ToUpperInvariant();
                    lOk = Vulcan.RDD.RDDBase.SetArea(Vulcan.Runtime.State.CurrentWorkarea, cAlias, rdd);
                    if (!String.IsNullOrEmpty(cDelim))
                    {
                        object oDelim = cDelim;
                        rdd.Info(Vulcan.RDD.DBInfo.DBI_SETDELIMITER, ref oDelim);
                    }
                    if (lOk)
                    {
                        lOk = rdd.CreateFields(ToDbfFields(aStru));
                        Vulcan.RDD.DBOPENINFO openInfo = new Vulcan.RDD.DBOPENINFO();
                        openInfo.sName = System.IO.Path.ChangeExtension(cName, null);
                        openInfo.sExt = System.IO.Path.GetExtension(cName);
                        if (__StringEquals(Right(cName, 1u), "."))
                            openInfo.sExt = ".";
                        openInfo.fShared = false;
                        openInfo.fReadOnly = false;
                        openInfo.sAlias = cAlias;
                        openInfo.uiArea = Vulcan.Runtime.State.CurrentWorkarea;
                        if (lJustOpen)
                            lOk = rdd.Open(openInfo);
                        else
                            lOk = rdd.Create(openInfo);
                        if (!lOk)
                        {
                            rdd.Dispose();
                            Vulcan.RDD.RDDBase.SetArea(Vulcan.Runtime.State.CurrentWorkarea, null, null);
                            if (nPrevArea != 0)
                                Vulcan.Runtime.State.CurrentWorkarea = nPrevArea;
                        }
                    }
                }

                if (lOk && !lKeep)
                {
                    lOk = Vulcan.RDD.RDDBase.CloseArea(Vulcan.Runtime.State.CurrentWorkarea);
                    if (nPrevArea != 0)
                        Vulcan.Runtime.State.CurrentWorkarea = nPrevArea;
                }
            }
            return lOk;
        }

        /// <summary>
        /// Fill the runtime error info with a BASE subsystem error for the given function.
        /// </summary>
        /// <param name="funcName">Name of the function that raised the error</param>
        /// <param name="subcode">Error subcode</param>
        internal static void SetErrorInfo(string funcName, uint subcode)
        {
            Vulcan.Runtime.ErrorInfo errInfo = Vulcan.Runtime.State.ErrInfo;
            errInfo.Clear();
            errInfo.SubSystem = "BASE";
            errInfo.Severity = 2;
            errInfo.GenCode = (uint)Vulcan.Runtime.GenCodes.EG_SYNTAX;
            errInfo.SubCode = subcode;
            errInfo.FuncSym = funcName;
        }

        /// <summary>
        /// ArrayPut() sets a value in an array and returns the value.
        /// </summary>
        /// <param name="a">Reference to an array</param>
        /// <param name="nIndex">An index, 1-based.</param>
        /// <param name="uValue">A value to put in the array</param>
        /// <returns>Value parameter.</returns>
        /// <seealso cref="Functions.ArrayPut"/>
        public static Vulcan.__Usual ArrayPut(Vulcan.__Array a, UInt32 nIndex, Vulcan.__Usual uValue)
        {
            a.__SetElement(uValue, (int)nIndex-1);
            return uValue;
        }

        #region Obsolete functions
        /// <summary>
        /// Always returns null, thread functions are not supported
        /// </summary>
        /// <seealso cref="Functions.CreateVOThread"/>
        [Obsolete("'CreateVOThread()' is not supported. Use System.Threading.Thread to create threads", true)]
        public unsafe static void* CreateVOThread(void* pSecAttr, UInt32 nStackSize, void* pFunc, void* pParam, UInt32 dwFlags, UInt32* pdwID)
        {
            return (null);
        }

        /// <summary>
        /// Always returns 0
        /// </summary>
        /// <seealso cref="Functions.DynInfoUsed"/>
        [Obsolete("'DynInfoUsed()' is not supported", true)]
        public static UInt32 DynInfoUsed()
        {
            return 0;
        }

        /// <summary>
        /// Not supported, does nothing.
        /// </summary>
        /// <seealso cref="Functions.ExitVOThread"/>
        [Obsolete("'ExitVOThread()' is not supported. Use System.Threading.Thread to manipulate threads", true)]
        public static void ExitVOThread(Int32 nExitCode)
        {
        }
        #endregion

        /// <summary>
        /// Build array of strings, containing the names of all methods a supplied object.
        /// </summary>
        /// <param name="o">A .NET reference type instance.</param>
        /// <returns>An array of string values, each containing a method name.</returns>
        /// <seealso cref="Functions.MethodList"/>
        public static Vulcan.__Array MethodList(Object o)
        {
            return (GetMethodNames((Type)o.GetType()));
        }

        /// <summary>
        /// Get info about the current workarea's scope. Uses currently selected RDD
        /// </summary>
        /// <param name="dbsci">Class reference where the info is stored</param>
        /// <returns>True if scope was fetched, false otherwise.</returns>
        /// <seealso cref="Functions.VODBGetScope"/>
        public static bool VODBGetScope(Vulcan.RDD.DBSCOPEINFO dbsci)
        {
            Vulcan.RDD.RDDBase rdd = GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBGETSCOPE");
            if (rdd != null)
                return rdd.GetScope(dbsci);
            else
                return false;
        }

        /// <summary>
        /// Same as omitting nTries parameter in DoError().
        /// </summary>
        /// <param name="nSymFunc">Symbol on name of the function that signalize the error.</param>
        /// <returns>RetryCancelBreak: same as DefError()</returns>
        /// <seealso cref="Functions.DoError"/>
        public static Vulcan.__Usual DoError(String nSymFunc)
        {
            return DoError(nSymFunc, __Usual._NIL);
        }

        /// <summary>
        /// Signal an error in a function by sending an error to the default error handler.<br />
        /// The first parameter specifies the name of the function that threw the error.
        /// </summary>
        /// <param name="nSymFunc">Symbol on name of the function that signalize the error.</param>
        /// <param name="nTries">Number of attempts to retry operation.</param>
        /// <returns>RetryCancelBreak: same as DefError()</returns>
        /// <seealso cref="Functions.DoError"/>
        public static Vulcan.__Usual DoError(String nSymFunc, Vulcan.__Usual nTries)
        {
            Error err = Functions.ErrorBuild(Functions._VODBErrInfoPtr());
            err.FuncSym = (Vulcan.__Symbol)nSymFunc.ToUpperInvariant();
            if (!IsNil(nTries))
                err.Tries = (UInt32)nTries;
            return DefError(err);
        }

        /// <summary>
        /// Set cursor at a predefined row and column.
        /// </summary>
        /// <param name="nRow">The row that should be set</param>
        /// <param name="nCol">The column that should be set</param>
        /// <seealso cref="Functions.SetPos"/>
        public static void SetPos(Int32 nRow, Int32 nCol)
        {
            Console.SetCursorPosition(nCol, nRow);
        }


        /// <summary>
        /// Clears the current fullscreen display
        /// </summary>
        /// <seealso cref="Functions.ClearScreen"/>
        public static void ClearScreen()
        {
            Console.Clear();
        }

        /// <summary>
        /// Changes the file pointer for a binary file based on an offset value and an origin.
        /// </summary>
        /// <param name="pHandle">A handle to a file return by FCreate() or FOpen()</param>
        /// <param name="lOffset">The number of bytes to move the file pointer</param>
        /// <param name="dwOrigin">Seek mode. Valid values: FS_SET, FS_RELATIVE, FS_END</param>
        /// <returns>New file pointer position, as returned by FSeek().</returns>
        public unsafe static Int32 FSeek3(void* pHandle, Int32 lOffset, UInt32 dwOrigin)
        {
            return (FSeek(pHandle, lOffset, dwOrigin));

        }

        #region Query runtime reg data
        /// <summary>
        /// Retrieves a 32-bit integer value from the VO runtime registry key
        /// </summary>
        /// <param name="cSubKey">Name of registry subkey.</param>
        /// <param name="cKeyName">Name of registry value.</param>
        /// <returns>Value of registry entry.</returns>
        /// <seealso cref="Functions.QueryRTRegInt"/>
        public static UInt32 QueryRTRegInt(String cSubKey, String cKeyName)
        {
            String cKeyPath = "";

            // First check current user
            cKeyPath = "HKEY_CURRENT_USER\\Software\\ComputerAssociates\\CA-Visual Objects Applications";
            if (!String.IsNullOrEmpty(cSubKey)) cKeyPath += "\\" + cSubKey;
            Object oValue = Microsoft.Win32.Registry.GetValue(cKeyPath, cKeyName, null);
            if (oValue == null)
            {
                // try local machine
                cKeyPath = "HKEY_LOCAL_MACHINE\\Software\\ComputerAssociates\\CA-Visual Objects Applications";
                if (!String.IsNullOrEmpty(cSubKey)) cKeyPath += "\\" + cSubKey;
                try
                {
                    oValue = Microsoft.Win32.Registry.GetValue(cKeyPath, cKeyName, null);
                }
                catch { }
                if (oValue == null) oValue = 0;

            }
            return (System.Convert.ToUInt32(oValue));
        }
        #endregion

        /// <summary>
        /// Create a symbol for a string. VO compatibility function.
        /// </summary>
        /// <param name="s">A string value</param>
        /// <returns>A symbol for the given string value</returns>
        /// <seealso cref="Functions.SysAddAtom"/>
        public static Vulcan.__Symbol SysAddAtom(String s)
        {
            return new Vulcan.__Symbol(s);
        }


        /// <summary>
        /// Create a symbol for a string. VO compatibility function.
        /// </summary>
        /// <param name="p">A psz value</param>
        /// <returns>A symbol for the given string value</returns>
        /// <seealso cref="Functions.SysAddAtom"/>
        public static Vulcan.__Symbol SysAddAtom(Vulcan.PszPointer p)
        {
            return new Vulcan.__Symbol(Psz2String(p));
        }

        /// <summary>
        /// Move to a specific record; signals an error when positioning fails.
        /// </summary>
        /// <seealso cref="DBGoTo"/>
        public static bool DBGoTo(Vulcan.__Usual uRecId)
        {
            bool l = VODBGoTo(uRecId);
            if (!l)
                l = (bool)Functions.DoError("DBGOTO");
            return l;
        }

        #region Swap bytes/words (little<->big endian conversions)
        /// <summary>
        /// Calculate a DWORD made by swapping the high/low order words in a DWORD.
        /// </summary>
        /// <param name="d">A DWORD</param>
        /// <returns>A DWORD with the high/low words swapped</returns>
        /// <seealso cref="Functions.SwapDWord"/>
        public static UInt32 SwapDWord(UInt32 d)
        {
            return ((d << 16) | (d >> 16));
        }
        #endregion

        /// <summary>
        /// Checks if the FieldInfo is public, or a protected VO instance field when accessed from the object itself.
        /// </summary>
        internal static bool IsVoInstanceField(System.Reflection.FieldInfo fi, bool isSelf)
        {
            bool lAdd = false;
            if (fi.IsPublic)
                lAdd = true;
            else if (isSelf && (fi.IsFamily || fi.IsFamilyOrAssembly) && fi.IsDefined(typeof(Vulcan.Internal.IsVOInstanceAttribute), false))
                lAdd = true;
            return lAdd;
        }

        /// <summary>
        /// Replace a portion of a string with another string, and return the result.
        /// </summary>
        /// <param name="cTarget">String to be modified</param>
        /// <param name="nStart">Starting position (1-based)</param>
        /// <param name="nDelete">Number of characters to delete. If 0, cInsert is simply inserted without deleting.</param>
        /// <param name="cInsert">Text to insert in cTarget.</param>
        /// <returns>The modified string.</returns>
        /// <seealso cref="Functions.Stuff"/>
        public static string Stuff(string cTarget, UInt32 nStart, UInt32 nDelete, string cInsert)
        {
            if (nStart != 0) nStart--;
            if (nDelete != 0 && nStart < cTarget.Length)
                cTarget = cTarget.Remove((int)nStart, Math.Min( (int)nDelete, cTarget.Length- (int)nStart));
            if (!String.IsNullOrEmpty(cInsert))
                cTarget = cTarget.Insert(Math.Min( (int)nStart, cTarget.Length), cInsert);
            return (cTarget);

        }
        /// <summary>
        /// Modify and return the PM extension.
        /// </summary>
        /// <param name="c">New PM extension string. Will be converted to empty string if null.</param>
        /// <returns>The previous PM extension string</returns>
        /// <seealso cref="Functions.SetPMExt"/>
        public static string SetPMExt(string c)
        {
            string pReturnValue = Vulcan.Runtime.State.PMExt;
            if (c == null)
                c = "";
            Vulcan.Runtime.State.PMExt = c;
            return pReturnValue;
        }

        /// <summary>
        /// Convert a time string to a number of seconds.
        /// </summary>
        /// <param name="c">A time string in the form HH:MM:SS</param>
        /// <returns>Number of seconds elapsed since midnight</returns>
        /// <seealso cref="Functions.Secs"/>
        public static UInt32 Secs(string c)
        {
            string timeSep = "";
            uint hh, mm, ss, r = 0;

            timeSep = Chr(GetTimeSep());
            UInt32 iLen = (UInt32)(6 + (timeSep.Length * 2));
            if (c.Length > iLen)
                c = Left(c, iLen);
            if (c.Length == iLen)
            {
                hh = (UInt32)Val(Left(c, 2));
                mm = (UInt32)Val(SubStr(c, 2 + timeSep.Length + 1, 2u));
                ss = (UInt32)Val(SubStr(c, 2 + timeSep.Length + 2 + timeSep.Length + 1, 2u));
                r = 3600 * hh + 60 * mm + ss;
            }
            return r;
        }

        /// <summary>
        /// Test if the current workarea is in use.
        /// </summary>
        /// <returns>True if the current workarea is in use, false otherwise</returns>
        /// <seealso cref="Functions.Used"/>
        public static bool Used()
        {
           
     return (Vulcan.RDD.RDDBase.CurrentWorkarea!=null);
        }

        /// <summary>
        /// Mem helper, extract a line from memo string or just check if the requested line exists.
        /// </summary>
        /// <param name="cMemo">Memo string to work on</param>
        /// <param name="nLineNum">Line to get (1 based)</param>
        /// <param name="nLineLen">Preferred line length, must be positive and max line lengh (254 chars)</param>
        /// <param name="nTabSize">Number of spaces to align tab to</param>
        /// <param name="lWrap">TRUE if we should wrap line at spaces (soft wrap)</param>
        /// <param name="lJustCheck">TRUE if line existence should be only tested and method should return null</param>
        /// <param name="dOffset">Character offset in the memo where the search starts; advanced past skipped lines.</param>
        internal static string GetMemoLine(string cMemo, UInt32 nLineNum, int nLineLen, int nTabSize, bool lWrap, bool lJustCheck, ref UInt32 dOffset)
        {
            string cRet = "";
            System.Text.StringBuilder cLine = null; ;

            if (!lJustCheck)
                cLine = new System.Text.StringBuilder(nLineLen);

            if ((nLineNum > 0) && (nLineLen > 0) && !(nLineLen > 254))
            {
                if (nTabSize > nLineLen)
                    nTabSize = nLineLen;

                int iOffset = (int)dOffset;
                //first iterate through lines user isn't interested in
                nLineNum--;
                int iBytesDone = 1;
                while (((nLineNum > 0) && (iBytesDone != 0)))
                {
                    iBytesDone = WrapLineLength(cMemo, iOffset, nLineLen, nTabSize, lWrap);
                    iOffset += iBytesDone;
                    dOffset += (UInt32)iBytesDone;
                    // Now we are at the first or next line
                    nLineNum--;
                }
                // At this point nLineNum = 0
                if ((nLineNum == 0) && (iBytesDone != 0))   // we are at the proper line
                {
                    // Get the input part of the line
                    iBytesDone = WrapLineLength(cMemo, iOffset, nLineLen, nTabSize, lWrap);
                    // Now we have the length of the byte collection needed for this display line

                    // remove /n and convert Tabs
                    // Iterate over bytes to build output memo Buffer

                    int iBytesUsed = 0;
                    int iCharsUsed = 0;
                    int dByte = 0;
                    while (iBytesUsed < iBytesDone && iCharsUsed < nLineLen)
                    {
                        int c = (int)cMemo[iBytesUsed + iOffset];
                        if (IsLineBreak(cMemo, iBytesUsed + iOffset, ref dByte))
                        {
                            iBytesUsed += 2;
                            continue;
                        }
                        if (c == 9)
                        {
                            // expand the tab to the next tab position
                            int nSpaces = NextTabStop(iCharsUsed, nTabSize);
                            if (!lJustCheck)
                                cLine.Append(' ', nSpaces - iCharsUsed);
                            iCharsUsed = nSpaces;
                            iBytesUsed++;
                        }
                        else
                        {
                            if (!lJustCheck)
                                cLine.Append((char)(c));
                            iBytesUsed++;
                            iCharsUsed++;
                        }
                    }

                }       // At the proper line
            }

            if (lJustCheck)
                cRet = null;
            else
            {
                if (cLine.Length < nLineLen)
                    cLine.Append(' ', nLineLen - cLine.Length);
                cRet = cLine.ToString();
            }
            return cRet;
        }

        /// <summary>
        /// Always returns FALSE. Test if an object handle references an object from the system memory manager.
        /// </summary>
        /// <param name="o">A direct reference to an object</param>
        /// <returns>False</returns>
        /// <seealso cref="Functions.IsOldSpaceObject"/>
        [Obsolete("'IsOldSpaceObject()' is not supported and always returns FALSE")]
        public static bool IsOldSpaceObject(Object o)
        {
            return (false);
        }

        /// <summary>
        /// Set criteria for skipping duplicate key values.
        /// </summary>
        /// <param name="a">Array of parameters; the first one is passed on as the order info value.</param>
        /// <returns>True for successful function call, false otherwise</returns>
        /// <seealso cref="Functions.OrdSkipUnique"/>
        [ClipperCallingConvention(new string[] { "nCount" })]
        public static bool OrdSkipUnique(params Vulcan.__Usual[] a)
        {
            Vulcan.__Usual n = default(Vulcan.__Usual);
            if (a != null && a.Length > 0)
                n = a[0];
            return (Functions.VODBOrderInfo(46, "", Vulcan.__Usual._NIL, ref n));
        }

        /// <summary>
        /// Build the list of RDD names for a driver.
        /// </summary>
        /// <param name="xDriver">Driver name or array of driver names</param>
        /// <returns>Array of RDD names</returns>
        public static Vulcan.__Array __RddList(Vulcan.__Usual xDriver)
        {
            return __RddList(xDriver, false);
        }

        /// <summary>
        /// Build the list of RDD names for a driver, followed by the hidden RDDs.
        /// </summary>
        /// <param name="xDriver">Driver name or array of driver names</param>
        /// <param name="aHidden">Array of additional RDD names</param>
        /// <returns>Array of RDD names</returns>
        public static Vulcan.__Array __RddList(Vulcan.__Usual xDriver, Vulcan.__Usual aHidden)
        {
            Vulcan.__Array aryRet = null;
            bool lDbfCdx = false;
            uint xType;

            // ParamCheck
            if (IsArray(xDriver))
                xType = (uint)Vulcan.UsualType.ARRAY;
            else if (IsString(xDriver))
            {
                if (((string)xDriver).Length == 0)
                    xDriver = (Vulcan.__Usual)RDDSetDefault();
                xType = (uint)Vulcan.UsualType.STRING;
            }
            else
            {
                xDriver = (Vulcan.__Usual)RDDSetDefault();
                xType = (uint)Vulcan.UsualType.STRING;
            }

            if (xType == (uint)Vulcan.UsualType.ARRAY)
                aryRet = (Vulcan.__Array)xDriver;
            else if (xType == (uint)Vulcan.UsualType.STRING)
            {
                aryRet = new Vulcan.__Array(new Vulcan.__Usual[0]);
                bool lUseFox;
                if (Vulcan.__Usual.__InexactEquals(xDriver, "DBFNTX") || Vulcan.__Usual.__InexactEquals(xDriver, "_DBFCDX"))
                    lUseFox = true;
                else if (Vulcan.__Usual.__InexactEquals(xDriver, "DBFCDX"))
                {
                    lDbfCdx = true;
                    lUseFox = true;
                    xDriver = (Vulcan.__Usual)"_DBFCDX";
                }
                else if (Vulcan.__Usual.__InexactEquals(xDriver, "DBFMDX"))
                    lUseFox = true;
                else
                {
                    lUseFox = false;
                    lDbfCdx = false;
                }
                if (lUseFox)
                    AAdd(aryRet, (Vulcan.__Usual)"DBF");
                AAdd(aryRet, xDriver);
                if (lDbfCdx)
                    AAdd(aryRet, (Vulcan.__Usual)"DBFCDX");
            }

            if (UsualType(aHidden) == (uint)Vulcan.UsualType.ARRAY)
            {
                uint nLen = ALen((Vulcan.__Array)aHidden);
                for (uint i = 1; i <= nLen; i++)
                    AAdd(aryRet, ((Vulcan.__Array)aHidden).__GetElement((int)i - 1));
            }
            return (aryRet);
        }

        /// <summary>
        /// Define the maximum number of kids an object can register at one time (do nothing in .net)
        /// </summary>
        /// <param name="dwCount"></param>
        /// <returns>0</returns>
        /// <seealso cref="Functions.SetMaxRegisteredKids"/>
        [Obsolete("'SetMaxRegisteredKids()' is not supported and has no effect", false)]
        public static UInt32 SetMaxRegisteredKids(UInt32 dwCount)
        {
            return 0;
        }
        /// <summary>
        /// Set the runtime flag that controls LB optimizations.
        /// </summary>
        /// <param name="lEnable">New value of the flag</param>
        public static void EnableLBOptimizations(bool lEnable)
        {
            IsDisabled = lEnable;
        }

        /// <summary>
        /// Remove leading blanks from a string.
        /// </summary>
        public static String LTrim(String s)
        {
            return s.TrimStart(TrimChars);
        }

        /// <summary>
        /// Function to generate random numbers
        /// </summary>
        /// <returns>A value between 0 and 1</returns>
        /// <seealso cref="Functions.Rand"/>
        public static double Rand()
        {
            if (RandomSource == null) { RandomSource = new Random(100001); }
            return (RandomSource.NextDouble());
        }

        /// <summary>
        /// Function to generate random numbers
        /// </summary>
        /// <returns>A value between 0 and 1</returns>
        /// <seealso cref="Functions.Rand"/>
        public static double Rand(Int32 nSeed)
        {
            RandomSource = new Random((nSeed > 0) ? nSeed : (int)DateTime.Now.Ticks);
            return (RandomSource.NextDouble());
        }


        /// <summary>
        /// Function to generate random numbers
        /// </summary>
        /// <returns>A value between 0 and 1</returns>
        /// <seealso cref="Functions.Rand"/>
        public static double Rand(Vulcan.__Usual nSeed)
        {
            if (((Vulcan.__Usual)nSeed).IsNumeric)
                return (Rand((Int32)nSeed));
            else
                return (Rand());
        }

        /// <summary>
        /// Returns an empty usual value of a specific type
        /// </summary>
        /// <param name="type">The type code of the type</param>
        /// <returns>The empty Usual</returns>
        /// <seealso cref="Functions.EmptyUsual"/>
        public static Vulcan.__Usual EmptyUsual(UInt32 type)
        {
            Vulcan.__Usual uRet;

            switch (type)
            {
                case 5:     // ARRAY
                    uRet = (Vulcan.__Array)null;
                    break;
                case 11:    // BYTE
                case 13:    // WORD
                case 14:    // DWORD
                case 1:     // LONG
                case 12:    // SHORTINT
                    uRet = new Vulcan.__Usual((object)0);
                    break;
                case 3:     // FLOAT
                case 15:    // REAL4
                case 16:    // REAL8
                    uRet = new Vulcan.__Usual((object)new Vulcan.__VOFloat(0d, 0, 0));
                    break;
                case 7:     // STRING
                    uRet = new Vulcan.__Usual((object)"");
                    break;
                case 2:     // DATE
                    uRet = new Vulcan.__Usual((object)new Vulcan.__VODate(0L));
                    break;
                case 8:     // LOGIC
                    uRet = new Vulcan.__Usual((object)false);
                    break;
                case 6:     // OBJECT
                    uRet = Vulcan.__Usual.op_Implicit((object)null);
                    break;
                case 17:    // PSZ
                    uRet = Vulcan.__Usual.Psz2Usual(new Vulcan.PszPointer((String)null));
                    break;
                case 18:    // PTR
                    uRet = new Vulcan.__Usual((object)new System.IntPtr(0));
                    break;
                case 10:    // SYMBOL
                    uRet = new Vulcan.__Usual((object)new Vulcan.__Symbol((String)null));
                    break;
                case 19:    // USUAL
                    uRet = new Vulcan.__Usual(Vulcan.__Usual._NIL);
                    break;
                case 0:     // VOID
                    uRet = new Vulcan.__Usual(Vulcan.__Usual._NIL);
                    break;
                case 9:     // CODEBLOCK
                    uRet = new Vulcan.__Usual((object)null);
                    break;
                default:
                    throw Vulcan.Error.ArgumentError("VULCANRTFUNCS.FUNCTIONS:EMPTYUSUAL", "type", 1, SR.GetString("InvalidArgValue"), new Vulcan.__Array(new Vulcan.__Usual[] { (Vulcan.__Usual)type }));
            }

            return uRet;
        }

        /// <summary>
        /// Return the substring starting at a 1-based position up to the end of the string.
        /// </summary>
        /// <param name="c">Source string</param>
        /// <param name="nStart">Start position</param>
        /// <returns>The substring</returns>
        /// <seealso cref="Functions.SubStr2"/>
        public static string SubStr2(string c, UInt32 nStart)
        {
            return (__SubStr(c, (int)nStart, c.Length - (int)nStart + 1));
        }

        /// <summary>
        /// Search for a specific element in an array
        /// </summary>
        /// <param name="a"></param>
        /// <param name="x"></param>
        /// <param name="nStart"></param>
        /// <param name="nCount"></param>
        /// <param name="lExact"></param>
        /// <param name="nSize"></param>
        /// <returns></returns>
        /// <seealso cref="Functions.SearchArray"/>
        internal static uint SearchArray(Vulcan.__Array a, Vulcan.__Usual x, uint nStart, uint nCount, bool lExact, uint nSize)
        {
            uint dwRet;

            if (IsCodeBlock(x))
                dwRet = FindIndex(a, x, nStart, nCount, nSize);
            else if (lExact)
                dwRet = ArrayIndexOfFrom(a, x, nStart, nCount, nSize);
            else
                dwRet = FindInArray(a, x, nStart, nCount, nSize);
            return dwRet;
        }

        /// <summary>
        /// Modify a single unsigned byte at a specific offset in an pointer.<br />
        /// Equivalent to: ((BYTE*)p) [dwOffset] = b
        /// </summary>
        /// <param name="p">A pointer</param>
        /// <param name="dwOffset">An offset</param>
        /// <param name="b">A byte</param>
        /// <seealso cref="_NPut"/>
        public unsafe static void _NPut(Vulcan.PszPointer p, UInt32 dwOffset, Byte b)
        {
            if (p != new Vulcan.PszPointer((String)null))
                ((byte*)p)[dwOffset] = b;
        }

        /// <summary>
        /// Resize array
        /// </summary>
        /// <param name="a">Array</param>
        /// <param name="nSize">New size</param>
        /// <returns>Resized array</returns>
        /// <seealso cref="Functions.ASize"/> 
        public static Vulcan.__Array ASize(Vulcan.__Array a, UInt32 nSize)
        {
            a.Resize((int)nSize);
            return a;
        }

        /// <summary>
        /// Return the position of a field in the current work area.
        /// </summary>
        /// <param name="cFieldName">Name of the field</param>
        /// <returns>The field's numeric location within the database (1, 2, ...). If not found, this function returns 0.</returns>
        /// <seealso cref="Functions.FieldPosSym"/>
        public static UInt32 FieldPosSym(Vulcan.__Symbol cFieldName)
        {
            return (Functions.FieldPos((string)cFieldName));
        }

        /// <summary>Obtain the number of chars in any given string, including multibyte chars</summary>
        /// <param name="pszC">String to work on</param>
        /// <returns>Number of real &lt;c&gt;chars&lt;/c&gt; in string (that could be multibyte)</returns>
        /// <seealso cref="MBPszLen"/>
        public static uint MBPszLen(Vulcan.PszPointer pszC)
        {
            uint dwLenC = 0;
            uint dwPos = 0;
            uint dwRet = 0;
            if (pszC != new Vulcan.PszPointer((String)null))
            {
                // get strlen
                dwLenC = PszLen(pszC);
                // iterate string and count double byte chars as a single char
                byte b;         // helper variable
                for (; dwPos < dwLenC; dwRet++)
                {
                    // lead byte of a double byte char
                    b = pszC[dwPos];
                    if (((b >= (0x81)) && (b <= (0x9F))) || ((b >= (0xE0)) && (b <= (0xFC))))
                        dwPos += 2;
                    else
                        dwPos++;
                }
            }
            return dwRet;
        }

        /// <summary>
        /// Return the record size.
        /// </summary>
        /// <returns>Number of bytes in a record.</returns>
        /// <seealso cref="Functions.RecSize"/>
        public static int RecSize()
        {
            return (int)Functions.DBInfo((int)Vulcan.RDD.DBInfo.DBI_GETRECSIZE);
        }

        /// <summary>
        /// Return the directory of the calling assembly with backslash appended at the end of the path
        /// </summary>
        /// <returns>The directory terminated with a '\' character</returns>
        /// <seealso cref="Functions.WorkDir"/>
        public static string WorkDir()
        {
            string cDir = "";
            cDir = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetCallingAssembly().ManifestModule.FullyQualifiedName);
            if (
                    cDir[cDir.Length - 1] !=
                    System.IO.Path.DirectorySeparatorChar
                )
                cDir += System.IO.Path.DirectorySeparatorChar;
            return (cDir);
        }

        #region MemLen()

        /// <summary>Return the size in bytes of a memory block</summary>
        /// <param name="pBuffer">Pointer to a memory buffer, allocated with MemAlloc() or MemRealloc()</param>
        /// <returns>"Real" count of bytes of requested buffer if everything is OK, 0 if the pointer is erroneous.</returns>
        /// <seealso cref="MemLen"/>
        [CLSCompliant(false)]
        public unsafe static uint MemLen(void* pBuffer)
        {
            uint pReturnValue;
            MemBlockStart* pBlock = null;
            
            try
            {
                pReturnValue = 0;
                if (GetMemBlockStart(pBuffer, ref pBlock))
                    pReturnValue = pBlock->dwSize;
            }
            catch
            {
                pReturnValue = 0;
            }

            return pReturnValue;
        }
        #endregion

        /// <summary>
        /// Obtain the symbol associated with a given string.
        /// </summary>
        /// <param name="s">A string value</param>
        /// <returns>The symbol for the given string value</returns>
        /// <seealso cref="Functions.SysFindAtom"/>
        public static Vulcan.__Symbol SysFindAtom(String s)
        {
            return  Vulcan.__Symbol.Find(s);
        }

        /// <summary>
        /// Obtain the symbol associated with a given string.
        /// </summary>
        /// <param name="p">A psz value</param>
        /// <returns>The symbol for the given string value</returns>
        /// <seealso cref="Functions.SysFindAtom"/>
        public static Vulcan.__Symbol SysFindAtom(Vulcan.PszPointer p)
        {
            return  Vulcan.__Symbol.Find((String)Functions.Psz2String(p));
        }

        /// <summary>
        /// Return the position of the first occurrence of a given substring in another.
        /// </summary>
        /// <param name="cSearch">String to find</param>
        /// <param name="cTarget">Target string</param>
        /// <returns>
        /// 1-based position where the search string starts within the target, or 0 if it cannot be found.
        /// </returns>
        /// <seealso cref="Functions.At2"/>
        public static uint At2(string cSearch, string cTarget)
        {
            return (At(cSearch, cTarget));
        }

        #region Create file WinSDK code helpers
        /// <summary>
        /// Opens new file handle for use with old VO File{...} commands
        /// </summary>
        /// <param name="cFile">File name to open</param>
        /// <param name="oFileMode">File mode to open that file</param>
        /// <returns>Pointer to file handle in case of success, or -1 if error</returns>
        /// <seealso cref="Functions.OpenFileHandle"/>
        [System.Security.SuppressUnmanagedCodeSecurity]
        unsafe internal static void* OpenFileHandle(string cFile, VulcanFileMode oFileMode)
        {
            IntPtr IHndFile = CreateFile(
                cFile, oFileMode.dwAccess, oFileMode.dwShare,
                null, oFileMode.dwCreate, oFileMode.dwAttributes,
                (IntPtr)0
                );

            if (IHndFile.ToInt32() == -1)
                Functions.__SetFError();
            else
                Functions.FError(0);
            return (void*)IHndFile;
        }

        #endregion

        /// <summary>
        /// Helper for Str() and Transform() functions
        /// </summary>
        /// <param name="voflSource">Number to work</param>
        /// <param name="uiLen">Length of resulting out string</param>
        /// <param name="uiDec">Number of decimals requested</param>
        /// <returns>Formatted string, or a string of asterisks if the number does not fit</returns>
        internal static string FormatFloat(__VOFloat voflSource, uint uiLen, uint uiDec, int iStateDigits)
        {
            string cRet = "";
            uint uiRequestDec = uiDec;
            uiDec = Math.Min(15, uiDec);
            uint uiDotPos;
            uint uiLenPreDec;
            // do calculation of length
            if (uiLen > (uint)iStateDigits)
                uiLenPreDec = uiLen;
            else
            {
                // uiLen is prelen + decimal number + (if more than 0 decimal places, dot)
                uiLenPreDec = uiLen + uiDec;
                if (uiDec != 0)
                    uiLenPreDec++;      // one more for decimal separator
            }

            // make string
            cRet = (string)FormatDouble((double)voflSource, uiLenPreDec, uiDec);

            uiDotPos = (UInt32)(cRet.IndexOf('.') + 1);
            uiLenPreDec = (UInt32)cRet.Length;
            if (uiDotPos != 0)
            {
                if (uiDec != 0)
                {
                    uiDotPos--;
                    System.Text.StringBuilder cRetb = new System.Text.StringBuilder(cRet);
                    cRetb[(int)uiDotPos] = '.';
                    uiDotPos += uiDec;
                    while (uiDotPos > uiLenPreDec)
                    {
                        if (uiLenPreDec < cRetb.Length)
                            cRetb[(int)uiLenPreDec] = '0';
                        else
                            cRetb.Append('0');
                        uiLenPreDec++;
                    }
                    cRet = cRetb.ToString();
                    uiDotPos++;
                }
                else
                {
                    uiLenPreDec = (uiDotPos) - 1;	//if dec is zero, uiLen does not count point
                    uiDotPos = uiLenPreDec;
                }
            }
            else
                uiDotPos = uiLenPreDec;

            // return asterisks if requested total len is smaller than len needed for number
            if (uiDotPos > (uint)uiLen)
                return (new String('*', (int)uiLen));

            // otherwise, adjust string to the requested length and correct decimal sep when needed
            uiDotPos = (UInt32)(cRet.IndexOf('.') + 1);
            cRet = FormatNumber(cRet, uiLen, uiRequestDec);
            if ((UInt32)(cRet.IndexOf('.') + 1) < uiDotPos)
            {
                return (new String('*', (int)uiLen));
            }
            if (Vulcan.Runtime.State.Science)
                cRet = Functions.ScientificOperation(cRet, iStateDigits);
            else if ((Vulcan.Runtime.State.DecimalSep != '.') &&
                     (cRet.IndexOf('.') > -1))
                // replace  decimal separator
                cRet = cRet.Replace('.',(char)Vulcan.Runtime.State.DecimalSep);
            return (cRet);
        }

        /// <summary>
        /// Returns the current error block, creating the default error block when none is set.
        /// </summary>
        /// <seealso cref="Functions.ErrorBlock"/>
        [Obsolete("'ErrorBlock()' is not supported", false)]
        public static Vulcan.Codeblock ErrorBlock()
        {
            if (ActiveMacro == null) ActiveMacro = new Codeblocks.DefaultErrorBlock();
            return ActiveMacro;
        }

        /// <summary>
        /// Change the error block and return the previous one.
        /// </summary>
        /// <param name="cbNew">Code block to set</param>
        /// <seealso cref="Functions.ErrorBlock"/>
        [Obsolete("'ErrorBlock()' is not supported", false)]
        public static Vulcan.Codeblock ErrorBlock(Vulcan.Codeblock cbNew)
        {
            Vulcan.Codeblock errb = ErrorBlock();
            ActiveMacro = cbNew;
            return errb;
        }

        /// <summary>
        /// Returns name of NationDLL in use for current program
        /// </summary>
        /// <returns>Name of Nation DLL</returns>
        /// <seealso cref="Functions.GetNatDll"/>
        public static string GetNatDll()
        {
            return Vulcan.Runtime.State.NationDLL;
        }

        #region SetFloatDelta
        /// <summary>
        /// Returns the current value used when comparing floats.
        /// </summary>
        /// <seealso cref="Functions.SetFloatDelta"/>
        public static Vulcan.__VOFloat SetFloatDelta()
        {
            return (Vulcan.__VOFloat)Vulcan.Runtime.State.FloatDelta;
        }

        /// <summary>
        /// Returns the current value used when comparing floats and sets a new value for it.
        /// </summary>
        /// <param name="n">The new float delta</param>
        /// <seealso cref="Functions.SetFloatDelta"/>
        public static Vulcan.__VOFloat SetFloatDelta(Vulcan.__VOFloat n)
        {
            Vulcan.__VOFloat fRet = (Vulcan.__VOFloat)Vulcan.Runtime.State.FloatDelta;
            Vulcan.Runtime.State.FloatDelta = (double)n;
            return fRet;
        }
        #endregion

        /// <summary>
        /// Always returns 0
        /// </summary>
        /// <seealso cref="Functions.SetMaxDynSpace"/>
        [Obsolete("'SetMaxDynSpace()' is not supported and has no effect", false)]
        public static UInt32 SetMaxDynSpace(UInt32 dwBytes)
        {
            return 0;
        }

        /// <summary>
        /// Split a path name into its component parts.
        /// </summary>
        /// <param name="pszPathName">Full path</param>
        /// <param name="pszDrive">Drive part</param>
        /// <param name="pszDir">Directory part</param>
        /// <param name="pszFile">File name part</param>
        /// <param name="pszExt">Extension part</param>
        /// <seealso cref="Functions.SplitPath"/>
        public unsafe static void SplitPath(Vulcan.PszPointer pszPathName, Vulcan.PszPointer pszDrive, Vulcan.PszPointer pszDir, Vulcan.PszPointer pszFile, Vulcan.PszPointer pszExt)
        {
            System.Collections.Generic.List<IntPtr> hListFree = null;
            try
            {
                hListFree = new System.Collections.Generic.List<IntPtr>();

                // Get the parts as strings
                string cDrive = "";
                string cDir = "";
                string cFile = "";
                string cExt = "";
                SplitPath(Psz2String(pszPathName), ref cDrive, ref cDir, ref cFile, ref cExt);

                Vulcan.PszPointer pTmpPSZ; // holds marshalled string to safe on cDrive etc

                // Copy back from string to PSZ
                // drive
                if (pszDrive != new Vulcan.PszPointer((String)null))
                {
                    pTmpPSZ = new Vulcan.PszPointer(Vulcan.Internal.CompilerServices.String2Psz(cDrive, hListFree));
                    Functions.MemCopy((void*)pszDrive, (void*)pTmpPSZ, PszLen(pTmpPSZ) + 1);
                }
                // Directory with trailing backslash
                if (pszDir != new Vulcan.PszPointer((String)null))
                {
                    pTmpPSZ = new Vulcan.PszPointer(Vulcan.Internal.CompilerServices.String2Psz(cDir, hListFree));
                    Functions.MemCopy((void*)pszDir, (void*)pTmpPSZ, PszLen(pTmpPSZ) + 1);
                }
                // File name
                if (pszFile != new Vulcan.PszPointer((String)null))
                {
                    pTmpPSZ = new Vulcan.PszPointer(Vulcan.Internal.CompilerServices.String2Psz(cFile, hListFree));
                    Functions.MemCopy((void*)pszFile, (void*)pTmpPSZ, PszLen(pTmpPSZ) + 1);
                }
                // extension
                if (pszExt != new Vulcan.PszPointer((String)null))
                {
                    pTmpPSZ = new Vulcan.PszPointer(Vulcan.Internal.CompilerServices.String2Psz(cExt, hListFree));
                    Functions.MemCopy((void*)pszExt, (void*)pTmpPSZ, PszLen(pTmpPSZ) + 1);
                }
            }
            finally
            {
                Vulcan.Internal.CompilerServices.String2PszRelease(hListFree);
            }
        }


        /// <summary>
        /// Split a path name into its component parts.
        /// </summary>
        /// <param name="cPath">Full path</param>
        /// <param name="cDrive">Drive part</param>
        /// <param name="cDir">Directory part</param>
        /// <param name="cFile">File name part</param>
        /// <param name="cExt">Extension part</param>
        /// <seealso cref="Functions.SplitPath"/>
        public static void SplitPath(string cPath, ref string cDrive, ref string cDir, ref string cFile, ref string cExt)
        {
            cDrive = "";
            cDir = "";
            cFile = "";
            cExt = "";

            if (string.IsNullOrEmpty(cPath))
                return;

            // Drive: get colon
            uint uiPos;
            uiPos = (uint)(System.IO.Path.GetPathRoot(cPath).IndexOf(':') + 1);
            if (uiPos != 0)
            {
                cDrive = Left(cPath, uiPos);
                cPath = SubStr(cPath, uiPos + 1);
            }

            // Dir: until last system directory separator char
            if (cPath.Trim() !="")
                cDir = System.IO.Path.GetDirectoryName(cPath);

            // Fix -- check if relative or full path
            if (string.IsNullOrEmpty(cDir))
                if (cPath.StartsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                    cDir = System.IO.Path.DirectorySeparatorChar.ToString();
                else
                    cDir = "";
            else if (cDir[cDir.Length - 1] != System.IO.Path.DirectorySeparatorChar)
                cDir += System.IO.Path.DirectorySeparatorChar.ToString();

            // Get last char, and split name from extension
            cFile = System.IO.Path.GetFileNameWithoutExtension(cPath);
            cExt = System.IO.Path.GetExtension(cPath);
        }

        /// <summary>
        /// Return the memo info of a MEMO field.
        /// </summary>
        /// <param name="a">Parameter array, may contain a single or no parameter.<br />
        /// The parameter may be the column number, a symbol or a string with the name of the field.<br />
        /// If no parameter is passed, the first memo field in the workarea is used.</param>
        /// <returns>The memo info of the field.</returns>
        /// <seealso cref="Functions.DBMemoField"/>
        [ClipperCallingConvention(new string[] { "xField" })]
        public static Vulcan.__Usual DBMemoField(params Vulcan.__Usual[] a)
        {
            Vulcan.__Usual xField = default(Vulcan.__Usual);
            UInt32 colPos = 0;

            if (a != null && a.Length > 0)
                xField = a[0];

            if (IsNumeric(xField))
                colPos = (UInt32)xField;
            else if (IsSymbol(xField))
                colPos = FieldPosSym((Vulcan.__Symbol)xField);
            else if (IsString(xField))
                colPos = FieldPos((String)xField);
            else
            {
                // get position of the first M field
                UInt32 maxFields = FCount();
                for (UInt32 i = 1; i <= maxFields; i++)
                    if (DBFieldInfo((int)Vulcan.RDD.DBFieldInfo.DBS_TYPE, i) == (Vulcan.__Usual)"M")
                    {
                        colPos = i;
                        break;
                    }
            }
            return DBInfo((int)Vulcan.RDD.DBInfo.DBI_MEMOFIELD, colPos);
        }

        /// <summary>
        /// Cast a pointer to a psz Usual
        /// </summary>
        /// <param name="p">A pointer to a string</param>
        /// <returns>A Usual that contains a string</returns>
        /// <seealso cref="Functions.Psz2Usual"/>
        public static Vulcan.__Usual Psz2Usual(Vulcan.PszPointer p)
        {
            return (Vulcan.__Usual)p;
        }

        /// <summary>
        /// Returns the number of records of the table in the current workarea, or 0 if no table is in use.
        /// </summary>
        /// <returns>Number of records, or 0 if no database is in use</returns>
        /// <seealso cref="Functions.VODBLastRec"/>
        public static UInt32 VODBLastRec()
        {
            Vulcan.RDD.RDDBase rdd = GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBLASTREC");
            uint r = 0;
            if (rdd != null)
                rdd.Reccount(ref r);
            return r;
        }

        /// <summary>
        /// Always returns SW_SHOWNORMAL (1)
        /// </summary>
        /// <returns>1</returns>
        /// <seealso cref="Functions._GetCmdShow"/>
        [Obsolete("'_GetCmdShow()' is not supported and always returns SW_SHOWNORMAL")]
        public static UInt32 _GetCmdShow()
        {
            return 1;
        }

        /// <summary>
        /// Multibyte LTrim function
        /// </summary>
        /// <param name="s">String with multibyte chars (can also be non-MBCS)</param>
        /// <returns>String without leading blanks</returns>
        public static String MBLTrim(String s)
        {
         return s.TrimStart(TrimChars);
        }

        /// <summary>
        /// Convert from our array to System.Object [] array
        /// </summary>
        /// <param name="aValues">An array</param>
        /// <returns>An object array</returns>
        internal static System.Object[] ToObjectArray(Vulcan.__Array aValues)
        {
            System.Object[] oReturn = new System.Object[aValues.Length];
            for (int i = 1; i <= aValues.Length; i++)
                oReturn[i - 1] = Vulcan.__Usual.ToObject(aValues.__GetElement(i-1));
            return oReturn;
        }

        /// <summary>
        /// Convert a usual value to a string.
        /// </summary>
        /// <param name="u">Value to convert</param>
        /// <returns>The string representation of the value.</returns>
        /// <seealso cref="Functions._AsString"/>
        public static String _AsString(Vulcan.__Usual u)
        {
            return (AsString(u));
        }

        /// <summary>
        /// Write the current record buffer to the current workarea
        /// </summary>
        /// <param name="record">byte array containing record data</param>
        /// <returns>True if OK, false otherwise</returns>
        /// <seealso cref="Functions.VODBRecordPut"/>
        public static bool VODBRecordPut(byte[] record)
        {
            Vulcan.RDD.RDDBase rdd = GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBRECORDPUT");
            if (rdd != null)
                return rdd.PutRec(record);
            else
                return false;
        }


        /// <summary>
        /// Get the value of a field in the current workarea; throws an error when the field does not exist.
        /// </summary>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        [System.Diagnostics.DebuggerStepThrough]
        public static Vulcan.__Usual __FieldGet(string fieldName)
        {
            uint pos = Functions.FieldPos(fieldName);
            if (pos == 0)
                throw Vulcan.Error.VODBError(EG_ARG, (uint)Vulcan.Runtime.SubCodes.EDB_WRONGFIELDNAME, new Vulcan.__Array(new Vulcan.__Usual[] { (Vulcan.__Usual)fieldName }));

            Vulcan.__Usual uRet = default(Vulcan.__Usual);
            Functions.VODBFieldGet(pos, ref uRet);
            return uRet;
        }
    }
}
