/*
 * Wraps the runtime's default error handler as a one-parameter codeblock: Eval takes the block's
 * first argument, unwraps it to an object, casts it to Error and returns whatever DefError
 * returns.
 */
#pragma warning disable 1591
using global::System;
using global::System.Collections.Generic;
using global::System.Diagnostics;
using global::System.Linq;
using global::System.Text;
using global::Vulcan;
using global::Vulcan.Runtime;
using global::Vulcan.Internal;
using _String = global::Vulcan.__Usual;
using _Logic = global::Vulcan.__Usual;
using _Date = global::Vulcan.__Usual;
using _Array = global::Vulcan.__Usual;
using _Codeblock = global::Vulcan.__Usual;
using _Symbol = global::Vulcan.__Symbol;  
namespace Codeblocks
{

    internal sealed class DefaultErrorBlock : Codeblock
    {


        [DebuggerNonUserCode]
        internal DefaultErrorBlock() : base(1)
        {
        }


        private __Usual CallDefaultError(__Usual error)
        {
            // An argument holding an object that is not an Error makes the cast throw
            // InvalidCastException before DefError runs.
            return VulcanRTFuncs.Functions.DefError((Error)__Usual.ToObject(error));
        }


        public override __Usual Eval(params __Usual[] args)
        {
            return CallDefaultError(_BlockArg(args, 0));
        }
    }
}

#pragma warning restore 1591
