using System;
using System.Runtime.InteropServices;

namespace VulcanRTFuncs
{
	/// <summary>
	/// The @-functions of a Transform picture.
	/// </summary>
	[Flags]
	public enum TransformFunc
	{
		None = 0,
		Left = 1,
		Credit = 2,
		Date = 4,
		British = 8,
		NonTemplate = 16,
		Debit = 32,
		ZeroBlank = 64,
		ParenLeft = 128,
		ParenRight = 256,
		Upper = 512,
		YesNo = 1024
	}

	/// <summary>
	/// Ids of the runtime's string table; the member names are the resource keys. SetLiteral
	/// counts the literals from RT_MSG_LITERAL.
	/// </summary>
	public enum VOStringResources : uint
	{
		RT_MSG_LITERAL = 4000,
		RT_MSG_SHORT_TRUE,
		RT_MSG_SHORT_FALSE,
		RT_MSG_LONG_TRUE,
		RT_MSG_LONG_FALSE,
		RT_MSG_SHORT_YES,
		RT_MSG_SHORT_NO,
		RT_MSG_LONG_YES,
		RT_MSG_LONG_NO
	}

	/// <summary>
	/// The header in front of each block that MemAlloc hands out.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct MemBlockStart
	{
		public const uint MAGIC = 0x4D454D42;
		public uint dwMagic;
		public uint dwSize;
	}

	/// <summary>
	/// The closure of the field-name match blocks: the name looked for.
	/// </summary>
	internal sealed class FieldNameContext
	{
		public string cName;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct _WINFILETIME
	{
		public uint dwLowDateTime;
		public uint dwHighDateTime;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct RECT
	{
		public int left, top, right, bottom;
	}

	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct PAINTSTRUCT
	{
		public void* hdc;
		public int fErase;
		public RECT rcPaint;
		public int fRestore;
		public int fIncUpdate;
		public fixed byte rgbReserved[32];
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct BITMAPINFO
	{
		public uint biSize;
		public int biWidth;
		public int biHeight;
		public ushort biPlanes;
		public ushort biBitCount;
		public uint biCompression;
		public uint biSizeImage;
		public int biXPelsPerMeter;
		public int biYPelsPerMeter;
		public uint biClrUsed;
		public uint biClrImportant;
		public uint bmiColors;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct LOGPALETTE
	{
		public ushort palVersion;
		public ushort palNumEntries;
		public uint palPalEntry;
	}

	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct MEMORY_BASIC_INFORMATION
	{
		public void* BaseAddress;
		public void* AllocationBase;
		public uint AllocationProtect;
		public UIntPtr RegionSize;
		public uint State;
		public uint Protect;
		public uint Type;
	}

	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct _winSYSTEM_INFO
	{
		public ushort wProcessorArchitecture;
		public ushort wReserved;
		public uint dwPageSize;
		public void* lpMinimumApplicationAddress;
		public void* lpMaximumApplicationAddress;
		public UIntPtr dwActiveProcessorMask;
		public uint dwNumberOfProcessors;
		public uint dwProcessorType;
		public uint dwAllocationGranularity;
		public ushort wProcessorLevel;
		public ushort wProcessorRevision;
	}
}
