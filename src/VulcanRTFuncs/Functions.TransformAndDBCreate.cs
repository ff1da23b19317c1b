/*
 * Implements runtime helpers for a shared partial class. The groups are work-area database
 * commands, value formatting (Transform, Str3, SoundEx, Descend), reflection-based late binding
 * and type inspection, and thin wrappers over file, memory, math and Win32 calls. Functions with
 * the Clipper calling convention take one params array and unpack positional arguments, leaving
 * missing ones at their default. They then replace NIL values with defaults before calling the
 * typed VO* core routine. Work-area routines fetch the current RDD through GetCurrentWorkarea and
 * lock it around the mutating call. Settings such as Fixed, AMExt, Digits and the separators live
 * on the shared State object, which setters overwrite after capturing the old value to return it.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security;
using System.Security.AccessControl;
using System.Security.Principal;
using Vulcan;
using Vulcan.Internal;
using Vulcan.RDD;
using Vulcan.Runtime;

namespace VulcanRTFuncs
{
    public sealed partial class Functions
    {
        /// <summary>
        /// Unpacks up to eight positional arguments and fills NIL ones with defaults: empty
        /// structure, lNew true, lJustOpen false, empty alias and delimiter, and the default RDD.
        /// It then dispatches to the VODBCreate overload that takes a driver name or the one that
        /// takes an RDD type. For example, DBCreate("x", aStru) uses RDDSetDefault() as the driver,
        /// with lNew true and lNewGiven false.
        /// </summary>
        [ClipperCallingConvention("cName", "aStru", "cDriver", "lNew", "cAlias", "cDelim", "lJustOpen", "aHidden")]
        public static Boolean DBCreate(params __Usual[] a)
        {
            // Each local starts at its default value, and the nested length checks overwrite only
            // the positions the caller supplied. A two-argument call leaves cDriver through
            // lJustOpen untouched for the NIL checks below.
            __Usual cName = default, aStru = default, cDriver = default, lNew = default, cAlias = default, cDelim = default, lJustOpen = default;
            if (a != null && a.Length > 0)
            {
                cName = a[0];
                if (a.Length > 1)
                {
                    aStru = a[1];
                    if (a.Length > 2)
                    {
                        cDriver = a[2];
                        if (a.Length > 3)
                        {
                            lNew = a[3];
                            if (a.Length > 4)
                            {
                                cAlias = a[4];
                                if (a.Length > 5)
                                {
                                    cDelim = a[5];
                                    if (a.Length > 6)
                                    {
                                        lJustOpen = a[6];
                                        if (a.Length > 7)
                                        {
                                            __Usual aHidden = a[7];
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // An omitted structure becomes an empty array so it passes the IsArray test. Any other
            // non-array value makes the function return false without raising an error.
            if (__Usual.__InexactEquals(aStru, __Usual._NIL))
                aStru = (__Usual) new __Array(new __Usual[] { });
            if (!(IsArray(aStru)))
                return false;
            // VODBCreate receives both the effective lNew (true when omitted) and this flag, so it
            // can tell an explicit true from a defaulted one.
            bool lNewGiven;
            if (__Usual.__InexactEquals(lNew, __Usual._NIL))
            {
                lNew = (__Usual) true;
                lNewGiven = false;
            }
            else
                lNewGiven = true;

            if (lJustOpen == __Usual._NIL)
                lJustOpen = (__Usual) false;
            if (IsNil(cAlias))
                cAlias = (__Usual) "";
            if (IsNil(cDelim))
                cDelim = (__Usual) "";
            // The fallback driver is a string, so an omitted driver always takes the name-based
            // VODBCreate path below.
            if (IsNil(cDriver))
                cDriver = (__Usual) RDDSetDefault();
            Boolean lResult;
            // cDriver may be a driver name or a System.Type of an RDD class. Any other type raises
            // a data type error that names argument 3.
            if (IsString(cDriver))
                lResult = VODBCreate((String) cName, (__Array) aStru, (String) cDriver, (Boolean) lNew, (String) cAlias, (String) cDelim, lNewGiven,
                    (Boolean) lJustOpen);
            else if (Vulcan.__Usual.ToObject(cDriver).GetType() == typeof(System.Type))
                lResult = VODBCreate((String) cName, (__Array) aStru, (System.Type) Vulcan.__Usual.ToObject(cDriver),
                    (Boolean) lNew, (String) cAlias, (String) cDelim, lNewGiven, (Boolean) lJustOpen);
            else
                throw Vulcan.Error.DataTypeError("VULCANRTFUNCS.FUNCTIONS:DBCREATE", "cDriver", 3u,
                    new __Array(cDriver));
            // When creation fails, the Boolean conversion of DoError's return becomes the result,
            // so an error handler can turn a failure into success.
            if (!(lResult))
                lResult = (Boolean) DoError("DBCREATE");
            return lResult;
        } // DBCREATE

        /// <summary>
        /// Passes the current contents of ptrRet as an object to State.SetRddInfo, which can
        /// replace it by reference. The outcome is written back into ptrRet, with null mapped to
        /// NIL. IndexHPLock uses this same call to query the setting (passing an empty value) and
        /// to assign it (passing the new value).
        /// </summary>
        public static Boolean VODBRDDInfo(Int32 nOrdinal, ref __Usual ptrRet)
        {
            Object o = Vulcan.__Usual.ToObject(ptrRet);
            bool result = State.SetRddInfo(nOrdinal, ref o);
            if (o != null)
            {
                ptrRet = __Usual.op_Implicit(o);
            }
            else
            {
                ptrRet = __Usual._NIL;
            }

            return result;
        }

        public static __Symbol Alias0Sym()
        {
            return (__Symbol) Functions.Alias0();
        }

        /// <summary>
        /// Converts the one-based VO index to the zero-based element index: nIndex 1 reads element
        /// 0.
        /// </summary>
        public static __Usual ArrayGet(__Array a, UInt32 nIndex)
        {
            return a.__GetElement((Int32) nIndex - 1);
        }

        /// <summary>
        /// Converts seconds to whole days by truncating through Integer; for example 90000 seconds
        /// gives 90000 / 86400 = 1.04, which yields 1.
        /// </summary>
        public static Int32 Days(Double n)
        {
            return (Int32) Functions.Integer((__Usual) (n / 86400.0));
        }

        /// <summary>
        /// Returns the previous extension so the caller can restore it. A null argument is stored
        /// as an empty string.
        /// </summary>
        public static String SetAMExt(String c)
        {
            String oldValue = State.AMExt;
            if (c == null)
                c = "";
            State.AMExt = c;
            return oldValue;
        } // SET_AMEXT

        public static Double Log(Double n)
        {
            return Math.Log(n);
        }

        /// <summary>
        /// Scans args linearly with a one-based counter and stops at the first match. exact selects
        /// == equality, otherwise __InexactEquals is used. An empty args array yields false; args
        /// itself must not be null because its Length is read.
        /// </summary>
        internal static Boolean ContainsValue(__Usual u, __Usual[] args, Boolean exact)
        {
            Boolean result = false;
            UInt32 count = (UInt32) args.Length;
            UInt32 index = 1;
            while (!(index > count))
            {
                if (exact ? u == args[index - 1] : __Usual.__InexactEquals(u, args[index - 1]))
                {
                    result = true;
                    break;
                }

                index++;
            }

            return result;
        } // ContainsValue

        /// <summary>
        /// Any value can be raised: a non-exception value is wrapped in VulcanWrappedException, and
        /// an existing exception is rethrown unchanged. The method never returns normally.
        /// </summary>
        public static __Usual _Break(__Usual expr)
        {
            Object o = Vulcan.__Usual.ToObject(expr);
            if (!(o is System.Exception))
                o = new VulcanWrappedException(o);
            throw (Exception) o;
        }

        /// <summary>
        /// The Obsolete attribute with error set to true makes every call site fail to compile, so
        /// the body is never reached from checked code.
        /// </summary>
        [Obsolete("'" + nameof(_GetNextParam) + "()' is not supported", true)]
        public static unsafe __Usual _GetNextParam(ref void* pptrStart, UInt32 dwType)
        {
            return __Usual._NIL;
        }

        public static String AllTrim(String c)
        {
            // Trims every character in the TrimChars set from both ends; a null argument throws.
            return c.Trim(TrimChars);
        }

        public static Boolean IsCodeBlock(__Usual u)
        {
            return u.IsCodeBlock;
        }

        /// <summary>
        /// Creates an instance only for types that derive from RDDBase, through their public
        /// parameterless constructor. A null or unrelated type returns null instead of throwing.
        /// </summary>
        internal static RDDBase CreateRddInstance(System.Type rddType)
        {
            RDDBase result = default;
            if (rddType != null && rddType.IsSubclassOf(typeof(RDDBase)))
                result = (RDDBase) rddType.InvokeMember(null,
                    BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.CreateInstance,
                    null, null, new object[] {});
            return result;
        } // CreateRddInstance

        public static Boolean DBAppend()
        {
            // With no argument, locks are released before appending.
            return DBAppend(true);
        } // DBAppend

        public static Boolean DBAppend(Boolean lReleaseLocks)
        {
            // NetErr is set to true when the append fails, so callers can test NetErr() afterwards
            // instead of the return value.
            Boolean result = VODBAppend(lReleaseLocks);
            NetErr(!result);
            return result;
        } // DBAppend

        public static Boolean SetFixed(Boolean l)
        {
            // Captures the old value before overwriting it, so callers can restore the previous
            // setting.
            Boolean result = State.Fixed;
            State.Fixed = l;
            return result;
        } // SetFixed

        public static Boolean SetFixed()
        {
            return State.Fixed;
        } // SetFixed

        /// <summary>
        /// Produces one entry per class in t's inheritance chain, ordered from the root down to t;
        /// each entry is {full name symbol, field names, method names}. For class B deriving from
        /// A, the order is Object, A, B. GetMembers is called without DeclaredOnly, so inherited
        /// members are listed again at each derived level. Duplicate names are filtered only within
        /// one level.
        /// </summary>
        internal static __Array BuildTypeDescriptor(System.Type t)
        {
            __Array aTbl = new __Array(new __Usual[] { });
            // A null type yields an empty descriptor, not null.
            if (t == null)
                return aTbl;
            List<System.Type> hierarchy = new List<System.Type>();
            // determine hierarchy
            while (true)
            {
                // Walks BaseType until null, so the last element in hierarchy is the root class.
                if (t == null)
                    break;
                hierarchy.Add(t);
                t = t.BaseType;
            }
            // process hierarchy
            Int32 level = hierarchy.Count - 1;
            // Counting down from the last index emits the root class first and t itself last.
            while (!(level < 0))
            {
                t = hierarchy[level];
                __Array fields = new __Array(new __Usual[] { });
                __Array methods = new __Array(new __Usual[] { });
                AAdd(aTbl, (__Usual) new __Array(
                    new __Usual[] {(__Symbol) t.FullName, fields, methods}));
                MemberInfo[] members = t.GetMembers(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                Int32 index = 1;
                while (!(index > members.Length))
                {
                    MemberInfo member = members[index - 1];
                    if (member.MemberType == MemberTypes.Field)
                    {
                        // Fields are included only when public, even though GetMembers also
                        // returned non-public ones.
                        if ((AScanExact((__Usual) fields, (__Usual)(__Symbol) member.Name) == 0) && ((FieldInfo) member).IsPublic)
                        {
                            AAdd(fields, (__Symbol) member.Name);
                        }
                    }
                    else if (member.MemberType == MemberTypes.Property)
                    {
                        // Properties of any accessibility go into the same fields list. A property
                        // sharing a name with a field already listed is not added twice.
                        if (AScanExact((__Usual) fields, (__Usual)(__Symbol) member.Name) == 0)
                        {
                            AAdd(fields, (__Symbol) member.Name);
                        }
                    }
                    else if ((member.MemberType == MemberTypes.Method) && !((MethodInfo) member).IsSpecialName)
                    {
                        // Overloads collapse into a single name because the name is added only
                        // when AScanExact does not find it.
                        if (AScanExact((__Usual) methods, (__Usual)(__Symbol) member.Name) == 0)
                        {
                            AAdd(methods, (__Symbol) member.Name);
                        }
                    }

                    index++;
                }

                level -= 1;
            }

            return aTbl;
        } // BuildTypeDescriptor

        [Obsolete("'" + nameof(_DynCheck) + "()' is not supported and always returns TRUE")]
        public static Boolean _DynCheck()
        {
            return true;
        }

        public static __Usual Descend(__Usual uValue)
        {
            // Inverts the value's sort order: strings are character-complemented and dates are
            // subtracted from a fixed constant, so a later date gives a smaller value. Logicals
            // are negated, integers and floats change sign, and any other type is returned
            // unchanged.
            if (uValue.IsString)
                return (__Usual) ComplementChars((String) uValue);
            else if (uValue.IsDate)
                return (__Usual) (__VODate) ((UInt32) 6364425 - (UInt32) (__VODate) uValue);
            else if (uValue.IsLogic)
                return (__Usual) (!((Boolean) uValue));
            else if (uValue.IsInteger)
                return (__Usual) (-((Int32) uValue));
            else if (uValue.IsFloat)
                return (__Usual) (-((__VOFloat) uValue));
            else
                return uValue;
        } // Descend

        /// <summary>
        /// A length of 0 means State.Digits is used, and a decimals value of UInt32.MaxValue means
        /// the number's own decimal count is used. A length of UInt32.MaxValue skips the width
        /// check.
        /// </summary>
        public static String Str3(__VOFloat nNumber, UInt32 nLength, UInt32 nDecimals)
        {
            if (nLength == 0)
                nLength = (UInt32) State.Digits;
            if (nDecimals == UInt32.MaxValue)
                nDecimals = (UInt32) nNumber.Decimals;
            // With decimals present, the width must hold at least one digit, the point and the
            // decimals. For example, Str3(x, 3, 2) gives 3 < 4 and returns "***".
            if (nDecimals != 0 && nLength != UInt32.MaxValue && nLength < nDecimals + 2)
                return new String('*', (Int32) nLength);
            else
                return FormatFloat(nNumber, nLength, nDecimals);
        }

        /// <summary>
        /// Walks the class chain from the object's runtime type upward, checking only properties
        /// declared at each level, by case-insensitive name. It stops at the first one that is
        /// readable when lAccess is true, or writable when it is false. A property of the right
        /// name but the wrong access lets the search continue into the base class. A null o throws.
        /// </summary>
        internal static PropertyInfo FindProperty(Object o, String cName, Boolean lAccess)
        {
            System.Type type;
            PropertyInfo prop = default;
            type = o.GetType();
            while (true)
            {
                if (type == null)
                    break;
                prop = type.GetProperty(cName,
                    BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (prop != null && ((lAccess && prop.CanRead) || (!(lAccess) && prop.CanWrite)))
                    break;

                type = type.BaseType;
            }

            return prop;
        } // FindProperty

        /// <summary>
        /// Copies the whole file behind the open handle hfFrom into a newly created file cFile. If
        /// cFile has no dot, the last four characters of cFullPath are appended as the extension.
        /// For example, "backup" with "c:\data\cust.dbf" becomes "backup.dbf".
        /// </summary>
        [Vulcan.Internal.ClipperCallingConvention("hfFrom", "cFile", "cFullPath")]
        public static unsafe Boolean DBFileCopy(params __Usual[] a)
        {
            __Usual hfFrom = default, cFile = default, cFullPath = default;
            if (a != null && a.Length > 0)
            {
                hfFrom = a[0];
                if (a.Length > 1)
                {
                    cFile = a[1];
                    if (a.Length > 2)
                        cFullPath = a[2];
                }
            }

            if (At(".", (String) cFile) == 0)
                cFile = cFile + Right((String) cFullPath, 4);
            void* hTarget = FCreate((String) cFile);
            Vulcan.Error err;
            Boolean result;
            // FCreate signals failure with a handle of -1. The error built here carries the DBCMD
            // subsystem, the OS error code and the path, and is raised through err.Throw.
            if ((IntPtr) hTarget == (IntPtr) (-1))
            {
                err = new Vulcan.Error(1u);
                err.SubSystem = "DBCMD";
                err.GenCode = 21u;
                err.OsCode = GetDOSError();
                err.FuncSym = new __Symbol("DBCOPY");
                err.FileName = FPathName();
                err.Throw();
                result = false;
            }
            else
            {
                // Seeking 0 bytes relative to the current position reads that position without
                // moving it. The value is restored after the copy, so the caller's read position
                // on hfFrom is unchanged.
                UInt32 savedPos = (UInt32) FSeek3((void*) hfFrom, 0, FS_RELATIVE);
                FSeek3((void*) hfFrom, 0, FS_SET);
                // The buffer size seeds bytesRead so the loop runs at least once. The loop ends on
                // the first short read, including a 0-byte read at end of file. A 70000-byte file
                // reads 32768, 32768 and then 4464 bytes.
                UInt32 bytesRead = 32768;
                void* buffer = MemAlloc(bytesRead);
                while (bytesRead == 32768)
                {
                    bytesRead = FRead3((void*) hfFrom, buffer, 32768);
                    FWrite3(hTarget, buffer, bytesRead);
                }

                MemFree(buffer);
                FClose(hTarget);
                result = true;
                FSeek3((void*) hfFrom, (Int32) savedPos, FS_SET);
            }

            return result;
        } // DBFileCopy

        /// <summary>
        /// Keeps the first letter, uppercased, and maps each later letter through _SoundExChar. It
        /// stops once four characters are collected and pads with '0' up to four. An empty string
        /// gives "0000", and a null string throws.
        /// </summary>
        public static String SoundEx(String c)
        {
            // lastCode starts at 0 rather than the first letter's code, so a second letter with
            // the same code as the first is still appended.
            Char lastCode = (Char) 0;
            String cRet = "";
            if (c.Length == 0)
                return "0000";
            c = c.ToUpper();
            Int32 lastIndex = c.Length - 1;
            System.Text.StringBuilder sb;
            sb = new System.Text.StringBuilder();
            sb.Append(c[0]);
            Int32 i = 1;
            while (!(i > lastIndex))
            {
                Char code = _SoundExChar(c[i]);
                if (code != lastCode)
                {
                    // Codes 0, 'A', 'S' and space are not appended, and they do not update
                    // lastCode. A repeated code separated only by such letters is therefore still
                    // suppressed.
                    if ((code > 0) && (-1 == "AS ".IndexOf(code)))
                    {
                        sb.Append(code);
                        lastCode = code;
                    }

                    if (sb.Length == 4)
                        break;
                }

                i++;
            }

            cRet = sb.ToString();
            return cRet.PadRight(4, '0');
        }


        public static Boolean VODBDelete()
        {
            RDDBase rdd = GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBDELETE");
            if (rdd != null)
            {
                // The lock serialises this mutation with other threads that lock the same
                // work-area object. Without a current work area, the method returns false.
                lock (rdd)
                {
                    return rdd.DeleteRecord();
                }
            }

            return false;
        }

        public static Boolean IndexHPLock()
        {
            __Usual setting = default;
            // The empty setting value makes this call a pure query of the RDD info entry.
            VODBRDDInfo(106, ref setting);
            return (Boolean) setting;
        }

        public static Boolean IndexHPLock(Boolean lNewSetting)
        {
            // Reads the old value before assigning, so the caller gets the setting that was in
            // effect before the change.
            Boolean result = IndexHPLock();
            __Usual lSetthis = (__Usual) lNewSetting;
            VODBRDDInfo(106, ref lSetthis);
            return result;
        }

        public static IntPtr _getPrevInst()
        {
            // we can't determine this, always return 0
            return IntPtr.Zero;
        }

        public static unsafe UInt32 FSeek(void* pHandle, Int32 lOffset)
        {
            // The two-argument form always seeks from the start of the file.
            return (UInt32) FSeek(pHandle, lOffset, FS_SET);
        }

        [SuppressUnmanagedCodeSecurity]
        public static unsafe Int32 FSeek(void* pHandle, Int32 lOffset, UInt32 dwOrigin)
        {
            // SetFilePointer reports failure as UInt32.MaxValue, which records the OS error
            // through __SetFError. A success clears FError. The cast to Int32 makes a failure
            // surface as -1.
            UInt32 newPos = SetFilePointer((IntPtr) pHandle, lOffset, IntPtr.Zero, dwOrigin);
            if (newPos == UInt32.MaxValue)
                __SetFError();
            else
                FError(0);
            return (Int32) newPos;
        }

        public static Boolean IsString(__Usual u)
        {
            return u.IsString;
        }

        [SuppressUnmanagedCodeSecurity]
        public static unsafe String Ansi2Oem(String s)
        {
            // The conversion runs in place over s.Length bytes of an unmanaged copy, which is read
            // back and then freed.
            UInt32 length = (UInt32) s.Length;
            PszPointer buffer = (PszPointer) StringAlloc(s);
            CharToOemBuffA((void*) buffer, (void*) buffer, length);
            s = Psz2String(buffer);
            MemFree((void*) buffer);
            return s;
        } // Ansi2Oem

        /// <summary>
        /// Returns the one-based, case-insensitive ordinal position, or 0 when not found, because
        /// IndexOf -1 plus 1 is 0. An empty or null search string also gives 0. For example,
        /// AtC("b", "ABC") gives 2.
        /// </summary>
        public static UInt32 AtC(String cSearch, String cTarget)
        {
            UInt32 result = 0;
            if (!(string.IsNullOrEmpty(cSearch)))
                result = (UInt32) (cTarget.IndexOf(cSearch, StringComparison.OrdinalIgnoreCase) + 1);
            return result;
        } // AtC

        public static __Usual RecNo()
        {
            return VODBRecno();
        }

        public static String _ExecName()
        {
            return System.Windows.Forms.Application.ExecutablePath;
        }

        public static void _Quit()
        {
            // Only posts a close request to the main window. Nothing happens if the process has no
            // main window, and the process keeps running until that window's handling ends it.
            Process.GetCurrentProcess().CloseMainWindow();
        }

        public static Boolean VODBEof()
        {
            Boolean result = false;
            RDDBase rdd = GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBEOF");
            // Without a current work area, the result stays false.
            if (rdd != null)
                rdd.Eof(ref result);
            return result;
        }

        /// <summary>
        /// An AmbiguousMatchException means several overloads match, so the method is reported as
        /// present.
        /// </summary>
        internal static Boolean __IsMethodHelper(System.Type t, String cName)
        {
            try
            {
                return t.GetMethod(cName, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public) != null;
            }
            catch (AmbiguousMatchException)
            {
                return true;
            }
        }


        /// <summary>
        /// Validates that oObject is an object and cName a string or symbol, then sends the message
        /// with all arguments after the second. If the late-bound send finds no method, it calls
        /// the object's NoMethod with the uppercased name prepended and stores that name in
        /// State.NoMethod. Only if NoMethod also cannot be sent does it raise error 13. For
        /// example, Send(o, "foo", 1, 2) falls back to NoMethod("FOO", 1, 2).
        /// </summary>
        [Vulcan.Internal.ClipperCallingConvention("oObject", "cName")]
        public static __Usual Send(params __Usual[] a)
        {
            __Usual oObject = default, cName = default, result = default;
            if (a != null && a.Length > 0)
            {
                oObject = a[0];
                if (a.Length > 1)
                    cName = a[1];
            }

            String cMsg = "";
            if (!(oObject.IsObject))
                throw Vulcan.Error.VOError(33u, "Send", "oObject", 1u, new __Array(oObject));
            if (!(IsString(cName) || IsSymbol(cName)))
                throw Vulcan.Error.VOError(33u, "Send", "cName", 2u, new __Array(cName));
            Object oSend = Vulcan.__Usual.ToObject(oObject);
            cMsg = (String) cName;
            // The first two array slots are the object and the message name, so only the remainder
            // is forwarded.
            Int32 argCount = ((a != null ? a.Length : 0) - 2);
            __Usual[] args = new __Usual[argCount];
            Int32 i = 1;
            while (!(i > argCount))
            {
                // __GetFParam__ takes a one-based position, so i + 2 starts at the third argument.
                args[i - 1] = __GetFParam__((UInt32) (i + 2), a);
                i++;
            }

            if (!(LateBoundSend(oSend, cMsg, args, ref result)))
            {
                // Method Name is not an METHOD or ASSIGN method. Then call NoMethod()
                __Usual[] noMethodArgs;
                noMethodArgs = new __Usual[args.Length + 1];
                cMsg = cMsg.ToUpperInvariant();
                // Sets State.NoMethod before the fallback call, so NoMethod implementations can
                // read the name there as well as from their first argument.
                State.NoMethod = cMsg;
                noMethodArgs[0] = cMsg;
                Array.Copy(args, 0, noMethodArgs, 1, args.Length);
                if (!(LateBoundSend(Vulcan.__Usual.ToObject(oObject), "NoMethod", noMethodArgs, ref result)))
                    throw Vulcan.Error.VOError(13u, "Send", "cName", 2u,
                        new __Array((__Usual) cMsg));
            }

            return result;
        }

        public static Boolean IsBDigit(String c)
        {
            Boolean result = false;
            // Only the first character is tested, so "10x" counts as a binary digit.
            if (!(string.IsNullOrEmpty(c)))
                result = c[0] == '0' || c[0] == '1';
            return result;
        }

        public static Boolean IsBDigit(PszPointer c)
        {
            Boolean result = false;
            // A null pointer is detected by comparing with a PszPointer built from a null string.
            if (c != new PszPointer((String) null))
                result = c[0] == '0' || c[0] == '1';
            return result;
        } // IsBDigit

        public static Error ErrorBuild(ErrorInfo errinfo)
        {
            return new Error(errinfo);
        }

        /// <summary>
        /// Any exception during deletion is swallowed and reported as false. File.Delete does not
        /// throw for a missing file, so deleting a nonexistent file returns true.
        /// </summary>
        public static Boolean FErase(String cFile)
        {
            Boolean result = default;
            try
            {
                System.IO.File.Delete(cFile);
                result = true;
            }
            catch
            {
            }

            return result;
        }


        public static Int32 Header()
        {
            __Usual headerSize;
            headerSize = DBInfo(__Usual.op_Implicit((Object) Vulcan.RDD.DBInfo.DBI_GETHEADERSIZE));
            return (Int32) headerSize;
        }

        public static Int32 SwapLong(Int32 i)
        {
            // Swaps the two 16-bit halves; for example, 0x00010002 becomes 0x00020001. The
            // unsigned shift keeps a set sign bit from spreading into the upper half.
            return (i << 16 | (Int32) ((UInt32) i >> 16));
        }

        public static Boolean VODBFileGet(UInt32 nFieldPos, String cFile)
        {
            Boolean result = false;
            RDDBase rdd = GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBFILEGET");
            // Field positions are one-based here and zero-based in the RDD.
            if (rdd != null)
                result = rdd.GetValueFile(nFieldPos - 1, cFile);
            return result;
        }


        /// <summary>
        /// Sets the controlling order of the current work area, optionally within the named bag,
        /// and returns the previously focused order's name through previousOrder. Without a work
        /// area, previousOrder is set to "" and the result is false.
        /// </summary>
        public static Boolean VODBOrdSetFocus(String cOrdBag, __Usual uOrder, ref String previousOrder)
        {
            Boolean result = default;
            RDDBase rdd = GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBORDSETFOCUS");
            if (rdd == null)
            {
                previousOrder = "";
            }
            else
            {
                DBORDERINFO orderInfo = new DBORDERINFO();
                orderInfo.itmOrder = Vulcan.__Usual.ToObject(uOrder);
                if (!(string.IsNullOrEmpty(cOrdBag)))
                    orderInfo.sBagName = cOrdBag;
                lock (rdd)
                {
                    result = rdd.OrderListFocus(orderInfo);
                }

                // OrderListFocus reports the previous order in itmResult, which is read only after
                // the locked call completes.
                previousOrder = (String) orderInfo.itmResult;
                return result;
            }

            return result;
        }


        /// <summary>
        /// Looks for the global function in the entry assembly first, then in every other loaded
        /// assembly, skipping the entry assembly. The search stops at the first assembly where
        /// CallGlobalFunction succeeds. If none succeeds, the default result is returned.
        /// </summary>
        public static __Usual _CallClipFunc(String funcname, __Array args)
        {
            __Usual result = default;
            Assembly assembly;
            // search in the entry assembly first
            assembly = Assembly.GetEntryAssembly();
            // GetEntryAssembly can return null in some hosts; the loaded-assembly scan then runs
            // without the entry-first preference.
            if ((assembly == null) || !(CallGlobalFunction(assembly, funcname, args, ref result)))
            {
                Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
                Int32 i = 1;
                while (!(i > assemblies.Length))
                {
                    if (!(assemblies[i - 1] == assembly) && CallGlobalFunction(assemblies[i - 1], funcname, args, ref result))
                    {
                        break;
                    }

                    i++;
                }
            }

            return result;
        }


        [SuppressUnmanagedCodeSecurity]
        public static unsafe Boolean FCommit(void* pHandle)
        {
            // NetErr mirrors a failed flush, just as DBAppend does.
            Boolean result = FlushFileBuffers((IntPtr) pHandle);
            NetErr(!result);
            return result;
        } // FCommit

        [Obsolete("'" + nameof(MemGrpOpen) + "()' is not supported", true)]
        public static UInt32 MemGrpOpen()
        {
            return default;
        }

        [Vulcan.Internal.ClipperCallingConvention("nFieldPos", "cFileName", "nMode")]
        public static Boolean BLOBExport(params __Usual[] a)
        {
            __Usual nFieldPos = default, cFileName = default, nMode = default;
            if (a != null && a.Length > 0)
            {
                nFieldPos = a[0];
                if (a.Length > 1)
                {
                    cFileName = a[1];
                    if (a.Length > 2)
                        nMode = a[2];
                }
            }

            // nMode is handed to the work area through DBInfo before the field is exported, so the
            // export uses it.
            DBInfo(219, nMode);
            Boolean result;
            result = VODBFileGet((UInt32) nFieldPos, (String) cFileName);
            // DoError's return value is ignored here, so the result stays false even if an error
            // handler recovers.
            if (!(result))
                DoError("BLOBEXPORT");
            return result;
        }

        [ClipperCallingConvention("nOrdinal", "uRecID", "xNewVal")]
        public static __Usual DBRecordInfo(params __Usual[] a)
        {
            __Usual nOrdinal = default, uRecID = default, xNewVal = default;
            if (a != null && a.Length > 0)
            {
                nOrdinal = a[0];
                if (a.Length > 1)
                {
                    uRecID = a[1];
                    if (a.Length > 2)
                        xNewVal = a[2];
                }
            }

            // xNewVal goes in by reference: VODBRecordInfo may overwrite it, and whatever it holds
            // afterwards is returned. One call therefore serves both reading and setting.
            VODBRecordInfo((UInt32) nOrdinal, uRecID, ref xNewVal);
            return xNewVal;
        }

        public static Double Exp(Double n)
        {
            return Math.Exp(n);
        }

        public static Boolean VODBZap()
        {
            RDDBase rdd = GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBZAP");
            if (rdd != null)
            {
                // Locked like VODBDelete. With no current work area, the method returns false.
                lock (rdd)
                {
                    return rdd.Zap();
                }
            }

            return false;
        }

        public static UInt32 MBRAt3(String cSearch, String cTarget, UInt16 nOffset)
        {
            return RAt3(cSearch, cTarget, nOffset);
        }

        public static Boolean DBRecall()
        {
            Boolean result;
            result = VODBRecall();
            // As in DBCreate, an error handler's return value replaces the failed result.
            if (!(result))
                result = (Boolean) DoError("DBRECALL");
            return result;
        }

        public static String Transform(__VODate dValue, String cPicture)
        {
            String result = "";
            String format = "";
            TransformFunc funcs = default;
            ParsePictureFunctions(cPicture, ref funcs);
            // The @D flag is checked first, so a picture with both @D and @E formats with DToC. @E
            // alone gives day/month order with a four- or two-digit year depending on SetCentury.
            // In a .NET format string, '/' stands for the current culture's date separator.
            if ((funcs & TransformFunc.Date) != 0)
                result = DToC(dValue);
            else if ((funcs & TransformFunc.British) != 0)
            {
                System.DateTime date = dValue.ToDateTime();
                if (SetCentury())
                    format = "dd/MM/yyyy";
                else
                    format = "dd/MM/yy";
                result = date.ToString(format);
            }
            else
                result = DToC(dValue);
            return result;
        }

        public static String Transform(Boolean lValue, String cPicture)
        {
            TransformFunc funcs = default;
            Boolean lUsed = false;
            String picture = "";
            String result = "";
            // The functions part of the picture is parsed into flags, and the remaining template
            // is returned.
            picture = ParsePictureFunctions(cPicture, ref funcs);
            if (picture == "")
            {
                // The flags must equal YesNo exactly; any extra flag makes the default template
                // "L".
                if (funcs == TransformFunc.YesNo)
                    picture = "Y";
                else
                    picture = "L";
            }

            // Only when the flags equal NonTemplate exactly are template characters expanded in
            // place. The first L or Y becomes T/F or Y/N, later ones become spaces, and other
            // characters are copied. For example, "L-L" with true gives "T- ".
            if (funcs == TransformFunc.NonTemplate)
            {
                Int32 last = picture.Length;
                System.Text.StringBuilder sb = new System.Text.StringBuilder(last);
                last--;
                for (Int32 i = 0; i <= last; i++)
                {
                    Char ch = picture[i];
                    if (ch == 'L' || ch == 'l')
                    {
                        sb.Append((Char) (!lUsed ? (lValue ? 'T' : 'F') : ' '));
                        lUsed = true;
                    }
                    else if (ch == 'Y' || ch == 'y')
                    {
                        sb.Append((Char) (!lUsed ? (lValue ? 'Y' : 'N') : ' '));
                        lUsed = true;
                    }
                    else
                        sb.Append(ch);
                }

                result = sb.ToString();
            }
            else
            {
                // Otherwise only the first template character matters. A Y, or an L under @Y,
                // gives Y/N; an L gives T/F; any other character is echoed as is.
                Char first = picture[0];
                if (first == 'Y' || first == 'y' ||
                    funcs == TransformFunc.YesNo && (first == 'L' || first == 'l'))
                    result = (!lValue ? "N" : "Y");
                else if (first == 'L' || first == 'l')
                    result = (!lValue ? "F" : "T");
                else
                    result = first.ToString();
            }

            return result;
        }

        /// <summary>
        /// Formats a number through a VO picture. It counts digit positions, builds a .NET format
        /// and checks whether the integer part fits. It then formats, applies zero blanking and
        /// maps the digits back onto the picture with separators. Finally it adds parentheses,
        /// CR/DB and left alignment as the function flags request.
        /// </summary>
        public static String Transform(__VOFloat nValue, String cPicture)
        {
            TransformFunc funcs = default;
            Int32 leftDigits = default, rightDigits = default;
            String picture = "";
            String format = "";
            String result = "";
            String digits = "";
            Char decSep = (Char) State.DecimalSep;
            Char thousandSep = (Char) State.ThousandSep;
            format = ParsePictureFunctions(cPicture, ref funcs);
            Boolean lBritish = (funcs & TransformFunc.British) == TransformFunc.British;
            if ((funcs & TransformFunc.Date) == TransformFunc.Date)
                format = GetDateFormat().ToUpper().Replace('D', '#').Replace('M', '#').Replace('Y', '#');
            // With no picture, ten positions are used (twenty for values of 1e10 or more), plus a
            // decimal part matching the value's decimals. A value with 2 decimals below 1e10 gets
            // "##########.99".
            if (format.Length == 0)
            {
                // we pad their Float
                format = new String('#', (Int32) (nValue < new __VOFloat(1e10, 0, 0) ? 10 : 20));
                if (nValue.Decimals != 0)
                    format += "." + new String('9', nValue.Decimals);
                picture = format;
            }

            picture = format;
            Boolean lLeftOfPoint = true;// still left of the decimal point?
            // analyse picture to find how many #, 9, *, $, and DecSep
            Int32 index = format.Length - 1;
            // '9', '#', '*' and '$' all count as digit positions. A second '.' is counted as one
            // more position to the right of the point.
            for (Int32 i = 0; i <= index; i++)
            {
                Char ch = format[i];
                if (ch == '9' || ch == '#' || ch == '*' || ch == '$')
                    if (lLeftOfPoint)
                        leftDigits++; // count digits to the left of the decimal point
                    else
                        rightDigits++; // count digits to the right of the decimal point
                else if (ch == '.')
                    if (lLeftOfPoint)
                        lLeftOfPoint = false; // we found the decimal point
                    else
                        rightDigits++; // we have >1 decimal point?
            }

            // The .NET format ends the integer part in '0' so at least one digit always prints.
            // For example, "###.99" gives 3 left and 2 right positions and the format "##0.00".
            System.Text.StringBuilder sb = new System.Text.StringBuilder(leftDigits + rightDigits + 1);
            if (leftDigits != 0)
            {
                sb.Append('#', leftDigits - 1);
                sb.Append('0');
            }

            if (!lLeftOfPoint)
                sb.Append('.');
            if (rightDigits != 0)
                sb.Append('0', rightDigits);
            format = sb.ToString();
            // Rounding to the picture's decimals first means the width check sees the integer part
            // that will actually be printed.
            __VOFloat nBottom = (__VOFloat) Round((__Usual) nValue, rightDigits);
            Boolean overflow;
            if (nBottom == new __VOFloat(0.0, 0, 1))
            {
                digits = Str(nBottom, leftDigits, 0);
                // Str signals a value too wide for the given length with asterisks, which the
                // IndexOf check detects as overflow.
                overflow = digits.IndexOf('*') > -1;
            }
            else if (nBottom < new __VOFloat(0.0, 0, 1))
            {
                // A negative value needs one position for the minus sign, so the magnitude must
                // fit in leftDigits - 1. With picture "99", -5 fits; -15 overflows because 15 does
                // not fit in one position.
                if (leftDigits <= 1)
                {
                    overflow = true;
                }
                else
                {
                    nBottom = (__VOFloat) Math.Truncate(-nBottom);
                    digits = Str(nBottom, leftDigits - 1, 0);
                    overflow = digits.IndexOf('*') > -1;
                }
            }
            else
            {
                nBottom = (__VOFloat) Math.Truncate(nBottom);
                digits = Str(nBottom, leftDigits, 0);
                overflow = digits.IndexOf('*') > -1;
            }

            // On overflow, every digit position of the format becomes '*', keeping the point.
            if (overflow)
                result = format.Replace('#', '*').Replace('0', '*');
            else
                result = nValue.Value.ToString(format);
            // blank out zero values if ZeroBlank
            if (!overflow && (funcs & TransformFunc.ZeroBlank) == TransformFunc.ZeroBlank)
            {
                if (nValue == new __VOFloat(0.0, 0, 0))
                {
                    // Transform(0,"@B") --> ""
                    result = new String(' ', result.Length);
                }
                else if ((__VOFloat)Math.Abs(nValue.Value) < new __VOFloat(1.0, 0, 1))
                {
                    // ##.9-B --> " .5-"
                    index = result.IndexOf(decSep);
                    if (index == -1)
                        result = new String(' ', result.Length);
                    else if (result.IndexOf("-") != -1 && index >= 2)
                        result = new String(' ', index - 2) + "- " + result.Substring(index);
                    else
                        result = new String(' ', index) + result.Substring(index);
                }
            }

            // transform according to defined # of digits and make leading zeroes as #
            index = picture.Length - 1;
            // Walks the picture from right to left, consuming the formatted result from its right
            // end. Digit positions and '.' take the next result character, and under @E '.'
            // becomes ','. Once the result is used up, '*' and '$' fill with themselves and other
            // positions with spaces. For example, "9,999" with "1234" gives "1,234", and with "12"
            // gives "   12".
            sb = new System.Text.StringBuilder(index + 1);
            Int32 src = result.Length - 1;
            for (Int32 i = index; i >= 0; i--)
            {
                Char ch = picture[i];
                if (ch == '9' || ch == '#' || ch == '*' || ch == '$' || ch == '.')
                {
                    if (!(src < 0))
                        if (lBritish && ch == '.')
                            sb.Insert(0, ',');
                        else
                            sb.Insert(0, result[src]);
                    else if (ch == '*' || ch == '$')
                        sb.Insert(0, ch);
                    else
                        sb.Insert(0, ' ');
                    src -= 1;
                }
                else if (ch == ',')
                    if (!(src < 0))
                        if (src == 0 && result[src] == '-')
                        {
                            sb.Insert(0, result[src]);
                            src -= 1;
                        }
                        else if (lBritish)
                            sb.Insert(0, '.');
                        else
                            sb.Insert(0, thousandSep);
                    else
                        sb.Insert(0, ' ');
                else
                    sb.Insert(0, ch);
            }

            result = sb.ToString();
            // For negative values, the ( flag replaces the first character with "(" and appends
            // ")". The ) flag places "(" directly before the trimmed text, dropping its first
            // character when there is no leading space to use.
            if (nValue < new __VOFloat(0.0, 0, 0))
                if ((funcs & TransformFunc.ParenLeft) == TransformFunc.ParenLeft)
                    result = "(" + ((String) SubStr(result, 2)) + ")";
                else if ((funcs & TransformFunc.ParenRight) == TransformFunc.ParenRight)
                {
                    digits = result.Trim();
                    index = result.Length - digits.Length;
                    if (index == 0)
                        // make room for parens
                        digits = SubStr(digits, 2);
                    else
                        index--;
                    result = new String(' ', index) + "(" + digits + ")";
                }

            // CR applies only to positive values and DB only to negative ones; zero gets neither
            // suffix.
            if (nValue > new __VOFloat(0.0, 0, 0))
            {
                if ((funcs & TransformFunc.Credit) == TransformFunc.Credit)
                    result += " CR";
            }
            else if (nValue < new __VOFloat(0.0, 0, 0))
                if ((funcs & TransformFunc.Debit) == TransformFunc.Debit)
                    result += " DB";
            // align left if Left, otherwise spaces are pre-/appended
            if ((funcs & TransformFunc.Left) == TransformFunc.Left)
                result = result.TrimStart(new char[] { }).PadRight(result.Length);
            return result;
        } // Transform
    }
}
