/*
 * A small stand-in written for this project: the DBF driver. It reads and writes dBASE III tables
 * in place through RDDBase's file stream: a 32-byte header (version, last update, record count,
 * header and record size), 32-byte field descriptors up to 0x0D, then fixed-width records, each
 * led by a deletion flag ('*' deleted). C, N, D, L and M fields; memo text lives in a side file
 * (.dbt) of 512-byte blocks, each text ended by 0x1A 0x1A, the first block holding the next free
 * block number. Appends, deletes, pack, zap, record and file locks, and the table facts DBInfo asks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Vulcan.Runtime;

namespace Vulcan.RDD
{
	public class DBF : Table
	{
		const int BlockSize = 512;
		const long LockBase = 1000000000L;
		FileStream _fs, _memo;
		byte[] _rec = new byte[0];
		DateTime _updated;
		bool _changed, _flock, _exportAppend;
		readonly List<uint> _locks = new List<uint>();

		long Offset(uint rec) => m_uiDataOffs + (long)(rec - 1) * m_uiRecSize;

		bool ReadOnlyError()
		{
			PostError(EG_READONLY, EDBF_READONLY, "DBF");
			return false;
		}

		#region Open, create, close

		public override bool Open(DBOPENINFO lpdboi)
		{
			Setup(lpdboi);
			string name = FileName(lpdboi, ".dbf");
			m_fDbt = false;
			try {
				_fs = _OpenFile(ref name, false);
				m_fileName = m_dbfName = name;
				byte[] h = new byte[32];
				ReadAt(_fs, 0, h, 32);
				int hdr = BitConverter.ToUInt16(h, 8), n = (hdr - 33) / 32;
				byte[] d = new byte[Math.Max(0, n) * 32];
				ReadAt(_fs, 32, d, d.Length);
				int count = 0;
				while (count < n && d[count * 32] != 0x0D)
					count++;
				SetFieldExtent((uint)count);
				uint off = 1;
				for (int i = 0; i < count; i++) {
					int p = i * 32, nameLen = Array.IndexOf(d, (byte)0, p, 11) - p;
					uint len = d[p + 16], dec = d[p + 17];
					if (d[p + 11] == 'C') {
						len += dec * 256;
						dec = 0;
					}
					var f = new DBFFIELD(Ansi.GetString(d, p, nameLen < 0 ? 11 : nameLen).Trim(), ((char)d[p + 11]).ToString(), len, dec);
					AddField(ref f);
					m_fieldOffsets[i] = off;
					off += len;
					m_fDbt |= f.fieldType == DBFFIELD.FieldType.Memo;
				}
				m_uiDataOffs = (uint)hdr;
				m_uiRecSize = BitConverter.ToUInt16(h, 10);
				m_lRecCount = (uint)Math.Min(BitConverter.ToUInt32(h, 4), (_fs.Length - hdr) / Math.Max(1u, m_uiRecSize));
				_updated = h[2] >= 1 && h[2] <= 12 && h[3] >= 1 && h[3] <= 31 ? new DateTime(1900 + h[1], h[2], h[3]) : DateTime.MinValue;
				_rec = new byte[m_uiRecSize];
				if (m_fDbt) {
					m_memoName = Path.ChangeExtension(name, ".dbt");
					_memo = _OpenFile(ref m_memoName, false);
				}
			}
			catch (Exception ex) {
				PostError(GenCodes.EG_OPEN, SubCodes.EDB_USE, ex);
				Dispose(true);
				return false;
			}
			return GoTop();
		}

		public override bool Create(DBOPENINFO lpdboi)
		{
			Setup(lpdboi);
			int n = (int)m_uiFieldCount, hdr = 32 * n + 33, size = 1;
			bool memo = false;
			for (int i = 0; i < n; i++) {
				DBFFIELD f = m_fields[i];
				uint len = f.fieldLength, dec = f.fieldDecimals;
				switch (f.fieldType) {
				case DBFFIELD.FieldType.Date: len = 8; dec = 0; break;
				case DBFFIELD.FieldType.Logic: len = 1; dec = 0; break;
				case DBFFIELD.FieldType.Memo: len = 10; dec = 0; memo = true; break;
				case DBFFIELD.FieldType.Character: len += dec * 256; dec = 0; break;
				case DBFFIELD.FieldType.Number: break;
				default: len = 0; break;
				}
				if (len == 0 || len > 65535 || (f.fieldType == DBFFIELD.FieldType.Number && (len > 20 || (dec > 0 && dec + 2 > len)))) {
					PostError(EG_CREATE, SubCodes.EDB_USE, "DBF.Create");
					return false;
				}
				f.fieldName = f.fieldName.ToUpperInvariant();
				if (f.fieldName.Length > 10)
					f.fieldName = f.fieldName.Substring(0, 10);
				f.fieldLength = len;
				f.fieldDecimals = dec;
				m_fields[i] = f;
				size += (int)len;
			}
			if (n == 0)
				return base.Create(lpdboi);
			byte[] b = new byte[hdr + 1];
			b[0] = (byte)(memo ? 0x83 : 0x03);
			BitConverter.GetBytes((ushort)hdr).CopyTo(b, 8);
			BitConverter.GetBytes((ushort)size).CopyTo(b, 10);
			for (int i = 0; i < n; i++) {
				int p = 32 + i * 32;
				Ansi.GetBytes(m_fields[i].fieldName, 0, m_fields[i].fieldName.Length, b, p);
				b[p + 11] = (byte)m_fields[i].fieldType;
				b[p + 16] = (byte)(m_fields[i].fieldLength & 0xFF);
				b[p + 17] = (byte)(m_fields[i].fieldType == DBFFIELD.FieldType.Character ? m_fields[i].fieldLength >> 8 : m_fields[i].fieldDecimals);
			}
			b[hdr - 1] = 0x0D;
			b[hdr] = 0x1A;
			string name = NewFile(FileName(lpdboi, ".dbf"));
			try {
				using (FileStream fs = NewStream(name)) {
					StampDate(b);
					WriteAt(fs, 0, b, b.Length);
				}
				if (memo)
					using (FileStream fs = NewStream(Path.ChangeExtension(name, ".dbt"))) {
						byte[] m = new byte[BlockSize];
						m[0] = 1;
						WriteAt(fs, 0, m, m.Length);
					}
			}
			catch (Exception ex) {
				PostError(EG_CREATE, SubCodes.EDB_USE, ex);
				return false;
			}
			return Open(lpdboi);
		}

		void StampDate(byte[] h)
		{
			DateTime t = DateTime.Today;
			h[1] = (byte)(t.Year - 1900);
			h[2] = (byte)t.Month;
			h[3] = (byte)t.Day;
			_updated = t;
		}

		/// <summary>Writes the header's date and record count.</summary>
		void WriteHeader()
		{
			byte[] h = new byte[8];
			ReadAt(_fs, 0, h, 1);
			StampDate(h);
			BitConverter.GetBytes(m_lRecCount).CopyTo(h, 4);
			WriteAt(_fs, 0, h, 8);
		}

		public override bool Flush()
		{
			if (_fs == null)
				return true;
			if (_changed && !m_fReadOnly)
				WriteHeader();
			_changed = false;
			_fs.Flush(true);
			if (_memo != null)
				_memo.Flush(true);
			return true;
		}

		public override bool Close()
		{
			Flush();
			Unlock(null);
			return base.Close();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				if (_fs != null)
					_fs.Dispose();
				if (_memo != null)
					_memo.Dispose();
				_fs = _memo = null;
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Records

		/// <summary>In shared mode other users append: the header's count is read again.</summary>
		void Recount()
		{
			byte[] h = new byte[4];
			if (m_fShared && ReadAt(_fs, 4, h, 4) == 4)
				m_lRecCount = Math.Max(m_lRecCount, BitConverter.ToUInt32(h, 0));
		}

		public override bool Reccount(ref uint lpdwCount)
		{
			Recount();
			return base.Reccount(ref lpdwCount);
		}

		protected override void Read(uint rec)
		{
			if (rec > m_lRecCount)
				Recount();
			if (rec >= 1 && rec <= m_lRecCount) {
				ReadAt(_fs, Offset(rec), _rec, _rec.Length);
				m_lRecno = rec;
				m_fEof = false;
			}
			else {
				for (int i = 0; i < _rec.Length; i++)
					_rec[i] = 32;
				m_lRecno = m_lRecCount + 1;
				m_fEof = true;
			}
		}

		void Write()
		{
			WriteAt(_fs, Offset(m_lRecno), _rec, _rec.Length);
			_changed = true;
		}

		/// <summary>Called after the current record was written, so orders can follow.</summary>
		protected virtual void RecordChanged()
		{
		}

		/// <summary>Called after pack and zap.</summary>
		protected virtual void TableChanged()
		{
		}

		public override bool Append(bool fReleaseLocks)
		{
			if (m_fReadOnly)
				return ReadOnlyError();
			if (fReleaseLocks)
				Unlock(null);
			Recount();
			m_lRecCount++;
			Read(0);
			m_lRecno = m_lRecCount;
			Write();
			WriteAt(_fs, Offset(m_lRecCount + 1), new byte[] { 0x1A }, 1);
			WriteHeader();
			m_fEof = m_fBof = false;
			if (!_locks.Contains(m_lRecno) && OsLock(m_lRecno, 1, true))
				_locks.Add(m_lRecno);
			RecordChanged();
			SyncChildren();
			return true;
		}

		bool Mark(byte flag)
		{
			if (m_fReadOnly)
				return ReadOnlyError();
			if (!m_fEof) {
				_rec[0] = flag;
				Write();
			}
			return true;
		}

		public override bool DeleteRecord() => Mark((byte)'*');

		public override bool Recall() => Mark((byte)' ');

		public override bool Deleted(ref bool lpfStatus)
		{
			lpfStatus = _rec.Length > 0 && _rec[0] == '*';
			return true;
		}

		public override bool GetValue(uint uiIndex, ref object lpitm)
		{
			if (uiIndex >= m_uiFieldCount)
				return Unsupported();
			DBFFIELD f = m_fields[uiIndex];
			string s = Ansi.GetString(_rec, (int)m_fieldOffsets[uiIndex], (int)f.fieldLength);
			lpitm = f.fieldType == DBFFIELD.FieldType.Memo ? ReadMemo(s) : Decode(f, s);
			return true;
		}

		public override bool PutValue(uint index, object lpitm)
		{
			if (index >= m_uiFieldCount)
				return Unsupported();
			if (m_fReadOnly)
				return ReadOnlyError();
			DBFFIELD f = m_fields[index];
			string s = Encode(f, lpitm);
			if (s == null)
				return false;
			if (m_fEof)
				return true;
			if (f.fieldType == DBFFIELD.FieldType.Memo) {
				uint block = WriteMemo(Plain(lpitm) as string);
				s = block == 0 ? new string(' ', 10) : block.ToString().PadLeft(10);
			}
			Ansi.GetBytes(s, 0, s.Length, _rec, (int)m_fieldOffsets[index]);
			Write();
			RecordChanged();
			return true;
		}

		// A filter given only as text is compiled through the runtime's macro path.
		public override bool SetFilter(DBFILTERINFO lpdbfi)
		{
			if (lpdbfi.itmCobExpr == null && !String.IsNullOrEmpty(lpdbfi.abFilterText)) {
				if (!Compile(lpdbfi.abFilterText))
					return false;
				lpdbfi.itmCobExpr = m_valResult as ICodeblock;
			}
			return base.SetFilter(lpdbfi);
		}

		public override bool GetRec(ref byte[] record)
		{
			record = (byte[])_rec.Clone();
			return true;
		}

		public override bool PutRec(byte[] record)
		{
			if (m_fReadOnly)
				return ReadOnlyError();
			if (!m_fEof) {
				Array.Copy(record, _rec, Math.Min(record.Length, _rec.Length));
				Write();
				RecordChanged();
			}
			return true;
		}

		public override bool Pack()
		{
			if (m_fReadOnly)
				return ReadOnlyError();
			byte[] buf = new byte[m_uiRecSize];
			uint kept = 0;
			for (uint r = 1; r <= m_lRecCount; r++) {
				ReadAt(_fs, Offset(r), buf, buf.Length);
				if (buf[0] != '*' && ++kept != r)
					WriteAt(_fs, Offset(kept), buf, buf.Length);
			}
			return Cut(kept);
		}

		public override bool Zap()
		{
			if (m_fReadOnly)
				return ReadOnlyError();
			if (_memo != null) {
				_memo.SetLength(BlockSize);
				WriteAt(_memo, 0, BitConverter.GetBytes(1u), 4);
			}
			return Cut(0);
		}

		bool Cut(uint count)
		{
			m_lRecCount = count;
			_fs.SetLength(Offset(count + 1));
			WriteAt(_fs, Offset(count + 1), new byte[] { 0x1A }, 1);
			WriteHeader();
			TableChanged();
			return GoTop();
		}

		#endregion

		#region Memo

		string ReadMemo(string cell)
		{
			uint block;
			if (_memo == null || !UInt32.TryParse(cell.Trim(), out block) || block == 0)
				return "";
			var text = new MemoryStream();
			byte[] buf = new byte[BlockSize];
			for (long pos = (long)block * BlockSize; ; pos += BlockSize) {
				int n = ReadAt(_memo, pos, buf, BlockSize), end = Array.IndexOf(buf, (byte)0x1A, 0, Math.Max(n, 0));
				text.Write(buf, 0, end >= 0 ? end : Math.Max(n, 0));
				if (end >= 0 || n < BlockSize)
					break;
			}
			return Ansi.GetString(text.ToArray());
		}

		uint WriteMemo(string text)
		{
			if (String.IsNullOrEmpty(text) || _memo == null)
				return 0;
			byte[] head = new byte[4];
			ReadAt(_memo, 0, head, 4);
			uint block = Math.Max(1u, BitConverter.ToUInt32(head, 0));
			byte[] data = Ansi.GetBytes(text + "\x1A\x1A");
			WriteAt(_memo, (long)block * BlockSize, data, data.Length);
			WriteAt(_memo, 0, BitConverter.GetBytes(block + (uint)((data.Length + BlockSize - 1) / BlockSize)), 4);
			return block;
		}

		public override bool GetValueFile(uint uiIndex, string lpbFile)
		{
			object v = null;
			if (!GetValue(uiIndex, ref v))
				return false;
			try {
				using (var fs = new FileStream(lpbFile, _exportAppend ? FileMode.Append : FileMode.Create, FileAccess.Write)) {
					byte[] b = Ansi.GetBytes(v as string ?? "");
					fs.Write(b, 0, b.Length);
				}
			}
			catch (Exception ex) {
				PostError(GenCodes.EG_OPEN, SubCodes.EDB_USE, ex);
				return false;
			}
			return true;
		}

		public override bool PutValueFile(uint index, string lpbFile)
		{
			byte[] b;
			try {
				b = File.ReadAllBytes(lpbFile);
			}
			catch (Exception ex) {
				PostError(GenCodes.EG_OPEN, SubCodes.EDB_USE, ex);
				return false;
			}
			return PutValue(index, Ansi.GetString(b));
		}

		#endregion

		#region Locks and information

		bool OsLock(long pos, long len, bool on)
		{
			if (!m_fShared)
				return true;
			try {
				if (on)
					_fs.Lock(LockBase + pos, len);
				else
					_fs.Unlock(LockBase + pos, len);
				return true;
			}
			catch (IOException) {
				return false;
			}
		}

		public override bool Lock(ref DBLOCKINFO lpdblockInfo)
		{
			if (lpdblockInfo.uiMethod == DBLOCKINFO.LockMethod.DBLM_FILE) {
				_flock = _flock || OsLock(0, LockBase, true);
				lpdblockInfo.fResult = _flock;
				return true;
			}
			object id = Plain(lpdblockInfo.itmRecID);
			if (id != null && !(id is double)) {
				PostArgumentError(0, id);
				return false;
			}
			uint r = id is double d ? (uint)d : m_lRecno;
			if (lpdblockInfo.uiMethod == DBLOCKINFO.LockMethod.DBLM_EXCLUSIVE)
				Unlock(null);
			Recount();
			bool ok = r >= 1 && r <= m_lRecCount && (_locks.Contains(r) || OsLock(r, 1, true));
			if (ok && !_locks.Contains(r))
				_locks.Add(r);
			lpdblockInfo.fResult = ok;
			return true;
		}

		public override bool Unlock(object recordID)
		{
			object id = Plain(recordID);
			if (id != null && !(id is double)) {
				PostArgumentError(0, id);
				return false;
			}
			uint r = id is double d ? (uint)d : 0;
			foreach (uint l in _locks.ToArray())
				if (r == 0 || l == r) {
					OsLock(l, 1, false);
					_locks.Remove(l);
				}
			if (r == 0 && _flock) {
				OsLock(0, LockBase, false);
				_flock = false;
			}
			return true;
		}

		public override bool RecInfo(object iRecID, DBRecordInfo uiOrdinal, ref object lptmResult)
		{
			object id = Plain(iRecID);
			uint r = id is double d ? (uint)d : m_lRecno;
			switch (uiOrdinal) {
			case DBRecordInfo.DBRI_DELETED:
				byte[] flag = new byte[] { _rec.Length > 0 ? _rec[0] : (byte)32 };
				if (r != m_lRecno && r >= 1 && r <= m_lRecCount)
					ReadAt(_fs, Offset(r), flag, 1);
				lptmResult = flag[0] == '*';
				return true;
			case DBRecordInfo.DBRI_LOCKED:
				lptmResult = _flock || _locks.Contains(r);
				return true;
			case DBRecordInfo.DBRI_RECSIZE:
				lptmResult = (int)m_uiRecSize;
				return true;
			}
			return base.RecInfo(iRecID, uiOrdinal, ref lptmResult);
		}

		public override bool Info(DBInfo uiOrdinal, ref object lpitm)
		{
			switch (uiOrdinal) {
			case DBInfo.DBI_GETHEADERSIZE: lpitm = (int)m_uiDataOffs; break;
			case DBInfo.DBI_GETRECSIZE: lpitm = (int)m_uiRecSize; break;
			case DBInfo.DBI_LASTUPDATE: lpitm = _updated; break;
			case DBInfo.DBI_GETLOCKARRAY: lpitm = _locks.ToArray(); break;
			case DBInfo.DBI_LOCKCOUNT: lpitm = _locks.Count; break;
			case DBInfo.DBI_ISFLOCK: lpitm = _flock; break;
			case DBInfo.DBI_TABLEEXT: lpitm = Path.GetExtension(m_fileName); break;
			case DBInfo.DBI_FULLPATH: lpitm = m_fileName; break;
			case DBInfo.DBI_MEMOEXT: lpitm = ".dbt"; break;
			case DBInfo.DBI_MEMOFIELD: return GetValue(Convert.ToUInt32(Plain(lpitm)) - 1, ref lpitm);
			case (DBInfo)219:	// BLOB export mode: 1 appends to the file, 0 (or none) overwrites it
				object old = _exportAppend ? 1 : 0;
				_exportAppend = Plain(lpitm) is double mode && mode == 1;
				lpitm = old;
				break;
			case DBInfo.DBI_FILEHANDLE: lpitm = _fs.SafeFileHandle.DangerousGetHandle(); break;
			// NIL without a memo file: then DBCopy may copy the table file as it is
			case DBInfo.DBI_MEMOHANDLE: lpitm = _memo != null ? (object)_memo.SafeFileHandle.DangerousGetHandle() : null; break;
			default: return base.Info(uiOrdinal, ref lpitm);
			}
			return true;
		}

		// A plain DBF has no orders: their questions get empty answers.
		public override bool OrderInfo(DBOrderInfo uiMsg, DBORDERINFO lpdbordInfo)
		{
			if (uiMsg != DBOrderInfo.DBOI_ORDERCOUNT)
				return base.OrderInfo(uiMsg, lpdbordInfo);
			lpdbordInfo.itmResult = 0;
			return true;
		}

		public override bool OrderListDelete(DBORDERINFO lpdbordInfo) => true;

		public override bool OrderListFocus(DBORDERINFO lpdbordInfo)
		{
			lpdbordInfo.itmResult = "";
			return true;
		}

		#endregion
	}
}
