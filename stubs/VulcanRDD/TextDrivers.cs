/*
 * A small stand-in written for this project: the two text drivers that the copy and append
 * functions name, SDF (one line a record, each field at its fixed width) and DELIM (fields
 * separated by commas, character fields enclosed in the delimiter, '"' unless DBI_SETDELIMITER
 * gives another). The runtime finds them by the bare names "SDF" and "DELIM" (GetRddType asks every
 * loaded assembly for a type of that full name), so they live outside any namespace. A table opened
 * with a structure reads every line at open; a created one writes its lines, ended by CR LF and a
 * closing 0x1A, when it is flushed or closed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Vulcan.RDD;
using Vulcan.Runtime;

public class SDF : Table
{
	readonly List<string[]> _rows = new List<string[]>();
	string[] _row = new string[0];
	FileStream _fs;
	bool _dirty;

	public override bool Create(DBOPENINFO lpdboi) => Start(lpdboi, true);

	public override bool Open(DBOPENINFO lpdboi) => Start(lpdboi, false);

	bool Start(DBOPENINFO info, bool create)
	{
		Setup(info);
		if (m_uiFieldCount == 0)
			return base.Open(info);
		string name = FileName(info, ".txt");
		try {
			if (create) {
				name = NewFile(name);
				_fs = NewStream(name);
				_dirty = true;
			}
			else {
				_fs = _OpenFile(ref name, false);
				byte[] b = new byte[_fs.Length];
				ReadAt(_fs, 0, b, b.Length);
				foreach (string line in Ansi.GetString(b).TrimEnd('\x1A').Split('\n'))
					if (line.TrimEnd('\r').Length > 0)
						_rows.Add(Parse(line.TrimEnd('\r')));
			}
		}
		catch (Exception ex) {
			PostError(create ? EG_CREATE : GenCodes.EG_OPEN, SubCodes.EDB_USE, ex);
			return false;
		}
		m_fileName = m_dbfName = name;
		m_lRecCount = (uint)_rows.Count;
		return GoTop();
	}

	/// <summary>The texts of a line's fields.</summary>
	protected virtual string[] Parse(string line)
	{
		var row = new string[m_uiFieldCount];
		for (int i = 0, p = 0; i < row.Length; p += (int)m_fields[i].fieldLength, i++)
			row[i] = p < line.Length ? line.Substring(p, Math.Min((int)m_fields[i].fieldLength, line.Length - p)) : "";
		return row;
	}

	/// <summary>The line of a record's field texts, each as wide as its field.</summary>
	protected virtual string Format(string[] row) => String.Concat(row);

	protected override void Read(uint rec)
	{
		if (rec >= 1 && rec <= m_lRecCount) {
			_row = _rows[(int)rec - 1];
			m_lRecno = rec;
			m_fEof = false;
		}
		else {
			_row = new string[m_uiFieldCount];
			for (int i = 0; i < _row.Length; i++)
				_row[i] = new string(' ', (int)m_fields[i].fieldLength);
			m_lRecno = m_lRecCount + 1;
			m_fEof = true;
		}
	}

	public override bool Append(bool fReleaseLocks)
	{
		_rows.Add(null);
		m_lRecCount++;
		Read(0);
		_rows[(int)m_lRecCount - 1] = _row;
		m_lRecno = m_lRecCount;
		m_fEof = m_fBof = false;
		_dirty = true;
		return true;
	}

	public override bool GetValue(uint uiIndex, ref object lpitm)
	{
		if (uiIndex >= m_uiFieldCount)
			return Unsupported();
		int len = (int)m_fields[uiIndex].fieldLength;
		string s = _row[uiIndex] ?? "";
		lpitm = Decode(m_fields[uiIndex], s.Length > len ? s.Substring(0, len) : s.PadRight(len));
		return true;
	}

	public override bool PutValue(uint index, object lpitm)
	{
		if (index >= m_uiFieldCount)
			return Unsupported();
		string s = Encode(m_fields[index], lpitm);
		if (s == null)
			return false;
		if (!m_fEof) {
			_row[index] = s;
			_dirty = true;
		}
		return true;
	}

	public override bool Deleted(ref bool lpfStatus)
	{
		lpfStatus = false;
		return true;
	}

	public override bool DeleteRecord() => true;

	public override bool Recall() => true;

	public override bool Flush()
	{
		if (_dirty && _fs != null) {
			var text = new StringBuilder();
			foreach (string[] row in _rows)
				text.Append(Format(row)).Append("\r\n");
			byte[] b = Ansi.GetBytes(text.Append('\x1A').ToString());
			WriteAt(_fs, 0, b, b.Length);
			_fs.SetLength(b.Length);
			_fs.Flush();
		}
		_dirty = false;
		return true;
	}

	public override bool Close()
	{
		Flush();
		return base.Close();
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && _fs != null) {
			_fs.Dispose();
			_fs = null;
		}
		base.Dispose(disposing);
	}
}

public class DELIM : SDF
{
	string _delim = "\"";

	public override bool Info(DBInfo uiOrdinal, ref object lpitm)
	{
		if (uiOrdinal != DBInfo.DBI_SETDELIMITER && uiOrdinal != DBInfo.DBI_GETDELIMITER)
			return base.Info(uiOrdinal, ref lpitm);
		string old = _delim;
		if (uiOrdinal == DBInfo.DBI_SETDELIMITER && lpitm is string s && s.Length > 0)
			_delim = s.Substring(0, 1);
		lpitm = old;
		return true;
	}

	protected override string[] Parse(string line)
	{
		var row = new string[m_uiFieldCount];
		int p = 0;
		for (int i = 0; i < row.Length; i++) {
			if (p < line.Length && line[p] == _delim[0]) {
				int end = line.IndexOf(_delim[0], p + 1);
				if (end < 0)
					end = line.Length;
				row[i] = line.Substring(p + 1, end - p - 1);
				p = end + 1;
			}
			int sep = line.IndexOf(',', Math.Min(p, line.Length));
			if (sep < 0)
				sep = line.Length;
			if (row[i] == null)
				row[i] = line.Substring(Math.Min(p, line.Length), sep - Math.Min(p, line.Length)).Trim();
			p = sep + 1;
		}
		return row;
	}

	protected override string Format(string[] row)
	{
		var parts = new string[row.Length];
		for (int i = 0; i < row.Length; i++)
			parts[i] = m_fields[i].fieldType == DBFFIELD.FieldType.Character ? _delim + row[i].TrimEnd() + _delim : row[i].Trim();
		return String.Join(",", parts);
	}
}
