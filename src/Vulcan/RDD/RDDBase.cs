/*
 * Keeps a process-wide table of numbered work areas, each holding one table driver and its
 * upper-cased alias, and defines the abstract driver those areas hold. Each instance keeps its
 * table's field descriptions, position flags, filter, scope and links to child areas. Movement
 * runs from Skip to the driver's SkipRaw and then to SkipFilter, which steps again past rows
 * rejected by the filter or, when the runtime deleted setting is on, past deleted rows. Scope
 * walks (DbEval, Trans, SkipScope) combine While and For code blocks with record counts and call
 * GoTo, GoTop, Skip and the record access methods that a derived driver supplies. The base
 * versions of those methods post an unsupported error and return false. Most failures are reported
 * by filling the runtime's shared ErrorInfo and returning false rather than by throwing, and code
 * blocks run with the runtime's current work area switched to the owning area and then restored.
 */
namespace Vulcan.RDD
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.IO;

    using Vulcan.Runtime;

    /// <summary>
    /// This is the Vulcan.NET RDD base class. It provides default implementations of the core RDD routines.
    /// </summary>
    /// <seealso cref="Vulcan.RDD.DBFBase"></seealso>
    public abstract class RDDBase : IDisposable
    {
        #region Constants

        /// <summary>
        /// Names follow the Win32 file API flags, and each FO_ share mode holds the same value as
        /// its OF_SHARE_ counterpart; for example, FO_DENYWRITE and OF_SHARE_DENY_WRITE are both
        /// 32.
        /// </summary>
        protected const uint CREATE_ALWAYS = 2;

        protected const uint FILE_ATTRIBUTE_NORMAL = 128;

        protected const uint FILE_FLAG_RANDOM_ACCESS = 268435456;

        protected const uint FILE_SHARE_READ = 1;

        protected const uint FILE_SHARE_WRITE = 2;

        protected const uint FO_COMPAT = 0;

        protected const uint FO_DENYNONE = 64;

        protected const uint FO_DENYREAD = 48;

        protected const uint FO_DENYWRITE = 32;

        protected const uint FO_EXCLUSIVE = 16;

        protected const uint FXO_WILD = 65536;

        protected const uint GENERIC_READ = 2147483648;

        protected const uint GENERIC_WRITE = 1073741824;

        protected const uint MAX_PATH = 256;

        protected const uint OF_CREATE = 4096;

        protected const uint OF_READWRITE = 2;

        protected const uint OF_SHARE_COMPAT = 0;

        protected const uint OF_SHARE_DENY_NONE = 64;

        protected const uint OF_SHARE_DENY_READ = 48;

        protected const uint OF_SHARE_DENY_WRITE = 32;

        protected const uint OF_SHARE_EXCLUSIVE = 16;

        protected const uint OF_WRITE = 1;

        protected const uint OPEN_EXISTING = 3;

        // DBF Specific Constants

        protected const int DBFFIELD_SIZE = 32;
        /// <summary>
        /// Byte offsets inside one 32-byte field descriptor: the name occupies bytes 0 through 9,
        /// the type code is at 11, the length at 16 and the decimal count at 17.
        /// </summary>
        protected const int DBFFIELD_NAMEOFFSET = 0;
        protected const int DBFFIELD_NAMELEN = 10;
        protected const int DBFFIELD_TYPEOFFSET = 11;
        protected const int DBFFIELD_SIZEOFFSET = 16;
        protected const int DBFFIELD_DECOFFSET = 17;

        /// <summary>
        /// These are bit flags tested against DBTRANSINFO.uiFlags. TransRec checks only
        /// DBTF_PUTREC, which chooses the whole-buffer GetRec/PutRec copy over copying field values
        /// one at a time.
        /// </summary>
        protected const int DBTF_MATCH = 1; // transfer only data (no structure)
        protected const int DBTF_PUTREC = 2; // use record transfer not value transfer
        protected const int RDD_VERSION = 1;  // to be expanded per subclass

        #endregion

        #region Fields

        /// <summary>
        /// The current set of open workareas
        /// </summary>
        static private RDDBase[] workareas;
        /// <summary>
        /// The current set of work area rdd aliases
        /// </summary>
        static private string[] aliases;

        /// <summary>
        /// The maximum number of workareas
        /// </summary>
        public static uint MaxWorkareas = 4096;

        /// <summary>
        /// Set this to true if you are disposing the item
        /// </summary>
        private bool m_disposed;
        /// <summary>
        /// Indicates whether to interpret +, = and <> operators as Vulcan legacy (true)
        /// or as regular .NET operators (false), as specified in the
        /// Macro Compiler docs. Since this value is returned to the property DBI_VO_MACRO_SYNTAX,
        /// and a new RDDBase item is used for each workarea, we store it in the RDDBase
        /// object.
        /// </summary>
        private bool m_voCompatibleMacroSyntax = true;

        #endregion

        #region Protected Runtime Fields (not really constants)

        /// <summary>
        /// Indicates top of scope.
        /// </summary>
        protected bool m_fTop;

        /// <summary>
        /// Indicates bottom of scope.
        /// </summary>
        protected bool m_fBottom;

        /// <summary>
        /// Indicates if current rec is the BOF
        /// </summary>
        protected bool m_fBof;

        /// <summary>
        /// Indicates if we are in a eof condition.
        /// </summary>
        protected bool m_fEof;

        /// <summary>
        /// Indicates whether the last search was successfull.
        /// </summary>
        protected bool m_fFound;

        /// <summary>
        /// Indicates that a DBT has been associated with this DBF.
        /// </summary>
        protected bool m_fDbt;

        /// <summary>
        /// Indicates the opened file must be opened shared. <seealso cref="DBOPENINFO"/> Should be checked for open instances only.
        /// </summary>
        protected bool m_fShared;

        /// <summary>
        /// Indicates the opened file must be opened readonly.  <seealso cref="DBOPENINFO"/> Should be checked for open instances only.
        /// </summary>
        protected bool m_fReadOnly;

        /// <summary>
        /// Indicates whether the current buffer is valid
        /// </summary>
        protected bool m_fValid;

        /// <summary>
        /// Indicates whether this file has any records.
        /// </summary>
        protected bool m_fEmpty;

        /// <summary>
        /// Indicates whether the record is deleted or not.
        /// </summary>
        protected bool m_fDeleted;

        /// <summary>
        /// Indicates whether the file has a FLock.
        /// </summary>
        protected bool m_fFlock;

        /// <summary>
        /// Indicates whether the file has a lock on the header.
        /// </summary>
        protected bool m_fHeaderLock;

        /// <summary>
        /// Indicates whether we are appending a new record
        /// </summary>
        protected bool m_fNewRecord;

        /// <summary>
        /// Indicates whether the current buffer is valid
        /// </summary>
        protected bool m_fBuffValid;

        /// <summary>
        /// Indicates whether we are in Ansi mode or not
        /// </summary>
        protected bool m_fAnsi;

        #endregion

        #region Protected Data Fields

        // Field data

        /// <summary>
        /// The number of fields to allocate
        /// </summary>
        protected uint m_uiFieldExtent;

        /// <summary>
        /// The properties that we need to parse out from each field description
        /// </summary>
        protected uint m_uiFieldProps;

        /// <summary>
        /// The current number of fields (<see cref="DBFIELDINFO"/>.)
        /// </summary>
        protected uint m_uiFieldCount;

        /// <summary>
        /// An array of DBFFIELDS holding field description information
        /// </summary>
        protected DBFFIELD[] m_fields;

        /// <summary>
        /// An array of uints holding offsets into the record buffer that correspond to the each field
        /// </summary>
        protected uint[] m_fieldOffsets;

        // Workarea data

        /// <summary>
        /// The workarea number assigned to this instance
        /// </summary>
        protected uint m_uiArea;

        /// <summary>
        /// The current scope
        /// </summary>
        protected DBSCOPEINFO m_dbsi;

        /// <summary>
        /// The result of an evaluated expression
        /// </summary>
        public object m_valResult;

        /// <summary>
        /// The filter
        /// </summary>
        protected DBFILTERINFO m_dbfi; // filter
        /// <summary>
        /// The current order condition
        /// </summary>
        protected DBORDERCONDINFO m_lpdbOrdCondInfo;

        /// <summary>
        /// This is the dictionary of relationships from this workarea (parent) onto child workareas
        /// </summary>
        protected List<DBRELINFO> m_lpdbRelations;

        /// <summary>
        /// The number of parent workareas into this workarea
        /// </summary>
        protected uint m_uiParents;

        // File data

        /// <summary>
        /// The offset in bytes into the data of the begining of data
        /// </summary>
        protected uint m_uiDataOffs;

        /// <summary>
        /// The number of bytes in each record including the status flag
        /// </summary>
        protected uint m_uiRecSize;

        /// <summary>
        /// The total number of physical records in the file (<see cref="Reccount"/>.)
        /// </summary>
        protected uint m_lRecCount;

        /// <summary>
        /// The record number of the current buffer
        /// </summary>
        protected uint m_lRecno;

        /// <summary>
        /// The filename of the dbf where data is stored
        /// </summary>
        protected string m_fileName;

        /// <summary>
        /// The filename used for <see cref="DBOPENINFO"/>
        /// </summary>
        protected string m_dbfName;

        /// <summary>
        /// The filename used for the dbt or fpt file
        /// </summary>
        protected string m_memoName;

        /// <summary>
        /// The workarea alias if any.
        /// </summary>
        protected string m_alias;

        #endregion

        #region Static Public Methods

        /// <summary>
        /// <para> Determines if the specified index is within the range of available workareas.</para>
        /// <para> If the index passed is between 1 and the set number of workareas,
        /// this method will return true and adjust the passed index value so
        /// it represents the zero-based index that is needed. If false is returned then the
        /// value passed could be anything. Only true means that it should be assigned back
        /// to the incoming index variable. </para>
        /// <para>This version is safe to call before an RDD derived class is intialized.</para>
        /// </summary>
        /// <param name="nArea">Index to check. One based.</param>
        /// <returns>True if the specified index is within the accepted ranges.</returns>
        public static bool AdjustArea(ref uint nArea)
        {
            // Accepts 1 through MaxWorkareas and turns the value into an array index, so 1 becomes
            // 0 and 4096 becomes 4095. For 0 or 4097 it returns false and leaves nArea as passed.
            // The static constructor sized the tables from MaxWorkareas, so this check holds only
            // while MaxWorkareas has not been raised since.
            if (nArea > 0 && nArea <= RDDBase.MaxWorkareas)
            {
                nArea--;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// <para>Gets the current workarea.</para>
        /// </summary>
        public static RDDBase CurrentWorkarea
        {
            get
            {
                // The runtime keeps the selected area 1-based. A zero or out-of-range selection
                // yields null rather than an exception, and so does an in-range slot that nothing
                // occupies.
                uint nCurrent = State.CurrentWorkarea;
                if (AdjustArea(ref nCurrent))
                    return workareas[nCurrent];
                else
                    return null;
            }
        }



        /// <summary>
        /// <para>Sets an area to be the workarea.</para>
        /// </summary>
        /// <param name="uiArea">The workarea index (1-based)</param>
        /// <param name="Alias">The alias to assign to the workarea</param>
        /// <param name="db">The RDDBase that will represent the workarea.</param>
        public static bool SetArea(uint uiArea, string Alias, RDDBase db)
        {
            // Stores the driver and the alias in the same slot, replacing whatever instance was
            // there without calling its Close.
            if (AdjustArea(ref uiArea))
            {
                workareas[uiArea] = db;
                // Aliases are stored upper-case so that FindAlias, which upper-cases its argument,
                // matches whatever case was used here. Null or empty aliases are stored unchanged.
                if (Alias != null && Alias.Length > 0) Alias = Alias.ToUpperInvariant();
                aliases[uiArea] = Alias;
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// <para>Closes all workareas.</para>
        /// </summary>
        public static bool CloseAll()
        {
            bool fResult = true;

            // The area array itself is the lock object shared with CloseArea, FindEmptyArea and
            // GetArea, so none of them sees a half-cleared table while this runs.
            lock (workareas)
            {
                for (uint i = 0; i < RDDBase.MaxWorkareas; i++)
                {
                    if (workareas[i] != null)
                    {
                        fResult = workareas[i].Close() && fResult;
                        // The slot and its alias are cleared whether or not Close succeeded, which
                        // leaves the area reusable afterwards.
                        workareas[i] = null;
                        aliases[i] = null;
                    }
                }
            }
            return fResult;
        }

        /// <summary>
        /// <para>Closes the workarea Area.</para>
        /// </summary>
        /// <param name="nArea">The workarea number (1-based) to close.</param>
        public static bool CloseArea(uint nArea)
        {
            // Returns false for an out-of-range number or an unused slot. Otherwise it returns the
            // instance's Close result, and the slot and alias are emptied even when Close fails.
            bool fResult = false;

            if (AdjustArea(ref nArea))
            {
                lock (workareas)
                {
                    if (workareas[nArea] != null)
                    {
                        fResult = workareas[nArea].Close();
                        workareas[nArea] = null;
                        aliases[nArea] = null;
                    }
                }
            }
            return fResult;
        }

        /// <summary>
        /// <para>Finds an empty work area.</para>
        /// </summary>
        /// <param name="bFromStart">Whether to search from the top of the list to the bottom (true) or from the bottom to the top (false).</param>
        public static uint FindEmptyArea(bool bFromStart)
        {
            // Returns a 1-based area number, or MaxWorkareas + 1 when every slot is taken.
            // Searching from the start yields the lowest free area; searching from the end yields
            // the highest.
            bool success = false;
            uint i;

            if (bFromStart)
            {
                lock (workareas)
                {
                    for (i = 0; i < RDDBase.MaxWorkareas; i++)
                    {
                        if (workareas[i] == null)
                        {
                            success = true;
                            break;
                        }
                    }
                }
            }
            else
            {
                lock (workareas)
                {
                    // The index counts down as an unsigned value. After slot 0 the decrement wraps
                    // i to uint.MaxValue, which fails i < MaxWorkareas and ends the loop without a
                    // separate test for zero.
                    for (i = RDDBase.MaxWorkareas - 1; i < RDDBase.MaxWorkareas; i--)
                    {
                        if (workareas[i] == null)
                        {
                            success = true;
                            break;
                        }
                    }
                }
            }
            // Turns the zero-based hit back into an area number, so a free slot 0 returns 1. With
            // no free slot the result is 4097 for the default 4096 areas, a value that AdjustArea
            // rejects.
            if (!success)
                i = RDDBase.MaxWorkareas + 1;
            else
                i++;

            return i;
        }

        /// <summary>
        /// <para>Finds the matching alias in the array</para>
        /// </summary>
        /// <param name="alias">The alias to scan for</param>
        /// <returns>Index of the found alias, 0 if not found (1-based)</returns>
        static public uint FindAlias(string alias)
        {
            // A null alias throws here. The search runs from area 1 upward, so if two slots hold
            // the same alias the lower area wins. Unused slots hold null and never match a
            // non-null alias.
            alias = alias.ToUpperInvariant();
            for (uint i = 0; i < MaxWorkareas; i++)
            {
                if (string.Compare(aliases[i], alias) == 0) return i + 1;
            }
            return 0;
        }

        /// <summary>
        /// <para>Gets the alias for the specified area.</para>
        /// </summary>
        /// <param name="uiArea">The workarea (1-based).</param>
        /// <returns>The alias of the area, null if the area is not in use or doesn't exist</returns>
        static public string GetAlias(uint uiArea)
        {
            // An out-of-range number returns null, the same as an area that is not in use, so a
            // null result does not tell the two apart.
            if (AdjustArea(ref uiArea))
                return aliases[uiArea];
            else
                return null;
        }

        /// <summary>
        /// <para>Gets the RDDBase associated with a workarea.</para>
        /// </summary>
        /// <param name="nArea">The workarea number (1-based).</param>
        public static RDDBase GetArea(uint nArea)
        {
            // Reads the slot under the same lock that CloseArea and CloseAll use, so a slot being
            // closed is seen either before or after it is cleared, never in between.
            RDDBase db = null;
            if (AdjustArea(ref nArea))
            {
                lock (workareas)
                {
                    db = workareas[nArea];
                }
            }
            return db;
        }

        #endregion

        /// <summary>
        /// Runs once before the class is first used and allocates both tables with MaxWorkareas
        /// entries. Entry n-1 belongs to area n.
        /// </summary>
        static RDDBase()
        {
            workareas = new RDDBase[RDDBase.MaxWorkareas];
            aliases = new string[RDDBase.MaxWorkareas];
        }

        #region Constructor/Destructor

        /// <summary>
        /// <para>Initializes a new instance of this RDD.</para>
        /// </summary>
        public RDDBase()
            : base()
        {
            // Every instance starts with an empty relation list and an empty filter text, so
            // FilterText and the DBI_DBFILTER query return text rather than null before a filter
            // is set.
            m_lpdbRelations = new List<DBRELINFO>();
            m_lpdbOrdCondInfo = new DBORDERCONDINFO();
            m_dbsi = new DBSCOPEINFO();
            m_dbfi.abFilterText = "";
            // The ANSI flag is copied from the runtime when the instance is built. Later changes
            // to RT_Ansi do not reach instances that already exist.
            m_fAnsi = RDDBase.RT_Ansi;
        }

        /// <summary>
        /// <para>This destructor will run only if the Dispose method does not get called.</para>
        /// </summary>
        ~RDDBase()
        {
            // Runs only if Dispose() did not suppress finalization. Passing false tells
            // Dispose(bool) that it was reached from the finalizer.
            Dispose(false);
        }

        /// <summary>
        /// The base releases nothing and only marks the instance as disposed. A second call finds
        /// the flag already set and does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!this.m_disposed)
            {
                m_disposed = true;
            }
        }

        /// <summary>
        /// <para>Releases all resources associated with this RDD and it's underlying buffers</para>
        /// </summary>
        public void Dispose()
        {
            // Call the private Dispose(bool) helper and indicate 
            // that we are explicitly disposing
            this.Dispose(true);

            // Tell the garbage collector to not call the finalizer
            // when all objects are cleaned up.
            System.GC.SuppressFinalize(this);

        }
        #endregion

        #region Core RDD Routines

        /// <summary>
        /// <para> Gets the status of the beginning of file marker (BOF). </para>
        /// </summary>
        public virtual bool Bof(ref bool lpfStatus)
        {
            // As in the other core routines, the flag comes back through the ref parameter and the
            // return value only reports whether the call itself worked; here it always does.
            lpfStatus = m_fBof;
            return true;
        }

        /// <summary>
        /// <para> Gets the status of the end of file marker (EOF). </para>
        /// </summary>
        public virtual bool Eof(ref bool lpfStatus)
        {
            // The driver's movement methods set this flag, and SkipFilter also sets it when a
            // scope proves empty.
            lpfStatus = m_fEof;
            return true;
        }

        /// <summary>
        /// <para> Gets/Sets the status of the found flag. </para>
        /// </summary>
        public virtual bool Found(ref bool lpfStatus)
        {
            lpfStatus = m_fFound;
            return true;
        }

        /// <summary>
        /// <para> Gets/Sets the status of the found flag. </para>
        /// </summary>
        public virtual bool SetFound(bool lpfStatus)
        {
            // Overwrites the flag that SkipScope sets after a locate. Info with DBI_FOUND makes
            // the same change and also returns the old value.
            m_fFound = lpfStatus;
            return true;
        }
        /// <summary>
        /// <para> Moves to the bottom of the current scope. <seealso cref="ClearScope"/> <seealso cref="SetScope"/> </para>
        /// </summary>
        public virtual bool GoBottom()
        {
            // The base version fills the runtime error record with EG_UNSUPPORTED and returns
            // false. SkipFilter, DbEval, Trans and SkipScope all call GoTop, so a driver used with
            // them has to override it.
            return Unsupported();
        }

        /// <summary>
        /// <para>Moves to a specific physical record number in the file. </para>
        /// </summary>
        /// <param name="lRec">The physical record number</param>
        public virtual bool GoTo(uint lRec)
        {
            // DbEval and Trans call this with the record ID of a single-record scope, after
            // converting it with Convert.ToInt32 and then to uint.
            return Unsupported();
        }

        /// <summary>
        /// <para>Moves to a specific logical record number in the file. </para>
        /// </summary>
        /// <param name="lpitm">The logical record number</param>
        public virtual bool GoToId(object lpitm)
        {
            // SkipScope passes the scope's itmRecID here unchanged.
            return Unsupported();
        }

        /// <summary>
        /// <para> Moves to the top of the current scope. <seealso cref="ClearScope"/> <seealso cref="SetScope"/> </para>
        /// </summary>
        public virtual bool GoTop()
        {
            return Unsupported();
        }

        /// <summary>
        /// <para>Searches using the current index order for a specific value.</para>
        /// </summary>
        /// <param name="lpdbsi">The search criteria for the seek.</param>
        public virtual bool Seek(DBSEEKINFO lpdbsi)
        {
            return Unsupported();
        }

        /// <summary>
        /// <para>Moves the record pointer lCount records, either forward (positive values), or backwards (negative values).</para>
        /// <para>This routine can set the . Bof/<see cref="Eof(ref bool)"/> pointers if the lCount value moves past the records accessible per <seealso cref="SkipFilter"/>.</para>
        /// <para>This is the higher level function, <see cref="SkipRaw"/> is the raw method, implemented in some RDDs, but unsupported in others.</para>
        /// </summary>
        /// <param name="lCount">The number of records to move (and the direction to move them).</param>
        public virtual bool Skip(int lCount)
        {
            // Moves one record at a time in the requested direction, calling SkipRaw and then
            // SkipFilter for each step. With lCount 3 the loop runs three times unless it reaches
            // Bof or Eof or a step fails first; with lCount -2 it walks back twice. A count of
            // zero is handed to SkipRaw(0), except at Eof, where the method returns true without
            // moving.
            int i;
            bool fRetVal;

            if (lCount != 0)
            {
                // Because these flags are cleared here, SkipFilter sees fWasTop and fWasBottom as
                // false when called below, so its empty-scope handling never fires on this path.
                // That handling applies only when SkipFilter is reached with the flags still set.
                m_fTop = false;
                m_fBottom = false;
                if (lCount < 0)
                    i = -1;
                else
                    i = 1;

                do
                {
                    // SkipFilter runs only after a successful raw step, and fRetVal keeps the
                    // result of whichever of the two calls failed first.
                    if (fRetVal = this.SkipRaw(i))
                        fRetVal = this.SkipFilter(i);

                    lCount -= i;
                }
                while (!this.m_fBof && !this.m_fEof && lCount != 0 && fRetVal != false);

                // A move in one direction cannot have hit the opposite end, so that end's flag is
                // cleared: after a forward skip Bof is false, and after a backward skip Eof is
                // false.
                if (i < 0)
                    m_fEof = false;
                else if (i > 0)
                    m_fBof = false;
            }
            else if (m_fEof)
                fRetVal = true;
            else
                fRetVal = this.SkipRaw(0);

            return fRetVal;
        }

        /// <summary>
        /// <para>Moves the pointer lCount times, respecting local filter expressions, and scopes. </para>
        /// <para>Normally you call <see cref="Skip"/> and not the lower level version SkipFilter.</para>
        /// </summary>
        /// <param name="lCount">The number of records to move (and the direction to move).</param>
        public virtual bool SkipFilter(int lCount)
        {
            // Keeps stepping in the direction of lCount while the current record is rejected.
            // fMatch starts true, so the body runs at least once unless the pointer is already at
            // Bof or Eof. The top and bottom flags are captured before any movement so the checks
            // after the loop can detect an empty scope.
            bool fWasTop = this.m_fTop,
                fWasBottom = this.m_fBottom,
                fMatch = true,
                fResult = true,
                fIsDel = false;

            while (fMatch && !this.m_fEof && !this.m_fBof && fResult != false)
            {
                // The filter block must return a bool, and the cast throws for any other type. A
                // false result marks the record as one to step past.
                if (this.m_dbfi.fFilter)
                    fMatch = !((bool)this.m_dbfi.itmCobExpr.EvalBlock()); // hit if not matched
                else
                    fMatch = false;

                // When the runtime deleted setting is on, a record that passed the filter is
                // tested again. Deleted then writes true into fMatch if the record is marked
                // deleted, so that record is stepped past as well.
                fIsDel = RDDBase.RT_Deleted;

                if (fResult)
                {
                    // This code skips to the next record not deleted or matching a filter
                    if (fIsDel && !fMatch)
                    {
                        fResult = this.Deleted(ref fMatch);
                    }
                }

                // Each rejection moves by the full lCount, not by one. Skip always passes 1 or -1,
                // so on that path the pointer moves a single record per rejection.
                if (fMatch && !m_fBof && !m_fEof)
                {
                    if (fResult)
                        fResult = SkipRaw(lCount);
                }
            }

            // Reaching Eof after starting at the top means no record in the range qualified, so
            // Bof is raised too; the mirror case raises Eof. For example, walking from the top
            // with a filter that rejects every record ends with both Bof and Eof true.
            if (fResult)
                if (fWasTop && this.m_fEof)
                {// this indicates that our scope was empty
                    m_fBof = true;
                }
                else if (fWasBottom && this.m_fBof)
                {// this indicates that our scope was empty
                    m_fEof = true;
                }
                else if (m_fBof && lCount < 0)
                {
                    // A backward walk that ran off the start ends on the first qualifying record
                    // through GoTop. The flags are set after GoTop, so Bof ends true and Eof false
                    // whatever GoTop set.
                    fResult = this.GoTop();
                    m_fBof = true;
                    m_fEof = false;
                }
            return fResult;
        }

        /// <summary>
        /// <para>Raw (not limited by filters or scopes) movement of the record pointer.</para>
        /// <para>Normally you call Skip and not SkipRaw.</para>
        /// </summary>
        /// <param name="lCount">The number of records to move the pointer.</param>
        public virtual bool SkipRaw(int lCount)
        {
            return Unsupported();
        }

        /// <summary>
        /// <para>Used to add a field to field description for this table. Basically writing the header fields.</para>
        /// </summary>
        /// <param name="lpfi">The field to add.</param>
        public virtual bool AddField(ref DBFFIELD lpfi)
        {
            // _CheckFieldName interns the name through the ref parameter, so the stored descriptor
            // holds the interned string. A name already present, compared ignoring case, is
            // rejected: adding "name" after "NAME" posts EDB_WRONGFIELDNAME with the name and
            // returns false. SetFieldExtent must have sized m_fields first, because adding one
            // field past the extent throws IndexOutOfRangeException.
            var fRes = _CheckFieldName(ref lpfi.fieldName);
            if (!fRes)
                PostArgumentError(SubCodes.EDB_WRONGFIELDNAME, lpfi.fieldName);
            else
                m_fields[m_uiFieldCount++] = lpfi;
            return fRes;
        }

        /// <summary>
        /// <para>Appends a new blank record in the dataset. </para>
        /// </summary>
        /// <param name="fReleaseLocks">Releases locks after append if true.</param>
        public virtual bool Append(bool fReleaseLocks)
        {
            return Unsupported();
        }

        /// <summary>
        /// <para>Creates the fields description by crawling the fields array and calling this.AddField for each element in the array.</para>
        /// </summary>
        /// <param name="fields">The array of fields to add.</param>
        public virtual bool CreateFields(DBFFIELD[] fields)
        {
            bool lResult = true;
            int total = fields.Length;

            SetFieldExtent((uint)total);
            // AddField sits in the loop's iterator, so the condition is checked before each call.
            // With three fields the loop adds fields[0], [1] and [2], and it stops after the first
            // false result. An empty array skips the loop and returns true.
            for (int i = 0; i < total && lResult != false; lResult = this.AddField(ref fields[i]), i++)
            { }
            return lResult;
        }

        /// <summary>
        /// <para>Marks a record as deleted. </para>
        /// </summary>
        public virtual bool DeleteRecord()
        {
            return Unsupported();
        }

        /// <summary>
        /// <para>Returns true if the record is deleted (to set delete status use <see cref="DeleteRecord"/>).</para>
        /// </summary>
        /// <param name="lpfStatus">Is the record deleted</param>
        public virtual bool Deleted(ref bool lpfStatus)
        {
            return Unsupported();
        }

        /// <summary>
        /// <para> Gets the number of fields in the structural description of the file.</para>
        /// </summary>
        /// <param name="lpuiFields">The number of fields.</param>
        public virtual bool FieldCount(ref uint lpuiFields)
        {
            // Reports the length of the allocated array, which is the extent set by
            // SetFieldExtent. That length can exceed m_uiFieldCount while fields are still being
            // added; DBI_FCOUNT in Info returns m_uiFieldCount instead.
            lpuiFields = (uint)(m_fields == null ? 0 : m_fields.Length);
            return true;
        }

        /// <summary>
        /// <para> Gets the field description information for a specific field.</para>
        /// </summary>
        /// <param name="uiPos">Which field (1-based).</param>
        /// <param name="uiOrdinal">What to information returned.</param>
        /// <param name="lpitm">The information to return.</param>
        public virtual bool FieldInfo(uint uiPos, DBFieldInfo uiOrdinal, ref object lpitm)
        {
            bool fResult = true;
            // Indexes m_fields directly, so uiPos is zero-based here, and the >= 0 test is always
            // true for a uint. A position past the array leaves lpitm unchanged and still returns
            // true.
            if (uiPos >= 0 && uiPos < m_fields.Length)
            {
                switch (uiOrdinal)
                {
                    case DBFieldInfo.DBS_NAME:
                        lpitm = m_fields[uiPos].fieldName;
                        break;
                    case DBFieldInfo.DBS_LEN:
                        lpitm = m_fields[uiPos].fieldLength;
                        break;
                    case DBFieldInfo.DBS_DEC:
                        lpitm = m_fields[uiPos].fieldDecimals;
                        break;
                    case DBFieldInfo.DBS_TYPE:
                        // The stored type code is cast to char and returned as a one-character
                        // string.
                        lpitm = ((char)m_fields[uiPos].fieldType).ToString();
                        break;
                    case DBFieldInfo.DBS_STRUCT:
                        lpitm = m_fields[uiPos];
                        break;
                    case DBFieldInfo.DBS_ALIAS:
                        // DBS_ALIAS also works as a setter. A string in lpitm is stored
                        // upper-cased as the field's alias, and then the alias is returned, or the
                        // field name if no alias is set. FieldIndex matches against that alias in
                        // place of the name.
                        if (lpitm != null && lpitm.GetType() == typeof(string))
                            m_fields[uiPos].fieldAlias = ((string)lpitm).ToUpperInvariant();
                        lpitm = String.IsNullOrEmpty(m_fields[uiPos].fieldAlias)
                            ? m_fields[uiPos].fieldName
                            : m_fields[uiPos].fieldAlias;
                        break;
                    case DBFieldInfo.DBS_PROPERTIES:
                        lpitm = 5;
                        break;
                    default:
                        lpitm = null;
                        fResult = Unsupported();
                        break;
                }
            }
            return fResult;
        }

        /// <summary>
        /// <para> Gets the field name for a specific field.</para>
        /// </summary>
        /// <param name="uiFldnr">The field number (1-based).</param>
        /// <param name="name">The name of the field.</param>
        public virtual bool FieldName(uint uiFldnr, ref string name)
        {
            // Unlike FieldInfo, this takes a 1-based field number and subtracts one. A value of 0,
            // or a number past the array, returns an empty name and still reports success.
            if (uiFldnr > 0 && uiFldnr <= m_fields.Length)
                name = m_fields[uiFldnr - 1].fieldName;
            else
                name = "";
            return true;
        }

        /// <summary>
        /// <para> Gets the field number for a specific field name.</para>
        /// </summary>
        /// <param name="fieldName">The name of the field.</param>
        /// <param name="uiFldnumber">The index of the field. Zero indicates that the field wasn't found.</param>
        public virtual bool FieldIndex(string fieldName, ref uint uiFldnumber)
        {
            // Scans only the fields added so far, matching each field's alias if it has one and
            // its name otherwise, ignoring case. With fields NAME and AGE, where AGE has the alias
            // YEARS, "years" returns 2 and true, while "age" returns 0 and false because the alias
            // hides the name.
            for (uint i = 0; i < m_uiFieldCount; i++)
            {
                string name;
                if (String.IsNullOrEmpty(m_fields[i].fieldAlias))
                    name = m_fields[i].fieldName;
                else
                    name = m_fields[i].fieldAlias;

                if (String.Compare(name, fieldName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    uiFldnumber = i + 1;
                    return true;
                }
            }
            uiFldnumber = 0;
            return false;
        }

        /// <summary>
        /// <para>Writes all pending updates for this dataset through to disk. </para>
        /// </summary>
        public virtual bool Flush()
        {
            return Unsupported();
        }

        /// <summary>
        /// <para>Gets the current record as a byte[] buffer. This calls <see cref="DBFBase.GetValue"/> on each field, and createss a byte[] buffer representing the complete record. <seealso cref="PutRec"/> </para>
        /// </summary>
        /// <param name="record">The record as a byte[].</param>
        public virtual bool GetRec(ref byte[] record)
        {
            return Unsupported();
        }

        /// <summary>
        /// <para>Gets a specific field value for the current record, by numeric index. </para>
        /// <para> The <see cref="GetRec"/> method calls this routine for each field, then overrides it in most RDDs as an optimization.</para>
        /// <para> For this and <see cref="GetVarLen"/>, the physical Field Number (from 1 to field count) is used, rather than the relative field number (from 1 to the number of selected fields). To override this, use C# AspectOriented method syntax.</para>
        /// </summary>
        /// <param name="uiIndex">The field index.</param>
        /// <param name="lpitm">The data for that field.</param>
        public virtual bool GetValue(uint uiIndex, ref object lpitm)
        {
            return Unsupported();
        }
        
        /// <summary>
        /// <para> Gets a specific field variable length property value for the current record, by numeric index. </para>
        /// <para> For this and <see cref="GetValue"/>, the physical Field Number (from 1 to field count) is used, rather than the relative field number (from 1 to the number of selected fields). To override this, use C# AspectOriented method syntax.</para>
        /// </summary>
        /// <param name="uiIndex">The field index.</param>
        /// <param name="lpdwLen">The length of the item.</param>
        public virtual bool GetVarLen(uint uiIndex, ref uint lpdwLen)
        {
            return Unsupported();
        }

        /// <summary>
        /// <para> Abandons all pending updates on the current record. If the update fails this will have no effect. </para>
        /// </summary>
        public virtual bool GoCold()
        {
            return Unsupported();
        }
        /// <summary>
        /// <para> Ready a record for updating. All writes must fail if this has not returned true.</para>
        /// </summary>
        public virtual bool GoHot()
        {
            return Unsupported();
        }

        /// <summary>
        /// <para> Puts the byte[] buffer as a full record for field values. </para>
        /// </summary>
        /// <param name="record">The record as a byte[].</param>
        public virtual bool PutRec(byte[] record)
        {
            return Unsupported();
        }

        /// <summary>
        /// <para>Puts a specific field value for the current record, by numeric index. </para>
        /// <para> The <see cref="PutRec"/> method calls this routine for each field, then overrides it in most RDDs as an optimization.</para>
        /// <para> For this and <see cref="GetVarLen"/>, the physical Field Number (from 1 to field count) is used, rather than the relative field number (from 1 to the number of selected fields). To override this, use C# AspectOriented method syntax.</para>
        /// </summary>
        /// <param name="index">The field index number.</param>
        /// <param name="lpitm">The data to write that corresponds to that field number.</param>
        public virtual bool PutValue(uint index, object lpitm)
        {
            return Unsupported();
        }

        /// <summary>
        /// <para>Unmarks a record for deletion.</para>
        /// </summary>
        public virtual bool Recall()
        {
            return Unsupported();
        }

        /// <summary>
        /// <para>Gets the total number of records (includes deleted and non-deleted records) in the database.</para>
        /// </summary>
        /// <param name="lpdwCount">The total number of physical records.</param>
        public virtual bool Reccount(ref uint lpdwCount)
        {
            return Unsupported();
        }
        /// <summary>
        /// The base answers without reading the file. Deleted, locked and updated always come back
        /// false, and DBRI_RECNO echoes the iRecID passed in. Any other query sets the result to
        /// null and posts the unsupported error.
        /// </summary>
        public virtual bool RecInfo(object iRecID, DBRecordInfo uiOrdinal, ref object lptmResult)
        {
            bool fResult = true;
            switch (uiOrdinal)
            {
                case DBRecordInfo.DBRI_DELETED:
                    lptmResult = false;
                    break;
                case DBRecordInfo.DBRI_LOCKED:
                    lptmResult = false;
                    break;
                case DBRecordInfo.DBRI_RECNO:
                    lptmResult = iRecID;
                    break;
                case DBRecordInfo.DBRI_UPDATED:
                    lptmResult = false;
                    break;
                default:
                    lptmResult = null;
                    fResult = Unsupported();
                    break;
            }
            return fResult;
        }
        /// <summary>
        /// <para>Gets the current physical record number.</para>
        /// </summary>
        /// <param name="recno">The current physical record number.</param>
        public virtual bool Recno(ref object recno)
        {
            return Unsupported();
        }

        /// <summary>
        /// <para>Allocates room for uiCount field descriptions. </para>
        /// <para>If you override them to allocate memory, call this method first from your descendants to let the RDD allocate the replacement memory.</para>
        /// </summary>
        /// <param name="uiCount">The number of fields to allocate room for.</param>
        public virtual bool SetFieldExtent(uint uiCount)
        {
            // Allocates fresh empty arrays and discards earlier descriptions and offsets.
            // m_fieldOffsets is kept parallel to m_fields, so the buffer offset of field i sits at
            // index i.
            this.m_uiFieldExtent = uiCount;
            this.m_uiFieldCount = 0;
            this.m_uiFieldProps = 4; // DBS_PROPERTIES
            this.m_fields = new DBFFIELD[uiCount];
            this.m_fieldOffsets = new uint[uiCount];
            return true;
        }

        /// <summary>
        /// <para>Gets the workarea alias name.</para>
        /// </summary>
        /// <param name="alias">The alias.</param>
        public virtual bool Alias(ref string alias)
        {
            // Returns false when no alias has been set, and alias is then null.
            alias = this.m_alias;
            return (alias != null);
        }

        /// <summary>
        /// <para>Closes a file, clears all scopes, filters, and buffers, and take this workarea instance off the global list of workareas.</para>
        /// </summary>
        public virtual bool Close()
        {
            // Releases this area's own links first. ClearRel notifies each child through ChildEnd,
            // and then the filter and the scope are dropped, which leaves the scope null.
            ClearFilter();
            ClearRel();
            ClearScope(IntPtr.Zero);
            // A non-zero parent count means other areas still list this one as a child. Their
            // relation entries that point here are removed so they no longer refer to a closed
            // area. The scan reads the static table directly, without taking its lock.
            if (m_uiParents > 0)
            {
                foreach (RDDBase ws in RDDBase.workareas)
                {
                    if (ws != null && ws != this)
                    {
                        ws.m_lpdbRelations.RemoveAll(_DeadChildPredicate);
                    }
                }
            }

            // This method leaves the static table alone; CloseArea and CloseAll null the slot
            // after Close returns.
            this.m_alias = null;

            // Close ends with Dispose, so the instance is marked disposed and its finalizer is
            // suppressed.
            Dispose();

            return true;
        }
        // This is used by Close above to clear out deadchilds, but we have to declare it out here so that C# allows the closure
        private bool _DeadChildPredicate(DBRELINFO dbri)
        {
            // Declared as an instance method so RemoveAll can use it as a Predicate that compares
            // each child by reference against this instance.
            return dbri.lpaChild == this;
        }

        /// <summary>
        /// <para>Creates a new dataset file from a base dataset file. <seealso cref="DBOPENINFO"/></para>
        /// </summary>
        /// <param name="lpdboi">Open info to use and store the data buffer into.</param>
        public virtual bool Create(DBOPENINFO lpdboi)
        {
            // In the base, creating and opening share one check, and both fail with EDB_NOFIELDS
            // until at least one field has been added.
            return __Open(lpdboi);
        }

        /// <summary>
        /// <para>Gets a wide variety of current workarea information. <seealso cref="DBInfo"/></para>
        /// </summary>
        /// <param name="uiOrdinal">What to return.</param>
        /// <param name="lpitm">The information requested.</param>
        public virtual bool Info(DBInfo uiOrdinal, ref object lpitm)
        {
            // Several cases read and write in one call. For DBI_FOUND, DBI_ALIAS, DBI_GETSCOPE and
            // DBI_VO_MACRO_SYNTAX, a value of the right type in lpitm replaces the setting, and
            // lpitm comes back holding the previous value. For example, passing true for DBI_FOUND
            // while m_fFound is false sets the flag and returns false.
            bool fResult = true;
            switch (uiOrdinal)
            {
                case DBInfo.DBI_CANPUTREC:
                    lpitm = false;
                    break;
                // lpitm comes back exactly as it was passed, and the call succeeds.
                case DBInfo.DBI_GETLOCKARRAY:
                    break;
                case DBInfo.DBI_GETRECSIZE:
                case DBInfo.DBI_MEMOHANDLE:
                case DBInfo.DBI_GETHEADERSIZE:
                case DBInfo.DBI_TABLEEXT:
                    lpitm = null;
                    fResult = Unsupported();
                    break;
                case DBInfo.DBI_ISANSI:
                    lpitm = this.m_fAnsi;
                    break;
                case DBInfo.DBI_READONLY:
                    lpitm = this.m_fReadOnly;
                    break;
                case DBInfo.DBI_LOCKCOUNT:
                    lpitm = 0; // no locks
                    break;
                // Counts the relations in which this area is the parent. The number of areas that
                // relate into this one is kept separately in m_uiParents.
                case DBInfo.DBI_CHILDCOUNT:
                    lpitm = m_lpdbRelations.Count;
                    break;
                case DBInfo.DBI_BOF:
                    lpitm = m_fBof;
                    break;
                case DBInfo.DBI_EOF:
                    lpitm = m_fEof;
                    break;
                case DBInfo.DBI_DBFILTER:
                    lpitm = this.m_dbfi.abFilterText == null ? "" : this.m_dbfi.abFilterText;
                    break;
                case DBInfo.DBI_FOUND:
                    bool fOldFound = m_fFound;
                    if (lpitm != null && lpitm.GetType() == typeof(bool))
                        this.m_fFound = ((bool)lpitm);
                    lpitm = fOldFound;
                    break;
                case DBInfo.DBI_FCOUNT:
                    lpitm = this.m_uiFieldCount;
                    break;
                case DBInfo.DBI_ALIAS:
                    string oldAlias = this.m_alias;
                    // Replaces only the instance's own alias. The upper-cased copy in the static
                    // alias table that FindAlias searches stays as it was.
                    if (lpitm != null && lpitm.GetType() == typeof(string))
                        this.m_alias = (string)lpitm;
                    lpitm = oldAlias;
                    break;
                case DBInfo.DBI_SHARED:
                    lpitm = m_fShared;
                    break;
                case DBInfo.DBI_GETSCOPE:
                    // Needs a scope set through SetScope, because after ClearScope m_dbsi is null
                    // and this case throws. A code block passed in lpitm replaces the scope's For
                    // condition.
                    if (lpitm != null && typeof(ICodeblock).IsInstanceOfType(lpitm))
                        this.m_dbsi.itmCobFor = (ICodeblock)lpitm;
                    lpitm = this.m_dbsi.itmCobFor;
                    break;
                case DBInfo.DBI_DB_VERSION:
                    // GetExecutingAssembly returns the assembly that holds RDDBase, so a driver in
                    // another assembly still reports this assembly's version.
                    lpitm = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                    break;
                case DBInfo.DBI_VO_MACRO_SYNTAX:
                    // Compile passes the value set here to the macro compiler. It starts as true
                    // for every new instance.
                    bool oldSyntax = m_voCompatibleMacroSyntax;
                    if (lpitm != null && lpitm.GetType() == typeof(bool))
                        m_voCompatibleMacroSyntax = ((bool)lpitm);
                    lpitm = oldSyntax;
                    break;
                case DBInfo.DBI_RDD_OBJECT:
                    lpitm = this;
                    break;
                case DBInfo.DBI_FILEHANDLE:
                case DBInfo.DBI_FULLPATH:
                case DBInfo.DBI_VALIDBUFFER:
                case DBInfo.DBI_LOCKOFFSET:
                default:
                    lpitm = null;
                    fResult = Unsupported();
                    break;
            }
            return fResult;
        }

        /// <summary>
        /// <para> Opens a dataset file from a base dataset file. </para>
        /// </summary>
        /// <param name="lpdboi">The open info. This is where the buffer for the data is stored.</param>
        /// <returns></returns>
        private bool __Open(DBOPENINFO lpdboi)
        {
            // The base checks only that field descriptions exist. When none were added it posts
            // EG_OPEN with EDB_NOFIELDS under the name RDDBase.Open and returns false.
            bool fResult = true;

            if (m_uiFieldCount == 0)
            {
                PostError(GenCodes.EG_OPEN, SubCodes.EDB_NOFIELDS, "RDDBase.Open");
                fResult = false;
            }
            return fResult;
        }

        /// <summary>
        /// <para> Opens a dataset file from a base dataset file. </para>
        /// </summary>
        /// <param name="lpdboi">The open info. This is where the buffer for the data is stored.</param>
        /// <returns></returns>
        public virtual bool Open(DBOPENINFO lpdboi)
        {
            return __Open(lpdboi);
        }

        /// <summary>
        /// <para>Gets the name of the RDD named system.</para>
        /// </summary>
        /// <param name="name">The rdd name. ex: DBEAPI</param>
        public virtual bool SysName(ref string name)
        {
            // Every PostError overload fills ErrorInfo.SubSystem by calling this method.
            return Unsupported();
        }

        /// <summary>
        /// This evaluates a block for every record in a scope.
        /// </summary>
        /// <param name="dbevInfo">The eval information.</param>
        public virtual bool DbEval(DBEVALINFO dbevInfo)
        {
            // Picks one of three scope modes. A record ID moves there with GoTo and processes that
            // single record. A non-zero lNext processes that many records from the current one.
            // Otherwise the walk runs to end of file, starting at the top unless a While block or
            // the Rest flag asks it to start at the current record. Each record is tested with
            // While and then For before the block runs.
            int lScopeRecs = 0;
            bool fScopeByRecCnt = true;
            bool fWhileResult = true;
            bool fForResult = true;
            bool fSkipResult = true;
            bool fHaveWhile = dbevInfo.dbsci.itmCobWhile != null;
            bool fHaveFor = dbevInfo.dbsci.itmCobFor != null;
            bool fHaveBlock = dbevInfo.itmBlock != null;

            if (dbevInfo.dbsci.itmRecID != null)
            {
                // DbEval for a specific id, only call once
                lScopeRecs = Convert.ToInt32(dbevInfo.dbsci.itmRecID);
                // Convert.ToInt32 accepts any convertible ID, such as a boxed long or a numeric
                // string, and the value is then cast to uint.
                fSkipResult = GoTo((uint)lScopeRecs);
                fWhileResult = true;
                fScopeByRecCnt = true;
                lScopeRecs = 1;
            }
            else if (dbevInfo.dbsci.lNext != 0)
            {
                fScopeByRecCnt = true;
                lScopeRecs = (int)dbevInfo.dbsci.lNext;
                // A negative lNext ends the loop before its first pass, so nothing is evaluated
                // and the result is true.
                if (lScopeRecs < 1)
                    fWhileResult = false;
            }
            else
            {
                fWhileResult = true;
                fScopeByRecCnt = false;
                if (dbevInfo.dbsci.itmCobWhile == null && !dbevInfo.dbsci.fRest)
                    fSkipResult = GoTop();
            }

            // While and For blocks must return bool, and For is evaluated only when While is true.
            // When While turns false, that pass does nothing else and the loop ends without
            // moving.
            while (fSkipResult && !m_fEof && (fWhileResult != false))
            {
                if (fHaveWhile)
                    fWhileResult = (bool)dbevInfo.dbsci.itmCobWhile.EvalBlock();

                if (fWhileResult && fHaveFor != false)
                    fForResult = (bool)dbevInfo.dbsci.itmCobFor.EvalBlock();
                else
                    fForResult = fWhileResult;

                if (fForResult)
                {
                    // A failing block, signalled by EvalBlock returning false, stops the walk, and
                    // that false becomes the result.
                    if (fHaveBlock)
                        fSkipResult = EvalBlock(dbevInfo.itmBlock);
                }

                if (fWhileResult)
                {
                    // With lNext 3 the counter goes 2, 1, 0 over three records. At 0 the loop ends
                    // without the last Skip, which leaves the pointer on the third record.
                    if (fScopeByRecCnt)
                        fWhileResult = (--lScopeRecs) != 0;
                }

                if (fSkipResult)
                {
                    // Skip(1) applies the filter and the deleted setting, so records it passes
                    // over are neither evaluated nor counted. Reaching Eof ends the loop.
                    if (fWhileResult)
                        fSkipResult = Skip(1);
                }
            }

            return fSkipResult;
        }

        /// <summary>
        /// <para>Packs a dataset file by eliminating records marked as deleted, or by copying all non-deleted records to a new file.</para>
        /// </summary>
        public virtual bool Pack()
        {
            return Unsupported();
        }

        /// <summary>
        /// <para>Packs one record, but the semantics of this varies by RDD.</para>
        /// </summary>
        /// <param name="lRecno">The record to pack.</param>
        /// <param name="lpfWritten">Whether to move records after packing this one.</param>
        public virtual bool PackRec(uint lRecno, ref bool lpfWritten)
        {
            return Unsupported();
        }

        /// <summary>
        /// <para>Sorts a dataset file based on the provided parameters. <seealso cref="DBSORTINFO"/></para>
        /// </summary>
        /// <param name="lpdbsi">The sorting info. <seealso cref="DBSORTINFO"/></param>
        public virtual bool Sort(DBSORTINFO lpdbsi)
        {
            return Unsupported();
        }

        /// <summary>
        /// <para>Copies records from one dataset file to another. <seealso cref="DBTRANSINFO"/></para>
        /// </summary>
        /// <param name="lpdbtrInfo">The transfer info. <seealso cref="DBTRANSINFO"/></param>
        public virtual bool Trans(DBTRANSINFO lpdbtrInfo)
        {
            // Walks the scope the same way DbEval does, but each record that passes While and For
            // is copied into the destination area by TransRec instead of running a block.
            long lScopeRecs = 0L;
            bool fScopeByRecCnt = true;
            bool fHaveWhile = lpdbtrInfo.dbsci.itmCobWhile != null;
            bool fHaveFor = lpdbtrInfo.dbsci.itmCobFor != null;
            bool fWhile = true;  // while condition of scope structure
            bool fResult = true; // evaluated result of for (or while statements in the abscence of for statements).
            bool fSkipResult = true; // is this.Skip valid
            bool fLoop = true;

            // Relations are forced once before the walk starts, and the outcome does not stop the
            // transfer.
            if (m_lpdbRelations.Count > 0)
                this.ForceRel();

            if (lpdbtrInfo.dbsci.itmRecID != null)
            {
                // DbTrans for a specific id, only call once
                lScopeRecs = Convert.ToInt32(lpdbtrInfo.dbsci.itmRecID);
                fSkipResult = GoTo((uint)lScopeRecs);
                fWhile = true;
                fScopeByRecCnt = true;
                lScopeRecs = 1;
            }
            else if (lpdbtrInfo.dbsci.lNext != 0)
            {
                fScopeByRecCnt = true;
                // lNext is widened to long here, unlike the int count in DbEval, but the counting
                // works the same way.
                lScopeRecs = lpdbtrInfo.dbsci.lNext;
                if (lScopeRecs < 1)
                    fWhile = false;
            }
            else
            {
                fWhile = true;
                fScopeByRecCnt = false;
                if (lpdbtrInfo.dbsci.itmCobWhile == null && !lpdbtrInfo.dbsci.fRest)
                    fSkipResult = GoTop();
            }

            while (fSkipResult && !m_fEof && (fWhile != false))
            {
                if (fHaveWhile)
                    fWhile = (bool)lpdbtrInfo.dbsci.itmCobWhile.EvalBlock();

                if (fWhile && fHaveFor != false)
                    fResult = (bool)lpdbtrInfo.dbsci.itmCobFor.EvalBlock();
                else
                    fResult = fWhile;

                if (fSkipResult)
                {
                    // A failed transfer sets fSkipResult to false. That skips the move, ends the
                    // loop and is what the method returns.
                    if (fResult)
                        fSkipResult = TransRec(lpdbtrInfo);
                }

                if (fWhile)
                {
                    if (fScopeByRecCnt)
                        fWhile = (--lScopeRecs) != 0L;
                }

                if (fSkipResult)
                {
                    if (fWhile)
                        fSkipResult = Skip(1);
                }
            }

            return fSkipResult;
        }

        /// <summary>
        /// <para>Transfers one record from one workarea to another.</para>
        /// </summary>
        /// <param name="lpdbtrInfo">The transfer information.</param>
        public virtual bool TransRec(DBTRANSINFO lpdbtrInfo)
        {
            // The destination always receives a new record first, through Append(true). The source
            // record is then copied into it, and if the source is marked deleted, the copy is
            // deleted too.
            bool fIsDel = false;
            object lpValue = null; // we have a handle now
            RDDBase lpDest = lpdbtrInfo.lpaDest;
            bool lResult = lpDest.Append(true); // create a new record

            // The buffer, sized from this area's m_uiRecSize, is passed to the destination
            // unchanged, so both layouts have to agree.
            if (lResult && (lpdbtrInfo.uiFlags & DBTF_PUTREC) != 0)
            {
                byte[] lpRecord = new byte[m_uiRecSize];
                lResult = this.GetRec(ref lpRecord);
                if (lResult)
                    lResult = lpDest.PutRec(lpRecord);
            }
            else
            {
                // Each item names a source field number read here and a destination field number
                // written there. Copying stops at the first read or write that fails, and lpValue
                // is reused from one item to the next.
                for (uint i = 0; lResult && i < lpdbtrInfo.uiItemCount; i++)
                {
                    lResult = this.GetValue(lpdbtrInfo.lpTransItems[i].uiSource,
                                           ref lpValue);
                    if (lResult)
                        lResult = lpDest.PutValue(lpdbtrInfo.lpTransItems[i].uiDest,
                                             lpValue);
                }
            }

            // The deleted flag is read from the source only after the data copy has succeeded.
            if (lResult)
                lResult = Deleted(ref fIsDel);

            if (lResult)
            {
                if (fIsDel)
                    lpDest.DeleteRecord();
            }

            return lResult;
        }

        /// <summary>
        /// <para>Deletes all records in an open dataset file. <seealso cref="Pack"/></para>
        /// </summary>
        public virtual bool Zap()
        {
            return Unsupported();
        }

        #endregion

        #region Core Relational Routines

        /// <summary>
        /// <para>Called by the parent when a relation is cleared.</para>
        /// <para>All core RDDs maintain a count of the number of parents called by this routine and <see cref="ChildStart"/>.</para>
        /// </summary>
        /// <param name="lpdbri">The Relation the parent is clearing.</param>
        public virtual bool ChildEnd(DBRELINFO lpdbri)
        {
            // Keeps m_uiParents in step with ChildStart. Close uses a non-zero count to decide
            // whether other areas must drop their links to this one.
            m_uiParents--;
            return true;
        }

        /// <summary>
        /// <para>Called by the parent when a relation is established.</para>
        /// <para>All core RDDs maintain a count of the number of parents called by this routine and <see cref="ChildEnd(DBRELINFO)"/>.</para>
        /// </summary>
        /// <param name="lpdbri">The Relation the parent is establishing</param>
        public virtual bool ChildStart(DBRELINFO lpdbri)
        {
            m_uiParents++;
            return true;
        }

        /// <summary>
        /// <para>Called by the parent when a relation is to be synchronized.</para>
        /// </summary>
        /// <param name="lpdbri">The list of Child Relations to synchronize.</param>
        public virtual bool ChildSync(DBRELINFO lpdbri)
        {
            return Unsupported();
        }

        /// <summary>
        /// <para>Synchronizes the child relations to the parent(s).</para>
        /// </summary>
        public virtual bool SyncChildren()
        {
            // Asks each child, in the order the relations were added, to follow this parent, and
            // stops at the first child that fails. With no relations it returns true.
            bool fRet = true;
            foreach (DBRELINFO lpdbri in m_lpdbRelations)
            {
                fRet = lpdbri.lpaChild.ChildSync(lpdbri);
                if (!fRet)
                    break;
            }
            return fRet;
        }

        /// <summary>
        /// <para>Removes all relations.</para>
        /// </summary>
        public virtual bool ClearRel()
        {
            // Every child is notified even after one fails, but only the last ChildEnd result is
            // returned, and the list is emptied either way.
            bool fRet = true;
            foreach (DBRELINFO lpdbri in m_lpdbRelations)
                fRet = lpdbri.lpaChild.ChildEnd(lpdbri);
            m_lpdbRelations.Clear();
            return fRet;
        }

        /// <summary>
        /// <para>Forces an area to reevaluate relations for all records.</para>
        /// </summary>
        public virtual bool ForceRel()
        {
            return Unsupported();
        }

        /// <summary>
        /// <para>Gets the child workarea (descendant).</para>
        /// </summary>
        /// <param name="uiRelNum">The relation (child) index number (zero-based).</param>
        /// <param name="lpui">The workarea number of the child (1-based).</param>
        public virtual bool RelArea(uint uiRelNum, ref uint lpui)
        {
            // The index is zero-based into the relation list. An index past the end leaves lpui
            // unchanged and still returns true. The value returned is the child's 1-based area
            // number.
            if (uiRelNum < m_lpdbRelations.Count)
                lpui = m_lpdbRelations[(int)uiRelNum].lpaChild.m_uiArea;
            return true;
        }

        /// <summary>
        /// <para>Evaluates a relational expression for the specified relationship.</para>
        /// </summary>
        /// <param name="lpdbri">The relation (child) number (zero-based).</param>
        public virtual bool RelEval(DBRELINFO lpdbri)
        {
            // Runs the relation's key block with the parent selected, so field names without an
            // alias resolve against the parent's record. The finally block restores the previous
            // selection even when the block throws. The result lands in this instance's
            // m_valResult, and a null result makes the method return false.
            uint lArea = State.CurrentWorkarea;
            try
            {
                State.CurrentWorkarea = lpdbri.lpaParent.m_uiArea;
                this.m_valResult = lpdbri.itmCobExpr.EvalBlock();
            }
            finally
            {
                State.CurrentWorkarea = lArea;
            }
            return (m_valResult != null);
        }

        /// <summary>
        /// <para>Gets the array index relation at a position. Not 1-based.</para>
        /// </summary>
        /// <param name="uiRelNum">The relation (child) number (zero-based).</param>
        /// <param name="lplpbExpr">The description of the relationship.</param>
        public virtual bool RelText(uint uiRelNum, ref string lplpbExpr)
        {
            // Uses the same indexing as RelArea: an out-of-range index leaves the text unchanged
            // and returns true.
            if (uiRelNum < m_lpdbRelations.Count)
                lplpbExpr = m_lpdbRelations[(int)uiRelNum].abKey;
            return true;
        }

        /// <summary>
        /// <para>Establishes a relationship with a child (descendant).</para>
        /// </summary>
        /// <param name="lpdbri">The relation to add.</param>
        public virtual bool SetRel(DBRELINFO lpdbri)
        {
            // The relation is added to the list before the child is told, so RelArea and RelText
            // indexes follow the order in which relations were set. A child that fails ChildStart
            // still stays in the list.
            m_lpdbRelations.Add(lpdbri);
            return lpdbri.lpaChild.ChildStart(lpdbri);
        }

        #endregion

        #region Core Order Support Routines

        /// <summary>
        /// <para>Adds an order, or orders, to an open dataset. <seealso cref="DBORDERINFO"/></para>
        /// </summary>
        /// <param name="lpdbordInfo">The order information.</param>
        /// <param name="lpstrFullPath"> </param>
        public virtual bool OrderListAdd(DBORDERINFO lpdbordInfo, string lpstrFullPath)
        {
            return Unsupported();
        }

        /// <summary>
        /// <para>Removes an order, or orders, from an open index list .</para>
        /// </summary>
        /// <param name="lpdbordInfo">The order information.</param>
        public virtual bool OrderListDelete(DBORDERINFO lpdbordInfo)
        {
            return Unsupported();
        }

        /// <summary>
        /// <para>Changes the current order.</para>
        /// </summary>
        /// <param name="lpdbordInfo">The order information. <seealso cref="DBORDERINFO"/></param>
        public virtual bool OrderListFocus(DBORDERINFO lpdbordInfo)
        {
            return Unsupported();
        }

        /// <summary>
        /// <para>Rebuilds an order orter list from the oldest open tag forward.</para>
        /// </summary>
        public virtual bool OrderListRebuild()
        {
            return Unsupported();
        }

        /// <summary>
        /// <para>Sets the order condition for the then-crrent order.</para>
        /// </summary>
        /// <param name="lpdbOrdCondInfo">The order condition information. <seealso cref="DBORDERCONDINFO"/></param>
        public virtual bool OrderCondition(DBORDERCONDINFO lpdbOrdCondInfo)
        {
            return Unsupported();
        }

        /// <summary>
        /// <para>Creates an order from the information in the DBORDERCREATEINFO structure. <seealso cref="DBORDERCREATEINFO"/></para>
        /// </summary>
        /// <param name="lpdbocreateInfo">The information to create the order with.</param>
        public virtual bool OrderCreate(DBORDERCREATEINFO lpdbocreateInfo)
        {
            return Unsupported();
        }

        /// <summary>
        /// <para>Deletes an order from a collection (bag) of orders.</para>
        /// </summary>
        /// <param name="lpdbordInfo">The order information. <seealso cref="DBORDERINFO"/></param>
        public virtual bool OrderDestroy(DBORDERINFO lpdbordInfo)
        {
            return Unsupported();
        }

        /// <summary>
        /// <para>Returns information about orders in a btree. <seealso cref="DBOrderInfo"/></para>
        /// </summary>
        /// <param name="uiMsg">What information to retrieve. <seealso cref="DBOrderInfo"/></param>
        /// <param name="lpdbordInfo">The order information. <seealso cref="DBORDERINFO"/></param>
        public virtual bool OrderInfo(DBOrderInfo uiMsg, DBORDERINFO lpdbordInfo)
        {
            // The result is set to null before the unsupported error is posted, so a caller that
            // reads it after this failure finds null.
            lpdbordInfo.itmResult = null;
            return Unsupported();
        }

        #endregion

        #region Core Scoping Routines

        /// <summary>
        /// <para>Clears the workarea filter.</para>
        /// </summary>
        public virtual bool ClearFilter()
        {
            // SkipFilter checks fFilter before it evaluates the block, so clearing the flag is
            // enough to stop filtering; the text and block are dropped as well.
            m_dbfi.fFilter = false;
            m_dbfi.abFilterText = "";
            m_dbfi.itmCobExpr = null;
            return true;
        }

        /// <summary>
        /// <para>Removes the record filter.</para>
        /// </summary>
        /// <param name="lpvOpt">An value that the <see cref="ClearScope"/> and <see cref="CountScope"/> methods can use to optimize their processing.</param>
        public virtual bool ClearScope(IntPtr lpvOpt)
        {
            // After this call the scope is empty, never null: GetScope, SkipScope, Continue and the
            // DBI_GETSCOPE query read it without a check.
            this.m_dbsi = new DBSCOPEINFO();
            return true;
        }

        /// <summary>
        /// <para>Calculates the number of records in the current scope.</para>
        /// <para><seealso cref="SetScope"/> <seealso cref="ClearScope"/></para>
        /// </summary>
        /// <param name="lpvOpt">An optimization hint.</param>
        /// <param name="lplCount">The count of records in the scope.</param>
        public virtual bool CountScope(IntPtr lpvOpt, ref int lplCount)
        {
            return Unsupported();
        }

        /// <summary>
        /// <para>Gets the workarea filter text.</para>
        /// </summary>
        /// <param name="expr">The workarea filter text.</param>
        public virtual bool FilterText(ref string expr)
        {
            // Returns the stored text, which is empty after construction or ClearFilter. It is
            // null only if SetFilter was given a filter whose text is null.
            expr = m_dbfi.abFilterText;
            return true;
        }

        /// <summary>
        /// <para>Gets information about the scope settings. <seealso cref="DBScopeInfo"/></para>
        /// </summary>
        /// <param name="uiOrdinal">What to return. <seealso cref="DBScopeInfo"/></param>
        /// <param name="lpitm">The result of the request.</param>
        public virtual bool ScopeInfo(uint uiOrdinal, ref object lpitm)
        {
            return Unsupported();
        }

        /// <summary>
        /// <para>Sets the workarea filter text.</para>
        /// </summary>
        /// <param name="lpdbfi"> The filter to set. <seealso cref="DBFILTERINFO"/></param>
        public virtual bool SetFilter(DBFILTERINFO lpdbfi)
        {
            // Only a non-null code block installs a filter, so a filter that carries text but no
            // block leaves the area unfiltered. Whatever fFilter value was supplied is overridden
            // to true.
            ClearFilter();
            if (lpdbfi.itmCobExpr != null)
            {
                m_dbfi = lpdbfi;
                m_dbfi.fFilter = true;
            }
            return true;
        }

        /// <summary>
        /// <para>Gets the current scope in values.</para>
        /// </summary>
        /// <param name="lpdbsci">The scope structure pointer. <seealso cref="DBSCOPEINFO"/></param>
        public virtual bool GetScope(DBSCOPEINFO lpdbsci)
        {
            // Copies each member of the current scope into the caller's object one at a time, so a
            // scope must already have been set through SetScope.
            lpdbsci.fIgnoreDuplicates = m_dbsi.fIgnoreDuplicates;
            lpdbsci.fIgnoreFilter = m_dbsi.fIgnoreFilter;
            lpdbsci.fLast = m_dbsi.fLast;
            lpdbsci.fRest = m_dbsi.fRest;
            lpdbsci.itmCobFor = m_dbsi.itmCobFor;
            lpdbsci.itmCobWhile = m_dbsi.itmCobWhile;
            lpdbsci.itmRecID = m_dbsi.itmRecID;
            lpdbsci.lNext = m_dbsi.lNext;
            lpdbsci.lpstrFor = m_dbsi.lpstrFor;
            lpdbsci.lpstrWhile = m_dbsi.lpstrWhile;
            return true;
        }

        /// <summary>
        /// <para>Sets the current scope from the value in the DBSCOPEINFO structure pointed to by lpdbsci. If lpvOpt is not NULL, But to an optimization hint in LPVOID pointer indicated.</para>
        /// </summary>
        /// <param name="lpdbsci">The scope. <seealso cref="DBSCOPEINFO"/></param>
        /// <param name="lplpvOpt">The optimization hint.</param>
        public virtual bool SetScope(DBSCOPEINFO lpdbsci, ref IntPtr lplpvOpt)
        {
            // ClearScope receives the hint before the new scope is stored, and lplpvOpt itself is
            // not changed here.
            ClearScope(lplpvOpt);
            m_dbsi = lpdbsci;
            return true;
        }

        /// <summary>
        /// <para>Moves the pointer lCount times, respecting the current scope.</para>
        /// </summary>
        /// <param name="lpvOpt">An optimization hint.</param>
        /// <param name="lCount">The number of hits to skip.</param>
        public virtual bool SkipScope(IntPtr lpvOpt, int lCount)
        {
            // Moves to the lCount-th record that satisfies the scope's For block, and leaves the
            // last For result in m_fFound. A record ID tests only that record; a positive lNext
            // looks at no more than lNext following records; the Rest flag searches forward to the
            // end; otherwise the search starts again from the top. The first three modes need both
            // While and For set, and the last needs For, because the blocks are evaluated without
            // a null check.
            bool fFound = false;
            bool fMatch = true;
            int lNext = m_dbsi.lNext;
            bool fSkipResult = true; // is this.Skip valid

            if (m_dbsi.itmRecID != null)
            { // if targeting a specific record
                fSkipResult = this.GoToId(m_dbsi.itmRecID);
                // Landing on Eof means the ID does not exist. Neither block then runs, and
                // m_fFound ends false.
                fMatch = !m_fEof;
                if (fMatch)
                {
                    fMatch = m_dbsi.itmCobWhile == null || (bool)m_dbsi.itmCobWhile.EvalBlock();
                    if (fMatch)
                        fFound = (bool)m_dbsi.itmCobFor.EvalBlock();
                }
            }
            else if (lNext > 0)
            {
                while (fMatch && !m_fEof && lCount != 0)
                {
                    // The pointer moves before anything is tested, so in this mode and in the Rest
                    // mode the record current on entry is never tested. A search that starts on a
                    // matching record finds the next match.
                    fSkipResult = this.Skip(1);
                    if (!fSkipResult || m_fEof)
                        break;
                    fMatch = m_dbsi.itmCobWhile == null || (bool)m_dbsi.itmCobWhile.EvalBlock();

                    if (!fMatch)
                    {
                        // When the While block fails, the pointer steps back onto the last record
                        // that satisfied it, and the search ends.
                        fSkipResult = this.Skip(-1); // go backwards one record
                        break;
                    }

                    fFound = (bool)m_dbsi.itmCobFor.EvalBlock();
                    if (fFound) lCount--;
                    // lNext counts records visited, not matches. With lNext 5 and lCount 1, at
                    // most five records are examined, and the search stops at the first For match.
                    fMatch = --lNext > 0;
                }
            }
            else if (m_dbsi.fRest)
            {
                while (!m_fEof && lCount != 0)
                {
                    fSkipResult = this.Skip(1);
                    if (!fSkipResult || m_fEof)
                        break;
                    fMatch = m_dbsi.itmCobWhile == null || (bool)m_dbsi.itmCobWhile.EvalBlock();

                    if (!fMatch)
                    {
                        fSkipResult = this.Skip(-1); // go backwards
                        break;
                    }
                    fFound = (bool)m_dbsi.itmCobFor.EvalBlock();
                    if (fFound) lCount--;
                }

            }
            else
            {
                // Unlike the other modes, this one tests the top record before making any move.
                fSkipResult = GoTop();
                while (!m_fEof && lCount != 0)
                {
                    fFound = (bool)m_dbsi.itmCobFor.EvalBlock();
                    if (fFound) lCount--;
                    if (lCount != 0 && !(fSkipResult = this.Skip(1)))
                        break;
                }
            }

            // m_fFound reflects only the last record tested. The return value reports whether
            // movement worked, not whether a match was found.
            m_fFound = fFound;
            return fSkipResult;
        }

        /// <summary>
        /// <para>Repeats a locate for lNext records.</para>
        /// </summary>
        public virtual bool Continue()
        {
            // Reuses the For block from the last locate and turns the scope into a forward search
            // for a single match, starting after the current record. The scope is changed in
            // place, so later SkipScope calls also run in Rest mode. The return value is
            // SkipScope's movement result, and whether a record matched is left in m_fFound. If no
            // For block is set, nothing moves and true is returned.
            bool fFound = true;
            if (m_dbsi.itmCobFor != null)
            {
                m_dbsi.lNext = 0;
                m_dbsi.fRest = true;
                m_dbsi.itmRecID = null;
                fFound = SkipScope(IntPtr.Zero, 1);
            }
            return fFound;
        }

        #endregion

        #region Core Protected Helpers

        /// <summary>
        /// <para>Compiles an expression into a codeblock. This is an RDD only method.</para>
        /// </summary>
        /// <param name="lpbExpr">The expression to compile.</param>
        /// <returns>Returns true if it's successful.</returns>
        public virtual bool Compile(string lpbExpr)
        {
            // A null or empty expression posts a syntax error and leaves m_valResult as it was.
            // Otherwise the text is wrapped as a code block that takes no parameters, so "AGE >
            // 30" is compiled as "{||AGE > 30}", and the compiled result is left in m_valResult.
            bool fResult = false;

            if (String.IsNullOrEmpty(lpbExpr))
                PostError(GenCodes.EG_SYNTAX, SubCodes.EDB_EXPRESSION, "RDDBase.Compile");
            else
            {
                // use macro compiler to make IL byte code
                lpbExpr = "{||" + lpbExpr + "}";
                try
                {
                    if (State.MacroCompiler != null)
                    {
                        bool isCodeblock = false;
                        // The macro compiler receives the syntax mode set through
                        // DBI_VO_MACRO_SYNTAX.
                        this.m_valResult = State.MacroCompiler.Compile(lpbExpr, m_voCompatibleMacroSyntax, null, ref isCodeblock);
                        fResult = true;
                    }
                    else
                    {
                        // If the runtime has no macro compiler, the result is cleared,
                        // EG_CORRUPTION with EDB_DRIVERLOAD is posted and fResult stays false.
                        this.m_valResult = null;
                        PostError(GenCodes.EG_CORRUPTION, SubCodes.EDB_DRIVERLOAD, "RddBase.Compile");
                    }
                }
                catch (Exception ex)
                {
                    this.m_valResult = null;
                    // Any exception from the compiler is reported as a syntax error with the
                    // exception attached, instead of being allowed to propagate.
                    PostError(GenCodes.EG_SYNTAX, SubCodes.EDB_EXPRESSION, ex);
                }
            }
            return fResult;
        }

        /// <summary>
        /// <para>Handles error information raised for this workarea.</para>
        /// </summary>
        /// <param name="lpErrInfo">The LPERRINFO error object to analyze</param>
        /// <param name="fExec">If this is a repeat of an operation that just failed </param>
        public virtual bool Error(ErrorInfo lpErrInfo, bool fExec)
        {
            return Unsupported();
        }

        /// <summary>
        /// <para>Evaluates an executable block (<seealso cref="ICodeblock"/>) for this workarea.</para>
        /// </summary>
        /// <param name="lpitmBlock">The block to evaluate.</param>
        public virtual bool EvalBlock(ICodeblock lpitmBlock)
        {
            // Selects this area in the runtime while the block runs, so unaliased field references
            // resolve here, and the finally block restores the previous selection. m_valResult is
            // cleared first, so after a failure it holds null rather than an older result.
            // Exceptions from the block are posted as EG_UNKNOWN with EDB_EXPRESSION and become a
            // false return, and DbEval stops its walk on that false.
            bool fResult = false;
            uint uiArea = State.CurrentWorkarea;

            State.CurrentWorkarea = m_uiArea;
            m_valResult = null;
            try
            {
                m_valResult = lpitmBlock.EvalBlock();
                fResult = true;
            }
            catch (Exception ex)
            {
                PostError(GenCodes.EG_UNKNOWN, SubCodes.EDB_EXPRESSION, ex);
            }
            finally
            {
                State.CurrentWorkarea = uiArea;
            }

            return fResult;
        }

        /// <summary>
        /// This method, sets the appropriate flags for the locking methods.
        /// </summary>
        public virtual bool AppendLock(LockMode uiMode)
        {
            return Unsupported();
        }

        /// <summary>
        /// This method, sets the appropriate flags for the locking methods.
        /// </summary>
        public virtual bool HeaderLock(LockMode uiMode)
        {
            return Unsupported();
        }

        /// <summary>
        /// This method, sets the appropriate flags, and attempts to apply a lock using <see cref="DBLOCKINFO"/>.
        /// </summary>
        /// <param name="lpdblockInfo">The DBLOCKINFO lock structure</param>
        public virtual bool Lock(ref DBLOCKINFO lpdblockInfo)
        {
            return Unsupported();
        }

        /// <summary>
        /// This method, will unlock a single refenced Rec ID.
        /// </summary>
        /// <param name="recordID">The Rec Id to Unlock.</param>
        /// <returns>true</returns>
        public virtual bool Unlock(object recordID)
        {
            return Unsupported();
        }

        /// <summary>
        /// Called by Memo-enabled RDD's to retrieve info about a blob.
        /// </summary>
        /// <param name="uiPos">Field Number</param>
        /// <param name="uiOrdinal">The type of information to retrieve.</param>
        /// <param name="lpitm">The result. </param>
        public virtual bool BlobInfo(uint uiPos, uint uiOrdinal, ref object lpitm)
        {
            return Unsupported();
        }
        
        /// <summary>
        /// <para>Closes a low level memory file resource (<seealso cref="Blob"/>)</para>
        /// </summary>
        public virtual bool CloseMemFile()
        {
            return Unsupported();
        }

        /// <summary>
        /// <para>Creaets a low level memory file resource (<seealso cref="Blob"/>)</para>
        /// </summary>
        /// <param name="lpdboi">The Open information.</param>
        public virtual bool CreateMemFile(DBOPENINFO lpdboi)
        {
            return Unsupported();
        }

        /// <summary>
        /// <para>Dumps a memo field to a file.</para>
        /// </summary>
        /// <param name="uiIndex">Field Number</param>
        /// <param name="lpbFile">The dump path file name.</param>
        public virtual bool GetValueFile(uint uiIndex, string lpbFile)
        {
            return Unsupported();
        }

        /// <summary>
        /// <para>Opens a low level memory file resource (<seealso cref="Blob"/>)</para>
        /// </summary>
        /// <param name="fileName">The file to open.</param>
        public virtual bool OpenMemFile(string fileName)
        {
            return Unsupported();
        }

        /// <summary>
        /// <para>Loads a memo field from a file.</para>
        /// </summary>
        /// <param name="index">Field Number</param>
        /// <param name="lpbFile">The file name.</param>
        public virtual bool PutValueFile(uint index, string lpbFile)
        {
            return Unsupported();
        }
        #endregion

        #region Core Protected Support Routines (none called directly by Vulcan.NET)

        /// <summary>
        /// Every base routine that a driver does not override ends here. The shared runtime error
        /// record is filled and false is returned, so callers read the reason from RT_ErrInfo
        /// rather than catching an exception.
        /// </summary>
        protected bool Unsupported()
        {
            PostError(GenCodes.EG_UNSUPPORTED, SubCodes.ERDD_UNSUPPORTED);
            return false;
        }

        private bool _CheckFieldName(ref string fieldname)
        {
            // The ref parameter hands the interned string back to AddField, so the stored
            // descriptor uses the interned instance. Only the first m_uiFieldCount entries are
            // compared, ignoring case, and a null name throws inside String.Intern.
            fieldname = String.Intern(fieldname);
            for (uint i = 0; i < m_uiFieldCount; i++)
            {
                if (String.Compare(fieldname, m_fields[i].fieldName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return false;
                }
            }
            return true;
        }

        protected void PostError(GenCodes gencode, SubCodes subcode)
        {
            // All PostError overloads reuse the runtime's single ErrorInfo and clear it first, so
            // only the most recent error survives. None of them throws; the caller is left to
            // return false.
            ErrorInfo err = State.ErrInfo;
            err.Clear();

            this.SysName(ref err.SubSystem);
            err.Severity = 2; // Error
            err.GenCode = (uint)gencode;
            err.SubCode = (uint)subcode;
            err.FileName = m_dbfName;
        }

        protected void PostError(GenCodes gencode, SubCodes subcode, string methodname)
        {
            ErrorInfo err = State.ErrInfo;
            err.Clear();

            this.SysName(ref err.SubSystem);
            err.Severity = 2; // Error
            err.GenCode = (uint)gencode;
            err.SubCode = (uint)subcode;
            // Also records the method name as the failing function symbol; the other fields are
            // filled as in the two-argument overload.
            err.FuncSym = methodname;
            err.FileName = m_dbfName;
        }

        protected void PostError(GenCodes gencode, SubCodes subcode, Exception ex)
        {
            ErrorInfo err = State.ErrInfo;
            err.Clear();

            this.SysName(ref err.SubSystem);
            err.Severity = 2; // Error
            // Errors built from an exception are marked as defaultable and keep the exception as
            // InnerExcept.
            err.CanDefault = true;
            err.GenCode = (uint)gencode;
            err.SubCode = (uint)subcode;
            err.FileName = m_dbfName;
            err.InnerExcept = ex;
            // For IO errors the OS code is the low 16 bits of the exception's HRESULT, so an
            // HRESULT of 0x80071234 gives 0x1234.
            if (ex is System.IO.IOException)
            {
                err.OsCode = (uint)(System.Runtime.InteropServices.Marshal.GetHRForException(ex) & 0xFFFF);
            }
        }

        protected void PostArgumentError(SubCodes subcode)
        {
            ErrorInfo err = State.ErrInfo;
            err.Clear();

            this.SysName(ref err.SubSystem);
            err.Severity = 2; // Error
            err.GenCode = (uint)GenCodes.EG_ARG; // indicates we passed an argument that was inappropriate.
            err.SubCode = (uint)subcode;
            err.FileName = m_dbfName;
        }

        protected void PostArgumentError(SubCodes subcode, object arg)
        {
            ErrorInfo err = State.ErrInfo;
            err.Clear();

            this.SysName(ref err.SubSystem);
            err.Severity = 2; // Error
            err.GenCode = (uint)GenCodes.EG_ARG; // indicates we passed an argument that was inappropriate.
            err.SubCode = (uint)subcode;
            err.FileName = m_dbfName;
            // The offending value travels in Args as a one-element array; AddField passes the
            // rejected field name here.
            err.Args = new object[] { arg };
        }

        protected void PostArgumentError(SubCodes subcode, Exception ex)
        {
            ErrorInfo err = State.ErrInfo;
            err.Clear();

            this.SysName(ref err.SubSystem);
            err.Severity = 2; // Error
            err.GenCode = (uint)GenCodes.EG_ARG; // indicates we passed an argument that was inappropriate.
            err.SubCode = (uint)subcode;
            err.FileName = m_dbfName;
            err.InnerExcept = ex;
            if (ex is System.IO.IOException)
            {
                err.OsCode = (uint)(System.Runtime.InteropServices.Marshal.GetHRForException(ex) & 0xFFFF);
            }
        }

        protected void PostDatatypeError(SubCodes subcode, Type argType, Type requiredType)
        {
            ErrorInfo err = State.ErrInfo;
            err.Clear();

            this.SysName(ref err.SubSystem);
            err.Severity = 2; // Error
            err.GenCode = (uint)GenCodes.EG_DATATYPE;
            err.SubCode = (uint)subcode;
            err.FileName = m_dbfName;
            // Records the type that was received and the type that was required, in place of an
            // argument value.
            err.ArgTypeType = argType;
            err.ArgTypeReqType = requiredType;
        }

        protected FileStream _OpenFile(ref string filename)
        {
            // The one-argument form always uses a plain FileStream and never takes the platform
            // choice made in CreateFileStream.
            return _OpenFile(ref filename, true);
        }

        /// <summary>
        /// Finds and opens an existing file, returns the stream and rewrites filename to the full
        /// path that worked. A rooted name is tried alone. A relative name is tried under the
        /// runtime default directory, or under the current directory when no default is set, and
        /// then under each entry of the runtime path list in order. For "cust.dbf" with default
        /// \data and path list \a and \b, the tries are \data\cust.dbf, \a\cust.dbf and
        /// \b\cust.dbf.
        /// </summary>
        protected FileStream _OpenFile(ref string filename, bool forceFileStream)
        {
            List<string> fileBinPathList = new List<string>();
            FileStream stream = null;
            Exception fnfEx = null;

            // If the rdd object was initted with a full path (C:\foo\blob.dbf or E:\Market\data1\flatnrec.fpt:)
            //  don't bother with the path, just try the filename

            // If it was not initted with the full path, look at the Default, then look at path or the 
            //  explicitly supplied rdd object filename (fileName only or \market\data1\blob.dbf)
            try
            {
                if (System.IO.Path.IsPathRooted(filename))
                {
                    fileBinPathList.Add(filename);
                }
                else
                {
                    // Add Default
                    if (String.IsNullOrEmpty(State.Default))
                    {
                        fileBinPathList.Add( System.IO.Path.GetFullPath(filename));
                    }
                    else
                    {
                        fileBinPathList.Add(System.IO.Path.Combine(State.Default, filename));
                    }

                    // Add path
                    foreach (string binpath in State.PathArray)
                    {
                        fileBinPathList.Add(System.IO.Path.Combine(binpath, filename));
                    }
                }
            }
            catch (Exception ex)
            {
                // If building the candidate paths throws, for example on characters the Path
                // methods reject, no file is tried and that exception is thrown at the end.
                fileBinPathList.Clear();
                fnfEx = ex;
            }

            // Then don't bother adding any other files and always return the first file found
            foreach (string file in fileBinPathList)
            {
                // Only FileNotFoundException and DirectoryNotFoundException move on to the next
                // candidate, and the first of them is remembered. Any other failure, such as a
                // sharing or permission error, leaves the method at once.
                try
                {
                    // Access and sharing come from the instance flags. A read-only instance opens
                    // for Read, otherwise for Read and Write; shared mode lets others read and
                    // write, and exclusive mode allows no sharing. FileMode.Open makes a file that
                    // does not exist fail rather than be created.
                    if (forceFileStream)
                        stream = new FileStream(file,
                            System.IO.FileMode.Open,
                            (m_fReadOnly ? FileAccess.Read : (FileAccess.Read | FileAccess.Write)),
                            (m_fShared ? FileShare.ReadWrite: FileShare.None),
                            4096,
                            FileOptions.RandomAccess);
                    else
                        stream = CreateFileStream(file, System.IO.FileMode.Open,
                            (m_fReadOnly ? FileAccess.Read : (FileAccess.Read | FileAccess.Write)),
                            (m_fShared ? FileShare.ReadWrite : FileShare.None),
                            4096,
                            FileOptions.RandomAccess);

                    if (stream != null)
                    {
                        filename = System.IO.Path.GetFullPath(file);
                        break;
                    }
                }
                catch (FileNotFoundException fnfe)
                {
                    if (fnfEx == null) fnfEx = fnfe;
                }
                catch (DirectoryNotFoundException dnfe)
                {
                    if (fnfEx == null) fnfEx = dnfe;
                }
            }

            // When no candidate opens, the first not-found exception, or the exception from
            // building the paths, is rethrown.
            if (stream == null)
                throw fnfEx;

            return stream;
        }
        #endregion

        #region Vulcan.NET Runtime DLL

        #region RT_Ansi

        /// <summary>
        /// Unlike most of these runtime wrappers, this one can be written. It changes the
        /// process-wide runtime setting, while each instance keeps the copy taken in its
        /// constructor in m_fAnsi.
        /// </summary>
        public static bool RT_Ansi
        {
            get { return State.Ansi; }
            set { State.Ansi = value; }
        }

        #endregion

        #region RT_BlobCircularRef

        public static bool RT_BlobCircularRef
        {
            get { return State.BlobCircularRef; }
        }

        #endregion

        #region RT_AutoOpen

        public static bool RT_AutoOpen
        {
            get { return State.AutoOpen; }
        }

        #endregion

        #region RT_AutoShare

        /// <summary>
        /// Unlike its neighbours this is an instance property, and the runtime value is converted
        /// through int before the cast to uint.
        /// </summary>
        public uint RT_AutoShare
        {
            get { return (uint)State.AutoShare; }
        }

        #endregion

        #region RT_AutoOrder

        public static bool RT_AutoOrder
        {
            get { return State.AutoOrder; }
        }

        #endregion

        #region RT_Deleted

        /// <summary>
        /// SkipFilter reads this on every step to decide whether deleted records are stepped past.
        /// </summary>
        public static bool RT_Deleted
        {
            get { return State.Deleted; }
        }

        #endregion

        #region RT_Default

        public static string RT_Default
        {
            // This is the directory _OpenFile tries first for relative names; when it is empty,
            // the current directory is used instead.
            get { return State.Default; }
        }

        #endregion

        #region RT_DefaultRDD

        public static string RT_DefaultRDD
        {
            get { return State.DefaultRDD; }
        }

        #endregion

        #region RT_DosCodePage

        public static uint RT_DosCodePage
        {
            get { return State.DosCodePage; }
        }

        #endregion

        #region RT_ErrInfo

        /// <summary>
        /// This is the shared record that every PostError overload clears and fills. Assigning it
        /// replaces the runtime's object, so later errors are written into the new one.
        /// </summary>
        public static ErrorInfo RT_ErrInfo
        {
            get { return State.ErrInfo; }
            set { State.ErrInfo = value; }
        }

        #endregion

        #region RT_Exact

        public static bool RT_Exact
        {
            get { return State.Exact; }
        }

        #endregion

        #region RT_Exclusive

        public static bool RT_Exclusive
        {
            get { return State.Exclusive; }
        }

        #endregion

        #region RT_FoxLock

        public static bool RT_FoxLock
        {
            get { return State.FoxLock; }
        }

        #endregion

        #region RT_LastError

        public static System.Exception RT_LastError
        {
            get { return State.LastError; }
            set { State.LastError = value; }
        }

        #endregion

        #region RT_LockRetries

        public static uint RT_LockRetries
        {
            get { return State.LockRetries; }
        }

        #endregion

        #region RT_MemoExt

        public static string RT_MemoExt
        {
            get { return State.MemoExt; }
        }

        #endregion

        #region RT_MemoBlockSize

        public static uint RT_MemoBlockSize
        {
            get { return State.MemoBlockSize; }
        }

        #endregion

        #region RT_NetErr

        public static bool RT_NetErr
        {
            get { return State.NetErr; }
            set { State.NetErr = value; }
        }

        #endregion

        #region RT_HPLocking
        public static bool RT_HPLocking
        {
            get { return State.HPLocking; }
        }

        #endregion

        #region RT_NewIndexLock

        public static bool RT_NewIndexLock
        {
            get { return State.NewIndexLock; }
        }

        #endregion

        #region RT_Optimize

        public static bool RT_Optimize
        {
            get { return State.Optimize; }
        }

        #endregion

        #region RT_Path

        public static string RT_Path
        {
            get { return State.Path; }
        }

        #endregion

        #region RT_SetRddInfo
        /// <summary>
        /// Passes the request straight to the runtime, and oValue can come back changed through the
        /// ref parameter.
        /// </summary>
        public static bool RT_SetRddInfo(int nOrdinal, ref object oValue)
        {
            return State.SetRddInfo(nOrdinal, ref oValue);
        }
        #endregion

        #region RT_StrictRead

        public static bool RT_StrictRead
        {
            get { return State.StrictRead; }
        }

        #endregion

        #region RT_Unique

        public static bool RT_Unique
        {
            get { return State.Unique; }
        }

        #endregion

        #region RT_WinCodePage

        public static uint RT_WinCodePage
        {
            get { return State.WinCodePage; }
        }

        #endregion

        #region RT_RddCodePage
        public static uint RT_RddCodePage
        {
            get { return State.RddCodePage; }
        }
        #endregion
        #endregion

        /// <summary>
        /// On Windows CE, or when the runtime turns off UseWinApiFileStream, a plain FileStream is
        /// created; otherwise a WFileStream receives the same arguments. _OpenFile reaches this
        /// only when forceFileStream is false.
        /// </summary>
        public static FileStream  CreateFileStream(string path, FileMode mode, FileAccess access, FileShare share, int bufferSize, FileOptions options)
        {
            if (State.Platform == PlatformID.WinCE || State.UseWinApiFileStream == false)
                return new FileStream(path, mode, access, share, bufferSize, options);
            else
                return CreateWFileStream(path, mode, access, share, bufferSize, options);
        }

        /// <summary>
        /// Creates a WFileStream without the platform and setting checks that CreateFileStream
        /// makes.
        /// </summary>
        public static FileStream CreateWFileStream(string path, FileMode mode, FileAccess access, FileShare share, int bufferSize, FileOptions options)
            => new WFileStream(path, mode, access, share, bufferSize, options);

    }
}
