/*
 * Runtime functions of the partial Functions class for string substitution, character and picture
 * handling, array helpers and work-area access. Functions with the Clipper calling convention
 * unpack a params __Usual array by position and leave missing trailing arguments at default.
 * Several database helpers wrap a VODB call and pass a false result to DoError. FieldGetAlias and
 * FieldPutAlias switch the selected work area to reach an alias and restore it in a finally block.
 * DBAppSDF opens an SDF file as a second area, runs DBTrans, and then closes that area and
 * reselects the source.
 */
using System;
using IntPtr = System.IntPtr;
using Vulcan;
using Vulcan.Internal;
using Vulcan.RDD;
using System.Linq;

namespace VulcanRTFuncs
{

public sealed partial class Functions 
{

/// <exclude />
 [ClipperCallingConvention (new string[]{"uTarget", "uSearch", "uReplace", "uStart", "uCount"})]

static
public string StrTran( params __Usual[] a
)
{
// Each argument is read only if the array is long enough, so a null or short array leaves the rest
// NIL.
__Usual uTarget=default(__Usual); __Usual uSearch=default(__Usual);
__Usual uReplace=default(__Usual); __Usual uStart=default(__Usual);
__Usual uCount=default(__Usual);
int nCopyPos = 0;
int nFoundPos;

if (a!=null && a.Length > 0) 
{ uTarget = a[0]; if (a.Length > 1) 
{ uSearch = a[1]; if (a.Length > 2) 
{ uReplace = a[2]; if (a.Length > 3) 
{ uStart = a[3]; if (a.Length > 4) uCount = a[4];
} } } }

// Defaults: replace with nothing, start at the first occurrence, and use 65528 as the cap on the
// replacement count.
string cTarget = "";
string cSearch = "";
string cReplace = "";
int nStart = 1;
int nCount = 65528;

// A non-string target raises a type error for parameter 1, and an empty target returns "" at once.
if (!uTarget.IsString) throw Error.DataTypeError("StrTran", "cTarget", 1, new __Array(new __Usual[] { uTarget }));
cTarget = (string) uTarget;
if ( cTarget == "" )
return "";

// An empty search string matches nothing, so the target is returned unchanged.
if (!uSearch.IsString) throw Error.DataTypeError("StrTran", "cSearch", 2, new __Array(new __Usual[] { uSearch }));
cSearch = (string) uSearch;
if ( cSearch == "" )
return cTarget;

// A NIL replacement deletes the matched text.
if (uReplace.IsString) cReplace = (string) uReplace; else if (uReplace.IsNil ) cReplace = ""; else throw Error.DataTypeError("StrTran", "cReplace", 3, new __Array(new __Usual[] { uReplace }));
// nStart and nCount are read only when enough arguments were passed; a NIL start becomes 0, while
// a missing start keeps 1.
if ((a!=null?a.Length:0) > 3)
{ if (uStart.IsNumeric) nStart = (int) uStart; else if (uStart.IsNil ) nStart = 0; else throw Error.DataTypeError("StrTran", "nStart", 4, new __Array(new __Usual[] { uStart }));
if ((a!=null?a.Length:0) > 4) if (uCount.IsNumeric) nCount = (int) uCount; else if (uCount.IsNil )  nCount = 65528; else throw Error.DataTypeError("StrTran", "nCount", 5, new __Array(new __Usual[] { uCount }));}
 
int nTargetLen = cTarget.Length ;
int nSearchLen = cSearch.Length;
int nReplaceLen = cReplace.Length;
     
// A search string longer than the target cannot occur, so nothing changes.
if (nSearchLen > nTargetLen)
return cTarget;

// nFoundPos holds a count of matches, not a position, and it bounds both nStart and nCount below.
nFoundPos = (int) Occurs3(cSearch, cTarget, 0);    // how many substrings cSearch in cTarget

if (nCount > nFoundPos)   // we replace all occurrences
nCount = nFoundPos;

if (nStart > nFoundPos)  // less possible occurrences than  request
return cTarget; // return original string

// Resetting the endpoint       
nCount = Math.Min(nCount, nFoundPos-nStart+1); 

// The exact output length is computed first so the builder can be filled by index. Example:
// "aXbXc" with "X" replaced by "YY" twice gives nDelta 1 and a length of 5 + 2 * 1 = 7.
int nDelta;
int nNewTargetLen;
if (nReplaceLen > nSearchLen)  // we add chars in the new string           
{ nDelta = nReplaceLen-nSearchLen;    
 if (nFoundPos == 0) // we don't need a new string
    return cTarget;
 nNewTargetLen = nTargetLen + nCount * nDelta; // required length 
}	      
else if (nSearchLen > nReplaceLen) // Here we remove chars
{ nDelta =  nSearchLen-nReplaceLen; 
  if (nFoundPos == 0) // we don't need a new string
    return cTarget;
  nNewTargetLen = nTargetLen - nCount * nDelta;       // required length 
} 
else
{ nNewTargetLen = nTargetLen; // the new stringlenght is same as in original string
  nFoundPos = (int) (System.Math.Floor((decimal) (nNewTargetLen/nSearchLen)));
}

// The builder is padded with NULs to the final length because its indexer can only overwrite
// existing characters.
System.Text.StringBuilder targetSb = new System.Text.StringBuilder(nNewTargetLen);
targetSb.Append('\0',nNewTargetLen);  // Clear/initialize memory
         
// Search and replace
     
int TargetPosPrev = 0;        
// OccurrencesCnt counts matches found so far, LookupStartPos is the next unread index in cTarget,
// and nCopyPos is the next write index in targetSb.
int OccurrencesCnt = 0, LookupStartPos=0;
int i,j;
int k,l;
               
// Each pass handles one match, and the loop ends once nCount replacements are done or no further
// match is found.
while(nCount!=0 && TargetPosPrev <= nNewTargetLen)
	{
	// The code treats a nonzero result as a 1-based offset of the match, counted from
	// LookupStartPos, and a zero result ends the loop.
	TargetPosPrev = (int) FindPatternOffset( cSearch, cTarget, nTargetLen- LookupStartPos, LookupStartPos);        
	if( TargetPosPrev != 0 ) 
		{                  
		OccurrencesCnt++;
		TargetPosPrev-=1;
		// Matches before the nStart-th are copied unchanged, together with the text before them.
		if ( OccurrencesCnt < nStart )
			{ 
			// *we can't replace the old string
			for ( i=nCopyPos,j=LookupStartPos,k=1;k<=(TargetPosPrev+(nSearchLen));k++)
				targetSb[i++] = cTarget[j++];
			// In this branch the read and write positions are equal, because no replacement has
			// changed the length yet.
			LookupStartPos+=(TargetPosPrev+nSearchLen);
		        nCopyPos = LookupStartPos ; 
			}
		else
			{  
			// Copies the text between the previous match and this one, then writes the replacement
			// and skips the matched text in the source.
			for ( i=nCopyPos,j=LookupStartPos,k=1;k<=TargetPosPrev;k++)
				targetSb[i++] = cTarget[j++];
			   
			LookupStartPos+=(TargetPosPrev+nSearchLen);    
			nCopyPos+=TargetPosPrev;	
			if (nReplaceLen > 0) 
				{ 
				for ( i=nCopyPos,l=0,k=1;k<=nReplaceLen;k++)
					targetSb[i++] = cReplace[l++];
				nCopyPos+=nReplaceLen;            
				} 
			nCount = nCount - 1 ;
			}	    
		// Restores the 1-based offset, so the loop's bound check sees the value it started with.
		TargetPosPrev++;
		}	
	else break;
	}
		
// Copies the untouched tail. Example: StrTran("a-b-c", "-", "+", 2) keeps "a-", writes "b+" and
// copies "c", giving "a-b+c".
if (nNewTargetLen > nCopyPos) 
   	  { 
	  nDelta = nNewTargetLen-nCopyPos;
	  for ( i=nCopyPos,j=LookupStartPos,k=1;k<=nDelta;k++)
		targetSb[i++] = cTarget[j++];
	   }
	return targetSb.ToString();
}
/// <exclude />
 [ClipperCallingConvention (new string[]{"nOrdinal", "nPos", "xNewVal"})]

static
public __Usual DBBlobInfo( params __Usual[] a
)
{
// Arguments are unpacked positionally, as in StrTran.
__Usual nOrdinal=default(__Usual); __Usual nPos=default(__Usual);
__Usual xNewVal=default(__Usual);
if (a!=null && a.Length > 0) 
{ nOrdinal = a[0]; if (a.Length > 1) 
{ nPos = a[1]; if (a.Length > 2) xNewVal = a[2];
} } 
// xNewVal is passed by reference and receives the result. DoError is called on failure, but
// xNewVal is returned on both paths.
if (!VODBBlobInfo((uint) nOrdinal, (uint) nPos, ref xNewVal) )
	DoError ("DBBLOBINFO");
return xNewVal;
}


/// <exclude />
 
static
public bool VODBUnlockAll()
{
// Unlock runs before the && test, so every open area is unlocked even after an earlier failure;
// the result is false if any unlock failed.
bool rslt=true;
for (uint nArea=1;nArea<=RDDBase.MaxWorkareas;nArea++){
		RDDBase pArea = RDDBase.GetArea(nArea);
		if (pArea != null)
		{ lock (pArea) rslt = pArea.Unlock(0) && rslt;}
	}
return rslt;
}


/// <exclude />
 
static
internal RDDBase AreaFromAlias( string cAlias
)
{
// A work-area number of 0 means the alias was not resolved, so null is returned.
uint nWorkArea = AliasToWorkarea(cAlias);
RDDBase pArea = null;
if (nWorkArea != 0)
     pArea = RDDBase.GetArea(nWorkArea);
return pArea;
}


/// <exclude />
 
static
public __Usual ArraySwap( __Array a, uint nIndex, __Usual uNewValue
)
{
// nIndex is 1-based. The old value is read before it is overwritten and then returned.
__Usual uOldValue = a.__GetElement((int) nIndex-1);
a.__SetElement(uNewValue, (int) nIndex-1);
return uOldValue;
}


/// <exclude />
 
static
public bool DBContinue()
{
// A false result from VODBContinue is replaced by DoError's result.
var cResult = VODBContinue( );
if (!cResult)
	cResult = (bool) DoError ("DBCONTINUE");
return cResult;
}


/// <exclude />
[System.CLSCompliant(false)]
 
static
public string __Mem2StringNoEncoding( PszPointer p, uint len
)
{
// no characters with codes > 255
if (len != 0)
	{
	// Each byte becomes the char with the same code, with no code-page decoding. The len != 0
	// guard matters because len - 1 would wrap around for an unsigned zero.
	var cBuilder = new System.Text.StringBuilder((int)len);
	for(uint ix=0;ix<=(len-1);ix++)
		cBuilder.Append((char)(p[ix])  );
	return cBuilder.ToString();
	}
else return "";
}


/// <exclude />
 
static
public string ChrA( uint c
)
{
string r="";
// Only the low byte is used, so ChrA(0x141) gives "A". Codes up to 127 map directly, and higher
// ones are decoded with the code page from Vulcan.Runtime.State.WinCodePage.
byte cAnsi = (byte)( c & 0xff);
if (cAnsi <= 127)
	r=Convert.ToChar(cAnsi).ToString();
else
{
	System.Text.Encoding encoding1252 = System.Text.Encoding.GetEncoding((int)Vulcan.Runtime.State.WinCodePage);
	byte[] ch = new byte[1];
	char[] str = new char[1];
	System.Text.Decoder d = encoding1252.GetDecoder();
	ch[0] = cAnsi;
	d.GetChars(ch, 0, 1, str,0);
	r=(str[0].ToString());
}
return r;
}


/// <exclude />
[System.Obsolete("'MemWalk()' is not supported and always returns TRUE")]
 
static
public bool MemWalk()
{
return true;
}


/// <exclude />
 
static
public int DirMake( string c
)
{
// Returns 0 on success and -1 if CreateDirectory throws. CreateDirectory also succeeds when the
// directory already exists.
int error = 0;
try
	{
	// Paired with ExitBeginSequence in the finally block, so the exit also runs on the -1 return.
	CompilerServices.EnterBeginSequence();
	System.IO.Directory.CreateDirectory(c);
	}
catch
	{
	return -1;
	}
finally
	{
	CompilerServices.ExitBeginSequence();
	}
return error;
}


/// <exclude />
[ClipperCallingConvention (new string[]{"a", "x", "nStart", "nCount"})]

static
public uint AScanExact( params __Usual[] args
)
{
// Arguments are unpacked positionally; a non-array or empty array yields 0.
__Usual a=default(__Usual); __Usual x=default(__Usual);
__Usual nStart=default(__Usual); __Usual nCount=default(__Usual);
if (args!=null && args.Length > 0) 
{ a = args[0]; if (args.Length > 1) 
{ x = args[1]; if (args.Length > 2) 
{ nStart = args[2]; if (args.Length > 3) nCount = args[3];
} } } 
uint lenArray;
if (a.IsArray)
	{ 
	lenArray = ALen((__Array) a);
	if (lenArray == 0)
		return 0;
	}
else
	return 0;

// Without a numeric count, the whole array length is scanned.
if (!nCount.IsNumeric) nCount = (__Usual)lenArray;
// The else belongs to the inner test, so these defaults apply only when nStart is not numeric.
// Example: 5 elements and a count of -2 give start 5, count 2 and 1 as the last argument.
if (!nStart.IsNumeric) if (nCount < (__Usual)0) // from reverse
  {
   nStart = (__Usual)lenArray;
   lenArray = 1U;
   nCount = nCount * (__Usual)(-1);       // for "reverse" mode
  }
else 
  nStart = (__Usual)1; // begin to start
  
// The scan is done by SearchArray.
return SearchArray((__Array) a, x, (uint) nStart, (uint) nCount, true, lenArray);
}


/// <exclude />
 
static
internal string ParsePictureFunctions( string cPicture, ref TransformFunc nPicFunc
)
{
// Letters after a leading '@' set TransformFunc flags until the first whitespace, and the text
// after that whitespace becomes the returned template. Unknown letters are ignored. Example: "@Z!
// 999" sets ZeroBlank and Upper and returns "999".
string cOutPicture="";
cOutPicture="";
int nCount = cPicture.Length ;
nPicFunc = 0 ;
// A picture without '@', or only one character long, is returned whole with no flags.
if ( nCount > 1  && cPicture[0] == '@')
		{
		for ( int i = 1; i <= (nCount - 1); i++)
			{
			char cLtr = cPicture[i] ;
			if ( char.IsWhiteSpace(cLtr) )
				{
				// With no text after the whitespace, the template stays "".
				if ( ((i + 1) < nCount) )
					cOutPicture=cPicture.Substring(i+1);
				break;
				}
			else if ( cLtr == 'B' || cLtr == 'b' )
				{
				nPicFunc |= TransformFunc.Left;
				}
			else if ( cLtr == 'C' || cLtr == 'c' )
				{
				nPicFunc |= TransformFunc.Credit;
				}
			else if ( cLtr == 'D' || cLtr == 'd' )
				{
				nPicFunc |= TransformFunc.Date;
				}
			else if ( cLtr == 'E' || cLtr == 'e' )
				{
				nPicFunc |= TransformFunc.British;
				}
			else if ( cLtr == 'R' || cLtr == 'r' )
				{
				nPicFunc |= TransformFunc.NonTemplate;
				}
			else if ( cLtr == 'X' || cLtr == 'x' )
				{
				nPicFunc |= TransformFunc.Debit;
				}
			else if ( cLtr == 'Z' || cLtr == 'z' )
				{
				nPicFunc |= TransformFunc.ZeroBlank;
				}
			else if ( cLtr == '(' )
				{
				nPicFunc |= TransformFunc.ParenLeft;
				}
			else if ( cLtr == ')' )
				{
				nPicFunc |= TransformFunc.ParenRight;
				}
			else if ( cLtr == '!' )
				{
				nPicFunc |= TransformFunc.Upper;
				}
			else if ( cLtr == 'Y' || cLtr == 'y' )
				{
				nPicFunc |= TransformFunc.YesNo;
				}
			}
		}
	else
		cOutPicture = cPicture;
return cOutPicture;
}


/// <exclude />
 
static
public uint At( string cSearch, string cTarget
)
{
// The comparison is ordinal, and the result is 1-based. IndexOf's -1 for no match becomes 0, and
// an empty search also gives 0. Example: At("b", "abc") returns 2.
uint pos = 0 ;
if ( !string.IsNullOrEmpty(cSearch) )
	pos = (uint) ( cTarget.IndexOf( cSearch, StringComparison.Ordinal )+ 1 );
return pos;
}



/// <exclude />
 
static
public uint SetCPU( uint nNewSetting
)
{
// The old setting is read through the no-argument overload before the new one is stored.
uint nOldFlag = SetCPU();
Vulcan.Runtime.State.CPU = nNewSetting;
return nOldFlag;
}


/// <exclude />
 
static
public __Usual IndexOrd()
{
// A NIL order number from DBOrderInfo becomes 0.
__Usual n = DBOrderInfo(new __Usual[]{(__Usual)(int)Vulcan.RDD.DBOrderInfo.DBOI_NUMBER, (__Usual) "", __Usual._NIL});
Default( ref n,(__Usual) 0 );
return n;
}


/// <exclude />
 
static
public __Usual FieldPutAlias( __Symbol symAlias, __Symbol symField, __Usual uValue
)
{
// The selected area is saved and restored in the finally block on every path. nFieldPos first
// holds the area number returned by Select and is then reused for the field position.
uint nSelect = VODBGetSelect();
uint nFieldPos;
__Usual rVal;
try {
	nFieldPos = Select(new __Usual[]{(__Usual)(string)symAlias});
	// Area 0 means the alias was not found.
	if (nFieldPos == 0)
		 throw Error.VODBError(EG_ARG, (uint)Vulcan.Runtime.SubCodes.EDB_BADALIAS, new __Array(new __Usual[]{symField}));
	VODBSetSelect((int) nFieldPos);
	// The field name is resolved in the aliased area, which is selected at this point.
	nFieldPos = FieldPosSym(symField);
	if (nFieldPos == 0)
		{
		VODBSetSelect((int) nSelect);
		throw Error.VODBError(EG_ARG, (uint)Vulcan.Runtime.SubCodes.EDB_WRONGFIELDNAME, new __Array(new __Usual[]{symField}));
		}
	rVal = FieldPut(new __Usual[]{nFieldPos, uValue});
	}
finally {
	VODBSetSelect((int) nSelect);
	}
return rVal;
}


/// <exclude />
 
static
public __Usual IVarPutSelf( object oObject, string sInstanceVar, __Usual uValue
)
{
// A null object or an empty variable name raises an argument error naming the parameter.
if (oObject == null)
	throw Error.NullArgumentError ("VULCANRTFUNCS.FUNCTIONS:IVARPUTSELF", "oObject", 1);
if (string.IsNullOrEmpty(sInstanceVar))
	throw Error.NullArgumentError ("VULCANRTFUNCS.FUNCTIONS:IVARPUTSELF", "sInstanceVar", 2);
return SetInstanceVariable(oObject, sInstanceVar, uValue, true);
}


/// <exclude />
 
static
public __Array AEvalOld( __Array aArray, Codeblock cbBlock
)
{
// A null array is returned without evaluating the block. This overload covers all elements from 1.
if (aArray == null)
	return aArray;
if (cbBlock == null)
	throw Error.NullArgumentError ("VULCANRTFUNCS.FUNCTIONS:AEVALOLD", "cbBlock", 2);
return _AEvalHelper(aArray, cbBlock, 1, aArray.Length, false, true);
}


/// <exclude />
 
static
public __Array AEvalOld( __Array aArray, Codeblock cbBlock, int nStart
)
{
if (aArray == null)
	return aArray;
if (cbBlock == null)
	throw Error.NullArgumentError ("VULCANRTFUNCS.FUNCTIONS:AEVALOLD", "cbBlock", 2);
return _AEvalHelper(aArray, cbBlock, nStart, aArray.Length, false, true);
}


/// <exclude />
 
static
public __Array AEvalOld( __Array aArray, Codeblock cbBlock, __Usual nStart, __Usual nCount
)
{
int nStartInt = 0; int nCountInt = 0;
if (aArray == null)
	return aArray;
if (cbBlock == null)
	throw Error.NullArgumentError ("VULCANRTFUNCS.FUNCTIONS:AEVALOLD", "cbBlock", 2);
// The __Usual start and count are converted and checked before the helper runs.
_xEvalCheckArgs(aArray.Length, nStart, nCount, ref nStartInt, ref nCountInt);
return _AEvalHelper(aArray, cbBlock, nStartInt, nCountInt, false, true);
}


/// <exclude />
 
static
public __Array AEvalOld( __Array aArray, Codeblock cbBlock, int nStart, int nCount
)
{
if (aArray == null)
	return aArray;
if (cbBlock == null)
	throw Error.NullArgumentError ("VULCANRTFUNCS.FUNCTIONS:AEVALOLD", "cbBlock", 2);
return _AEvalHelper(aArray, cbBlock, nStart, nCount, false, true);
}


/// <exclude />
 
static
public string AsString( __Usual u
)
{
// Strings are returned as is, numbers are trimmed with NTrim, symbols give their name, and
// anything else uses ToString.
string result="";
if (u.IsString)
   result = (string)u;
else if (u.IsNumeric)
   result = NTrim(u);
else if (u.IsSymbol)
   result = Symbol2String( (__Symbol)  u );
else
{
  result = u.ToString();
}
return result;
}


/// <exclude />
[ClipperCallingConvention (new string[]{"cFile", "acFields", "cbForCondition", "cbWhileCondition", "nNext", "nRecord", "lRest"})]

static
public bool DBAppSDF( params __Usual[] a
)
{
__Usual cFile=default(__Usual); __Usual acFields=default(__Usual);
__Usual cbForCondition=default(__Usual); __Usual cbWhileCondition=default(__Usual);
__Usual nNext=default(__Usual); __Usual nRecord=default(__Usual);
__Usual lRest=default(__Usual);
if (a!=null && a.Length > 0) 
{ cFile = a[0]; if (a.Length > 1) 
{ acFields = a[1]; if (a.Length > 2) 
{ cbForCondition = a[2]; if (a.Length > 3) 
{ cbWhileCondition = a[3]; if (a.Length > 4) 
{ nNext = a[4]; if (a.Length > 5) 
{ nRecord = a[5]; if (a.Length > 6) lRest = a[6];
} } } } } }

// The ANSI setting and the current error block are saved so the finally block can restore both.
bool lOldAnsi = SetAnsi();
Codeblock error = (Codeblock)__ErrorBlockNoWarning(new Codeblocks.DBAppSDFErrorBlock());

var lRetVal = false;
uint nFromArea = VODBGetSelect();
try {
	CompilerServices.EnterBeginSequence();
	try {

	// The transfer structure comes from __DBFLEDIT applied to the current structure and acFields;
	// an empty result raises an argument error for parameter 2.
	var aToStruct = __DBFLEDIT(DBStruct(), (__Array) acFields, null);
	if (Empty(aToStruct))
		{
		object oBreak = __Usual.ToObject(BuildArgError((uint)Vulcan.UsualType.ARRAY, 2));
		if (!(oBreak is System.Exception)) oBreak = new VulcanWrappedException(oBreak);
		throw (System.Exception) oBreak;
		}

	if (Empty(cFile))
		{
		object oBreak = __Usual.ToObject(BuildArgError((uint)Vulcan.UsualType.STRING, 1));
		if (!(oBreak is System.Exception)) oBreak = new VulcanWrappedException(oBreak);
		throw (System.Exception) oBreak;
		}

	// A file name without a dot gets ".TXT" appended.
	uint nFindDot = At(".",(string) cFile);

	if (Empty(nFindDot))
		cFile += ".TXT";

	// The ANSI flag is read from the source area before the SDF area is opened.
	var lSourceAnsi = (bool) DBInfo(new __Usual((int)Vulcan.RDD.DBInfo.DBI_ISANSI));

	// Opens cFile with the SDF driver under a unique alias derived from the file name, so it does
	// not clash with an open alias.
	DBCreate(cFile, aToStruct, "SDF", true, __UniqueAlias( (string) cFile), __Usual._NIL, true);

	uint nToArea = VODBGetSelect();

	// ANSI mode is switched on for the transfer only when the source is ANSI and it was off; the
	// finally block restores the saved value.
	if (!lOldAnsi && lSourceAnsi)
		SetAnsi(true);

	// Called while the SDF area is selected, with the source area number as the area argument and
	// the edited structure.
	lRetVal = DBTrans(new __Usual(nFromArea), aToStruct, cbForCondition, cbWhileCondition, nNext, nRecord, lRest);

	// Closes the SDF area, which is the one selected here, and then reselects the source.
	DBCloseArea();

	VODBSetSelect((int) nFromArea);
	}
	finally {
	CompilerServices.ExitBeginSequence();
	}
	}
	catch (System.Exception ex) { object oCaught = ex is System.Runtime.CompilerServices.RuntimeWrappedException?((System.Runtime.CompilerServices.RuntimeWrappedException)ex).WrappedException:ex; if (oCaught is VulcanWrappedException) oCaught = ((VulcanWrappedException)oCaught).value;  else if (!(oCaught is Error) && oCaught is Exception) oCaught = Error._WrapRawException((System.Exception) oCaught);  var oErr = new __Usual(oCaught);  
	// A selection other than the source means the SDF area is still open, so it is closed before
	// the source is reselected.
	if (VODBGetSelect() != nFromArea)
		{
		DBCloseArea();
		VODBSetSelect((int) nFromArea);
		}
	((Error) oErr).FuncSym = (__Symbol) "DBAPPSDF" ;
	// The error, stamped with DBAPPSDF, goes to the caller's previous error block, and lRetVal
	// stays false.
	Eval( error, new __Usual[]{oErr} ); 
}
finally {
__ErrorBlockNoWarning(error);

SetAnsi(lOldAnsi);
}

return lRetVal;
}


/// <exclude />
 
static
public uint FError( uint n
)
{
// Stores the new code and returns the previous one. NetErr is set to true only for codes 32 and
// 33.
var prev = LastFileError;
LastFileError=n;
NetErr( (n==32 || n==33) );
return prev;
}


/// <exclude />
 
static
public uint FError( )
{
return LastFileError;
}


/// <exclude />
 
static
public __Usual FieldGetAlias( __Symbol symAlias, __Symbol symField
)
{
// Works like FieldPutAlias, but reads the field instead of writing it.
uint nSelect = VODBGetSelect();
uint nFieldPos;
__Usual rVal;
try {
	nFieldPos = Select(new __Usual[]{(__Usual)(string)symAlias});
	if (nFieldPos == 0)
		 throw Error.VODBError(EG_ARG, (uint)Vulcan.Runtime.SubCodes.EDB_BADALIAS, new __Array(new __Usual[]{symField}));
	VODBSetSelect((int)nFieldPos);
	nFieldPos = FieldPosSym(symField);
	if (nFieldPos == 0)
		{
		VODBSetSelect((int)nSelect);
		throw Error.VODBError(EG_ARG, (uint)Vulcan.Runtime.SubCodes.EDB_WRONGFIELDNAME, new __Array(new __Usual[]{symField}));
		}
	rVal = FieldGet(nFieldPos);
	}
finally {
	VODBSetSelect((int)nSelect);
	}
return rVal;
}


/// <exclude />
 
static
public uint FieldPos( string cFieldName
)
{
// Stays 0 when no work area is current.
uint nFieldPos=default(uint);
if (RDDBase.CurrentWorkarea != null)
	RDDBase.CurrentWorkarea.FieldIndex(cFieldName, ref nFieldPos);
return nFieldPos;
}


/// <exclude />
 
static
public uint FieldPos( string cFieldName, uint workarea
)
{
// Looks the name up in the given work area instead of the current one, and returns 0 when that
// area is empty.
uint nFieldPos=default(uint);
RDDBase pArea = RDDBase.GetArea(workarea);
if (pArea != null)
	pArea.FieldIndex(cFieldName, ref nFieldPos);
return nFieldPos;
}


/// <exclude />
 
static
public bool InList( __Usual u, params __Usual[] args
)
{
return ( ContainsValue( u, args, false ) );
}


/// <exclude />
[System.Obsolete("'IsOldSpaceFloat()' is not supported and always returns FALSE")]
 
static
public bool IsOldSpaceFloat( __VOFloat f
)
{
return false;
}


/// <exclude />
 
static
public bool BOF()
{
return VODBBof();
}


/// <exclude />
 
static
public bool DBCommit()
{
return VODBCommit();
}


/// <exclude />
[ClipperCallingConvention (new string[]{"sAlias"})]

static
public uint DBSymSelect( params __Usual[] a
)
{
__Usual sAlias=default(__Usual);
if (a!=null && a.Length > 0) sAlias = a[0];
// A NIL alias defaults to the symbol of the current area's alias.
Default( ref sAlias,(__Usual) Alias0Sym( ) );
return VODBSymSelect((__Symbol) sAlias);
}


/// <exclude />
 
static
public __Array DBStruct()
{
__Usual ux=default(__Usual);
// Raises a database error with sub-code EDB_NOTABLE when no table is open.
if (!Used( ))
	throw Error.VODBError(35, (uint)Vulcan.Runtime.SubCodes.EDB_NOTABLE, "DBSTRUCT");
uint nfields = FCount( );
__Array aStruct = ArrayNew((int) nfields);
// DBS_PROPERTIES gives the number of attributes per field, and each attribute 1 to n is then read
// for every field. Example: 3 fields with 4 properties give 3 rows of 4 values.
if (!VODBFieldInfo((uint)Vulcan.RDD.DBFieldInfo.DBS_PROPERTIES, 1, ref ux ))
	DoError ("DBFIELDINFO");
uint nmaxattribute = (uint) ux;
for (uint nField = 1; nField <= nfields; nField++)
	{
	__Array aFieldStructure = ArrayNew((int) nmaxattribute);
	for (uint kx = 1; kx <= nmaxattribute; kx++)
		{
		if (!VODBFieldInfo(kx, nField, ref ux ))
			DoError ("DBFIELDINFO");
		aFieldStructure.__SetElement(ux, (int) kx-1);
		}
	aStruct.__SetElement((__Usual) aFieldStructure, (int) nField-1);
	}
return aStruct;
}


/// <exclude />
 
static
public uint MBAt3( string cSearch, string cTarget, uint nOffset
)
{
// Same result as At3.
return At3(cSearch, cTarget, nOffset);
}


/// <exclude />
 
static
public ushort HiWord( uint dwValue
)
{
// Returns the upper 16 bits. Example: 0x12345678 gives 0x1234.
return (ushort) (dwValue >> 16);
}
}

}
