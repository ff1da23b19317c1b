/*
 * Adapts a two-argument codeblock into the IComparer that __Array.Sort hands to ArrayList.Sort, so
 * a block answering whether x comes first drives the ordering.
 */
#pragma warning disable 1591


using System;
using System.Collections;
using Vulcan;
using Vulcan.Internal;
using Vulcan.Runtime;
using _Array = Vulcan.__Usual;
using _Codeblock = Vulcan.__Usual;
using _Date = Vulcan.__Usual;
using _Logic = Vulcan.__Usual;
using _String = Vulcan.__Usual;
using _Symbol = Vulcan.__Symbol;

using VO=Vulcan;
   
    internal struct ArraySortComparer : System.Collections.IComparer
{
    // Internal Fields
    private ICodeblock _cb;
	// Constructors
	public  ArraySortComparer( ICodeblock cb )
	{
		this._cb = cb;
	}

	public int Compare(object x, object y)
	{
	    // Equal elements compare as 0 without calling the block; otherwise a true result gives -1
	    // and false gives 1, so the block never has to report equality.
	    if (!x.Equals(y))
	        return (bool) _cb.EvalBlock(new object[] {x, y}) ? -1 : 1;
	    return 0;
	}
}

#pragma warning restore 1591
