/*
 * Implements the runtime's dynamic array on top of an ArrayList that holds only __Usual values,
 * with nested arrays stored as __Usual elements to form multi-dimensional arrays. Insert, RemoveAt
 * and Sort take one-based positions and subtract one, while __GetElement and __SetElement index
 * the ArrayList directly from zero. Every mutating member except Sort first calls
 * __ArrayLockCheck, so after Lock(true) they throw Vulcan.Error(50) until Lock(false) is called.
 * __ArrayNew builds arrays already filled with empty values, one nesting level per entry in its
 * ranks argument.
 */
#pragma warning disable 1591


using System;
using System.Collections;
using Vulcan;
using Vulcan.Runtime;
using _Array = Vulcan.__Usual;
using _Codeblock = Vulcan.__Usual;
using _Date = Vulcan.__Usual;
using _Logic = Vulcan.__Usual;
using _String = Vulcan.__Usual;
using _Symbol = Vulcan.__Symbol;

using VO=Vulcan;
namespace Vulcan
{
	// ***********************************
	// Implementation of the __Array class
	// ***********************************
	//
	// The __Array type is the implementation class of the VULCAN ARRAY type.
	//
	// As with normal arrays the indices of the elements will be one based.
	//
	// The class uses the System.Collections.ArrayList class
	// as its implementation vehicle.
	//
	// This implementation ensures that the nested array and non-nested array cases will
	// be handled correctly.

	[System.Diagnostics.DebuggerDisplay("Count = {Count}", Type = "ARRAY")]
	public sealed class __Array
	{
		// Internal Fields
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.RootHidden)]
		private ArrayList _array;
		/// <summary>
		/// Changed only through Lock; while it is true __ArrayLockCheck throws on every mutation.
		/// </summary>
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private bool _isLocked;
		// Constructors
		public  __Array()
		{
			_array = new ArrayList();
		}
		public  __Array( int capacity )
		{
			_array = new ArrayList( capacity );
		}
		public  __Array( params __Usual[] elements )
		{
			// Count equals elements.Length; the ArrayList takes the values of the passed array in
			// order.
			_array = new ArrayList( elements );
		}
		public  __Array( object[] elements )
		{
		    // Each object is wrapped in a new __Usual so the stored items have the same type as
		    // those added through the other constructors; elements[t-1] turns the one-based loop
		    // counter into a C# index.
		    var n = elements.Length;
            _array = new ArrayList(n);
		    int t;
		    for (t = 1; t <= n; t++)
		    {
		        _array.Add(new __Usual(elements[t-1]));
			}
		}
		// Public Instance Methods
		public void Insert( int index, __Usual u )
		{
            // index is one-based: Insert(1, u) puts u before the current first element, and
            // Insert(Count+1, u) appends.
            if (__ArrayLockCheck())
                _array.Insert(index - 1, u);
		}
		public void Insert( int index, object o)
		{
            if (__ArrayLockCheck())
                _array.Insert(index - 1, new __Usual( o ) ) ;
		}
		public override string ToString()
		{
			// Shows only the element count, e.g. "{[3]}" for three elements.
			return "{[" + _array.Count.ToString() + "]}" ;
		}
		public void Add( __Usual u )
		{
            if (__ArrayLockCheck())
                _array.Add( (object) u);
		}
	    /// <summary>
	    /// Appends each element of a, in order, after the existing ones; only this array's lock is
	    /// checked, not a's.
	    /// </summary>
	    public void Add( __Array a ) {
            if (__ArrayLockCheck())
                for (int i = 0, n = a.Count; i <= n - 1; i++)
			        _array.Add(a._array[i]);
	    }
		// Public Instance Properties
		public int Count
		{
			get
			{
				return _array.Count;
			}
		}
		public bool Locked
		{
			get
			{
				return _isLocked;
			}
		}
		public bool IsEmpty
		{
			get
			{	return _array.Count == 0 ;
			}
		}
		// Public Instance Methods
		public bool Lock(bool _lock)
		{
			// Returns the previous lock state, e.g. Lock(true) on an unlocked array returns false,
			// which lets a caller put the old state back afterwards.
			bool oldValue;
			oldValue = _isLocked;
			_isLocked = _lock;
			return oldValue;
		}
		public void Resize( int newSize )
		{
			int oldsize;
			oldsize = _array.Count ;
            // A locked array throws here before any size change. Growing from 3 to 5 adds two
            // empty __Usual values at positions 4 and 5; shrinking from 5 to 2 calls
            // RemoveRange(2, 3) and drops the last three; 0 clears the list.
            if (__ArrayLockCheck())
                if (newSize == 0)
                    // Zero the array, but do not reallocate the ArrayList
                    _array.Clear();
			    else
			        if (newSize > oldsize)
			        {
			            // array grows
			            for (int i = ++oldsize; i <= newSize; i++)
			            {
			                _array.Add((object) new __Usual());
			            }
			        }
			        else
			            // array shrinks. Note: RemoveRange will adapt ArrayList.Capacity (Ok) in addition to Count(also Ok)
			            _array.RemoveRange(newSize, (oldsize-newSize));

        }
		// Public Static Methods
		public static __Array __ArrayNew( int elements )
		{
			__Array array;
            // The constructor only reserves capacity; the loop is what makes Count equal elements,
            // each slot holding default(__Usual).
            array = new __Array( elements) ;
		    int t;
		    for (t = 1; t <= elements; t++)
		    {
				array.Add( default(__Usual)) ;
			}
			return array;
		}
		public static __Array __ArrayNew(params int[] ranks)
		{
			__Array mdarr;
			// An empty ranks list gives an empty array; a call with one int argument resolves to
			// the overload above, and ranks {2, 3} gives two elements, each a nested three-element
			// array.
			if ( ranks.Length != 0)
				mdarr = __ArrayNewHelper(ranks, 1);
			else
				mdarr = new __Array() ;
			return mdarr;
		}
		public void Sort( int startIndex, int count, IComparer comparer )
		{
			// startIndex is one-based, so Sort(1, Count, c) sorts the whole array; the comparer
			// receives the stored __Usual items, and the lock is not checked.
			this._array.Sort (startIndex - 1, count, comparer) ;
		}
		// Private Static Methods
		private static __Array __ArrayNewHelper( int[] ranks, int currentRank )
		{
			int size;
			__Array array;
			int t;
			// currentRank is one-based, so ranks[currentRank - 1] is the size of the level being
			// built.
			size = ranks[currentRank - 1];
            array = new __Array( size );

		    // At the last rank the slots get default(__Usual); every other level builds a fresh
		    // nested array per slot through recursion, so no two slots share a sub-array.
		    if (currentRank == ranks.Length)
            {
                for (t = 1; t <= size; t++)
                {
                    array.Add(default(__Usual));
                }
            }
		    else
		    {
		        int nextRank;

		        nextRank = currentRank + 1;
		        for (t = 1; t <= size; t++)
		        {
		            array.Add(new __Usual(__ArrayNewHelper(ranks, nextRank)));
		        }
		    }
		    return array;
		}
		// Public Instance Methods
		// Zero-based element access, as __GetElement and __SetElement.
		public __Usual this[int index]
		{
			get { return __GetElement(index); }
			set { __SetElement(value, index); }
		}
		public __Usual this[int index, int index2]
		{
			get { return __GetElement(new int[] { index, index2 }); }
		}
		public __Usual __GetElement( int index)
		{
			// index goes straight to the ArrayList, so it is zero-based; an index outside 0 to
			// Count-1 makes the ArrayList throw ArgumentOutOfRangeException.
			return (__Usual) _array[ index ] ;
		}
		public __Usual __GetElement(params int[] index)
		{
		    int numIndices = index.Length;
            // The code below is the one for retrieving a potentially multi-dimensional array element.
			// The code will navigate to the right __Array element by starting at the top
			// level and then stepping down all levels but the last one.
			// The last level (single dimensional) will then be stepped by reading it directly from the ArrayList contained
			// in the last-but-one returned from the loop code.
			__Array _curArr;
			__Usual curObj;
			_curArr = this;
			int t;
			// The loop stops one short, so with index {1, 2} it steps into element 1 and the final
			// read takes element 2 of that nested array; all indices here are zero-based.
			for (t = 1; t <= numIndices - 1; t++)
			{
				// After fetching the element we check to see whether it is an array itself.
				// If it is, it becomes the new "current level" and we continue with next
				// lower level.
				curObj = (__Usual) _curArr._array[ index[t-1] ] ;
				// Null is the way we denote an element that was redimensioned but not filled in
				// (This may be a user bug, but that is not really within our control here)
				if (VulcanRTFuncs.Functions.IsNil(curObj))
					return curObj ;
				// This is the same operation we need to do before accepting any array subscripting
				// operation on an element: Check whether the element is an array. This check
				// is required for all multidimensional subscripting operations that may refer to any
				// nesting level.
				if ( curObj.UsualType != UsualType.ARRAY )
					// Pass a 1 ("Number of subscripts does not match dimensions of array") error
					throw new Vulcan.Error((uint)GenCodes.EG_ARG) ;
				_curArr = (__Array) curObj;
			}
			// t leaves the loop equal to numIndices, so index[t-1] is the last subscript.
			return (__Usual) _curArr._array[ index[t-1] ];
		}
		public __Usual __SetElement( __Usual u, int index )
		{
		    if (__ArrayLockCheck())
			    // When the value assigned is NULL we need to make a new __Usual object
			    // that contains that NULL value, since we cannot store a NULL reference
			    // in an ArrayList
			    _array[ index] = (object) u == null ? (object) new __Usual( (object) null) : u ;
			// Returns the value passed in, not the wrapper that may have been stored in its place.
			return u;
		}
		public __Usual __SetElement(__Usual u, params int[] index)
		{
		    int numIndices;

			// The code below is the multidimensional equivalent of __GetElement.
			// It is implemented to step down all ranks and will not perform the
			// subscripting operation on the last rank inside the loop; the last rank
			// is assigned through the single dimensional __SetElement.
			//
			// We are guaranteed by VO rules that the number of dimensions for this array is
			// at least two, since for 1-dimensional arrays there is a separate runtime method.
			__Usual _curObj;
			__Array _curArr;
		    numIndices = index.Length;
            _curArr = this;
			int t;
			// Unlike __GetElement there is no NIL shortcut: each intermediate element must report
			// UsualType.ARRAY or Vulcan.Error(1) is thrown.
			for (t = 1; t <= numIndices - 1; t++)
			{
				// After fetching the element we check to see whether it is an array itself.
				// If it is, it becomes the new "current level" and we continue with next
				// lower level.
				_curObj = (__Usual) _curArr._array[ index[t-1] ] ;
				if ( _curObj.UsualType != UsualType.ARRAY )
					// This is the same operation we need to do before accepting any array subscripting
					// operation on an element: Check whether the element is an array. This check
					// is required for all multidimensional subscripting operations that may refer to any
					// nesting level.
					//
					// Finally the element must be an array (1 is "Number of subscripts does not match dimensions of array")
					throw new Vulcan.Error((uint)GenCodes.EG_ARG) ;
				_curArr = (__Array) _curObj;
			}
            // The lock that counts is the one on the innermost array holding the target slot, so
            // locking only the outer array does not stop writes to nested elements.
            if(_curArr.__ArrayLockCheck())
                _curArr.__SetElement(u, index[t-1]);
		    return u;
		}
		// Public Instance Properties
		public int Length
		{
			// Same value as Count.
			get { return _array.Count; }
		}
		// Public Instance Methods
		public void RemoveAt( int index)
		{
		    // One-based, like Insert: RemoveAt(1) removes the first element.
		    if(__ArrayLockCheck())
        		_array.RemoveAt( index - 1) ;
		}
		public void RemoveAt( int index, int count)
		{
            // Removes count elements starting at the one-based position index, e.g. RemoveAt(2, 3)
            // drops elements 2 to 4.
            if (__ArrayLockCheck())
                _array.RemoveRange(index - 1, count);
		}
		/// <summary>
		/// Returns true whenever it returns, because a locked array throws first; callers use it as
		/// an if condition so the mutation runs only after the check.
		/// </summary>
		private bool __ArrayLockCheck(){
			if(_isLocked)
				throw new Vulcan.Error(50);
			return !_isLocked;
		}
	}
}

#pragma warning restore 1591
