/*
 * Interns strings as symbols: each distinct text is stored once in a shared table, and a symbol
 * value holds only its index there. Construction and implicit conversion pass text to __Init,
 * which looks it up or appends it under a lock on the table, while Find only looks up. Equality
 * and hashing use the index, the ordering operators compare the text, and the IConvertible members
 * convert the stored text. SysGetAtomName keeps one unmanaged copy of the text per index, and
 * those copies are freed when the process exits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;

namespace Vulcan
{
    /// <summary>
    /// The debugger shows a symbol as AsSymString's text, such as #ABC, without quotes.
    /// </summary>
    [DebuggerDisplay("{AsSymString(),nq}", Type = "SYMBOL")]
    public struct __Symbol : ICloneable, IComparable, IConvertible, IEnumerable
    {
        #region STATICs
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static List<string> _list;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static HybridDictionary _pszlist;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static Dictionary<string, int> _hashHelper;

        /// <summary>
        /// Seeds both tables with the empty string at index 0, so the first new text gets index 1.
        /// </summary>
        static __Symbol()
        {
            _list = new List<string>();
            _list.Add("");
            _hashHelper = new Dictionary<string, int>();
            _hashHelper.Add("", 0);
        }
        #endregion

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private uint _index;

        #region IConvertable
        public double ToDouble(IFormatProvider provider)
        {
            // All IConvertible members delegate to ToString's text, so a conversion works only
            // when the text parses; for example, a symbol for "12" converts to 12.0 here.
            return ((IConvertible)ToString()).ToDouble(provider);
        }

        public override string ToString()
        {
            // Index 65535 is what Find returns for text that is not in the table; like index 0, it
            // reads as the empty string.
            return (_index == 0 || _index == 65535) ? "" : _list[(int)_index];
        }

        public string ToString(IFormatProvider provider)
        {
            return ((IConvertible)ToString()).ToString(provider);
        }

        /// <summary>
        /// True only for index 0; a symbol that Find failed to match (index 65535) is not empty by
        /// this test.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return _index == 0;
            }
        }

        public float ToSingle(IFormatProvider provider)
        {
            return ((IConvertible)ToString()).ToSingle(provider);
        }

        public byte ToByte(IFormatProvider provider)
        {
            return ((IConvertible)ToString()).ToByte(provider);
        }

        public sbyte ToSByte(IFormatProvider provider)
        {
            return ((IConvertible)ToString()).ToSByte(provider);
        }
        #endregion

        /// <summary>
        /// The ordering operators compare the symbols' texts through the runtime's __StringCompare,
        /// not their indexes, so the order does not depend on when each text was interned.
        /// </summary>
        public static bool operator >(__Symbol leftOperand, __Symbol rightOperand)
        {
            return VulcanRTFuncs.Functions.__StringCompare(leftOperand.ToString(), rightOperand.ToString()) > 0;
        }

        public static bool operator >(__Symbol leftOperand, string rightOperand)
        {
            return VulcanRTFuncs.Functions.__StringCompare(leftOperand.ToString(), rightOperand) > 0;
        }

        public static bool operator >(string leftOperand, __Symbol rightOperand)
        {
            return VulcanRTFuncs.Functions.__StringCompare(leftOperand, rightOperand.ToString()) > 0;
        }

        /// <summary>
        /// Upper-cases the text before interning, so "abc" becomes the symbol for "ABC". Comparing
        /// that symbol with the string "abc" by == then returns false, because Equals(string)
        /// compares the stored text exactly.
        /// </summary>
        public static implicit operator __Symbol(string s)
        {
            return new __Symbol(s, true);
        }

        /// <summary>
        /// Returns ToString's text, so index 0 and index 65535 both become the empty string.
        /// </summary>
        public static implicit operator string(__Symbol s)
        {
            return s.ToString();
        }

        public object ToType(Type conversionType, IFormatProvider provider)
        {
            return ((IConvertible)ToString()).ToType(conversionType, provider);
        }

        public static bool operator !=(__Symbol leftOperand, __Symbol rightOperand)
        {
            return !leftOperand.Equals(rightOperand);
        }

        public static bool operator !=(__Symbol leftOperand, string rightOperand)
        {
            return !leftOperand.Equals(rightOperand);
        }

        public static bool operator !=(string leftOperand, __Symbol rightOperand)
        {
            return !rightOperand.Equals(leftOperand);
        }

        /// <summary>
        /// Comparing with a uint checks the raw index, not the text.
        /// </summary>
        public static bool operator !=(__Symbol leftOperand, uint rightOperand)
        {
            return !(leftOperand._index == rightOperand);
        }

        public static bool operator !=(uint leftOperand, __Symbol rightOperand)
        {
            return !(rightOperand._index == leftOperand);
        }

        /// <summary>
        /// Defers to the object overload of ==, so the null, symbol and string cases behave as they
        /// do there.
        /// </summary>
        public static bool operator !=(__Symbol leftOperand, object rightOperand)
        {
            return !(leftOperand == rightOperand);
        }

        public static bool operator !=(object leftOperand, __Symbol rightOperand)
        {
            return !(rightOperand == leftOperand);
        }

        /// <summary>
        /// A __Usual operand must hold a symbol; any other content raises the runtime's binary
        /// operator error instead of giving true or false.
        /// </summary>
        public static bool operator !=(__Symbol leftOperand, __Usual rightOperand)
        {
            if (!rightOperand.IsSymbol)
            {
                throw Error.UsualBinaryOpError("!=", false, SR.GetString("ArgsIncompatible"), (__Usual)leftOperand, rightOperand);
            }
            return leftOperand != (__Symbol)rightOperand;
        }

        public static bool operator !=(__Usual leftOperand, __Symbol rightOperand)
        {
            if (!leftOperand.IsSymbol)
            {
                throw Error.UsualBinaryOpError("!=", true, SR.GetString("ArgsIncompatible"), leftOperand, (__Usual)rightOperand);
            }
            return rightOperand != (__Symbol)leftOperand;
        }

        #region IComparable
        /// <summary>
        /// Greater-or-equal accepts any compare result above -1, and the &lt;= operators below
        /// accept any result below 1.
        /// </summary>
        public static bool operator >=(__Symbol leftOperand, __Symbol rightOperand)
        {
            return VulcanRTFuncs.Functions.__StringCompare(leftOperand.ToString(), rightOperand.ToString()) > -1;
        }

        public static bool operator >=(__Symbol leftOperand, string rightOperand)
        {
            return VulcanRTFuncs.Functions.__StringCompare(leftOperand.ToString(), rightOperand) > -1;
        }

        public static bool operator >=(string leftOperand, __Symbol rightOperand)
        {
            return VulcanRTFuncs.Functions.__StringCompare(leftOperand, rightOperand.ToString()) > -1;
        }

        public static bool operator <=(__Symbol leftOperand, __Symbol rightOperand)
        {
            return VulcanRTFuncs.Functions.__StringCompare(leftOperand.ToString(), rightOperand.ToString()) < 1;
        }

        public static bool operator <=(__Symbol leftOperand, string rightOperand)
        {
            return VulcanRTFuncs.Functions.__StringCompare(leftOperand.ToString(), rightOperand) < 1;
        }

        public static bool operator <=(string leftOperand, __Symbol rightOperand)
        {
            return VulcanRTFuncs.Functions.__StringCompare(leftOperand, rightOperand.ToString()) < 1;
        }

        public TypeCode GetTypeCode()
        {
            return TypeCode.Object;
        }

        public static bool operator <(__Symbol leftOperand, __Symbol rightOperand)
        {
            return VulcanRTFuncs.Functions.__StringCompare(leftOperand.ToString(), rightOperand.ToString()) < 0;
        }

        public static bool operator <(__Symbol leftOperand, string rightOperand)
        {
            return VulcanRTFuncs.Functions.__StringCompare(leftOperand.ToString(), rightOperand) < 0;
        }

        public static bool operator <(string leftOperand, __Symbol rightOperand)
        {
            return VulcanRTFuncs.Functions.__StringCompare(leftOperand, rightOperand.ToString()) < 0;
        }

        public long ToInt64(IFormatProvider provider)
        {
            return ((IConvertible)ToString()).ToInt64(provider);
        }

        public int ToInt32(IFormatProvider provider)
        {
            return ((IConvertible)ToString()).ToInt32(provider);
        }

        public char ToChar(IFormatProvider provider)
        {
            return ((IConvertible)ToString()).ToChar(provider);
        }

        public object Clone()
        {
            // Copies only the index; no entry is added to the table.
            return new __Symbol(_index);
        }

        public int CompareTo(object o)
        {
            // A null argument orders after this symbol: the method returns 1.
            if (o == null)
            {
                return 1;
            }
            Type inptype;
            inptype = o.GetType();
            if (inptype == typeof(string))
            {
                // Strings are compared with string.CompareTo on the stored text, which is
                // culture-sensitive.
                return ToString().CompareTo((string)o);
            }
            if (inptype == typeof(__Symbol))
            {
                __Symbol r = (__Symbol)o;
                // Equal indexes mean equal text, so the string comparison is skipped.
                if (_index == r._index)
                {
                    return 0;
                }
                return ToString().CompareTo(r.ToString());
            }
            // Any other type, numbers included, compares as if this symbol were greater.
            return 1;
        }
        #endregion

        public static explicit operator uint(__Symbol s)
        {
            return s._index;
        }

        public static explicit operator __Symbol(uint dw)
        {
            // Indexes past the end of the table map to the empty symbol: with three entries,
            // (__Symbol)5u gives index 0, while 2u is kept.
            return dw >= (uint)_list.Count ? new __Symbol(0u) : new __Symbol(dw);
        }

        public override bool Equals(object o)
        {
            // Only a boxed __Symbol can be equal here; a string passed as object returns false
            // even with matching text, unlike Equals(string).
            return o != null && o.GetType() == typeof(__Symbol) && ((__Symbol)o)._index == _index;
        }

        public bool Equals(__Symbol s)
        {
            return s._index == _index;
        }

        public bool Equals(string s)
        {
            // Exact, case-sensitive comparison of ToString's text; null never matches, not even
            // the empty symbol.
            return s != null && (ToString() == s);
        }

        /// <summary>
        /// Looks the text up without adding it, using a linear IndexOf scan of _list under its
        /// lock; the match is exact and case-sensitive.
        /// </summary>
        public static __Symbol Find(string s)
        {
            int i;
            System.Threading.Monitor.Enter(_list);
            try
            {
                i = _list.IndexOf(s);
            }
            finally
            {
                System.Threading.Monitor.Exit(_list);
            }
            // A miss gives index 65535, which ToString reads as empty but which IsEmpty and ==
            // treat as distinct from the empty symbol.
            return i != -1 ? new __Symbol((uint)i) : new __Symbol(65535u);
        }

        public override int GetHashCode()
        {
            // Uses the index, so symbols that are equal under Equals hash the same.
            return (int)_index;
        }

        public __Symbol(string s)
        {
            _index = 0;
            // A null string leaves the index at 0, the empty symbol.
            this.__Init(s);
        }

        public __Symbol(__Symbol s1, __Symbol s2)
        {
            _index = 0;
            // Concatenates the two texts and interns the result without upper-casing: #AB and #CD
            // give the symbol for "ABCD".
            this.__Init(s1.ToString() + s2.ToString());
        }

        public __Symbol(__Symbol s1, __Symbol s2, __Symbol s3)
        {
            _index = 0;
            this.__Init(s1.ToString() + s2.ToString() + s3.ToString());
        }

        public __Symbol(string s, bool toUpper)
        {
            _index = 0;
            // s must not be null when toUpper is true, because it is upper-cased before __Init's
            // null check.
            this.__Init(toUpper ? s.ToUpperInvariant() : s);
        }

        /// <summary>
        /// Takes an index as given, without checking it against the table; the explicit uint
        /// conversion does the check first.
        /// </summary>
        private __Symbol(uint index)
        {
            _index = index;
        }

        public string AsSymString()
        {
            // Index 0 shows as NULL_SYMBOL; other indexes show as # followed by the stored text.
            return _index != 0 ? (_index < (uint)_list.Count ? "#" + _list[(int)_index] : "<invalid symbol>") : "NULL_SYMBOL";
        }

        public static bool operator ==(__Symbol leftOperand, __Symbol rightOperand)
        {
            return leftOperand.Equals(rightOperand);
        }

        public static bool operator ==(__Symbol leftOperand, string rightOperand)
        {
            return leftOperand.Equals(rightOperand);
        }

        public static bool operator ==(string leftOperand, __Symbol rightOperand)
        {
            return rightOperand.Equals(leftOperand);
        }

        public static bool operator ==(__Symbol leftOperand, uint rightOperand)
        {
            return leftOperand._index == rightOperand;
        }

        public static bool operator ==(uint leftOperand, __Symbol rightOperand)
        {
            return (rightOperand._index == leftOperand);
        }

        public static bool operator ==(__Symbol leftOperand, object rightOperand)
        {
            // A null operand equals only the empty symbol, index 0.
            if (rightOperand == null)
            {
                return leftOperand._index == 0;
            }
            if (rightOperand.GetType() == typeof(__Symbol))
            {
                return leftOperand == (__Symbol)rightOperand;
            }
            if (rightOperand.GetType() == typeof(string))
            {
                return leftOperand == (string)rightOperand;
            }
            return false;
        }

        public static bool operator ==(object leftOperand, __Symbol rightOperand)
        {
            return rightOperand == leftOperand;
        }

        public static bool operator ==(__Symbol leftOperand, __Usual rightOperand)
        {
            if (!rightOperand.IsSymbol)
            {
                throw Error.UsualBinaryOpError("==", false, SR.GetString("ArgsIncompatible"), (__Usual)leftOperand, rightOperand);
            }
            return leftOperand == (__Symbol)rightOperand;
        }

        public static bool operator ==(__Usual leftOperand, __Symbol rightOperand)
        {
            if (!leftOperand.IsSymbol)
            {
                throw Error.UsualBinaryOpError("==", true, SR.GetString("ArgsIncompatible"), leftOperand, (__Usual)rightOperand);
            }
            return rightOperand == (__Symbol)leftOperand;
        }

        public DateTime ToDateTime(IFormatProvider provider)
        {
            return ((IConvertible)ToString()).ToDateTime(provider);
        }

        public ushort ToUInt16(IFormatProvider provider)
        {
            return ((IConvertible)ToString()).ToUInt16(provider);
        }

        /// <summary>
        /// Runs at process exit and frees each unmanaged string made by SysGetAtomName, ignoring
        /// errors so that one failure does not stop the rest.
        /// </summary>
        public static unsafe void __ReleasePSZs(object o, EventArgs args)
        {
            foreach (DictionaryEntry entry in _pszlist)
            {
                try
                {
                    ((PszPointer)entry.Value).Free();
                }
                catch
                {
                }
            }
        }

        public short ToInt16(IFormatProvider provider)
        {
            return ((IConvertible)ToString()).ToInt16(provider);
        }

        public IEnumerator GetEnumerator()
        {
            return ToString().GetEnumerator();
        }

        public decimal ToDecimal(IFormatProvider provider)
        {
            return ((IConvertible)ToString()).ToDecimal(provider);
        }

        /// <summary>
        /// Sets _index to the table position of s, adding s first if it is new; null leaves _index
        /// unchanged.
        /// </summary>
        private void __Init(string s)
        {
            if (s != null)
            {
                string tmp;
                int index;
                // The lock makes the lookup and the add one step, so two threads interning the
                // same new text get the same index.
                System.Threading.Monitor.Enter(_list);
                try
                {
                    tmp = String.Intern(s);
                    if (_hashHelper.ContainsKey(tmp))
                    {
                        index = _hashHelper[tmp];
                    }
                    else
                    {
                        _list.Add(tmp);
                        // The new entry's index is the last slot: with entries "" and "A", adding
                        // "B" gives index 2.
                        index = _list.Count - 1;
                        _hashHelper.Add(tmp, index);
                    }
                }
                finally
                {
                    System.Threading.Monitor.Exit(_list);
                }
                _index = (uint)index;
            }
            return;
        }

        public static uint MaxAtom()
        {
            // Highest index assigned so far; 0 when only the empty entry exists.
            return (uint)(_list.Count - 1);
        }

        public bool ToBoolean(IFormatProvider provider)
        {
            return ((IConvertible)ToString()).ToBoolean(provider);
        }

        public uint ToUInt32(IFormatProvider provider)
        {
            return ((IConvertible)ToString()).ToUInt32(provider);
        }

        public ulong ToUInt64(IFormatProvider provider)
        {
            return ((IConvertible)ToString()).ToUInt64(provider);
        }

        /// <summary>
        /// Returns one unmanaged copy of the text per index, allocated on first request and reused
        /// after that, so every caller for a symbol gets the same pointer.
        /// </summary>
        public PszPointer SysGetAtomName()
        {
            // The lock keeps two threads from creating the cache twice or adding the same index.
            lock (_list)
            {
                // will release memory at exit, use copy if needed beyond process lifetime
                if (_pszlist == null)
                {
                    _pszlist = new HybridDictionary();
                    // The exit handler is hooked only once, when the cache is created.
                    AppDomain.CurrentDomain.ProcessExit += new EventHandler(__ReleasePSZs);
                }
                object oPSZ;
                PszPointer result;
                oPSZ = _pszlist[_index];
                if (oPSZ == null)
                {
                    result = VulcanRTFuncs.Functions.StringAlloc(this.ToString());
                    _pszlist.Add(_index, result);
                }
                else
                {
                    result = (PszPointer)oPSZ;
                }
                return result;
            }
        }
    }
}
