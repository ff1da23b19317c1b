/*
 * Holds helpers called from generated code. They cover joining strings while moving trailing
 * blanks to the end, filling every element of an array of any rank with empty strings, and an
 * overlap-aware copy of 16-bit units. They also convert strings to zero-terminated native byte
 * buffers, which are tracked in a caller-owned list until they are released together, and forward
 * begin-sequence entry and exit to runtime state. Also defined here are a flag holder for static
 * locals and two exception types.
 */
#pragma warning disable 1591

using System;
using System.Runtime;
using Vulcan.Runtime;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security;

namespace Vulcan.Internal
{
	[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
	public static class CompilerServices
	{
		/// <summary>
		/// Trims trailing blanks from both parts, joins them and pads the result to the combined
		/// original length, so the blanks move to the end. For example, "ab  " (4) and "cd " (3)
		/// give "abcd" padded to 7 characters.
		/// </summary>
		public static string StringSubtract(string l, string r)
		{
			return (l.TrimEnd() + r.TrimEnd()).PadRight(l.Length + r.Length);
		}
		public static void StringArrayInit(Array a)
		{
			// Collects each dimension's length and lets the recursive helper visit every index
			// tuple, starting from the last dimension.
			int rank = a.Rank;
			int[] counters = new int[rank];
			int[] uBounds = new int[rank];
			for (int i = rank - 1; i >= 0; i--)
				uBounds[i] = a.GetLength(i);
			StringArrayInitHelper(a, counters, uBounds, rank - 1);
		}
		/// <summary>
		/// counters holds the index tuple being built. Each level fixes counters[rank] and recurses
		/// to rank-1, and level 0 writes the element. A 2x3 array gets all 6 elements set to "". A
		/// dimension of length zero means nothing is written.
		/// </summary>
		private static void StringArrayInitHelper(Array s, Int32[] counters, Int32[] uBounds, Int32 rank)
		{
			if (rank == 0)
			{
				for (int i = 0; i < uBounds[0]; i++)
				{
					counters[rank] = i;
					s.SetValue("", counters);
				}
			}
			else
			{
				for (int i = 0; i < uBounds[rank]; i++)
				{
					counters[rank] = i;
					StringArrayInitHelper(s, counters, uBounds, rank - 1);
				}
			}
		}

		/// <summary>
		/// count is a number of 16-bit units, not bytes, so the source spans count*2 bytes in the
		/// overlap test below.
		/// </summary>
		unsafe public static IntPtr MemMove(IntPtr _dst, IntPtr _src, UInt32 count)
		{
			void* dst = (void*)_dst;
			void* src = (void*)_src;
			// Copies forward when the destination starts at or before the source, or at or past
			// the source's end. Otherwise the destination overlaps ahead of the source, so the
			// copy runs backward from the last unit and never overwrites units not yet read.
			// Example: src 100, dst 102, count 3: 102 is before 106, so the copy runs backward.
			if ((ulong)dst <= (ulong)src || (ulong)dst >= (ulong)src + (ulong)count * 2)
			{
				while (count-- > 0)
				{
                    *(UInt16*)dst = *(UInt16*)src;
                    dst = (UInt16*)dst + 1;
                    src = (UInt16*)src + 1;
                }
			}
			else
			{
                dst = (UInt16*)dst + count - 1;
                src = (UInt16*)src + count - 1;
				while (count-- > 0)
				{
                    *(UInt16*)dst = *(UInt16*)src;
                    dst = (UInt16*)dst - 1;
                    src = (UInt16*)src - 1;
				}
			}

			return _dst;
		}

		/// <summary>
		/// Encodes the string with the runtime's Windows code page and allocates len+1 bytes of
		/// HGlobal memory ending in a zero byte. A null or empty string gets a one-byte buffer
		/// holding only the terminator. Each buffer is appended to pszs, and that list must later
		/// go to String2PszRelease to be freed.
		/// </summary>
		[SecurityCritical()]
        unsafe public static IntPtr String2Psz(String s, List<IntPtr> pszs)
		{
			int len;
			IntPtr psz = IntPtr.Zero;
			if (s == null || s.Length == 0)
			{
				len = 0;
				psz = Marshal.AllocHGlobal(1);
			}
			else
			{
				System.Text.Encoding sysenc = System.Text.Encoding.GetEncoding((int)Vulcan.Runtime.State.WinCodePage);
				byte[] encodedBytes = sysenc.GetBytes(s);
				len = encodedBytes.Length;
				psz = Marshal.AllocHGlobal(len+1);
                Marshal.Copy(encodedBytes, 0, psz, len);
            }
            
            *((byte*)psz.ToPointer() + len) = 0;
            
            pszs.Add(psz);

			return psz;
		}
		/// <summary>
		/// Frees every pointer in the list and swallows exceptions, so one failure does not stop
		/// the rest. The list itself is left as it was.
		/// </summary>
		public static void String2PszRelease(List<IntPtr> pszs)
		{
			foreach (IntPtr psz in pszs)
			{
				try
				{
					Marshal.FreeHGlobal(psz);
				}
				catch (System.Exception){}
			}
		}

		/// <summary>
		/// Both sequence methods forward directly to Vulcan.Runtime.State.
		/// </summary>
		public static void EnterBeginSequence()
		{
			Vulcan.Runtime.State.EnterBeginSequence();
		}
		public static void ExitBeginSequence()
		{
			Vulcan.Runtime.State.ExitBeginSequence();
		}
	}

	public class StaticLocalInitFlag
	{
		public short State;
	}

	// Special exception used to transport exceptions from init procedures that are dynamically called to
	// the place where they are supposed to be thrown
	public class VulcanWrappedException : System.Exception
	{
		/// <summary>
		/// Holds the wrapped value as given. No message or inner exception is set.
		/// </summary>
		public object value;
		public VulcanWrappedException(object o)
		{
			value = o;
		}
	}
	/// <summary>
	/// Exception used when start method of a static local is called more than once. Normally used internally
	/// </summary>
	public class StaticLocalInitException : System.Exception
	{
		public StaticLocalInitException():base()
		{
		}
	}
}
