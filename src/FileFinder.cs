/*
 * Searches a directory for entries that match a path pattern and an attribute mask, then walks the
 * matches one at a time. All state is static and shared: FFirst fills aFiles, sets attribs and
 * positions curFile, FNext advances it, and FName, FSize, FDate, FTime and FAttrib read the entry
 * at curFile. curFile is 1-based, so 0 means there is no current entry and the readers return
 * empty or zero values.
 */
using System;
using System.Resources;
using System.IO;
using System.Runtime.InteropServices;
using Vulcan;
using VulcanRTFuncs;

[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
internal class FileFinder
{
	/// <summary>
	/// Matched entries for the current search: files first, then directories when the Directory bit
	/// was requested.
	/// </summary>
	internal static FileSystemInfo[] aFiles;
	internal static int curFile;
	internal static FileAttributes attribs;

	public FileFinder()
	{
	}
	private static
	bool
	__CheckAttribs()
	{
		// A file whose attributes are Archive|Hidden gives 0x22; against the default
		// Normal|Archive|ReadOnly mask it shares Archive, so it passes this test but is then
		// rejected by the Hidden check below.
		FileAttributes wAttrs = 
			aFiles[curFile - 1].Attributes & (FileAttributes) 0x7F;
			// FileAttributes.Archive | FileAttributes.Directory 
			// | FileAttributes.Hidden | FileAttributes.Normal
			// | FileAttributes.ReadOnly | FileAttributes.System
			// | FileAttributes.Temporary

		if (wAttrs == 0)
			return true;// 0 := NORMAL...

		if ((wAttrs & attribs) != 0)
		{
			// matches one or more
			bool bReply = true;

			if (((wAttrs & FileAttributes.Directory) != 0)
				&& ((attribs & FileAttributes.Directory) == 0))
			{
				return false;
			}
			if (((wAttrs & FileAttributes.Hidden) != 0)
				&& ((attribs & FileAttributes.Hidden) == 0))
			{
				return false;
			}
			if (((wAttrs & FileAttributes.System) != 0)
				&& ((attribs & FileAttributes.System) == 0))
			{
				return false;
			}
			return bReply;
		}
		else
		{
			return false;
		}
	}
	public 
	static
	bool
	FNext()
	{
		// Pre-increment moves off the current entry before testing, so the entry already returned
		// is not reported again.
		while ((++curFile) <= aFiles.Length)
		{ // find first 'acceptable' file...
			if (__CheckAttribs())
				break;
		}
		// Running past the last entry clears the search, so readers see curFile 0.
		if (curFile > aFiles.Length)
		{ // reset...
			aFiles = null;
			curFile = 0;
		}
		return curFile > 0;
	}
	public
	static
	string
	FTime()
	{
		string cReply = "";

		if (curFile > 0)
		{
			// Refresh re-reads the entry from disk, so the time reflects changes made since the
			// search ran.
			aFiles[curFile - 1].Refresh();
			cReply = Functions._TimeString(
				AdjustFileDateTime(aFiles[curFile - 1].LastWriteTime));
		}
		return cReply;
	}
	public
	static
	bool
	FFirst
 (string sFile, uint wAttr)
	{
		string sDir = "";
		string sFileRest = "";

		// A mask of 0 defaults to Normal|Archive|ReadOnly; any other value except 8 gets Archive
		// and ReadOnly added.
		if (wAttr == 0)
		{
			wAttr = (uint)(FileAttributes.Normal | FileAttributes.Archive
				| FileAttributes.ReadOnly);
		}
		else if (wAttr != 8)
		{
			wAttr |= (uint)(FileAttributes.Archive | FileAttributes.ReadOnly);
		}

		// State is cleared before the try, so a search that fails or throws leaves no current
		// entry.
		aFiles = null;
		curFile = 0;
		attribs = (FileAttributes) wAttr;

		try
		{
			sDir = Path.GetDirectoryName(sFile);
			if (String.IsNullOrEmpty(sDir))
				sDir = Environment.CurrentDirectory;
			sFileRest = Path.GetFileName(sFile);
			DirectoryInfo di = new DirectoryInfo(sDir);

			aFiles = di.GetFiles(sFileRest);
			// Directories are only listed when the caller's mask includes the Directory bit.
			if ((wAttr & (uint)FileAttributes.Directory) != 0)
			{
				DirectoryInfo[] ad = di.GetDirectories(sFileRest);

				if (ad.Length > 0)
				{
					System.Collections.ArrayList al = new System.Collections.ArrayList();

					al.AddRange(aFiles);
					al.AddRange(ad);

					aFiles = (FileSystemInfo[]) al.ToArray(typeof(FileSystemInfo));
				}
			}
			if (aFiles.Length > 0)
			{
				curFile = 1;
				// The first entry may fail the attribute test, in which case the search moves on
				// through Functions.FNext.
				if (!__CheckAttribs())
					Functions.FNext();
			}
		}
		catch (PathTooLongException)
		{
			// Only these two exceptions are turned into error codes; any other exception from the
			// path or directory calls propagates.
			Functions.FError(206);
		}
		catch (DirectoryNotFoundException)
		{
			Functions.FError(3);
		}
		return curFile > 0;
	}
	public
	static
	uint
	FFCount
 (string sFile, uint wAttr)
	{
		uint nCount = 0;

		if (Functions.FFirst(sFile, wAttr))
		{
			nCount++;
			while (Functions.FNext())
				nCount++;
			// Counting consumes the enumeration, so the search is started again to leave it at its
			// first match.
			Functions.FFirst(sFile, wAttr);
		}

		return nCount;
	}
	public
	static
	uint
	FAttrib()
	{
		uint wAttr = 0u;

		if (curFile > 0)
		{
			aFiles[curFile - 1].Refresh();
			wAttr = (uint) aFiles[curFile - 1].Attributes;
		}

		return wAttr;
	}
	public
	static
	__VODate
	FDate
()
	{
		__VODate dReply = new  __VODate();

		if (curFile > 0)
		{
			aFiles[curFile - 1].Refresh();
			dReply = (__VODate)(AdjustFileDateTime(
				aFiles[curFile - 1].LastWriteTime));
		}
		return dReply;
	}
	public
	static
	string
	FName()
	{
		return (curFile == 0) ? "" : aFiles[curFile - 1].Name;
	}
	static private DateTime
	AdjustFileDateTime(DateTime dt)
	{
		DateTime dtNow = DateTime.Now;
		// A file written in July under DST and read in January loses an hour; one written in
		// January and read in July gains an hour.
		bool bInEffect = dtNow.IsDaylightSavingTime();

		if (dt.IsDaylightSavingTime())
		{ // date corresponds to a moment that DST is in effect...
			if (!bInEffect)
			{ // DST is NOT in effect now
			  // (rollback 1-hr time difference)
				dt = dt - new TimeSpan(1, 0, 0);
			}
		}
		else
		{ // date corresponds to a moment that DST is NOT in
		  // effect...
			if (bInEffect)
			{ // DST is in effect now
			  // (add 1-hr time difference)
				dt = dt + new TimeSpan(1, 0, 0);
			}
		}
		return dt;
	}
	public
	static
	long
	FSize()
	{
		long nSize = 0;

		// Directory entries are not FileInfo, so they report size 0.
		if ((curFile > 0)
			&& (aFiles[curFile - 1].GetType() == typeof(FileInfo)))
		{
			aFiles[curFile - 1].Refresh();
			nSize = ((FileInfo) aFiles[curFile - 1]).Length;
		}

		return nSize;
	}
}
