/*
 * Wraps a raw pointer to a zero-terminated byte string so it can be passed around like a managed
 * value. Text goes in through the string constructor, which stores the pointer returned by
 * String2Mem. It comes out through ToString, which reads Length bytes back with Mem2String.
 * Implicit conversions let the same pointer move to and from void*, byte*, sbyte*, IntPtr and
 * integer types without touching the bytes. Equality and hashing look only at the address, while
 * ordering and the + and - operators work on the decoded text. Free releases the buffer through
 * MemFree.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;

namespace Vulcan
{
    [DebuggerDisplay("{DebuggerString(),nq}", Type="PSZ")]
    [StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
    public unsafe partial struct PszPointer
    {
    
  /// <summary>
  /// The only state. A null value is what the debugger shows as NULL_PSZ, and it is treated as
  /// length zero and as empty.
  /// </summary>
  [System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private byte* m_value;
    
    public unsafe override string ToString()
    { return VulcanRTFuncs.Functions.Mem2String(m_value,this.Length); }
    
    #region Operators
    /// <summary>
    /// True when the pointer is null or when every byte before the terminator is a space, CR, LF or
    /// tab. For example, a buffer holding a space then a tab gives true, while a space then 'a'
    /// gives false.
    /// </summary>
    public unsafe bool IsEmpty
    {
    get {
      bool lEmpty = true;
      if(this.m_value != null) {
      int i = 1;
      for(; true; ) {
        // i runs one ahead, so i - 1 indexes the current byte. The scan ends at the first zero
        // byte or at the first non-blank byte, whichever comes first.
        byte chOne = this.m_value[i -1];
        if (chOne == 0) break;
        i++;
        if ((chOne != ' ') && (chOne != '\r') && (chOne != '\n') && (chOne != '\t')) {
        lEmpty = false;
        break;
        }
      }
      }
      return lEmpty;
    }
    }
    
  [SecurityCritical]
    public unsafe PszPointer(string s) 
    { m_value = (byte*) VulcanRTFuncs.Functions.String2Mem(s); }
    public unsafe PszPointer (IntPtr p)
    { m_value = (byte*) p; }
    public static bool operator > (PszPointer lhs, PszPointer rhs)
    { return lhs.GreaterThan(rhs); }
    public static unsafe implicit operator PszPointer (void* p)
    {return new PszPointer((IntPtr)p);}
    
    public static unsafe implicit operator PszPointer (byte* p)
    {return new PszPointer((IntPtr)p);}
    
    public static unsafe implicit operator PszPointer (sbyte* p)
    {return new PszPointer((IntPtr)p);}
    
    public static implicit operator PszPointer (IntPtr p)
    {return new PszPointer(p);}
    
    /// <summary>
    /// The int and uint conversions treat the number as an address, so 0 gives a null pointer.
    /// </summary>
    public static implicit operator PszPointer (int i)
    {return new PszPointer(new IntPtr(i));}
    
    public static unsafe implicit operator PszPointer (uint d)
    {return new PszPointer(new IntPtr(d));}
    
    public static unsafe implicit operator void* (PszPointer p)
    {return p.m_value;}
    
    public static unsafe implicit operator byte* (PszPointer p)
    {return p.m_value;}
    
    public static unsafe implicit operator sbyte* (PszPointer p)
    {return (sbyte*)p.m_value;}
    
    public static unsafe implicit operator IntPtr (PszPointer p)
    {return (IntPtr)p.m_value;}
    
    public static implicit operator string (PszPointer p)
    {return p.ToString();}
    
    public static unsafe implicit operator int (PszPointer p)
    {return (int)(IntPtr)p.m_value;}
    
    public static unsafe implicit operator long (PszPointer p)
    {return (long)(IntPtr)p.m_value;}
    
    public static unsafe implicit operator uint (PszPointer p)
    {return (uint)(int)(IntPtr)p.m_value;}
    
    public static bool operator != (PszPointer lhs, PszPointer rhs)
    { return !lhs.Equals(rhs); }
    
    /// <summary>
    /// Trims trailing blanks from the left text, appends the right text likewise trimmed, then pads
    /// with spaces back to the combined length, so inner blanks move to the end. For example, "ab
    /// " - "cd " gives "abcd" plus three spaces, length 7.
    /// </summary>
    public static PszPointer operator - (PszPointer lhs, PszPointer rhs)
        {
        string l = lhs.ToString();
        string r = rhs.ToString();
        int iLen = l.Length+r.Length;
        return new PszPointer ((l.TrimEnd() + r.TrimEnd()).PadRight(iLen));
        }
    
    public static PszPointer operator - (PszPointer lhs, string rhs)
        {
        string l = lhs.ToString();
        int iLen = l.Length+rhs.Length;
        return new PszPointer ((l.TrimEnd() + rhs.TrimEnd()).PadRight(iLen));
        }
    
    public static string operator - (string lhs, PszPointer rhs)
        {
        string r = rhs.ToString();
        int iLen = lhs.Length+r.Length;
        return (lhs.TrimEnd() + r.TrimEnd()).PadRight(iLen);
        }
    
    public static bool operator >= (PszPointer lhs, PszPointer rhs)
    { return !lhs.LessThan(rhs); }
    
    public static bool operator <= (PszPointer lhs, PszPointer rhs)
    { return !lhs.GreaterThan(rhs); }
    
    public static bool operator < (PszPointer lhs, PszPointer rhs)
    { return lhs.LessThan(rhs); }
    
    /// <summary>
    /// Compares addresses only, so two separate buffers with the same text are unequal here, even
    /// though LessThan and GreaterThan both return false for them.
    /// </summary>
    public bool Equals(PszPointer rhs)
    { return this.m_value == rhs.m_value; }
    
    public bool LessThan(PszPointer rhs)
    { return VulcanRTFuncs.Functions.__StringCompare(this.ToString(), rhs.ToString()) < 0; }
    
    public bool GreaterThan(PszPointer rhs)
    { return VulcanRTFuncs.Functions.__StringCompare(this.ToString(), rhs.ToString()) > 0; }
    
    public override bool Equals(object o)
    {
    if ((o != null) && (o.GetType() == typeof(PszPointer)))
        return Equals((PszPointer)o);
    else return false;
    }
    #endregion
    
    
    
    public override int GetHashCode()
    { return ((IntPtr)this.m_value).GetHashCode(); }
    
    
    
    /// <summary>
    /// Counts bytes up to the first zero byte on every read, and a null pointer yields 0. ToString
    /// relies on this count.
    /// </summary>
    public unsafe uint Length
    {
    get {
        uint uLength=0;
        if (m_value != null)
        {
        while (m_value[uLength] != '\0') uLength++;
        }
        return uLength;
    }
    }
    
    /// <summary>
    /// Only this copy's field is set to null; other copies of the struct still hold the released
    /// address.
    /// </summary>
    public unsafe void Free()
    {
    if (this.m_value != null)
        {
        VulcanRTFuncs.Functions.MemFree(this.m_value);
        this.m_value = null;
        }
    }
    internal string DebuggerString()
    { return IsNull ? "NULL_PSZ" : ToString(); }
    
    public unsafe bool IsNull
    {
    get {return (m_value == null);}
    }
    
    public static bool operator == (PszPointer lhs, PszPointer rhs)
    { return lhs.Equals(rhs); }
    
    /// <summary>
    /// The offset is applied directly to the pointer, with no check against Length.
    /// </summary>
    public unsafe byte this[uint offset]
    {
    get {return m_value[offset];}
    set {m_value[offset] = (byte)value;}
    }
    
    public unsafe IntPtr Address
    {
    get {return (IntPtr)this.m_value;}
    }
    
    /// <summary>
    /// Each result comes from the string constructor, so it is a new buffer separate from both
    /// operands.
    /// </summary>
    public static PszPointer operator + (PszPointer lhs, PszPointer rhs)
    { return new PszPointer (lhs.ToString() + rhs.ToString()); }
    
    public static PszPointer operator + (PszPointer lhs, string rhs)
    { return new PszPointer (lhs.ToString() + rhs); }
    
    public static string operator + (string lhs, PszPointer rhs)
    { return lhs + rhs.ToString (); }
    }
}
