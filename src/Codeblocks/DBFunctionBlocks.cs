/*
 * Predefined code blocks for the DB functions, each named after the function that uses it.
 * Each ...ErrorBlock (and BreakArgBlock) takes one argument and passes it to the runtime's
 * _Break. The ...ForBlock, ...WhileBlock and TrueBlock classes take no argument and always
 * return true. Within each kind the blocks differ only in name.
 */
namespace Codeblocks
{
    using System.Diagnostics;
    using Vulcan;

    internal sealed class DBAppErrorBlock : Codeblock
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
        /// The base value is 1 here and 0 for the always-true blocks, matching how many arguments
        /// each Eval reads.
        /// </summary>
        [DebuggerNonUserCode]
        internal DBAppErrorBlock() : base(1)
        {
        }
    }

    internal sealed class DBJoinErrorBlock : Codeblock
    {
        private __Usual BreakArg(__Usual o) { return VulcanRTFuncs.Functions._Break(o); }

        public override __Usual Eval(params __Usual[] args)
        {
            return this.BreakArg(Codeblock._BlockArg(args, 0));
        }

        [DebuggerNonUserCode]
        internal DBJoinErrorBlock() : base(1)
        {
        }
    }

    internal sealed class DBAppSDFErrorBlock : Codeblock
    {
        private __Usual BreakArg(__Usual o) { return VulcanRTFuncs.Functions._Break(o); }

        public override __Usual Eval(params __Usual[] args)
        {
            return this.BreakArg(Codeblock._BlockArg(args, 0));
        }

        [DebuggerNonUserCode]
        internal DBAppSDFErrorBlock() : base(1)
        {
        }
    }

    internal sealed class DBCopyErrorBlock : Codeblock
    {
        private __Usual BreakArg(__Usual o) { return VulcanRTFuncs.Functions._Break(o); }

        public override __Usual Eval(params __Usual[] args)
        {
            return this.BreakArg(Codeblock._BlockArg(args, 0));
        }

        [DebuggerNonUserCode]
        internal DBCopyErrorBlock() : base(1)
        {
        }
    }

    internal sealed class DBCopyDelimErrorBlock : Codeblock
    {
        private __Usual BreakArg(__Usual o) { return VulcanRTFuncs.Functions._Break(o); }

        public override __Usual Eval(params __Usual[] args)
        {
            return this.BreakArg(Codeblock._BlockArg(args, 0));
        }

        [DebuggerNonUserCode]
        internal DBCopyDelimErrorBlock() : base(1)
        {
        }
    }

    internal sealed class DBCopySDFErrorBlock : Codeblock
    {
        private __Usual BreakArg(__Usual o) { return VulcanRTFuncs.Functions._Break(o); }

        public override __Usual Eval(params __Usual[] args)
        {
            return this.BreakArg(Codeblock._BlockArg(args, 0));
        }

        [DebuggerNonUserCode]
        internal DBCopySDFErrorBlock() : base(1)
        {
        }
    }

    /// <summary>
    /// Same body as the other one-argument blocks.
    /// </summary>
    internal sealed class DBCopyXStructErrorBlock : Codeblock
    {
        private __Usual BreakArg(__Usual o) { return VulcanRTFuncs.Functions._Break(o); }

        public override __Usual Eval(params __Usual[] args)
        {
            return this.BreakArg(Codeblock._BlockArg(args, 0));
        }

        [DebuggerNonUserCode]
        internal DBCopyXStructErrorBlock() : base(1)
        {
        }
    }

    internal sealed class DBJoinForBlock : Codeblock
    {
        private __Usual ReturnTrue() { return true; }

        public override __Usual Eval(params __Usual[] args)
        {
            // Arguments are ignored; Eval always returns true.
            return this.ReturnTrue();
        }

        [DebuggerNonUserCode]
        internal DBJoinForBlock() : base(0)
        {
        }
    }

    internal sealed class BreakArgBlock : Codeblock
    {
        private __Usual BreakArg(__Usual o) { return VulcanRTFuncs.Functions._Break(o); }

        public override __Usual Eval(params __Usual[] args)
        {
            return this.BreakArg(Codeblock._BlockArg(args, 0));
        }

        [DebuggerNonUserCode]
        internal BreakArgBlock() : base(1)
        {
        }
    }

    internal sealed class TrueBlock : Codeblock
    {
        private __Usual ReturnTrue() { return true; }

        public override __Usual Eval(params __Usual[] args)
        {
            return this.ReturnTrue();
        }

        [DebuggerNonUserCode]
        internal TrueBlock() : base(0)
        {
        }
    }

    internal sealed class DBSortErrorBlock : Codeblock
    {
        private __Usual BreakArg(__Usual o) { return VulcanRTFuncs.Functions._Break(o); }

        public override __Usual Eval(params __Usual[] args)
        {
            return this.BreakArg(Codeblock._BlockArg(args, 0));
        }

        [DebuggerNonUserCode]
        internal DBSortErrorBlock() : base(1)
        {
        }
    }

    internal sealed class DBTotalWhileBlock : Codeblock
    {
        private __Usual ReturnTrue() { return true; }

        public override __Usual Eval(params __Usual[] args)
        {
            return this.ReturnTrue();
        }

        [DebuggerNonUserCode]
        internal DBTotalWhileBlock() : base(0)
        {
        }
    }

    internal sealed class DBTotalForBlock : Codeblock
    {
        private __Usual ReturnTrue() { return true; }

        public override __Usual Eval(params __Usual[] args)
        {
            return this.ReturnTrue();
        }

        [DebuggerNonUserCode]
        internal DBTotalForBlock() : base(0)
        {
        }
    }
}
