/*
 * MacroCompilerWrapper finds an assembly named VulcanMacroCompiler among those already loaded, or
 * loads one by that name, then creates its Vulcan.MacroCompiler type by reflection and sends every
 * Compile call to that instance's Compile method. RuntimeCodeblock turns a delegate and a declared
 * parameter count into an ICodeblock. DBFloat holds a double together with its display width and
 * decimals.
 */
#pragma warning disable 1591

using System;
using System.Security;
using System.Runtime.CompilerServices;

namespace Vulcan.Runtime
{
	public class MacroCompilerWrapper : IMacroCompiler, IDisposable
	{
		void IDisposable.Dispose()
		{
			IDisposable obj = this.oMc as System.IDisposable;
			if (obj != null)
				obj.Dispose();
		}

		private object oMc   = null;
		private System.Reflection.MethodInfo compileMethod;

		internal MacroCompilerWrapper()
		{
			// first try to find the VulcanMacroCompiler in the current appdomain
			System.Reflection.Assembly assembly = null;
			System.Reflection.Assembly[] asms = AppDomain.CurrentDomain.GetAssemblies();
			foreach (System.Reflection.Assembly asm in asms)
			{
				if (asm.GetName().Name == "VulcanMacroCompiler")
				{
					assembly = asm;
					break;
				}
			}
			if (assembly == null)
			{
				// Guess the name
				string s = typeof(MacroCompilerWrapper).Assembly.FullName;
				// Keeps everything from the first comma of this assembly's full name, so the macro
				// compiler is requested with the same version, culture and public key token as the
				// runtime.
				s = "VulcanMacroCompiler" + s.Substring(s.IndexOf(','));
				// Now load the assembly. A failed load is passed on, so State.MacroCompiler records
				// the failure and stays null instead of holding a compiler that cannot compile.
				assembly = System.Reflection.Assembly.Load(s);
			}
			if (assembly != null)
			{
				Type t = assembly.GetType("Vulcan.MacroCompiler");
				// A null member name together with CreateInstance runs the public parameterless
				// constructor.
				oMc = t.InvokeMember(null, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.CreateInstance | System.Reflection.BindingFlags.DeclaredOnly, null, null, null);
				// Looked up once here and reused by every Compile call.
				compileMethod = oMc.GetType().GetMethod("Compile");
			}
		}
		public ICodeblock Compile(string macro, bool voCompatibleSyntax, System.Reflection.Module module, ref bool isCodeblock)
		{
			object o = null;
			try
			{
				o = compileMethod.Invoke(oMc, new object[] { macro, voCompatibleSyntax, module });
			}
			catch (System.Reflection.TargetInvocationException e)
			{
				// Rethrows the compiler's own exception with its original stack trace, so callers
				// see that exception and not the reflection wrapper.
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
			ICodeblock blk = (ICodeblock)o;
			// strip off (possible) whitespace
			macro = macro.Replace("\t", string.Empty);
			macro = macro.Replace(" ", string.Empty);
			isCodeblock = macro.StartsWith("{|");
			return blk;
		}
	}
	public class RuntimeCodeblock : ICodeblock
	{
		RuntimeCodeblockDelegate del;
		int paramCount;
		public RuntimeCodeblock(RuntimeCodeblockDelegate d, int parameterCount)
		{
			del = d;
			paramCount = parameterCount;
		}
		public object EvalBlock(params object[] args)
		{
			return del(args);
		}
		public int PCount()
		{
			return paramCount;
		}

		public override string ToString()
		{
			// Shows only the parameter count; a count of 2 gives "{|2| ... }".
			return "{|"+paramCount.ToString() +"| ... }";
		}

	}
	public class DBFloat : IFloat
	{
        public DBFloat(double val, int len, int dec)
        {
            _value = val;
            _length = len;
            _decimals = dec;
        }
        double _value;
        int _length;
        int _decimals;

        #region IFloat Members

        public virtual double Value
        {
            get { return this._value; }
            set { this._value = value; }
        }

        public virtual int Digits
        {
            // Digits is backed by _length, the total display width given to the constructor as
            // len.
            get { return this._length; }
            set { this._length = value; }
        }

        public virtual int Decimals
        {
            get { return this._decimals; }
            set { this._decimals = value; }
        }
        #endregion
	}
}
