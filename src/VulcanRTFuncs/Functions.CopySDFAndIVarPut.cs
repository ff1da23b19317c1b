/*
 * Runtime helpers that back language-level functions over the current workarea, process-wide
 * settings, strings and late-bound member access. Most workarea functions resolve the current RDD
 * through GetCurrentWorkarea, lock on it and call its method. Settings such as the date format,
 * ANSI mode, epoch and default path are read and written through the shared State object.
 * DBCopySDF creates an SDF file, copies records into it with DBTrans and restores the selected
 * area, error block and ANSI setting however it ends. SetInstanceVariable assigns a field or
 * property by name through reflection and falls back to sending NoIVarPut to the object.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security;
using System.Text;
using Vulcan;
using Vulcan.Internal;
using Vulcan.Runtime;
using Vulcan.RDD;
using Microsoft.Win32;

namespace VulcanRTFuncs
{
    public sealed partial class Functions

    {
        /// <summary>
        /// Clears orders in the bag cOrdBag of the current workarea: a NIL uOrder sets fAllTags so
        /// every tag in the bag goes, and any other value names the single order to drop. With no
        /// current workarea it returns true without doing anything.
        /// </summary>
        public static bool VODBOrdListClear(string cOrdBag, __Usual uOrder)
        {
            RDDBase db = GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBORDLISTCLEAR");
            if (db == null)
            {
                return true;
            }
            DBORDERINFO pOrderInfo = new DBORDERINFO();
            pOrderInfo.sBagName = cOrdBag;
            if (IsNil(uOrder))
            {
                pOrderInfo.fAllTags = true;
            }
            else
            {
                pOrderInfo.itmOrder = __Usual.ToObject(uOrder);
            }
            bool lRes;
            // Locking on the workarea object keeps order-list changes from running at the same
            // time as other locked operations on that area.
            lock (db)
            {
                lRes = db.OrderListDelete(pOrderInfo);
            }
            return lRes;
        }
        public static string GetDateFormat()
        {
            return State.DateFormat;
        }
        /// <summary>
        /// Only the first character is tested, so "aBC" gives true and "Abc" false; a null or empty
        /// string gives false.
        /// </summary>
        public static bool IsLower(string c)
        {
            bool lLower = false;
            if(! String.IsNullOrEmpty(c))
                lLower = Char.IsLower(c, 0);
            return lLower;
        }
        public static bool IsLower(PszPointer c)
        {
            bool lLower = false;
            // A null pointer gives false without reading the buffer; otherwise only the first byte
            // is tested.
            if (c != new PszPointer((string)null))
                lLower = Char.IsLower((Char)(c[0]));
            return lLower;
        }
        /// <summary>
        /// Ensures the stored default path ends with a directory separator, so "C:\data" is stored
        /// as "C:\data\" while "C:\data\" or "C:\data/" is kept unchanged.
        /// </summary>
        public static void SetDefault(string cPathSpec)
        {
            if(!(cPathSpec.EndsWith(Path.DirectorySeparatorChar.ToString())
            || cPathSpec.EndsWith(Path.AltDirectorySeparatorChar.ToString())))
            {
                cPathSpec += Path.DirectorySeparatorChar.ToString();
            }
            State.Default = cPathSpec;
        }
        [DebuggerStepThrough]
        public static __Usual __FieldSetWaNum(uint workarea, uint fieldpos, __Usual value)
        {
            uint oldWorkArea = State.CurrentWorkarea;
            State.CurrentWorkarea = workarea;
            try
            {
                if(!VODBFieldPut(fieldpos, value))
                {
                    DoError("__FIELDSET");
                }
            }
            finally
            {
                State.CurrentWorkarea = oldWorkArea;
            }
            return value;
        }
        [ClipperCallingConvention(new string[] { "nPointer", "nStart", "nCount" })]
        public static __Usual BLOBDirectGet(params __Usual[] a)
        {
            __Usual nPointer = default(__Usual);
            __Usual nStart = default(__Usual);
            __Usual nCount = default(__Usual);
            if(a != null)
            {
                if(a.Length > 0)
                {
                    nPointer = a[0];
                    if(a.Length > 1)
                    {
                        nStart = a[1];
                        if(a.Length > 2)
                        {
                            nCount = a[2];
                        }
                    }
                }
            }
			return DBInfo(215, new Object[]{__Usual.ToObject(nPointer), __Usual.ToObject(nStart), __Usual.ToObject(nCount)});
        }
        public static string MBSubStr2(string c, uint nStart)
        {
            return SubStr2(c, nStart);
        }
        /// <summary>
        /// Appends one entry for cDirectory to aReturn as {name, 0, date, time, attributes}, where
        /// cName, when not null, replaces the directory's own name. Hidden directories are listed
        /// only when dwAttributes has bit 2 set and system directories only when it has bit 4, so a
        /// hidden directory with dwAttributes 2 gets "HD". Any exception is swallowed and simply
        /// adds nothing.
        /// </summary>
        internal static void CollectDirectoryEntries(__Array aReturn, string cDirectory, uint dwAttributes, string cName)
        {
            string cTime = "";
            string cAttr = "";

            try
            {
                DirectoryInfo di = new DirectoryInfo(cDirectory);
                if (di.Exists)
                {
                    cAttr = "";
                    bool lContinue = true;
                    if ((di.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        cAttr += "R";
                    }
                    if ((di.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden)
                    {
                        cAttr += "H";
                        // Once lContinue is false it stays false, so a directory that is both
                        // hidden and system needs bits 2 and 4 both.
                        if (lContinue) lContinue = ((dwAttributes & 2u) == 2u);
                    }
                    if ((di.Attributes & FileAttributes.System) == FileAttributes.System)
                    {
                        cAttr += "S";
                        if (lContinue) lContinue = ((dwAttributes & 4u) == 4u);
                    }
                    if (lContinue)
                    {
                        cAttr += "D";
                        __VODate date = (__VODate)di.LastWriteTime;
                        cTime = Functions.ConTime((uint)di.LastWriteTime.Hour, (uint)di.LastWriteTime.Minute, (uint)di.LastWriteTime.Second);
                        AAdd(aReturn, new __Array(new __Usual[] { cName == null ? di.Name : cName, 0, date, cTime, cAttr }));
                    }
                }
            }
            catch
            { }
        }
        [Obsolete("'MemVarBlock()' is not supported", true)]
        public static object MemVarBlock(string cVar)
        {
            return (object)null;
        }

        [Obsolete("'SetMaxDynSize()' is not supported and has no effect")]
        public static uint SetMaxDynSize(uint dwBytes)
        {
            return 0;
        }
        /// <summary>
        /// An area of 0 means the current workarea. A number above MaxWorkareas raises a database
        /// error and an empty area only fills the shared error info, and in both cases the symbol
        /// of the empty string is returned.
        /// </summary>
        public static __Symbol VODBAliasSym(uint nArea)
        {
            string lRes = "";
            if (nArea == 0)
            {
                nArea = State.CurrentWorkarea;
            }
            if (nArea > RDDBase.MaxWorkareas)
            {
                RaiseDbError("VULCANRTFUNCS.FUNCTIONS:VODBALIASSYM", (uint)SubCodes.EDB_AREANUMBER, "nArea", 1, new __Array(new __Usual[] { nArea }));
            }
            else
            {
                RDDBase rdd = RDDBase.GetArea(nArea);
                if(rdd == null)
                {
                    SetErrorInfo("VULCANRTFUNCS.FUNCTIONS:VODBALIASSYM");
                }
                else
                {
                    lRes = RDDBase.GetAlias(nArea);
                }
            }

            return (__Symbol) lRes;
        }
        /// <summary>
        /// Builds the flag letters in the fixed order D, V, A, H, R, S from the bit values 16, 8,
        /// 32, 2, 1 and 4; for example 33 (32 + 1) gives "AR" and 0 gives "".
        /// </summary>
        public static string FAttr2String(uint dwAttributes)
        {
            String cAttr = "";
            if((dwAttributes & 16u) == 16u)
            {
                cAttr += "D";
            }
            if((dwAttributes & 8u) == 8u)
            {
                cAttr += "V";
            }
            if((dwAttributes & 32u) == 32u)
            {
                cAttr += "A";
            }
            if((dwAttributes & 2u) == 2u)
            {
                cAttr += "H";
            }
            if((dwAttributes & 1u) == 1u)
            {
                cAttr += "R";
            }
            if((dwAttributes & 4u) == 4u)
            {
                cAttr += "S";
            }
            return cAttr;
        }
        public static uint LastRec()
        {
            return VODBLastRec();
        }
        [ClipperCallingConvention(new string[] { "nKeyNo" })]
        public static bool OrdKeyGoTo(params __Usual[] a)
        {
            __Usual nKeyNo = default(__Usual);
            if (a != null && a.Length > 0)
            {
                nKeyNo = a[0];
            }
            bool res = false;
            if (IsNumeric(nKeyNo))
            {
                DBGoTop();
                DBSkip(nKeyNo - 1);
                res = true;
            }
            return res;
        }
        public static Error ErrorNew()
        {
            return new Error();
        }

        [Obsolete("'MemGrpClose()' is not supported", true)]
        public static uint MemGrpClose(uint dwGroup)
        {
            return 0;
        }
        public static _FIELDNAMES _allocFieldNames(__Array aStru)
        {
            return new _FIELDNAMES(aStru, true);
        }
        /// <summary>
        /// The empty date (value 0) gives State.DateFormat_Empty; any other date goes through
        /// DateTime.ToString with State.DateFormat_Internal as the .NET format string.
        /// </summary>
        public static string DToC(__VODate d)
        {
            string cDate = "";
            if (d == new __VODate(0))
            {
                cDate = State.DateFormat_Empty;
            }
            else
            {
                string cFormat = State.DateFormat_Internal;
                cDate = d.ToDateTime().ToString(cFormat);
            }
            return cDate;
        }
        public static string MBRTrim(string s)
        {
            return s.TrimEnd(TrimChars);
        }
        /// <summary>
        /// An empty or null field name gives a symbol built from null instead of a symbol of "".
        /// </summary>
        public static __Symbol FieldSym(uint dwPos)
        {
            String s = FieldName(dwPos);
            return ! String.IsNullOrEmpty(s) ? (__Symbol)s : new __Symbol((string)null);
        }
        public static __VODate LUpdate()
        {
            return (__VODate)DBInfo((int)Vulcan.RDD.DBInfo.DBI_LASTUPDATE);
        }
        /// <summary>
        /// Returns the previous ANSI setting so callers can restore it later, as DBCopySDF does in
        /// its finally block.
        /// </summary>
        public static bool SetAnsi(bool d)
        {
            bool lAnsi = State.Ansi;
            State.Ansi = d;
            return lAnsi;
        }
        public static bool SetAnsi()
        {
            return State.Ansi;
        }

        /// <summary>
        /// Any exception from FormatIntFixedWidth gives "" instead of propagating.
        /// </summary>
        internal static string FormatNumberSafe(int lVal)
        {
            string cRet = "";
            try
            {
                cRet = FormatIntFixedWidth(lVal, -1);
            }
            catch
            {

            }
            return cRet;
        }

        /// <summary>
        /// Assigns uValue to the member cName of oObject, case-insensitively, and returns uValue
        /// unchanged. A field is tried first, then a writable property without index parameters;
        /// when neither is found, NoIVarPut is sent with the upper-cased name as a symbol and the
        /// value. isSelf widens the search to non-public members, and an access failure throws
        /// error 16 with IVarPutSelf or IVarPut as the function name.
        /// </summary>
        internal static __Usual SetInstanceVariable(Object oObject, string cName, __Usual uValue, bool isSelf)
        {
            Type T = oObject.GetType();
            // Check for a field
            FieldInfo fieldinfo = T.GetField(cName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase 
                | (isSelf ? BindingFlags.NonPublic : BindingFlags.Default));
            if(fieldinfo != null)
            {
                if(!IsVoInstanceField(fieldinfo, isSelf))
                {
                    // No Access. Throw an error
                    throw Error.VOError(16u, isSelf ? "IVarPutSelf" : "IVarPut", "cName", 2, new __Array(new __Usual[] { cName }));
                }
                // __Usual fields take the value as it is; any other field type gets the unwrapped
                // .NET object, converted when its type does not fit.
                if (fieldinfo.FieldType == typeof(__Usual))
                {
                    fieldinfo.SetValue(oObject, uValue);
                }
                else
                {
                    Object oValue = __Usual.ToObject(uValue);
                    if (oValue == null)
                    {
                        // A NIL value can only go into a reference-type field, so a value-type
                        // field gets a late-bound conversion error here.
                        if (! fieldinfo.FieldType.IsClass)
                        {
                            throw Error.LateBoundConversionError(isSelf ? "IVarPutSelf" : "IVarPut", new InvalidCastException(), typeof(Object), fieldinfo.FieldType);
                        }
                    }
                    else 
                        if (! fieldinfo.FieldType.IsAssignableFrom(oValue.GetType()))
                    {
                        try
                        {
                            // __VOFloat is built from the __Usual directly, not through
                            // Convert.ChangeType. An InvalidCastException leaves oValue
                            // unconverted for SetValue, while other exceptions from ChangeType,
                            // such as FormatException or OverflowException, propagate.
                            if (fieldinfo.FieldType == typeof(__VOFloat))
                                oValue = (__VOFloat)uValue;
                            else
                                oValue = Convert.ChangeType(oValue, fieldinfo.FieldType);
                        }
                        catch (InvalidCastException)
                        {
                        }
                    }
                    fieldinfo.SetValue(oObject, oValue);
                }
            }
            else
            {
                // No field
                // Check for Property. We also check the parents up to the point where we find the Property
                PropertyInfo propinfo = null;
                // Reflecting over a derived type does not return private members declared on its
                // base classes, so each base type is queried in turn until a writable property is
                // found. When the chain runs out, T becomes null and propinfo stays null.
                while (T != null)
                {
                    // System.Type.EmptyTypes limits the match to properties without index
                    // parameters, so indexers are never picked. NonPublic is always included here;
                    // the setter-visibility check below is what enforces export rules.
                    propinfo = T.GetProperty(cName, BindingFlags.Instance | BindingFlags.NonPublic |BindingFlags.Public | BindingFlags.IgnoreCase | (isSelf ? BindingFlags.NonPublic : BindingFlags.Default), null, null, System.Type.EmptyTypes, null);
                    if (propinfo == null || !propinfo.CanWrite)
                    {
                        T = T.BaseType;
                        propinfo = null;
                        continue;     // go up to the first base class
                    }

                    break;
                }
                if (propinfo == null || !propinfo.CanWrite)
                {
                    __Usual uResult = default(__Usual);
                    // NoIVarPut gets the upper-cased name, so "customerName" arrives as
                    // CUSTOMERNAME; only when that send fails is the access error thrown.
                    if (!LateBoundSend(oObject, "NoIVarPut", new __Usual[] { (__Symbol)cName.ToUpperInvariant(), uValue }, ref uResult))
                    {
                        // No Access. Throw an error
                        throw Error.VOError(16u, isSelf ? "IVarPutSelf" : "IVarPut", "cName", 2, new __Array(new __Usual[] { cName }));
                    }
                }
                else
                {
                    // Check NoExport
                    if (!propinfo.GetSetMethod(true).IsPublic && !isSelf)
                    {
                        // No Access. Throw an error
                        throw Error.VOError(16u, isSelf ? "IVarPutSelf" : "IVarPut", "cName", 2, new __Array(new __Usual[] { cName }));
                    }
                    // Conversion below works the same way as for fields: __Usual is stored as is,
                    // NIL needs a reference type, and other types go through __VOFloat or
                    // Convert.ChangeType.
                    if (propinfo.PropertyType == typeof(__Usual))
                    {
                        propinfo.SetValue(oObject, uValue, null);
                    }
                    else
                    {
                        Object oValue = __Usual.ToObject(uValue);
                        if (oValue == null)
                        {
                            if (! propinfo.PropertyType.IsClass)
                            {
                                throw Error.LateBoundConversionError(isSelf ? "IVarPutSelf" : "IVarPut", new InvalidCastException(), typeof(Object), propinfo.PropertyType);
                            }
                        }
                        else if (! propinfo.PropertyType.IsAssignableFrom(oValue.GetType()))
                        {
                            try
                            {
                                if (propinfo.PropertyType == typeof(__VOFloat))
                                    oValue = (__VOFloat)uValue;
                                else
                                    oValue = Convert.ChangeType(oValue, propinfo.PropertyType);
                            }
                            catch (InvalidCastException)
                            {
                            }
                        }
                        propinfo.SetValue(oObject, oValue, null);
					}
                }
            }
            return uValue;
        }
        [Obsolete("Bin2F() is not supported, use Bin2Real8() instead", true)]
        public static __VOFloat Bin2F(string c)
        {
            return new __VOFloat(0.0, 0, 0);
        }
        public static uint DBSetSelect()
        {
            return VODBSetSelect(0);
        }
        public static uint DBSetSelect(int nSelect)
        {
            return VODBSetSelect(nSelect);
        }
        /// <summary>
        /// Keeps the low 8 bits, so 0x1234 gives 0x34.
        /// </summary>
        public static byte LoByte(ushort wValue)
        {
            return (byte)(wValue & 0xff);
        }
        [SuppressUnmanagedCodeSecurity]
        public static unsafe PszPointer Oem2AnsiBuff(PszPointer pszDest, PszPointer pszSource, uint dwCount)
        {
            OemToCharBuffA((void*)pszSource, (void*)pszDest, dwCount);
            return pszDest;
        }
        /// <summary>
        /// Returns the UTF-16 code of the first character, so "A" gives 65 and "" gives 0; null
        /// throws a null-argument error.
        /// </summary>
        public static uint AscW(string c)
        {
            uint uValue = 0;
            if (c == null)
            {
                throw Error.NullArgumentError("VULCANRTFUNCS.FUNCTIONS:ASCW",  "c", 1u);
            }
            if (c.Length > 0)
            {
                uValue = c[0];
            }
			return uValue;
        }
        /// <summary>
        /// Keeps the text up to and including the last backslash, so "C:\dir\file.txt" gives
        /// "C:\dir\". A name without a backslash is returned whole.
        /// </summary>
        public static string TruePath(string cFile)
        {
            string cPath = "";
            uint i = RAt("\\", cFile);
            if (i == 0)
            {
                cPath = cFile;
            }
            else
            {
                cPath = SubStr(cFile, 1, i);
            }
            return cPath;
        }
        [ClipperCallingConvention(new string[] { "cFile", "acFields", "cbForCondition", "cbWhileCondition", "nNext", "nRecord", "lRest" })]
        public static bool DBCopySDF(params __Usual[] a)
        {
            __Usual cFile = default(__Usual);
            __Usual acFields = default(__Usual);
            __Usual cbForCondition = default(__Usual);
            __Usual cbWhileCondition = default(__Usual);
            __Usual nNext = default(__Usual);
            __Usual nRecord = default(__Usual);
            __Usual lRest = default(__Usual);
            if (a != null && a.Length > 0)
            {
                cFile = a[0];
                if (a.Length > 1)
                {
                    acFields = a[1];
                    if (a.Length > 2)
                    {
                        cbForCondition = a[2];
                        if (a.Length > 3)
                        {
                            cbWhileCondition = a[3];
                            if (a.Length > 4)
                            {
                                nNext = a[4];
                                if (a.Length > 5)
                                {
                                    nRecord = a[5];
                                    if (a.Length > 6)
                                        lRest = a[6];
                                }
                            }
                        }
                    }
                }
            }
            string cAlias = "";
            // The ANSI setting, source area and previous error block are captured before anything
            // changes so the catch and finally blocks can put them back.
            bool lAnsi = SetAnsi();
            uint nArea = VODBGetSelect();
            // Installing DBCopySDFErrorBlock returns the block kept in oError; finally reinstalls
            // it and the catch evaluates it with the error.
            __Usual oError = (__Usual)__ErrorBlockNoWarning(new Codeblocks.DBCopySDFErrorBlock());
            __Array aStruct;
            uint nNewArea = 0;
            bool lRet = false;
            try
            {
                // EnterBeginSequence and ExitBeginSequence bracket the protected part, and the
                // inner finally makes sure the exit runs even when a break is thrown.
                Vulcan.Internal.CompilerServices.EnterBeginSequence();
                try
                {
                    if(!Used())
                    {
                        // Each check builds an error value and throws it like a BREAK: a value
                        // that is not already an Exception is wrapped in VulcanWrappedException so
                        // that the catch below can unwrap it again.
                        object oBreak = __Usual.ToObject(BuildDbCmdError());
                        if (!(oBreak is Exception)) oBreak = new VulcanWrappedException(oBreak);
                        throw (Exception)oBreak;
                    }
                    // __DBFLEDIT narrows the source structure to the requested fields. An empty
                    // result is reported as a bad second argument, before the file name is
                    // checked.
                    aStruct = __DBFLEDIT(DBStruct(), (__Array)acFields, null);
                    if(Empty(aStruct))
                    {
                        object oBreak = __Usual.ToObject(BuildArgError((uint)Vulcan.UsualType.ARRAY, 2u));
                        if (!(oBreak is Exception)) oBreak = new VulcanWrappedException(oBreak);
                        throw (Exception)oBreak;
                    }
                    if(Empty(cFile))
                    {
                        object oBreak = __Usual.ToObject(BuildArgError((uint)Vulcan.UsualType.STRING, 1u));
                        if (!(oBreak is Exception)) oBreak = new VulcanWrappedException(oBreak);
                        throw (Exception)oBreak;
                    }
                    // Empty(nDot) is true when At finds no dot, so "OUT" becomes "OUT.TXT" while
                    // "OUT.DAT" is kept.
                    uint nDot = At(".", (String)cFile);
                    if(Empty(nDot))
                    {
                        cFile += ".TXT";
                    }
                    cAlias = __UniqueAlias((String)cFile);
                    // SET ANSI OFF affects the SDF Driver and ANSI Drivers
                    bool lSourceAnsi = (bool)DBInfo((int)Vulcan.RDD.DBInfo.DBI_ISANSI);
                    DBCreate(cFile, aStruct, "SDF", true, cAlias);
                    if (!lAnsi && lSourceAnsi)
                    {
                        SetAnsi(true);
                    }
                    // Selecting the source area again stores in nNewArea the area number that the
                    // transfer writes to and that is closed afterwards; a nonzero nNewArea is also
                    // what tells the catch block there is an area to close.
                    VODBSelect(nArea, ref nNewArea);
                    lRet = DBTrans(nNewArea, aStruct, cbForCondition, cbWhileCondition, nNext, nRecord, lRest);
                    VODBSetSelect((int)nNewArea);
                    DBCloseArea();
                    VODBSetSelect((int)nArea);
                }
                finally
                {
                    Vulcan.Internal.CompilerServices.ExitBeginSequence();
                }
            }
            catch (Exception ex)
            {
                // The thrown object is unwrapped from RuntimeWrappedException and
                // VulcanWrappedException, and other raw exceptions become an Error, so the error
                // block always gets the value that was originally built.
                object oErr = ex is RuntimeWrappedException ? ((RuntimeWrappedException)ex).WrappedException : ex;
                if (oErr is VulcanWrappedException)
                    oErr = ((VulcanWrappedException)oErr).value;
                else if (!(oErr is Error) && oErr is Exception)
                    oErr = Error._WrapRawException((Exception)oErr);
                __Usual uError = new __Usual(oErr);
                // The SDF area is closed only if it was reached; the source area is selected again
                // either way before FuncSym is set and the error block runs.
                if (nNewArea != 0)
                {
                    VODBSetSelect((int)nNewArea);
                    DBCloseArea();
                }
                VODBSetSelect((int)nArea);
                ((Error)__Usual.ToObject(uError)).FuncSym = new __Symbol("DBCOPYSDF");
                Eval(oError, new __Usual[] { uError });
            }
            finally
            {
                __ErrorBlockNoWarning((Codeblock)oError);
                SetAnsi(lAnsi);
            }
            return lRet;
        }
        public static bool IsLong(__Usual u)
        {
            return u.IsLong;
        }
        /// <summary>
        /// Seconds since midnight with milliseconds rounded to two decimals, so 01:02:03.456 gives
        /// 3723.46.
        /// </summary>
        public static double Seconds()
        {
            DateTime dt = System.DateTime.Now;
            return (double)(3600 * (__Usual)(dt.Hour) + 60 * (__Usual)(dt.Minute) + (__Usual)(dt.Second) + Round(((__VOFloat)(dt.Millisecond)) / 1000, 2));
        }
        /// <summary>
        /// Formats with the digit count from State.Digits.
        /// </summary>
        public static string Str1(__VOFloat nNumber)
        {
            return FormatFloatDigits(nNumber, State.Digits);
        }
        /// <summary>
        /// A record counts as empty when every byte from the second one on is a space (32); the
        /// first byte is not checked. With no table in use the result is false.
        /// </summary>
        public static bool EmptyRecord()
        {
            bool lEmpty = false;
            if (Used())
            {
                byte[] buffer = VODBRecordGet();
                int nLen = buffer.Length;
                lEmpty = true;
                for (int i = 2; i <= nLen; i++)
                {
                    if (buffer[i - 1] != 32)
                        lEmpty = false;
                }
            }
            return lEmpty;
        }
        public static bool DBCloseArea()
        {
            return VODBCloseArea();
        }
        [Obsolete("'MemVarGet()' is not supported", true)]
        public static __Usual MemVarGet(string cVar)
        {
            return __Usual._NIL;
        }
        [DebuggerStepThrough]
        [Obsolete("__GetFParam__ is for internal use only, use _GetFParam()")]
        public static __Usual __GetFParam__(uint argnum, __Usual[] args)
        {
            if (argnum == 0)
            {
                throw new Error();
            }
            __Usual arg = default(__Usual);
            if (args != null && argnum <= args.Length)
            {
                arg = args[argnum - 1];
            }
            return arg;
        }
        /// <summary>
        /// A null State.NoMethod is returned as "".
        /// </summary>
        public static string NoMethod()
        {
            string s = "";
            s = State.NoMethod;
            if(s == null)
                s = "";
            return s;
        }
        public static unsafe bool ShowBitmap(void* hWnd, string cFileName, string cTitle)
        {
            return ShowBitmapCore(hWnd, cFileName, cTitle, false);
        }
        /// <summary>
        /// A numeric uRecID is a record number passed to GoTo; any other non-NIL value goes to
        /// GoToId as an object. A NIL argument raises a database error, and with no current
        /// workarea the result is false.
        /// </summary>
        public static bool VODBGoTo(__Usual uRecID)
        {
            RDDBase db = GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBGOTO");
            if (db != null)
            {
                if (IsNil(uRecID))
                {
                    RaiseDbError("VULCANRTFUNCS.FUNCTIONS:VODBGOTO", (uint)SubCodes.EDB_GOTO, "uRecID", 1, new __Array(new __Usual[] { __Usual._NIL }));
                }
                else
                {
                    bool lRet;
                    lock(db)
                    {
                        if(IsNumeric(uRecID))
                        {
                            lRet = db.GoTo((uint)uRecID);
                        }
                        else
                        {
                            lRet = db.GoToId(__Usual.ToObject(uRecID));
                        }
                    }
                    return lRet;
                }
            }
            return false;
        }
        public static uint AtC2(string cSearch, string cTarget)
        {
            return AtC(cSearch, cTarget);
        }
        [Obsolete("'DynUnlock()' is not supported and has no effect")]
        public static void DynUnLock()
        {
        }
        /// <summary>
        /// Makes a drive spec into a root path before calling DirChange, so both "C" and "C:"
        /// become "C:\". The result is true when DirChange returns 0.
        /// </summary>
        public static bool DiskChange(string c)
        {
            if (c[c.Length - 1] == Path.VolumeSeparatorChar)
                c += Path.DirectorySeparatorChar;
            if (c.Length == 1)
                c +=  Path.VolumeSeparatorChar.ToString() + Path.DirectorySeparatorChar.ToString();
            return DirChange(c) == 0;
        }
        public static bool VODBClearLocate()
        {
            RDDBase db = GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBCLEARLOCATE");
            bool lRes = false;
            // Passes IntPtr.Zero to ClearScope and returns its result as a bool; with no current
            // workarea the result is false.
            if(db != null)
                lRes = (bool)db.ClearScope(IntPtr.Zero);
            return lRes;
        }
        /// <summary>
        /// even = true starts at index 1, so "abcdef" gives "bdf"; even = false starts at index 0
        /// and gives "ace".
        /// </summary>
        internal static string TakeAlternateChars(string c, bool even)
        {
            int nLen = c.Length;
            StringBuilder sb = new StringBuilder(nLen / 2);
            int start = 0;
            if (even)
                start = 1;
            for (int i = start; i < nLen; i += 2)
            {
                sb.Append(c[i]);
            }
            return sb.ToString();
        }
        /// <summary>
        /// Returns the previous epoch. Values below 7800 also set EpochYear to the last two digits
        /// and EpochCent to the next century, so 1950 gives 50 and 2000. Values of 7800 or more are
        /// stored in Epoch only, and EpochYear and EpochCent keep their old values.
        /// </summary>
        public static uint SetEpoch(uint uiEpoch)
        {
            uint uiOldEpoch = State.Epoch;
            State.Epoch = uiEpoch;
            if (uiEpoch < 7800)
            {
                State.EpochYear = uiEpoch % 100;
                State.EpochCent = (uiEpoch / 100 + 1) * 100;
            }
            return uiOldEpoch;
        }
        public static uint SetEpoch()
        {
            return State.Epoch;
        }
        /// <summary>
        /// Reads the Content Type value under HKEY_CLASSES_ROOT for the extension taken from the
        /// last dot onward, so "a.txt" looks up ".txt". A name without a dot is used whole as the
        /// key. A missing key makes Registry.GetValue return null, and Convert.ToString turns that
        /// into "".
        /// </summary>
        public static string GetMimeType(string sFileName)
        {
            string sExt = "";
            uint ui = RAt2(".", sFileName);
            if(ui != 0)
                sExt = SubStr(sFileName, ui);
            else
                sExt = sFileName;
            return Convert.ToString(Registry.GetValue("HKEY_CLASSES_ROOT\\" + sExt, "Content Type", ""));
        }
        [ClipperCallingConvention(new string[] { "cIndex", "uOrder" })]
        public static bool DBSetIndex(params __Usual[] a)
        {
            __Usual cIndex = default(__Usual);
            __Usual uOrder = default(__Usual);
            if(a != null && a.Length > 0)
            {
                cIndex = a[0];
                if(a.Length > 1)
                    uOrder = a[1];
            }
            if(IsNil(cIndex))
                return OrdListClear();
            return OrdListAdd(cIndex, uOrder);
        }
        public static uint ClassCount()
        {
            return (uint) ClassList().Count;
        }
        /// <summary>
        /// Shifts s left by 10 bits and ORs in p, so p = 9 and s = 1 give 1033.
        /// </summary>
        public static ushort MAKELANGID(ushort p, ushort s)
        {
            return (ushort)((s << 10) | p);
        }
        /// <summary>
        /// Fills the shared State.ErrInfo in place with the DBCMD subsystem, severity 2, general
        /// code 35 and sub-code EDB_NOTABLE, tagged with funcName. VODBAliasSym uses it when the
        /// area it looks at is empty.
        /// </summary>
        internal static void SetErrorInfo(string funcName)
        {
            ErrorInfo Err = State.ErrInfo; 
            Err.Clear();
            Err.SubSystem = "DBCMD";
            Err.Severity = 2u;
            Err.GenCode = 35u;
            Err.SubCode = (uint)SubCodes.EDB_NOTABLE;
            Err.FuncSym = funcName;
        }
        /// <summary>
        /// Replaces each character below 256 with 255 minus its code, so 'A' (65) becomes 190, and
        /// leaves other characters unchanged; applying it twice restores the input.
        /// </summary>
        internal static string ComplementChars(string s)
        {
            StringBuilder sb = new StringBuilder(s);
            int end = s.Length - 1;
            for(int i = 0; i <= end; i++)
            {
                if(sb[i] < 256)
                    sb[i] = (char)(0xFF - sb[i]);
            }
            return sb.ToString();
        }
        /// <summary>
        /// Returns null for any value that is not a codeblock, so callers can test for null instead
        /// of checking the type.
        /// </summary>
        internal static Codeblock AsCodeBlock(__Usual u)
        {
            if(u.IsCodeBlock)
            {
                    return (Codeblock)u;
            }
            return null;
        }
        internal static bool AllowAccess(RDDBase db, Codeblock cb)
        {
            return true;
        }
        /// <summary>
        /// All three overloads reject a non-numeric value with a data type error before formatting,
        /// then hand the text from Str1 or Str to __StrZero.
        /// </summary>
        public static string StrZero(__Usual nNumber)
        {
            if(!nNumber.IsNumeric)
            {
                throw Error.DataTypeError("StrZero", "nNumber", 1, new __Array(new __Usual[] { nNumber }));
            }
			return __StrZero(Str1((__VOFloat)nNumber));
        }
        public static string StrZero(__Usual nNumber, int nLength)
        {

            if(!nNumber.IsNumeric)
            {
                throw Error.DataTypeError("StrZero", "nNumber", 1, new __Array(new __Usual[] { nNumber }));
            }
			return __StrZero(Str((__Usual)nNumber, nLength));
        }
        public static string StrZero(__Usual nNumber, int nLength, int nDecimals)
        {
            if(!nNumber.IsNumeric)
            {
                throw Error.DataTypeError("StrZero", "nNumber", 1, new __Array(new __Usual[] { nNumber }));
            }
			return __StrZero(Str((__Usual)nNumber, nLength, nDecimals));
        }
        public static __Usual ATranslate(__Array aLookupTable, __Usual uValue)
        {
            return ATranslate(aLookupTable, uValue, false);
        }
        /// <summary>
        /// The first element of the table must itself be an array, or an Error is thrown. An exact
        /// lookup returns column 1 of the first row whose column 0 matches uValue under inexact
        /// equality. A soft seek returns it from the first row whose key is greater than or equal
        /// to uValue, so it gives the nearest match only when the keys are in ascending order. With
        /// no match the result is NIL.
        /// </summary>
        public static __Usual ATranslate(__Array aLookupTable, __Usual uValue, bool lSoftSeek)
        {
            __Usual uRet = default(__Usual);
            if( !IsArray(aLookupTable)
                    || !IsArray(aLookupTable[0])
                    )
                {
                throw new Error(1u, "aLookupTable", SR.GetString("ATranslate1"));
                }
            int nLen = aLookupTable.Count;
            if(!lSoftSeek)
            {
                for(int i = 1; i <= nLen; i++)
                {
                    if (__Usual.__InexactEquals(aLookupTable[i - 1, 0], uValue))
                    {
                        uRet = aLookupTable[i - 1, 1];
                        break;
                    }
                }
            }
            else
            {
                for(int i = 1; i <= nLen; i++)
                {
                    if(aLookupTable[i - 1, 0] >= uValue)
                    {
                        uRet = aLookupTable[i - 1, 1];
                        break;
                    }
                }
            }
            return uRet;
        }
        /// <summary>
        /// A negative iDec takes the decimals already stored in f. A negative iLen takes the length
        /// of the number trimmed with those decimals. Otherwise a length below iDec + 2 is raised
        /// to leave room for a digit and the point, so iLen 3 with iDec 2 becomes 4. f is returned
        /// with the new settings.
        /// </summary>
        public static __VOFloat FloatFormat(__VOFloat f, int iLen, int iDec)
        {
            if(iDec < 0)
                iDec = f.Decimals;
            if(iLen < 0)
                iLen = NTrim(new __VOFloat(f.Value,  (f.Digits >= 0 ?  f.Digits :  State.Digits )  , iDec)).Length;
            else if(iDec != 0 && iLen != 0 && iLen < iDec + 2)
                iLen = iDec + 2;
            f.Decimals = iDec;
            f.Digits = iLen;
            return f;
          
        }
        /// <summary>
        /// Builds an int from the low bytes of the first four characters in BitConverter's machine
        /// byte order, so on a little-endian machine "\x01\x00\x00\x00" gives 1. Strings shorter
        /// than four characters give 0.
        /// </summary>
        public static int Bin2L(string c)
        {
            if(c.Length >= 4)
            {
                byte[] b = new byte[4];
                b[0] = (byte)(c[0] & 0xff);
                b[1] = (byte)(c[1] & 0xff);
                b[2] = (byte)(c[2] & 0xff);
                b[3] = (byte)(c[3] & 0xff);
                return BitConverter.ToInt32(b, 0);
            }
            return 0;
        }
        /// <summary>
        /// Reports whether a writable property named cName exists; a null object or an empty name
        /// gives false without searching.
        /// </summary>
        public static bool IsAssign(Object oObject, string cName)
        {
            PropertyInfo pi = null;
            if (oObject != null && !String.IsNullOrEmpty(cName))
                pi = FindProperty(oObject, cName, false);
            return pi != null && pi.CanWrite;
        }
        public static uint Len(__Array a)
        {
            return (uint)a.Count;
        }
        /// <summary>
        /// A null or empty string gives 0.
        /// </summary>
        public static uint Len(string s)
        {
            uint i = 0;
            if (!String.IsNullOrEmpty(s))
            {
                i = (uint)s.Length;
            }
            return i;
        }
        /// <summary>
        /// Only arrays and strings have a length here; any other type throws a data type error.
        /// </summary>
        public static uint Len(__Usual uValue)
        {
            if(uValue.IsArray)
            {
                return (uint)((__Array)uValue).Count;
            }
            else if(uValue.IsString)
            {
                return (uint)((string)uValue).Length;
            }
            else
            {
                throw Error.DataTypeError("VULCANRTFUNCS.FUNCTIONS:LEN", "uValue", 1, new __Array(new __Usual[] { uValue }));
            }
        }
        /// <summary>
        /// Walks every workarea from 1 to MaxWorkareas and collects each distinct driver name once,
        /// in the order of first use, so two areas on the same driver add one entry.
        /// </summary>
        public static string[] VODBRDDList()
        {
            ArrayList aReturn = new ArrayList();
            for(uint i = 1; i <= RDDBase.MaxWorkareas; i++)
            {
                if(RDDBase.GetArea(i) != null)
                {
                    RDDBase rdd = RDDBase.GetArea(i);
                    string cRDD = "";
                    rdd.SysName(ref cRDD);
                    if (aReturn.IndexOf(cRDD) == -1)        // doesn´t exist ?
                        aReturn.Add(cRDD);
                }
            }
            return (string[])aReturn.ToArray(typeof(String));
        }
        [Obsolete("VODBRDDList( strucRDDList, kRDDType ) is not supported, use VODBRDDList() with no arguments to obtain an array of strings listing the RDDs currently in use", true)]
        public static bool VODBRDDList(_RDDLIST rddList, uint nRDDType)
        {
            return false;
        }
        /// <summary>
        /// Counts carriage returns plus one, so "a\r\nb" gives 2 and "abc" gives 1; a null or empty
        /// string gives 0.
        /// </summary>
        public static uint MemLines(string c)
        {
            if (!String.IsNullOrEmpty(c))
            {
                int nLen = c.Length;
                uint nLines = 1;
                for (int i = 0; i < nLen; i++)
                {
                    if (c[i] == '\r')
                        nLines++;
                }
                return nLines;
            }
            else 
                return 0;
        }
        /// <summary>
        /// Never returns normally: it throws an Error built from ptrError.
        /// </summary>
        public static __Usual ErrorExec(ErrorInfo ptrError)
        {
            throw new Error(ptrError);
        }
        [Obsolete("ErrorExec() is not supported", true)]
        public static unsafe __Usual ErrorExec(void* ptrErrInfo)
        {
            return __Usual._NIL;
        }

    }
}
