/*
 * Supplies runtime support types: lazily loaded string-resource lookups, small record types for
 * dispatch and for database field and driver lists, the DATE and FLOAT value types with their
 * arithmetic, comparison and conversion operators, and codeblocks that match a name against a
 * shared context. Each resource class builds one ResourceManager on first use behind a
 * double-checked lock and returns looked-up or formatted strings, which the date and float code
 * uses for error messages. __VODate wraps a DateTime and treats DateTime.MinValue as the empty
 * date. __VOFloat keeps a double plus digit and decimal counts, and reads the global float delta
 * in each comparison operator and in Equals. The match codeblocks read a name from a context
 * object passed to them at construction.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Threading;

using Vulcan.Internal;
#pragma warning disable CS1591

#region Delegates

/// <summary>
/// Delegate shape for reading an instance variable from an object, given the type the caller wants
/// back, and yielding a __Usual.
/// </summary>
internal delegate Vulcan.__Usual __IVarGetDelegate(object oObject, Type oRetType);
/// <summary>
/// Like the getter delegate, but also passes an array of __Usual arguments along with the wanted
/// return type.
/// </summary>
internal delegate Vulcan.__Usual __SendClipConvDelegate(object oObject, Vulcan.__Usual[] args, Type oRetType);
internal delegate Vulcan.__Usual __SendAsUsualDelegate(object oObject);

/// <summary>
/// Pairs a getter delegate with the return type it should be called with, so the two travel
/// together in one object.
/// </summary>
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
internal class __IVarGetInfo
{
    public __IVarGetDelegate oDelegate;
    public Type oRetType;
}

/// <summary>
/// Holds a reflected method together with a flag and a delegate slot; the constructor sets only the
/// method and the flag, so oDelegate stays null until other code assigns it.
/// </summary>
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
internal class __SendMethodInfo
{
    public MethodInfo oMethodInfo;
    public bool lClipper;
    public object oDelegate;

    public __SendMethodInfo(MethodInfo _oMethodInfo, bool _lClipper)
    {
        oMethodInfo = _oMethodInfo;
        lClipper = _lClipper;
    }
}

#endregion

#region String resources

/// <summary>
/// Resource-name constants paired with lookup helpers. Each constant's value is the same text as
/// its name, and that text is the key passed to the ResourceManager, so renaming a resource entry
/// means changing the string value, not just the identifier.
/// </summary>
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
internal sealed class SR
{
    internal const string ArgCannotBeZero = "ArgCannotBeZero";
    internal const string ArgIsNULL = "ArgIsNULL";
    internal const string ArgListing = "ArgListing";
    internal const string ArgNotCodeBlock = "ArgNotCodeBlock";
    internal const string ArgNotDate = "ArgNotDate";
    internal const string ArgNotInt32 = "ArgNotInt32";
    internal const string ArgNotInteger = "ArgNotInteger";
    internal const string ArgNotNumeric = "ArgNotNumeric";
    internal const string ArgNotString = "ArgNotString";
    internal const string ArgsIncompatible = "ArgsIncompatible";
    internal const string ArgsNotSameType = "ArgsNotSameType";
    internal const string Argument = "Argument";
    internal const string ArgumentType = "ArgumentType";
    internal const string ArgumentsHeading = "ArgumentsHeading";
    internal const string ArrayBounds = "ArrayBounds";
    internal const string ATranslate1 = "ATranslate1";
    internal const string CallStack = "CallStack";
    internal const string EmptyCallStack = "EmptyCallStack";
    internal const string DatatypeError = "DatatypeError";
    internal const string Date_Add = "Date_Add";
    internal const string Date_Subtract = "Date_Subtract";
    internal const string Description = "Description";
    internal const string ErrorCode = "ErrorCode";
    internal const string ErrorSubcode = "ErrorSubcode";
    internal const string Filename = "Filename";
    internal const string Function = "Function";
    internal const string InvalidArgType = "InvalidArgType";
    internal const string InvalidArgValue = "InvalidArgValue";
    internal const string OSVersion = "OSVersion";
    internal const string RequestedType = "RequestedType";
    internal const string RuntimeError = "RuntimeError";
    internal const string StringLenNE1 = "StringLenNE1";
    internal const string Subsystem = "Subsystem";
    internal const string UnknownRDD = "UnknownRDD";
    internal const string UsualBinaryOpErr = "UsualBinaryOpErr";
    internal const string UsualUnaryOpErr = "UsualUnaryOpErr";
    internal const string Version = "Version";
    internal const string WaitDialogText = "WaitDialogText";
    internal const string WaitDialogTitle = "WaitDialogTitle";
    internal const string WaitPrompt = "WaitPrompt";
    internal const string Operation = "Operation";
    internal const string NotAVulcanLib = "NotAVulcanLib";

    /// <summary>
    /// The single loader instance, created by GetLoader on the first lookup and reused afterwards.
    /// </summary>
    private static SR _loader;
    /// <summary>
    /// Lock object for GetLoader, created lazily by InternalSyncObject.
    /// </summary>
    private static object _internalSyncObject;
    private ResourceManager rm;

    static SR()
    {
    }

    /// <summary>
    /// Builds the manager over the VulcanRT.Resources base name in the assembly that defines this
    /// class; GetLoader calls it at most once.
    /// </summary>
    protected SR()
    {
        rm = new ResourceManager("VulcanRT.Resources", GetType().Assembly);
    }

    /// <summary>
    /// Returns the shared manager directly, creating the loader first if this is the first call.
    /// </summary>
    public static ResourceManager Resources()
    {
        return GetLoader().rm;
    }

    /// <summary>
    /// If two threads arrive while the field is null, both create an object, but CompareExchange
    /// stores only the first; both then read back that stored object, so all callers lock on one
    /// instance.
    /// </summary>
    private static object InternalSyncObject
    {
        get
        {
            if (_internalSyncObject == null)
            {
                object syncObject = new object();
                Interlocked.CompareExchange(ref _internalSyncObject, syncObject, null);
            }
            return _internalSyncObject;
        }
    }

    /// <summary>
    /// A null culture makes ResourceManager look strings up for the calling thread's current UI
    /// culture.
    /// </summary>
    private static CultureInfo Culture
    {
        get { return null; }
    }

    public static object GetObject(string name)
    {
        SR loader = GetLoader();
        if (loader == null)
            return null;
        return loader.rm.GetObject(name, Culture);
    }

    /// <summary>
    /// Looks up the text and treats it as a composite format with the current culture, but only
    /// when arguments are given. For example, a text of "{0} failed" with the argument "Open"
    /// yields "Open failed". With no arguments the raw text comes back, braces included. If the key
    /// is missing, the lookup gives null, and formatting null with arguments throws
    /// ArgumentNullException.
    /// </summary>
    public static string GetString(string name, params object[] args)
    {
        SR loader = GetLoader();
        if (loader == null)
            return null;
        string text = loader.rm.GetString(name, Culture);
        if (args != null && args.Length > 0)
            return string.Format(CultureInfo.CurrentCulture, text, args);
        return text;
    }

    /// <summary>
    /// Plain lookup with no formatting, using the current UI culture.
    /// </summary>
    public static string GetString(string name)
    {
        SR loader = GetLoader();
        if (loader == null)
            return null;
        return loader.rm.GetString(name, Culture);
    }

    /// <summary>
    /// Lets the caller choose the culture instead of the current UI culture.
    /// </summary>
    public static string GetString(string name, CultureInfo culture)
    {
        SR loader = GetLoader();
        if (loader == null)
            return null;
        return loader.rm.GetString(name, culture);
    }

    /// <summary>
    /// Double-checked creation. The unlocked test skips the lock once the loader exists, and the
    /// second test inside the lock stops a thread that waited on the lock from building a second
    /// instance.
    /// </summary>
    private static SR GetLoader()
    {
        if (_loader == null)
        {
            lock (InternalSyncObject)
            {
                if (_loader == null)
                    _loader = new SR();
            }
        }
        return _loader;
    }
}

/// <summary>
/// Same lazy single-instance pattern as SR, but over the VulcanRT.VOStringResources base name and
/// without name constants, so callers pass raw resource keys.
/// </summary>
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
internal sealed class SR_VOSDK
{
    private static SR_VOSDK _loader;
    private static object _internalSyncObject;
    private ResourceManager rm;

    protected SR_VOSDK()
    {
        rm = new ResourceManager("VulcanRT.VOStringResources", GetType().Assembly);
    }

    private static SR_VOSDK GetLoader()
    {
        if (_loader == null)
        {
            lock (InternalSyncObject)
            {
                if (_loader == null)
                    _loader = new SR_VOSDK();
            }
        }
        return _loader;
    }

    /// <summary>
    /// As in SR, the text is formatted with the current culture only when args is non-empty.
    /// </summary>
    public static string GetString(string name, params object[] args)
    {
        SR_VOSDK loader = GetLoader();
        if (loader == null)
            return null;
        string text = loader.rm.GetString(name, Culture);
        if (args != null && args.Length > 0)
            return string.Format(CultureInfo.CurrentCulture, text, args);
        return text;
    }

    public static string GetString(string name)
    {
        SR_VOSDK loader = GetLoader();
        if (loader == null)
            return null;
        return loader.rm.GetString(name, Culture);
    }

    public static string GetString(string name, CultureInfo culture)
    {
        SR_VOSDK loader = GetLoader();
        if (loader == null)
            return null;
        return loader.rm.GetString(name, culture);
    }

    private static object InternalSyncObject
    {
        get
        {
            if (_internalSyncObject == null)
            {
                object syncObject = new object();
                Interlocked.CompareExchange(ref _internalSyncObject, syncObject, null);
            }
            return _internalSyncObject;
        }
    }

    public static object GetObject(string name)
    {
        SR_VOSDK loader = GetLoader();
        if (loader == null)
            return null;
        return loader.rm.GetObject(name, Culture);
    }

    private static CultureInfo Culture
    {
        get { return null; }
    }

    public static ResourceManager Resources()
    {
        return GetLoader().rm;
    }
}

#endregion

namespace Vulcan
{
    #region Vulcan types

    /// <include file="CoreComments.xml" path="doc/VoCorePragma/*" />
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class _JOINLIST
    {
        /// <summary>
        /// The constructor leaves this unset, so it starts at zero.
        /// </summary>
        public uint uiDestSel;
        public _JOINFIELD[] jfldInfo;

        /// <summary>
        /// Counts the slots in jfldInfo rather than the filled entries, so new _JOINLIST(3) reports
        /// 3 right away.
        /// </summary>
        public uint uiCount
        {
            get { return (uint)jfldInfo.Length; }
        }

        /// <summary>
        /// Allocates the slot array only; entries hold their default value until assigned, and a
        /// negative count makes the allocation throw OverflowException.
        /// </summary>
        public _JOINLIST(int nFields)
        {
            jfldInfo = new _JOINFIELD[nFields];
        }
    }

    /// <include file="CoreComments.xml" path="doc/_FIELDNAMES/*" />
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public struct _FIELDNAMES
    {
        public string[] lpbName;

        #region Properties
        /// <include file="CoreComments.xml" path="doc/_FIELDNAMES.uiFieldCount/*" />
        public uint uiFieldCount
        {
            get { return (uint)lpbName.Length; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Copies names out of a runtime array into a zero-based string array, uppercased with the
        /// invariant culture, so "name" becomes "NAME". With isMultiDim, each element is addressed
        /// by the index pair {row, 0}, which takes the first column of each row; otherwise each
        /// element is itself the name.
        /// </summary>
        public _FIELDNAMES(__Array aStru, bool isMultiDim)
        {
            int nCount;
            int i;

            nCount = aStru.Length;
            lpbName = new string[nCount];
            // The loop counts from 1 to nCount and writes to i - 1, so the indexes passed to
            // __GetElement run from 0 to nCount - 1.
            for (i = 1; i <= nCount; i++)
            {
                if (isMultiDim)
                    lpbName[i - 1] = ((string)aStru.__GetElement(new int[] { i - 1, 0 })).ToUpperInvariant();
                else
                    lpbName[i - 1] = ((string)aStru.__GetElement(i - 1)).ToUpperInvariant();
            }
        }
        #endregion
    }

    /// <include file="CoreComments.xml" path="doc/_RDDLIST/*" />
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public struct _RDDLIST
    {
        public string[] atomRddName;

        #region Properties
        /// <include file="CoreComments.xml" path="doc/_RDDLIST.uiRddCount/*" />
        public uint uiRddCount
        {
            get { return (uint)atomRddName.Length; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Builds the driver name list by walking the runtime type of rdd up its base-class chain
        /// and stopping before RDDBase itself, so an object whose type is exactly RDDBase gives an
        /// empty list.
        /// </summary>
        public _RDDLIST(Vulcan.RDD.RDDBase rdd)
        {
            ArrayList aList;
            string cType;
            Type rddType;

            aList = new ArrayList();
            cType = "";
            rddType = rdd.GetType();
            while (rddType != typeof(Vulcan.RDD.RDDBase))
            {
                cType = rddType.Name;
                // Type names are compared case-sensitively and without namespace. DBF is recorded
                // as CAVODBF, and Self, WorkArea, Table and TableIndex are left out.
                if (cType == "DBF")
                {
                    aList.Add("CAVODBF");
                }
                else if (cType != "Self" &&
                         cType != "WorkArea" &&
                         cType != "Table" &&
                         cType != "TableIndex")
                {
                    aList.Add(rddType.Name);
                }
                rddType = rddType.BaseType;
            }
            // The walk collects names from the most derived class to the least, so reversing puts
            // base classes first. For a class X derived from DBF, which derives from WorkArea, the
            // walk yields X, CAVODBF and the result is CAVODBF, X.
            aList.Reverse();
            atomRddName = (string[])aList.ToArray(typeof(string));
        }

        /// <summary>
        /// Copies names from a one-dimensional runtime array, keeping the array's order and
        /// uppercasing each name with the invariant culture.
        /// </summary>
        public _RDDLIST(__Array aStru)
        {
            int nCount;
            int i;

            nCount = aStru.Length;
            atomRddName = new string[nCount];
            for (i = 1; i <= nCount; i++)
            {
                atomRddName[i - 1] = ((string)aStru.__GetElement(i - 1)).ToUpperInvariant();
            }
        }
        #endregion
    }

    #endregion

    #region DATE and FLOAT

    /// <summary>
    /// DATE structure that corresponds to the Vulcan.NET DATE type of Visual Vulcan.
    /// </summary>
    [DebuggerDisplay("{ToString(),nq}", Type = "DATE")]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public struct __VODate : IComparable, IFormattable, IConvertible, Vulcan.Runtime.IDate
    {
        /// <summary>
        /// DateTime.MinValue marks the empty date, which is also what a default-constructed struct
        /// contains.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime value;

        /// <summary>
        /// Drops the time of day, so two DateTime values on the same day yield equal dates.
        /// </summary>
        public __VODate(DateTime d)
        {
            value = d.Date;
        }

        /// <summary>
        /// Any DateTime construction failure, such as month 13 or day 31 of a 30-day month, is
        /// caught and gives the empty date instead of an exception.
        /// </summary>
        public __VODate(int year, int month, int day)
        {
            try
            {
                CompilerServices.EnterBeginSequence();
                // ExitBeginSequence sits in finally so it runs whether the DateTime constructor
                // succeeds or throws, before the outer catch handles the failure.
                try
                {
                    value = new DateTime(year, month, day);
                }
                finally
                {
                    CompilerServices.ExitBeginSequence();
                }
            }
            catch
            {
                value = DateTime.MinValue;
            }
        }

        /// <summary>
        /// Unlike the DateTime-based constructor, this one keeps the time of day carried in the
        /// ticks. Ticks outside the DateTime range are caught and give the empty date.
        /// </summary>
        public __VODate(long ticks)
        {
            try
            {
                CompilerServices.EnterBeginSequence();
                try
                {
                    value = new DateTime(ticks);
                }
                finally
                {
                    CompilerServices.ExitBeginSequence();
                }
            }
            catch
            {
                value = DateTime.MinValue;
            }
        }

        /// <summary>
        /// True for dates built from failed input, for NullDate, for out-of-range uint conversions
        /// and for default structs, since all of these hold DateTime.MinValue.
        /// </summary>
        public bool IsEmpty
        {
            get { return value == DateTime.MinValue; }
        }

        /// <summary>
        /// The text form comes from DToC, not from DateTime formatting.
        /// </summary>
        public override string ToString()
        {
            return VulcanRTFuncs.Functions.DToC(this);
        }

        #region Numeric operators

        /// <summary>
        /// Each operator forwards to the matching Add or Subtract overload, and the result type
        /// follows that overload: date minus date gives an int day count, and date minus a __Usual
        /// gives a __Usual.
        /// </summary>
        public static __VODate operator -(__VODate d, int days)
        {
            return d.Subtract(days);
        }
        public static __VODate operator -(__VODate d, double days)
        {
            return d.Subtract(days);
        }
        public static __VODate operator -(__VODate d, uint days)
        {
            return d.Subtract(days);
        }
        public static __VODate operator -(__VODate d, long days)
        {
            return d.Subtract(days);
        }
        public static __VODate operator -(__VODate d, ulong days)
        {
            return d.Subtract(days);
        }
        public static __VODate operator -(__VODate d, TimeSpan ts)
        {
            return d.Subtract(ts);
        }
        public static __Usual operator -(__VODate d, __Usual days)
        {
            return d.Subtract(days);
        }
        public static int operator -(__VODate d, __VODate d2)
        {
            return d.Subtract(d2);
        }
        public static __VODate operator +(__VODate d, int days)
        {
            return d.Add(days);
        }
        public static __VODate operator +(__VODate d, double days)
        {
            return d.Add(days);
        }
        public static __VODate operator +(__VODate d, uint days)
        {
            return d.Add(days);
        }
        public static __VODate operator +(__VODate d, long days)
        {
            return d.Add(days);
        }
        public static __VODate operator +(__VODate d, ulong days)
        {
            return d.Add(days);
        }
        public static __VODate operator +(__VODate d, TimeSpan ts)
        {
            return d.Add(ts);
        }
        public static __VODate operator +(__VODate d, __Usual days)
        {
            return d.Add(days);
        }
        public static __VODate operator ++(__VODate d)
        {
            return d.Add(1);
        }
        public static __VODate operator --(__VODate d)
        {
            return d.Subtract(1);
        }
        /// <summary>
        /// Each Subtract and Add rebuilds the result through the DateTime constructor, which
        /// truncates to midnight. A result outside the DateTime range throws from DateTime
        /// arithmetic, and this path has no catch.
        /// </summary>
        public __VODate Subtract(int days)
        {
            return new __VODate(this.value - TimeSpan.FromDays(days));
        }
        public __VODate Subtract(long days)
        {
            return new __VODate(this.value - TimeSpan.FromDays(days));
        }
        /// <summary>
        /// With a fractional count, the truncation picks the day. For example, 1.5 days before a
        /// midnight date lands at noon two days earlier, and truncation keeps that earlier day.
        /// </summary>
        public __VODate Subtract(double days)
        {
            return new __VODate(this.value - TimeSpan.FromDays(days));
        }
        public __VODate Subtract(uint days)
        {
            return new __VODate(this.value - TimeSpan.FromDays(days));
        }
        public __VODate Subtract(ulong days)
        {
            return new __VODate(this.value - TimeSpan.FromDays(days));
        }
        public __VODate Subtract(TimeSpan ts)
        {
            return new __VODate(this.value - ts);
        }
        /// <summary>
        /// Dispatches on the kind held by the __Usual. A long or float count gives a date wrapped
        /// in a __Usual, and another date gives the int day difference wrapped in a __Usual.
        /// Anything else raises an EG_ARG Error with the Date_Subtract message.
        /// </summary>
        public __Usual Subtract(__Usual days)
        {
            if (days.IsLong)
                return (__Usual)this.Subtract((int)days);
            else if (days.IsFloat)
                return (__Usual)this.Subtract((double)days);
            else if (days.IsDate)
                return (__Usual)this.Subtract((__VODate)days);
            throw new Error((uint)Vulcan.Runtime.GenCodes.EG_ARG, "days", SR.GetString(SR.Date_Subtract));
        }

        /// <summary>
        /// TimeSpan.Days keeps whole days and drops any remainder toward zero. This only matters
        /// when a date carries a time of day, as one built from ticks can.
        /// </summary>
        public int Subtract(__VODate d)
        {
            return (this.value - d.value).Days;
        }
        public __VODate Add(int days)
        {
            return new __VODate(this.value + TimeSpan.FromDays(days));
        }
        public __VODate Add(long days)
        {
            return new __VODate(this.value + TimeSpan.FromDays(days));
        }
        /// <summary>
        /// Adding 1.5 days to a midnight date reaches noon of the next day and truncates to that
        /// next day. So fractions move the result toward the earlier day for both Add and Subtract.
        /// </summary>
        public __VODate Add(double days)
        {
            return new __VODate(this.value + TimeSpan.FromDays(days));
        }
        public __VODate Add(uint days)
        {
            return new __VODate(this.value + TimeSpan.FromDays(days));
        }
        public __VODate Add(ulong days)
        {
            return new __VODate(this.value + TimeSpan.FromDays(days));
        }
        public __VODate Add(TimeSpan ts)
        {
            return new __VODate(this.value + ts);
        }
        /// <summary>
        /// Accepts only long and float counts; unlike Subtract there is no date case, so adding a
        /// date held in a __Usual raises an EG_ARG Error.
        /// </summary>
        public __VODate Add(__Usual days)
        {
            if (days.IsLong)
                return this.Add((int)days);
            else if (days.IsFloat)
                return this.Add((double)days);
            else
                throw new Error((uint)Vulcan.Runtime.GenCodes.EG_ARG, "days", SR.GetString(SR.Date_Add));
        }

        #endregion

        /// <summary>
        /// Date comparisons compare the stored DateTime values, including any time of day.
        /// </summary>
        public static bool operator <=(__VODate d, __VODate d2)
        {
            return d.value <= d2.value;
        }

        #region Conversion operators

        public static bool operator >=(__VODate d, __VODate d2)
        {
            return d.value >= d2.value;
        }

        // convert from __VODate to DateTime
        public static implicit operator DateTime(__VODate v)
        {
            return v.value;
        }

        /// <summary>
        /// An instance method that ignores this and only wraps the argument, with its time of day
        /// removed.
        /// </summary>
        public __VODate FromDateTime(DateTime v)
        {
            return new __VODate(v);
        }

        public DateTime ToDateTime()
        {
            return value;
        }

        #endregion

        #region IConvertible methods
        /// <summary>
        /// The IConvertible members forward to DateTime's own implementation. ToDateTime and the
        /// string forms work, while the numeric, char and bool conversions throw
        /// InvalidCastException just as DateTime's do.
        /// </summary>
        public TypeCode GetTypeCode()
        {
            return value.GetTypeCode();
        }

        public DateTime ToDateTime(IFormatProvider provider)
        {
            return ((IConvertible)value).ToDateTime(provider);
        }

        public double ToDouble(IFormatProvider provider)
        {
            return ((IConvertible)value).ToDouble(provider);
        }

        public string ToString(IFormatProvider provider)
        {
            return ((IConvertible)value).ToString(provider);
        }

        public string ToString(string s, IFormatProvider fp)
        {
            return value.ToString(s, fp);
        }
        public object ToType(Type conversionType, IFormatProvider provider)
        {
            return ((IConvertible)value).ToType(conversionType, provider);
        }

        public float ToSingle(IFormatProvider provider)
        {
            return ((IConvertible)value).ToSingle(provider);
        }
        public sbyte ToSByte(IFormatProvider provider)
        {
            return ((IConvertible)value).ToSByte(provider);
        }
        public short ToInt16(IFormatProvider provider)
        {
            return ((IConvertible)value).ToInt16(provider);
        }
        public long ToInt64(IFormatProvider provider)
        {
            return ((IConvertible)value).ToInt64(provider);
        }
        public int ToInt32(IFormatProvider provider)
        {
            return ((IConvertible)value).ToInt32(provider);
        }
        public decimal ToDecimal(IFormatProvider provider)
        {
            return ((IConvertible)value).ToDecimal(provider);
        }
        public char ToChar(IFormatProvider provider)
        {
            return ((IConvertible)value).ToChar(provider);
        }
        public byte ToByte(IFormatProvider provider)
        {
            return ((IConvertible)value).ToByte(provider);
        }
        public bool ToBoolean(IFormatProvider provider)
        {
            return ((IConvertible)value).ToBoolean(provider);
        }
        public ushort ToUInt16(IFormatProvider provider)
        {
            return ((IConvertible)value).ToUInt16(provider);
        }
        public uint ToUInt32(IFormatProvider provider)
        {
            return ((IConvertible)value).ToUInt32(provider);
        }
        public ulong ToUInt64(IFormatProvider provider)
        {
            return ((IConvertible)value).ToUInt64(provider);
        }
        #endregion

        /// <summary>
        /// Day, Month and Year give 0 for the empty date instead of DateTime.MinValue's day 1,
        /// month 1, year 1.
        /// </summary>
        public int Day
        {
            get { return value == DateTime.MinValue ? 0 : value.Day; }
        }
        public int Month
        {
            get { return value == DateTime.MinValue ? 0 : value.Month; }
        }
        /// <summary>
        /// The setter strips the time of day. The getter returns whatever is stored, including a
        /// time kept by the ticks constructor.
        /// </summary>
        public DateTime Value
        {
            get { return this.value; }
            set { this.value = value.Date; }
        }
        public int Year
        {
            get { return value == DateTime.MinValue ? 0 : value.Year; }
        }

        /// <summary>
        /// Unboxes the argument, so anything other than a boxed __VODate throws
        /// InvalidCastException and null throws NullReferenceException.
        /// </summary>
        public int CompareTo(object o)
        {
            return value.CompareTo(((__VODate)o).value);
        }

        public static __VODate NullDate()
        {
            return (__VODate)DateTime.MinValue;
        }

        /// <summary>
        /// Accepts a boxed DateTime or __VODate and compares the stored values exactly; null or any
        /// other type is unequal. A DateTime with a time of day does not equal that day's date.
        /// </summary>
        public override bool Equals(object o)
        {
            if (o != null)
            {
                if (o.GetType() == typeof(DateTime))
                    return value == (DateTime)o;
                else if (o.GetType() == typeof(__VODate))
                    return value == ((__VODate)o).value;
            }
            return false;
        }

        public bool Equals(__VODate o)
        {
            return o.value == value;
        }

        public static explicit operator __VODate(DateTime v)
        {
            return new __VODate(v);
        }

        /// <summary>
        /// Counts whole days from the base day in the code and adds 2415386, so the base day maps
        /// to 2415386 and ten days later maps to 2415396. The empty date lies before the base day,
        /// so it yields a number below 2415386, which the reverse conversion treats as out of
        /// range.
        /// </summary>
        public static explicit operator uint(__VODate v)
        {
            return (uint)((v.value - new DateTime(1901, 1, 1)).Days + 2415386);
        }

        /// <summary>
        /// Accepts only 2415386 through 4606840, a span that reaches 2191454 days past the base
        /// day. Anything outside that range leaves r as the default struct, the empty date, rather
        /// than throwing. For 2415396, v becomes 10 and the result is ten days after the base day.
        /// </summary>
        public static explicit operator __VODate(uint v)
        {
            __VODate r = new __VODate();
            if (v >= 2415386 && v <= 4606840)
            {
                v = v - 2415386;
                r = new __VODate(new DateTime(1901, 1, 1) + new TimeSpan((int)v, 0, 0, 0));
            }
            return r;
        }

        /// <summary>
        /// == and != compare the stored DateTime values exactly, matching Equals.
        /// </summary>
        public static bool operator ==(__VODate d, __VODate d2)
        {
            return d.value == d2.value;
        }
        public static bool operator !=(__VODate d, __VODate d2)
        {
            return d.value != d2.value;
        }
        public static bool operator <(__VODate d, __VODate d2)
        {
            return d.value < d2.value;
        }

        public static bool operator >(__VODate d, __VODate d2)
        {
            return d.value > d2.value;
        }

        /// <summary>
        /// Hashes the stored DateTime, matching the exact equality used by == and Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return value.GetHashCode();
        }
    }

    /// <summary>
    /// FLOAT structure that corresponds to the Vulcan.NET FLOAT type of Visual Vulcan.
    /// </summary>
    [DebuggerDisplay("{_value}", Type = "FLOAT")]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public struct __VOFloat : IComparable, IFormattable, IConvertible, Vulcan.Runtime.IFloat
    {
        /// <summary>
        /// The number itself; the arithmetic operators work on this double directly.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _value;
        /// <summary>
        /// _decimals travels with the value through each constructor and operator. _digits is set
        /// by the three-argument and DBFloat constructors and by the Digits setter, and is carried
        /// over by unary minus, ++, -- and integer Add/Subtract. The two-argument constructor
        /// resets it to 0.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _decimals;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _digits;

        #region IConvertible methods
        public double ToDouble(IFormatProvider provider)
        {
            return ((IConvertible)this._value).ToDouble(provider);
        }

        public string ToString(string s, IFormatProvider fp)
        {
            return this._value.ToString(s, fp);
        }
        public string ToString(IFormatProvider provider)
        {
            return ((IConvertible)this._value).ToString(provider);
        }
        /// <summary>
        /// The text form comes from Str1 rather than from double formatting.
        /// </summary>
        public override string ToString()
        {
            return VulcanRTFuncs.Functions.Str1(this);
        }

        public string ToString(string s)
        {
            return _value.ToString(s);
        }

        /// <summary>
        /// Division and % take their decimal count from the global Decimals setting rather than
        /// from the operands; the divisor goes through the implicit double conversion.
        /// </summary>
        public static __VOFloat operator /(__VOFloat f1, __VOFloat f2)
        {
            return new __VOFloat(f1._value / (double)f2, (int)Vulcan.Runtime.State.Decimals);
        }

        public float ToSingle(IFormatProvider provider)
        {
            return ((IConvertible)this._value).ToSingle(provider);
        }
        public byte ToByte(IFormatProvider provider)
        {
            return ((IConvertible)this._value).ToByte(provider);
        }
        public sbyte ToSByte(IFormatProvider provider)
        {
            return ((IConvertible)this._value).ToSByte(provider);
        }
        #endregion

        public int Digits
        {
            get { return _digits; }
            set { _digits = value; }
        }

        /// <summary>
        /// Subtracts, rounds the difference to 15 places so that differences below 0.5e-15 count as
        /// zero, then tests the result against the global float delta. With a delta of 0.001,
        /// 1.0015 &gt; 1.0 holds because 0.0015 is at least 0.001, while 1.0005 &gt; 1.0 does not.
        /// With a delta of 0, any positive difference counts.
        /// </summary>
        public static bool operator >(__VOFloat f1, __VOFloat f2)
        {
            double nDif;
            double nDelta;
            bool lResult;
            nDif = f1 - f2;
            nDif = Math.Round(nDif, 15, MidpointRounding.AwayFromZero);
            nDelta = (double)VulcanRTFuncs.Functions.SetFloatDelta();
            if (nDelta == 0)
                lResult = nDif > 0;       // Is diff more than what we see on the screen
            else
                lResult = nDif >= nDelta; // Is diff at least as large as the setting, so lower bound diff is less than setting
            return lResult;
        }

        /// <summary>
        /// float and double sources take the global Decimals setting, while each integer source
        /// below gets 0 decimals, so (__VOFloat)3 and (__VOFloat)3.0 can differ in Decimals.
        /// </summary>
        public static implicit operator __VOFloat(float n)
        {
            return new __VOFloat(n, (int)Vulcan.Runtime.State.Decimals);
        }
        public static implicit operator __VOFloat(double n)
        {
            return new __VOFloat(n, (int)Vulcan.Runtime.State.Decimals);
        }
        public static implicit operator __VOFloat(byte n)
        {
            return new __VOFloat(n, 0);
        }
        public static implicit operator __VOFloat(sbyte n)
        {
            return new __VOFloat(n, 0);
        }
        public static implicit operator __VOFloat(short n)
        {
            return new __VOFloat(n, 0);
        }
        public static implicit operator __VOFloat(ushort n)
        {
            return new __VOFloat(n, 0);
        }
        public static implicit operator __VOFloat(int n)
        {
            return new __VOFloat(n, 0);
        }
        public static implicit operator __VOFloat(uint n)
        {
            return new __VOFloat(n, 0);
        }
        public static implicit operator __VOFloat(long n)
        {
            return new __VOFloat(n, 0);
        }
        public static implicit operator __VOFloat(ulong n)
        {
            return new __VOFloat(n, 0);
        }

        /// <summary>
        /// Implicit, so a FLOAT mixes freely with double arithmetic; Digits and Decimals are lost
        /// in the conversion.
        /// </summary>
        public static implicit operator double(__VOFloat n)
        {
            return n._value;
        }

        #region Increment and Decrement Operators

        /// <summary>
        /// Converting _value to __VOFloat and adding a 1 with zero decimals yields a new double.
        /// The original digits and decimals are then put back, so 2.50 with 2 decimals becomes 3.50
        /// with 2 decimals.
        /// </summary>
        public static __VOFloat operator ++(__VOFloat val)
        {
            return new __VOFloat(((__VOFloat)val._value + new __VOFloat(1, 0, 0)).Value, val._digits, val._decimals);
        }
        #endregion

        /// <summary>
        /// The result keeps the larger decimal count of the two operands and resets digits to 0;
        /// for example, 5 decimals minus 2 decimals keeps 5.
        /// </summary>
        public __VOFloat Subtract(__VOFloat n)
        {
            return new __VOFloat(this._value - n._value, Math.Max(_decimals, n._decimals));
        }

        /// <summary>
        /// A float __Usual passes through double to __VOFloat, which picks up the global Decimals,
        /// and the result keeps the larger of that and this value's decimals. An integer __Usual is
        /// subtracted as a long from a copy of this, keeping its digits and decimals. Anything else
        /// raises EG_ARG with the ArgNotNumeric message.
        /// </summary>
        public __VOFloat Subtract(__Usual n)
        {
            __VOFloat retVal = new __VOFloat();
            // We could do less jumps, but we must make sure the __VOFloat class
            // doesn't do any casting to double or float. These classes must
            // be able to retain Vulcan arithmetic behaviour which is very different
            // and much less precise than with .NET!
            if (n.IsFloat)
            {
                retVal = Subtract((__VOFloat)(double)n);
            }
            else if (n.IsInteger)
            {
                retVal = this;
                retVal._value -= (long)n;
            }
            else
            {
                throw new Error((uint)Vulcan.Runtime.GenCodes.EG_ARG, "n", SR.GetString(SR.ArgNotNumeric));
            }
            return retVal;
        }

        public object ToType(Type conversionType, IFormatProvider provider)
        {
            return ((IConvertible)this._value).ToType(conversionType, provider);
        }
        /// <summary>
        /// != is the negation of the delta-aware Equals, not a raw double comparison.
        /// </summary>
        public static bool operator !=(__VOFloat f1, __VOFloat f2)
        {
            return f1.Equals(f2) ? false : true;
        }
        public static __VOFloat operator -(__VOFloat f, __VOFloat n)
        {
            return f.Subtract(n);
        }

        public static __VOFloat operator -(__VOFloat f, __Usual n)
        {
            return f.Subtract(n);
        }

        /// <summary>
        /// The __Usual is read as a double with 0 decimals, so the result carries the larger of 0
        /// and f's decimal count.
        /// </summary>
        public static __VOFloat operator -(__Usual n, __VOFloat f)
        {
            return new __VOFloat((double)n, 0).Subtract(f);
        }

        /// <summary>
        /// &gt;= and &lt;= combine the strict test with delta-aware equality. So with a delta of
        /// 0.001, 1.0005 &gt;= 1.0 is true through equality even though &gt; is false.
        /// </summary>
        public static bool operator >=(__VOFloat f1, __VOFloat f2)
        {
            return f1 > f2 || f1 == f2;
        }
        public static __VOFloat operator %(__VOFloat f1, __VOFloat f2)
        {
            return new __VOFloat(f1._value % (double)f2, (int)Vulcan.Runtime.State.Decimals);
        }
        public static bool operator <=(__VOFloat f1, __VOFloat f2)
        {
            return f1 < f2 || f1 == f2;
        }

        public TypeCode GetTypeCode()
        {
            return this._value.GetTypeCode();
        }

        /// <summary>
        /// Unlike &gt;, this compares the raw values without rounding the difference. With a delta
        /// of 0 it is a plain double test; otherwise f2 must exceed f1 by at least the delta.
        /// </summary>
        public static bool operator <(__VOFloat f1, __VOFloat f2)
        {
            double nDelta;
            bool lResult;
            nDelta = (double)VulcanRTFuncs.Functions.SetFloatDelta();
            if (nDelta == 0)
                lResult = f1._value < f2._value;
            else
                lResult = f2._value - f1._value >= nDelta;
            return lResult;
        }

        public int Decimals
        {
            get { return _decimals; }
            set { _decimals = value; }
        }

        /// <summary>
        /// Negates the value and keeps digits and decimals.
        /// </summary>
        public static __VOFloat operator -(__VOFloat val)
        {
            return new __VOFloat(-1 * val._value, val._digits, val._decimals);
        }

        public long ToInt64(IFormatProvider provider)
        {
            return ((IConvertible)this._value).ToInt64(provider);
        }
        public static __VOFloat operator +(__VOFloat val)
        {
            return val;
        }

        public int ToInt32(IFormatProvider provider)
        {
            return ((IConvertible)this._value).ToInt32(provider);
        }
        public char ToChar(IFormatProvider provider)
        {
            return ((IConvertible)this._value).ToChar(provider);
        }
        /// <summary>
        /// Compares raw doubles without the float delta, and unboxes the argument, so a
        /// non-__VOFloat throws InvalidCastException.
        /// </summary>
        public int CompareTo(object o)
        {
            return this._value.CompareTo(((__VOFloat)o)._value);
        }

        /// <summary>
        /// The byte, sbyte, ushort, uint and ulong casts truncate toward zero.
        /// </summary>
        public static explicit operator byte(__VOFloat n)
        {
            return (byte)n._value;
        }

        public static explicit operator sbyte(__VOFloat n)
        {
            return (sbyte)n._value;
        }

        /// <summary>
        /// With CompilerOptionVO11 set, Convert rounds to the nearest integer with ties going to
        /// even, so 2.5 gives 2 and 3.5 gives 4, and overflow throws OverflowException. Otherwise
        /// the cast truncates, giving 2 and 3.
        /// </summary>
        public static explicit operator short(__VOFloat n)
        {
            return Vulcan.Runtime.State.CompilerOptionVO11 ? Convert.ToInt16(n._value) : (short)n._value;
        }

        public static explicit operator ushort(__VOFloat n)
        {
            return (ushort)n._value;
        }

        /// <summary>
        /// Same rounding choice as the short conversion.
        /// </summary>
        public static explicit operator int(__VOFloat n)
        {
            return Vulcan.Runtime.State.CompilerOptionVO11 ? Convert.ToInt32(n._value) : (int)n._value;
        }

        public static explicit operator uint(__VOFloat n)
        {
            return (uint)n._value;
        }

        public static explicit operator long(__VOFloat n)
        {
            return Vulcan.Runtime.State.CompilerOptionVO11 ? Convert.ToInt64(n._value) : (long)n._value;
        }

        public static explicit operator ulong(__VOFloat n)
        {
            return (ulong)n._value;
        }

        public static explicit operator float(__VOFloat n)
        {
            return (float)n._value;
        }

        public static explicit operator decimal(__VOFloat n)
        {
            return (decimal)n._value;
        }

        /// <summary>
        /// Only a boxed __VOFloat can be equal; a boxed double holding the same number is not.
        /// </summary>
        public override bool Equals(object o)
        {
            bool lResult = false;
            if (o != null)
            {
                if (o.GetType() == typeof(__VOFloat))
                    lResult = Equals((__VOFloat)o);
            }
            return lResult;
        }

        /// <summary>
        /// Takes the difference through the subtraction operator and rounds it to 15 places. With a
        /// delta of 0, the values are equal only when the difference is 0; otherwise they are equal
        /// when its magnitude is below the delta. With a delta of 0.001, 1.0005 and 1.0 are equal,
        /// but 1.001 and 1.0 are not, since 0.001 is not below 0.001.
        /// </summary>
        public bool Equals(__VOFloat n)
        {
            double nDelta;
            double nDif;
            bool lResult;

            nDelta = (double)VulcanRTFuncs.Functions.SetFloatDelta();
            nDif = (double)(this - n);

            nDif = Math.Round(nDif, 15, MidpointRounding.AwayFromZero);
            if (nDelta == 0)
                lResult = nDif == 0.0;                 // Values need to be the same
            else if (nDif < 0)
                lResult = Math.Abs(nDif) < nDelta;     // Abs difference < request difference
            else
                lResult = nDif < nDelta;               // Difference < requested delta
            return lResult;
        }

        public override int GetHashCode()
        {
            return _value.GetHashCode();
        }

        /// <summary>
        /// The setter replaces only the number; digits and decimals stay.
        /// </summary>
        public double Value
        {
            get { return _value; }
            set { _value = value; }
        }

        /// <summary>
        /// Decimal counts add up, so 2 decimals times 3 decimals gives 5; digits reset to 0.
        /// </summary>
        public static __VOFloat operator *(__VOFloat f1, __VOFloat f2)
        {
            return new __VOFloat(f1._value * f2._value, f1._decimals + f2._decimals);
        }

        /// <summary>
        /// Apart from the DBFloat constructor, this is the only constructor that sets digits.
        /// </summary>
        public __VOFloat(double dvalue, int length, int decimals)
        {
            _value = dvalue;
            _digits = length;
            _decimals = decimals;
        }

        /// <summary>
        /// Leaves digits at 0. Most operators build their results this way, so those results carry
        /// no digit count.
        /// </summary>
        public __VOFloat(double dvalue, int decimals)
        {
            _value = dvalue;
            _digits = 0;
            _decimals = decimals;
        }

        /// <summary>
        /// Copies value, digits and decimals from a database float.
        /// </summary>
        public __VOFloat(Vulcan.Runtime.DBFloat dbfl)
        {
            _value = dbfl.Value;
            _digits = dbfl.Digits;
            _decimals = dbfl.Decimals;
        }

        public static bool operator ==(__VOFloat f1, __VOFloat f2)
        {
            return f1.Equals(f2);
        }

        public DateTime ToDateTime(IFormatProvider provider)
        {
            return ((IConvertible)this._value).ToDateTime(provider);
        }

        /// <summary>
        /// The sum keeps the larger decimal count and resets digits to 0.
        /// </summary>
        public __VOFloat Add(__VOFloat n)
        {
            return new __VOFloat(this._value + n._value, Math.Max(_decimals, n._decimals));
        }

        /// <summary>
        /// Mirrors Subtract(__Usual). Float values pass through double and pick up the global
        /// Decimals, integers are added as a long to a copy of this that keeps its digits and
        /// decimals, and other kinds raise EG_ARG.
        /// </summary>
        public __VOFloat Add(__Usual n)
        {
            __VOFloat retVal = new __VOFloat();
            // We could do less jumps, but we must make sure the __VOFloat class
            // doesn't do any casting to double or float. These classes must
            // be able to retain Vulcan arithmetic behaviour which is very different
            // and much less precise than with .NET!
            if (n.IsFloat)
            {
                retVal = Add((__VOFloat)(double)n);
            }
            else if (n.IsInteger)
            {
                retVal = this;
                retVal._value += (long)n;
            }
            else
            {
                throw new Error((uint)Vulcan.Runtime.GenCodes.EG_ARG, "n", SR.GetString(SR.ArgNotNumeric));
            }
            return retVal;
        }

        public ushort ToUInt16(IFormatProvider provider)
        {
            return ((IConvertible)this._value).ToUInt16(provider);
        }
        public short ToInt16(IFormatProvider provider)
        {
            return ((IConvertible)this._value).ToInt16(provider);
        }
        public decimal ToDecimal(IFormatProvider provider)
        {
            return ((IConvertible)this._value).ToDecimal(provider);
        }

        /// <summary>
        /// Same pattern as ++: compute with a 1 of zero decimals, then restore the original digits
        /// and decimals.
        /// </summary>
        public static __VOFloat operator --(__VOFloat val)
        {
            return new __VOFloat(((__VOFloat)val._value - new __VOFloat(1, 0, 0)).Value, val._digits, val._decimals);
        }
        public static __VOFloat operator +(__VOFloat f, __VOFloat n)
        {
            return f.Add(n);
        }
        public static __VOFloat operator +(__VOFloat f, __Usual n)
        {
            return f.Add(n);
        }
        /// <summary>
        /// The __Usual side is added to f, so f's digits and decimals shape the result, just as in
        /// the f + n form.
        /// </summary>
        public static __VOFloat operator +(__Usual n, __VOFloat f)
        {
            return f.Add(n);
        }

        public bool ToBoolean(IFormatProvider provider)
        {
            return ((IConvertible)this._value).ToBoolean(provider);
        }
        public uint ToUInt32(IFormatProvider provider)
        {
            return ((IConvertible)this._value).ToUInt32(provider);
        }
        public ulong ToUInt64(IFormatProvider provider)
        {
            return ((IConvertible)this._value).ToUInt64(provider);
        }
    }

    #endregion
}

namespace Codeblocks
{
    #region Eval codeblocks

    /// <summary>
    /// One-argument codeblock that treats its argument as an array and tests whether its first
    /// element equals the cName of the context it was given.
    /// </summary>
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    internal sealed class FieldNameMatchBlock : Vulcan.Codeblock
    {
        private VulcanRTFuncs.FieldNameContext _scope;

        [DebuggerNonUserCode]
        internal FieldNameMatchBlock(VulcanRTFuncs.FieldNameContext scope)
            : base(1)
        {
            this._scope = scope;
        }

        private Vulcan.__Usual Matches(Vulcan.__Usual aFld)
        {
            // Index 0 is the first element; the comparison uses __Usual equality, and the bool
            // result is wrapped back into a __Usual.
            return (Vulcan.__Usual)(((Vulcan.__Array)aFld).__GetElement(0) == (Vulcan.__Usual)this._scope.cName);
        }

        /// <summary>
        /// Takes the first block argument and passes it on to Matches.
        /// </summary>
        public override Vulcan.__Usual Eval(params Vulcan.__Usual[] a)
        {
            return Matches(Vulcan.Codeblock._BlockArg(a, 0));
        }
    }

    /// <summary>
    /// Compares the argument itself, not an array element, with cName.
    /// </summary>
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    internal sealed class NameMatchBlock : Vulcan.Codeblock
    {
        private VulcanRTFuncs.FieldNameContext _scope;

        [DebuggerNonUserCode]
        internal NameMatchBlock(VulcanRTFuncs.FieldNameContext scope)
            : base(1)
        {
            this._scope = scope;
        }

        private Vulcan.__Usual Matches(Vulcan.__Usual c)
        {
            return (Vulcan.__Usual)(c == (Vulcan.__Usual)this._scope.cName);
        }

        public override Vulcan.__Usual Eval(params Vulcan.__Usual[] a)
        {
            return Matches(Vulcan.Codeblock._BlockArg(a, 0));
        }
    }

    /// <summary>
    /// Same test as FieldNameMatchBlock: the first element of the array argument against cName.
    /// </summary>
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    internal sealed class FieldArrayMatchBlock : Vulcan.Codeblock
    {
        private VulcanRTFuncs.FieldNameContext _scope;

        [DebuggerNonUserCode]
        internal FieldArrayMatchBlock(VulcanRTFuncs.FieldNameContext scope)
            : base(1)
        {
            this._scope = scope;
        }

        private Vulcan.__Usual Matches(Vulcan.__Usual a)
        {
            return (Vulcan.__Usual)(((Vulcan.__Array)a).__GetElement(0) == (Vulcan.__Usual)this._scope.cName);
        }

        public override Vulcan.__Usual Eval(params Vulcan.__Usual[] a)
        {
            return Matches(Vulcan.Codeblock._BlockArg(a, 0));
        }
    }

    /// <summary>
    /// Same test again: casts the argument to an array and compares its first element with cName.
    /// </summary>
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    internal sealed class ArrayNameMatchBlock : Vulcan.Codeblock
    {
        private VulcanRTFuncs.FieldNameContext _scope;

        [DebuggerNonUserCode]
        internal ArrayNameMatchBlock(VulcanRTFuncs.FieldNameContext scope)
            : base(1)
        {
            this._scope = scope;
        }

        private Vulcan.__Usual Matches(Vulcan.__Usual c)
        {
            return (Vulcan.__Usual)(((Vulcan.__Array)c).__GetElement(0) == (Vulcan.__Usual)this._scope.cName);
        }

        public override Vulcan.__Usual Eval(params Vulcan.__Usual[] a)
        {
            return Matches(Vulcan.Codeblock._BlockArg(a, 0));
        }
    }

    #endregion
}
