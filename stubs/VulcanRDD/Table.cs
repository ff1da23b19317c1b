/*
 * A small stand-in written for this project: the shared base of its table drivers (DBF, DBFNTX,
 * SDF, DELIM). A derived driver holds numbered records and loads one with Read; this base moves
 * over them (top, bottom, goto, raw skip, with filters and SET DELETED through RDDBase.SkipFilter),
 * makes related child areas follow after each move, sorts a scope into another area, and turns
 * field values into the fixed-width text a table stores and back.
 * Its class name keeps it out of the driver list that DBInfo(103) builds.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Vulcan;
using Vulcan.Runtime;

namespace Vulcan.RDD
{
	public abstract class Table : RDDBase
	{
		protected static readonly Encoding Ansi = GetAnsi();
		protected const GenCodes EG_CREATE = (GenCodes)20;
		protected const GenCodes EG_DATAWIDTH = (GenCodes)34;
		protected const GenCodes EG_NOORDER = (GenCodes)36;
		protected const GenCodes EG_READONLY = (GenCodes)39;
		protected const SubCodes EDBF_READONLY = (SubCodes)1025;

		static Encoding GetAnsi()
		{
			try {
				return Encoding.GetEncoding(1252);
			}
			catch (Exception) {
				return Encoding.GetEncoding(28591);
			}
		}

		/// <summary>Loads record rec, or the blank phantom record past the last one (then EOF) when rec is 0 or too big.</summary>
		protected abstract void Read(uint rec);

		// The record order: physical here, the controlling order in DBFNTX. 0 means none.
		protected virtual uint First() => m_lRecCount > 0 ? 1u : 0u;
		protected virtual uint Last() => m_lRecCount;
		protected virtual uint Next(uint rec, int dir)
		{
			long r = (long)rec + dir;
			return r >= 1 && r <= m_lRecCount ? (uint)r : 0u;
		}

		public override bool SysName(ref string name)
		{
			name = GetType().Name;
			return true;
		}

		public override bool SetFieldExtent(uint uiCount)
		{
			m_uiFieldCount = 0;
			return base.SetFieldExtent(uiCount);
		}

		protected void Setup(DBOPENINFO info)
		{
			m_uiArea = info.uiArea;
			m_alias = info.sAlias;
			m_fShared = info.fShared;
			m_fReadOnly = info.fReadOnly;
		}

		/// <summary>The file name of an open or create request, with the default extension when it has none.</summary>
		protected static string FileName(DBOPENINFO info, string defExt)
		{
			string ext = info.sExt;
			if (String.IsNullOrEmpty(ext))
				ext = defExt;
			else if (ext == ".")
				ext = "";
			return info.sName + ext;
		}

		/// <summary>Where a new file goes: a relative name lands in SET DEFAULT or the current directory.</summary>
		protected static string NewFile(string name)
		{
			if (!Path.IsPathRooted(name))
				name = Path.Combine(String.IsNullOrEmpty(RT_Default) ? Directory.GetCurrentDirectory() : RT_Default, name);
			return Path.GetFullPath(name);
		}

		protected static FileStream NewStream(string name)
			=> CreateFileStream(name, FileMode.Create, FileAccess.ReadWrite, FileShare.None, 4096, FileOptions.RandomAccess);

		protected static int ReadAt(Stream s, long pos, byte[] buf, int count)
		{
			s.Seek(pos, SeekOrigin.Begin);
			int got = 0;
			while (got < count) {
				int n = s.Read(buf, got, count - got);
				if (n <= 0)
					break;
				got += n;
			}
			return got;
		}

		protected static void WriteAt(Stream s, long pos, byte[] buf, int count)
		{
			s.Seek(pos, SeekOrigin.Begin);
			s.Write(buf, 0, count);
		}

		#region Movement

		public override bool GoTo(uint lRec)
		{
			Read(lRec);
			m_fBof = m_lRecCount == 0;
			SyncChildren();
			return true;
		}

		public override bool GoToId(object lpitm)
		{
			object id = Plain(lpitm);
			if (id != null && !(id is double)) {
				PostError(GenCodes.EG_DATATYPE, SubCodes.EDB_GOTO, "GoToId");
				return false;
			}
			return GoTo(Convert.ToUInt32(id));
		}

		public override bool GoTop()
		{
			uint r = First();
			Read(r);
			m_fBof = r == 0;
			m_fTop = true;
			m_fBottom = false;
			bool ok = SkipFilter(1);
			m_fTop = false;
			SyncChildren();
			return ok;
		}

		public override bool GoBottom()
		{
			uint r = Last();
			Read(r);
			m_fBof = r == 0;
			m_fBottom = true;
			m_fTop = false;
			bool ok = SkipFilter(-1);
			m_fBottom = false;
			if (m_fBof && m_fEof)
				Read(0);
			SyncChildren();
			return ok;
		}

		public override bool SkipRaw(int lCount)
		{
			if (lCount == 0) {
				Read(m_lRecno);
				return true;
			}
			int dir = lCount > 0 ? 1 : -1;
			for (int i = 0; i != lCount; i += dir) {
				if (dir > 0) {
					if (m_fEof)
						break;
					Read(Next(m_lRecno, 1));
					m_fBof = false;
				}
				else {
					uint r = m_fEof ? Last() : Next(m_lRecno, -1);
					if (r == 0) {
						m_fBof = true;
						break;
					}
					Read(r);
					m_fBof = false;
				}
			}
			return true;
		}

		public override bool Skip(int lCount)
		{
			bool ok = base.Skip(lCount);
			SyncChildren();
			return ok;
		}

		public override bool Recno(ref object recno)
		{
			recno = (int)m_lRecno;
			return true;
		}

		public override bool Reccount(ref uint lpdwCount)
		{
			lpdwCount = m_lRecCount;
			return true;
		}

		/// <summary>A child follows its parent: by key when it has an order, else by record number.</summary>
		public override bool ChildSync(DBRELINFO lpdbri)
		{
			if (!RelEval(lpdbri))
				return GoTo(0);
			return RelSeek(Plain(m_valResult));
		}

		protected virtual bool RelSeek(object key) => GoTo(key is double d && d > 0 ? (uint)d : 0u);

		public override bool ForceRel() => SyncChildren();

		/// <summary>Copies the records of a scope into another area, ordered by the sort items.</summary>
		public override bool Sort(DBSORTINFO lpdbsi)
		{
			var recs = new List<uint>();
			var ev = new DBEVALINFO();
			ev.dbsci = lpdbsi.dbtri.dbsci;
			ev.itmBlock = new RuntimeCodeblock(a => { recs.Add(m_lRecno); return null; }, 0);
			if (!DbEval(ev))
				return false;
			var keys = new Dictionary<uint, object[]>();
			foreach (uint r in recs) {
				Read(r);
				object[] k = new object[lpdbsi.uiItemCount];
				for (int j = 0; j < k.Length; j++) {
					object v = null;
					GetValue((uint)lpdbsi.lpdbsItem[j].iField, ref v);
					v = Plain(v);
					if ((lpdbsi.lpdbsItem[j].iFlags & 1) != 0 && v is string s)
						v = s.ToUpperInvariant();
					k[j] = v;
				}
				keys[r] = k;
			}
			recs.Sort((a, b) => {
				for (int j = 0; j < lpdbsi.uiItemCount; j++) {
					int c = Compare(keys[a][j], keys[b][j]);
					if (c != 0)
						return (lpdbsi.lpdbsItem[j].iFlags & 256) != 0 ? -c : c;
				}
				return a.CompareTo(b);
			});
			foreach (uint r in recs) {
				Read(r);
				if (!TransRec(lpdbsi.dbtri))
					return false;
			}
			return true;
		}

		#endregion

		#region Values

		/// <summary>A value as a plain comparable object: strings, bools, doubles and DateTime (MinValue is the empty date).</summary>
		protected static object Plain(object v)
		{
			if (v is __Usual u)
				v = __Usual.ToObject(u);
			if (v is IFloat f)
				return f.Value;
			if (v is IDate d)
				return d.IsEmpty ? DateTime.MinValue : d.Value;
			if (v is string || v is bool || v is DateTime || v == null)
				return v;
			if (v is IConvertible c && c.GetTypeCode() >= TypeCode.SByte && c.GetTypeCode() <= TypeCode.Decimal)
				return Convert.ToDouble(v, CultureInfo.InvariantCulture);
			return v;
		}

		static int Rank(object v) => v == null ? 0 : v is bool ? 1 : v is double ? 2 : v is DateTime ? 3 : v is string ? 4 : 5;

		protected static int Compare(object a, object b)
		{
			if (a is string sa && b is string sb)
				return String.CompareOrdinal(sa, sb);
			if (a is double da && b is double db)
				return da.CompareTo(db);
			if (a is DateTime ta && b is DateTime tb)
				return ta.CompareTo(tb);
			if (a is bool ba && b is bool bb)
				return ba.CompareTo(bb);
			return Rank(a).CompareTo(Rank(b));
		}

		/// <summary>The text of a value for a C, N, D or L field, exactly as wide as the field; null after posting the error.</summary>
		protected string Encode(DBFFIELD f, object value)
		{
			object v = Plain(value);
			int len = (int)f.fieldLength;
			switch (f.fieldType) {
			case DBFFIELD.FieldType.Character:
			case DBFFIELD.FieldType.Memo:
				if (v is string s)
					return s.Length > len ? s.Substring(0, len) : s.PadRight(len);
				break;
			case DBFFIELD.FieldType.Number:
				if (v is double n) {
					string t = n.ToString("F" + f.fieldDecimals, CultureInfo.InvariantCulture);
					if (t.Length <= len)
						return t.PadLeft(len);
					PostError(EG_DATAWIDTH, SubCodes.ERDD_DATATYPE, "Encode");
					return null;
				}
				break;
			case DBFFIELD.FieldType.Date:
				if (v is DateTime dt)
					return dt == DateTime.MinValue ? new string(' ', len) : dt.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
				break;
			case DBFFIELD.FieldType.Logic:
				if (v is bool b)
					return b ? "T" : "F";
				break;
			}
			PostError(GenCodes.EG_DATATYPE, SubCodes.ERDD_DATATYPE, "Encode");
			return null;
		}

		/// <summary>The value of a field from its stored text.</summary>
		protected static object Decode(DBFFIELD f, string s)
		{
			string t = s.Trim();
			switch (f.fieldType) {
			case DBFFIELD.FieldType.Number:
				double d;
				Double.TryParse(t, NumberStyles.Float, CultureInfo.InvariantCulture, out d);
				return new DBFloat(d, (int)f.fieldLength, (int)f.fieldDecimals);
			case DBFFIELD.FieldType.Date:
				DateTime dt;
				return DateTime.TryParseExact(t, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt) ? dt : DateTime.MinValue;
			case DBFFIELD.FieldType.Logic:
				return t.Length > 0 && "TtYy".IndexOf(t[0]) >= 0;
			default:
				return s;
			}
		}

		#endregion
	}
}
