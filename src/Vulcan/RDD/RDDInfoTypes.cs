/*
 * Defines plain data carriers passed to the RDD layer for scopes, evaluation, order conditions,
 * orders, record transfer, seeks, sorts, relations, opening tables and creating orders, plus
 * DBFFIELD describing one table field. They mostly hold values. The few constructors allocate
 * nested carriers and arrays for callers to fill, and DBSCOPEINFO.Clear returns a scope to empty
 * defaults.
 */
#pragma warning disable 1591

using System;
using Vulcan.Runtime;

namespace Vulcan.RDD
		{
	/// <summary>
	/// The FOR and WHILE conditions are each kept both as a code block and as text.
	/// </summary>
	public class DBSCOPEINFO
	{
		public Vulcan.Runtime.ICodeblock itmCobFor;
		public String lpstrFor;
		public Vulcan.Runtime.ICodeblock itmCobWhile;
		public String lpstrWhile;
		public int lNext;
		public Object itmRecID;
		public bool fRest;
		public bool fIgnoreFilter;
		public bool fIncludeDeleted;
		public bool fLast;
		public bool fIgnoreDuplicates;
		/// <summary>
		/// Resets every field to null, zero or false so one instance can be reused for another
		/// scope.
		/// </summary>
		public void Clear()
		{
			itmCobFor = null;
			lpstrFor = null;
			itmCobWhile = null;
			lpstrWhile = null;
			lNext = 0;
			itmRecID = null;
			fRest = false;
			fIgnoreFilter = false;
			fIncludeDeleted = false;
			fLast = false;
			fIgnoreDuplicates = false;
		}
	}

	public class DBEVALINFO
{
	public Vulcan.Runtime.ICodeblock itmBlock;
	public DBSCOPEINFO dbsci;
	/// <summary>
	/// Always creates the nested scope, so dbsci is non-null after construction.
	/// </summary>
	public DBEVALINFO()
	{
		dbsci = new DBSCOPEINFO();
	}
}

public class DBORDERCONDINFO
{
public bool fActive;
public String abFor;
public Vulcan.Runtime.ICodeblock itmCobFor;
public Vulcan.Runtime.ICodeblock itmCobWhile;
public Vulcan.Runtime.ICodeblock itmCobEval;
public int lStep;
public int lStartRecno;
public int lNextCount;
public int lRecno;
public bool fRest;
public bool fDescending;
public bool fScoped;
public bool fAll;
public bool fAdditive;
public bool fUseCurrent;
public bool fCustom;
public bool fNoOptimize;
}

public struct DBFFIELD {
        /// <summary>
        /// Each member's value is the character code of its type letter, so a letter converts to a
        /// member by a cast. For example, 'N' is 78 and maps to Number.
        /// </summary>
        public enum FieldType : int {
            Unknown     = 0,
            Character   = 'C',
            Memo        = 'M',
            Date        = 'D',
            Logic       = 'L',
            Number      = 'N',
            VOObject    = 'O',
            FoxCurrency = 'Y', // VO8/27
            FoxDouble   = 'B', // VO8/27
            FoxFloat    = 'F', // VO8/27
            FoxInteger  = 'I', // VO8/27
            FoxDateTime = 'T', // VO8/27
            FoxPicture  = 'P', // VO8/27
        }
        public string fieldName;
        public FieldType fieldType;
        public uint fieldLength;
        public uint fieldDecimals;
        public string fieldAlias;

        public DBFFIELD(string name, FieldType type, uint length, uint decimals)
        {
            fieldName = name;
            fieldType = type;
            fieldLength = length;
            fieldDecimals = decimals;
            // The alias starts out equal to the name.
            fieldAlias = name;
        }
        public DBFFIELD(string name, string type, uint length, uint decimals)
        {
            fieldName = name;
            // Only the first character is used, upper-cased: "numeric" gives 'N', which is Number.
            // A letter with no member becomes an undeclared enum value, and an empty string throws
            // IndexOutOfRangeException.
            fieldType = (FieldType) char.ToUpper(type[0]);
            fieldLength = length;
            fieldDecimals = decimals;
            fieldAlias = name;
        }

        /// <summary>
        /// Produces text such as "Field name: AMOUNT, alias: AMOUNT, type: Number, length: 10,
        /// decimals: 2".
        /// </summary>
        public override string ToString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder("Field name: ");
            sb.Append(this.fieldName);
            sb.Append(", alias: ");
            sb.Append(this.fieldAlias);
            sb.Append(", type: ");
            sb.Append(this.fieldType.ToString());
            sb.Append(", length: ");
            sb.Append(this.fieldLength);
            sb.Append(", decimals: ");
            sb.Append(this.fieldDecimals);
            return sb.ToString();
        }
        /// <summary>
        /// Is a given <see cref="DBFFIELD" /> of the same type as this <see cref="DBFFIELD" />?
        /// </summary>
        /// <param name="rhs"></param>
        /// <returns></returns>
        public bool SameTypeAs(DBFFIELD rhs)
        {
            // Type, length and decimals must all match. Name and alias are ignored.
            return (this.fieldType == rhs.fieldType) && (this.fieldLength == rhs.fieldLength) && (this.fieldDecimals == rhs.fieldDecimals);
        }
    }

	public class DBORDERINFO
	{
	public String sBagName;
	public Object itmOrder;
	public Object itmCobExpr;
	public Object itmResult;
	public bool fAllTags;
	}

	public class DBTRANSINFO
	{
		/// <summary>
		/// Distinct single-bit values, so both can be set together in one flag word.
		/// </summary>
		public const int DBTF_MATCH = 1;
		public const int DBTF_PUTREC = 2;
		public RDDBase lpaSource;
		public RDDBase lpaDest;
		public DBSCOPEINFO dbsci;
		public uint uiFlags;
		public UInt32 uiItemCount;
		public DBTRANSITEM[] lpTransItems;
		/// <summary>
		/// Allocates itemCount transfer slots and a fresh scope. uiItemCount is left for the caller
		/// to set.
		/// </summary>
		public DBTRANSINFO(UInt32 itemCount)
		{
			lpTransItems = new DBTRANSITEM[itemCount];
			dbsci = new DBSCOPEINFO();
		}
	}

	public class DBSEEKINFO
	{
		public object lpval;
		public bool fSoft;
		public bool fLast;
	}

	public class DBSORTINFO
	{
		public DBTRANSINFO dbtri = null;
		public DBSORTITEM[] lpdbsItem;
		public int uiItemCount;
		/// <summary>
		/// Builds the nested transfer info and the sort item array. Unlike DBTRANSINFO, the sort
		/// item count is recorded here, cast to int.
		/// </summary>
		public DBSORTINFO(UInt32 transItemCount, UInt32 sortItemCount)
		{
			dbtri = new DBTRANSINFO(transItemCount);
			lpdbsItem = new DBSORTITEM[sortItemCount];
			uiItemCount = (int) sortItemCount;
		}
	}

	public class DBRELINFO
	{
		public Vulcan.Runtime.ICodeblock itmCobExpr;
		public String abKey;
		public RDDBase lpaParent;
		public RDDBase lpaChild;
	}

	public class DBOPENINFO
	{
		public UInt32 uiArea;
		public String sName;
		public String sExt;
		public String sAlias;
		public Boolean fShared;
		public Boolean fReadOnly;

		public DBOPENINFO()
		{
		}
		/// <summary>
		/// sExt is not set by this constructor and stays null.
		/// </summary>
		public DBOPENINFO(string fileName, string alias, UInt32 area, bool isShared, bool isReadOnly)
		{
			sName = fileName;
			sAlias = alias;
			uiArea = area;
			fShared = isShared;
			fReadOnly = isReadOnly;
		}
	}

	public class DBORDERCREATEINFO
	{
		public DBORDERCONDINFO lpdbOrdCondInfo;
		public String abBagName;
		public object itmOrder;
		public bool fUnique;
		public Vulcan.Runtime.ICodeblock itmCobExpr;
		public String abExpr;
	}
}
