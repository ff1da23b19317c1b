using System;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using System.Windows.Forms;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security;
using System.Text.RegularExpressions;
using Codeblocks;
using Vulcan;
using Vulcan.Internal;
using Vulcan.RDD;
using VulcanRTFuncs;
using Runtime = Vulcan.Runtime;

namespace VulcanRTFuncs
{
	/// <summary>Implements the clipper functions.</summary>
	public sealed partial class Functions
	{
		/// <summary>Converts the leading numeric portion of a string to a number and returns it.</summary>
		/// <remarks>Val() sees only one representation of a number. For example, Val() interprets a decimal point as a decimal mark as defined by SetDecimalSep(). A "," decimal mark is not recognized if SetDecimalSep() is set to 46. This might cause programs to fail if the wrong SetDecimalSep() is specified.<br />Val() does this conversion and examines only the numeric digits in str until an error is encountered.<br /></remarks>
		public static __Usual Val(string str)
		{
			if (string.IsNullOrEmpty(str))
				return 0;
			if (string.Compare(str, "+INF", StringComparison.OrdinalIgnoreCase) == 0)
				return double.PositiveInfinity;
			if (string.Compare(str, "-INF", StringComparison.OrdinalIgnoreCase) == 0)
				return double.NegativeInfinity;
			string s, format;
			if (_ValRegex == null)
			{
				// create regex with proper Decimal separator
				s = "";
				format = "";
				s = ((char)SetDecimalSep()).ToString();
				if (s != ".")
				{
					s = string.Format("[{0}{1}]", Regex.Escape(s), Regex.Escape("."));
				}
				else
				{
					s = Regex.Escape(".");
				}
				format = "^\\s*(?:(?<hex>0x[0-9a-f]{1,8})|(0b(?<bin>[01]{1,32}))|(?<dec>[-+]?(?:\\d+" + s + "\\d*|" + s + "\\d+)(?:e[-+]?\\d+)?)|((?<int>[-+]?[0-9]+)(?:e[-+]?\\d)?))";
				_ValRegex = new Regex(format, RegexOptions.IgnoreCase | RegexOptions.Compiled);
			}
			Match match = _ValRegex.Match(str);
			if (match.Success)
			{
				if (match.Groups["int"].Success)
				{
					str = match.Groups["int"].Value;
					try
					{
						return (__Usual)Convert.ToInt32(str);
					}
					catch (OverflowException)
					{
						return (__Usual)new __VOFloat(double.Parse(str), 0);
					}
				}
				else
				{
					if (match.Groups["dec"].Success)
					{
						uint sep = SetDecimalSep();
						str = match.Groups[0].Value;
						if (sep != 46 && str.IndexOf('.') > -1)
						{
							str = str.Replace('.', (char)sep);
						}
						int decs = str.Length - str.IndexOf((char)sep) - 1;
						if (decs < 0 || decs >= str.Length)
						{
							decs = (int)SetDecimal();
						}
						return (__Usual)new __VOFloat(double.Parse(str.Replace((char)sep, '.'), System.Globalization.CultureInfo.InvariantCulture), decs);
					}
					if (match.Groups["hex"].Success)
					{
						str = match.Groups["hex"].Value;
						return (__Usual)Convert.ToUInt32(str, 16);
					}
					else
					{
						str = match.Groups["bin"].Value;
						return (__Usual)Convert.ToUInt32(str, 2);
					}
				}
			}
			return (__Usual)0;
		}

		/// <summary>Create a new database file.</summary>
		/// <remarks>DBCreate() creates a database file. It returns TRUE (.T.) if successful, FALSE (.F.) otherwise. The file represented by the cFileName parameter is used to create the new database file. If a database is currently open in the current work area and a new file isn't specified in the cFileName parameter, the current file is closed and replaced by a file with the same name and a .DBF extension.</remarks>
		/// <param name="xFileName">Specifies the name of the database file. It can also specify a workarea specification. This argument can be either string or a symbol.<br />If Database file name is not specified, the current database will be overwritten.</param>
		/// <param name="axStruct">Specifies the structure of the database file. It must be an array of arrays of field definitions. Each array must contain the following order of values: for a Character, Date, Logical, or Memo field, the field name, the type of the field, the length, a 0;Numeric fields must contain four items: the field name, the field type, the field length, and the number of decimals (if Float, use the appropriate negative number).<br />Passing NIL avoids a runtime error, but DBCreate() does absolutely nothing.</param>
		/// <param name="xDriver">Specifies the RDD that is used to manage this database. Can be either a string or symbol. If this argument is not specified the default RDD is used, here you can also overwrite the used RDD when a new table is opened.</param>
		/// <param name="lNew">Determines if the opened database should be created in a new workarea.</param>
		/// <param name="xAlias">Alias name used for the workarea specified in the new database file.</param>
		/// <returns>Returns TRUE in case of success. Otherwise FALSE is returned and an error object generated. In case this is not caught and handled by the running program, it will result in an unhandled Clipper exception. ErrorLevel is to 1.</returns>
		[ClipperCallingConvention("cFile1", "cFile2", "cDriver", "lNew", "cAlias")]
		public static bool _DBCreate(params __Usual[] a)
		{
			__Usual xFileName = default(__Usual);
			__Usual axStruct = default(__Usual);
			__Usual xDriver = default(__Usual);
			__Usual lNew = default(__Usual);
			__Usual xAlias = default(__Usual);
			if (a != null && a.Length > 0)
			{
				xFileName = a[0];
				if (a.Length > 1)
				{
					axStruct = a[1];
					if (a.Length > 2)
					{
						xDriver = a[2];
						if (a.Length > 3)
						{
							lNew = a[3];
							if (a.Length > 4)
							{
								xAlias = a[4];
							}
						}
					}
				}
			}
			int thisWorkarea = (int)VODBGetSelect();
			Default(ref lNew, false);
			if (Used() && !lNew)
			{
				DBCloseArea();
			}
			__Usual cbErrorBlock = __ErrorBlockNoWarning(new DBCreateErrorBlock());
			try
			{
				Vulcan.Internal.CompilerServices.EnterBeginSequence();
				try
				{
					if (Empty(axStruct))
					{
						DBCreate(xFileName, new __Array(new __Usual[]
						{
							new __Array(new __Usual[]
							{
								"FIELD_NAME",
								"C",
								10,
								0
							}),
							new __Array(new __Usual[]
							{
								"FIELD_TYPE",
								"C",
								1,
								0
							}),
							new __Array(new __Usual[]
							{
								"FIELD_LEN",
								"N",
								3,
								0
							}),
							new __Array(new __Usual[]
							{
								"FIELD_DEC",
								"N",
								3,
								0
							})
						}), xDriver, false, xAlias);
					}
					else
					{
						DBUseArea(lNew, xDriver, axStruct);
						__Array createStruct = new __Array(new __Usual[0]);
						uint cntCount = LastRec();
						VODBGoTop();
						for (;;)
						{
							if (VODBEof())
							{
								break;
							}
							__Array aField = new __Array(new __Usual[0]);
							AAdd(aField, AllTrim((string)__FieldGet("field_name")));
							AAdd(aField, AllTrim((string)__FieldGet("field_type")));
							AAdd(aField, __FieldGet("field_len"));
							AAdd(aField, __FieldGet("field_dec"));
							AAdd(createStruct, aField);
							DBSkip(1, false);
						}
						VODBCloseArea();
						if ((bool)lNew)
						{
							VODBSetSelect(thisWorkarea);
						}
						long recCount = (long)ALen(createStruct);
						long n = 1L;
						while (n <= recCount)
						{
							if (createStruct.__GetElement((int)(n - 1L), 1) == "C" && createStruct.__GetElement((int)(n - 1L), 3) != 0)
							{
								createStruct.__SetElement(createStruct.__GetElement((int)(n - 1L), 2) + createStruct.__GetElement((int)(n - 1L), 3) * 256, (int)(n - 1L), 2);
								createStruct.__SetElement(0, (int)(n - 1L), 3);
							}
							n += 1L;
						}
						DBCreate(xFileName, createStruct, xDriver, lNew, xAlias);
					}
				}
				finally
				{
					Vulcan.Internal.CompilerServices.ExitBeginSequence();
				}
			}
			catch (Exception exception)
			{
				object wrapped = exception is RuntimeWrappedException ? ((RuntimeWrappedException)exception).WrappedException : exception;
				if (wrapped is VulcanWrappedException)
				{
					wrapped = ((VulcanWrappedException)wrapped).value;
				}
				else
				{
					if (!(wrapped is Error) && wrapped is Exception)
					{
						wrapped = Error._WrapRawException((Exception)wrapped);
					}
				}
				__Usual oError = new __Usual(wrapped);
				if (Used())
				{
					VODBCloseArea();
				}
				((Error)__Usual.ToObject(oError)).FuncSym = new __Symbol("_DBCREATE");
				Eval(cbErrorBlock, new __Usual[]
				{
					oError
				});
			}
			finally
			{
				__ErrorBlockNoWarning((Codeblock)cbErrorBlock);
			}
			return Used();
		}

		/// <summary>Process a Xbase++ string expression. <span class="obsolete">Obsolete.</span></summary>
		/// <param name="s">Specifies the Xbase++ string expression to be processed. Xbase++ string expressions are textual representations of _VO strings that can include string delimiters and various escape sequences.</param>
		[Obsolete("'StrEvaluate()' is not supported", true)]
		public static string StrEvaluate(string s)
		{
			return s;
		}

		/// <summary>Find a class by its name, scanning all loaded modules in the current AppDomain.</summary>
		/// <param name="cName">the name of the class to find</param>
		/// <returns>a .Net Type object</returns>
		internal static Type __FindClass(string cName)
		{
			Type result = null;
			Monitor.Enter(TypeCacheInitFlag);
			try
			{
				if (TypeCacheInitFlag.State == 0)
				{
					TypeCacheInitFlag.State = 2;
					Functions.FindClassTypeCache = new Hashtable();
				}
				else
				{
					if (TypeCacheInitFlag.State == 2)
					{
						throw new StaticLocalInitException();
					}
				}
			}
			finally
			{
				TypeCacheInitFlag.State = 1;
				Monitor.Exit(TypeCacheInitFlag);
			}
			string cNameSpace = "";
			if (string.IsNullOrEmpty(cName))
			{
				return null;
			}
			cName = cName.ToUpperInvariant();
			if (Functions.FindClassTypeCache.ContainsKey(cName))
			{
				return (Type)Functions.FindClassTypeCache[cName];
			}
			Assembly[] assmArray = AppDomain.CurrentDomain.GetAssemblies();
			for (int i = 1; i <= assmArray.Length; i++)
			{
				Assembly x = assmArray[i - 1];
				if (x.IsDefined(typeof(VulcanClassLibraryAttribute), false))
				{
					result = x.GetType(cName, false, true);
					if (result != null)
					{
						break;
					}
					if (x.IsDefined(typeof(VulcanImplicitNamespaceAttribute), false))
					{
						VulcanImplicitNamespaceAttribute vulcanImplicitNamespaceAttribute = (VulcanImplicitNamespaceAttribute)x.GetCustomAttributes(typeof(VulcanImplicitNamespaceAttribute), false)[0];
						cNameSpace = vulcanImplicitNamespaceAttribute.Namespace + "." + cName;
						result = x.GetType(cNameSpace, false, true);
						if (result != null)
						{
							break;
						}
					}
				}
			}
			if (result != null)
			{
				Functions.FindClassTypeCache[result.Name.ToUpperInvariant()] = result;
				if (string.Compare(result.Name, result.FullName, StringComparison.OrdinalIgnoreCase) != 0)
				{
					Functions.FindClassTypeCache[result.FullName.ToUpperInvariant()] = result;
				}
			}
			return result;
		}

		/// <exclude />
		[DebuggerStepThrough]
		public static void __pushWorkarea(__Usual alias)
		{
			uint index = Select(alias);
			if (index != 0u)
			{
				Runtime.State.PushCurrentWorkarea(index);
				return;
			}
			throw Error.VODBError(EG_ARG, (uint)Vulcan.Runtime.SubCodes.EDB_BADALIAS, new __Array(new __Usual[]
			{
				alias
			}));
		}

		/// <summary>Creates a locale identifier (LCID) from a language identifier and sort identifier.</summary>
		public static uint MAKELCID(ushort lgid, ushort srtid)
		{
			return (uint)srtid << 16 | lgid;
		}

		/// <summary>Loads a .Net assembly that was compiled with Vulcan.NET 4.3 or later</summary>
		/// <returns>a Reflection object for the assembly designated by 'path'</returns>
		public static Assembly VulcanLoadLibrary(string libPath)
		{
			Assembly assembly = Assembly.LoadFrom(libPath);
			object[] customAttributes = assembly.GetCustomAttributes(typeof(VulcanCompilerVersionAttribute), false);
			if (customAttributes.Length == 0)
			{
				throw new ArgumentException(SR.GetString("NotAVulcanLib", new object[]
				{
					libPath
				}));
			}
			assembly.GetModules()[0].GetMethod("RunInitProcs").Invoke(null, null);
			return assembly;
		}

		/// <summary>Returns the type code of u as a Numeric value.</summary>
		/// <param name="u">The value of which to return the type code for.</param>
		public static uint UsualType(__Usual u)
		{
			return (uint)u.UsualType;
		}

		internal static RDDBase GetCurrentWorkarea(string sFuncName)
		{
			RDDBase result = RDDBase.CurrentWorkarea;
			if (result == null)
			{
				SetErrorInfo(sFuncName);
			}
			return result;
		}

		/// <summary>Determine if dBASE locking functions pass or fail when a file or record is already locked.</summary>
		[Obsolete("'DynLock()' is not supported and has no effect")]
		public static void DynLock()
		{
		}

		/// <summary>Deletes a subkey and any child subkeys recursively.</summary>
		/// <param name="cSubKey">The cSubKey paremeter specifies the key to delete. This parameter is not case-sensitive.</param>
		public static bool DeleteRTRegKey(string cSubKey)
		{
			RegistryKey pKey = null;
			try
			{
				pKey = Registry.LocalMachine.OpenSubKey("Software\\ComputerAssociates\\CA-Visual Objects Applications", true);
				if (pKey != null)
				{
					pKey.DeleteSubKeyTree(cSubKey);
				}
			}
			catch
			{
			}
			finally
			{
				if (pKey != null)
					pKey.Close();
			}
			try
			{
				pKey = Registry.CurrentUser.OpenSubKey("Software\\ComputerAssociates\\CA-Visual Objects Applications", true);
				if (pKey != null)
				{
					pKey.DeleteSubKeyTree(cSubKey);
				}
			}
			catch
			{
			}
			finally
			{
				if (pKey != null)
					pKey.Close();
			}
			return pKey != null;
		}

		/// <exclude />
		public unsafe static void* FCreate(string cFile)
		{
			return Functions.FCreate(cFile, 0u);
		}

		/// <exclude />
		public unsafe static void* FCreate(string cFile, uint dwAttributes)
		{
			VulcanFileMode mode = new VulcanFileMode(4096u, dwAttributes);
			return Functions.OpenFileHandle(cFile, mode);
		}

		/// <exclude />
		public unsafe static void* FCreate(string cFile, int dwAttributes)
		{
			VulcanFileMode mode = new VulcanFileMode(4096u, (uint)dwAttributes);
			return Functions.OpenFileHandle(cFile, mode);
		}

		/// <exclude />
		public unsafe static void* FCreate(string cFile, __Usual uAttributes)
		{
			VulcanFileMode mode = new VulcanFileMode(4096u, Functions.GetFAttr(uAttributes));
			return Functions.OpenFileHandle(cFile, mode);
		}

		/// <exclude />
		internal static __VODate ParseDateWithPicture(string cValue, string cSayPicture, bool lNullable)
		{
			string cDatePict = "";
			string cDate = "";
			string cDateFormat = "";
			string sDate = "";
			cDate = AllTrim(cValue);
			if (Functions.SubStr(cSayPicture, 1, 1) == "@")
			{
				int i = (int)Functions.At(" ", cSayPicture) - 2;
				if (i < 0)
				{
					i = (int)Functions.Len(cSayPicture) - 1;
				}
				cDatePict = Upper(Functions.SubStr(cSayPicture, 2, i));
			}
			__VODate result;
			if (Functions.InStr("E", cDatePict))
			{
				cDateFormat = GetDateFormat();
				if (SetCentury())
				{
					SetDateFormat("dd/mm/yyyy");
				}
				else
				{
					SetDateFormat("dd/mm/yy");
				}
				sDate = DToS(CToD(cDate));
				SetDateFormat(cDateFormat);
				result = SToD(sDate);
			}
			else
			{
				result = CToD(cDate);
			}
			if (Empty(result) && lNullable)
			{
				result = new __VODate(0L);
			}
			return result;
		}

		/// <summary>Return the arccotangent of a number.</summary>
		/// <remarks>This is an internal library function that is used to return an  arccotangent.</remarks>
		public static double ACot(double n)
		{
			return 2.0 * ATan(1.0) - ATan(n);
		}

		/// <summary>Implements the VO string compare. (null-safe and taking Exact-setting into account)</summary>
		public static bool __StringEquals(string l, string r)
		{
			if (Runtime.State.Exact)
			{
				return l == r;
			}
			if (l != null && r != null)
			{
				int nRightLen = r.Length;
				if (nRightLen == 0)
				{
					return true;
				}
				else if (nRightLen <= l.Length)
				{
					// use Ordinal instead of InvariantCulture as IC doesn't consider character '\0' !!!
					return string.Compare(l, 0, r, 0, nRightLen, StringComparison.Ordinal) == 0;
				}
			}
			else
			{
				if (l == null && r == null)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>Retrieves the inheritance tree for the class specified in cClassName</summary>
		/// <param name="cClassName">Class name</param>
		public static __Array ClassTreeClass(string cClassName)
		{
			Type type = __FindClass(cClassName);
			if (type == null)
			{
				throw Error.VOError(27u, "ClassTreeClass", "cClassName", 1u, new __Array(new __Usual[]
				{
					cClassName
				}));
			}
			return GetTypeHierarchy(type);
		}

		/// <summary>Evaluates a file mask for a file name, including file path, and/or file name</summary>
		/// <param name="cFileSpec">Specifies a filename to be evaluated as a file mask.</param>
		public static string GetFMask(string cFileSpec)
		{
			if (InStr(Right(cFileSpec, 1u), Path.VolumeSeparatorChar.ToString() + Path.DirectorySeparatorChar.ToString()))
			{
				cFileSpec += "*.*";
			}
			return cFileSpec;
		}

		/// <summary>Return the key number of the current item being processed.</summary>
		/// <param name="xOrder">Specifies either the order name or number to determine the current item being processed.</param>
		/// <param name="cOrdBag">Specifies the name of an order bag that will have its key number evaluated.</param>
		[ClipperCallingConvention("xOrder", "cOrdBag")]
		public static uint OrdKeyNo(params __Usual[] a)
		{
			__Usual xOrder = default(__Usual);
			__Usual cOrdBag = default(__Usual);
			if (a != null && a.Length > 0)
			{
				xOrder = a[0];
				if (a.Length > 1)
				{
					cOrdBag = a[1];
				}
			}
			return (uint)DBOrderInfo((int)Vulcan.RDD.DBOrderInfo.DBOI_POSITION, cOrdBag, xOrder, __Usual._NIL);
		}

		/// <summary>Turn off relations</summary>
		public static bool DBClearRelation()
		{
			return VODBClearRelation();
		}

		/// <exclude />
		[CLSCompliant(false)]
		public unsafe static ushort MemFree(void* p)
		{
			ushort result;
			MemBlockStart* mb = null;
			try
			{
				result = 65535;
				if (Functions.GetMemBlockStart(p, ref mb))
				{
					Functions.LastErrorCode -= mb->dwSize;
					Marshal.FreeHGlobal((IntPtr)((void*)mb));
					result = 0;
				}
			}
			catch
			{
				result = 65535;
			}
			return result;
		}

		/// <summary>Set the date format</summary>
		/// <param name="newFormat">The new date format.</param>
		/// <returns>TRUE if successful, else FALSE</returns>
		public static bool SetDateFormat(string newFormat)
		{
			bool result = false;
			if (!string.IsNullOrEmpty(newFormat))
			{
				newFormat = newFormat.ToUpperInvariant();
				int indMonth = newFormat.IndexOf("MM", StringComparison.Ordinal);
				int indDay = newFormat.IndexOf("DD", StringComparison.Ordinal);
				int indYear = newFormat.IndexOf("YY", StringComparison.Ordinal);
				if (indMonth > -1 && (indDay > -1 && indYear > -1))
				{
					result = true;
					Runtime.State.DateFormat = newFormat;
				}
			}
			return result;
		}

		/// <summary>Checks whether an object has an instance or non-instance property of field.</summary>
		/// <param name="o">The object to check</param>
		/// <param name="cName">The name of the property or field to check</param>
		/// <param name="lGet">when True then make sure the property has a 'get;' accessor</param>
		/// <returns>0: not found; 1: found as instance field;2: found as non-instance field;3: found as property</returns>
		internal static uint GetMemberAccessKind(object o, string cName, bool lGet)
		{
			if (o == null)
			{
				return 0u;
			}
			Type type = o.GetType();
			FieldInfo fld = type.GetField(cName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.IgnoreCase);
			if (fld != null)
			{
				if (fld.IsPublic)
				{
					return 2u;
				}
				if (fld.IsFamily && fld.IsDefined(typeof(IsVOInstanceAttribute), false))
				{
					return 1u;
				}
			}
			while (type != null)
			{
				PropertyInfo prop = type.GetProperty(cName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase);
				if (prop != null && ((lGet && prop.CanRead) || (!lGet && prop.CanWrite)))
				{
					return 3u;
				}
				type = type.BaseType;
			}
			return 0u;
		}

		/// <summary>Combine file attributes to form a numeric attribute value</summary>
		/// <param name="uxFileAttr">Specifies file attributes indicated by numeric values or string codes.</param>
		public static uint GetFAttr(__Usual uxFileAttr)
		{
			uint result = 0u;
			if (uxFileAttr.IsString)
			{
				string cFileAttr = ((string)uxFileAttr).ToUpperInvariant();
				if (InStr("A", cFileAttr))
				{
					result |= 32u;
				}
				if (InStr("C", cFileAttr))
				{
					result |= 2048u;
				}
				if (InStr("D", cFileAttr))
				{
					result |= 16u;
				}
				if (InStr("H", cFileAttr))
				{
					result |= 2u;
				}
				if (InStr("R", cFileAttr))
				{
					result |= 1u;
				}
				if (InStr("S", cFileAttr))
				{
					result |= 4u;
				}
				if (InStr("V", cFileAttr))
				{
					result |= 8u;
				}
			}
			else if (uxFileAttr.IsNumeric)
			{
				result = (uint)uxFileAttr;
			}
			else if (__Usual.__InexactNotEquals(uxFileAttr, __Usual._NIL))
			{
				throw Error.ArgumentError("GetFAttr", "uxFileAttr", 1u, new __Array(new __Usual[]
				{
					uxFileAttr
				}));
			}
			return result;
		}

		/// <summary>Assigns a value to a field as designated by the symbol xField.</summary>
		/// <param name="symField">Specifies the Symbol for the field name.</param>
		/// <param name="uValue">Specifies the value to replace the current value of field name.</param>
		public static __Usual FieldPutSym(__Symbol symField, __Usual uValue)
		{
			uint wField = FieldPosSym(symField);
			if (wField == 0u)
			{
				throw Error.VODBError(EG_ARG, (uint)Vulcan.Runtime.SubCodes.EDB_WRONGFIELDNAME, new __Array(new __Usual[]
				{
					symField
				}));
			}
			return FieldPut(wField, uValue);
		}

		/// <summary>Returns the number of times VO tries to reaquire a lock.</summary>
		public static uint LockTries()
		{
			return Runtime.State.LockRetries;
		}

		/// <summary>Sets the number of times VO tries to reaquire a lock.</summary>
		/// <param name="value">The number of times vulcan should try to reaquire the lock</param>
		public static uint LockTries(uint value)
		{
			uint lockRetries = Runtime.State.LockRetries;
			Runtime.State.LockRetries = value;
			return lockRetries;
		}

		/// <summary>Determine the character position of a byte sequence within another string.</summary>
		/// <param name="cSearch">Specifies a string whose last occurrence within the string specified in cTarget is to be found.</param>
		/// <param name="cTarget">Specifies the string to be searched over. The cTarget parameter is a bytewise string that must not contain embedded null bytes.</param>
		public static uint MBRat(string cSearch, string cTarget)
		{
			return RAt(cSearch, cTarget);
		}

		public static bool UnregisterAxit(object o)
		{
			GC.SuppressFinalize(o);
			return true;
		}

		/// <summary>Return current DBF filter condition</summary>
		public static string DBFilter()
		{
			return VODBFilter();
		}

		/// <summary>Determine the time delimiter.</summary>
		/// <remarks>GetTimeSep() determines the current time delimiter.<br />The default time delimiter is a : (colon). It is possible to change this default using SetTimeSep().<br />GetTimeSep() is typically used to implement customized time handling functions in which the character parameter used to delimit time values may need to vary.</remarks>
		public static uint GetTimeSep()
		{
			return Runtime.State.TimeSep;
		}

		/// <summary>Determines if the current record is marked as Deleted.</summary>
		/// <remarks>If an error occurs or if no table is currently opened in the current workarea, VODBDeleted() generates an error object and return FALSE (.F.).</remarks>
		public static bool VODBDeleted()
		{
			RDDBase wa = GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBDELETED");
			bool result = false;
			if (wa != null)
			{
				wa.Deleted(ref result);
			}
			return result;
		}

		/// <summary>Convert a number to a character string using specified length and number of decimal places.</summary>
		/// <param name="nNumber">Specifies the numeric value to convert.</param>
		/// <param name="nLength">Specifies the length of the returned string including the decimal point and the number of digits specified in nDecimals.</param>
		/// <param name="nDecimals">Specifies the number of decimal places in the returned string.</param>
		/// <returns>Returns a character string representation of nNumber including a dot (.) as decimal point and nDecimals number of digits.Format rules:</returns>
		/// <remarks>
		/// <para>Str3() converts numeric values to character strings. Str3() returns a character string, and raises a runtime error if the argument is not a number.</para>
		/// <para>nNumber is converted to a string utilizing a language independent internal format (this means that a '.' is also used as decimal mark even if SetDecimalSep() specifies a different setting). Additional processing is applied depending on nLength and nDecimals as follows:</para>
		/// <para>- If nLength is smaller than the number of required characters to represent the integral part, the str is expanded on the left side with blanks.- If nDecimals digits are specified, a decimal mark is added and nDecimals digits are included in the string representation of nNumber. If nDecimals is omitted, it's value defaults to 0, and fractional numbers are rounded.- If nLength is smaller than the number of characters required to represent the integral part, an equal number of asterisk (*) is put in place, no evaluation of decimals is done.</para>
		/// <para>The result is then returned to the caller.</para>
		/// </remarks>
		/// <seealso cref="M:VulcanRTFuncs.Functions.Str(Vulcan.__VOFloat)" />
		/// <seealso cref="M:VulcanRTFuncs.Functions.Str(Vulcan.__VOFloat,System.UInt32,System.UInt32)" />
		/// <seealso cref="M:VulcanRTFuncs.Functions.Str(System.String)" />
		public static string __Str3(__VOFloat nNumber, uint nLength, uint nDecimals)
		{
			string result = "";
			bool lSepChanged = false;
			uint sep = 0u;
			if (SetDecimalSep() != 46)
			{
				lSepChanged = true;
				sep = SetDecimalSep(46u);
			}
			result = Functions.Str3(nNumber, nLength, nDecimals);
			if (lSepChanged)
			{
				SetDecimalSep(sep);
			}
			return result;
		}

		[ClipperCallingConvention("aNames", "aTypes", "aLens", "aDecs")]
		public static uint AFields(params __Usual[] a)
		{
			__Usual aNames = default(__Usual);
			__Usual aTypes = default(__Usual);
			__Usual aLens = default(__Usual);
			__Usual aDecs = default(__Usual);
			if (a != null && a.Length > 0)
			{
				aNames = a[0];
				if (a.Length > 1)
				{
					aTypes = a[1];
					if (a.Length > 2)
					{
						aLens = a[2];
						if (a.Length > 3)
						{
							aDecs = a[3];
						}
					}
				}
			}
			bool fNames = false;
			bool fTypes = false;
			bool fLens = false;
			bool fDecs = false;
			__Array uStruct = DBStruct();
			if (Empty(uStruct))
			{
				return 0u;
			}
			uint nFldCnt = ALen(uStruct);
			if (UsualType(aNames) == 5u)
			{
				nFldCnt = (uint)Min((__Usual)nFldCnt, (__Usual)Len(aNames));
				fNames = true;
			}
			if (UsualType(aTypes) == 5u)
			{
				nFldCnt = (uint)Min((__Usual)nFldCnt, (__Usual)Len(aTypes));
				fTypes = true;
			}
			if (UsualType(aLens) == 5u)
			{
				nFldCnt = (uint)Min((__Usual)nFldCnt, (__Usual)Len(aLens));
				fLens = true;
			}
			if (UsualType(aDecs) == 5u)
			{
				nFldCnt = (uint)Min((__Usual)nFldCnt, (__Usual)Len(aDecs));
				fDecs = true;
			}
			uint n = 1u;
			while (n <= nFldCnt)
			{
				if (fNames)
				{
					((__Array)aNames).__SetElement(uStruct.__GetElement((int)(n - 1u), 0), (int)(n - 1u));
				}
				if (fTypes)
				{
					((__Array)aTypes).__SetElement(uStruct.__GetElement((int)(n - 1u), 1), (int)(n - 1u));
				}
				if (fLens)
				{
					((__Array)aLens).__SetElement(uStruct.__GetElement((int)(n - 1u), 2), (int)(n - 1u));
				}
				if (fDecs)
				{
					((__Array)aDecs).__SetElement(uStruct.__GetElement((int)(n - 1u), 3), (int)(n - 1u));
				}
				n += 1u;
			}
			return nFldCnt;
		}

		/// <summary>Create a custom index order.</summary>
		/// <remarks>DBCreateIndex() creates a custom index order.</remarks>
		[ClipperCallingConvention("cName", "cExpr", "cobExpr", "lUnique")]
		public static bool DBCreateIndex(params __Usual[] a)
		{
			__Usual cName = default(__Usual);
			__Usual cExpr = default(__Usual);
			__Usual cobExpr = default(__Usual);
			__Usual lUnique = default(__Usual);
			if (a != null && a.Length > 0)
			{
				cName = a[0];
				if (a.Length > 1)
				{
					cExpr = a[1];
					if (a.Length > 2)
					{
						cobExpr = a[2];
						if (a.Length > 3)
						{
							lUnique = a[3];
						}
					}
				}
			}
			return OrdCreate(cName, __Usual._NIL, cExpr, cobExpr, lUnique);
		}

		/// <summary>Extracts and returns a specified number of characters from a character expression, counting from the right</summary>
		public static string MBRight(string c, uint n)
		{
			return Right(c, n);
		}

		/// <exclude />
		internal static int FindPatternOffset(string cSearch, string cTarget, int uiLen, int nTargetOffset)
		{
			int i = 0;
			if (cSearch == "" || cTarget == "")
			{
				return 0;
			}
			uint nTries = (uint)Math.Max(0, uiLen - cSearch.Length + 1);
			bool hit;
			for (;;)
			{
				if (nTries == 0u)
				{
					hit = false;
					break;
				}
				if (cSearch[0] == cTarget[i + nTargetOffset])
				{
					hit = true;
					for (int j = 0; j < cSearch.Length; j++)
					{
						if (cSearch[j] != cTarget[i + j + nTargetOffset])
						{
							hit = false;
							break;
						}
					}
					if (hit)
					{
						break;
					}
				}
				i++;
				nTries -= 1u;
			}
			if (hit)
			{
				i++;
			}
			else
			{
				i = 0;
			}
			return i;
		}

		/// <summary>Checks if an object have a super class in his inheritance tree with a specified name</summary>
		/// <param name="oObject">The object to evaluate</param>
		/// <param name="cName">The name of the super class to look for</param>
		public static bool IsInstanceOf(object oObject, string cName)
		{
			if (string.IsNullOrEmpty(cName))
			{
				throw Error.NullArgumentError("IsInstanceOf", "cName", 2u);
			}
			bool result = false;
			if (oObject != null)
			{
				Type type = oObject.GetType();
				while (type != typeof(object))
				{
					if (string.Compare(type.Name, cName, StringComparison.OrdinalIgnoreCase) == 0)
					{
						result = true;
						break;
					}
					type = type.BaseType;
				}
			}
			return result;
		}

		/// <exclude />
		public unsafe static uint FRewind(void* pHandle)
		{
			return (uint)Functions.FSeek(pHandle, 0, FS_SET);
		}

		/// <summary>Rebuild all opened indexes</summary>
		public static bool VODBOrdListRebuild()
		{
			RDDBase wa = GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBORDLISTREBUILD");
			bool result = false;
			if (wa != null)
			{
				lock (wa)
				{
					result = wa.OrderListRebuild();
				}
			}
			return result;
		}

		/// <summary>Returns a new empty array.</summary>
		public static __Array ArrayBuild()
		{
			return new __Array(new __Usual[0]);
		}

		public unsafe static uint FWriteLine3(void* pHandle, string c, uint dwCount)
		{
			return Functions.FWriteLine(pHandle, c, dwCount);
		}

		/// <summary>Returns a unique table alias</summary>
		/// <remarks>__UniqueAlias() is based on the file name. The name is first converted to uppercase and has its extension removed. If a workarea is currently using that name, a conflict is indicated and the function attempts to use the first eight characters of the file name followed by "1". This continues by incrementing the number until a unique name is obtained.</remarks>
		/// <param name="cDbfName">Specifies a table name.</param>
		public static string __UniqueAlias(string cDbfName)
		{
			string cAlias = "";
			cAlias = Upper(Path.GetFileNameWithoutExtension(cDbfName));
			uint i = 1u;
			string cBase = Functions.SubStr(cAlias, 1, 8);
			uint uiRes = Select(cAlias);
			while (uiRes != 0u)
			{
				cAlias = cBase + AllTrim(Str((int)i));
				i += 1u;
				uiRes = Select(cAlias);
			}
			return cAlias;
		}

		/// <exclude />
		public static string _wait()
		{
			return Functions._wait(SR.GetString("WaitPrompt"));
		}

		/// <exclude />
		public static string _wait(string prompt)
		{
			const MessageBoxOptions TopMostOption = (MessageBoxOptions)0x40000;
			string result = "";
			Console.WriteLine();
			Console.Write(prompt);
			try
			{
				if (Console.IsInputRedirected)	// Mono answers an empty key here where .NET throws
					throw new InvalidOperationException();
				result = Console.ReadKey().KeyChar.ToString();
			}
			catch (InvalidOperationException)
			{
				MessageBox.Show(prompt + "\n" + "\n" + SR.GetString("WaitDialogText"), SR.GetString("WaitDialogTitle"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, TopMostOption);
				result = "";
			}
			return result;
		}

		/// <summary>Determine if a pszString in memory is empty.</summary>
		/// <remarks>EmptyPSZ() determines if the current pszString value is empty or not. It returns TRUE (.T.) if the pszString value is an empty string, FALSE (.F.) if it is not.<br />EmptyPSZ(p) is equivalent to PSZLen(p)==0.</remarks>
		/// <param name="p">Specifies the pszString variable to be evaluated.</param>
		public static bool EmptyPSZ(PszPointer p)
		{
			return p.IsEmpty;
		}

		public unsafe static uint FPuts(void* pHandle, string c)
		{
			return Functions.FWriteLine(pHandle, c);
		}

		public unsafe static uint FPuts(void* pHandle, string c, uint dwCount)
		{
			return Functions.FWriteLine(pHandle, c, dwCount);
		}

		/// <summary>Converts Xbase++ full-width characters in a string to the equivalent half-width characters. <span class="obsolete">Obsolete.</span></summary>
		/// <param name="s">Specifies the string expression to be processed.</param>
		[Obsolete("'ToHira()' is not supported", true)]
		public static string ToHira(string s)
		{
			return s;
		}

		/// <summary>Convert a pszString to a regular character string</summary>
		/// <remarks>Psz2String() takes a pszString function argument and returns a string. If p is NULL_PSZ or an empty string (""), the function returns NIL and raises a runtime error.</remarks>
		/// <param name="p">Specifies the pszString value to convert to a regular character string.</param>
		public static string Psz2String(PszPointer p)
		{
			return (string)p;
		}

		/// <summary>Read a specific number of characters from a binary file.</summary>
		/// <remarks>_VO does not impose an end-of-file (EOF) character, so reading an EOF character has no special meaning other than being treated as a regular character.</remarks>
		/// <param name="pHandle">Specifies the file handle of the file to read from.</param>
		/// <param name="dwCount">Specifies the number of characters to read into the return string.</param>
		/// <returns>Returns a string containing the characters read. The string can be empty (the default RDD behaves that way), or can contain fewer than nCount characters if the file pointer is close to the end of the file when FRead() executes. A NULL_STRING indicates that FRead() was unsuccessful.</returns>
		public unsafe static string FreadStr(void* pHandle, uint dwCount)
		{
			string result = "";
			Functions.ReadFileText(pHandle, ref result, dwCount, false);
			return result;
		}

		/// <exclude />
		public static void InitSettings()
		{
			// Initalize the Date, Decimal and time seperator to the settings in the
			// International tab of the Control Panel
			SetInternational("WINDOWS");
		}

		/// <summary>Returns the tangent of a numeric argument.</summary>
		/// <param name="n">Specifies the radians to be evaluated.</param>
		public static double Tan(double n)
		{
			return Math.Tan(n);
		}

		///<summary>Allocate a block of memory of up to 65535 bytes.
		/// THIS FUNCTION IS NO LONGER SUPPORTED
		/// You must use MemAlloc() ans MemFree() instead</summary>
		/// <param name="n">Specifies the number of bytes to allocate.</param>
		[Obsolete("'Buffer()' is not supported, use MemAlloc() and MemFree() instead", true)]
		public static string Buffer(uint n)
		{
			return null;
		}

		/// <summary>Return the month portion of a date value.</summary>
		public static uint Month(__VODate d)
		{
			return (uint)d.Month;
		}

		/// <summary>Set the behavior of the string equals comparison</summary>
		/// <remarks>Full equal comparisons use every character in the specified strings in the comparison. In normal equal comparisons, the comparison ends for While evaluation if the second string is finished, meaning every character in the right operand matched the left operand.</remarks>
		/// <param name="l">TRUE (.T.) specifies a full equal (==) comparison of strings;FALSE (.F.) specifies a normal equal (=) comparison of strings.</param>
		public static bool SetExact(bool l)
		{
			bool result = Runtime.State.Exact;
			Runtime.State.Exact = l;
			return result;
		}

		/// <summary>Return the current SetExact setting.</summary>
		/// <remarks>Full equal comparisons use every character in the specified strings in the comparison. In normal equal comparisons, the comparison ends for While evaluation if the second string is finished, meaning every character in the right operand matched the left operand.</remarks>
		public static bool SetExact()
		{
			return Runtime.State.Exact;
		}

		/// <summary>Set the current RDD codepage</summary>
		public static uint SetRddCodePage(uint d)
		{
			uint rddCodePage = Runtime.State.RddCodePage;
			Runtime.State.RddCodePage = d;
			return rddCodePage;
		}

		/// <summary>Gets the current RDD code page</summary>
		public static uint SetRddCodePage()
		{
			return Runtime.State.RddCodePage;
		}

		/// <summary>Find a type by name</summary>
		/// <param name="cRDDName"></param>
		internal static Type GetRddType(string cRDDName)
		{
			Type type = null;
			Runtime.RegisteredRDD rdd = Runtime.RegisteredRDD.Find(cRDDName);
			if (rdd != null)
			{
				rdd.Load();
				type = rdd.RddType;
			}
			if (type == null)
			{
				Assembly[] assmArray = AppDomain.CurrentDomain.GetAssemblies();
				for (int i = 1; i <= assmArray.Length; i++)
				{
					type = assmArray[i - 1].GetType(cRDDName, false, true);
					if (type != null)
					{
						break;
					}
				}
			}
			return type;
		}

		/// <summary>Create a new multi-dimensional array.</summary>
		/// <remarks>ArrayNew() creates dimensioned arrays with up to four dimensions</remarks>
		/// <param name="wElementList">One or more NUMERIC value/s specifying the element number for each dimension.<br />The number of parameters specifies the dimensionality of the array.</param>
		/// <returns>A multi-dimensioned array.</returns>
		[ClipperCallingConvention()]
		public static __Array ArrayNew(params __Usual[] a)
		{
			int nParams = (a != null) ? a.GetUpperBound(0) + 1 : 0;
			if (nParams == 0)
			{
				return new __Array(new __Usual[0]);
			}
			int[] dims = new int[nParams];
			for (int i = 1; i <= nParams; i++)
			{
				__Usual uDim = Functions.__GetFParam__((uint)i, a);
				if (!IsNumeric(uDim))
				{
					throw Error.ArgumentError("VULCANRTFUNCS.FUNCTIONS:ARRAYNEW", "wElementList", (uint)i, new __Array(new __Usual[]
					{
						uDim
					}));
				}
				dims[i - 1] = (int)uDim;
			}
			return __Array.__ArrayNew(dims);
		}
	}
}
