/*
 * Provides a two-parameter codeblock that answers whether one array sorts before another by its
 * first element, the shape of block that ArraySortComparer turns into an IComparer for
 * __Array.Sort.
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

    internal sealed class ArrayFirstLessBlock : Codeblock
    {


        [DebuggerNonUserCode]
        internal ArrayFirstLessBlock() : base(2)
        {
        }


        private __Usual IsFirstElementLess(__Usual x, __Usual y)
        {
            // __GetElement takes a zero-based index, so 0 is the first element; both arguments
            // must hold __Array values for the casts, and < is the __Usual operator, e.g. rows
            // starting 3 and 5 yield true.
            return ((__Array)x).__GetElement(0) < ((__Array)y).__GetElement(0);
        }


        public override __Usual Eval(params __Usual[] args)
        {
            return IsFirstElementLess(_BlockArg(args, 0), _BlockArg(args, 1));
        }
    }
}

#pragma warning restore 1591
