/*
 * Defines the runtime's Error exception, which carries a classic error record (generic code,
 * subcode, subsystem, function symbol, offending argument and argument list, type information)
 * alongside the .NET inner exception. Static factories such as ArgumentError, BoundError, VOError
 * and VODBError fill in fixed codes and subsystems and take descriptions from ErrString or SR
 * resources; constructors build one from an ErrorInfo record, a wrapped exception or a bare code.
 * Message turns whatever fields are set into a multi-line report, and ToString returns that same
 * report. The numeric ArgType and ArgTypeReq properties and their Type counterparts are two views
 * of one value, kept in step by each other's setters.
 */
#pragma warning disable 1591


using System;
using System.Linq;
using System.Text;
using System.Diagnostics;
using Vulcan;
using Vulcan.Runtime;
using Vulcan.Internal;

namespace Vulcan {
    using _Array = Vulcan.__Usual;
    using _Codeblock = Vulcan.__Usual;
    using _Date = Vulcan.__Usual;
    using _Logic = Vulcan.__Usual;
    using _String = Vulcan.__Usual;
    using _Symbol = Vulcan.__Symbol;

    using VO = Vulcan;

    /// <summary>
    /// The Error class.
    /// </summary>
    public class Error : Exception  {

		/// <summary>
		/// The string fields start as "" so nothing null reaches Message; there FileName,
		/// Description, Operation and Arg each add a line only when non-empty, while SubSystem is
		/// always printed.
		/// </summary>
		public string	SubSystem = "";			//(char *) Name of subsystem from which the error occurs
		/// <summary>
		/// Zero means no subcode: Message prints the subcode line only when SubCode is non-zero.
		/// </summary>
		public uint		SubCode;				//Subsystem-specific error code (See ErrSys.H)
		/// <summary>
		/// Message also passes GenCode to ErrString for the bracketed text after the code.
		/// </summary>
		public uint		GenCode;				//Error code for display to user (#defined in assert.h)
        public uint     OsCode;                 //Translated DOS fileio error code, else zero
        public uint     Severity;               // #defined in assert.h.  Basic or Cataclysmic.
		public string	Operation = "";			//(char *) Audit operation
		public string	Description = "";		//(char *) gen'ed here or passed in
		public bool		CanDefault;				//Default return value legal
		public bool		CanRetry;				//The DoS retry button should be active
		public bool		CanSubstitute;			//The system can supply missing values if legal
		/// <summary>
		/// Message lists Args one line per element, numbered from 1; null or empty prints no list.
		/// </summary>
		public __Array	Args;					//__Usual *		Offending args
        public uint     Tries;                  //number of consecutive retries
		public string	FileName = "";			//(char *) File name if appropriate
		public string	SubCodeText = "";		//(char *) Full subsystem-specific error, as text
		/// <summary>
		/// Message prints the function line only when FuncSym is not empty.
		/// </summary>
		public __Symbol	FuncSym;				//(char *) Name of offending function
        public uint     FileHandle;             //open file handle if appropriate
 		public string 	Arg = "";				//(char *) Ascii form of offending arg name
		/// <summary>
		/// Message shows ArgNum after the argument label only when it is non-zero, and only when
		/// Arg is non-empty.
		/// </summary>
		public uint		ArgNum;					//Arg num (1 relative) only if arg not NULL
		/// <summary>
		/// Filled only by the ErrorInfo constructor in this class.
		/// </summary>
		public unsafe void* FuncPtr;			//Address of offending function
		public uint		MaxSize;				//string/psz max size for DOS read or write
		public uint		SubstituteType;			//What u to use if substituting
		public uint		Choice;					//User choice on return from error funcs
        public __Symbol CallFuncSym;            //Name of function calling function w/bad args
        public Object MethodSelf = null;      // Instance on which to call the method (for late bound calls)
        /// <summary>
        /// Neither set nor read by this class.
        /// </summary>
        public __Usual Cargo;                   // To be used by the application code

		public static Error ArgumentError( string cFuncName, string cArgName, uint  iArgNum, __Array aArgs)
		{
            // Uses ErrString(1) as the description and otherwise behaves as the overload below.
            return ArgumentError(cFuncName, cArgName, iArgNum, VulcanRTFuncs.Functions.ErrString((uint)GenCodes.EG_ARG) , aArgs);
		}
		public static Error ArgumentError( string cFuncName, string cArgName, uint  iArgNum, string cDescription, __Array aArgs)
		{
			// Constructing from an ArgumentException goes through Error(Exception), which sets
			// FuncSym from ProcName(1) and Description from the exception text; the lines that
			// follow overwrite both, leaving the ArgumentException as InnerException.
			Error oErr=new Error( new System.ArgumentException() );
			oErr.Severity = 2;
			oErr.GenCode = (uint)GenCodes.EG_ARG;
			oErr.SubSystem = "BASE";
			oErr.FuncSym = (__Symbol) cFuncName;
			oErr.Arg = cArgName;
			oErr.ArgNum = iArgNum;
			oErr.Description = cDescription;
			oErr.Args = aArgs;
			return oErr;
		}
        /// <summary>
        /// Returning Message makes ToString produce the full multi-line report, call stack and
        /// inner exception included, instead of the standard Exception format.
        /// </summary>
        public override string ToString()
        {
            return this.Message ;
        }
        public static Error _WrapRawException(Exception ex) {
    	    // this is here to wrap exceptions in an Error()
		    // and to make sure they are properly catchable through the Vulcan SEQUENCE mechanism
            Error oErr     =new Error(ex);
		    // GenCode 59 and its ErrString text replace the generic settings of Error(Exception),
		    // while ex stays reachable as InnerException and is printed at the end of Message.
		    oErr.GenCode   = (uint)GenCodes.EG_UNKNOWN;
		    oErr.Description = VulcanRTFuncs.Functions.ErrString((uint)GenCodes.EG_UNKNOWN);
		    oErr.Severity  = 2;
		    return oErr;
		}
		public static Error BoundError( string cFuncName, string cArgName, uint iArgNum, __Array aArgs)
		{
			Error oErr=new Error( new System.ArgumentException() );
			oErr.Severity = 2;
			// Same fields as ArgumentError, but with GenCode 2 and its ErrString text.
			oErr.GenCode =  2;
			oErr.SubSystem = "BASE";
			oErr.FuncSym = (__Symbol) cFuncName;
			oErr.Arg = cArgName;
			oErr.ArgNum = iArgNum;
			oErr.Description = VulcanRTFuncs.Functions.ErrString(2);
			oErr.Args = aArgs;
			return oErr;
		}
		public  static Error VOError(  uint dwGenCode, string cFuncName, string cArgName, uint iArgNum, __Array aArgs)
		{
			return VOError( dwGenCode, cFuncName, cArgName, iArgNum, aArgs, null );
		}
        public static Error VOError(uint dwGenCode, string cFuncName, string cArgName, uint iArgNum, __Array aArgs, Exception ex)
        {
            Error oErr;
            // Without ex the parameterless constructor is used, so there is no InnerException and
            // FuncSym is set only by the assignment below.
            oErr = (ex != null) ? new Error(ex) : new Error();
		    oErr.Severity  = 2;
		    oErr.GenCode   = dwGenCode;
		    oErr.SubSystem = "BASE";
		    oErr.FuncSym   = (__Symbol) cFuncName;
		    oErr.Arg	    = cArgName;
		    oErr.ArgNum    = iArgNum;
		    oErr.Description  = VulcanRTFuncs.Functions.ErrString(dwGenCode);
		    oErr.Args 	= aArgs;
		    return oErr;
		}
		public static Error LateBoundConversionError(string cFuncName, System.InvalidCastException ex, Type argType, Type requestedType)
		{
			Error oErr=new Error(ex);
			oErr.Severity = 2;
			oErr.GenCode = (uint)GenCodes.EG_DATATYPE;
			oErr.SubSystem = "BASE";
			oErr.FuncSym = (__Symbol)cFuncName;
			oErr.Description = SR.GetString("DatatypeError");
			// Assigning ArgTypeType and ArgTypeReqType also sets the numeric ArgType and
			// ArgTypeReq through their setters; no Args are stored, so Message prints both type
			// names but no argument list.
			oErr.ArgTypeType = argType;
			oErr.ArgTypeReqType = requestedType;
			return oErr;
		}
		public static Error UsualBinaryOpError( string cOpName, bool bLeftOperand, string cDescription, __Usual arg1, __Usual arg2)
		{
			Error oErr=new Error( new System.ArgumentException() );
			oErr.Severity = 2;
			oErr.GenCode = (uint)GenCodes.EG_ARG;
			oErr.SubSystem = "BASE";
			oErr.FuncSym = (__Symbol) cOpName;
			// bLeftOperand true gives Arg "left operand" and ArgNum 1, false gives "right operand"
			// and ArgNum 2; both operands always go into Args in that order.
			oErr.Arg = (!bLeftOperand) ? "right operand" : "left operand";
			oErr.ArgNum = (uint) ((!bLeftOperand) ? 2 : 1);
			oErr.Description = cDescription;
			oErr.Args = new __Array( new __Usual[]{arg1, arg2} );
			return oErr;
		}
		public static Error NullArgumentError(string cFuncName, string cArgName, uint iArgNum)
		{
			// Unlike the other argument factories, no Args array is set here.
			Error oErr=new Error( new System.ArgumentNullException() );
			oErr.Severity = 2;
			oErr.GenCode = (uint)GenCodes.EG_ARG;
			oErr.SubSystem = "BASE";
			oErr.FuncSym = (__Symbol) cFuncName;
			oErr.Arg = cArgName;
			oErr.ArgNum = iArgNum;
			oErr.Description = SR.GetString("ArgIsNULL");
			return oErr;
		}
        /// <summary>
        /// The VODBError overloads set SubSystem "DBCMD" and a SubCode, so Message adds a subcode
        /// line; this one names the function but stores no argument details.
        /// </summary>
        public static Error VODBError(uint dwGenCode, uint dwSubCode, string cFuncName)
        {
            Error oErr = new Error();
            oErr.Severity = 2;
            oErr.GenCode = dwGenCode;
            oErr.SubCode = dwSubCode;
            oErr.SubSystem = "DBCMD";
            oErr.FuncSym = (__Symbol)cFuncName;
            oErr.Description = VulcanRTFuncs.Functions.ErrString(dwGenCode);
            return oErr;
        }
        /// <summary>
        /// This overload stores Args but no function symbol.
        /// </summary>
        public static Error VODBError(uint dwGenCode, uint dwSubCode, __Array aArgs)
        {
            Error oErr = new Error();
            oErr.Severity = 2;
            oErr.GenCode = dwGenCode;
            oErr.SubCode = dwSubCode;
            oErr.SubSystem = "DBCMD";
            oErr.Description = VulcanRTFuncs.Functions.ErrString(dwGenCode);
            oErr.Args = aArgs;
            return oErr;
        }
        /// <summary>
        /// The fullest VODBError form, filling function, argument name, number and list as
        /// ArgumentError does.
        /// </summary>
        public static Error VODBError(uint dwGenCode, uint dwSubCode, string cFuncName, string cArgName, uint iArgNum, __Array aArgs)
        {
            Error oErr = new Error();
            oErr.Severity = 2;
            oErr.GenCode = dwGenCode;
            oErr.SubCode = dwSubCode;
            oErr.SubSystem = "DBCMD";
            oErr.FuncSym = (__Symbol)cFuncName;
            oErr.Arg = cArgName;
            oErr.ArgNum = iArgNum;
            oErr.Description = VulcanRTFuncs.Functions.ErrString(dwGenCode);
            oErr.Args = aArgs;
            return oErr;
        }

        [ClipperCallingConvention( new string[] {  } )]
        public virtual __Usual Throw(params  __Usual[] a)
        {
            // Always throws this same instance; the arguments are ignored and the __Usual return
            // type is never produced.
            throw this;
        }

		public static Error UsualUnaryOpError( string cOpName, __Usual arg)
		{
			// Records the single operand both as Arg "operand" with ArgNum 1 and as the only
			// element of Args.
			Error oErr=new Error( new System.ArgumentException() );
			oErr.Severity = 2;
			oErr.GenCode = (uint)GenCodes.EG_ARG;
			oErr.SubSystem = "BASE";
			oErr.FuncSym = (__Symbol) cOpName;
			oErr.Arg = "operand";
			oErr.ArgNum = 1;
			oErr.Description = SR.GetString("InvalidArgType");
			oErr.Args = new __Array( new __Usual[]{arg} );
			return oErr;
		}
		public static Error UsualConversionError(string cRequestedType, Type requestedType, __Usual arg)
		{
			Error oErr=new Error( new System.InvalidCastException() );
			oErr.Severity = 2;
			oErr.GenCode = (uint)GenCodes.EG_DATATYPE;
			oErr.SubSystem = "BASE";
			// FuncSym combines the requested type name, e.g. cRequestedType "LOGIC" gives "USUAL
			// => LOGIC"; ArgTypeType comes from the argument's SystemType and, like
			// ArgTypeReqType, also sets its numeric twin.
			oErr.FuncSym = (__Symbol) ("USUAL => " + cRequestedType);
			oErr.Arg = "USUAL";
			oErr.ArgNum = 1;
			oErr.ArgTypeType = arg.SystemType;
			oErr.ArgTypeReqType = requestedType;
			oErr.Description = VulcanRTFuncs.Functions.ErrString((uint)GenCodes.EG_DATATYPE);
			oErr.Args = new __Array( new __Usual[]{arg} );
			return oErr;
		}
		public static Error DataTypeError(string cFuncName, string cArgName, uint iArgNum, __Array aArgs)
		{
			Error oErr=new Error( new System.ArgumentException() );
			oErr.Severity = 2;
			// GenCode 33 as in the conversion factories, but the description comes from the
			// DatatypeError resource rather than ErrString.
			oErr.GenCode = (uint)GenCodes.EG_DATATYPE;
			oErr.SubSystem = "BASE";
			oErr.FuncSym = (__Symbol)cFuncName;
			oErr.Arg	= cArgName;
			oErr.ArgNum = iArgNum;
			oErr.Description = SR.GetString("DatatypeError");
			oErr.Args 	= aArgs;
			return oErr;
		}
		public override string Message {
            get {
                // Built fresh on every read, so a field changed after construction shows in the
                // next report; sections follow a fixed order: heading, code, optional subcode,
                // file, subsystem, then the optional description, operation, function, argument,
                // argument list, types, call stack and inner exception.
                string cOutMessage = "";
                StringBuilder sb = new StringBuilder();

                // Error text implementation.  Uses many members of Error to compute the friendly
                // text.
                sb.Append(Environment.NewLine);
                sb.Append(SR.GetString("RuntimeError"));
                sb.Append(Environment.NewLine);
                sb.Append(Environment.NewLine);
                sb.Append(SR.GetString("ErrorCode"));
                sb.Append(GenCode);
                // The ErrString text follows the code number in brackets only when it is
                // non-empty.
                cOutMessage = VulcanRTFuncs.Functions.ErrString(GenCode);
                if (!String.IsNullOrEmpty(cOutMessage))
                    sb.AppendFormat(" [{0}]", cOutMessage);
                sb.Append(Environment.NewLine);

                if (SubCode != 0) {
                    sb.Append(SR.GetString("ErrorSubcode"));
                    sb.Append(SubCode);
                    // The subcode is turned into a SubCodes enum value and its name is used as the
                    // resource key; a value with no named member yields its digits as the name.
                    cOutMessage = SR.GetString(((Runtime.SubCodes)Enum.ToObject(typeof(Runtime.SubCodes), SubCode)).ToString());
                    if (!String.IsNullOrEmpty(cOutMessage))
                        sb.AppendFormat(" [{0}]", cOutMessage);
                    sb.Append(Environment.NewLine);
                }
                if (!String.IsNullOrEmpty(FileName)) {
                    // The file name is printed between double quotes after the Filename label.
                    sb.AppendFormat("{0}\"{1}\"{2}", SR.GetString("Filename"), FileName, Environment.NewLine);
                }
                sb.Append(SR.GetString("Subsystem"));
                sb.Append(SubSystem);
                sb.Append(Environment.NewLine);
                if (!String.IsNullOrEmpty(Description)) {
                    sb.Append(SR.GetString("Description"));
                    sb.Append(Description);
                    sb.Append(Environment.NewLine);
                }
                if (!String.IsNullOrEmpty(Operation)) {
                    sb.Append(SR.GetString("Operation"));
                    sb.Append(Operation);
                    sb.Append(Environment.NewLine);
                }
                if (!FuncSym.IsEmpty) {
                    sb.Append(SR.GetString("Function"));
                    sb.Append(FuncSym.ToString());
                    sb.Append(Environment.NewLine);
                }

                if (!String.IsNullOrEmpty(Arg)) {
                    sb.Append(SR.GetString("Argument"));
                    if (ArgNum != 0) {
                        sb.Append(" ");
                        sb.Append(ArgNum);
                    }
                    sb.Append(": ");
                    sb.Append(Arg);
                    sb.Append(Environment.NewLine);
                }
                // list of arguments
                if (Args != null && Args.Count > 0)  {
                    sb.Append(SR.GetString("ArgumentsHeading"));
                    sb.Append(Environment.NewLine);
                    for (int t = 1; t <=Args.Count; t++) {
                        // The ArgListing resource is formatted with the one-based position, the
                        // value rendered by FormatDebugValue, the element's type string and a
                        // newline; __GetElement needs the zero-based t-1.
                        sb.AppendFormat(SR.GetString("ArgListing"), t, __Usual.ToObject(VulcanRTFuncs.Functions.FormatDebugValue(__Usual.ToObject(Args.__GetElement(t-1)))), Args.__GetElement(t-1).TypeString, Environment.NewLine );
                    }
                }
                if (ArgTypeType != null) {
                    sb.Append(SR.GetString("ArgumentType"));
                    sb.Append(ArgTypeType.FullName );
                    sb.Append(Environment.NewLine);
                }
                if (ArgTypeReqType != null) {
                    sb.Append(SR.GetString("RequestedType"));
                    sb.Append(ArgTypeReqType.FullName);
                    sb.Append(Environment.NewLine);
                }

                sb.Append(SR.GetString("CallStack"));
                // StackTrace is null until the exception has been thrown, so a report built from
                // an error that was only constructed shows the EmptyCallStack text.
                cOutMessage = this.StackTrace;
                sb.Append(Environment.NewLine);
                sb.Append(!String.IsNullOrEmpty(cOutMessage) ? cOutMessage : SR.GetString("EmptyCallStack"));
                sb.Append(Environment.NewLine);

                if (InnerException != null) {
                    sb.Append(Environment.NewLine);
                    // The inner exception's own ToString ends the report; an inner Error
                    // contributes its full report this way.
                    sb.Append(InnerException.ToString());
                }

                return sb.ToString();
            }
		}
		public Error(){}
		/// <summary>
		/// Copies the ErrorInfo record field by field, turning null strings into "" so Message's
		/// tests stay valid; the base message is null and InnerExcept becomes InnerException.
		/// </summary>
		public unsafe Error( Runtime.ErrorInfo pErrInfo) : base((string) null, pErrInfo.InnerExcept ) {
            this.SubSystem = pErrInfo.SubSystem ?? "";
            this.SubCode = pErrInfo.SubCode;
            this.GenCode = pErrInfo.GenCode;
            this.OsCode = pErrInfo.OsCode;
            this.Severity = pErrInfo.Severity;
            this.CanDefault = pErrInfo.CanDefault;
            this.CanRetry = pErrInfo.CanRetry;
            this.CanSubstitute = pErrInfo.CanSubstitute;
            this.Operation = pErrInfo.Operation ?? "";
            this.Description = pErrInfo.Description ?? "";
            // An empty description falls back to the inner exception's Message.
            if (string.IsNullOrEmpty(this.Description) && pErrInfo.InnerExcept != null) {
                this.Description = pErrInfo.InnerExcept.Message;
            }
            this.FileName = pErrInfo.FileName ?? "";
            this.Tries = pErrInfo.Tries;
            this.FuncSym = (__Symbol) (pErrInfo.FuncSym ?? "");
            this.FileHandle = pErrInfo.FileHandle;
            this.ArgNum = pErrInfo.ArgNum;
            this.FuncPtr = (void *) pErrInfo.FuncPtr;
            this.SubCodeText = pErrInfo.SubCodeText ?? "";
            this.Arg = pErrInfo.Arg ?? "";
            // Assigning through ArgType and ArgTypeReq also derives ArgTypeType and
            // ArgTypeReqType.
            ArgType = pErrInfo.ArgType;
            ArgTypeReq = pErrInfo.ArgTypeReq;
            MaxSize = pErrInfo.MaxSize;
            SubstituteType = pErrInfo.SubstituteType;
            Choice = pErrInfo.Choice;
            MethodSelf = pErrInfo.MethodSelf;
            Cargo = __Usual.op_Implicit(pErrInfo.Cargo);

			if (pErrInfo.Args != null) {
				// Args is built only when the record has arguments; each one is wrapped in a
				// __Usual and stored at zero-based slot t-1.
				Args = VulcanRTFuncs.Functions.ArrayNew( (__Usual) pErrInfo.Args.Length ) ;
				for (int t = 1; t <= pErrInfo.Args.Length; t++) {
					Args.__SetElement( new __Usual( pErrInfo.Args[ t-1] ) , t -1 ) ;
				}
			}
		}
		public Error(Exception ex) : base( ex.Message, ex ){
            // GenCode 0 and the full ex.ToString() as description are defaults that factories such
            // as ArgumentError overwrite; FuncSym is taken from ProcName(1).
            GenCode =  0 ;   
            SubSystem = "BASE";
			FuncSym =  (__Symbol) VulcanRTFuncs.Functions.ProcName( 1); 
			Description = ex.ToString();
            Severity = 2;
		}
        /// <summary>
        /// These code-only constructors leave InnerException null, so Message ends after the call
        /// stack.
        /// </summary>
        public Error(uint gcode) {
            GenCode = gcode;
            SubSystem = "BASE";
			FuncSym =  (__Symbol) VulcanRTFuncs.Functions.ProcName( 1);
            Severity = 2;
		}
        public Error(uint gcode, string a) {
            GenCode = gcode;
            SubSystem = "BASE";
			FuncSym =  (__Symbol) VulcanRTFuncs.Functions.ProcName( 1);
			Arg =  a ;
            Severity = 2;
		}
        public Error(uint gcode, string a, string d) {
            GenCode = gcode;
            SubSystem = "BASE";
			FuncSym =  (__Symbol) VulcanRTFuncs.Functions.ProcName( 1);
			Arg =  a ;
			Description =  d ;
            Severity = 2;
		}
		public Type ArgTypeType  {
            get { return _ArgTypeType; }
            // Setting ArgTypeType also recomputes ArgType, e.g. typeof(int) gives 1; null gives 0
            // because GetTypeCode(null) returns TypeCode.Empty.
            set { _ArgTypeType = value; _ArgType = this.TypeToUsualType(value); }
        }
        public uint ArgTypeReq {
            get { return _ArgTypeReq; }
            // Setting ArgTypeReq also recomputes ArgTypeReqType through UsualTypeToType, e.g. 7
            // gives typeof(string).
            set { _ArgTypeReq = value; _ArgTypeReqType = this.UsualTypeToType(value); }
        }
        /// <summary>
        /// Code 0 maps to null and any code not listed to typeof(object); codes 18 and 23 map to
        /// IntPtr and UInt64.
        /// </summary>
        private Type UsualTypeToType(uint ut) {
            Type t;
            switch (ut) {
            case 5: //UsualType.Array:
                t = typeof(__Array);
                break;
            case 11://UsualType.Byte:
                t = typeof(byte);
                break;
            case 9://UsualType.Codeblock:
                t = typeof(Codeblock);
                break;
            case 2: //UsualType.Date:
                t = typeof(__VODate);
                break;
            case 14://UsualType.Dword:
                t = typeof(uint);
                break;
            case 3://UsualType.Float:
                t = typeof(__VOFloat);
                break;
            case 12://UsualType.Int:
                t = typeof(short);
                break;
            case 1://UsualType.Long:
                t = typeof(int);
                break;
            case 22://UsualType.Int64
                t = typeof(Int64);
                break;
            case 23:
                t = typeof(UInt64);
                break;
            case 8://UsualType.Logic:
                t = typeof(bool);
                break;
            case 6://UsualType.Object:
                t = typeof(object);
                break;
            case 17://UsualType.Psz:
                t = typeof(PszPointer);
                break;
            case 18:
                t = typeof(IntPtr);
                break;
            case 15://UsualType.Real4:
                t = typeof(float);
                break;
            case 16://UsualType.Real8:
                t = typeof(double);
                break;
            case 7://UsualType.String:
                t = typeof(string);
                break;
            case 10://UsualType.Symbol:
                t = typeof(__Symbol);
                break;
            case 19://UsualType.Usual:
                t = typeof(__Usual);
                break;
            case 13://UsualType.Word:
                t = typeof(ushort);
                break;
            case 0://UsualType.Void:
                t = null;
                break;
            default://UsualType.Unknown:
                t = typeof(object);
                break;
            }
            return t;
        }
        /// <summary>
        /// The mapping is not one-to-one: Char and UInt16 both give 13, which maps back to ushort,
        /// Byte and SByte both give 11, and DBNull, Decimal and DateTime give 6; unsafe is needed
        /// for typeof(void*).
        /// </summary>
        private unsafe uint TypeToUsualType( Type t) {
    		TypeCode tc=Type.GetTypeCode(t);
            uint ut;
    		switch (tc) {
    		case TypeCode.Boolean:
    			ut = 8;
    			break;
    		case TypeCode.Byte:
    			ut = 11;
    			break;
    		case TypeCode.Char:
    			ut = 13;
    			break;
    		case TypeCode.DBNull:
    		case TypeCode.Decimal:
                case TypeCode.DateTime:
    			ut = 6;
    			break;
    		case TypeCode.Double:
    			ut = 16;
    			break;
    		case TypeCode.Empty:
    			ut = 0;
    			break;
    		case TypeCode.Int16:
    			ut = 12;
    			break;
    		case TypeCode.Int32:
    			ut = 1;
    			break;
    		case TypeCode.Int64:
    			ut = 22;
    			break;
    		case TypeCode.SByte:
    			ut = 11;
    			break;
    		case TypeCode.Single:
    			ut = 15;
    			break;
    		case TypeCode.String:
    			ut = 7;
    			break;
    		case TypeCode.UInt16:
    			ut = 13;
    			break;
    		case TypeCode.UInt32:
    			ut = 14;
    			break;
    		case TypeCode.UInt64:
    			ut = 23;
    			break;
    		default:
                // Types without a dedicated TypeCode are matched by identity; pointer types,
                // including void*, give 18, typeof(void) gives 0 and anything else 6.
                if (t == typeof(__Array))
    				ut = 5;
    			else
                    if (t == typeof(Codeblock))
    					ut = 9;
    				else
                        if (t == typeof(__VODate))
    						ut = 2;
    					else
                            if (t == typeof(__VOFloat))
    							ut = 3;
    						else
                                if (t == typeof(PszPointer))
    								ut = 17;
    							else
                                    if ( (t == typeof(void*)) || (t == typeof(IntPtr)) || t.IsPointer)
    									ut = 18;
    								else
                                        if (t == typeof(__Symbol))
    										ut = 10;
    									else
                                            if (t == typeof(__Usual))
    											ut = 19;
    										else
                                                if (t == typeof(void))
    												ut = 0;
    											else
    												ut = 6;

    			break;
    		}
    		return ut;
        }
        public uint ArgType  {
            get { return _ArgType; }
            // Setting ArgType also recomputes ArgTypeType.
            set { _ArgType = value; _ArgTypeType = this.UsualTypeToType(value); }
        }

        /// <summary>
        /// The four backing fields form two pairs, each pair written together by the setters; 0 and
        /// null mean no type recorded.
        /// </summary>
        private uint _ArgType = 0;
        private uint _ArgTypeReq = 0;
        private Type _ArgTypeType = null;
        private Type _ArgTypeReqType = null;
        /// <summary>
        /// Unlike the other factories this returns the Error wrapped in a __Usual rather than the
        /// Error itself; it uses GenCode 4 with its ErrString text, and ex becomes InnerException.
        /// </summary>
        public static __Usual UsualOverflowError(System.OverflowException ex, string crequestedType, Type requestedType, __Usual arg)
        {
            Error oErr = new Error(ex);
            oErr.Severity = 2;
            oErr.GenCode = 4;
            oErr.SubSystem = "BASE";
            oErr.FuncSym = (__Symbol)("USUAL => " + crequestedType);
            oErr.Arg = "USUAL";
            oErr.ArgNum = 1;
            oErr.ArgTypeType = arg.SystemType;
            oErr.ArgTypeReqType = requestedType;
            oErr.Description = VulcanRTFuncs.Functions.ErrString(4);
            oErr.Args = new __Array(new __Usual[] { arg });
            return new __Usual((object) oErr);
        }
        public Type ArgTypeReqType {
            get { return _ArgTypeReqType; }
            // Setting ArgTypeReqType also recomputes ArgTypeReq.
            set { _ArgTypeReqType = value; _ArgTypeReq = this.TypeToUsualType(value); }
        }
}
}

#pragma warning restore 1591
