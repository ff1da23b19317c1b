/*
 * A small stand-in written for this project: the DBFNTX driver, a DBF table with orders. An order
 * keeps (key, record) pairs sorted in memory; its key and FOR condition are compiled through
 * RDDBase.Compile (the runtime's macro compiler) unless the caller hands over a block. Each order
 * has an order file (.ntx), a short text that records what rebuilds it: the key text, the FOR text
 * and the unique and descending flags; opening the file again compiles the texts and rebuilds the
 * keys from the table. Keys follow every write; seek (soft, exact, last), focus, order facts.
 * Each order may have a top and bottom scope (a key, a string one matching as a prefix, or a block
 * that a relation's parent evaluates when it moves); top, bottom, skip and seek stay inside them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Vulcan.Runtime;

namespace Vulcan.RDD
{
	public class DBFNTX : DBF
	{
		const string Signature = "ntx stand-in 1";

		class Order
		{
			public string Name, Bag, Key, For;
			public ICodeblock KeyBlock, ForBlock;
			public bool Unique, Descend;
			public readonly object[] Scope = new object[2], ScopeKey = new object[2];	// top, bottom: as set, and the key it stands for
			public readonly List<Entry> Keys = new List<Entry>();
			public readonly Dictionary<uint, object> KeyOf = new Dictionary<uint, object>();
			public int Sign => Descend ? -1 : 1;
		}

		struct Entry
		{
			public object Key;
			public uint Rec;
		}

		readonly List<Order> _orders = new List<Order>();
		int _focus;	// 1-based, 0 is the natural order

		Order Current => _focus > 0 ? _orders[_focus - 1] : null;

		#region Keys

		static int PrefixCompare(object entry, object key)
		{
			if (entry is string e && key is string k && e.Length > k.Length)
				entry = e.Substring(0, k.Length);
			return Compare(entry, key);
		}

		/// <summary>The first position whose (key, record) is not below the given pair.</summary>
		static int LowerBound(Order o, object key, uint rec, bool prefix)
		{
			int lo = 0, hi = o.Keys.Count;
			while (lo < hi) {
				int mid = (lo + hi) / 2;
				Entry e = o.Keys[mid];
				int c = o.Sign * (prefix ? PrefixCompare(e.Key, key) : Compare(e.Key, key));
				if (c == 0)
					c = e.Rec.CompareTo(rec);
				if (c < 0)
					lo = mid + 1;
				else
					hi = mid;
			}
			return lo;
		}

		static int Pos(Order o, uint rec)
		{
			object key;
			if (!o.KeyOf.TryGetValue(rec, out key))
				return -1;
			int i = LowerBound(o, key, rec, false);
			return i < o.Keys.Count && o.Keys[i].Rec == rec ? i : -1;
		}

		/// <summary>The positions [lo, hi) of the keys inside the order's scope.</summary>
		static void Range(Order o, out int lo, out int hi)
		{
			lo = o.ScopeKey[0] != null ? LowerBound(o, o.ScopeKey[0], 0, true) : 0;
			hi = o.ScopeKey[1] != null ? LowerBound(o, o.ScopeKey[1], UInt32.MaxValue, true) : o.Keys.Count;
		}

		/// <summary>The key of the current record, false when the FOR condition leaves it out, null when the key fails (the error is posted).</summary>
		bool? KeyFor(Order o, out object key)
		{
			key = null;
			if (o.ForBlock != null && !(EvalBlock(o.ForBlock) && Plain(m_valResult) is bool lFor && lFor))
				return false;
			if (!EvalBlock(o.KeyBlock))
				return null;
			key = Plain(m_valResult);
			return true;
		}

		bool Rebuild(Order o)
		{
			o.Keys.Clear();
			o.KeyOf.Clear();
			uint save = m_lRecno;
			bool bof = m_fBof;
			bool? keep = true;
			for (uint r = 1; keep != null && r <= m_lRecCount; r++) {
				Read(r);
				object key;
				if ((keep = KeyFor(o, out key)) == true)
					o.Keys.Add(new Entry { Key = key, Rec = r });
			}
			o.Keys.Sort((a, b) => {
				int c = o.Sign * Compare(a.Key, b.Key);
				return c != 0 ? c : a.Rec.CompareTo(b.Rec);
			});
			if (o.Unique)
				for (int i = o.Keys.Count - 1; i > 0; i--)
					if (Compare(o.Keys[i].Key, o.Keys[i - 1].Key) == 0)
						o.Keys.RemoveAt(i);
			foreach (Entry e in o.Keys)
				o.KeyOf[e.Rec] = e.Key;
			Read(save);
			m_fBof = bof;
			return keep != null;
		}

		protected override void RecordChanged()
		{
			foreach (Order o in _orders) {
				if (o.Unique) {
					Rebuild(o);
					continue;
				}
				int p = Pos(o, m_lRecno);
				if (p >= 0)
					o.Keys.RemoveAt(p);
				o.KeyOf.Remove(m_lRecno);
				object key;
				if (KeyFor(o, out key) == true) {
					o.Keys.Insert(LowerBound(o, key, m_lRecno, false), new Entry { Key = key, Rec = m_lRecno });
					o.KeyOf[m_lRecno] = key;
				}
			}
		}

		protected override void TableChanged()
		{
			foreach (Order o in _orders)
				Rebuild(o);
		}

		#endregion

		#region Movement in the controlling order

		protected override uint First()
		{
			Order o = Current;
			if (o == null)
				return base.First();
			int lo, hi;
			Range(o, out lo, out hi);
			return lo < hi ? o.Keys[lo].Rec : 0u;
		}

		protected override uint Last()
		{
			Order o = Current;
			if (o == null)
				return base.Last();
			int lo, hi;
			Range(o, out lo, out hi);
			return lo < hi ? o.Keys[hi - 1].Rec : 0u;
		}

		protected override uint Next(uint rec, int dir)
		{
			Order o = Current;
			if (o == null)
				return base.Next(rec, dir);
			int p = Pos(o, rec), lo, hi;
			if (p < 0)
				return 0;
			Range(o, out lo, out hi);
			p += dir;
			return p >= lo && p < hi ? o.Keys[p].Rec : 0u;
		}

		public override bool Seek(DBSEEKINFO lpdbsi)
		{
			Order o = Current;
			if (o == null) {
				PostError(EG_NOORDER, SubCodes.EDB_SEEK, "DBFNTX.Seek");
				return false;
			}
			object key = Plain(lpdbsi.lpval);
			int lo, hi;
			Range(o, out lo, out hi);
			int i = Math.Min(hi, Math.Max(lo, LowerBound(o, key, lpdbsi.fLast ? UInt32.MaxValue : 0, true)));
			if (lpdbsi.fLast)
				i--;
			bool found = i >= lo && i < hi && PrefixCompare(o.Keys[i].Key, key) == 0;
			if (lpdbsi.fLast && !found)
				i++;
			Read(found || (lpdbsi.fSoft && i >= lo && i < hi) ? o.Keys[i].Rec : 0u);
			m_fBof = false;
			if (!m_fEof) {
				SkipFilter(lpdbsi.fLast ? -1 : 1);
				object now;
				if (found && (m_fEof || m_fBof || !o.KeyOf.TryGetValue(m_lRecno, out now) || PrefixCompare(now, key) != 0)) {
					found = false;
					if (!lpdbsi.fSoft || m_fBof)
						Read(0);
				}
			}
			m_fFound = found;
			SyncChildren();
			return true;
		}

		/// <summary>A scope given as a block (OrdSetRelation) takes the key the block gives with the parent selected.</summary>
		public override bool ChildSync(DBRELINFO lpdbri)
		{
			Order o = Current;
			for (int s = 0; o != null && s < 2; s++)
				if (o.Scope[s] is ICodeblock b)
					o.ScopeKey[s] = RelEval(new DBRELINFO { lpaParent = lpdbri.lpaParent, itmCobExpr = b }) ? Plain(m_valResult) : null;
			return base.ChildSync(lpdbri);
		}

		protected override bool RelSeek(object key)
		{
			if (Current == null)
				return base.RelSeek(key);
			var si = new DBSEEKINFO();
			si.lpval = key;
			return Seek(si);
		}

		#endregion

		#region Order list

		string BagPath(string bag)
		{
			if (String.IsNullOrEmpty(Path.GetExtension(bag)))
				bag += ".ntx";
			if (!Path.IsPathRooted(bag))
				bag = Path.Combine(Path.GetDirectoryName(m_fileName), bag);
			return Path.GetFullPath(bag);
		}

		ICodeblock CompileText(string text) => Compile(text) ? m_valResult as ICodeblock : null;

		/// <summary>The 1-based number of an order given by name or number; 0 for none or the natural order, -1 if unknown.</summary>
		int Find(object order)
		{
			object o = Plain(order);
			if (o == null || o is string s && s.Trim().Length == 0)
				return _focus;
			if (o is double d)
				return d >= 0 && d <= _orders.Count ? (int)d : -1;
			string name = o.ToString().Trim().ToUpperInvariant();
			int i = _orders.FindIndex(x => x.Name == name);
			return i < 0 ? -1 : i + 1;
		}

		void Add(Order o)
		{
			Order cur = Current;
			_orders.RemoveAll(x => String.Equals(x.Bag, o.Bag, StringComparison.Ordinal));
			_orders.Add(o);
			_focus = _orders.IndexOf(cur) + 1;
		}

		public override bool OrderCondition(DBORDERCONDINFO lpdbOrdCondInfo)
		{
			m_lpdbOrdCondInfo = lpdbOrdCondInfo ?? new DBORDERCONDINFO();
			return true;
		}

		public override bool OrderCreate(DBORDERCREATEINFO lpdbocreateInfo)
		{
			DBORDERCONDINFO cond = lpdbocreateInfo.lpdbOrdCondInfo ?? m_lpdbOrdCondInfo;
			m_lpdbOrdCondInfo = new DBORDERCONDINFO();
			string bag = !String.IsNullOrEmpty(lpdbocreateInfo.abBagName) ? lpdbocreateInfo.abBagName : Plain(lpdbocreateInfo.itmOrder) as string;
			if (String.IsNullOrEmpty(bag)) {
				PostArgumentError(SubCodes.EDB_ORDERNAME);
				return false;
			}
			var o = new Order();
			o.Bag = BagPath(bag);
			o.Name = Path.GetFileNameWithoutExtension(o.Bag).ToUpperInvariant();
			o.Key = lpdbocreateInfo.abExpr ?? "";
			o.For = cond.abFor ?? "";
			o.Unique = lpdbocreateInfo.fUnique;
			o.Descend = cond.fDescending;
			o.KeyBlock = lpdbocreateInfo.itmCobExpr ?? CompileText(o.Key);
			o.ForBlock = cond.itmCobFor ?? (o.For.Length > 0 ? CompileText(o.For) : null);
			if (o.KeyBlock == null || (o.For.Length > 0 && o.ForBlock == null) || !Rebuild(o))
				return false;
			try {
				// The order file holds four text lines (signature, key text, FOR text, flags), not
				// the binary B-tree pages and key entries that a Vulcan or Clipper .ntx file
				// stores, so nothing here reads or writes real index pages.
				byte[] text = Ansi.GetBytes(Signature + "\r\n" + o.Key + "\r\n" + o.For + "\r\n" + (o.Unique ? "U" : "-") + (o.Descend ? "D" : "-") + "\r\n");
				using (FileStream fs = NewStream(o.Bag))
					WriteAt(fs, 0, text, text.Length);
			}
			catch (Exception ex) {
				PostError(EG_CREATE, SubCodes.EDB_ORDERBAG, ex);
				return false;
			}
			Add(o);
			_focus = _orders.IndexOf(o) + 1;
			return GoTop();
		}

		public override bool OrderListAdd(DBORDERINFO lpdbordInfo, string lpstrFullPath)
		{
			string name = lpstrFullPath;
			if (String.IsNullOrEmpty(Path.GetExtension(name)))
				name += ".ntx";
			if (!Path.IsPathRooted(name) && File.Exists(BagPath(name)))
				name = BagPath(name);
			string[] lines;
			try {
				using (FileStream fs = _OpenFile(ref name, false)) {
					byte[] b = new byte[fs.Length];
					ReadAt(fs, 0, b, b.Length);
					lines = Ansi.GetString(b).Split(new string[] { "\r\n" }, StringSplitOptions.None);
				}
			}
			catch (Exception ex) {
				PostError(GenCodes.EG_OPEN, SubCodes.EDB_ORDERBAG, ex);
				return false;
			}
			// A genuine binary .ntx file does not begin with this signature line, so opening one
			// here posts a corruption error instead of loading its keys as the real driver would.
			if (lines.Length < 4 || lines[0] != Signature) {
				PostError(GenCodes.EG_CORRUPTION, SubCodes.EDB_ORDERBAG, "DBFNTX.OrderListAdd");
				return false;
			}
			var o = new Order();
			o.Bag = Path.GetFullPath(name);
			o.Name = Path.GetFileNameWithoutExtension(name).ToUpperInvariant();
			o.Key = lines[1];
			o.For = lines[2];
			o.Unique = lines[3].StartsWith("U");
			o.Descend = lines[3].EndsWith("D");
			o.KeyBlock = CompileText(o.Key);
			o.ForBlock = o.For.Length > 0 ? CompileText(o.For) : null;
			if (o.KeyBlock == null || (o.For.Length > 0 && o.ForBlock == null))
				return false;
			Rebuild(o);
			Add(o);
			if (_focus == 0) {
				_focus = _orders.IndexOf(o) + 1;
				return GoTop();
			}
			return true;
		}

		public override bool OrderListDelete(DBORDERINFO lpdbordInfo)
		{
			string bag = lpdbordInfo.sBagName;
			Order cur = Current;
			if (String.IsNullOrEmpty(bag))
				_orders.Clear();
			else
				_orders.RemoveAll(x => String.Equals(x.Bag, BagPath(bag), StringComparison.Ordinal));
			_focus = _orders.IndexOf(cur) + 1;
			return true;
		}

		public override bool OrderListFocus(DBORDERINFO lpdbordInfo)
		{
			lpdbordInfo.itmResult = Current != null ? Current.Name : "";
			int n = Find(lpdbordInfo.itmOrder);
			if (n >= 0)
				_focus = n;
			return true;
		}

		public override bool OrderListRebuild()
		{
			foreach (Order o in _orders)
				Rebuild(o);
			return GoTop();
		}

		public override bool OrderDestroy(DBORDERINFO lpdbordInfo)
		{
			int n = Find(lpdbordInfo.itmOrder);
			if (n <= 0) {
				PostError(EG_NOORDER, SubCodes.EDB_ORDERNAME, "DBFNTX.OrderDestroy");
				return false;
			}
			Order cur = Current, o = _orders[n - 1];
			_orders.RemoveAt(n - 1);
			_focus = _orders.IndexOf(cur) + 1;
			File.Delete(o.Bag);
			return true;
		}

		public override bool OrderInfo(DBOrderInfo uiMsg, DBORDERINFO lpdbordInfo)
		{
			int n = Find(lpdbordInfo.itmOrder);
			if (n == 0)
				n = _focus;
			Order o = n > 0 ? _orders[n - 1] : null;
			object r;
			switch (uiMsg) {
			case DBOrderInfo.DBOI_CONDITION: r = o != null ? o.For : ""; break;
			case DBOrderInfo.DBOI_EXPRESSION: r = o != null ? o.Key : ""; break;
			case DBOrderInfo.DBOI_POSITION: r = o != null ? Pos(o, m_lRecno) + 1 : m_fEof ? 0 : (int)m_lRecno; break;
			case DBOrderInfo.DBOI_RECNO: r = (int)m_lRecno; break;
			case DBOrderInfo.DBOI_NAME: r = o != null ? o.Name : ""; break;
			case DBOrderInfo.DBOI_NUMBER: r = o != null ? n : 0; break;
			case DBOrderInfo.DBOI_BAGNAME: r = o != null ? Path.GetFileName(o.Bag) : ""; break;
			case DBOrderInfo.DBOI_BAGEXT: r = ".ntx"; break;
			case DBOrderInfo.DBOI_ISDESC:
				r = o != null && o.Descend;
				if (o != null && lpdbordInfo.itmResult is bool desc) {
					o.Descend = desc;
					Rebuild(o);
				}
				break;
			case DBOrderInfo.DBOI_UNIQUE: r = o != null && o.Unique; break;
			case DBOrderInfo.DBOI_KEYCOUNT: r = o != null ? o.Keys.Count : (int)m_lRecCount; break;
			case DBOrderInfo.DBOI_ORDERCOUNT: r = _orders.Count; break;
			case DBOrderInfo.DBOI_SCOPETOP:
			case DBOrderInfo.DBOI_SCOPEBOTTOM:
			case DBOrderInfo.DBOI_SCOPETOPCLEAR:
			case DBOrderInfo.DBOI_SCOPEBOTTOMCLEAR:
				// itmResult brings the new value (null: only read) and takes back the old one
				int s = uiMsg == DBOrderInfo.DBOI_SCOPETOP || uiMsg == DBOrderInfo.DBOI_SCOPETOPCLEAR ? 0 : 1;
				bool clear = uiMsg >= DBOrderInfo.DBOI_SCOPETOPCLEAR;
				r = o?.Scope[s];
				if (o != null && (clear || lpdbordInfo.itmResult != null)) {
					o.Scope[s] = clear ? null : lpdbordInfo.itmResult;
					o.ScopeKey[s] = o.Scope[s] is ICodeblock ? null : Plain(o.Scope[s]);
				}
				break;
			default: return base.OrderInfo(uiMsg, lpdbordInfo);
			}
			lpdbordInfo.itmResult = r;
			return true;
		}

		#endregion
	}
}
