/*
 * Holds the description of a runtime error as public fields and passes it on to shared error
 * state. raise copies the fields onto the object from State.ErrInfo. Throw builds a fresh instance
 * carrying an error code, raises it and then throws an Error built from it, so a call to Throw
 * never returns normally.
 */
#pragma warning disable 1591

using System;
using Vulcan.Runtime;


namespace Vulcan.Runtime {
	/// <summary>
	/// Fields are public and unchecked; Clear, not raise or Throw, is what resets a reused
	/// instance.
	/// </summary>
	public class ErrorInfo
	{
        public string SubSystem;
        public uint SubCode;
        public uint GenCode;
        public uint OsCode;
        public uint Severity;
        public bool CanDefault;
        public bool CanRetry;
        public bool CanSubstitute;
        public string Operation;
        public string Description;
        public string FileName;
        public object[] Args;
        public uint Tries;
        public string FuncSym;
        public uint FileHandle;
        public uint ArgNum;
        public IntPtr FuncPtr;
        public string SubCodeText;
        public string Arg;
        public uint ArgType;
        public uint ArgTypeReq;
        public uint MaxSize;
        public uint SubstituteType;
        public uint Choice;
        public uint CallFuncSym;
        public Object MethodSelf;
        public Object Cargo;
        public System.Exception InnerExcept;
		public Type ArgTypeType;
		public Type ArgTypeReqType;

		/// <summary>
		/// Clears all the properties of this object. 
		/// </summary>
		/// <seealso cref="raise"/>
		public void Clear()
		{
			SubSystem = null;
			SubCode = 0;
			GenCode = 0;
			OsCode = 0;
			Severity = 0;
			CanDefault = false;
			CanRetry = false;
			CanSubstitute = false;
			Operation = null;
			Description = null;
			FileName = null;
			Args = null;
			Tries = 0;
			FuncSym = null;
			FileHandle = 0;
			ArgNum = 0;
			FuncPtr = IntPtr.Zero;
			SubCodeText = null;
			Arg = null;
			ArgType = 0;
			ArgTypeReq = 0;
			MaxSize = 0;
			SubstituteType = 0;
			Choice = 0;
			CallFuncSym = 0;
			MethodSelf = null;
			Cargo = null;
			InnerExcept = null;
			ArgTypeType = null;
			ArgTypeReqType = null;
		}

		/// <summary>
		/// Raises a run time error.
		/// </summary>
		/// <seealso cref="Clear"/>
		public int raise()
		{
			// Values are copied field by field onto the shared object, so later changes to this
			// instance's value fields do not reach it, while reference fields such as Args and
			// Cargo still point at the same objects.
			ErrorInfo info = State.ErrInfo;
			info.Arg = Arg;
			info.ArgNum = ArgNum;
			info.Args = Args;
			info.ArgTypeReq = ArgTypeReq;
			info.ArgTypeReqType = ArgTypeReqType;
			info.ArgTypeType = ArgTypeType;
			info.CallFuncSym = CallFuncSym;
			info.CanDefault = CanDefault;
			info.CanRetry = CanRetry;
			info.CanSubstitute = CanSubstitute;
			info.Cargo = Cargo;
			info.Choice = Choice;
			info.FileHandle = FileHandle;
			info.FileName = FileName;
			info.FuncPtr = FuncPtr;
			info.FuncSym = FuncSym;
			info.GenCode = GenCode;
			info.InnerExcept = InnerExcept;
			info.MaxSize = MaxSize;
			info.MethodSelf = MethodSelf;
			info.Operation = Operation;
			info.OsCode = OsCode;
			info.Severity = Severity;
			info.SubCode = SubCode;
			info.SubCodeText = SubCodeText;
			info.SubstituteType = SubstituteType;
			info.SubSystem = SubSystem;
			info.Tries = Tries;
			// The constant is returned whatever the fields hold, and Throw discards it.
			return 4;
		}

		public static void Throw(int errCode) => Throw(errCode, 0);

		public static void Throw(int errCode, int options)
		{
			ErrorInfo errInfo = new ErrorInfo();
			// The cast reinterprets negative codes, so -1 becomes 4294967295.
			errInfo.SubCode = (uint) errCode;
			// Every error raised through Throw is classed with the EG_CORRUPTION general code.
			errInfo.GenCode = (uint)GenCodes.EG_CORRUPTION;
			errInfo.raise();
			throw new Error(errInfo);
		}

	} // ErrorInfo

} // Vulcan.Runtime
