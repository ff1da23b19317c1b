using System;
using System.Runtime.InteropServices;

namespace Vulcan
{
	/// <summary>
	/// The kind of value a __Usual holds; the numbers are those of Error.UsualTypeToType.
	/// </summary>
	public enum UsualType
	{
		NIL = 0,
		INT = 1,
		DATE = 2,
		FLOAT = 3,
		ARRAY = 5,
		OBJECT = 6,
		STRING = 7,
		LOGIC = 8,
		CODEBLOCK = 9,
		SYMBOL = 10,
		PSZ = 17,
		PTR = 18,
		INT64 = 22
	}

	/// <summary>
	/// The unmanaged part of a __Usual: one value at a time, all fields overlaid.
	/// </summary>
	[StructLayout(LayoutKind.Explicit)]
	internal struct NonGCData
	{
		[FieldOffset(0)] public int i;
		[FieldOffset(0)] public long i64;
		[FieldOffset(0)] public __VOFloat f;
		[FieldOffset(0)] public __VODate d;
		[FieldOffset(0)] public bool l;
		[FieldOffset(0)] public IntPtr p;
		[FieldOffset(0)] public __Symbol s;
	}

	/// <summary>
	/// One field of a join: the work area it comes from and its 0-based position there.
	/// </summary>
	public struct _JOINFIELD
	{
		public uint uiSrcSel;
		public uint uiSrcPos;
	}
}
