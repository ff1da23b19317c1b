/*
 * Runtime helper functions that share the global State object. File looks a name up in the default
 * directory and then in the search path, and stores the resolved path in State.FPathName.
 * FormatFloat, Round and Min work on usual and float values. SelectArea and DBJoin switch between
 * work areas by number. The rest are thin wrappers over other runtime calls. DBJoin has to restore
 * the previous error block and the original work area on every exit, so its cleanup runs in
 * finally blocks.
 */
using System;
using Vulcan;
using Vulcan.Internal;
using Vulcan.Runtime;


namespace VulcanRTFuncs {
public sealed partial class Functions {
  /// <summary>
  /// Returns whether the file exists and leaves the path found, or the last path tried, in
  /// State.FPathName. A name without wildcards is checked with File.Exists. A name with '*' or '?'
  /// is matched with Directory.GetFiles. A relative name is then tried under State.Default and
  /// under each entry of State.PathArray in turn. For example, "data.dbf" that is missing from the
  /// current directory but present in the second path entry ends with FPathName set to that entry's
  /// full path.
  /// </summary>
  public static bool File( string cFileSpec) {
    string cRoot = "";
    bool result;
    // Cleared first so that the path from an earlier call never survives a call that finds
    // nothing.
    State.FPathName = "";
    // No wildcard characters, so plain existence checks are enough.
    if (cFileSpec.IndexOfAny(new System.Char[]{'*','?'}) == -1) {
      result = System.IO.File.Exists(cFileSpec);
      // Only relative names are searched further; a rooted name that does not exist fails straight
      // away.
      if (((!(result)) && (!(System.IO.Path.IsPathRooted(cFileSpec))))) {
        if ((!(System.String.IsNullOrEmpty(State.Default)))) {
          cRoot = System.IO.Path.Combine(State.Default,cFileSpec);
          // The combined candidate is recorded even when it does not exist; it is replaced by the
          // full path only on success.
          State.FPathName = cRoot;
          result = System.IO.File.Exists(cRoot);
          if (result)
            State.FPathName = System.IO.Path.GetFullPath(cRoot);
        }
        if ((!(result))) {
          string[] saPaths = State.PathArray;
          int nPaths = saPaths.Length;
          // An empty State.PathArray falls back to the PATH environment variable.
          if ((nPaths == 0)) {
            cRoot = System.Environment.GetEnvironmentVariable("PATH");
            if ((cRoot != null)) {
              // All double quotes are removed, so quoted PATH entries become plain directory names
              // before they are split and combined.
              cRoot = cRoot.Replace(@"""","");
              saPaths = cRoot.Split(new Char[] {System.IO.Path.PathSeparator}, System.StringSplitOptions.RemoveEmptyEntries);
              nPaths = saPaths.Length;}}
          // When no default directory was tried, FPathName would still be empty; the first search
          // candidate is recorded so a failed search still reports a path.
          if (((nPaths > 0) && (State.FPathName == "")))
            State.FPathName = System.IO.Path.Combine(saPaths[0],cFileSpec);
          // The counter is one-based, and the array is indexed with nPath - 1; the loop stops at
          // the first directory that holds the file.
          for (int nPath = 1;nPath <= nPaths;nPath = nPath + 1) {
            cRoot = System.IO.Path.Combine(saPaths[nPath - 1],cFileSpec);
            result = System.IO.File.Exists(cRoot);
            if (result) {
              State.FPathName = System.IO.Path.GetFullPath(cRoot);
              break;
            }
          }
        }
      }
      else
        State.FPathName = System.IO.Path.GetFullPath(cFileSpec);
    }
    else {
      // Wildcard branch: the first entry Directory.GetFiles returns becomes both the result and
      // FPathName.
      string[] asFile;
      if (System.IO.Path.IsPathRooted(cFileSpec)) {
        // The directory is checked first because Directory.GetFiles throws for a directory that
        // does not exist; a missing directory counts as no match.
        asFile = System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(cFileSpec)) ? System.IO.Directory.GetFiles(System.IO.Path.GetDirectoryName(cFileSpec),System.IO.Path.GetFileName(cFileSpec)) : new string[0];
        result = (asFile.Length > 0);
        if (result)
          State.FPathName = asFile[0];
        else
          State.FPathName = cFileSpec;
      }
      else {
        // Relative wildcard names are resolved against the current directory explicitly before the
        // default directory and the search path.
        cRoot = System.IO.Path.Combine(System.Environment.CurrentDirectory,cFileSpec);
        asFile = System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(cRoot)) ? System.IO.Directory.GetFiles(System.IO.Path.GetDirectoryName(cRoot),System.IO.Path.GetFileName(cRoot)) : new string[0];
        result = (asFile.Length > 0);
        if (result)
          State.FPathName = asFile[0];
        else
          State.FPathName = cRoot;
        // If the default directory gives no match, FPathName keeps the current-directory candidate
        // set just above.
        if (((!(result)) && (!(System.String.IsNullOrEmpty(State.Default))))) {
          cRoot = System.IO.Path.Combine(State.Default,cFileSpec);
          asFile = System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(cRoot)) ? System.IO.Directory.GetFiles(System.IO.Path.GetDirectoryName(cRoot),System.IO.Path.GetFileName(cRoot)) : new string[0];
          result = (asFile.Length > 0);
          if (result)
            State.FPathName = asFile[0];
        }
        if ((!(result))) {
          string[] saPaths = State.PathArray;
          int nPaths = saPaths.Length;
          if ((nPaths == 0)) {
            cRoot = System.Environment.GetEnvironmentVariable("PATH");
            if ((cRoot != null)) {
              cRoot = cRoot.Replace(@"""","");
              saPaths = cRoot.Split(new Char[] {System.IO.Path.PathSeparator}, System.StringSplitOptions.RemoveEmptyEntries);
              nPaths = saPaths.Length;}}
          if (((nPaths > 0) && (State.FPathName == "")))
            State.FPathName = System.IO.Path.Combine(saPaths[0],cFileSpec);
          for (int nPath = 1;nPath <= nPaths;nPath = nPath + 1) {
            cRoot = System.IO.Path.Combine(saPaths[nPath - 1],cFileSpec);
            asFile = System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(cRoot)) ? System.IO.Directory.GetFiles(System.IO.Path.GetDirectoryName(cRoot),System.IO.Path.GetFileName(cRoot)) : new string[0];
            result = (asFile.Length > 0);
            if (result) {
              State.FPathName = asFile[0];
              break;
            }
          }
        }
      }
    }
    return result;
  }
  /// <summary>
  /// Counts occurrences by calling Occurs3 with 0 as its third argument.
  /// </summary>
  public static uint Occurs( string cSearch, string cTarget) {
    return Occurs3(cSearch,cTarget,0);
  }
  /// <summary>
  /// Both arguments are checked for null, then the block is evaluated over the whole string
  /// starting at position 1.
  /// </summary>
  public static System.String SEval( string cString, Vulcan.Codeblock cbBlock) {
    if ((cString == null))
      throw Error.NullArgumentError( "VULCANRTFUNCS.FUNCTIONS:SEVAL",  "cString", 1 );
    if ((cbBlock == null))
      throw Error.NullArgumentError( "VULCANRTFUNCS.FUNCTIONS:SEVAL",  "cbBlock", 2 );
    return _SEvalHelper(cString,cbBlock,1,cString.Length);
  }

  public static System.String SEval( string cString, Vulcan.Codeblock cbBlock, int nStart) {
    if ((cString == null))
      throw Error.NullArgumentError( "VULCANRTFUNCS.FUNCTIONS:SEVAL",  "cString", 1 );
    if ((cbBlock == null))
      throw Error.NullArgumentError( "VULCANRTFUNCS.FUNCTIONS:SEVAL",  "cbBlock", 2 );
    return _SEvalHelper(cString,cbBlock,nStart,cString.Length);
  }

  /// <summary>
  /// The start and count usuals are validated and converted by _xEvalCheckArgs, which writes the
  /// int values through the ref parameters before the helper runs.
  /// </summary>
  public static System.String SEval( string cString, Vulcan.Codeblock cbBlock, Vulcan.__Usual nStart, Vulcan.__Usual nCount) {
    if ((cString == null))
      throw Error.NullArgumentError( "VULCANRTFUNCS.FUNCTIONS:SEVAL",  "cString", 1 );
    if ((cbBlock == null))
      throw Error.NullArgumentError( "VULCANRTFUNCS.FUNCTIONS:SEVAL",  "cbBlock", 2 );
    int nStart_a = 0;
    int nCount_a = 0;
    _xEvalCheckArgs(cString.Length,nStart,nCount, ref nStart_a, ref nCount_a);
    return _SEvalHelper(cString,cbBlock,nStart_a,nCount_a);
  }

  public static System.String SEval( string cString, Vulcan.Codeblock cbBlock, int nStart, int nCount) {
    return _SEvalHelper(cString,cbBlock,nStart,nCount);
  }
  /// <summary>
  /// Forwards to Stuff unchanged.
  /// </summary>
  public static string MBStuff( string cTarget, uint nStart, uint nDelete, string cInsert) {
    return Stuff(cTarget,nStart,nDelete,cInsert);
  }
  public static double SqRt( double n) {
    return Math.Sqrt(n);
  }
  /// <summary>
  /// Marked obsolete with error = true, so calls do not compile; the body only returns a zero
  /// float.
  /// </summary>
  [Obsolete("DynToOldSpaceFloat() is not supported (FLOAT is not a reference type in Vulcan.NET)", true)]
  public static Vulcan.__VOFloat DynToOldSpaceFloat( Vulcan.__VOFloat f) {
    return new Vulcan.__VOFloat(0d, 0, 0);
  }
  public static unsafe uint FRead( void * pHandle, ref string refC, uint dwCount) {
    return ReadFileText(pHandle,ref refC,dwCount,false);
  }
  /// <summary>
  /// Returns the previous setting and stores the new one: with 2 stored, SetDecimal(4) returns 2
  /// and leaves 4.
  /// </summary>
  public static uint SetDecimal( uint n) {
    uint result;
    result = State.Decimals;
    State.Decimals = n;
    return result;
  }
  public static uint SetDecimal() {
    return State.Decimals;
  }
  public static System.String CDoW( Vulcan.__VODate d) {
    // The "dddd" format gives the full weekday name in the current culture.
    return d.ToDateTime().ToString("dddd");
  }
  [System.Security.SuppressUnmanagedCodeSecurity()]
  public static unsafe bool FFUnlock( void * pHandle, int lOffset, uint dwLength) {
    bool result;
    result = UnlockFile((IntPtr)pHandle,(uint)lOffset,0,dwLength,0);
    if ((!(result))) {
      NetErr(true);
      __SetFError();
    }
    else {
      NetErr(false);
      FError(0);
    }
    return result;
  }
  [Vulcan.Internal.ClipperCallingConvention( new string[] { "cOrdBag","uOrder" } )]
  public static bool OrdListAdd( params Vulcan.__Usual[] a ) {
    Vulcan.__Usual cOrdBag = Vulcan.__Usual._NIL;
    Vulcan.__Usual uOrder = Vulcan.__Usual._NIL;
    if (a != null) {
      if (a.Length > 0) {
        cOrdBag = a[0];
        if (a.Length > 1) {
          uOrder = a[1];
        }
      }
    }
    bool result;
    result = VODBOrdListAdd((string)cOrdBag,uOrder);
    if ((!(result)))
      result = (bool)DoError("ORDLISTADD");
    return result;
  }
  internal static unsafe Vulcan.PszPointer ToPsz( string s) {
    // The string is encoded with the Windows code page held in State, so a character outside that
    // page is converted by the encoding's fallback rather than copied.
    System.Text.Encoding oEncoding = System.Text.Encoding.GetEncoding((int)Vulcan.Runtime.State.WinCodePage);
    byte[] aBytes = oEncoding.GetBytes(s);
    int nLen = aBytes.Length;
    // The size is set to the byte count plus one before the buffer is taken, leaving room for the
    // terminating zero written after the copy.
    State.ScratchDataSize = nLen + 1;
    byte * pData = State.ScratchData;
    System.Runtime.InteropServices.Marshal.Copy(aBytes,0,(IntPtr)pData,nLen);
    pData[nLen] = 0;
    // The pointer refers to the shared State.ScratchData buffer, so any later write to that buffer
    // changes the text it points to.
    return new Vulcan.PszPointer((IntPtr)pData);
  }
  public static unsafe void FFlush( void * pHandle) {
    FCommit(pHandle);
  }
  public static unsafe uint FWrite( void * pHandle, string c) {
    // The count is the string's length in characters.
    return FWrite(pHandle,c,(uint)c.Length);
  }
  public static unsafe uint FWrite( void * pHandle, string c, uint dwCount) {
    return FWriteCore(pHandle,c,dwCount,false);
  }
  public static bool VODBBuffRefresh() {
    // Returns false when there is no current work area. Otherwise it queries DBRI_UPDATED for
    // record 0 while holding a lock on the work area object.
    Vulcan.RDD.RDDBase oRDD = GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBBUFFREFRESH");
    bool result = false;
    if ((oRDD != null)) {
      lock (oRDD) {
        object oValue = false;
        result = oRDD.RecInfo((object)0,Vulcan.RDD.DBRecordInfo.DBRI_UPDATED,ref oValue);
      }
    }
    return result;
  }
  [Obsolete("'Memory()' is not supported", true)]
  public static uint Memory( int iFunc) {
    return 0;
  }
  /// <summary>
  /// After the element is removed, a NIL is appended, so the array keeps its length and the last
  /// slot becomes NIL.
  /// </summary>
  public static Vulcan.__Array ADel( Vulcan.__Array a, uint nPos) {
    a.RemoveAt((int)nPos);
    AAdd(a,Vulcan.__Usual._NIL);
    return a;
  }
  /// <summary>
  /// Formats a float to uiLen characters with uiDec decimals. A uiLen of uint.MaxValue means all
  /// leading spaces are trimmed, using a working length of 30 - uiDec - 1.
  /// </summary>
  internal static string FormatFloat( Vulcan.__VOFloat voflSource, uint uiLen, uint uiDec) {
    bool lPadding = true;
    string cResult = "";
    bool lTrimAll = false;
    if ((uiLen == uint.MaxValue)) {
      lTrimAll = true;
      uiLen = 30u - uiDec - 1u;
    }
    // With decimals the working width also includes the decimal point and the decimals: uiLen 5
    // and uiDec 2 give a width of 8.
    uint uiWidth = uiLen;
    if ((uiDec != 0))
      uiWidth = uiLen + uiDec + 1u;
    // A value that carries more decimals than requested is truncated first, not rounded.
    if (((uint)voflSource.Decimals > uiDec))
      voflSource = (Vulcan.__VOFloat)TruncateToDecimals(voflSource,uiDec);
    cResult = FormatFloat(voflSource,uiWidth,uiDec,State.Digits);
    // An overflow result begins with '*' and is only cut down to uiLen.
    if ((cResult[0] == '*')) {
      if (((uint)cResult.Length > uiLen))
        cResult = cResult.Substring(0,(int)uiLen);
    }
    else {
      System.Text.StringBuilder sbResult = new System.Text.StringBuilder(cResult);
      bool lNegative = false;
      if (lTrimAll) {
        while ((sbResult[0] == ' '))
          sbResult.Remove(0,1);
      }
      else {
        // Leading spaces, '-' and '+' are removed one at a time, each shrinking the width, until
        // the width reaches uiLen or a digit is reached. A removed '-' is remembered in lNegative.
        while ((lPadding && (uiWidth > uiLen))) {
          if ((sbResult[0] == ' ')) {
            sbResult.Remove(0,1);
            uiWidth--;
          }
          else if ((sbResult[0] == '-')) {
            lNegative = true;
            sbResult.Remove(0,1);
            uiWidth--;
          }
          else if ((sbResult[0] == '+')) {
            sbResult.Remove(0,1);
            uiWidth--;
          }
          else
            lPadding = false;
        }
      }
      // lPadding still true means the minus sign took one of the characters counted in uiLen.
      if (lNegative) {
        if ((!(lPadding)))
          sbResult.Insert(0,'-');
        else {
          // With no room left for the sign, the value is formatted again with one fewer decimal.
          // When no decimals are left, uiLen asterisks are returned.
          if ((uiDec != 0))
            return FormatFloat(voflSource,uiLen,uiDec - 1u);
          return new System.Text.StringBuilder().Insert(0,"*",(int)uiLen).ToString();
        }
      }
      // The result is cut to uiLen, or kept whole when it is already shorter.
      cResult = sbResult.ToString(0,Math.Min((int)uiLen,sbResult.Length));
    }
    return cResult;
  }
  /// <summary>
  /// NIL is replaced by 0; any other non-numeric value raises a data type error that carries the
  /// value.
  /// </summary>
  public static void EnforceNumeric( ref Vulcan.__Usual refu) {
    if ((refu == Vulcan.__Usual._NIL))
      refu = 0;
    else if ((!(refu.IsNumeric)))
      throw Error.DataTypeError( "EnforceNumeric", "refu", 1, new Vulcan.__Array(new Vulcan.__Usual[]{refu}));
  }
  /// <summary>
  /// Returns null when no class matches the name.
  /// </summary>
  public static Vulcan.__Array IVarListClass( string sClassName) {
    System.Type oType = __FindClass(sClassName);
    Vulcan.__Array aResult = null;
    if ((oType != null))
      aResult = GetMemberNames(oType);
    return aResult;
  }
  [Obsolete("'MemGrpCAlloc()' is not supported, returning MemCAlloc in stead", true)]
  public static unsafe void * MemGrpCAlloc( uint nGroup, uint wCount, uint wElSize) {
    return MemCAlloc(wCount,wElSize);
  }
  public static Vulcan.__Symbol ConcatAtom3( Vulcan.__Symbol s1, Vulcan.__Symbol s2, Vulcan.__Symbol s3) {
    return new Vulcan.__Symbol(s1,s2,s3);
  }
  /// <summary>
  /// Writes the uppercased text back through the ref parameter and also returns it.
  /// </summary>
  public static string UpperA( ref string c) {
    c = c.ToUpper();
    return c;
  }
  public static unsafe string FReadLine( void * pHandle) {
    return FReadLine(pHandle,0);
  }
  /// <summary>
  /// Maps the platform and version to a name. On NT, calling with no arguments names only major
  /// version 5 as Windows 2000. With any arguments, minors 0, 1 and 2 of version 5 get their own
  /// names and other minors fall back to the version string. The final text comes from the
  /// "OSVersion" resource, filled with the name and the four version parts.
  /// </summary>
  public static string OS( params object[] args) {
    string cOS = "";
    System.OperatingSystem oVersion = System.Environment.OSVersion;
    if ((oVersion.Platform == System.PlatformID.Win32S))
      cOS = "Win32s on Windows 3.1";
    else if ((oVersion.Platform == System.PlatformID.Win32Windows)) {
      if ((oVersion.Version.Major == 4)) {
        if ((oVersion.Version.Minor == 0))
          cOS = "Windows 95";
        else if ((oVersion.Version.Minor == 10)) {
          cOS = "Windows 98";
          if ((oVersion.Version.Build == 2222))
            cOS = "Windows 98 SE";
        }
        else if ((oVersion.Version.Minor == 90))
          cOS = "Windows ME";
      }
    }
    else if ((oVersion.Platform == System.PlatformID.Win32NT)) {
      cOS = "Windows NT";
      if ((args.Length == 0)) {
        if ((oVersion.Version.Major == 5))
          cOS = "Windows 2000";
      }
      else if ((oVersion.Version.Major == 5)) {
        if ((oVersion.Version.Minor == 0))
          cOS = "Windows 2000";
        else if ((oVersion.Version.Minor == 1))
          cOS = "Windows XP";
        else if ((oVersion.Version.Minor == 2))
          cOS = "Windows 2003 Server";
        else
          cOS = oVersion.ToString();
      }
    }
    else
      cOS = oVersion.ToString();
    return string.Format(SR.GetString("OSVersion"),new object[]{cOS,oVersion.Version.Major,oVersion.Version.Minor,oVersion.Version.Build,oVersion.Version.Revision});
  }
  public static unsafe void OldSpaceFree( Vulcan.PszPointer p) {
    MemFree((void *)p);
  }
  public static uint AScanBinExact( Vulcan.__Array a, Vulcan.__Usual seekVal) {
    return BinarySearchLastMatch(a,seekVal,true);
  }
  /// <summary>
  /// Writes to the machine key only when the value already exists there, and always writes to the
  /// user key. Errors from either write are swallowed, and the result reports whether the user
  /// value can be read afterwards.
  /// </summary>
  public static bool SetRTRegInt( string cSubKey, string cKeyName, uint nKeyVal) {
    string cKey = "";
    cKey = "HKEY_LOCAL_MACHINE\\Software\\ComputerAssociates\\CA-Visual Objects Applications";
    if ((!(System.String.IsNullOrEmpty(cSubKey))))
      cKey += "\\" + cSubKey;
    try {
      if ((Microsoft.Win32.Registry.GetValue(cKey,cKeyName,null) != null))
        Microsoft.Win32.Registry.SetValue(cKey,cKeyName,(object)nKeyVal);
    }
    catch {
    }
    cKey = "HKEY_CURRENT_USER\\Software\\ComputerAssociates\\CA-Visual Objects Applications";
    if ((!(System.String.IsNullOrEmpty(cSubKey))))
      cKey += "\\" + cSubKey;
    try {
      Microsoft.Win32.Registry.SetValue(cKey,cKeyName,(object)nKeyVal);
    }
    catch {
    }
    return (Microsoft.Win32.Registry.GetValue(cKey,cKeyName,null) != null);
  }
  /// <summary>
  /// Maps one letter to its code: vowels and Y give 'A', H and W give 'S', and consonant groups
  /// give '1' to '6'. The checks are case-sensitive, so a lowercase letter or any other character
  /// gives '\0'.
  /// </summary>
  internal static char _SoundExChar( char c) {
    char cResult = '\0';
    if (("AEIOUY".IndexOf(c) != -1))
      cResult = 'A';
    else if (("HW".IndexOf(c) != -1))
      cResult = 'S';
    else if (("BFPV".IndexOf(c) != -1))
      cResult = '1';
    else if (("CGJKQSXZ".IndexOf(c) != -1))
      cResult = '2';
    else if (("DT".IndexOf(c) != -1))
      cResult = '3';
    else if ((c == 'L'))
      cResult = '4';
    else if (("MN".IndexOf(c) != -1))
      cResult = '5';
    else if ((c == 'R'))
      cResult = '6';
    return cResult;
  }
  public static Vulcan.__Usual BLOBRootLock() {
    return DBInfo(new Vulcan.__Usual(212));
  }
  public static bool FNext() {
    return FileFinder.FNext();
  }
  public static bool IsArray( Vulcan.__Usual u) {
    return u.IsArray;
  }
  public static short Col() {
    return (short)System.Console.CursorLeft;
  }
  public static double AbsReal8( double n) {
    return Math.Abs(n);
  }
  [Obsolete("'DynInfoMax()' is not supported", true)]
  public static uint DynInfoMax() {
    return 0;
  }
  /// <summary>
  /// Floats take priority over Int64, and Int64 over Int32, when choosing the numeric comparison
  /// type. Equal dates return u1, while equal strings return u2 because of the &gt;= test. Any mix
  /// of types, or an unsupported type, raises an argument error.
  /// </summary>
  public static Vulcan.__Usual Min( Vulcan.__Usual u1, Vulcan.__Usual u2) {
    bool bErr = false;
    Vulcan.__Usual result = __Usual._NIL;
    if (u1.IsNumeric) {
      if (u2.IsNumeric) {
        if ((u1.IsFloat || u2.IsFloat))
          result = (Vulcan.__Usual)Math.Min((Double) (Vulcan.__VOFloat)u1,(Double) (Vulcan.__VOFloat)u2);
        else if ((u1.IsInt64 || u2.IsInt64))
          result = (Vulcan.__Usual)Math.Min((Int64) u1,(Int64) u2);
        else
          result = (Vulcan.__Usual)Math.Min((Int32) u1,(Int32) u2);
      }
      else
        bErr = true;
    }
    else if (u1.IsDate) {
      if (u2.IsDate)
        result = ((Vulcan.__VODate)u1 > (Vulcan.__VODate)u2) ? u2 : u1;
      else
        bErr = true;
    }
    else if (u1.IsString) {
      if (u2.IsString)
        result = __StringCompare((string)u1,(string)u2) >= 0 ? u2 : u1;
      else
        bErr = true;
    }
    else
      bErr = true;
    if (bErr)
      throw Error.ArgumentError( "VULCANRTFUNCS.FUNCTIONS:MIN",  "u2", 1, SR.GetString( "InvalidArgType" ), new Vulcan.__Array(new Vulcan.__Usual[]{u1,u2}));
    return result;
  }
  [System.CLSCompliant( false )]
  public static unsafe byte * MemByte( void * ptrBuff, byte b, uint dwCount) {
    return MemChr(ptrBuff,b,dwCount);
  }
  [System.Security.SuppressUnmanagedCodeSecurity()]
  public static unsafe string Oem2Ansi( string s) {
    // The length is the string's character count, used as the in-place conversion length over the
    // allocated copy.
    uint len = (uint)s.Length;
    Vulcan.PszPointer psOem = StringAlloc(s);
    unsafe {
      OemToCharBuffA((void *)psOem,(void *)psOem,len);

    }
    // The converted text is read back before the buffer is freed.
    s = Psz2String(psOem);
    MemFree((void *)psOem);
    return s;
  }
  public static string Trim( string s) {
    // Only the end of the string is trimmed; MBAllTrim trims both ends with the same characters.
    return s.TrimEnd(TrimChars);
  }
  [Obsolete("'VarPut()' is not supported", true)]
  public static Vulcan.__Usual VarPut( string cVar, Vulcan.__Usual uValue) {
    return Vulcan.__Usual._NIL;
  }
  [Vulcan.Internal.ClipperCallingConvention( new string[] { "cAlias","cFile","aFields","uCobFor" } )]
  public static bool DBJoin( params Vulcan.__Usual[] a ) {
    Vulcan.__Usual cAlias = Vulcan.__Usual._NIL;
    Vulcan.__Usual cFile = Vulcan.__Usual._NIL;
    Vulcan.__Usual aFields = Vulcan.__Usual._NIL;
    Vulcan.__Usual uCobFor = Vulcan.__Usual._NIL;
    if (a != null) {
      if (a.Length > 0) {
        cAlias = a[0];
        if (a.Length > 1) {
          cFile = a[1];
          if (a.Length > 2) {
            aFields = a[2];
            if (a.Length > 3) {
              uCobFor = a[3];
            }
          }
        }
      }
    }
    if (IsNil(uCobFor))
      uCobFor = (Vulcan.__Usual)(Vulcan.Codeblock)new Codeblocks.DBJoinForBlock();
    // The error block that was active before is kept, so it can handle any failure and be put back
    // afterwards.
    Vulcan.__Usual cbOldError = (Vulcan.__Usual)__ErrorBlockNoWarning((Vulcan.Codeblock)new Codeblocks.DBJoinErrorBlock());
    uint nSelect = 0;
    uint nFrom;
    Vulcan._JOINLIST joinList = default(Vulcan._JOINLIST);
    uint nDestSel = 0;
    bool result = false;
    try {
      // Every EnterBeginSequence is paired with ExitBeginSequence in the inner finally.
      Vulcan.Internal.CompilerServices.EnterBeginSequence();
      try {
        nSelect = VODBGetSelect();
        // Selecting the alias gives its area number; 0 means no such alias was open, which is
        // raised as an argument error.
        nFrom = Select(new Vulcan.__Usual[]{cAlias});
        if ((nFrom == 0)) {
          object oBreak = Vulcan.__Usual.ToObject(BuildArgError(1u,7u));
          // Non-exception error values are wrapped so they can be thrown and then unwrapped again
          // in the catch below.
          if (!(oBreak is System.Exception))
            oBreak = new Vulcan.Internal.VulcanWrappedException(oBreak);
          throw (System.Exception)oBreak;
        }
        // The source area is reselected, because Select switched to the alias area.
        VODBSetSelect((int)nSelect);
        // Builds the target structure and fills joinList with the field mapping used later by
        // DBJoinAppend.
        Vulcan.__Array aStruct = __TargetFields((string)cAlias,(Vulcan.__Array)aFields,ref joinList);
        if (Empty((Vulcan.__Usual)aStruct)) {
          Vulcan.Error oError = new Vulcan.Error();
          oError.SubSystem = "DBCMD";
          oError.GenCode = EG_ARG;
          oError.SubCode = (uint)SubCodes.EDB_NOTARGETFIELDS;
          oError.Severity = 2u;
          oError.CanDefault = false;
          oError.CanRetry = false;
          oError.CanSubstitute = false;
          throw oError;
        }
        // The target file is created, and VODBSelect then fills nDestSel, which is both stored in
        // the join list and used to close that area later.
        DBCreate(new Vulcan.__Usual[]{cFile,aStruct,"",true,""});
        VODBSelect(nSelect,ref nDestSel);
        joinList.uiDestSel = nDestSel;
        result = DBGoTop();
        while ((!(VODBEof()))) {
          VODBSetSelect((int)nFrom);
          result = DBGoTop();
          // For each source record the alias area is rewound and scanned in full. The for-block is
          // evaluated with the source area selected, then the alias area is selected again before
          // skipping.
          while ((!(VODBEof()))) {
            VODBSetSelect((int)nSelect);
            if ((bool)Eval(uCobFor,new Vulcan.__Usual[0]))
              DBJoinAppend(nDestSel,joinList);
            VODBSetSelect((int)nFrom);
            DBSkip(new Vulcan.__Usual[]{1});
          }
          VODBSetSelect((int)nSelect);
          DBSkip(new Vulcan.__Usual[]{1});
        }
      }
      finally {
        Vulcan.Internal.CompilerServices.ExitBeginSequence();
      }
    }
    catch (System.Exception ex) {
      // Runtime- and Vulcan-wrapped values are unwrapped, and raw exceptions become Error objects.
      // Each one is tagged with the DBJOIN symbol and passed to the saved error block.
      object oCaught = ex is System.Runtime.CompilerServices.RuntimeWrappedException ? ((System.Runtime.CompilerServices.RuntimeWrappedException)ex).WrappedException : ex;
      if (oCaught is Vulcan.Internal.VulcanWrappedException)
        oCaught = ((Vulcan.Internal.VulcanWrappedException)oCaught).value;
      else if (!(oCaught is Vulcan.Error) && oCaught is System.Exception)
        oCaught = Vulcan.Error._WrapRawException((System.Exception)oCaught);
      Vulcan.__Usual uError = new Vulcan.__Usual(oCaught);
      ((Vulcan.Error)Vulcan.__Usual.ToObject(uError)).FuncSym = new Vulcan.__Symbol("DBJOIN");
      Eval(cbOldError,new Vulcan.__Usual[]{uError});
    }
    finally {
      __ErrorBlockNoWarning((Vulcan.Codeblock)cbOldError);
      // nDestSel stays 0 unless the target area was opened, so there is only something to close
      // when the file was created.
      if ((nDestSel != 0)) {
        VODBSetSelect((int)nDestSel);
        DBCloseArea();
      }
      VODBSetSelect((int)nSelect);
    }
    // Holds the last DBGoTop result, or false if a failure came before the first one.
    return result;
  }
  public static string MBAllTrim( string cString) {
    return cString.Trim(TrimChars);
  }
  [Vulcan.Internal.ClipperCallingConvention( new string[] { "cDriver" } )]
  public static string DBSetDriver( params Vulcan.__Usual[] a ) {
    Vulcan.__Usual cDriver = Vulcan.__Usual._NIL;
    if (a != null) {
      if (a.Length > 0) {
        cDriver = a[0];
      }
    }
    // Passes the driver name, or NIL when none was given, to RDDSetDefault.
    return RDDSetDefault(new Vulcan.__Usual[]{cDriver});
  }
  public static string Pad( object uValue, int nLength) {
    // Pads on the right with spaces unless a fill string is given.
    return PadR(uValue,nLength," ");
  }
  public static string Pad( object uValue, uint nLength) {
    return PadR(uValue,(int)nLength," ");
  }
  public static string Pad( object uValue, Vulcan.__Usual nLength) {
    return PadR(uValue,(int)nLength," ");
  }
  public static string Pad( object uValue, int nLength, string cFillStr) {
    return PadR(uValue,nLength,cFillStr);
  }
  public static string Pad( object uValue, uint nLength, string cFillStr) {
    return PadR(uValue,(int)nLength,cFillStr);
  }
  public static string Pad( object uValue, Vulcan.__Usual nLength, string cFillStr) {
    return PadR(uValue,(int)nLength,cFillStr);
  }
  /// <summary>
  /// nPos is one-based and handed to the driver as zero-based; being unsigned, only 0 fails the
  /// check, and it raises EDB_BLOBPOS. Returns false when there is no current work area.
  /// </summary>
  public static bool VODBBlobInfo( uint nOrdinal, uint nPos, ref Vulcan.__Usual ptrRet) {
    Vulcan.RDD.RDDBase oRDD = GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBBLOBINFO");
    object oValue = null;
    bool result = false;
    if ((oRDD != null)) {
      if ((nPos < 1))
        RaiseDbError("VULCANRTFUNCS.FUNCTIONS:VODBBLOBINFO",(uint)SubCodes.EDB_BLOBPOS,"nPos",2,new Vulcan.__Array(new Vulcan.__Usual[]{(Vulcan.__Usual)nPos}));
      else {
        result = oRDD.BlobInfo(nPos - 1,nOrdinal,ref oValue);
        ptrRet = new Vulcan.__Usual(oValue);
      }
    }
    return result;
  }
  [Vulcan.Internal.ClipperCallingConvention( new string[] { "a","symMethod","symClassName" } )]
  [Obsolete("'ASendClass()' is not supported", true)]
  public static Vulcan.__Array ASendClass( params Vulcan.__Usual[] a ) {
    Vulcan.__Usual aTarget = Vulcan.__Usual._NIL;
    if (a != null) {
      if (a.Length > 0) {
        aTarget = a[0];
      }
    }
    return (Vulcan.__Array)aTarget;
  }
  /// <summary>
  /// Returns 0 when no work area is in use.
  /// </summary>
  public static uint IndexCount() {
    uint result = 0;
    if (Used())
      result = (uint)DBOrderInfo(new Vulcan.__Usual[]{(int)Vulcan.RDD.DBOrderInfo.DBOI_ORDERCOUNT});
    return result;
  }
  /// <summary>
  /// Positive decimal counts are capped at 15 and rounded away from zero. Zero or negative counts
  /// round to a power of ten: Round(1250, -2) divides by 100 to get 12.5, rounds that to 13, and
  /// multiplies back to 1300.
  /// </summary>
  public static Vulcan.__Usual Round( Vulcan.__Usual nNumber, int iDecimals) {
    if ((!(nNumber.IsNumeric)))
      throw Error.ArgumentError( "VULCANRTFUNCS.FUNCTIONS:ROUND", "nNumber", 1, SR.GetString( "ArgNotNumeric" ), new Vulcan.__Array(new Vulcan.__Usual[]{nNumber}));
    bool lInteger = nNumber.IsInteger;
    double nValue = (double)nNumber;
    if ((iDecimals > 0)) {
      if ((iDecimals > 15))
        iDecimals = 15;
      nValue = Math.Round(nValue,iDecimals,MidpointRounding.AwayFromZero);
    }
    else {
      iDecimals = -iDecimals;
      if ((iDecimals > 15))
        iDecimals = 15;
      nValue /= Math.Pow(10d,(double)iDecimals);
      nValue = Math.Round(nValue,0,MidpointRounding.AwayFromZero);
      nValue *= Math.Pow(10d,(double)iDecimals);
      // After rounding to a whole number, the result counts as an integer whenever it fits in
      // Int32, so Round(2.5, 0) on a float returns the int 3.
      if ((nValue < 0d))
        lInteger = nValue >= int.MinValue;
      else
        lInteger = nValue <= int.MaxValue;
      iDecimals = 0;
    }
    if (lInteger)
      iDecimals = 0;
    Vulcan.__Usual result;
    // Integer input rounded to positive decimals also ends up here with lInteger true and returns
    // an int; other values return a float carrying the decimal count.
    if (((iDecimals == 0) && lInteger))
      result = (Vulcan.__Usual)(int)nValue;
    else {
      Vulcan.__VOFloat flResult = (Vulcan.__VOFloat)nValue;
      flResult.Decimals = iDecimals;
      result = (Vulcan.__Usual)flResult;
    }
    return result;
  }
  [Vulcan.Internal.ClipperCallingConvention( new string[] { "xValue" } )]
  internal static uint SelectArea( params Vulcan.__Usual[] a ) {
    Vulcan.__Usual xValue = Vulcan.__Usual._NIL;
    if (a != null) {
      if (a.Length > 0) {
        xValue = a[0];
      }
    }
    if (IsNil(xValue))
      return VODBGetSelect();
    uint nType = UsualType(xValue);
    uint nSelect;
    if ((nType == 10))
      nSelect = VODBSymSelect((Vulcan.__Symbol)xValue);
    else if ((nType == 7)) {
      nSelect = 0;
      // A single character is read as a digit, and the letters A to J (codes 65 to 74) give areas
      // 1 to 10, so "c" selects area 3.
      if ((((string)xValue).Length == 1)) {
        nSelect = (uint)Val((string)xValue);
        uint nAsc = Asc(Upper((string)xValue));
        if (((nAsc > 64) && (nAsc < 75)))
          nSelect = nAsc - 64;
      }
      // A nonzero number or the exact string "0" selects by number; any other string is looked up
      // as an alias symbol.
      if (((nSelect != 0) || ((Vulcan.__Usual)"0" == xValue)))
        nSelect = VODBSetSelect((int)nSelect);
      else
        nSelect = VODBSymSelect((Vulcan.__Symbol)(string)xValue);
    }
    else
      nSelect = VODBSetSelect((int)xValue);
    return nSelect;
  }
  [Obsolete("'VarGet()' is not supported", true)]
  public static Vulcan.__Usual VarGet( string cVar) {
    return Vulcan.__Usual._NIL;
  }
  /// <summary>
  /// The list is created with nSize as its capacity and then filled with the same value nSize
  /// times; a size of 0 gives an empty array.
  /// </summary>
  public static Vulcan.__Array AReplicate( Vulcan.__Usual u, uint nSize) {
    Vulcan.__Array aResult = new Vulcan.__Array((int)nSize);
    for (uint nItem = 1;nItem <= nSize;nItem = nItem + 1)
      aResult.Add(u);
    return aResult;
  }
  public static string Time() {
    DateTime dtNow = DateTime.Now;
    // The hour is formatted by _TimeString using the current AM/PM setting and suffix strings.
    return _TimeString(dtNow.Hour,dtNow.Minute,dtNow.Second,SetAMPM(),GetAMExt(),GetPMExt());
  }
  /// <summary>
  /// Returns false when there is no current work area; the pack runs while holding a lock on the
  /// work area object.
  /// </summary>
  public static bool VODBPack() {
    Vulcan.RDD.RDDBase oRDD = GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBPACK");
    bool result = false;
    if ((oRDD != null)) {
      lock (oRDD) {
        result = oRDD.Pack();
      }
    }
    return result;
  }
  public static string DBF() {
    return Alias0();
  }
}
}
