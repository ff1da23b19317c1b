/*
 * Defines a second one-parameter codeblock whose body matches DefaultErrorBlock: base(1) declares
 * one parameter, and Eval forwards argument 0, cast to Error, to DefError and hands its result
 * back.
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

    internal sealed class ErrorHandlerBlock : Codeblock
    {


        [DebuggerNonUserCode]
        internal ErrorHandlerBlock() : base(1)
        {
        }


        private __Usual CallDefaultError(__Usual error)
        {
            // The argument must hold an Error object, otherwise the cast throws
            // InvalidCastException and DefError is never reached.
            return VulcanRTFuncs.Functions.DefError((Error)__Usual.ToObject(error));
        }


        public override __Usual Eval(params __Usual[] args)
        {
            // Only argument 0 is read; any further entries in args are ignored.
            return CallDefaultError(_BlockArg(args, 0));
        }
    }
}

#pragma warning restore 1591
