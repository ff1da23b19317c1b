/*
 * A FileStream whose reads, writes, seeks, length queries and locks call kernel32 directly on the
 * raw handle captured in the constructor, rather than the base implementations. The OS file
 * pointer is therefore the one position that all these overrides share. Flush() does nothing; only
 * Flush(true) asks the OS to commit to disk.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;

namespace Vulcan.RDD
{
	public class WFileStream:FileStream {

		IntPtr hnd;
		byte[] onebytebuf;
		
		[DllImport ("kernel32", SetLastError=true)]
		unsafe
			static extern bool ReadFile(IntPtr handle, byte* bytes,
					int numBytesToRead, out int numBytesRead,
					IntPtr mustBeZero);
		
		[DllImport ("kernel32", SetLastError=true)]
		unsafe
			static extern bool WriteFile(IntPtr hFile, byte* bytes,
					int nNumberOfBytesToWrite,
					out int lpNumberOfBytesWritten,
					int lpOverlapped);
			
		[DllImport ("kernel32", EntryPoint="SetFilePointer")]
		unsafe
			static extern int SetFilePointerWin32 (IntPtr handle, int lo,
					int* hi, SeekOrigin origin);
						
		[DllImport ("kernel32", SetLastError=true)]
		static extern bool LockFile (IntPtr hFile,
					       int dwFileOffsetLow,
					       int dwFileOffsetHigh,
					       int nNumberOfBytesToLockLow,
					       int nNumberOfBytesToLockHigh);
					
		[DllImport ("kernel32", SetLastError=true)]
		static extern bool UnlockFile (IntPtr hFile,
					       int dwFileOffsetLow,
					       int dwFileOffsetHigh,
					       int nNumberOfBytesToUnlockLow,
					       int nNumberOfBytesToUnlockHigh);
		
		[DllImport ("kernel32", SetLastError=true)]
		static extern bool FlushFileBuffers (IntPtr hFile);

		[DllImport ("kernel32", SetLastError=true)]
		internal static extern bool SetEndOfFile (IntPtr hFile);

		[DllImport ("kernel32", SetLastError=true)]
		internal static extern int GetFileSize (IntPtr hFile, out int highSize);
		
		public WFileStream(string path, FileMode mode, FileAccess access, FileShare share, int bufferSize, FileOptions options)
			: base(path, mode, access, share, bufferSize, options){
			hnd = SafeFileHandle.DangerousGetHandle();
			onebytebuf = new byte[1];
		}
			
		
		/// <summary>
		/// Splits offset into a low int and a high int passed by pointer, which SetFilePointer
		/// updates in place.
		/// </summary>
		public override unsafe long Seek (long offset, SeekOrigin origin)
		{
			// SetFilePointer takes the low part and a pointer to the high
			// part, and returns the new low part.
	
			int hi = (int) (offset >> 32);
			int result = SetFilePointerWin32 (hnd, (int)offset, &hi, origin);
	
			// The low part is cast to uint so it is never sign-extended: hi=1 with result=-1 gives
			// 0x1FFFFFFFF.
			return ((long)hi << 32) + (uint)result;
		}
		
		
		
		/// <summary>
		/// Sets the end of file at value, then restores the old position if that failed or if the
		/// old position lies before value. Otherwise the pointer stays at value: pos 500 with value
		/// 100 ends at 100.
		/// </summary>
		public override void SetLength (long value)
		{
			long pos = Seek (0, SeekOrigin.Current);
			Seek (value, SeekOrigin.Begin);
			
			bool r = SetEndOfFile (hnd);
			if (r == false || pos < value)
				Seek (pos, SeekOrigin.Begin);
			if (r == false)
				throw new IOException ("SetLength: File length change failed");
		}
			

		public override long Length {
			get {
				int hi = 0, lo = 0;
				// Without a native handle the base class answers. Otherwise the two 32-bit halves
				// are joined as in Seek.
				if (hnd == IntPtr.Zero)
					return base.Length;
				lo = GetFileSize (hnd, out hi);
				if (lo == -1)
					throw new IOException ("Could not retrieve file length");
				return ((long)hi << 32) + (uint)lo;
			}
		}
		
		

		/// <summary>
		/// Pins the array and reads straight into it at offset. The result may be smaller than
		/// count.
		/// </summary>
		public override unsafe int Read (byte[] bytes, int offset, int count)
		{
			bool r = false;
			int n = 0;
			fixed (byte *buf = bytes) {
				r = ReadFile (hnd, buf + offset, count, out n, IntPtr.Zero);
			}
	
			if (r == false)
				throw new IOException ("Read: File read failed");
	
			return (n);
		}
		
		
		public override unsafe void Write (byte[] bytes, int offset, int count)
		{
			bool r = false;
			int n = 0;

			fixed (byte *buf = bytes) {
				r = WriteFile (hnd, buf + offset, count, out n, 0);
			}

			if(r == false)
				throw new IOException ("Write: File write failed");
				
			// A partial write counts as a failure, not a short success.
			if(n != count)
				throw new IOException("Write: Not all bytes written to file");
			
		}
		
		public override void WriteByte(byte b){
			// Reuses the one-element array from the constructor instead of allocating on each
			// call.
			onebytebuf[0] = b;
			Write(onebytebuf, 0, 1);
		}
		
		public override void Lock(long position, long length){
			// Each long is split into 32-bit halves: position 0x100000010 becomes low 16, high 1.
			bool r = LockFile(hnd, (int) position, (int) (position >> 32), (int) length, (int) (length >> 32));
			if (r == false)
				throw new IOException ("Lock: File lock failed");
		}
		
		
		public override void Unlock(long position, long length){
			// The result is discarded, so a failed unlock throws nothing.
			UnlockFile(hnd, (int) position, (int) (position >> 32), (int) length, (int) (length >> 32));
		}
		
		public override void Flush(){
			
		}
		
		/// <summary>
		/// Commits to disk only when lCommit is true, and ignores the call's result.
		/// </summary>
		public void Flush(bool lCommit){
			if(lCommit){
				FlushFileBuffers(hnd);
			}
		}
		 
		
	}
}
