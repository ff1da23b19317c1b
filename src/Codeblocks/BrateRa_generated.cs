/*
 * Predefined code blocks for error handling, plus a base object class. Each BreakArg, SilentError
 * and ErrorBlockHandler block takes one argument and passes it to the runtime's _Break. The
 * TrueBlock classes take no argument and always return true. Within each kind the blocks differ
 * only in name. VObject gives subclasses a Destroy hook that its finalizer also calls.
 */
namespace Codeblocks
{
    using System.Diagnostics;
    using Vulcan;

    internal sealed class BreakArgBlock : Codeblock
    {
        /// <summary>
        /// Returns whatever the runtime's _Break gives back for the value.
        /// </summary>
        private __Usual BreakArg(__Usual o) { return VulcanRTFuncs.Functions._Break(o); }

        public override __Usual Eval(params __Usual[] args)
        {
            // Only the first argument is passed on; any others are ignored.
            return this.BreakArg(Codeblock._BlockArg(args, 0));
        }

        /// <summary>
        /// The base value is 1 here and 0 for the TrueBlock classes, matching how many arguments
        /// each Eval reads.
        /// </summary>
        [DebuggerNonUserCode]
        internal BreakArgBlock() : base(1)
        {
        }
    }

    internal sealed class BreakArgBlock2 : Codeblock
    {
        private __Usual BreakArg(__Usual o) { return VulcanRTFuncs.Functions._Break(o); }

        public override __Usual Eval(params __Usual[] args)
        {
            return this.BreakArg(Codeblock._BlockArg(args, 0));
        }

        [DebuggerNonUserCode]
        internal BreakArgBlock2() : base(1)
        {
        }
    }

    /// <summary>
    /// Despite its name, this block does the same as the BreakArg blocks: it calls _Break on its
    /// first argument.
    /// </summary>
    internal sealed class SilentErrorBlock : Codeblock
    {
        private __Usual BreakArg(__Usual o) { return VulcanRTFuncs.Functions._Break(o); }

        public override __Usual Eval(params __Usual[] args)
        {
            return this.BreakArg(Codeblock._BlockArg(args, 0));
        }

        [DebuggerNonUserCode]
        internal SilentErrorBlock() : base(1)
        {
        }
    }

    internal sealed class SilentErrorBlock2 : Codeblock
    {
        private __Usual BreakArg(__Usual o) { return VulcanRTFuncs.Functions._Break(o); }

        public override __Usual Eval(params __Usual[] args)
        {
            return this.BreakArg(Codeblock._BlockArg(args, 0));
        }

        [DebuggerNonUserCode]
        internal SilentErrorBlock2() : base(1)
        {
        }
    }

    internal sealed class BreakArgBlock5 : Codeblock
    {
        private __Usual BreakArg(__Usual o) { return VulcanRTFuncs.Functions._Break(o); }

        public override __Usual Eval(params __Usual[] args)
        {
            return this.BreakArg(Codeblock._BlockArg(args, 0));
        }

        [DebuggerNonUserCode]
        internal BreakArgBlock5() : base(1)
        {
        }
    }

    internal sealed class SilentErrorBlock3 : Codeblock
    {
        private __Usual BreakArg(__Usual o) { return VulcanRTFuncs.Functions._Break(o); }

        public override __Usual Eval(params __Usual[] args)
        {
            return this.BreakArg(Codeblock._BlockArg(args, 0));
        }

        [DebuggerNonUserCode]
        internal SilentErrorBlock3() : base(1)
        {
        }
    }

    /// <summary>
    /// Same body as the other one-argument blocks.
    /// </summary>
    internal sealed class ErrorBlockHandler : Codeblock
    {
        private __Usual BreakArg(__Usual o) { return VulcanRTFuncs.Functions._Break(o); }

        public override __Usual Eval(params __Usual[] args)
        {
            return this.BreakArg(Codeblock._BlockArg(args, 0));
        }

        [DebuggerNonUserCode]
        internal ErrorBlockHandler() : base(1)
        {
        }
    }

    internal sealed class TrueBlock : Codeblock
    {
        private __Usual ReturnTrue() { return true; }

        public override __Usual Eval(params __Usual[] args)
        {
            // Arguments are ignored; Eval always returns true.
            return this.ReturnTrue();
        }

        [DebuggerNonUserCode]
        internal TrueBlock() : base(0)
        {
        }
    }

    internal sealed class BreakArgBlock8 : Codeblock
    {
        private __Usual BreakArg(__Usual o) { return VulcanRTFuncs.Functions._Break(o); }

        public override __Usual Eval(params __Usual[] args)
        {
            return this.BreakArg(Codeblock._BlockArg(args, 0));
        }

        [DebuggerNonUserCode]
        internal BreakArgBlock8() : base(1)
        {
        }
    }

    internal sealed class TrueBlock2 : Codeblock
    {
        private __Usual ReturnTrue() { return true; }

        public override __Usual Eval(params __Usual[] args)
        {
            return this.ReturnTrue();
        }

        [DebuggerNonUserCode]
        internal TrueBlock2() : base(0)
        {
        }
    }

    internal sealed class BreakArgBlock9 : Codeblock
    {
        private __Usual BreakArg(__Usual o) { return VulcanRTFuncs.Functions._Break(o); }

        public override __Usual Eval(params __Usual[] args)
        {
            return this.BreakArg(Codeblock._BlockArg(args, 0));
        }

        [DebuggerNonUserCode]
        internal BreakArgBlock9() : base(1)
        {
        }
    }

    internal sealed class TrueBlock3 : Codeblock
    {
        private __Usual ReturnTrue() { return true; }

        public override __Usual Eval(params __Usual[] args)
        {
            return this.ReturnTrue();
        }

        [DebuggerNonUserCode]
        internal TrueBlock3() : base(0)
        {
        }
    }

    internal sealed class TrueBlock4 : Codeblock
    {
        private __Usual ReturnTrue() { return true; }

        public override __Usual Eval(params __Usual[] args)
        {
            return this.ReturnTrue();
        }

        [DebuggerNonUserCode]
        internal TrueBlock4() : base(0)
        {
        }
    }
}

namespace Vulcan
{
    /// <summary>
    /// Base object with a free cargo slot and a Destroy hook. The finalizer calls Destroy, so
    /// overrides also run on the finalizer thread once the object is unreachable.
    /// </summary>
    public class VObject
    {
        /// <summary>
        /// Holds any object a caller attaches; this class never reads it.
        /// </summary>
        public object oCargo;

        public VObject()
        {
            return;
        }

        /// <summary>
        /// Runs Destroy when the garbage collector finalizes the object, so the cleanup in Destroy
        /// happens even if no caller invokes it.
        /// </summary>
        ~VObject()
        {
            Destroy();
        }

        /// <summary>
        /// Takes any number of arguments, which this base version ignores, and returns the object
        /// wrapped in a __Usual; it is virtual so subclasses can add cleanup.
        /// </summary>
        [Vulcan.Internal.ClipperCallingConvention(new string[] { })]
        public virtual __Usual Destroy(params __Usual[] args)
        {
            return new __Usual(this);
        }
    }
}
