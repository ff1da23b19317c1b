/*
 * Holds a logical value as an int and converts it to and from bool and __Usual. Values built from
 * a bool store 1 for true and 0 for false. The logical operators, equality and the bool conversion
 * test for exactly 1, while ! and ToString test for nonzero.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Vulcan {
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [DebuggerDisplay("{ToString(),nq}", Type = "LOGIC")]
    public struct __WinBool {
        [System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int m_value;

        /// <summary>
        /// Realiza la inicialización del valor lógico con base en un booleano.
        /// </summary>
        public __WinBool(bool lValue) {
            this.m_value = lValue ? 1 : 0;
        }

        #region Operators
        public static bool operator !(__WinBool op) {
            return (op.m_value == 0);
        }
        /// <summary>
        /// These are plain methods marked SpecialName because C# cannot overload || or &amp;&amp;
        /// with operator syntax. Languages that map op_LogicalOr and op_LogicalAnd can use them as
        /// operators.
        /// </summary>
        [SpecialName]
        public static bool op_LogicalOr(__WinBool lhs, __WinBool rhs) {
            return ((lhs.m_value == 1) || (rhs.m_value == 1));
        }
        [SpecialName]
        public static bool op_LogicalOr(bool lhs, __WinBool rhs) {
            return (lhs || (rhs.m_value == 1));
        }
        [SpecialName]
        public static bool op_LogicalOr(__WinBool lhs, bool rhs) {
            // When lhs holds 1 the bool rhs is not consulted; otherwise the result is rhs itself.
            return (lhs.m_value == 1 ? true : rhs);
        }
        public override string ToString() {
            return this.m_value != 0 ? ".T." : ".F.";
        }
        [SpecialName]
        public static bool op_LogicalAnd(__WinBool lhs, __WinBool rhs) {
            return ((lhs.m_value == 1) && (rhs.m_value == 1));
        }
        [SpecialName]
        public static bool op_LogicalAnd(bool lhs, __WinBool rhs) {
            return (lhs && (rhs.m_value == 1));
        }
        [SpecialName]
        public static bool op_LogicalAnd(__WinBool lhs, bool rhs) {
            // Mirrors the Or case: anything other than 1 on the left gives false without looking
            // at rhs.
            return (lhs.m_value != 1 ? false : rhs);
        }
        public static bool operator ==(__WinBool lhs, __WinBool rhs) {
            // Both sides are reduced to whether they hold 1 before comparing, so equality is by
            // truth value.
            return ((lhs.m_value == 1) == (rhs.m_value == 1));
        }
        public static bool operator ==(__WinBool lhs, bool rhs) {
            return ((lhs.m_value == 1) == rhs);
        }
        public static bool operator ==(bool lhs, __WinBool rhs) {
            return (lhs == (rhs.m_value == 1));
        }
        public static bool operator !=(__WinBool lhs, __WinBool rhs) {
            return !((lhs.m_value == 1) == (rhs.m_value == 1));
        }
        public static bool operator !=(__WinBool lhs, bool rhs) {
            return !((lhs.m_value == 1) == rhs);
        }
        public static bool operator !=(bool lhs, __WinBool rhs) {
            return !(lhs == (rhs.m_value == 1));
        }

        /// <summary>
        /// Accepts a boxed bool or a boxed __WinBool; any other type, and null, gives false.
        /// </summary>
        public override bool Equals(object o) {
            if ((o != null) && (o.GetType() == typeof(bool)))
                return ((bool)o == (m_value == 1));
            else if ((o != null) && (o.GetType() == typeof(__WinBool)))
                return (this == (__WinBool)o);
            else return false;
        }
        #endregion

        public override int GetHashCode() {
            // Hashes the stored int, so values built from the same bool hash the same.
            return m_value.GetHashCode();
        }
        #region Operators
        /// <summary>
        /// The cast to bool is done by __Usual's own conversion.
        /// </summary>
        public static implicit operator __WinBool(__Usual uValue) {
            return new __WinBool((bool)uValue);
        }
        public static implicit operator __WinBool(bool lValue) {
            return new __WinBool(lValue);
        }
        public static implicit operator bool(__WinBool sb) {
            return sb.m_value == 1;
        }
        public static implicit operator __Usual(__WinBool sb) {
            return (__Usual)(sb.m_value == 1);
        }
        #endregion
    }
}
