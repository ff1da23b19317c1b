using System;
using Vulcan.Runtime;
using VulcanRTFuncs;

namespace Vulcan
{
    /// <summary>
    /// Equality, order, emptiness, text and the object conversions of the Usual type.
    /// </summary>
    public partial struct __Usual
    {
        /// <summary>
        /// Equality of two values as == sees it: numbers across INT, INT64 and FLOAT, strings exactly,
        /// symbols with symbols or strings, references by identity. NIL equals only NIL; other mixed
        /// types raise the operator's error.
        /// </summary>
        public bool UsualEquals(__Usual rhs, string cOperator)
        {
            var lType = this._usualType;
            var rType = rhs._usualType;
            if (lType == UsualType.NIL || rType == UsualType.NIL)
                return lType == rType || (lType == UsualType.OBJECT && this._value == null) || (rType == UsualType.OBJECT && rhs._value == null);
            if (this.IsNumeric && rhs.IsNumeric)
            {
                if (lType == UsualType.FLOAT || rType == UsualType.FLOAT)
                    return (double)this == (double)rhs;
                return (long)this == (long)rhs;
            }
            if ((lType == UsualType.STRING || lType == UsualType.SYMBOL) && (rType == UsualType.STRING || rType == UsualType.SYMBOL))
                return String.Equals(this.ToString(), rhs.ToString());
            if (lType != rType && !(lType == UsualType.OBJECT || rType == UsualType.OBJECT))
                throw Error.UsualBinaryOpError(cOperator, false, SR.GetString("ArgsIncompatible"), this, rhs);
            switch (lType)
            {
                case UsualType.DATE:
                    return this._valueNoGC.d.Value == rhs._valueNoGC.d.Value;
                case UsualType.LOGIC:
                    return this._valueNoGC.l == rhs._valueNoGC.l;
                case UsualType.PTR:
                    return this._valueNoGC.p == rhs._valueNoGC.p;
                default:
                    return Object.Equals(ToObject(this), ToObject(rhs));
            }
        }

        int IComparable.CompareTo(object o)
        {
            __Usual rhs = op_Implicit(o);
            if (this.UsualEquals(rhs, "CompareTo"))
                return 0;
            return this < rhs ? -1 : 1;
        }

        /// <summary>
        /// True for NIL, a string of blanks only, zero, an empty date, false, an empty array or
        /// symbol, and a null object or pointer.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                switch (_usualType)
                {
                    case UsualType.NIL:
                        return true;
                    case UsualType.INT:
                        return _valueNoGC.i == 0;
                    case UsualType.INT64:
                        return _valueNoGC.i64 == 0;
                    case UsualType.FLOAT:
                        return _valueNoGC.f.Value == 0.0;
                    case UsualType.DATE:
                        return _valueNoGC.d.IsEmpty;
                    case UsualType.LOGIC:
                        return !_valueNoGC.l;
                    case UsualType.STRING:
                        return ((string)_value).Trim(' ', '\t', '\r', '\n').Length == 0;
                    case UsualType.SYMBOL:
                        return _valueNoGC.s.IsEmpty;
                    case UsualType.ARRAY:
                        return _value == null || ((__Array)_value).IsEmpty;
                    case UsualType.PTR:
                        return _valueNoGC.p == IntPtr.Zero;
                    case UsualType.OBJECT:
                        return _value == null;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// The value as text: strings and symbols as they are, numbers, dates and logics as the
        /// runtime writes them.
        /// </summary>
        public override string ToString()
        {
            switch (_usualType)
            {
                case UsualType.NIL:
                    return "NIL";
                case UsualType.INT:
                    return _valueNoGC.i.ToString();
                case UsualType.INT64:
                    return _valueNoGC.i64.ToString();
                case UsualType.FLOAT:
                    return _valueNoGC.f.ToString();
                case UsualType.DATE:
                    return _valueNoGC.d.ToString();
                case UsualType.LOGIC:
                    return _valueNoGC.l ? ".T." : ".F.";
                case UsualType.SYMBOL:
                    return _valueNoGC.s.ToString();
                case UsualType.PTR:
                    return _valueNoGC.p.ToString();
                default:
                    return _value == null ? "NULL_OBJECT" : _value.ToString();
            }
        }

        public static implicit operator __Usual(Error e) => new __Usual((object)e);
        public static implicit operator __Usual(Type t) => new __Usual((object)t);
        public static implicit operator __Usual(_RDDLIST l) => new __Usual((object)l);
        public static implicit operator __Usual(object[] a) => new __Usual((object)a);
        public static explicit operator Error(__Usual u) => (Error)ToObject(u);
    }
}
