using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Vulcan.Runtime;
using Vulcan;

namespace Vulcan
{
    /// <summary>
    /// Base Codeblock class.
    /// </summary>

	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	[DebuggerDisplay(@"{ToString(),nq}", Type = "CODEBLOCK")]
public abstract class Codeblock : ICodeblock
{
    #region private variables
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly int paramCount;          // Number of parameters
    #endregion


    /// <summary>
    /// Eval the Codeblock.
    /// </summary>
    /// <param name="args">Parameters to the Codeblock</param>
    public abstract __Usual Eval(params __Usual[] args);

    [DebuggerStepThrough]
    protected Codeblock(int pCount)
    {
        paramCount = pCount;
    }

    /// <inheritdoc />
    public override string ToString()
    {
        return "{|" + paramCount.ToString() + "| ... }";
    }

    internal int NParamCount
    {
        get
        {
            return paramCount;
        }
    }

    /// <summary>
    /// Get the specified argument value.
    /// </summary>
    /// <param name="args">The parameters that are passed to the codeblock</param>
    /// <param name="index">The index of the argument</param>
    /// <returns>If the specified argument is omitted, then a __Usual.NIL is returned, otherwise the argument is returned.</returns>
	[DebuggerStepThrough]
    protected static __Usual _BlockArg(__Usual[] args, int index)
    {
        return index >= args.Length ? __Usual._NIL : args[index];
    }

    /// <inheritdoc />
    public virtual object EvalBlock(params object[] args)
    {
        int nCount = args.Length;
        __Usual[] cbArgs = new __Usual[nCount];
        for (int i = 1; i <= nCount; i++)
        {
            cbArgs[i-1] = __Usual.op_Implicit(args[i-1]);
        }
        object oRet = __Usual.ToObject(Eval(cbArgs));
        return oRet;
    }

    /// <inheritdoc />
    public virtual int PCount()
    {
        return paramCount;
    }
}

[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
[DebuggerDisplay(@"{cMacro}", Type = "_CODEBLOCK")]
public partial class _Codeblock : Codeblock
{
    protected ICodeblock iInnerBlock;		// Reference to normal (machine) codeblock
    protected String cMacro;		        // The original source code of the Codeblock
    public _Codeblock(ICodeblock innerBlock, string cMacro) : base(innerBlock.PCount())
    {
        this.iInnerBlock = innerBlock;
        this.cMacro = cMacro;
    }
    /// <inheritdoc />
    public override string ToString()
    {
        return cMacro;
    }
    /// <inheritdoc />
    public override __Usual Eval(params __Usual[] args)
    {
        int nCount = args.Length;
        object[] cbArgs = new object[nCount];
        for (int i = 1; i <= nCount; i++)
        {
            cbArgs[i-1] = __Usual.ToObject(args[i-1]);
        }
        object oRet = iInnerBlock.EvalBlock(cbArgs);
        return oRet == null ? __Usual._NIL : __Usual.op_Implicit(oRet);
    }

    /// <inheritdoc />
    public override int PCount()
    {
        return iInnerBlock.PCount();
    }
}
}
