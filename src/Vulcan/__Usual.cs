/*
 * Implements a tagged variant value. The _usualType tag decides which payload is live: reference
 * payloads such as strings, arrays, codeblocks, objects and PSZ text sit in _value, while
 * integers, floats, dates, logics, pointers and symbols sit in _valueNoGC. Constructors and
 * implicit conversions sort incoming .NET values into a tag. The outgoing conversions and
 * IConvertible members read the payload back, map NIL to a neutral default and raise runtime
 * errors for other mismatches. Arithmetic, bitwise and comparison operators dispatch on the pair
 * of tags and promote mixed INT, INT64 and FLOAT operands. Because the fields are readonly, every
 * operator returns a new usual rather than changing its operand.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Diagnostics;
using System.Text;
using Vulcan.Internal;
using Vulcan.Runtime;
using VulcanRTFuncs;

namespace Vulcan
{
    /// <summary>
	/// The Usual type.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [DebuggerDisplay("{Value} ({_usualType})", Type = "USUAL")]
    public partial struct __Usual : IConvertible, IComparable
    {
        /// <summary>
        /// Delegates to the implicit double conversion below, so the provider is ignored. NIL gives
        /// 0, INT, INT64 and FLOAT are widened, and any other tag raises the REAL8 conversion
        /// error.
        /// </summary>
        public double ToDouble(IFormatProvider provider)
        {
            return (double)this;
        }

        /// <summary>
        /// Ignores the provider and returns the parameterless ToString result, so culture-specific
        /// formatting never applies through the IConvertible path.
        /// </summary>
        public string ToString(IFormatProvider provider)
        {
            return this.ToString();
        }

        /// <summary>
        /// True for the three tags the arithmetic operators accept as numbers. FLOAT is included
        /// here, unlike IsInteger, so code that must choose between integer and float arithmetic
        /// has to test IsFloat or IsInteger as well.
        /// </summary>
        internal bool IsNumeric
        {
            get => _usualType == UsualType.INT || _usualType == UsualType.FLOAT || _usualType == UsualType.INT64;
        }

        /// <summary>
        /// Integer pairs divide exactly when they can and fall back to float only when there is a
        /// remainder: 6 / 3 stays INT 2, while 7 / 2 has remainder 1 and becomes FLOAT 3.5. Any
        /// FLOAT operand forces float division. A left operand that is not numeric is reported with
        /// the flag true, and a bad right operand with false.
        /// </summary>
        public static __Usual operator /(__Usual leftOperand, __Usual rightOperand)
        {
            var leftOperandType = leftOperand.UsualType;
            var rightOperandType = rightOperand.UsualType;
            // These receive the remainder from Math.DivRem; only whether it is zero is used, to
            // decide between an integer and a float result.
            int iRemainder;
            long i64Remainder;
            __Usual uReturn;
            if (leftOperandType == UsualType.INT)
            {
                if (rightOperandType == UsualType.INT)
                {
                    // Math.DivRem throws DivideByZeroException when the divisor is 0, so integer
                    // division by zero raises that exception rather than producing a float result.
                    int i = System.Math.DivRem(leftOperand._valueNoGC.i, rightOperand._valueNoGC.i, out iRemainder);
                    // A zero remainder keeps the integer tag. Otherwise the same operands are
                    // divided again as floats, because the truncated quotient in i would lose the
                    // fraction.
                    if (iRemainder == 0)
                        uReturn = i;
                    else
                        uReturn = (__Usual)((__VOFloat)leftOperand._valueNoGC.i / (__VOFloat)rightOperand._valueNoGC.i);
                }
                else if (rightOperandType == UsualType.INT64)
                {
                    // An INT dividend with an INT64 divisor uses the long overload of DivRem, so
                    // an exact result is tagged INT64 even when it would fit in an int: 10 / 5L
                    // gives INT64 2.
                    long i64 = System.Math.DivRem(leftOperand._valueNoGC.i, rightOperand._valueNoGC.i64, out i64Remainder);
                    if (i64Remainder == 0)
                        uReturn = i64;
                    else
                        uReturn = (__Usual)((__VOFloat)leftOperand._valueNoGC.i / (__VOFloat)rightOperand._valueNoGC.i64);
                }
                else if (rightOperandType == UsualType.FLOAT)
                    uReturn = (__Usual)((__VOFloat)leftOperand._valueNoGC.i / (__VOFloat)rightOperand._valueNoGC.f);
                else
                    throw Error.UsualBinaryOpError("/", false, SR.GetString("ArgNotNumeric"), leftOperand, rightOperand);
            }
            else if (leftOperandType == UsualType.INT64)
            {
                if (rightOperandType == UsualType.INT)
                {
                    // Mirror of the INT/INT64 case: the int divisor widens to long, and an exact
                    // quotient comes back as INT64.
                    long i64 = System.Math.DivRem(leftOperand._valueNoGC.i64, rightOperand._valueNoGC.i, out i64Remainder);
                    if (i64Remainder == 0)
                        uReturn = i64;
                    else
                        uReturn = (__Usual)((__VOFloat)leftOperand._valueNoGC.i64 / (__VOFloat)rightOperand._valueNoGC.i);
                }
                else if (rightOperandType == UsualType.INT64)
                {
                    // Both operands are 64-bit. A nonzero remainder sends the pair through float
                    // division, so 9L / 4L yields FLOAT 2.25.
                    long i64 = System.Math.DivRem(leftOperand._valueNoGC.i64, rightOperand._valueNoGC.i64, out i64Remainder);
                    if (i64Remainder == 0)
                        uReturn = i64;
                    else
                        uReturn = (__Usual)((__VOFloat)leftOperand._valueNoGC.i64 / (__VOFloat)rightOperand._valueNoGC.i64);
                }
                else if (rightOperandType == UsualType.FLOAT)
                    uReturn = (__Usual)((__VOFloat)leftOperand._valueNoGC.i64 / (__VOFloat)rightOperand._valueNoGC.f);
                else
                    throw Error.UsualBinaryOpError("/", false, SR.GetString("ArgNotNumeric"), leftOperand, rightOperand);
            }
            else if (leftOperandType == UsualType.FLOAT)
            {
                // With a FLOAT dividend no exactness check is made. The divisor is converted to
                // the float type, and that type's division operator alone decides the result,
                // including how a zero divisor is handled.
                if (rightOperandType == UsualType.INT)
                    uReturn = (__Usual)(leftOperand._valueNoGC.f / (__VOFloat)rightOperand._valueNoGC.i);
                else if (rightOperandType == UsualType.INT64)
                    uReturn = (__Usual)(leftOperand._valueNoGC.f / (__VOFloat)rightOperand._valueNoGC.i64);
                else if ((rightOperandType == UsualType.FLOAT))
                    uReturn = (__Usual)(leftOperand._valueNoGC.f / rightOperand._valueNoGC.f);
                else
                    throw Error.UsualBinaryOpError("/", false, SR.GetString("ArgNotNumeric"), leftOperand, rightOperand);
            }
            else
                throw Error.UsualBinaryOpError("/", true, SR.GetString("InvalidArgType"), leftOperand, rightOperand);
            return uReturn;
        }

        /// <summary>
        /// Only the PTR tag counts. A PSZ usual is not a pointer here, because its text payload
        /// lives in _value.
        /// </summary>
        internal bool IsPtr
        {
            get => _usualType == UsualType.PTR;
        }

        /// <summary>
        /// True only for the FLOAT tag; INT and INT64 values report false even though they could be
        /// converted to float.
        /// </summary>
        internal bool IsFloat
        {
            get => _usualType == UsualType.FLOAT;
        }

        #region IconvertibleMembers

        /// <summary>
        /// Goes through the implicit float operator. It accepts FLOAT, INT, INT64 and NIL (as 0)
        /// but rejects LOGIC, unlike the integer conversions.
        /// </summary>
        public float ToSingle(IFormatProvider provider)
        {
            return (float)this;
        }

        /// <summary>
        /// Goes through the implicit byte operator, so VO11 rounding and the BYTE overflow error
        /// apply, and the provider is ignored.
        /// </summary>
        public byte ToByte(IFormatProvider provider)
        {
            return (Byte)this;
        }

        /// <summary>
        /// Uses the implicit sbyte operator. Unlike the byte, short, int and long conversions, it
        /// never consults the VO11 option, so a FLOAT is always converted with the float type's own
        /// cast.
        /// </summary>
        public SByte ToSByte(IFormatProvider provider)
        {
            return (SByte)this;
        }

        /// <summary>
        /// Numbers compare across INT, INT64 and FLOAT by promoting the narrower side. Strings
        /// compare through __StringCompare, and symbols and dates through their own operators. Both
        /// tags must belong to the same family, so INT &gt; DATE or STRING &gt; SYMBOL raises an
        /// error, and NIL is accepted on neither side.
        /// </summary>
        public static bool operator >(__Usual leftOperand, __Usual rightOperand)
        {
            bool lReturn;
            var leftOperandType = leftOperand.UsualType;
            var rightOperandType = rightOperand.UsualType;
            // The outer branch picks the left tag and the inner branch the right one. The flag
            // passed to UsualBinaryOpError is true where the left tag is rejected and false where
            // the right tag is rejected.
            if (leftOperandType == UsualType.INT)
                if (rightOperandType == UsualType.INT)
                    lReturn = leftOperand._valueNoGC.i > rightOperand._valueNoGC.i;
                else if (rightOperandType == UsualType.INT64)
                    lReturn = leftOperand._valueNoGC.i > rightOperand._valueNoGC.i64;
                else if (rightOperandType == UsualType.FLOAT)
                    lReturn = ((__VOFloat)leftOperand._valueNoGC.i) > rightOperand._valueNoGC.f;
                else
                    throw Error.UsualBinaryOpError(">", false, SR.GetString("ArgNotNumeric"), leftOperand, rightOperand);
            else if (leftOperandType == UsualType.INT64)
                if (rightOperandType == UsualType.INT)
                    lReturn = leftOperand._valueNoGC.i64 > rightOperand._valueNoGC.i;
                else if (rightOperandType == UsualType.INT64)
                    lReturn = leftOperand._valueNoGC.i64 > rightOperand._valueNoGC.i64;
                else if (rightOperandType == UsualType.FLOAT)
                    lReturn = ((__VOFloat)leftOperand._valueNoGC.i64) > rightOperand._valueNoGC.f;
                else
                    throw Error.UsualBinaryOpError(">", false, SR.GetString("ArgNotNumeric"), leftOperand, rightOperand);
            else if (leftOperandType == UsualType.FLOAT)
                if (rightOperandType == UsualType.INT)
                    lReturn = leftOperand._valueNoGC.f > ((__VOFloat)rightOperand._valueNoGC.i);
                else if (rightOperandType == UsualType.INT64)
                    lReturn = leftOperand._valueNoGC.f > ((__VOFloat)rightOperand._valueNoGC.i64);
                else if (rightOperandType == UsualType.FLOAT)
                    lReturn = leftOperand._valueNoGC.f > rightOperand._valueNoGC.f;
                else
                    throw Error.UsualBinaryOpError(">", false, SR.GetString("ArgNotNumeric"), leftOperand, rightOperand);
            else if (leftOperandType == UsualType.STRING)
                if (rightOperandType == UsualType.STRING)
                    lReturn = Functions.__StringCompare(((string)leftOperand._value), ((string)rightOperand._value)) > 0;
                else
                    throw Error.UsualBinaryOpError(">", false, SR.GetString("ArgNotString"), leftOperand, rightOperand);
            else if (leftOperandType == UsualType.SYMBOL)
                if (rightOperandType == UsualType.SYMBOL)
                    lReturn = leftOperand._valueNoGC.s > rightOperand._valueNoGC.s;
                else
                    throw Error.UsualBinaryOpError(">", false, SR.GetString("ArgNotString"), leftOperand, rightOperand);
            else if (leftOperandType == UsualType.DATE)
                if (rightOperandType == UsualType.DATE)
                    lReturn = leftOperand._valueNoGC.d > rightOperand._valueNoGC.d;
                else
                    throw Error.UsualBinaryOpError(">", false, SR.GetString("ArgNotDate"), leftOperand, rightOperand);
            else
                throw Error.UsualBinaryOpError(">", true, SR.GetString("InvalidArgType"), leftOperand, rightOperand);
            return lReturn;
        }

        /// <summary>
        /// VO approved equality for binary string only
        /// </summary>
        /// <param name="uL"></param>
        /// <param name="uR"></param>
        /// <returns></returns>
        static public bool __InexactEquals(__Usual uL, __Usual uR)
        {
            // Two STRING operands are compared with __StringEquals. Every other pairing, including
            // STRING with NIL or SYMBOL, goes to UsualEquals, which receives "=" as the operator
            // name.
            bool lReturn;
            if ((uL.UsualType == UsualType.STRING) && (uR.UsualType == UsualType.STRING))
            {
                lReturn = Functions.__StringEquals((string)uL._value, (string)uR._value);
            }
            else
            {
                lReturn = uL.UsualEquals(uR,"=");
            }

            return lReturn;
        }
        /// <summary>
        /// VO approved equality for binary string only.   .
        /// </summary>
        /// <param name="ul"></param>
        /// <param name="uR"></param>
        /// <returns></returns>
        static public bool __InexactEquals(__Usual ul, string uR)
        {
            // This overload takes a plain string on the right and requires the usual to hold a
            // STRING. A NIL or SYMBOL usual is not converted; it raises an ArgsIncompatible error
            // with the left-side flag set.
            bool lReturn;
            if ((ul.UsualType == UsualType.STRING))
            {
                // The usual is read through the implicit string conversion, which for a STRING tag
                // returns its ToString text.
                lReturn = Functions.__StringEquals(((string)ul), uR  );
            }
            else
            {
                throw Error.UsualBinaryOpError("=", true, SR.GetString("ArgsIncompatible"), ul, uR);
            }

            return lReturn;
        }


        /// <summary>
        /// A plain static method that Equals and Clone call directly. A boxed __Usual is unboxed
        /// as-is, and null becomes an OBJECT usual with a null payload, which IsNil treats as nil.
        /// Any other value is classified by the object constructor.
        /// </summary>
        public static __Usual op_Implicit(object v)
        {
            __Usual uReturn;
            // Null is routed to the private (object, bool) constructor. Passing it to the public
            // object constructor instead would produce a PTR usual holding IntPtr.Zero rather than
            // a nil OBJECT.
            if ((v != null) && (v.GetType() == typeof(__Usual)))
                uReturn = (__Usual)v;
            else if (v == null)
                uReturn = new __Usual(v, true);
            else
                uReturn = new __Usual(v);
            return uReturn;
        }
        /// <summary>
        /// sbyte, byte, short and ushort all fit in an int, so these four conversions always
        /// produce the INT tag. No integer narrower than 32 bits is stored separately.
        /// </summary>
        public static implicit operator __Usual(sbyte i)
        {
            return new __Usual((int)i);
        }
        public static implicit operator __Usual(byte i)
        {
            return new __Usual((int)i);
        }
        public static implicit operator __Usual(short i)
        {
            return new __Usual((int)i);
        }
        public static implicit operator __Usual(ushort i)
        {
            return new __Usual((int)i);
        }
        public static implicit operator __Usual(int i)
        {
            return new __Usual(i);
        }
        /// <summary>
        /// A uint that fits in int stays INT. Larger values such as 3000000000 are stored as FLOAT,
        /// because INT is a signed 32-bit slot and this conversion does not use INT64.
        /// </summary>
        public static implicit operator __Usual(uint v)
        {
            return v > int.MaxValue ? new __Usual((__VOFloat)v) : new __Usual((int)v);
        }
        /// <summary>
        /// Always INT64, even for a long that would fit in an int, so 5L stays INT64 and later
        /// arithmetic with it yields INT64.
        /// </summary>
        public static implicit operator __Usual(long i64)
        {
            return new __Usual(i64);
        }
        /// <summary>
        /// Both float and double are stored through the float type's conversion, so there is no
        /// separate single-precision tag.
        /// </summary>
        public static implicit operator __Usual(float v)
        {
            return new __Usual((__VOFloat)v);
        }
        public static implicit operator __Usual(double v)
        {
            return new __Usual((__VOFloat)v);
        }
        public static implicit operator __Usual(__VOFloat f)
        {
            return new __Usual(f);
        }
        public static implicit operator __Usual(bool l)
        {
            return new __Usual(l);
        }
        public static implicit operator __Usual(__VODate dt)
        {
            return new __Usual(dt);
        }
        /// <summary>
        /// The DateTime is turned into the runtime date type by the explicit cast in the private
        /// DateTime constructor.
        /// </summary>
        public static implicit operator __Usual(DateTime dt)
        {
            return new __Usual(dt);
        }
        /// <summary>
        /// A null string still gets the STRING tag, with a null payload. IsNil does not report it
        /// as nil, because only ARRAY and OBJECT tags are checked for a null payload.
        /// </summary>
        public static implicit operator __Usual(string s)
        {
            return new __Usual(s);
        }
        /// <summary>
        /// A null array produces an ARRAY usual with a null payload, which IsNil reports as nil.
        /// </summary>
        public static implicit operator __Usual(__Array a)
        {
            return new __Usual(a);
        }
        /// <summary>
        /// A null codeblock becomes an OBJECT usual with a null payload rather than a CODEBLOCK, so
        /// IsCodeBlock is false for it and IsNil is true.
        /// </summary>
        public static implicit operator __Usual(Codeblock cb)
        {
            return new __Usual(cb);
        }
        /// <summary>
        /// The raw pointer is wrapped in an IntPtr. A null pointer therefore yields a PTR usual
        /// holding IntPtr.Zero, which ToObject later reports as null.
        /// </summary>
        public static unsafe implicit operator __Usual(void* i)
        {
            return new __Usual((IntPtr)i);
        }
        public static implicit operator __Usual(IntPtr i)
        {
            return new __Usual(i);
        }
        public static implicit operator __Usual(__Symbol s)
        {
            return new __Usual(s);
        }
        /// <summary>
        /// Copies the native text into a managed STRING usual via Psz2String. Psz2Usual, by
        /// contrast, builds a PSZ-tagged usual.
        /// </summary>
        public static implicit operator __Usual(PszPointer v)
        {
            return new __Usual(Functions.Psz2String(v));
        }



        /// <summary>
        /// conversion to byte
        /// </summary>
        /// <param name="u"></param>
        public static implicit operator byte(__Usual u)
        {
            // FLOAT honours the VO11 runtime option. With it set, Convert.ToByte rounds to the
            // nearest integer, ties to even, so 2.5 gives 2 and 3.5 gives 4, and values outside
            // 0..255 throw OverflowException. Without it, the float type's byte cast is used.
            // LOGIC maps to 1 or 0, NIL to 0, and other tags raise a BYTE conversion error.
            byte lReturn;
            try
            {
                if ((u._usualType == UsualType.FLOAT))
                    lReturn = Runtime.State.CompilerOptionVO11 ? Convert.ToByte((double)u._valueNoGC.f) : (byte)u._valueNoGC.f;  // VO ignores the decimal part
                else if ((u._usualType == UsualType.INT))
                    lReturn = (byte)u._valueNoGC.i;
                else if (u._usualType == UsualType.INT64)
                    lReturn = (byte)u._valueNoGC.i64;
                else if ((u._usualType == UsualType.LOGIC))
                    lReturn = (u._valueNoGC.l) ? (byte)1 : (byte)0;
                else if (u._usualType == UsualType.NIL)
                    lReturn = 0;
                else
                    throw Error.UsualConversionError("BYTE", typeof(Byte), u);
            }
            catch (OverflowException ex)
            {
                // Any OverflowException raised inside the try is turned into the runtime's
                // overflow error. That error is passed through ToObject and rethrown directly when
                // it is an Exception, or wrapped in VulcanWrappedException otherwise, so the
                // caller always receives an exception.
                object e = ToObject(Error.UsualOverflowError(ex, "BYTE", typeof(Byte), u));
                throw e as Exception ?? new VulcanWrappedException(e);
            }
            return lReturn;
        }
        /// <summary>
        /// conversion to sbyte
        /// </summary>
        /// <param name="u"></param>
        public static implicit operator sbyte(__Usual u)
        {
            // The FLOAT branch never consults VO11 here; the float type's sbyte cast is always
            // used. LOGIC gives 1 or 0 and NIL gives 0.
            SByte lReturn;
            try
            {
                if ((u._usualType == UsualType.FLOAT))
                    lReturn = (sbyte)u._valueNoGC.f; // VO ignores the decimal part
                else if ((u._usualType == UsualType.INT))
                    lReturn = (sbyte)u._valueNoGC.i;
                else if (u._usualType == UsualType.INT64)
                    lReturn = (SByte)u._valueNoGC.i64;
                else if ((u._usualType == UsualType.LOGIC))
                    lReturn = (u._valueNoGC.l) ? (sbyte)1 : (sbyte)0;
                else if (u._usualType == UsualType.NIL)
                    lReturn = 0;
                else
                    throw Error.UsualConversionError("SBYTE", typeof(SByte), u);
            }
            catch (OverflowException ex)
            {
                object e = ToObject(Error.UsualOverflowError(ex, "SBYTE", typeof(SByte), u));
                throw e as Exception ?? new VulcanWrappedException(e);
            }
            return lReturn;
        }
        /// <summary>
        /// conversion to short
        /// </summary>
        /// <param name="u"></param>
        public static implicit operator short(__Usual u)
        {
            // Follows the same rules as the byte conversion, using Convert.ToInt16 under VO11. For
            // example, 32767.5 rounds to 32768, which throws OverflowException, and the catch
            // reports that as a SHORT overflow error.
            short lReturn;
            try
            {
                if ((u._usualType == UsualType.FLOAT))
                    lReturn = Runtime.State.CompilerOptionVO11 ? Convert.ToInt16((double)u._valueNoGC.f) : (short)u._valueNoGC.f;  // VO ignores the decimal part
                else if ((u._usualType == UsualType.INT))
                    lReturn = (short)u._valueNoGC.i;
                else if (u._usualType == UsualType.INT64)
                    lReturn = (short)u._valueNoGC.i64;
                else if ((u._usualType == UsualType.LOGIC))
                    lReturn = (u._valueNoGC.l) ? (short)1 : (short)0;
                else if (u._usualType == UsualType.NIL)
                    lReturn = 0;
                else
                    throw Error.UsualConversionError("SHORT", typeof(short), u);
            }
            catch (OverflowException ex)
            {
                object e = ToObject(Error.UsualOverflowError(ex, "SHORT", typeof(short), u));
                throw e as Exception ?? new VulcanWrappedException(e);
            }
            return lReturn;
        }
        /// <summary>
        /// conversion to ushort
        /// </summary>
        /// <param name="u"></param>
        public static implicit operator ushort(__Usual u)
        {
            // FLOAT uses the float type's ushort cast whatever VO11 says. The conversion and
            // overflow errors name the type WORD.
            UInt16 lReturn;
            try
            {
                if ((u._usualType == UsualType.FLOAT))
                    lReturn = (ushort)u._valueNoGC.f; // VO ignores the decimal part
                else if ((u._usualType == UsualType.INT))
                    lReturn = (ushort)u._valueNoGC.i;
                else if (u._usualType == UsualType.INT64)
                    lReturn = (ushort)u._valueNoGC.i64;
                else if ((u._usualType == UsualType.LOGIC))
                    lReturn = (u._valueNoGC.l) ? (ushort)1 : (ushort)0;
                else if (u._usualType == UsualType.NIL)
                    lReturn = 0;
                else
                    throw Error.UsualConversionError("WORD", typeof(UInt16), u);
            }
            catch (OverflowException ex)
            {
                object e = ToObject(Error.UsualOverflowError(ex, "WORD", typeof(UInt16), u));
                throw e as Exception ?? new VulcanWrappedException(e);
            }
            return lReturn;
        }
        /// <summary>
        /// Conversion to int
        /// </summary>
        /// <param name="u"></param>
        public static implicit operator int(__Usual u)
        {
            // Also accepts PTR. IntPtr.ToInt32 throws OverflowException in a 64-bit process when
            // the address does not fit in 32 bits, and the catch reports that as an INT overflow.
            // Under VO11 a FLOAT is rounded with Convert.ToInt32, so 1.5 gives 2 and 2.5 gives 2;
            // otherwise the float type's int cast is used.
            Int32 lReturn;
            try
            {
                if ((u._usualType == UsualType.FLOAT))
                    lReturn = Runtime.State.CompilerOptionVO11 ? Convert.ToInt32((double)u._valueNoGC.f) : (int)u._valueNoGC.f;  // VO ignores the decimal part
                else if (u._usualType == UsualType.INT)
                    lReturn = u._valueNoGC.i;
                else if (u._usualType == UsualType.INT64)
                    lReturn = (int)u._valueNoGC.i64;
                else if (u._usualType == UsualType.LOGIC)
                    lReturn = u._valueNoGC.l ? 1 : 0;
                else if (u._usualType == UsualType.PTR)
                    lReturn = u._valueNoGC.p.ToInt32();
                else if (u._usualType == UsualType.NIL)
                    lReturn = 0;
                else
                    throw Error.UsualConversionError("INT", typeof(int), u);
            }
            catch (OverflowException ex)
            {
                object e = ToObject(Error.UsualOverflowError(ex, "INT", typeof(int), u));
                throw e as Exception ?? new VulcanWrappedException(e);
            }
            return lReturn;
        }

        /// <summary>
        /// conversion to uint
        /// </summary>
        /// <param name="u"></param>
        public static implicit operator uint(__Usual u)
        {
            // Like the int conversion, it accepts PTR and reads the address with ToInt32 before
            // casting to uint. FLOAT ignores VO11, and errors name the type DWORD.
            UInt32 lReturn;
            try
            {
                if ((u._usualType == UsualType.FLOAT))
                    lReturn = (uint)u._valueNoGC.f; // VO ignores the decimal part
                else if ((u._usualType == UsualType.INT))
                    lReturn = (uint)u._valueNoGC.i;
                else if (u._usualType == UsualType.INT64)
                    lReturn = (uint)u._valueNoGC.i64;
                else if ((u._usualType == UsualType.LOGIC))
                    lReturn = (u._valueNoGC.l) ? (uint)1 : (uint)0;
                else if (u._usualType == UsualType.PTR)
                    lReturn = (uint)u._valueNoGC.p.ToInt32();
                else if (u._usualType == UsualType.NIL)
                    lReturn = 0;
                else
                    throw Error.UsualConversionError("DWORD", typeof(UInt32), u);
            }
            catch (OverflowException ex)
            {
                object e = ToObject(Error.UsualOverflowError(ex, "DWORD", typeof(UInt32), u));
                throw e as Exception ?? new VulcanWrappedException(e);
            }
            return lReturn;
        }
        /// <summary>
        /// conversion to int64
        /// </summary>
        /// <param name="u"></param>
        public static implicit operator long(__Usual u)
        {
            // INT widens to long without loss. Under VO11, Convert.ToInt64 rounds FLOAT values to
            // nearest, ties to even. PTR is not accepted here, unlike in the int and uint
            // conversions.
            Int64 lReturn;
            try
            {
                if ((u._usualType == UsualType.FLOAT))
                    lReturn = Runtime.State.CompilerOptionVO11 ? Convert.ToInt64((double)u._valueNoGC.f) : (long)u._valueNoGC.f;  // VO ignores the decimal part
                else if (u._usualType == UsualType.INT)
                    lReturn = u._valueNoGC.i;
                else if (u._usualType == UsualType.INT64)
                    lReturn = u._valueNoGC.i64;
                else if (u._usualType == UsualType.LOGIC)
                    lReturn = u._valueNoGC.l ? 1L : 0L;
                else if (u._usualType == UsualType.NIL)
                    lReturn = 0;
                else
                    throw Error.UsualConversionError("INT64", typeof(Int64), u);
            }
            catch (OverflowException ex)
            {
                object e = ToObject(Error.UsualOverflowError(ex, "INT64", typeof(Int64), u));
                throw e as Exception ?? new VulcanWrappedException(e);
            }
            return lReturn;
        }
        /// <summary>
        /// conversion to uint64
        /// </summary>
        /// <param name="u"></param>
        public static implicit operator ulong(__Usual u)
        {
            // INT is cast through uint before widening, so its 32 bits are read as an unsigned
            // value, while INT64 is cast straight to ulong. FLOAT ignores VO11.
            UInt64 lReturn;
            try
            {
                if ((u._usualType == UsualType.FLOAT))
                    lReturn = (ulong)u._valueNoGC.f; // VO ignores the decimal part
                else if ((u._usualType == UsualType.INT))
                    lReturn = (uint)u._valueNoGC.i;
                else if (u._usualType == UsualType.INT64)
                    lReturn = (ulong)u._valueNoGC.i64;
                else if ((u._usualType == UsualType.LOGIC))
                    lReturn = (u._valueNoGC.l) ? 1ul : 0ul;
                else if (u._usualType == UsualType.NIL)
                    lReturn = 0ul;
                else
                    throw Error.UsualConversionError("UINT64", typeof(UInt64), u);
            }
            catch (OverflowException ex)
            {
                object e = ToObject(Error.UsualOverflowError(ex, "UINT64", typeof(UInt64), u));
                throw e as Exception ?? new VulcanWrappedException(e);
            }
            return lReturn;
        }
        /// <summary>
        /// conversion to float
        /// </summary>
        /// <param name="u"></param>
        public static implicit operator float(__Usual u)
        {
            // Only numeric tags and NIL convert; LOGIC is rejected with a REAL4 error. INT and
            // INT64 use C#'s implicit widening to float, which loses precision above 2^24:
            // 16777217 becomes 16777216.
            Single lReturn;
            try
            {
                if ((u._usualType == UsualType.FLOAT))
                    lReturn = (float)u._valueNoGC.f;
                else if ((u._usualType == UsualType.INT))
                    lReturn = u._valueNoGC.i;
                else if (u._usualType == UsualType.INT64)
                    lReturn = u._valueNoGC.i64;
                else if (u._usualType == UsualType.NIL)
                    lReturn = 0;
                else
                    throw Error.UsualConversionError("REAL4", typeof(Single), u);
            }
            catch (OverflowException ex)
            {
                object e = ToObject(Error.UsualOverflowError(ex, "REAL4", typeof(Single), u));
                throw e as Exception ?? new VulcanWrappedException(e);
            }
            return lReturn;
        }
        /// <summary>
        /// conversion to double
        /// </summary>
        /// <param name="u"></param>
        public static implicit operator double(__Usual u)
        {
            // Accepts the same tags as the float conversion. INT64 values above 2^53 lose
            // precision when widened, so 9007199254740993 becomes 9007199254740992.
            double dReturn;
            try
            {
                if ((u._usualType == UsualType.FLOAT))
                    dReturn = (double)u._valueNoGC.f;
                else if ((u._usualType == UsualType.INT))
                    dReturn = u._valueNoGC.i;
                else if (u._usualType == UsualType.INT64)
                    dReturn = u._valueNoGC.i64;
                else if (u._usualType == UsualType.NIL)
                    dReturn = 0;
                else
                    throw Error.UsualConversionError("REAL8", typeof(double), u);
            }
            catch (OverflowException ex)
            {
                object e = ToObject(Error.UsualOverflowError(ex, "REAL8", typeof(double), u));
                throw e as Exception ?? new VulcanWrappedException(e);
            }
            return dReturn;
        }
        /// <summary>
        /// Conversion to float
        /// </summary>
        /// <param name="u"></param>
        public static implicit operator __VOFloat(__Usual u)
        {
            // NIL yields a float built from the constructor arguments (0, 0, 1) instead of
            // throwing. The integer tags are converted with the float type's explicit casts.
            __VOFloat lReturn;
            try
            {
                if ((u._usualType == UsualType.FLOAT))
                    lReturn = u._valueNoGC.f;
                else if (u._usualType == UsualType.INT)
                    lReturn = (__VOFloat)u._valueNoGC.i;
                else if (u._usualType == UsualType.INT64)
                    lReturn = (__VOFloat)u._valueNoGC.i64;
                else if (u._usualType == UsualType.NIL)
                    lReturn = new __VOFloat(0, 0, 1);
                else
                    throw Error.UsualConversionError("FLOAT", typeof(__VOFloat), u);
            }
            catch (OverflowException ex)
            {
                object e = ToObject(Error.UsualOverflowError(ex, "FLOAT", typeof(__VOFloat), u));
                throw e as Exception ?? new VulcanWrappedException(e);
            }
            return lReturn;
        }
        /// <summary>
        /// Conversion to date
        /// </summary>
        /// <param name="u"></param>
        public static implicit operator __VODate(__Usual u)
        {
            // NIL becomes the date built from 0. Every tag other than DATE and NIL raises a DATE
            // conversion error, so strings are not parsed into dates here.
            if (u._usualType == UsualType.NIL)
                return new __VODate(0);
            else if (!u.IsDate)
                throw Error.UsualConversionError("DATE", typeof(__VODate), u);
            else
                return u._valueNoGC.d;
        }
        /// <summary>
        /// conversion to bool
        /// </summary>
        /// <param name="u"></param>
        public static implicit operator bool(__Usual u)
        {
            // INT and INT64 count as true when nonzero, so -1 and 5 both give true, and NIL gives
            // false. FLOAT is not accepted and raises a LOGIC error.
            if ((u._usualType == UsualType.LOGIC))
                return u._valueNoGC.l;
            else if (u._usualType == UsualType.INT)
                return u._valueNoGC.i != 0;
            else if (u._usualType == UsualType.INT64)
                return u._valueNoGC.i64 != 0;
            else if (u._usualType == UsualType.NIL)
                return false;
            else
                throw Error.UsualConversionError("LOGIC", typeof(Boolean), u);
        }
        /// <summary>
        /// conversion to string
        /// </summary>
        /// <param name="u"></param>
        public static implicit operator string(__Usual u)
        {
            // NIL gives an empty string rather than null. STRING and SYMBOL both go through
            // ToString, and any other tag, numbers included, raises a STRING conversion error
            // instead of being formatted.
            if (u._usualType == UsualType.NIL)
                return "";
            else if (!u.IsString && !u.IsSymbol)
                throw Error.UsualConversionError("STRING", typeof(string), u);
            else
                return u.ToString();
        }
        /// <summary>
        /// conversion to symbol
        /// </summary>
        /// <param name="u"></param>
        public static implicit operator __Symbol(__Usual u)
        {
            // NIL gives a symbol built from a null string. When ImplicitSymbolUppercase is set, a
            // STRING goes through the explicit string-to-__Symbol conversion. SYMBOL values, and
            // strings when the flag is off, are rebuilt from ToString with the __Symbol
            // constructor.
            if (u._usualType == UsualType.NIL)
                return new __Symbol((string)null);
            else if (!u.IsString && !u.IsSymbol)
                throw Error.UsualConversionError("SYMBOL", typeof(__Symbol), u);
            else if (u.IsString && VulcanRTFuncs.Functions.ImplicitSymbolUppercase)
                return (__Symbol)u.ToString();
            
            return new __Symbol(u.ToString());
        }
        /// <summary>
        /// conversion to array
        /// </summary>
        /// <param name="u"></param>
        public static implicit operator __Array(__Usual u)
        {
            // Uses IsNil, so NIL, an ARRAY with a null payload and an OBJECT with a null payload
            // all return null. A non-null OBJECT raises an ARRAY conversion error.
            if (u.IsNil)
                return null;
            else if (!u.IsArray)
                throw Error.UsualConversionError("ARRAY", typeof(__Array), u);
            else
                return (__Array)u._value;
        }

        /// <summary>
        /// conversion to Codeblock
        /// </summary>
        /// <param name="u"></param>
        public static implicit operator Codeblock(__Usual u)
        {
            // Returns the payload for CODEBLOCK. NIL, and an OBJECT with a null payload (which is
            // how a null codeblock is stored), both give null. Everything else raises a CODEBLOCK
            // error.
            Codeblock cbReturn;
            if (u.IsCodeBlock)
                cbReturn = (Codeblock)u._value;
            else if (u.IsObject && u._value == null)
                cbReturn = null;
            else if (u._usualType == UsualType.NIL)
                cbReturn = null;
            else
                throw Error.UsualConversionError("CODEBLOCK", typeof(Codeblock), u);
            return cbReturn;
        }
        /// <summary>
        /// conversion to void pointer.
        /// Down casting. IntPtr ain't null, but void* can be.
        /// </summary>
        /// <param name="u"></param>
        public static unsafe implicit operator void* (__Usual u)
        {
            // PTR, INT and INT64 all yield pointers, with an integer taken as an address through
            // IntPtr, and NIL gives a null pointer. In a 32-bit process, new IntPtr(long) throws
            // OverflowException for values outside the int range, and that exception propagates as
            // it is.
            void* pReturn;
            if (u._usualType == UsualType.PTR)
                pReturn = u._valueNoGC.p.ToPointer();
            else if (u._usualType == UsualType.INT)
                pReturn = new IntPtr(u._valueNoGC.i).ToPointer();
            else if (u._usualType == UsualType.INT64)
                pReturn = new IntPtr(u._valueNoGC.i64).ToPointer();
            else if (u._usualType == UsualType.NIL)
                pReturn = default;
            else
                throw Error.UsualConversionError("PTR", typeof(void*), u);
            return pReturn;
        }
        /// <summary>
        /// conversion to psz
        /// </summary>
        /// <param name="u"></param>
        public static unsafe implicit operator PszPointer(__Usual u)
        {
            // A PTR is wrapped as an existing native string address, and a STRING is handed to
            // PszPointer's string constructor; NIL uses that same constructor with null. Other
            // tags report the PTR conversion error with the void* type.
            if (u.IsPtr)
                return new PszPointer(u._valueNoGC.p);
            else if (u.IsString)
                return new PszPointer((String)u._value);
            else if (u._usualType == UsualType.NIL)
                return new PszPointer((string)null);
            else
                throw Error.UsualConversionError("PTR", typeof(void*), u);
        }
        /// <summary>
        /// conversion to Pointer
        /// </summary>
        /// <param name="u"></param>
        public static implicit operator IntPtr(__Usual u)
        {
            // Narrower than the void* conversion: only PTR and NIL (IntPtr.Zero) are accepted. An
            // INT holding an address must go through the void* conversion instead.
            if (u._usualType == UsualType.NIL)
                return IntPtr.Zero;
            else if (!u.IsPtr)
                throw Error.UsualConversionError("PTR", typeof(IntPtr), u);
            else
                return u._valueNoGC.p;
        }

        /// <summary>
        /// Returns a new usual one higher and leaves the operand unchanged. INT stays INT and INT64
        /// stays INT64, FLOAT adds a float built from 1.0, and DATE moves one step through the date
        /// type's addition. Any other tag raises a unary error.
        /// </summary>
        public static __Usual operator ++(__Usual u)
        {
            var uType = u.UsualType;
            __Usual uReturn;
            if (uType == UsualType.INT)
                uReturn = (__Usual)(u._valueNoGC.i + 1);
            else if (uType == UsualType.INT64)
                uReturn = (__Usual)(u._valueNoGC.i64 + 1);
            else if (uType == UsualType.FLOAT)
                uReturn = (__Usual)(u._valueNoGC.f + new __VOFloat(1.0, 0, 0));
            else if (uType == UsualType.DATE)
                uReturn = (__Usual)(u._valueNoGC.d + 1);
            else
                throw Error.UsualUnaryOpError("++", u);
            return uReturn;
        }


        // =========================================================================
        //    Type Properties, Methods and Implicit Operators 
        // =========================================================================
        internal bool IsArray
        {
            get => _usualType == UsualType.ARRAY;
        }
        internal bool IsInt64
        {
            get => _usualType == UsualType.INT64;
        }
        internal bool IsObject
        {
            // Also true for the null OBJECT usuals that stand for a null object or null codeblock,
            // which IsNil additionally reports as nil.
            get => _usualType == UsualType.OBJECT;
        }


        /// <summary>
        /// Pointer targets accept PTR, INT and INT64 and return a boxed IntPtr; other tags throw
        /// InvalidCastException. For any other target, the payload from ToObject is returned when
        /// the target type can hold it, such as an INT requested as int or object. Otherwise the
        /// payload's own IConvertible.ToType does the work, so an INT requested as long goes
        /// through Int32's conversion.
        /// </summary>
        public object ToType(Type conversionType, IFormatProvider provider)
        {
            if (conversionType.IsPointer)
            {
                if (_usualType == UsualType.PTR)
                    return _valueNoGC.p;
                if (_usualType == UsualType.INT)
                    return (IntPtr)_valueNoGC.i;
                if (_usualType == UsualType.INT64)
                    return (IntPtr)_valueNoGC.i64;
                throw new InvalidCastException();
            }
            var value = ToObject(this);
            if (conversionType.IsAssignableFrom(value.GetType()))
                return value;
            else if (typeof(IConvertible).IsInstanceOfType(value))
                return ((System.IConvertible)value).ToType(conversionType, provider);
            else
                throw new InvalidCastException();
        }

        /// <summary>
        /// Two STRING operands are compared with the negated __StringEquals. Every other pair uses
        /// the negated UsualEquals with the "!=" label, whereas == always calls UsualEquals.
        /// </summary>
        public static bool operator !=(__Usual leftOperand, __Usual rightOperand)
        {
            if ((leftOperand.UsualType == UsualType.STRING) && (rightOperand.UsualType == UsualType.STRING))
                return !(Functions.__StringEquals((String)leftOperand._value, (String)rightOperand._value));
            return !leftOperand.UsualEquals(rightOperand, "!=");
        }


        /// <summary>
        /// Numeric operands promote as in +: INT and INT64 produce INT64, and any FLOAT operand
        /// produces FLOAT. STRING minus STRING uses CompilerServices.StringSubtract. A DATE can be
        /// reduced by a number, a FLOAT being converted to double first, or by another DATE. The
        /// tag of DATE minus DATE comes from the date type's operator and its conversion to usual.
        /// </summary>
        public static __Usual operator -(__Usual leftOperand, __Usual rightOperand)
        {
            var leftOperandType = leftOperand.UsualType;
            var rightOperandType = rightOperand.UsualType;
            __Usual uReturn;
            if (leftOperandType == UsualType.INT)
                if (rightOperandType == UsualType.INT)
                    uReturn = (__Usual)(leftOperand._valueNoGC.i - rightOperand._valueNoGC.i);
                else if (rightOperandType == UsualType.INT64)
                    uReturn = (__Usual)(leftOperand._valueNoGC.i - rightOperand._valueNoGC.i64);
                else if (rightOperandType == UsualType.FLOAT)
                    uReturn = (__Usual)((__VOFloat)(leftOperand._valueNoGC.i) - rightOperand._valueNoGC.f);
                else
                    throw Error.UsualBinaryOpError("-", false, SR.GetString("ArgNotNumeric"), leftOperand, rightOperand);
            else if (leftOperandType == UsualType.INT64)
                if (rightOperandType == UsualType.INT)
                    uReturn = (__Usual)(leftOperand._valueNoGC.i64 - rightOperand._valueNoGC.i);
                else if (rightOperandType == UsualType.INT64)
                    uReturn = (__Usual)(leftOperand._valueNoGC.i64 - rightOperand._valueNoGC.i64);
                else if (rightOperandType == UsualType.FLOAT)
                    uReturn = (__Usual)((__VOFloat)(leftOperand._valueNoGC.i64) - rightOperand._valueNoGC.f);
                else
                    throw Error.UsualBinaryOpError("-", false, SR.GetString("ArgNotNumeric"), leftOperand, rightOperand);
            else if (leftOperandType == UsualType.FLOAT)
                if (rightOperandType == UsualType.INT)
                    uReturn = (__Usual)(leftOperand._valueNoGC.f - (__VOFloat)rightOperand._valueNoGC.i);
                else if (rightOperandType == UsualType.INT64)
                    uReturn = (__Usual)(leftOperand._valueNoGC.f - (__VOFloat)rightOperand._valueNoGC.i64);
                else if (rightOperandType == UsualType.FLOAT)
                    uReturn = (__Usual)(leftOperand._valueNoGC.f - rightOperand._valueNoGC.f);
                else
                    throw Error.UsualBinaryOpError("-", false, SR.GetString("ArgNotNumeric"), leftOperand, rightOperand);
            else if (leftOperandType == UsualType.STRING)
                if (rightOperandType == UsualType.STRING)
                   uReturn = (__Usual)(CompilerServices.StringSubtract(((String)leftOperand._value), ((String)rightOperand._value)));
                else
                    throw Error.UsualBinaryOpError("-", false, SR.GetString("ArgNotString"), leftOperand, rightOperand);
            else if (leftOperandType == UsualType.DATE)
                if (rightOperandType == UsualType.INT)
                    uReturn = (__Usual)(leftOperand._valueNoGC.d - rightOperand._valueNoGC.i);
                else if (rightOperandType == UsualType.INT64)
                    uReturn = (__Usual)(leftOperand._valueNoGC.d - rightOperand._valueNoGC.i64);
                else if (rightOperandType == UsualType.FLOAT)
                    uReturn = (__Usual)(leftOperand._valueNoGC.d - (double)rightOperand._valueNoGC.f);
                else if (rightOperandType == UsualType.DATE)
                    uReturn = (__Usual)(leftOperand._valueNoGC.d - rightOperand._valueNoGC.d);
                else
                    throw Error.UsualBinaryOpError("-", false, SR.GetString("ArgNotNumeric"), leftOperand, rightOperand);
            else
                throw Error.UsualBinaryOpError("-", true, SR.GetString("InvalidArgType"), leftOperand, rightOperand);
            return uReturn;
        }

        /// <summary>
        /// Copies every field and sets the by-ref flag. The plain copy constructor leaves that flag
        /// false, so this is the public path that produces a by-ref usual.
        /// </summary>
        [DebuggerNonUserCode]
        public __Usual CreateRef()
        {
            return new __Usual(this, true);
        }
        

        /// <summary>
        /// Mirrors &gt;. For strings it tests __StringCompare &gt; -1, which for an integer result
        /// is the same as &gt;= 0, so equal strings satisfy it. Dates and symbols use their own
        /// &gt;= operators.
        /// </summary>
        public static bool operator >=(__Usual leftOperand, __Usual rightOperand)
        {
            bool lReturn;
            var leftOperandType = leftOperand.UsualType;
            var rightOperandType = rightOperand.UsualType;
            if (leftOperandType == UsualType.INT)
                if (rightOperandType == UsualType.INT)
                    lReturn = leftOperand._valueNoGC.i >= rightOperand._valueNoGC.i;
                else if (rightOperandType == UsualType.INT64)
                    lReturn = leftOperand._valueNoGC.i >= rightOperand._valueNoGC.i64;
                else if (rightOperandType == UsualType.FLOAT)
                    lReturn = ((__VOFloat)(leftOperand._valueNoGC.i)) >= rightOperand._valueNoGC.f;
                else
                    throw Error.UsualBinaryOpError(">=", false, SR.GetString("ArgNotNumeric"), leftOperand, rightOperand);
            else if (leftOperandType == UsualType.INT64)
                if (rightOperandType == UsualType.INT)
                    lReturn = leftOperand._valueNoGC.i64 >= rightOperand._valueNoGC.i;
                else if (rightOperandType == UsualType.INT64)
                    lReturn = leftOperand._valueNoGC.i64 >= rightOperand._valueNoGC.i64;
                else if (rightOperandType == UsualType.FLOAT)
                    lReturn = ((__VOFloat)(leftOperand._valueNoGC.i64)) >= rightOperand._valueNoGC.f;
                else
                    throw Error.UsualBinaryOpError(">=", false, SR.GetString("ArgNotNumeric"), leftOperand, rightOperand);
            else if (leftOperandType == UsualType.FLOAT)
                if (rightOperandType == UsualType.INT)
                    lReturn = leftOperand._valueNoGC.f >= ((__VOFloat)(rightOperand._valueNoGC.i));
                else if (rightOperandType == UsualType.INT64)
                    lReturn = leftOperand._valueNoGC.f >= ((__VOFloat)(rightOperand._valueNoGC.i64));
                else if (rightOperandType == UsualType.FLOAT)
                    lReturn = leftOperand._valueNoGC.f >= rightOperand._valueNoGC.f;
                else
                    throw Error.UsualBinaryOpError(">=", false, SR.GetString("ArgNotNumeric"), leftOperand, rightOperand);
            else if (leftOperandType == UsualType.STRING)
                if (rightOperandType == UsualType.STRING)
                    lReturn = Functions.__StringCompare(((String)leftOperand._value), ((String)rightOperand._value)) > -1;
                else
                    throw Error.UsualBinaryOpError(">=", false, SR.GetString("ArgNotString"), leftOperand, rightOperand);
            else if (leftOperandType == UsualType.SYMBOL)
                if (rightOperandType == UsualType.SYMBOL)
                    lReturn = leftOperand._valueNoGC.s >= rightOperand._valueNoGC.s;
                else
                    throw Error.UsualBinaryOpError(">=", false, SR.GetString("ArgNotString"), leftOperand, rightOperand);
            else if (leftOperandType == UsualType.DATE)
                if (rightOperandType == UsualType.DATE)
                    lReturn = leftOperand._valueNoGC.d >= rightOperand._valueNoGC.d;
                else
                    throw Error.UsualBinaryOpError(">=", false, SR.GetString("ArgNotDate"), leftOperand, rightOperand);
            else
                throw Error.UsualBinaryOpError(">=", true, SR.GetString("InvalidArgType"), leftOperand, rightOperand);
            return lReturn;
        }


        /// <summary>
        /// Integer pairs use C#'s remainder, whose sign follows the dividend: -7 % 3 gives -1 and 7
        /// % -3 gives 1. An integer divisor of 0 throws DivideByZeroException. Any FLOAT operand
        /// uses the float type's % operator, and a non-numeric operand raises an error with the
        /// same left/right flag as the other operators.
        /// </summary>
        public static __Usual operator %(__Usual leftOperand, __Usual rightOperand)
        {
            var leftOperandType = leftOperand.UsualType;
            var rightOperandType = rightOperand.UsualType;
            __Usual uReturn;
            if (leftOperandType == UsualType.INT)
                if (rightOperandType == UsualType.INT)
                    uReturn = (__Usual)(leftOperand._valueNoGC.i % rightOperand._valueNoGC.i);
                else if (rightOperandType == UsualType.INT64)
                    uReturn = (__Usual)(leftOperand._valueNoGC.i % rightOperand._valueNoGC.i64);
                else if (rightOperandType == UsualType.FLOAT)
                    uReturn = (__Usual)((__VOFloat)(leftOperand._valueNoGC.i) % rightOperand._valueNoGC.f);
                else
                    throw Error.UsualBinaryOpError("%", false, SR.GetString("ArgNotNumeric"), leftOperand, rightOperand);
            else if (leftOperandType == UsualType.INT64)
                if (rightOperandType == UsualType.INT)
                    uReturn = (__Usual)(leftOperand._valueNoGC.i64 % rightOperand._valueNoGC.i);
                else if (rightOperandType == UsualType.INT64)
                    uReturn = (__Usual)(leftOperand._valueNoGC.i64 % rightOperand._valueNoGC.i64);
                else if (rightOperandType == UsualType.FLOAT)
                    uReturn = (__Usual)((__VOFloat)(leftOperand._valueNoGC.i64) % rightOperand._valueNoGC.f);
                else
                    throw Error.UsualBinaryOpError("%", false, SR.GetString("ArgNotNumeric"), leftOperand, rightOperand);
            else if (leftOperandType == UsualType.FLOAT)
                if (rightOperandType == UsualType.INT)
                    uReturn = (__Usual)(leftOperand._valueNoGC.f % ((__VOFloat)(rightOperand._valueNoGC.i)));
                else if (rightOperandType == UsualType.INT64)
                    uReturn = (__Usual)(leftOperand._valueNoGC.f % ((__VOFloat)(rightOperand._valueNoGC.i64)));
                else if ((rightOperandType == UsualType.FLOAT))
                    uReturn = (__Usual)(leftOperand._valueNoGC.f % rightOperand._valueNoGC.f);
                else
                    throw Error.UsualBinaryOpError("%", false, SR.GetString("ArgNotNumeric"), leftOperand, rightOperand);
            else
                throw Error.UsualBinaryOpError("%", true, SR.GetString("InvalidArgType"), leftOperand, rightOperand);
            return uReturn;
        }


    
        /// <summary>
        /// Mirrors &lt;. Strings use __StringCompare(...) &lt; 1, which is the same as &lt;= 0,
        /// while dates and symbols use their own &lt;= operators.
        /// </summary>
        public static bool operator <=(__Usual leftOperand, __Usual rightOperand)
        {
            bool lReturn;
            var leftOperandType = leftOperand.UsualType;
            var rightOperandType = rightOperand.UsualType;
            if (leftOperandType == UsualType.INT)
                if (rightOperandType == UsualType.INT)
                    lReturn = leftOperand._valueNoGC.i <= rightOperand._valueNoGC.i;
                else if (rightOperandType == UsualType.INT64)
                    lReturn = leftOperand._valueNoGC.i <= rightOperand._valueNoGC.i64;
                else if (rightOperandType == UsualType.FLOAT)
                    lReturn = ((__VOFloat)(leftOperand._valueNoGC.i)) <= rightOperand._valueNoGC.f;
                else
                    throw Error.UsualBinaryOpError("<=", false, SR.GetString("ArgNotNumeric"), leftOperand, rightOperand);
            else if (leftOperandType == UsualType.INT64)
                if (rightOperandType == UsualType.INT)
                    lReturn = leftOperand._valueNoGC.i64 <= rightOperand._valueNoGC.i;
                else if (rightOperandType == UsualType.INT64)
                    lReturn = leftOperand._valueNoGC.i64 <= rightOperand._valueNoGC.i64;
                else if (rightOperandType == UsualType.FLOAT)
                    lReturn = ((__VOFloat)(leftOperand._valueNoGC.i64)) <= rightOperand._valueNoGC.f;
                else
                    throw Error.UsualBinaryOpError("<=", false, SR.GetString("ArgNotNumeric"), leftOperand, rightOperand);
            else if (leftOperandType == UsualType.FLOAT)
                if (rightOperandType == UsualType.INT)
                    lReturn = leftOperand._valueNoGC.f <= ((__VOFloat)(rightOperand._valueNoGC.i));
                else if (rightOperandType == UsualType.INT64)
                    lReturn = leftOperand._valueNoGC.f <= ((__VOFloat)(rightOperand._valueNoGC.i64));
                else if (rightOperandType == UsualType.FLOAT)
                    lReturn = leftOperand._valueNoGC.f <= rightOperand._valueNoGC.f;
                else
                    throw Error.UsualBinaryOpError("<=", false, SR.GetString("ArgNotNumeric"), leftOperand, rightOperand);
            else if (leftOperandType == UsualType.STRING)
                if (rightOperandType == UsualType.STRING)
                    lReturn = Functions.__StringCompare(((String)leftOperand._value), ((string)rightOperand._value)) < 1;
                else
                    throw Error.UsualBinaryOpError("<=", false, SR.GetString("ArgNotString"), leftOperand, rightOperand);
            else if (leftOperandType == UsualType.SYMBOL)
                if (rightOperandType == UsualType.SYMBOL)
                    lReturn = leftOperand._valueNoGC.s <= rightOperand._valueNoGC.s;
                else
                    throw Error.UsualBinaryOpError("<=", false, SR.GetString("ArgNotString"), leftOperand, rightOperand);
            else if (leftOperandType == UsualType.DATE)
                if (rightOperandType == UsualType.DATE)
                    lReturn = leftOperand._valueNoGC.d <= rightOperand._valueNoGC.d;
                else
                    throw Error.UsualBinaryOpError("<=", false, SR.GetString("ArgNotDate"), leftOperand, rightOperand);
            else
                throw Error.UsualBinaryOpError("<=", true, SR.GetString("InvalidArgType"), leftOperand, rightOperand);
            return lReturn;
        }


        /// <summary>
        /// Only INT, INT64, LOGIC and STRING report their own TypeCode. FLOAT, DATE, PTR, SYMBOL,
        /// ARRAY, CODEBLOCK, OBJECT and NIL all report Object, so an IConvertible caller cannot
        /// tell them apart by code. Any other tag, such as PSZ, falls through and returns
        /// default(TypeCode), which is TypeCode.Empty.
        /// </summary>
        public TypeCode GetTypeCode()
        {
            TypeCode rc = default(TypeCode);
            if (_usualType == UsualType.ARRAY)
                rc = TypeCode.Object;
            else if (_usualType == UsualType.CODEBLOCK)
                rc = TypeCode.Object;
            else if (_usualType == UsualType.DATE)
                rc = TypeCode.Object;
            else if (_usualType == UsualType.FLOAT)
                rc = TypeCode.Object;
            else if (_usualType == UsualType.INT)
                rc = TypeCode.Int32;
            else if (_usualType == UsualType.INT64)
                rc = TypeCode.Int64;
            else if (_usualType == UsualType.LOGIC)
                rc = TypeCode.Boolean;
            else if (_usualType == UsualType.OBJECT)
                rc = TypeCode.Object;
            else if (_usualType == UsualType.PTR)
                rc = TypeCode.Object;
            else if (_usualType == UsualType.STRING)
                rc = TypeCode.String;
            else if (_usualType == UsualType.SYMBOL)
                rc = TypeCode.Object;
            else if (_usualType == UsualType.NIL)
                rc = TypeCode.Object;
            else
            { }
            return rc;
        }


        /// <summary>
        /// Uses the same dispatch as &gt;, with __StringCompare &lt; 0 for strings. A FLOAT
        /// compared with an INT64 converts the INT64 to the float type first.
        /// </summary>
        public static bool operator <(__Usual leftOperand, __Usual rightOperand)
        {
            bool lReturn;
            var leftOperandType = leftOperand.UsualType;
            var rightOperandType = rightOperand.UsualType;
            if (leftOperandType == UsualType.INT)
                if (rightOperandType == UsualType.INT)
                    lReturn = leftOperand._valueNoGC.i < rightOperand._valueNoGC.i;
                else if (rightOperandType == UsualType.INT64)
                    lReturn = leftOperand._valueNoGC.i < rightOperand._valueNoGC.i64;
                else if (rightOperandType == UsualType.FLOAT)
                    lReturn = ((__VOFloat)leftOperand._valueNoGC.i) < rightOperand._valueNoGC.f;
                else
                    throw Error.UsualBinaryOpError("<", false, SR.GetString("ArgNotNumeric"), leftOperand, rightOperand);
            else if (leftOperandType == UsualType.INT64)
                if (rightOperandType == UsualType.INT)
                    lReturn = leftOperand._valueNoGC.i64 < rightOperand._valueNoGC.i;
                else if (rightOperandType == UsualType.INT64)
                    lReturn = leftOperand._valueNoGC.i64 < rightOperand._valueNoGC.i64;
                else if (rightOperandType == UsualType.FLOAT)
                    lReturn = ((__VOFloat)(leftOperand._valueNoGC.i64)) < rightOperand._valueNoGC.f;
                else
                    throw Error.UsualBinaryOpError("<", false, SR.GetString("ArgNotNumeric"), leftOperand, rightOperand);
            else if (leftOperandType == UsualType.FLOAT)
                if (rightOperandType == UsualType.INT)
                    lReturn = leftOperand._valueNoGC.f < ((__VOFloat)rightOperand._valueNoGC.i);
                else if (rightOperandType == UsualType.INT64)
                    lReturn = leftOperand._valueNoGC.f < ((__VOFloat)(rightOperand._valueNoGC.i64));
                else if (rightOperandType == UsualType.FLOAT)
                    lReturn = leftOperand._valueNoGC.f < rightOperand._valueNoGC.f;
                else
                    throw Error.UsualBinaryOpError("<", false, SR.GetString("ArgNotNumeric"), leftOperand, rightOperand);
            else if (leftOperandType == UsualType.STRING)
                if (rightOperandType == UsualType.STRING)
                    lReturn = Functions.__StringCompare(((string)leftOperand._value), ((string)rightOperand._value)) < 0;
                else
                    throw Error.UsualBinaryOpError("<", false, SR.GetString("ArgNotString"), leftOperand, rightOperand);
            else if (leftOperandType == UsualType.SYMBOL)
                if (rightOperandType == UsualType.SYMBOL)
                    lReturn = leftOperand._valueNoGC.s < rightOperand._valueNoGC.s;
                else
                    throw Error.UsualBinaryOpError("<", false, SR.GetString("ArgNotString"), leftOperand, rightOperand);
            else if (leftOperandType == UsualType.DATE)
                if (rightOperandType == UsualType.DATE)
                    lReturn = leftOperand._valueNoGC.d < rightOperand._valueNoGC.d;
                else
                    throw Error.UsualBinaryOpError("<", false, SR.GetString("ArgNotDate"), leftOperand, rightOperand);
            else
                throw Error.UsualBinaryOpError("<", true, SR.GetString("InvalidArgType"), leftOperand, rightOperand);
            return lReturn;
        }
        
        // =========================================================================
        //    Type Properties, Methods and Implicit Operators 
        // =========================================================================
        internal UsualType UsualType
        {
            // Exposes the tag; every operator reads it once into a local before dispatching on the
            // pair of tags.
            get => _usualType;
        }

        /// <summary>
        /// Negation keeps the tag: INT stays INT, INT64 stays INT64 and FLOAT stays FLOAT. LOGIC,
        /// DATE, STRING and every other tag raise a unary error.
        /// </summary>
        public static __Usual operator -(__Usual u)
        {
            var uType = u.UsualType;
            __Usual uReturn;
            if (uType == UsualType.INT)
                uReturn = (__Usual)(-u._valueNoGC.i);
            else if (uType == UsualType.INT64)
                uReturn = (__Usual)(-u._valueNoGC.i64);
            else if ((uType == UsualType.FLOAT))
                uReturn = (__Usual)(-u._valueNoGC.f);
            else
                throw Error.UsualUnaryOpError("-", u);
            return uReturn;
        }

        /// <summary>
        /// Bitwise AND accepts only INT and INT64. An INT paired with an INT64 is sign-extended to
        /// long, so -1 &amp; 0xFF00000000L keeps all of the long's bits and the result is tagged
        /// INT64. Both the left and right errors use the ArgNotInteger message.
        /// </summary>
        public static __Usual operator &(__Usual leftOperand, __Usual rightOperand)
        {
            var leftOperandType = leftOperand.UsualType;
            var rightOperandType = rightOperand.UsualType;
            __Usual uReturn;
            if (leftOperandType == UsualType.INT)
                if (rightOperandType == UsualType.INT)
                    uReturn = (__Usual)(leftOperand._valueNoGC.i & rightOperand._valueNoGC.i);
                else if (rightOperandType == UsualType.INT64)
                    uReturn = (__Usual)(leftOperand._valueNoGC.i & rightOperand._valueNoGC.i64);
                else
                    throw Error.UsualBinaryOpError("&", false, SR.GetString("ArgNotInteger"), leftOperand, rightOperand);
            else if (leftOperandType == UsualType.INT64)
                if (rightOperandType == UsualType.INT)
                    uReturn = (__Usual)(leftOperand._valueNoGC.i64 & rightOperand._valueNoGC.i);
                else if (rightOperandType == UsualType.INT64)
                    uReturn = (__Usual)(leftOperand._valueNoGC.i64 & rightOperand._valueNoGC.i64);
                else
                    throw Error.UsualBinaryOpError("&", false, SR.GetString("ArgNotInteger"), leftOperand, rightOperand);
            else
                throw Error.UsualBinaryOpError("&", true, SR.GetString("ArgNotInteger"), leftOperand, rightOperand);
            return uReturn;
        }
        

        /// <summary>
        /// The shift count must be INT even when the value is INT64. C# masks the count to its low
        /// five bits for int and low six bits for long, so INT 1 &lt;&lt; 33 gives 2 and INT64 1
        /// &lt;&lt; 65 gives 2.
        /// </summary>
        public static __Usual operator <<(__Usual leftOperand, __Usual rightOperand)
        {
            var leftOperandType = leftOperand.UsualType;
            var rightOperandType = rightOperand.UsualType;
            __Usual uReturn;
            if (leftOperandType == UsualType.INT)
                if (rightOperandType == UsualType.INT)
                    uReturn = (__Usual)(leftOperand._valueNoGC.i << rightOperand._valueNoGC.i);
                else
                    throw Error.UsualBinaryOpError("<<", false, SR.GetString("ArgNotInt32"), leftOperand, rightOperand);
            else if (leftOperandType == UsualType.INT64)
                if (rightOperandType == UsualType.INT)
                    uReturn = (__Usual)(leftOperand._valueNoGC.i64 << rightOperand._valueNoGC.i);
                else
                    throw Error.UsualBinaryOpError("<<", false, SR.GetString("ArgNotInt32"), leftOperand, rightOperand);
            else
                throw Error.UsualBinaryOpError("<<", true, SR.GetString("ArgNotInteger"), leftOperand, rightOperand);
            return uReturn;
        }

        /// <summary>
        /// Uses the implicit long conversion, so VO11 rounding and the INT64 overflow error apply
        /// and the provider is ignored.
        /// </summary>
        public Int64 ToInt64(IFormatProvider provider)
        {
            return (Int64)this;
        }

        /// <summary>
        /// Returns the operand unchanged for INT, INT64 and FLOAT. Its only effect is to reject
        /// non-numeric tags with a unary error.
        /// </summary>
        public static __Usual operator +(__Usual u)
        {
            var uType = u.UsualType;
            __Usual uReturn;
            if (uType == UsualType.INT)
                uReturn = u;
            else
                if (uType == UsualType.INT64)
                uReturn = u;
            else
                    if (uType == UsualType.FLOAT)
                uReturn = u;
            else
                throw Error.UsualUnaryOpError("+", u);
            return uReturn;
        }

        /// <summary>
        /// Uses the implicit int conversion, which also accepts PTR and applies VO11 rounding to
        /// FLOAT.
        /// </summary>
        public Int32 ToInt32(IFormatProvider provider)
        {
            return (Int32)this;
        }

        /// <summary>
        /// Converts the boxed payload through its own IConvertible, so INT 65 becomes 'A' via
        /// Int32.ToChar. NIL and a zero PTR give a null payload, which is not an IConvertible
        /// instance, so they throw InvalidCastException.
        /// </summary>
        public char ToChar(IFormatProvider provider)
        {
            var value = ToObject(this);
            if (typeof(IConvertible).IsInstanceOfType(value))
                return ((System.IConvertible)value).ToChar(provider);
            else
                throw new InvalidCastException();
        }

        /// <summary>
        /// STRING gets a new string instance from string.Copy, and ARRAY is copied with AClone.
        /// OBJECT is rewrapped through op_Implicit, which classifies the same reference again
        /// rather than copying it. All other tags hold value payloads, so returning this copies the
        /// struct. Only that last branch keeps _IsByRef; the others build new usuals with the flag
        /// cleared.
        /// </summary>
        public __Usual Clone()
        {
            __Usual uReturn;
            if (_usualType == UsualType.OBJECT)
            {
                uReturn = op_Implicit(_value);
            }
            else if (_usualType==UsualType.STRING)
            {
                uReturn = string.Copy((String)_value);
            }
            else if (_usualType == UsualType.ARRAY)
            {
                uReturn = VulcanRTFuncs.Functions.AClone((__Array)_value);
            }
            else
            {
                uReturn = this;
            }
            return uReturn;
        }
        
      
        // =========================================================================
        //    Properties Definitions
        // =========================================================================
        internal bool IsByRef
        {
            // Set only through CreateRef and the (usual, bool) constructor; every other
            // construction path leaves it false.
            get => _IsByRef;
        }

        /// <summary>
        /// Boxes the live payload for the tag: reference payloads come from _value and value
        /// payloads from the matching _valueNoGC field. A PTR of IntPtr.Zero and NIL both map to
        /// null, and any tag without a branch, such as PSZ, also returns null. Value, ToType,
        /// ToChar and the overflow handlers all rely on this mapping.
        /// </summary>
        [DebuggerNonUserCode]
        public static object ToObject(__Usual u)
        {
            var uType = u._usualType;
            object oReturn = default(object);
            if (uType == UsualType.ARRAY)
                oReturn = u._value;
            else if (uType == UsualType.CODEBLOCK)
                oReturn = u._value;
            else if (uType == UsualType.DATE)
                oReturn = u._valueNoGC.d;
            else if (uType == UsualType.FLOAT)
                oReturn = u._valueNoGC.f;
            else if (uType == UsualType.INT)
                oReturn = u._valueNoGC.i;
            else if (uType == UsualType.INT64)
                oReturn = u._valueNoGC.i64;
            else if (uType == UsualType.LOGIC)
                oReturn = u._valueNoGC.l;
            else if (uType == UsualType.OBJECT)
                oReturn = u._value;
            else if (uType == UsualType.PTR)
                if (u._valueNoGC.p == IntPtr.Zero)
                    oReturn = null;
                else
                    oReturn = u._valueNoGC.p;
            else if (uType == UsualType.STRING)
                oReturn = u._value;
            else if (uType == UsualType.SYMBOL)
                oReturn = u._valueNoGC.s;
            else if (uType == UsualType.NIL)
                oReturn = null;
            else
            { }
            return oReturn;
        }


        /// <summary>
        /// A null argument matches only when this usual is nil by IsNil, so NIL, a null array and a
        /// null object all equal null. Any other argument is wrapped with op_Implicit, so a boxed
        /// int compares as an INT usual, and the decision is left to UsualEquals.
        /// </summary>
        public override bool Equals(object o)
        {
            bool lReturn;
            if (o == null)
            {
                lReturn = this.IsNil;
            }
            else
            {
                lReturn = this.UsualEquals(op_Implicit(o), "Usual.Equals()");
            }

            return lReturn;
        }

        /// <summary>
        /// Hashes only _value. Usuals whose payload lives in _valueNoGC, such as INT, FLOAT, DATE,
        /// LOGIC, PTR and SYMBOL, all hash to 0 whatever their value.
        /// </summary>
        public override int GetHashCode()
        {
            return _value != null ? _value.GetHashCode() : 0;
        }

        /// <summary>
        /// Boxed payload from ToObject; the DebuggerDisplay attribute on the struct shows this
        /// value next to the tag.
        /// </summary>
        public object Value
        {
            get
            {
                return ToObject(this);
            }
        }

        // =========================================================================
        //   operator helpers
        // =========================================================================
        // Binary Numeric Operators.
        // =========================================================================
        public static __Usual operator *(__Usual leftOperand, __Usual rightOperand)
        {
            // INT times INT is computed in int arithmetic and stays INT. Mixing in INT64 gives an
            // INT64 product, and any FLOAT gives FLOAT: 3 * 1.5 yields FLOAT 4.5. A non-numeric
            // operand raises an error with the left/right flag.
            var leftOperandType = leftOperand.UsualType;
            var rightOperandType = rightOperand.UsualType;
            __Usual uReturn;

            if (leftOperandType == UsualType.INT)
                if (rightOperandType == UsualType.INT)
                    uReturn = (__Usual)(leftOperand._valueNoGC.i * rightOperand._valueNoGC.i);
                else if (rightOperandType == UsualType.INT64)
                    uReturn = (__Usual)(leftOperand._valueNoGC.i * rightOperand._valueNoGC.i64);
                else if (rightOperandType == UsualType.FLOAT)
                    uReturn = (__Usual)((__VOFloat)(leftOperand._valueNoGC.i) * rightOperand._valueNoGC.f);
                else
                    throw Error.UsualBinaryOpError("*", false, SR.GetString("ArgNotNumeric"), leftOperand, rightOperand);
            else if (leftOperandType == UsualType.INT64)
                if (rightOperandType == UsualType.INT)
                    uReturn = (__Usual)(leftOperand._valueNoGC.i64 * rightOperand._valueNoGC.i);
                else if (rightOperandType == UsualType.INT64)
                    uReturn = (__Usual)(leftOperand._valueNoGC.i64 * rightOperand._valueNoGC.i64);
                else if (rightOperandType == UsualType.FLOAT)
                    uReturn = (__Usual)((__VOFloat)(leftOperand._valueNoGC.i64) * rightOperand._valueNoGC.f);
                else
                    throw Error.UsualBinaryOpError("*", false, SR.GetString("ArgNotNumeric"), leftOperand, rightOperand);
            else if (leftOperandType == UsualType.FLOAT)
                if (rightOperandType == UsualType.INT)
                    uReturn = (__Usual)(leftOperand._valueNoGC.f * ((__VOFloat)(rightOperand._valueNoGC.i)));
                else if (rightOperandType == UsualType.INT64)
                    uReturn = (__Usual)(leftOperand._valueNoGC.f * ((__VOFloat)(rightOperand._valueNoGC.i64)));
                else if (rightOperandType == UsualType.FLOAT)
                    uReturn = (__Usual)(leftOperand._valueNoGC.f * rightOperand._valueNoGC.f);
                else
                    throw Error.UsualBinaryOpError("*", false, SR.GetString("ArgNotNumeric"), leftOperand, rightOperand);
            else
                throw Error.UsualBinaryOpError("*", true, SR.GetString("InvalidArgType"), leftOperand, rightOperand);
            return uReturn;
        }

        /// <summary>
		/// Copy constructor
		/// </summary>
		/// <param name="u">__Usual object</param>
		[DebuggerNonUserCode]
        public __Usual(__Usual u)
        {
            // Copies the tag and both payloads but not _IsByRef, so a usual copied here is never
            // by-ref.
            this._value = u._value;
            this._valueNoGC = u._valueNoGC;
            this._usualType = u._usualType;
        }
        [DebuggerNonUserCode]
        public __Usual(__Usual u, Boolean lByRef)
        {
            // Same field copy as the copy constructor, except that the by-ref flag is taken from
            // lByRef instead of being left false.
            this._value = u._value;
            this._valueNoGC = u._valueNoGC;
            this._usualType = u._usualType;
            this._IsByRef = lByRef;
        }
        /// <summary>
		/// Constructor version for "object"
		/// </summary>
		/// <param name="v">object</param>
		[DebuggerNonUserCode]
        public unsafe __Usual(object v)
        {
            // Classifies a boxed value by its runtime type's TypeCode. Type.GetTypeCode reports an
            // enum by its underlying type, so enum values land in the matching integer branch.
            // Types without a primitive code, including the runtime's date, float, symbol and
            // pointer types, reach the TypeCode.Object branch and are matched by exact type there.
            if (v == null)
            {
                // Null becomes a PTR usual holding IntPtr.Zero, not NIL; op_Implicit intercepts
                // null before it reaches this constructor.
                _usualType = UsualType.PTR;
                _valueNoGC.p = IntPtr.Zero;
            }
            else if (v.GetType() == typeof(__Usual))
            {
                // A boxed usual is unboxed and its tag and payloads are copied; the by-ref flag is
                // not carried over.
                __Usual uTemp = (__Usual)v;
                this._value = uTemp._value;
                this._valueNoGC = uTemp._valueNoGC;
                this._usualType = uTemp._usualType;
                return;
            }
            else
            {
                Type tType = v.GetType();
                TypeCode tCode = Type.GetTypeCode(tType);
                if (tCode == TypeCode.Boolean)
                {
                    _usualType = UsualType.LOGIC;
                    _valueNoGC.l = (Boolean)v;
                }
                else if (tCode == TypeCode.Byte)
                {
                    _usualType = UsualType.INT;
                    _valueNoGC.i = (int)((Byte)v);
                }
                else if (tCode == TypeCode.Char)
                {
                    // A char is stored as its code in an INT, so 'A' becomes INT 65.
                    _usualType = UsualType.INT;
                    _valueNoGC.i = (int)((Char)v);
                }
                else if (tCode == TypeCode.DateTime)
                {
                    _usualType = UsualType.DATE;
                    _valueNoGC.d = (__VODate)((DateTime)v);
                }
                else if (tCode == TypeCode.DBNull)
                {
                    // DBNull is the only runtime value this constructor maps to NIL.
                    _usualType = UsualType.NIL;
                    _value = null;
                }
                else if (tCode == TypeCode.Decimal)
                {
                    // Decimal has no tag of its own and is kept boxed as an OBJECT, so the
                    // arithmetic operators reject it.
                    _usualType = UsualType.OBJECT;
                    _value = (object)(Decimal)v;
                }
                else if (tCode == TypeCode.Double)
                {
                    _usualType = UsualType.FLOAT;
                    _valueNoGC.f = (__VOFloat)((Double)v);
                }
                else if (tCode == TypeCode.Int16)
                {
                    _usualType = UsualType.INT;
                    _valueNoGC.i = (int)((Int16)v);
                }
                else if (tCode == TypeCode.Int32)
                {
                    _usualType = UsualType.INT;
                    _valueNoGC.i = ((Int32)v);
                }
                else if (tCode == TypeCode.Int64)
                {
                    _usualType = UsualType.INT64;
                    _valueNoGC.i64 = (Int64)v;
                }
                else if (tCode == TypeCode.SByte)
                {
                    _usualType = UsualType.INT;
                    _valueNoGC.i = (int)((SByte)v);
                }
                else if (tCode == TypeCode.Single)
                {
                    _usualType = UsualType.FLOAT;
                    _valueNoGC.f = (__VOFloat)((Single)v);
                }
                else if (tCode == TypeCode.String)
                {
                    _usualType = UsualType.STRING;
                    _value = v;
                }
                else if (tCode == TypeCode.UInt16)
                {
                    _usualType = UsualType.INT;
                    _valueNoGC.i = (int)(UInt16)v;
                }
                else if (tCode == TypeCode.UInt32)
                    if ((uint)v > int.MaxValue)
                    {
                        // Same split as the uint conversion: 2147483647 stays INT, while
                        // 2147483648 and above become FLOAT.
                        _usualType = UsualType.FLOAT;
                        _valueNoGC.f = (__VOFloat)(UInt32)v;
                    }
                    else
                    {
                        _usualType = UsualType.INT;
                        _valueNoGC.i = (int)(UInt32)v;
                    }
                else if (tCode == TypeCode.UInt64)
                {
                    // UInt64 always goes to INT64 through a long cast, unlike UInt32, which
                    // switches to FLOAT when the value does not fit.
                    _usualType = UsualType.INT64;
                    _valueNoGC.i64 = (long)(UInt64)v;
                }
                else if (tCode == TypeCode.Object)
                {
                    // Only an exact type match counts, so a type derived from __Array falls
                    // through to the later branches and ends as OBJECT.
                    if (tType == typeof(__Array))
                    {
                        _usualType = UsualType.ARRAY;
                        _value = v;
                    }
                    else if (typeof(Codeblock).IsAssignableFrom(tType))
                    {
                        if (v == null)
                            _usualType = UsualType.OBJECT;
                        else
                            _usualType = UsualType.CODEBLOCK;
                        // Any Codeblock-derived type is accepted by assignability and stored by
                        // reference with the CODEBLOCK tag.
                        _value = v;
                    }
                    else if (tType == typeof(_Codeblock))
                    {
                        if (v == null)
                            _usualType = UsualType.OBJECT;
                        else
                            _usualType = UsualType.CODEBLOCK;
                        _value = v;
                    }
                    else if (tType == typeof(__VODate))
                    {
                        _usualType = UsualType.DATE;
                        _valueNoGC.d = (__VODate)v;
                    }
                    else if (tType == typeof(__VOFloat))
                    {
                        _usualType = UsualType.FLOAT;
                        _valueNoGC.f = (__VOFloat)v;
                    }
                    else if (tType == typeof(IntPtr))
                    {
                        _usualType = UsualType.PTR;
                        _valueNoGC.p = (IntPtr)v;
                    }
                    else if (tType == typeof(__Symbol))
                    {
                        _usualType = UsualType.SYMBOL;
                        _valueNoGC.s = (__Symbol)v;
                    }
                    else if (tType == typeof(System.Reflection.Pointer))
                    {
                        _usualType = UsualType.PTR;
                        // A boxed unmanaged pointer (System.Reflection.Pointer) is unboxed with
                        // Pointer.Unbox and stored as PTR.
                        _valueNoGC.p = new IntPtr(Pointer.Unbox(v));
                    }
                    else if (tType == typeof(DBFloat))
                    {
                        _usualType = UsualType.FLOAT;
                        // A DBFloat is converted through the float type's DBFloat constructor, so
                        // it gets the FLOAT tag.
                        _valueNoGC.f = new __VOFloat((DBFloat)v);
                    }
                    else
                    {
                        // Every other type, including structs and classes the runtime has no tag
                        // for, is kept by reference as OBJECT.
                        _usualType = UsualType.OBJECT;
                        _value = v;
                    }
                }
            }
        }

        /// <summary>
        /// Constructor version for "object, Type)"
		/// </summary>
		/// <param name="v">object</param>
		/// <param name="t">Type</param>
		[DebuggerNonUserCode]
        public unsafe __Usual(object v, Type t)
        {
            // Classifies by the declared type t rather than by v's runtime type, so a caller can
            // steer how a value is stored. For example, a null typed as Codeblock becomes an
            // OBJECT usual with a null payload. A t of __Usual unboxes v as a usual, and void
            // yields NIL.
            if (t == typeof(__Usual))
            {
                this._value = ((__Usual)v)._value;
                this._valueNoGC = ((__Usual)v)._valueNoGC;
                this._usualType = ((__Usual)v)._usualType;
            }
            else if (t == typeof(void))
            {
                // Besides DBNull, this is the only path in this constructor that produces a NIL
                // tag.
                _usualType = UsualType.NIL;
            }
            else
            {
                // The TypeCode of the declared type drives the dispatch, so the unboxing casts
                // below assume v really holds t. For example, a boxed int declared as Int16 throws
                // InvalidCastException.
                TypeCode tCode = Type.GetTypeCode(t);
                if (tCode == TypeCode.Boolean)
                {
                    _usualType = UsualType.LOGIC;
                    _valueNoGC.l = (Boolean)v;
                }
                else if (tCode == TypeCode.Byte)
                {
                    _usualType = UsualType.INT;
                    _valueNoGC.i = (int)((Byte)v);
                }
                else if (tCode == TypeCode.Char)
                {
                    _usualType = UsualType.INT;
                    _valueNoGC.i = (int)((Char)v);
                }
                else if (tCode == TypeCode.DateTime)
                {
                    _usualType = UsualType.DATE;
                    _valueNoGC.d = (__VODate)((DateTime)v);
                }
                else if (tCode == TypeCode.DBNull)
                {
                    _usualType = UsualType.NIL;
                    _value = null;
                }
                else if (tCode == TypeCode.Decimal)
                {
                    _usualType = UsualType.OBJECT;
                    _value = (object)(Decimal)v;
                }
                else if (tCode == TypeCode.Double)
                {
                    _usualType = UsualType.FLOAT;
                    _valueNoGC.f = (__VOFloat)((Double)v);
                }
                else if (tCode == TypeCode.Int16)
                {
                    _usualType = UsualType.INT;
                    _valueNoGC.i = (int)((Int16)v);
                }
                else if (tCode == TypeCode.Int32)
                {
                    _usualType = UsualType.INT;
                    _valueNoGC.i = (Int32)v;
                }
                else if (tCode == TypeCode.Int64)
                {
                    _usualType = UsualType.INT64;
                    _valueNoGC.i64 = (Int64)v;
                }
                else if (tCode == TypeCode.SByte)
                {
                    _usualType = UsualType.INT;
                    _valueNoGC.i = (int)((SByte)v);
                }
                else if (tCode == TypeCode.Single)
                {
                    _usualType = UsualType.FLOAT;
                    _valueNoGC.f = (__VOFloat)((Single)v);
                }
                else if (tCode == TypeCode.String)
                {
                    _usualType = UsualType.STRING;
                    _value = v;
                }
                else if (tCode == TypeCode.UInt16)
                {
                    _usualType = UsualType.INT;
                    _valueNoGC.i = (int)(UInt16)v;
                }
                else if (tCode == TypeCode.UInt32)
                    if ((uint)v > int.MaxValue)
                    {
                        _usualType = UsualType.FLOAT;
                        _valueNoGC.f = (__VOFloat)((UInt32)v);
                    }
                    else
                    {
                        _usualType = UsualType.INT;
                        _valueNoGC.i = (int)((UInt32)v);
                    }
                else if (tCode == TypeCode.UInt64)
                {
                    _usualType = UsualType.INT64;
                    _valueNoGC.i64 = (long)((UInt64)v);
                }
                else if (tCode == TypeCode.Object)
                {
                    if (t == typeof(__Array))
                    {
                        _usualType = UsualType.ARRAY;
                        _value = v;
                    }
                    else if (typeof(Codeblock).IsAssignableFrom(t))
                    {
                        _value = v;
                        if (v == null)
                            _usualType = UsualType.OBJECT;
                        else
                            _usualType = UsualType.CODEBLOCK;
                    }
                    else if (t == typeof(RuntimeCodeblock))
                    {
                        // A RuntimeCodeblock is wrapped in a _Codeblock with an empty string as
                        // the second constructor argument, so the stored payload is the wrapper. A
                        // null stays null and is tagged OBJECT.
                        _value = v == null ? null : new _Codeblock((RuntimeCodeblock)v, "");
                        if (v == null)
                            _usualType = UsualType.OBJECT;
                        else
                            _usualType = UsualType.CODEBLOCK;
                    }
                    else if (t == typeof(__VODate))
                    {
                        _usualType = UsualType.DATE;
                        _valueNoGC.d = (__VODate)v;
                    }
                    else if (t == typeof(__VOFloat))
                    {
                        _usualType = UsualType.FLOAT;
                        _valueNoGC.f = (__VOFloat)v;
                    }
                    else if (t == typeof(IntPtr))
                    {
                        _usualType = UsualType.PTR;
                        _valueNoGC.p = (IntPtr)v;
                    }
                    else if (t == typeof(__Symbol))
                    {
                        _usualType = UsualType.SYMBOL;
                        _valueNoGC.s = (__Symbol)v;
                    }
                    else if (t == typeof(void*))
                    {
                        // This enables implicit conversion of explicitly Unboxed Pointer-type objects
                        if (v.GetType() == typeof(System.Reflection.Pointer))
                        {
                            _usualType = UsualType.PTR;
                            _valueNoGC.p = new IntPtr(Pointer.Unbox(v));
                        }
                        else
                        {
                            Debugger.Break();
                        }
                    }
                    else if (t == typeof(System.Reflection.Pointer))
                    {
                        _usualType = UsualType.PTR;
                        _valueNoGC.p = new IntPtr(Pointer.Unbox(v));
                    }
                    else if (t == typeof(DBFloat))
                    {
                        _usualType = UsualType.FLOAT;
                        _valueNoGC.f = new __VOFloat((DBFloat)v);
                    }
                    else
                    {
                        // Any other pointer type t is accepted when v arrives boxed as
                        // System.Reflection.Pointer; otherwise the value is kept by reference as
                        // OBJECT.
                        if (t.IsPointer && v != null &&
                            v.GetType() == typeof(System.Reflection.Pointer))
                        {
                            _usualType = UsualType.PTR;
                            _valueNoGC.p = new IntPtr(Pointer.Unbox(v));
                        }
                        else
                        {
                            _usualType = UsualType.OBJECT;
                            _value = v;
                        }
                    }
                }
            }
        }


        // =========================================================================
        //    Constructors
        // =========================================================================
        private __Usual(object v, bool isNull)
        {
            // Ignores both arguments and always builds an OBJECT usual with a null payload and a
            // zeroed i64. op_Implicit uses it for null so that the result is nil by IsNil.
            _valueNoGC.i64 = 0;
            _value = null;
            _usualType = UsualType.OBJECT;
        }
        private __Usual(__Array a)
        {
            // Constructors that store a reference payload set i64 to zero, so the numeric storage
            // holds a defined value alongside the reference.
            _valueNoGC.i64 = 0;
            _value = a;
            _usualType = UsualType.ARRAY;
        }
        private __Usual(Codeblock cb)
        {
            _valueNoGC.i64 = 0;
            _value = cb;
            // A null codeblock is tagged OBJECT, matching the object constructors, so IsNil is
            // true for it.
            if (cb == null)
                _usualType = UsualType.OBJECT;
            else
                _usualType = UsualType.CODEBLOCK;
        }
        private __Usual(__VODate dt)
        {
            this._valueNoGC.d = dt;
            this._value = null;
            _usualType = UsualType.DATE;
        }
        private __Usual(__VOFloat f)
        {
            this._valueNoGC.f = f;
            this._value = null;
            _usualType = UsualType.FLOAT;
        }
        private __Usual(int i)
        {
            this._valueNoGC.i = i;
            this._value = null;
            _usualType = UsualType.INT;
        }
        private __Usual(Int64 i)
        {
            this._valueNoGC.i64 = i;
            this._value = null;
            _usualType = UsualType.INT64;
        }
        private __Usual(Boolean l)
        {
            this._valueNoGC.l = l;
            this._value = null;
            _usualType = UsualType.LOGIC;
        }
        private __Usual(PszPointer p)
        {
            _valueNoGC.i64 = 0;
            _value = Functions.Psz2String(p);
            // The native text is copied into a managed string at construction, but the tag stays
            // PSZ. ToObject, GetTypeCode, SystemType, TypeString and ValType have no branch for
            // that tag.
            _usualType = UsualType.PSZ;
        }
        private __Usual(IntPtr i)
        {
            this._valueNoGC.p = i;
            this._value = null;
            _usualType = UsualType.PTR;
        }
        private __Usual(string s)
        {
            _valueNoGC.i64 = 0;
            this._value = s;
            _usualType = UsualType.STRING;
        }
        private __Usual(__Symbol s)
        {
            this._valueNoGC.s = s;
            this._value = null;
            _usualType = UsualType.SYMBOL;
        }
        private __Usual(DateTime dt)
        {
            _valueNoGC.i64 = 0;
            // The DateTime is converted by the date type's explicit cast, the same conversion the
            // object constructor uses for TypeCode.DateTime.
            _valueNoGC.d = (__VODate)dt;
            _value = null;
            _usualType = UsualType.DATE;
        }
        // =========================================================================
        //    Type Properties, Methods and Implicit Operators
        // =========================================================================
        internal Type SystemType
        {
            // Maps the tag to the .NET type of its payload. OBJECT reports the payload's runtime
            // type, or typeof(void) when it is null, and NIL reports typeof(__Usual). A tag with
            // no branch, such as PSZ, returns null.
            get
            {
                Type rsType=default;
                if (_usualType == UsualType.ARRAY)
                    rsType = typeof(__Array);
                else if (_usualType == UsualType.CODEBLOCK)
                    rsType = typeof(Codeblock);
                else if (_usualType == UsualType.DATE)
                    rsType = typeof(__VODate);
                else if (_usualType == UsualType.FLOAT)
                    rsType = typeof(__VOFloat);
                else if (_usualType == UsualType.INT)
                    rsType = typeof(Int32);
                else if (_usualType == UsualType.INT64)
                    rsType = typeof(Int64);
                else if (_usualType == UsualType.LOGIC)
                    rsType = typeof(Boolean);
                else if (_usualType == UsualType.OBJECT)
                    rsType = _value != null ? _value.GetType() : typeof(void);
                else if (_usualType == UsualType.PTR)
                    rsType = typeof(IntPtr);
                else if (_usualType == UsualType.STRING)
                    rsType = typeof(String);
                else if (_usualType == UsualType.SYMBOL)
                    rsType = typeof(__Symbol);
                else if (_usualType == UsualType.NIL)
                    rsType = typeof(__Usual);
                else
                { }
                return rsType;
            }
        }


        /// <summary>
        /// Bitwise complement of the integer payload, keeping the tag: INT 0 becomes INT -1, and
        /// INT64 5 becomes INT64 -6. FLOAT and all other tags raise a unary error.
        /// </summary>
        public static __Usual operator ~(__Usual u)
        {
            var uType = u.UsualType;
            __Usual uReturn;
            if (uType == UsualType.INT)
                uReturn = (__Usual)(~u._valueNoGC.i);
            else if (uType == UsualType.INT64)
                uReturn = (__Usual)(~u._valueNoGC.i64);
            else
                throw Error.UsualUnaryOpError("~", u);
            return uReturn;
        }

        internal bool IsNil
        {
            // A usual counts as nil when tagged NIL, or when an ARRAY or OBJECT tag holds a null
            // reference. A STRING with a null payload and a PTR of IntPtr.Zero are not nil here.
            get => ((_usualType == UsualType.NIL) || (((_usualType == UsualType.ARRAY) || (_usualType == UsualType.OBJECT)) && (_value == null)));
        }

        internal bool IsDate
        {
            get => _usualType == UsualType.DATE;
        }

        /// <summary>
        /// Always delegates to UsualEquals with the "==" label, including for two strings; the
        /// string special case exists only in != and in the inexact comparisons.
        /// </summary>
        public static bool operator ==(__Usual leftOperand, __Usual rightOperand)
        {
            return leftOperand.UsualEquals(rightOperand, "==");
        }


        /// <summary>
        /// Goes through the date conversion first, so NIL becomes the date built from 0 before the
        /// cast to DateTime, and any non-date tag raises a DATE conversion error.
        /// </summary>
        public DateTime ToDateTime(IFormatProvider provider)
        {
            return (DateTime)(__VODate)this;
        }

        public static bool __InexactNotEquals(__Usual uL, __Usual uR)
        {
            // Two strings are compared with __StringNotEquals. An empty STRING against NIL, in
            // either order, returns false, so "" <> NIL is false. A non-empty string against NIL,
            // and every other pair, falls to the negated UsualEquals with the "<>" label.
            bool lReturn;
            if ((uL.UsualType == UsualType.STRING) && (uR.UsualType == UsualType.STRING))
            {
                lReturn = Functions.__StringNotEquals((string)uL._value, (string)uR._value);
            }
            else if (uL.UsualType == UsualType.STRING && uR.UsualType == UsualType.NIL && (string)uL != null && ((string)uL).Length == 0)
            {
                return false;
            }
            else if (uL.UsualType == UsualType.NIL && uR.UsualType == UsualType.STRING && (string)uR != null && ((string)uR).Length == 0)
            {
                return false;
            }
            else
            {
                lReturn = !(uL.UsualEquals(uR , "<>"));
            }

            return lReturn;
        }

        static public bool __InexactNotEquals(__Usual ul, string uR)
        {
            bool lReturn;
            // Like the string overload of __InexactEquals, a left operand that is not STRING
            // raises ArgsIncompatible instead of being converted.
            if ((ul.UsualType == UsualType.STRING))
            {
                lReturn = Functions.__StringNotEquals(((string)ul), uR);
            }
            else
            {
                throw Error.UsualBinaryOpError("<>", true, SR.GetString("ArgsIncompatible"), ul, uR);
            }

            return lReturn;
        }

        internal bool IsCodeBlock
        {
            get => _usualType == UsualType.CODEBLOCK;
        }

        /// <summary>
        /// Returns ToString for every tag, unlike the implicit string conversion, which throws for
        /// anything but STRING, SYMBOL and NIL.
        /// </summary>
        public String AsString()
        {
            return this.ToString();
        }

        internal bool IsInteger
        {
            // True for INT or INT64; the bitwise and shift operators accept exactly these two
            // tags.
            get => _usualType == UsualType.INT || _usualType == UsualType.INT64;
        }

        // Binary Logical Operators (non-QQ)
        // =========================================================================
        public static __Usual operator |(__Usual leftOperand, __Usual rightOperand)
        {
            // Bitwise OR follows the same rules as &: only INT and INT64 operands, an INT
            // sign-extended when paired with INT64, and an INT64 result for mixed pairs. For
            // example, INT 1 | INT64 2 gives INT64 3.
            var leftOperandType = leftOperand.UsualType;
            var rightOperandType = rightOperand.UsualType;
            __Usual uReturn;
            if (leftOperandType == UsualType.INT)
                if (rightOperandType == UsualType.INT)
                    uReturn = (__Usual)(leftOperand._valueNoGC.i | rightOperand._valueNoGC.i);
                else if (rightOperandType == UsualType.INT64)
                    uReturn = (__Usual)(leftOperand._valueNoGC.i | rightOperand._valueNoGC.i64);
                else
                    throw Error.UsualBinaryOpError("|", false, SR.GetString("ArgNotInteger"), leftOperand, rightOperand);
            else if (leftOperandType == UsualType.INT64)
                if (rightOperandType == UsualType.INT)
                    uReturn = (__Usual)(leftOperand._valueNoGC.i64 | rightOperand._valueNoGC.i);
                else if (rightOperandType == UsualType.INT64)
                    uReturn = (__Usual)(leftOperand._valueNoGC.i64 | rightOperand._valueNoGC.i64);
                else
                    throw Error.UsualBinaryOpError("|", false, SR.GetString("ArgNotInteger"), leftOperand, rightOperand);
            else
                throw Error.UsualBinaryOpError("|", true, SR.GetString("ArgNotInteger"), leftOperand, rightOperand);
            return uReturn;
        }


        internal bool IsLong
        {
            // True for the 32-bit INT tag only; INT64 values report false.
            get => _usualType == UsualType.INT;
        }

        /// <summary>
        /// Uses the implicit ushort conversion; its errors name the type WORD, and FLOAT ignores
        /// VO11.
        /// </summary>
        public UInt16 ToUInt16(IFormatProvider provider)
        {
            return (UInt16)this;
        }


        /// <summary>
        /// Every pair is computed with Math.Pow on doubles and converted back through the double
        /// conversion, so the result is always FLOAT, even for integers. INT 2 ^ INT 3 gives FLOAT
        /// 8, and 2 ^ -1 gives FLOAT 0.5. A non-numeric left operand is reported with the flag true
        /// and a right one with false, both with ArgNotNumeric.
        /// </summary>
        public static __Usual __Pow(__Usual leftOperand, __Usual rightOperand)
        {
            var leftOperandType = leftOperand.UsualType;
            var rightOperandType = rightOperand.UsualType;
            __Usual uReturn;
            if (leftOperandType == UsualType.INT)
                if (rightOperandType == UsualType.INT)
                    uReturn = (__Usual)System.Math.Pow((Double)(leftOperand._valueNoGC.i), (Double)(rightOperand._valueNoGC.i));
                else if (rightOperandType == UsualType.INT64)
                    uReturn = (__Usual)System.Math.Pow((Double)leftOperand._valueNoGC.i, (Double)rightOperand._valueNoGC.i64);
                else if (rightOperandType == UsualType.FLOAT)
                    uReturn = (__Usual)System.Math.Pow((Double)leftOperand._valueNoGC.i, (Double)rightOperand._valueNoGC.f);
                else
                    throw Error.UsualBinaryOpError("^", false, SR.GetString("ArgNotNumeric"), leftOperand, rightOperand);
            else if (leftOperandType == UsualType.INT64)
                if (rightOperandType == UsualType.INT)
                    uReturn = (__Usual)System.Math.Pow((Double)leftOperand._valueNoGC.i64, (Double)(rightOperand._valueNoGC.i));
                else if (rightOperandType == UsualType.INT64)
                    uReturn = (__Usual)System.Math.Pow((Double)leftOperand._valueNoGC.i64, (Double)(rightOperand._valueNoGC.i64));
                else if (rightOperandType == UsualType.FLOAT)
                    uReturn = (__Usual)System.Math.Pow((Double)leftOperand._valueNoGC.i64, (Double)rightOperand._valueNoGC.f);
                else
                    throw Error.UsualBinaryOpError("^", false, SR.GetString("ArgNotNumeric"), leftOperand, rightOperand);
            else if (leftOperandType == UsualType.FLOAT)
                if (rightOperandType == UsualType.INT)
                    uReturn = (__Usual)System.Math.Pow((Double)leftOperand._valueNoGC.f, (Double)(rightOperand._valueNoGC.i));
                else if (rightOperandType == UsualType.INT64)
                    uReturn = (__Usual)System.Math.Pow((Double)leftOperand._valueNoGC.f, (Double)(rightOperand._valueNoGC.i64));
                else if (rightOperandType == UsualType.FLOAT)
                    uReturn = (__Usual)System.Math.Pow((Double)leftOperand._valueNoGC.f, (Double)rightOperand._valueNoGC.f);
                else
                    throw Error.UsualBinaryOpError("^", false, SR.GetString("ArgNotNumeric"), leftOperand, rightOperand);
            else
                throw Error.UsualBinaryOpError("^", true, SR.GetString("ArgNotNumeric"), leftOperand, rightOperand);
            return uReturn;
        }


        /// <summary>
        /// Upper-case tag name. OBJECT gives the payload's full type name, or an empty string when
        /// the payload is null, and NIL gives "USUAL". A tag with no branch, such as PSZ, gives an
        /// empty string.
        /// </summary>
        internal string TypeString
        {
            get
            {
                string rsType = "";
                if (_usualType == UsualType.ARRAY)
                    rsType = "ARRAY";
                else if (_usualType == UsualType.CODEBLOCK)
                    rsType = "CODEBLOCK";
                else if (_usualType == UsualType.DATE)
                    rsType = "DATE";
                else if (_usualType == UsualType.FLOAT)
                    rsType = "FLOAT";
                else if (_usualType == UsualType.INT)
                    rsType = "INT";
                else if (_usualType == UsualType.INT64)
                    rsType = "INT64";
                else if (_usualType == UsualType.LOGIC)
                    rsType = "LOGIC";
                else if (_usualType == UsualType.OBJECT)
                    rsType = _value != null ? _value.GetType().FullName : "";
                else if (_usualType == UsualType.PTR)
                    rsType = "PTR";
                else if (_usualType == UsualType.STRING)
                    rsType = "STRING";
                else if (_usualType == UsualType.SYMBOL)
                    rsType = "SYMBOL";
                else if (_usualType == UsualType.NIL)
                    rsType = "USUAL";
                else
                { }
                return rsType;
            }
        }


        /// <summary>
        /// conversion psz to usual!
        /// </summary>
        /// <param name="p"></param>
        [DebuggerNonUserCode]
        public static __Usual Psz2Usual(PszPointer p)
        {
            // Builds a PSZ-tagged usual with the text copied into _value, unlike the implicit
            // PszPointer conversion, which yields a STRING usual.
            return new __Usual(p);
        }


        /// <summary>
        /// Only LOGIC is accepted; an INT or any other tag raises a unary error. The negated value
        /// is built as a usual and turned back into bool by the implicit bool conversion on return,
        /// so NOT true gives false.
        /// </summary>
        public static bool operator !(__Usual u)
        {
            __Usual res;
            if (u.UsualType == UsualType.LOGIC)
                res = (__Usual)((u._valueNoGC.l) ? false : true);
            else
                throw Error.UsualUnaryOpError("!", u);
            return res;
        }

        internal bool IsString
        {
            get => _usualType == UsualType.STRING;
        }

        /// <summary>
        /// Uses the implicit short conversion, including VO11 rounding of FLOAT values and the
        /// SHORT overflow error.
        /// </summary>
        public Int16 ToInt16(IFormatProvider provider)
        {
            return (Int16)this;
        }


        /// <summary>
        /// Arithmetic right shift: the sign bit is copied in, so INT -8 &gt;&gt; 1 gives -4. As
        /// with &lt;&lt;, the count must be INT and is masked to its low five or six bits.
        /// </summary>
        public static __Usual operator >>(__Usual leftOperand, __Usual rightOperand)
        {
            var leftOperandType = leftOperand.UsualType;
            var rightOperandType = rightOperand.UsualType;
            __Usual uReturn;
            if (leftOperandType == UsualType.INT)
                if (rightOperandType == UsualType.INT)
                    uReturn = (__Usual)(leftOperand._valueNoGC.i >> rightOperand._valueNoGC.i);
                else
                    throw Error.UsualBinaryOpError(">>", false, SR.GetString("ArgNotInt32"), leftOperand, rightOperand);
            else if (leftOperandType == UsualType.INT64)
                if (rightOperandType == UsualType.INT)
                    uReturn = (__Usual)(leftOperand._valueNoGC.i64 >> rightOperand._valueNoGC.i);
                else
                    throw Error.UsualBinaryOpError(">>", false, SR.GetString("ArgNotInt32"), leftOperand, rightOperand);
            else
                throw Error.UsualBinaryOpError(">>", true, SR.GetString("ArgNotInteger"), leftOperand, rightOperand);
            return uReturn;
        }

        internal bool IsLogic
        {
            get => _usualType == UsualType.LOGIC;
        }

        /// <summary>
        /// Converts through double first, so only tags the double conversion accepts work, and the
        /// decimal carries the double's precision. For example, INT64 9007199254740993 arrives as
        /// 9007199254740992.
        /// </summary>
        public decimal ToDecimal(IFormatProvider provider)
        {
            return (decimal)(Double)this;
        }

        /// <summary>
        /// One-letter type code. All three numeric tags give "N", strings give "C", PTR gives "-",
        /// symbols give "#" and NIL gives "U". OBJECT gives "O" even when it stands for a null
        /// codeblock or null object, and a tag with no branch, such as PSZ, gives an empty string.
        /// </summary>
        internal String ValType
        {
            get
            {
                string rsType="";
                if (_usualType == UsualType.ARRAY)
                    rsType = "A";
                else if (_usualType == UsualType.CODEBLOCK)
                    rsType = "B";
                else if (_usualType == UsualType.DATE)
                    rsType = "D";
                else if (_usualType == UsualType.FLOAT)
                    rsType = "N";
                else if (_usualType == UsualType.INT)
                    rsType = "N";
                else if (_usualType == UsualType.INT64)
                    rsType = "N";
                else if (_usualType == UsualType.LOGIC)
                    rsType = "L";
                else if (_usualType == UsualType.OBJECT)
                    rsType = "O";
                else if (_usualType == UsualType.PTR)
                    rsType = "-";
                else if (_usualType == UsualType.STRING)
                    rsType = "C";
                else if (_usualType == UsualType.SYMBOL)
                    rsType = "#";
                else if (_usualType == UsualType.NIL)
                    rsType = "U";
                else
                { }
                return rsType;
            }
        }

        internal bool IsSymbol
        {
            get => _usualType == UsualType.SYMBOL;
        }

        /// <summary>
        /// Mirror of ++: subtracts one within the same tag, using a float built from 1.0 for FLOAT
        /// and one step of the date type's subtraction for DATE.
        /// </summary>
        public static __Usual operator --(__Usual u)
        {
            var uType = u.UsualType;
            __Usual uReturn;
            if (uType == UsualType.INT)
                uReturn = (__Usual)(u._valueNoGC.i - 1);
            else if (uType == UsualType.INT64)
                uReturn = (__Usual)(u._valueNoGC.i64 - 1);
            else if ((uType == UsualType.FLOAT))
                uReturn = (__Usual)(u._valueNoGC.f - new __VOFloat(1.0, 0, 0));
            else if (uType == UsualType.DATE)
                uReturn = (__Usual)(u._valueNoGC.d - 1);
            else
                throw Error.UsualUnaryOpError("--", u);
            return uReturn;
        }

        /// <summary>
        /// Numeric pairs promote as in the other operators: INT plus INT stays INT, any INT64 makes
        /// INT64, and any FLOAT makes FLOAT, so INT 2 + INT64 3 gives INT64 5. STRING plus STRING
        /// concatenates, and DATE plus a number moves the date through the date type's addition, a
        /// FLOAT being converted to double first. A number on the left rejects a DATE on the right.
        /// </summary>
        public static __Usual operator +(__Usual leftOperand, __Usual rightOperand)
        {
            var leftOperandType = leftOperand.UsualType;
            var rightOperandType = rightOperand.UsualType;
            __Usual uReturn;
            if (leftOperandType == UsualType.INT)
                if (rightOperandType == UsualType.INT)
                    uReturn = (__Usual)(leftOperand._valueNoGC.i + rightOperand._valueNoGC.i);
                else if (rightOperandType == UsualType.INT64)
                    uReturn = (__Usual)(leftOperand._valueNoGC.i + rightOperand._valueNoGC.i64);
                else if (rightOperandType == UsualType.FLOAT)
                    uReturn = (__Usual)((__VOFloat)(leftOperand._valueNoGC.i) + rightOperand._valueNoGC.f);
                else
                    throw Error.UsualBinaryOpError("+", false, SR.GetString("ArgNotNumeric"), leftOperand, rightOperand);
            else if (leftOperandType == UsualType.INT64)
                if (rightOperandType == UsualType.INT)
                    uReturn = (__Usual)(leftOperand._valueNoGC.i64 + rightOperand._valueNoGC.i);
                else if (rightOperandType == UsualType.INT64)
                    uReturn = (__Usual)(leftOperand._valueNoGC.i64 + rightOperand._valueNoGC.i64);
                else if (rightOperandType == UsualType.FLOAT)
                    uReturn = (__Usual)((__VOFloat)(leftOperand._valueNoGC.i64) + rightOperand._valueNoGC.f);
                else
                    throw Error.UsualBinaryOpError("+", false, SR.GetString("ArgNotNumeric"), leftOperand, rightOperand);
            else if (leftOperandType == UsualType.FLOAT)
                if (rightOperandType == UsualType.INT)
                    uReturn = (__Usual)(leftOperand._valueNoGC.f + ((__VOFloat)(rightOperand._valueNoGC.i)));
                else if (rightOperandType == UsualType.INT64)
                    uReturn = (__Usual)(leftOperand._valueNoGC.f + ((__VOFloat)(rightOperand._valueNoGC.i64)));
                else if ((rightOperandType == UsualType.FLOAT))
                    uReturn = (__Usual)(leftOperand._valueNoGC.f + rightOperand._valueNoGC.f);
                else
                    throw Error.UsualBinaryOpError("+", false, SR.GetString("ArgNotNumeric"), leftOperand, rightOperand);
            else if (leftOperandType == UsualType.STRING)
                if (rightOperandType == UsualType.STRING)
                    uReturn = (__Usual)(((String)leftOperand._value) + ((String)rightOperand._value));
                else
                    throw Error.UsualBinaryOpError("+", false, SR.GetString("ArgNotString"), leftOperand, rightOperand);
            else if (leftOperandType == UsualType.DATE)
                if (rightOperandType == UsualType.INT)
                    uReturn = (__Usual)(leftOperand._valueNoGC.d + rightOperand._valueNoGC.i);
                else if (rightOperandType == UsualType.INT64)
                    uReturn = (__Usual)(leftOperand._valueNoGC.d + rightOperand._valueNoGC.i64);
                else if (rightOperandType == UsualType.FLOAT)
                    uReturn = (__Usual)(leftOperand._valueNoGC.d + (Double)rightOperand._valueNoGC.f);
                else
                    throw Error.UsualBinaryOpError("+", false, SR.GetString("ArgNotNumeric"), leftOperand, rightOperand);
            else
                throw Error.UsualBinaryOpError("+", true, SR.GetString("InvalidArgType"), leftOperand, rightOperand);
            return uReturn;
        }

        /// <summary>
        /// Uses the implicit bool conversion, so nonzero integers are true, NIL is false and FLOAT
        /// raises a LOGIC error.
        /// </summary>
        public bool ToBoolean(IFormatProvider provider)
        {
            return (Boolean)this;
        }

        /// <summary>
        /// Uses the implicit uint conversion, which also accepts PTR; its errors name the type
        /// DWORD.
        /// </summary>
        public UInt32 ToUInt32(IFormatProvider provider)
        {
            return (UInt32)this;
        }
        /// <summary>
        /// Uses the implicit ulong conversion, where INT is read as an unsigned 32-bit value before
        /// widening.
        /// </summary>
        public UInt64 ToUInt64(IFormatProvider provider)
        {
            return (UInt64)this;
        }


        // internal fields
        private readonly object _value;
        /// <summary>
        /// Storage for value payloads, read through the field that matches the tag: i, i64, f, d,
        /// l, p or s. _value above holds the reference payloads: strings, arrays, codeblocks,
        /// objects and PSZ text.
        /// </summary>
        private readonly NonGCData _valueNoGC;
        /// <summary>
        /// The tag every member checks before touching a payload; it decides whether _value or
        /// _valueNoGC holds the meaningful value.
        /// </summary>
        private readonly UsualType _usualType;
        /// <summary>
        /// By-ref marker, set only through CreateRef and the (usual, bool) constructor; copies made
        /// any other way clear it.
        /// </summary>
        private readonly bool _IsByRef;
        /// <summary>
        /// Shared default instance, hidden from the debugger's member view; all of its fields keep
        /// their default values.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public static readonly __Usual _NIL;
        #endregion
    }
}
