using System;
using Vulcan.Runtime;

namespace Vulcan.RDD
{
	/// <summary>
	/// One field of a transfer: source and destination field, both 0-based.
	/// </summary>
	public struct DBTRANSITEM
	{
		public uint uiSource;
		public uint uiDest;
	}

	/// <summary>
	/// One sort key: the 0-based field and its flags (1 ignore case, 4 numeric, 256 descending).
	/// </summary>
	public struct DBSORTITEM
	{
		public int iField;
		public int iFlags;
	}

	/// <summary>
	/// The filter of a work area: its text, its block and whether it is set.
	/// </summary>
	public struct DBFILTERINFO
	{
		public ICodeblock itmCobExpr;
		public string abFilterText;
		public bool fFilter;
	}

	/// <summary>
	/// A lock request: the method, the record for record locks, and the result.
	/// </summary>
	public struct DBLOCKINFO
	{
		public enum LockMethod
		{
			DBLM_EXCLUSIVE = 1,
			DBLM_MULTIPLE = 2,
			DBLM_FILE = 3
		}
		public object itmRecID;
		public LockMethod uiMethod;
		public bool fResult;
	}

	public enum LockMode
	{
		Header,
		Append
	}

	public enum DBRecordInfo
	{
		DBRI_DELETED = 1,
		DBRI_LOCKED = 2,
		DBRI_RECSIZE = 3,
		DBRI_RECNO = 4,
		DBRI_UPDATED = 5
	}

	public enum DBFieldInfo
	{
		DBS_NAME = 1,
		DBS_TYPE = 2,
		DBS_LEN = 3,
		DBS_DEC = 4,
		DBS_ALIAS = 5,
		DBS_STRUCT = 998,
		DBS_PROPERTIES = 999
	}

	public enum DBInfo
	{
		DBI_CANPUTREC = 2,
		DBI_GETHEADERSIZE = 3,
		DBI_LASTUPDATE = 4,
		DBI_GETDELIMITER = 5,
		DBI_SETDELIMITER = 6,
		DBI_GETRECSIZE = 7,
		DBI_GETLOCKARRAY = 8,
		DBI_TABLEEXT = 9,
		DBI_READONLY = 10,
		DBI_ISFLOCK = 20,
		DBI_CHILDCOUNT = 22,
		DBI_FILEHANDLE = 23,
		DBI_FULLPATH = 24,
		DBI_ISANSI = 25,
		DBI_BOF = 26,
		DBI_EOF = 27,
		DBI_DBFILTER = 28,
		DBI_FOUND = 29,
		DBI_FCOUNT = 30,
		DBI_LOCKCOUNT = 31,
		DBI_VALIDBUFFER = 32,
		DBI_ALIAS = 33,
		DBI_GETSCOPE = 34,
		DBI_LOCKOFFSET = 35,
		DBI_SHARED = 36,
		DBI_MEMOEXT = 37,
		DBI_MEMOHANDLE = 38,
		DBI_DB_VERSION = 101,
		DBI_MEMOFIELD = 104,
		DBI_VO_MACRO_SYNTAX = 105,
		DBI_RDD_OBJECT = 106
	}

	public enum DBOrderInfo
	{
		DBOI_CONDITION = 1,
		DBOI_EXPRESSION = 2,
		DBOI_POSITION = 3,
		DBOI_RECNO = 4,
		DBOI_NAME = 5,
		DBOI_NUMBER = 6,
		DBOI_BAGNAME = 7,
		DBOI_BAGEXT = 8,
		DBOI_ISDESC = 22,
		DBOI_KEYCOUNT = 26,
		DBOI_SCOPETOP = 39,
		DBOI_SCOPEBOTTOM = 40,
		DBOI_SCOPETOPCLEAR = 41,
		DBOI_SCOPEBOTTOMCLEAR = 42,
		DBOI_UNIQUE = 43,
		DBOI_ORDERCOUNT = 44
	}
}
