/*
 * Runtime helpers for an xBase-style language: picture-template formatting, memo text splitting
 * and counting, console and call-stack helpers, and thin wrappers over the current database work
 * area. Each wrapper that takes params __Usual[] first unpacks positional arguments into named
 * locals, then delegates to a VODB* routine, DBOrderInfo or DBInfo. The memo functions share
 * defaults of line length 79, tab size 4 and wrap on, and leave the actual line breaking to
 * GetMemoLine and WrapLineLength. Database routines act on whichever work area is current, and
 * setters such as SetDeleted, SetCollation and ErrorLevel swap shared runtime state and return the
 * previous value.
 */
#pragma warning disable 1591
#pragma warning disable 0219
#pragma warning disable 0162
using System;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Reflection;

using Vulcan;
using Vulcan.Runtime;
using Vulcan.Internal;
using Vulcan.RDD;

namespace VulcanRTFuncs
{
using System;

public sealed partial class Functions
{
#region Constants

#endregion


/// <summary>
/// The (Object, EventArgs) signature lets this be attached as an event handler, so console colours
/// are restored when that event fires.
/// </summary>
internal static void ResetConsoleColor(Object o, EventArgs args)
{
    System.Console.ResetColor();
}

#region DLLs
#endregion


#region Globals

#endregion

#region Functions
/// <summary>
/// Formats a string through a picture: ParsePictureFunctions splits off the function flags and
/// returns the template. In the template, '!' copies the next source character upper-cased, any of
/// A N X 9 # copies it unchanged, and any other character is inserted literally.
/// </summary>
public static string Transform(string c, string cPicture)
{
    TransformFunc      func = new TransformFunc();
    string          pic    = "";
    string          cbuff  = "";
    string          cp     = "";

    int             i;
    int             nTotal;


    // The flags are read into func by reference, so the checks for Upper and NonTemplate below
    // depend on this call running first.
    pic = ParsePictureFunctions(cPicture, ref func);

    // Convert template characters to upper case, if applicable.

    if ((func & TransformFunc.Upper) == TransformFunc.Upper)
    {
        // Upper-casing happens before templating, so the '!' and copy cases see the already
        // converted text.
        c = c.ToUpper();
    }

    // If no picture template content, return c.
    // Otherwise, handle each character in the template.
    nTotal = (int) pic.Length;
    if (nTotal == 0)
    {
        // With only function flags and no template, the string (possibly upper-cased) is returned
        // without padding.
        cbuff = c;
    }
    else
    {
        // Pad c so that there are enough characters to fill the template.
        c = Pad((object)c, nTotal);

        cbuff = "";
      #pragma warning disable 219
        // nPos is the 1-based read position in c and moves independently of i, the position in the
        // template.
        int nPos = 1;
        for (i = 1; i <= nTotal; i++)
      #pragma warning restore 219
        {
            cp = SubStr(pic, i, 1u);
            if (cp == "!")
            {
                cbuff += SubStr(c, nPos, 1u).ToUpper();
                nPos++;
            }
            else if (InStr(cp, "ANX9#"))
            {
                cbuff += SubStr(c, nPos, 1u);
                nPos++;
            }
            else
            {
                cbuff += cp;
                // Without the NonTemplate flag a literal still consumes a source character. For c
                // "12345" and template "99-99", this branch gives "12-45"; with NonTemplate set,
                // the same input gives "12-34".
                if ((func & TransformFunc.NonTemplate) == 0)
                    nPos++;
            }
        }
    }
    return cbuff;
}

/// <summary>
/// Dispatches on the runtime type to the typed overloads. NIL gives "", and an object is accepted
/// only if it exposes a TRANSFORM method, which receives the picture. Any other type raises an
/// argument error.
/// </summary>
public static string Transform(__Usual expr, string picture){
    __Usual res ;
    if (expr.IsNumeric)
        res = Functions.Transform((__VOFloat)expr, picture);
    else if (expr.IsDate)
        res = Functions.Transform((__VODate)expr, picture);
    else if (expr.IsLogic)
        res = Functions.Transform((bool)expr, picture);
    else if (expr.IsString)
        res = Functions.Transform((string)expr, picture);
    else if (expr.IsNil)
        res = "";
    else if (expr.IsObject && IsMethod(__Usual.ToObject(expr), "TRANSFORM"))
        res = Send(expr, new __Symbol("TRANSFORM"), picture);
    else
        throw Error.ArgumentError ( "VULCANRTFUNCS.FUNCTIONS:TRANSFORM", nameof (expr), 1u, SR.GetString("InvalidArgType"), new __Array(new __Usual[] { expr }) ) ;

    return (string) res ;

}


/// <summary>
/// With no argument or NIL, Alias0 returns the current area's alias; otherwise the argument is
/// taken as a work-area number.
/// </summary>
[ClipperCallingConvention("nSelect")]
public static string Alias(params __Usual[] a)
{
    __Usual nWa = default(__Usual) ;
    if (a!= null && a.Length > 0) nWa = a[0] ;
    if (IsNil(nWa)) return Alias0();
    return VODBAlias( (uint) nWa);

}



/// <summary>
/// Reads a field from another work area without changing the selection seen by the caller.
/// </summary>
[System.Diagnostics.DebuggerStepThrough]
public static __Usual __FieldGetWaNum(uint workarea, uint fieldpos)
{
    __Usual	_result = default(__Usual);

    uint oldArea = State.CurrentWorkarea;

    State.CurrentWorkarea = workarea ;
    try
    {
        VODBFieldGet(fieldpos, ref _result);
    }
    finally
    {
        // Runs in finally so the previous selection comes back even when the field read throws.
        State.CurrentWorkarea =  oldArea;
    }

    return _result;


}


public static Boolean IsFloat(__Usual u)
{
    return u.IsFloat;
}


/// <summary>
/// Delegates entirely to BinarySearchLastMatch; the array is expected to be ordered for a binary
/// search to be meaningful.
/// </summary>
public static uint AScanBin (__Array a, __Usual seekVal)
{
    return BinarySearchLastMatch(a, seekVal, false);
}


public static void QOut()
{
    Console.WriteLine();
}


/// <summary>
/// The line break is written first, so the value starts on a new line, matching the no-argument
/// form.
/// </summary>
public static void QOut(__Usual o)
{
    Console.WriteLine();
    QQOut(o);
}


public static void QOut(params __Usual[] o)
{
    Console.WriteLine();
    QQOut(o);
}


public static String CurDir( String cDisk )
{
    return Functions.CurDir();
}


/// <summary>
/// Returns the process's current directory without its root, e.g. "C:\\Work\\App" becomes
/// "Work\\App", and a directory that is itself a root gives "".
/// </summary>
public static String CurDir( )
{
    String cPath = "";

    cPath = System.IO.Directory.GetCurrentDirectory();

    cPath = cPath.Substring(Path.GetPathRoot(cPath).Length) ;

    return cPath;
}


/// <summary>
/// The cast keeps the 32 bits unchanged, so 4294967295 is encoded like -1.
/// </summary>
public static string DW2Bin(uint n)
{
    return L2Bin((int) n);
}


/// <summary>
/// Creates (or truncates) the file and reports success only when the number of characters FWrite
/// reports equals the content length.
/// </summary>
public static unsafe bool MemoWrit(string cFile, string cContent)
{
    IntPtr ptrFile = (IntPtr) FCreate(cFile);
    bool  bRetVal = false;

    // -1 is the value FCreate yields when the file could not be created; in that case nothing is
    // written or closed.
    if (ptrFile.ToInt32() != -1)
    {
        if (FWrite((void*)ptrFile, cContent) == cContent.Length)
            bRetVal = true;
        FClose((void*)ptrFile);
    }

    return bRetVal;
}


[Obsolete("'MemVarPut()' is not supported", true)]
public static __Usual MemVarPut( string cVar, __Usual uValue)
{
    return __Usual._NIL ;
}

/// <summary>
/// Adds one to the caller's activation so the frame of this overload is skipped as well.
/// </summary>
public static String ProcFile(uint activation)
{
    return Functions.ProcFile((int) activation+1);
}


/// <summary>
/// Passing 1 skips this overload's own frame, so the file reported is that of the code calling
/// ProcFile().
/// </summary>
public static String ProcFile()
{
    return Functions.ProcFile(1);
}


public static String ProcFile(__Usual activation)
{
    return ProcFile((int) activation+1);
}


/// <summary>
/// Frame 0 is this method, so activation+1 selects the frame activation levels above the caller.
/// The bounds check makes an over-deep request return "", as do frames without debug file
/// information.
/// </summary>
public static String ProcFile(int activation)
{
    StackTrace  stackTrace ;
    String   		cModule = "";

    stackTrace= new StackTrace(true) ;
    if (activation+1 < stackTrace.FrameCount)
    {
		cModule = stackTrace.GetFrame(activation+1).GetFileName() ;
		if (cModule == null) {
			cModule = "" ;
		} else {
			cModule = Path.GetFileNameWithoutExtension(cModule);
		}
	}
    return cModule;
}


public static String SetCollation()
{
    return State.Collation.ToString();
}


/// <summary>
/// Returns the previous collation so callers can restore it afterwards.
/// </summary>
public static String SetCollation(String newCollation)
{
    String cOldCollation;

    cOldCollation = State.Collation;
    State.Collation = newCollation;
    return cOldCollation;
}
public static string _accept()
{
    return _accept("");
}


/// <summary>
/// Writes a fresh line and the prompt, then reads one line from the console.
/// </summary>
public static string _accept(string prompt)
{
    string result = "";
    Console.WriteLine() ;
    Console.Write(prompt);
    try
    {
        // ReadLine returns null at end of input; the final ?? turns that into "".
        result = Console.ReadLine();
    }
    catch (InvalidOperationException)
    {
        // not in console mode. Open an Input Box
        AcceptDialog d = new AcceptDialog(prompt) ;
        // Reached when no console input is available; the dialog supplies the answer instead.
        result = d.Accept();
    }
    return result ?? "";
}


public static __Array RDDList()
{
    __Array		aryRdds;
    String[]  	strRdds;
    int			i;

    // Starts empty and grows one element per RDD name, in the order VODBRDDList returns them.
    aryRdds = new __Array( new __Usual[ 0 ] );

    strRdds = VODBRDDList();
    for ( i=1; i <= strRdds.Length; i++)
    {
        AAdd( aryRdds, (__Usual) strRdds[i-1]);
    }
    return aryRdds;
}


/// <summary>
/// The true argument to Obsolete makes any call a compile-time error, so this body exists only to
/// fill the signature.
/// </summary>
[Obsolete("'RDDList( nType )' is not supported, use RDDList() instead", true)]
public static __Array RDDList( int nType)
{
    return new __Array( new __Usual[ 0 ] );
}


/// <summary>
/// Returns false without calling SetScope when no work area is current.
/// </summary>
public static Boolean VODBSetScope( DBSCOPEINFO dbsci)
{

    RDDBase pWorkArea;
    IntPtr recordCount = (IntPtr) 0;

    pWorkArea = GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBSETSCOPE");

    return (pWorkArea == null ? false :
            pWorkArea.SetScope(dbsci, ref recordCount));
}


public static __VODate Bin2Date(string c)
{
    // Reads the binary string as a signed long and reinterprets it as the unsigned day number of a
    // date.
    return (__VODate) (uint) Bin2L(c);
}


public static uint ErrorLevel()
{
    return CurrentErrorLevel;
}


/// <summary>
/// Returns the previous level, so one call both sets and saves the old setting.
/// </summary>
public static uint ErrorLevel(uint dwNewSetting)
{
    uint   dw;

    dw = CurrentErrorLevel;
    CurrentErrorLevel = dwNewSetting;
    return dw;
}
/// <summary>
/// Counts how many display lines a memo occupies at the given width, tab size and wrap mode.
/// </summary>
[ClipperCallingConvention("cMemo", "nLineLen", "nTabSize", "lWrap")]
public static uint MLCount (params __Usual[] a)
{
    __Usual cMemo = default(__Usual), nLineLen = default(__Usual), nTabSize = default(__Usual), lWrap = default(__Usual) ;
    if (a!= null)
    {
        switch (a.Length)
        {
        // default shares case 4, so surplus arguments are ignored; each case falls through with
        // goto so every earlier argument is also copied.
        default:
        case 4 :
            lWrap = a[3] ;
            goto case 3 ;

        case 3 :
            nTabSize = a[2] ;
            goto case 2 ;

        case 2 :
            nLineLen = a[1] ;
            goto case  1 ;

        case 1 :
            cMemo = a[0] ;
            break ;
        case 0:
            break ;
        }
    }

    string cmemo = "";
    Boolean bError = false;
    int             nline;
    int             pos;
    uint            nCount = 0;

    // A non-string memo is not an error here; it just makes the count 0.
    if (cMemo.IsString)
    {
        cmemo = (String) cMemo;
    }
    else
    {
        bError = true;
    }

    int nlinelen;
    // Omitted arguments take their defaults; a supplied argument of the wrong type raises a
    // data-type error naming its 1-based position.
    if (nLineLen == __Usual._NIL)
    {
        nlinelen = 79 ;
    }
    else if (nLineLen.IsNumeric)
    {
        nlinelen = (int) nLineLen;
    }
    else
        throw Error.DataTypeError ( "MLCount", nameof(nLineLen), 2u, new __Array(new __Usual[] { nLineLen })) ;
    int ntabsize;
    if (nTabSize == __Usual._NIL)
    {
        ntabsize = 4 ;
    }
    else if (nTabSize.IsNumeric)
    {
        ntabsize = (int) nTabSize;
    }
        else
        {
            throw Error.DataTypeError ( "MLCount", nameof(nTabSize), 3u, new __Array(new __Usual[] { nTabSize })) ;
        }

    Boolean bwrap;
    if (lWrap == __Usual._NIL)
    {
        bwrap = true ;
    }
    else if (lWrap.IsLogic)
    {
        bwrap = (Boolean) lWrap;
    }
    else
        throw Error.DataTypeError ( "MLCount", nameof(lWrap), 4u, new __Array(new __Usual[] { lWrap })) ;

    // Line lengths outside 1..254 also give 0. A tab wider than the line is cut down to the line
    // length, so a tab of 8 on a 6-wide line counts as 6.
    if (!bError && nlinelen > 0 && nlinelen <= 254)
    {
        if (ntabsize > nlinelen)
            ntabsize = nlinelen;

        nline = 1;
        pos = 0;

        // Each call returns how many characters the next line consumes from pos; 0 means the text
        // is exhausted, which ends the loop. An empty memo therefore counts 0 lines.
        while (nline != 0)
        {
            nline = WrapLineLength(cmemo, pos, nlinelen, ntabsize, bwrap);

            if (nline != 0)
            {
                pos += nline;
                nCount++;
            }
        }

    }

    return nCount;
}


[ClipperCallingConvention("xOrder", "cOrdBag")]
public static int OrdKeyCount(params __Usual [] a)
{
    __Usual xOrder = default(__Usual), cOrdBag = default(__Usual) ;
    if (a!= null)
    {
        switch(a.Length)
        {
        default:
        case 2:
            cOrdBag = a[1] ;
            goto case 1 ;
        case 1:
            xOrder = a[0] ;
            break;
        case 0:
            break;
        }
    }

    // The order and bag arguments are passed in the reverse of this function's own order, as
    // DBOrderInfo expects bag before order.
    return (int) DBOrderInfo( (int)Vulcan.RDD.DBOrderInfo.DBOI_KEYCOUNT, cOrdBag, xOrder, __Usual._NIL);
}


public static string Replicate(string c, uint n)
{
    string cBuffer = "";

    // For n of 0 the result is "" without touching the StringBuilder; otherwise Insert places c n
    // times, e.g. "ab" with 3 gives "ababab".
    if (n != 0)
        cBuffer = new System.Text.StringBuilder().Insert(0, c, (int) n).ToString();

    return cBuffer;
}

public static Boolean NewLocks()
{
    return NewIndexLock();
}

/// <summary>
/// The true flag is passed to the __Symbol constructor, as SysAddAtomUpperA does.
/// </summary>
public static __Symbol String2Symbol(string s)
{
    return new __Symbol(s, true);
}


[ClipperCallingConvention("nOldPointer", "uBLOB")]
public static __Usual BLOBDirectPut(params __Usual[] a)
{
    __Usual nOldPointer= default(__Usual), uBlob = default(__Usual) ;
    if (a!= null)
    {
        // A third argument is accepted, since case 3 shares the branch with case 2, but only the
        // first two are forwarded.
        switch(a.Length)
        {
        default:
        case 3:
        case 2:
            uBlob = a[1] ;
            goto case 1 ;
        case 1:
            nOldPointer = a[0] ;
            break;
        case 0:
            break;
        }
    }

    return DBInfo(214, new object[]{__Usual.ToObject(nOldPointer), __Usual.ToObject(uBlob)});
}




/// <summary>
/// Wrapper over VODBOrderInfo that normalises arguments first and post-processes one special
/// ordinal. xNewVal carries the new value in and the result out.
/// </summary>
[ClipperCallingConvention("nOrdinal", "cBagName", "uOrder", "xNewVal")]
public static __Usual DBOrderInfo(params __Usual[] a)
{
    __Usual nOrdinal = default(__Usual), cBagName = default(__Usual), uOrder = default(__Usual), xNewVal = default(__Usual) ;
    if (a!= null)
    {
        switch(a.Length)
        {
        default:
        case 4:
            xNewVal = a[3] ;
            goto case 3 ;
        case 3:
            uOrder = a[2] ;
            goto case 2 ;
        case 2:
            cBagName = a[1] ;
            goto case 1 ;
        case 1:
            nOrdinal = a[0] ;
            break;
        case 0:
            break;
        }
    }

    Boolean lConditional = false;

    // A missing or non-string bag becomes "", and an empty order name becomes NIL, before the
    // values reach VODBOrderInfo.
    if (!IsString(cBagName))
        cBagName = "";

    if (IsString(uOrder))
    {
        if (Len(uOrder) == 0)
            uOrder = __Usual._NIL;
    }

    // Ordinal 38 is served by querying ordinal 2; the flag records that the returned string must
    // then be evaluated.
    if (nOrdinal == 38)
    {
        lConditional = true;
        nOrdinal = 2;
    }

    VODBOrderInfo( (uint) nOrdinal, (string) cBagName, uOrder, ref xNewVal );

    if (lConditional)
    {
        // An empty returned string becomes NIL; otherwise it is evaluated as an expression and the
        // resulting value is returned.
        if (IsString(xNewVal))
        {
            if (Len(xNewVal) == 0)
                xNewVal = __Usual._NIL;
            else
                xNewVal = Evaluate((string)xNewVal) ;
        }
    }

    return xNewVal;
}

/// <summary>
/// Uses the memo defaults (79 columns, tab 4, wrap on) and returns only the position GetMemoLine
/// writes back through nIndex, not the line text.
/// </summary>
public static uint MLPos2(string cMemo, uint nLineNum)
{
    uint nIndex = 0;

    GetMemoLine(cMemo, nLineNum, 79, 4, true, true, ref nIndex);

    return nIndex;
}


/// <summary>
/// Returns the text before the first volume separator, e.g. "C:\\Work" gives "C"; a path without a
/// separator is returned whole.
/// </summary>
public static string CurDrive()
{
    var cPath = "";
    cPath = System.IO.Directory.GetCurrentDirectory();
    var pos = cPath.IndexOf(Path.VolumeSeparatorChar);
    if (pos >= 0 )
        cPath = cPath.Substring(0,pos) ;
    return cPath;
}




[ClipperCallingConvention("xValue")]
public static Boolean DBSelectArea(params __Usual[] a)
{
    __Usual xValue = default(__Usual) ;
    if (a!= null)
    {
        switch(a.Length)
        {
        default:
        case 1:
            xValue = a[0] ;
            break;
        case 0:
            break;
        }
    }

    // SelectArea returns 0 when the value does not name a usable area.
    uint nWA = SelectArea(new __Usual[] { xValue });

    if (nWA == 0)
    {
        // The failing argument and its type are stored in the shared DB error info before DoError
        // raises the error, so the error reports them.
        ErrorInfo pErrInfo = _VODBErrInfoPtr();

        pErrInfo.Arg    = xValue.ToString();
        pErrInfo.ArgType = UsualType(xValue);
        DoError("DBSelectArea");
    }
    return (nWA != 0 );
}


/// <summary>
/// Queries information about the current work area, with retVal serving both as input data and as
/// the result.
/// </summary>
public static Boolean VODBInfo(uint kInfoType, ref __Usual retVal)
{
    RDDBase	work ;
    Boolean result = false ;
    object data;

    work = RDDBase.CurrentWorkarea ;

    if (work == null)
    {
        // Without a work area, info types 3 and 7 still succeed with 0 and type 4 with an empty
        // date; any other type records an error and returns false.
        if ((kInfoType == 3)  ||
                (kInfoType == 7) )
        {
            retVal = 0 ;
            result=true ;

        }
        else if (kInfoType == 4)
        {
            retVal = new __VODate(0L) ;
            result=true ;
        }
        else
        {
            SetErrorInfo("VULCANRTFUNCS.FUNCTIONS:VODBINFO") ;
        }

    }
    else
    {
        // The work area is locked for the whole conversion and Info call, so other threads using
        // the same object are serialized.
        lock (work)
        {
            data = null;
            // An array is passed as an object array, any other non-NIL value as its object; NIL
            // leaves data null.
            if (IsArray(retVal))
            {
                data = ToObjectArray((__Array) retVal);

            }
            else if (!IsNil(retVal))
            {
                data = __Usual.ToObject(retVal);
            }

            // Type 103 is answered here with a new _RDDLIST built from the work area instead of
            // going through Info.
            if (kInfoType == 103 )
            {
                result=true ;
                retVal = new _RDDLIST(work) ;
            }
            else
            {
                result= work.Info((Vulcan.RDD.DBInfo) kInfoType, ref data);
                retVal = __Usual.op_Implicit(data);
            }

        }
    }
    return result;
}
/// <summary>
/// Fills part or all of an array in place and returns the same array.
/// </summary>
[ClipperCallingConvention("a", "fill", "start", "stop")]
public static __Array AFill(params __Usual[] a)
{
    __Usual uArray = default(__Usual), uFill = default(__Usual), uStart = default(__Usual), uStop = default(__Usual) ;
    if (a!= null)
    {
        switch(a.Length)
        {
        default:
        case 4:
            uStop = a[3] ;
            goto case 3 ;
        case 3:
            uStart = a[2] ;
            goto case 2 ;
        case 2:
            uFill = a[1] ;
            goto case 1 ;
        case 1:
            uArray = a[0] ;
            break;
        case 0:
            break;
        }
    }


    // NIL is returned as is; any other non-array raises an argument error.
    if (IsNil(uArray))
        return (__Array) uArray;

    if (!IsArray(uArray))
    {
        throw Error.ArgumentError ( "AFill", "array", 1u, new __Array(new __Usual[] { uArray })) ;
    }

    uint nLen = ALen((__Array)uArray);


    uint nStart;
    uint nStop;
    __Array aData = (__Array) uArray;

    nStart= 1;
    nLen = (uint) aData.Length ;

    if (nLen != 0)
    {
        if (IsNumeric(uStart))
        {
            nStart = (uint) uStart;

            // A start beyond the end is a bound error; in an empty array, start and stop are not
            // checked at all.
            if (nStart > nLen)
                throw Error.BoundError ( "AFill", "start", 3u, new __Array(new __Usual[] { uStart }) ) ;

        }

        if (IsNumeric(uStop))
        {
            nStop = (uint) uStop;

            // stop acts as a count from start. With length 10, start 3 and stop 4, the last index
            // is min(10, 3+4-1) = 6, so elements 3 to 6 are filled.
            nLen = Math.Min(nLen, nStart + nStop - 1);

        }

        for (uint i = nStart; i <= nLen;i++)
        {
            // Indices here are 1-based, hence the -1 when writing into the underlying array.
            aData[(int) i-1] = uFill;
        }
    }

    return (__Array) uArray;
}
public static Boolean IsDate(__Usual u)
{
    return u.IsDate ;
}


/// <summary>
/// Registers an RDD class under a name. An already registered name, or a type not derived from
/// RDDBase, returns false and leaves the registry unchanged.
/// </summary>
public static bool VODBRegisterRDD(string cRddName, Type oType)
{
    RegisteredRDD rdd = RegisteredRDD.Find(cRddName);
    if (rdd != null)
        return false;

    if (typeof(RDDBase).IsAssignableFrom(oType))
    {
        rdd = new RegisteredRDD(cRddName, oType);
        RegisteredRDD.Add(rdd);
        return true;
    }
    return false;
}


/// <summary>
/// Finds the last occurrence of cSearch at or after nOffset and returns its position in the full
/// target, with 0 meaning not found.
/// </summary>
public static uint RAt3(string cSearch, string cTarget, uint nOffset)
{
    string cbuffer = "";

    // An offset past the end, or an empty search string, falls back to searching the whole target.
    if (nOffset < 0 || nOffset > cTarget.Length || String.IsNullOrEmpty(cSearch))
        nOffset = 0;

    cbuffer = cTarget.Substring((int) nOffset);
    uint nPos = RAt(cSearch, cbuffer);
    // Maps the position within the suffix back to the full string: searching "b" in "abcabc" from
    // offset 2 finds position 3 in "cabc", reported as 5.
    if (nPos != 0)
        nPos += nOffset;
    return nPos;
}


public static Boolean VODBFieldInfo(uint kInfoType, uint wFieldPos, ref __Usual uRetVal)
{
    RDDBase work = GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBFIELDINFO");
    object ret;
    bool res = false ;
    if (work != null)
    {
        ret = __Usual.ToObject(uRetVal);
        // Field positions are 1-based here and 0-based in the work area, hence the -1.
        res = work.FieldInfo((uint) wFieldPos -1, (Vulcan.RDD.DBFieldInfo) kInfoType, ref ret);
        // A null result from the work area is returned as NIL, not as an empty object.
        if (ret == null)
            uRetVal = __Usual._NIL;
        else
            uRetVal = __Usual.op_Implicit(ret);
    }
    return res;
}


/// <summary>
/// Calls a method by name at run time. When the object lacks that method, NoMethod is tried with
/// the upper-cased name prepended to the arguments.
/// </summary>
public static __Usual __InternalSend(__Usual oObject, string cName, params __Usual[] args)
{
    __Usual e = default(__Usual) ;

    if (!LateBoundSend(__Usual.ToObject(oObject), cName, args, ref e))
    {
        // no method, try NoMethod()
        __Usual[] pArgs = new __Usual[args.Length + 1];
        cName = cName.ToUpperInvariant();
        // The name is also stored in runtime state, so a NoMethod handler can read it there as
        // well as from its first argument.
        Vulcan.Runtime.State.NoMethod = cName;
        pArgs[0] = cName;
        Array.Copy(args, 0, pArgs, 1, args.Length);

        if (!LateBoundSend(__Usual.ToObject(oObject), "NoMethod", pArgs, ref e))
        {
            // Raised only when neither the named method nor NoMethod could be called.
            throw Error.VOError(13u, "Send", "cName", 2u,
                new __Array(new __Usual[] { cName })) ;
        }
    }

    return e;

}


public static __VOFloat FClone(__VOFloat f)
{
    return f;
}



public static __Symbol SysAddAtomUpperA(String s)
{
    return new __Symbol(s, true);
}


public static __Symbol SysAddAtomUpperA(PszPointer p)
{
    return new __Symbol(Psz2String(p), true);
}


/// <summary>
/// Integers come back unchanged. A float is rounded up and returned as an int when the result fits
/// in 32 bits (2.1 gives 3), otherwise as a double (3e10 stays 30000000000.0).
/// </summary>
public static __Usual Ceil(__Usual nValue)
{
    if (nValue.IsInteger)
    {
        return nValue;
    }
    else if (nValue.IsFloat)
    {
        double fVal = (double) nValue;
        fVal= Math.Ceiling(fVal);
        if (fVal <= Int32.MaxValue && fVal >= Int32.MinValue)
            return Convert.ToInt32(fVal) ;
        else
            return fVal;

    }
    else
        throw Error.ArgumentError("VULCANRTFUNCS.FUNCTIONS:CEIL", nameof(nValue), 1u, SR.GetString("ArgNotNumeric"), new __Array(new __Usual[] { nValue }));

}


[System.Security.SuppressUnmanagedCodeSecurity]
unsafe public  static  bool FClose(void*  p)
{
    return CloseHandle((IntPtr) p);
}


/// <summary>
/// Tests only the first character against 0-9, A-F and a-f; null or "" gives false.
/// </summary>
public static bool IsXDigit(string c)
{
    Char t;
    bool b = false;

    if (!String.IsNullOrEmpty(c))
    {
        t = c[0];

        b = Char.IsDigit(t) || t >= 'A' && t <= 'F' ||
            t >= 'a' && t <= 'f';
    }

    return b;
}


public static bool IsXDigit(PszPointer c)
{
    Char t;
    bool b = false;

    // A null Psz pointer gives false without reading memory.
    if (c != new PszPointer((string) null))
    {
        t = (char) c[0];

        b = Char.IsDigit(t) || t >= 'A' && t <= 'F' ||
            t >= 'a' && t <= 'f';
    }

    return b;
}








/// <summary>
/// Clears the shared error info first so no field from an earlier error survives, then records a
/// DBCMD error with severity 2 for the given function.
/// </summary>
internal static void SetErrorInfo(string funcName, uint gencode, uint subcode)
{
    ErrorInfo pErrInfo = Vulcan.Runtime.State.ErrInfo;

    pErrInfo.Clear();

    pErrInfo.SubSystem	= "DBCMD";
    pErrInfo.Severity	= 2u;
    pErrInfo.GenCode	= gencode;
    pErrInfo.SubCode	= subcode;
    pErrInfo.FuncSym	= funcName;
}






public static Boolean Empty(__Usual x)
{
    return x.IsEmpty ;
}


public static bool VODBAppend(bool lReleaseLocks)
{
    RDDBase wa = GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBAPPEND");
    if (wa != null)
    {
        // The append runs under a lock on the work area; without a current work area the result is
        // false.
        lock (wa)
        {
            return wa.Append(lReleaseLocks);
        }
    }
    return false;
}


[ClipperCallingConvention("xOrder", "cOrderBag")]
public static Boolean OrdIsUnique(params __Usual[] a)
{
    __Usual xOrder = default(__Usual), cOrderBag = default(__Usual) ;
    if (a!= null)
    {
        switch(a.Length)
        {
        default:
        case 2:
            cOrderBag = a[1] ;
            goto case 1 ;
        case 1:
            xOrder = a[0] ;
            break;
        case 0:
            break;
        }
    }

    return (bool) DBOrderInfo((int)Vulcan.RDD.DBOrderInfo.DBOI_UNIQUE, cOrderBag, xOrder);
}


public static bool Found()
{
    return VODBFound();
}


/// <summary>
/// Derives an alias from a file name without its extension. A path that Path rejects with
/// ArgumentException, or an empty result, gives false.
/// </summary>
internal static bool TryGetAliasFromFile(string cFilename, ref string cAlias)
{
    bool bRetVal = false;

    try
    {
        cAlias = Path.GetFileNameWithoutExtension(cFilename);

        bRetVal = !String.IsNullOrEmpty(cAlias);
    }
    catch (ArgumentException)
    {
    }

    // verify that first char is valid:
    // alpha, numeric or one of the allowed symbols
    if (bRetVal && !(Char.IsLetterOrDigit( cAlias, 0) || ("_`~!@#$%^&()-+={}[]';".IndexOf(cAlias[0]) != -1)))
        bRetVal = false;

    return bRetVal;
}
public static bool _SetIntl() { return true;}


public static bool _SetIntl(bool lNewSetting)
{
    bool lOld;

    lOld = true;
    return lOld;
}
public static Double Cot(Double n)
{
    return Math.Cos(n)/ Math.Sin(n);
}


/// <summary>
/// Returns the previous setting, so the caller can restore it later.
/// </summary>
public static bool SetDeleted(bool d)
{
    bool lOld;

    lOld = State.Deleted;

    State.Deleted = d;

    return lOld;
}


public static bool SetDeleted()
{
    return State.Deleted;
}


[Obsolete("F2Bin() is not supported, use Real82Bin() instead", true)]
public static string F2Bin(__VOFloat n)
{
    return "";
}

/// <summary>
/// Scans the first dwCount bytes for the first byte with a value of 13 or less and returns its
/// 1-based position, or 0 if none. For "ab" followed by a carriage return, the result is 3.
/// </summary>
[System.CLSCompliant(false)]
public static uint MemAtSpecial (PszPointer ptrBuff, uint dwCount)
{
    if (ptrBuff == new PszPointer((string) null))
    {
        throw Error.NullArgumentError ( "MemAtSpecial", nameof(ptrBuff), 1u ) ;
    }

    uint		dwPos	= 0;
    uint		dwFound	= 0;

    for(;dwPos < dwCount; dwPos ++ )
    {
        if (ptrBuff[dwPos] <= 13)
        {
            dwFound = dwPos + 1;
            break;
        }
    }
    return dwFound;
}
/// <summary>
/// Returns one display line of a memo at the given width, line number, tab size and wrap mode.
/// </summary>
[ClipperCallingConvention("cMemo", "nLineLen", "nLineNum", "nTabSize", "lWrap")]
public static string MemoLine(params __Usual[] a)
{
    __Usual cMemo = default(__Usual), nLineLen = default(__Usual), nLineNum = default(__Usual), nTabSize = default(__Usual), lWrap = default(__Usual) ;
    if (a!= null)
    {
        switch (a.Length)
        {
        default:
        case 5:
            lWrap = a[4] ;
            goto case 4 ;

        case 4:
            nTabSize = a[3] ;
            goto case 3 ;

        case 3 :
            nLineNum = a[2] ;
            goto case 2 ;

        case 2 :
            nLineLen = a[1] ;
            goto case  1 ;

        case 1 :
            cMemo = a[0] ;
            break ;
        case 0:
            break ;
        }
    }


    string cMemo_ = "";
    uint            nLine;
    string cLine = "";
    Boolean bError = false;
    int             nLineLen_;
    uint            nStart;
    int             nTabSize_;
    Boolean bWrap;

    // As in MLCount, a non-string memo is not raised as an error; it simply yields "".
    if (cMemo.IsString)
    {
        cMemo_ = (string) cMemo;
    }
    else
    {
        bError = true;
    }

    if (nLineLen == __Usual._NIL)
    {
        nLineLen_ = 79 ;
    }
    else if (nLineLen.IsNumeric)
    {
        nLineLen_ = (int) nLineLen;
    }
        else
        {
            throw Error.DataTypeError ( "MemoLine", nameof (nLineLen), 2u, new __Array(new __Usual[] { nLineLen })) ;
        }

    if (nLineNum == __Usual._NIL)
    {
        nLine = 1;
    }
    else if (nLineNum.IsNumeric)
    {
        nLine = (uint) nLineNum;
    }
        else
        {
            throw Error.DataTypeError ( "MemoLine", nameof(nLineNum), 3u, new __Array(new __Usual[] { nLineNum })) ;
        }

    if (nTabSize == __Usual._NIL)
    {
        nTabSize_ = 4 ;
    }
    else
    {
        if (nTabSize.IsNumeric)
            nTabSize_ = (int) nTabSize;
        else
        {
            throw Error.DataTypeError ( "MemoLine", nameof(nTabSize), 4u, new __Array(new __Usual[] { nTabSize })) ;
        }
    }

    if (lWrap == __Usual._NIL)
    {
        bWrap = true ;
    }
    else if (lWrap.IsLogic)
    {
        bWrap = (Boolean) lWrap;
    }
    else
        throw Error.DataTypeError ( "MemoLine", nameof(lWrap), 5u, new __Array(new __Usual[] { lWrap })) ;

    nStart = 0;

    // Line number 0 or a width outside 1..254 also yields ""; nStart is only an output slot for
    // GetMemoLine here.
    if (!bError && nLine !=0 && nLineLen_ > 0 && nLineLen_ <= 254)
    {
        cLine = GetMemoLine(cMemo_, nLine, nLineLen_, nTabSize_, bWrap, false, ref nStart);
    }
    else
        cLine = "";

    return cLine;
}


/// <summary>
/// Returns null when no work area is current; otherwise the work area fills the buffer through
/// GetRec.
/// </summary>
public static byte[] VODBRecordGet()
{
    RDDBase wa = GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBRECORDGET");
    byte[] result = null;
    if (wa != null)
    {
        wa.GetRec(ref result) ;
    }
    return result;
}


public static uint Day(__VODate d)
{
    return (uint) d.Day;
}


[ClipperCallingConvention("xOrder", "cOrdBag", "xVal")]
public static Boolean OrdKeyAdd(params __Usual[] a)
{
    __Usual xOrder = default(__Usual), cOrdBag = default(__Usual), xVal = default(__Usual) ;
    if (a!= null)
    {
        switch(a.Length)
        {
        default:
        case 3:
            xVal = a[2] ;
            goto case 2 ;
        case 2:
            cOrdBag = a[1] ;
            goto case 1 ;
        case 1:
            xOrder = a[0] ;
            break;
        case 0:
            break;
        }
    }

    // Unlike the other order wrappers, the value to add is passed as DBOrderInfo's fourth
    // argument.
    return (bool) DBOrderInfo(36, cOrdBag, xOrder, xVal);
}


[Obsolete("'ToKata()' is not supported", true)]
public static string ToKata(string s)
{
    return s;
}






/// <summary>
/// Builds the error from the current DB error info, then marks it as an argument error of severity
/// 2 that allows neither retry, default nor substitution.
/// </summary>
internal static __Usual BuildArgError(uint dwArgType, uint dwArgNum)
{
    Error oError = ErrorBuild(_VODBErrInfoPtr());

    oError.SubSystem = "DBCMD";
    oError.GenCode = EG_ARG;
    oError.Severity = 2u;
    oError.CanDefault = false;
    oError.CanRetry = false;
    oError.CanSubstitute = false;
    oError.ArgType = dwArgType;
    oError.ArgNum = dwArgNum;

    return oError;
}


public static Boolean Bin2Logic(string c)
{
    // Only the first character matters: any non-zero code gives true, and null or "" gives false.
    return !String.IsNullOrEmpty( c ) && (c[0] != 0);
}


[ClipperCallingConvention("nFieldNo", "nStart", "nLen")]
public static __Usual BLOBGet(params __Usual[] a)
{
    __Usual nFieldNo = default(__Usual), nStart = default(__Usual), nLen = default(__Usual) ;
    if (a!= null)
    {
        switch(a.Length)
        {
        default:
        case 3:
            nLen = a[2] ;
            goto case 2 ;
        case 2:
            nStart = a[1] ;
            goto case 1 ;
        case 1:
            nFieldNo = a[0] ;
            break;
        case 0:
            break;
        }
    }


    // Forwards field number, start and length to DBInfo as an object array; a missing argument is
    // passed as the object NIL converts to.
    return  DBInfo(216, new object[]{__Usual.ToObject(nFieldNo), __Usual.ToObject(nStart), __Usual.ToObject(nLen)});
}




/// <summary>
/// Builds a codeblock that reads the field when called with NIL and otherwise writes its argument
/// into the field. An empty or unknown field name returns null.
/// </summary>
public static Codeblock FieldBlock(string cFieldName)
{
    uint fieldpos = 0;
    if (!String.IsNullOrEmpty( cFieldName ) && ((fieldpos = FieldPos(cFieldName)) != 0))
    {
        // The field position is fixed when the block is compiled; reads use the current area and
        // writes go to the area selected at call time.
        return MCompile(string.Format("{{|SetVal| IIF( SetVal == NIL, __FieldGetNum({0}), __FieldSetWaNum(VODBGetSelect(),{0},SetVal) ) }}", fieldpos.ToString()));
    }
return null;
}


/// <summary>
/// Starts reading the memo from position 0.
/// </summary>
public static string MLine(__Usual cMemo, __Usual nLineNum)
{
    uint	dwPos = 0;
    return MLine(cMemo, nLineNum, dwPos);

}


/// <summary>
/// nIndex is a copy, so the position GetMemoLine writes back stays inside this method.
/// </summary>
public static string MLine(__Usual cMemo, __Usual nLineNum, uint nIndex)
{
    string aMemo ;
    string aBuffer;
    string cBuffer;
    uint		nLine;

    aMemo = "";

    aBuffer = "";

    if (cMemo.IsString)
    {
        aMemo = (string) cMemo;
    }
    else
        throw  Error.DataTypeError ( "MLine", nameof(cMemo), 1u, new __Array(new __Usual[] { cMemo }) )  ;

    if (nLineNum == __Usual._NIL)
    {
        nLine = 1;
    }
    else if (nLineNum.IsNumeric)
    {
        nLine = (uint) nLineNum;
    }
        else
        {
            throw Error.DataTypeError ( "MLine", nameof(nLineNum), 2u, new __Array(new __Usual[] { nLineNum }) ) ;
        }


    // A start position at or beyond the memo length gives "" without calling GetMemoLine.
    if (nIndex < aMemo.Length)
    {

        cBuffer = GetMemoLine(aMemo, nLine, 79, 4, true, false, ref nIndex);

        // The line is returned trimmed, so surrounding blanks from padding or wrapping are
        // removed.
        aBuffer = Trim(cBuffer);
    }
    else
        aBuffer = "";

    return aBuffer;
}

#endregion
}
}
