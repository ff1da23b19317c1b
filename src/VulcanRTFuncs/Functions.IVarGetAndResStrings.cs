/*
 * Runtime helper routines grouped in one partial class, mostly standalone. The largest reads a
 * named field or readable property of any object by reflection. When a getter is built as emitted
 * IL, it is cached per type and name in a lazily created shared table. The workarea routines share
 * a pattern: fetch the current area, return false if there is none, and otherwise fill an info
 * object and call the area, some of them under a lock on it. The rest are thin wrappers over
 * shared runtime settings, Win32 resource and registry access, string comparison under the exact
 * setting and collation, and small formatting and parsing helpers.
 */
using System;
using System.Text;
using System.Threading;
using System.Reflection;
using System.Reflection.Emit;
using System.Windows.Forms;
using System.Collections;
using System.Diagnostics;

using Vulcan;
using Vulcan.Internal;
using Vulcan.RDD;

using System.Runtime.CompilerServices;
using VulcanRTFuncs;
using Runtime = Vulcan.Runtime;

namespace VulcanRTFuncs
{
	public sealed partial class Functions
	{

		/// <summary>
		/// Returns the value of field or readable property cName of oObject, wrapped in a __Usual
		/// together with its declared type. A field is tried first; only when none is found does
		/// the type chain get searched for a property. If neither is usable, the object's NoIVarGet
		/// is sent the upper-cased name as a symbol, and error 16 is thrown if that send also
		/// fails. isSelf widens the lookup to non-public members.
		/// </summary>
		static internal __Usual GetInstanceVariable(object oObject,string cName,bool isSelf)
		{
			// Lazy creation of the shared cache: State 0 means not yet built, 2 means being built
			// and 1 means done. The monitor is reentrant, so a nested call on the same thread
			// during creation sees 2 and throws. The finally block sets 1 even when creation
			// fails, so creation is attempted only once.
			Monitor.Enter(IVarCacheInitFlag);
			try
			{
				if ((IVarCacheInitFlag.State == 0))
				{
					IVarCacheInitFlag.State = 2;
					IVarCache = new Hashtable(100);
				}
				else  if ((IVarCacheInitFlag.State == 2)) 
				{
					throw new StaticLocalInitException();
				}
			}
			finally
			{
				IVarCacheInitFlag.State = 1;
				Monitor.Exit(IVarCacheInitFlag);
			}
			System.Type ot = oObject.GetType();
			// Getters are cached and emitted only on this path; self access and the other state
			// always go through plain reflection below.
			bool lUseDelegates = IsDisabled && !isSelf;
			Hashtable typeGetters = null;
			__IVarGetInfo __ivgi;
			__Usual result = default;
			switch (lUseDelegates)
			{
				case true :
				{
					if (IVarCache.ContainsKey(ot))
					{
						typeGetters = ((Hashtable)(IVarCache[ot]));
						if (typeGetters.ContainsKey(cName))
						{
							__ivgi = ((__IVarGetInfo)(typeGetters[cName]));
							// A cached entry is invoked directly with its stored return type. This
							// skips the field and property lookups entirely.
							if ((__ivgi.oDelegate != null)) return __ivgi.oDelegate(oObject, __ivgi.oRetType);
							else  if (LateBoundSend(oObject, "NoIVarGet", new __Usual[]{(__Usual)(__Symbol)cName.ToUpperInvariant()}, ref result)) return result;
								else  throw Vulcan.Error.VOError(
									16
										,
									(isSelf ? "IVarGetSelf" : "IVarGet")
										,
									"cName"
										,
									2
										,
									new __Array(new __Usual[]{(__Usual)cName}))
									; 
						}
					}
					else
					{
						// This type's getter table is created when the type is first seen. Add
						// throws if another thread registered the same type first; the exception
						// is swallowed, and the getter added below then lands in this local table
						// rather than the shared one.
						typeGetters = new Hashtable(10);
						try
						{
							lock (IVarCache) IVarCache.Add(ot,typeGetters);
						}
						catch
						{
						}
					}
					break;
				}

				case false :
				{
					break;
				}

			}
			// Field names match case-insensitively. Non-public fields are visible only for self
			// access.
			FieldInfo ofi = ot.GetField(cName, BindingFlags.IgnoreCase|BindingFlags.Public|BindingFlags.Instance|(isSelf ? BindingFlags.NonPublic : BindingFlags.Default));
			PropertyInfo opi = null;
			MethodInfo omi = (MethodInfo)null;
			switch ((ofi != null))
			{
				case true :
				{
					// A field found by reflection must still pass IsVoInstanceField, or the same
					// error 16 as an unknown name is thrown.
					switch ((!IsVoInstanceField(ofi, isSelf)))
					{
						case true :
						{
							throw Vulcan.Error.VOError(
								16
									,
								(isSelf ? "IVarGetSelf" : "IVarGet")
									,
								"cName"
									,
								2
									,
								new __Array(new __Usual[]{(__Usual)cName}))
								; 
						}

						case false :
						{
							break;
						}

					}
					// Pointer fields cannot be boxed into an object, so they always take the
					// reflection branch.
					switch ((lUseDelegates && !ofi.FieldType.IsPointer))
					{
						case true :
						{
							__ivgi = new __IVarGetInfo();
							__ivgi.oRetType = ofi.FieldType;
							ConstructorInfo oUsualPartial = typeof(__Usual).GetConstructor(new System.Type[]{typeof(object),typeof(System.Type)});
							// A dynamic method tied to a module can reach that module's non-public
							// members. A non-public type therefore hosts its getter in its own
							// module, and a public type hosts it in the module of __Usual.
							DynamicMethod oM = new DynamicMethod(@"__LateBoundIVarGet_" + ot.Name + @":" + cName, typeof(__Usual), new System.Type[]{typeof(object),typeof(System.Type)}, (!ot.IsNotPublic) ? typeof(__Usual).Module : ot.Module);
							ILGenerator oIL = oM.GetILGenerator();
							// The emitted body is ldarg.0, ldfld and ret when the field is already
							// a __Usual. Other fields are boxed if they are value types, and the
							// Type argument is pushed so the (object, Type) constructor of __Usual
							// wraps them.
							oIL.Emit(OpCodes.Ldarg_0);
							oIL.Emit(OpCodes.Ldfld, ofi);
							switch ((!(ofi.FieldType == typeof(__Usual))))
							{
								case true :
								{
									if (ofi.FieldType.IsPointer) __ivgi.oRetType = typeof(void*);
									else  if (ofi.FieldType.IsValueType) oIL.Emit(OpCodes.Box, ofi.FieldType);
									oIL.Emit(OpCodes.Ldarg_1);
									oIL.Emit(OpCodes.Newobj, oUsualPartial);
									break;
								}

							}
							oIL.Emit(OpCodes.Ret);
							__ivgi.oDelegate = ((__IVarGetDelegate)(oM.CreateDelegate(typeof(__IVarGetDelegate))));
							try
							{
								// If another thread cached the same name first, Add throws and is
								// ignored; the value is still read through this call's delegate.
								lock (typeGetters) typeGetters.Add(cName,__ivgi);
							}
							catch
							{
							}
							result = __ivgi.oDelegate(oObject, __ivgi.oRetType);
							break;
						}

						case false :
						{
							// The uncached path is slower but produces the same wrapped value as
							// the delegate.
							result = new __Usual(ofi.GetValue(oObject),ofi.FieldType);
							break;
						}

					}
					break;
				}

				case false :
				{
					// DeclaredOnly limits each lookup to one type, so the loop climbs BaseType by
					// hand and stops at the first readable parameterless property. Afterwards ot
					// is the declaring type, and the emitted method below is named after it.
					while (ot != null)
					{
						opi = ot.GetProperty(cName, BindingFlags.IgnoreCase|BindingFlags.Public|BindingFlags.Instance|BindingFlags.DeclaredOnly|(isSelf ? BindingFlags.NonPublic : BindingFlags.Default), null, null, System.Type.EmptyTypes, null);
						if ((opi == null) || !opi.CanRead)
						{
							ot = ot.BaseType;
							opi = null;
						}
						else
						{
							break;
						}
					}
					switch ((opi != null))
					{
						case true :
						{
							// Passing true returns the getter even when it is non-public; the
							// visibility check follows separately.
							omi = opi.GetGetMethod(true);
							break;
						}

						case false :
						{
							break;
						}

					}
					switch (((opi == null) || !opi.CanRead))
					{
						case true :
						{
							switch (!LateBoundSend(oObject, "NoIVarGet", new __Usual[]{(__Usual)(__Symbol)cName.ToUpperInvariant()}, ref result))
							{
								case true :
								{
									throw Vulcan.Error.VOError(
										16
											,
										(isSelf ? "IVarGetSelf" : "IVarGet")
											,
										"cName"
											,
										2
											,
										new __Array(new __Usual[]{(__Usual)cName}))
										; 
								}

								case false :
								{
									break;
								}

							}
							break;
						}

						case false :
						{
							// A non-public getter is allowed only for self access; any other
							// access gets error 16.
							switch ((omi.IsPublic || isSelf))
							{
								case true :
								{
									break;
								}

								case false :
								{
									throw Vulcan.Error.VOError(
										16
											,
										(isSelf ? "IVarGetSelf" : "IVarGet")
											,
										"cName"
											,
										2
											,
										new __Array(new __Usual[]{(__Usual)cName}))
										; 
								}

							}
							switch ((lUseDelegates && !omi.ReturnType.IsPointer))
							{
								case true :
								{
									__ivgi = new __IVarGetInfo();
									__ivgi.oRetType = omi.ReturnType;
									ConstructorInfo oUsualPartial2 = typeof(__Usual).GetConstructor(new System.Type[]{typeof(object),typeof(System.Type)});
									DynamicMethod oM2 = new DynamicMethod(@"__LateBoundAccess_" + ot.Name + @":" + cName, typeof(__Usual), new System.Type[]{typeof(object),typeof(System.Type)}, (!ot.IsNotPublic) ? typeof(__Usual).Module : ot.Module);
									ILGenerator oIL2 = oM2.GetILGenerator();
									oIL2.Emit(OpCodes.Ldarg_0);
									// The getter is invoked with call rather than callvirt. It is
									// bound to the accessor found on the declaring type.
									oIL2.Emit(OpCodes.Call, omi);
									switch ((!(omi.ReturnType == typeof(__Usual))))
									{
										case true :
										{
											if (omi.ReturnType.IsValueType) oIL2.Emit(OpCodes.Box, omi.ReturnType);
											oIL2.Emit(OpCodes.Ldarg_1);
											oIL2.Emit(OpCodes.Newobj, oUsualPartial2);
											break;
										}

									}
									oIL2.Emit(OpCodes.Ret);
									__ivgi.oDelegate = ((__IVarGetDelegate)(oM2.CreateDelegate(typeof(__IVarGetDelegate))));
									try
									{
										lock (typeGetters) typeGetters.Add(cName,__ivgi);
									}
									catch
									{
									}
									result = __ivgi.oDelegate(oObject, __ivgi.oRetType);
									break;
								}

								case false :
								{
									result = new __Usual(opi.GetValue(oObject,null),opi.PropertyType);
									break;
								}

							}
							break;
						}

					}
					break;
				}

			}
			return result;
		}

		/// <summary>
		/// Stores the new setting and returns the previous one.
		/// </summary>
		public static bool SetDigitFixed(bool l)
		{
			bool bRet = Runtime.State.DigitFixed;
			Runtime.State.DigitFixed = l;
			return bRet;
		}

		public static bool SetDigitFixed()
		{
			return Runtime.State.DigitFixed;
		}

		[CLSCompliant(false)]
		public static unsafe int* MemLong(void* ptrBuff,int i,uint dwCount)
		{
			// Reuses MemInt unchanged for 32-bit values.
			return MemInt(ptrBuff,i,dwCount);
		}

		/// <summary>
		/// Widens each of the len bytes at p to one char, with no code page decoding. For example,
		/// bytes 0x41 0x42 give "AB". The caller must ensure p holds at least len bytes.
		/// </summary>
		internal static unsafe string PointerToString(byte* p, int len)
		{
			var va = new StringBuilder(len);
			
			for (int i = 1; i <= len; i++)
				va.Append((char)p[i-1]);
				
			return va.ToString();
		}

		public static bool VODBSetFound(bool lFound)
		{
			RDDBase rdd = GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBSETFOUND");
			// With no current workarea the result is false.
			return (rdd != null?rdd.SetFound(lFound) : (bool)default);
		}

		public static PszPointer StrLong(int nNumber,uint nLength,uint nDecimals)
		{
			return StrInt(nNumber,nLength,nDecimals);
		}

		/// <summary>
		/// Runs an order-info query on the current area. retval is both input and output: its value
		/// goes in as itmResult, and the driver's result comes back in it. An empty or null bag
		/// name leaves sBagName unset.
		/// </summary>
		public static bool VODBOrderInfo(uint nOrdinal,string cBagName,__Usual uOrder,ref __Usual retval)
		{
			RDDBase rdd = GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBORDERINFO");
			bool lResult = default;
			switch ((rdd != null))
			{
				case true :
				{
					DBORDERINFO oInfo = new DBORDERINFO();
					oInfo.itmResult = __Usual.ToObject(retval);
					oInfo.itmOrder = __Usual.ToObject(uOrder);
					switch (!String.IsNullOrEmpty(cBagName))
					{
						case true :
						{
							oInfo.sBagName = cBagName;
							break;
						}

					}
					// The call and the read-back of itmResult are kept under one lock on the area.
					// This keeps other threads' order calls from interleaving between them.
					Monitor.Enter(rdd);
					try
					{
						lResult = rdd.OrderInfo(((DBOrderInfo)nOrdinal),oInfo);
						retval = __Usual.op_Implicit(oInfo.itmResult);
					}
					finally
					{
						Monitor.Exit(rdd);
					}
					// For ordinal 24, numeric results are passed through a fixed table: 9→1, 14→3,
					// 16→2, 3→8, 18→7, 99998→9 and 99999→5. Any other number is returned
					// unchanged.
					switch ((nOrdinal == 24))
					{
						case true :
						{
							switch (IsNumeric(retval))
							{
								case true :
								{
									switch ((int)(retval))
									{
										case 9 :
										{
											retval = (__Usual)(1);
											break;
										}

										case 14 :
										{
											retval = (__Usual)(3);
											break;
										}

										case 16 :
										{
											retval = (__Usual)(2);
											break;
										}

										case 3 :
										{
											retval = (__Usual)(8);
											break;
										}

										case 18 :
										{
											retval = (__Usual)(7);
											break;
										}

										case 99998 :
										{
											retval = (__Usual)(9);
											break;
										}

										case 99999 :
										{
											retval = (__Usual)(5);
											break;
										}

									}
									break;
								}

							}
							break;
						}

					}
					break;
				}

			}
			return lResult;
		}

		public static bool VODBCloseArea()
		{
			uint nSelect = CheckWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBCLOSEAREA");
			// CheckWorkarea yields 0 when no area is selected, and then nothing is closed.
			return (nSelect != 0?RDDBase.CloseArea(nSelect) : (bool)default);
		}

		/// <summary>
		/// Appends one record to the destination area in jList. Field i of that record (zero-based)
		/// is filled from the source area and position in jfldInfo[i]. Copying stops at the first
		/// failed read or write, and the status of the last step is returned. With a count of 0,
		/// the append result alone is returned.
		/// </summary>
		public static bool VODBJoinAppend(uint nSelect,_JOINLIST jList)
		{
			object oTemp = default;
			bool lRetVal = default;
			uint uiFieldCount = jList.uiCount;
			uint nDestSel = jList.uiDestSel;
			RDDBase oDest = RDDBase.GetArea(nDestSel);
			uint uiSource;
			switch ((oDest == null))
			{
				case true :
				{
					// A missing destination records error info and returns false.
					SetErrorInfo("VULCANRTFUNCS.FUNCTIONS:VODBJOINAPPEND");
					break;
				}

				case false :
				{
					if (!(lRetVal = oDest.Append(true)))
						break;
					uiSource = 1;
					while (uiSource <= uiFieldCount)
					{
						RDDBase oSrc = RDDBase.GetArea(jList.jfldInfo[uiSource-1].uiSrcSel);
						lRetVal = oSrc.GetValue(jList.jfldInfo[uiSource-1].uiSrcPos,ref oTemp);
						switch (lRetVal)
						{
							case true :
							{
								lRetVal = oDest.PutValue(uiSource - 1,oTemp);
								break;
							}

						}
						if (!lRetVal)
						{
							break;
						}
						uiSource++;
					}
					break;
				}

			}
			return lRetVal;
		}

		/// <summary>
		/// Loads string resource nStringID from a module, falling back to cDefault, which becomes
		/// "" when it is not a string. The fallback is returned for fewer than two arguments, a
		/// non-numeric ID, or an ID of 0.
		/// </summary>
		[Vulcan.Internal.ClipperCallingConvention(new string[] {"cDefault", "nStringID", "xModule"})]
		[CFUnavailable()]
		public static unsafe string LoadResString(params __Usual[] a)
		{
			__Usual cDefault = default;
			__Usual nStringID = default;
			__Usual xModule = default;
			if(a != null && a.Length > 0)
			{
				cDefault = a[0];
				if(a.Length > 1)
				{
					nStringID = a[1];
					if(a.Length > 2)
						xModule = a[2];
				}
			}
			string cRetStr = "";
			switch (IsString(cDefault))
			{
				case true :
				{
					cRetStr = (string)(cDefault);
					break;
				}

			}
			switch (((a != null ? a.Length : 0) < 2))
			{
				case true :
				{
					return cRetStr;
				}

			}
			uint uiStringId = 0;
			switch (IsNumeric(nStringID))
			{
				case true :
				{
					uiStringId = ((uint)(nStringID));
					switch ((uiStringId == 0))
					{
						case true :
						{
							return cRetStr;
						}

					}
					break;
				}

				case false :
				{
					return cRetStr;
				}

			}
			void* hModule = null;
			// A pointer argument is used as the module handle as is. A string is resolved by
			// GetModuleHandleW, and any other value gives 0. Without a third argument,
			// GetModuleHandleW(null) supplies the handle of the process's executable.
			switch (((a != null ? a.Length : 0) > 2))
			{
				case true :
				{
					switch (IsPtr(xModule))
					{
						case true :
						{
							hModule = (void*)xModule;
							break;
						}

						case false :
						{
							switch (IsString(xModule))
							{
								case true :
								{
									hModule = (void*)GetModuleHandleW((string)xModule);
									break;
								}

								case false :
								{
									hModule = (void*)0;
									break;
								}

							}
							break;
						}

					}
					break;
				}

				case false :
				{
					hModule = (void*)GetModuleHandleW(null);
					break;
				}

			}
			// Only a positive handle is tried. The default survives when LoadStringW copies no
			// characters.
			switch ((((IntPtr)hModule).ToInt64() > 0))
			{
				case true :
				{
					StringBuilder s = new StringBuilder(1024);
					switch ((LoadStringW((IntPtr)hModule,uiStringId,s,s.Capacity + 1) > 0))
					{
						case true :
						{
							cRetStr = s.ToString();
							break;
						}

					}
					break;
				}

			}
			return cRetStr;
		}

		/// <summary>
		/// Reads a string value under a fixed application key, first in HKEY_CURRENT_USER, then in
		/// HKEY_LOCAL_MACHINE. cSubKey, when given, is appended as a child key. A value missing
		/// from both yields "".
		/// </summary>
		static public string QueryRTRegString(string cSubKey,string cKeyName)
		{
			string cKeyValue = "";
			cKeyValue = @"HKEY_CURRENT_USER\Software\ComputerAssociates\CA-Visual Objects Applications";
			switch (!String.IsNullOrEmpty(cSubKey))
			{
				case true :
				{
					cKeyValue += @"\" + cSubKey;
					break;
				}

			}
			// Registry.GetValue gives null both for a missing key and, with the null default
			// passed here, for a missing name. Either case triggers the machine-wide lookup.
			object oObj = Microsoft.Win32.Registry.GetValue(cKeyValue,cKeyName,null);
			switch ((oObj == null))
			{
				case true :
				{
					cKeyValue = @"HKEY_LOCAL_MACHINE\Software\ComputerAssociates\CA-Visual Objects Applications";
					switch (!String.IsNullOrEmpty(cSubKey))
					{
						case true :
						{
							cKeyValue += @"\" + cSubKey;
							break;
						}

					}
					// Errors from the machine-wide read, such as denied access, are swallowed and
					// treated as not found.
					try
					{
						oObj = Microsoft.Win32.Registry.GetValue(cKeyValue,cKeyName,null);
					}
					catch
					{
					}

					switch ((oObj == null))
					{
						case true :
						{
							oObj = "";
							break;
						}

					}
					break;
				}

			}
			return Convert.ToString(oObj);
		}

		/// <summary>
		/// Truncates toward zero. Positive floats are floored and negative ones ceiled, so 2.7→2
		/// and -2.7→-2. Zero gives the integer 0, and integers pass through unchanged. Any
		/// non-numeric argument throws an argument error.
		/// </summary>
		public static __Usual Integer(__Usual nValue)
		{
			__Usual uRetVal = default;
			switch (nValue.IsInteger)
			{
				case true :
				{
					uRetVal = nValue;
					break;
				}

				case false :
				{
					switch (nValue.IsFloat)
					{
						case true :
						{
							double rValue = (double)(nValue);
							switch ((__VOFloat)rValue > new __VOFloat(0d,0,1))
							{
								case true :
								{
									uRetVal = Floor(nValue);
									break;
								}

								case false :
								{
									switch ((__VOFloat)rValue < new __VOFloat(0d,0,1))
									{
										case true :
										{
											uRetVal = Ceil(nValue);
											break;
										}

										case false :
										{
											uRetVal = (__Usual)(0);
											break;
										}

									}
									break;
								}

							}
							break;
						}

						case false :
						{
							throw Vulcan.Error.ArgumentError(
								"VULCANRTFUNCS.FUNCTIONS:INTEGER"
									,
								"nValue"
									,
								1
									,
								SR.GetString("ArgNotNumeric")
									,
								new __Array(new __Usual[]{nValue}))
								; 
						}

					}
					break;
				}

			}
			return uRetVal;
		}

		public static string Multi2Wide(string cStr)
		{
			// Ignore, no codepage support;
			return cStr;
		}

		/// <summary>
		/// Gets, and optionally replaces, one of ten localized literal strings. The table is
		/// indexed by nOrdinal minus RT_MSG_LITERAL, and the previous string, or "" for a
		/// non-numeric or out-of-range ordinal, is returned.
		/// </summary>
		[Vulcan.Internal.ClipperCallingConvention(new string[] {"nOrdinal", "cNew", "lSetDefault"})]
		public static __Usual SetLiteral(params __Usual[] a)
		{
			__Usual nOrdinal = default;
			__Usual cNew = default;
			__Usual lSetDefault = default;
			if(a != null && a.Length > 0)
			{
				nOrdinal = a[0];
				if(a.Length > 1)
				{
					cNew = a[1];
					if(a.Length > 2)
					{
						lSetDefault = a[2];
					}
				}
			}
			string cOld = "";
			// The two init flags follow the same 0/2/1 protocol as the instance variable cache.
			// Each static is created once, and a nested call during its creation throws.
			Monitor.Enter(FieldInitFlag);
			try
			{
				if ((FieldInitFlag.State == 0))
				{
					FieldInitFlag.State = 2;
					LiteralTable = new __Array(new __Usual[]{});
				}
				else  if ((FieldInitFlag.State == 2)) 
				{
					throw new StaticLocalInitException();
				}
			}
			finally
			{
				FieldInitFlag.State = 1;
				Monitor.Exit(FieldInitFlag);
			}
			Monitor.Enter(LiteralLoadedInitFlag);
			try
			{
				if ((LiteralLoadedInitFlag.State == 0))
				{
					LiteralLoadedInitFlag.State = 2;
					LiteralTableLoaded = false;
				}
				else  if ((LiteralLoadedInitFlag.State == 2)) 
				{
					throw new StaticLocalInitException();
				}
			}
			finally
			{
				LiteralLoadedInitFlag.State = 1;
				Monitor.Exit(LiteralLoadedInitFlag);
			}
			// On first use, the table is rebuilt with ten slots, and the first eight are filled
			// from the string resources.
			switch ((!LiteralTableLoaded))
			{
				case true :
				{
					LiteralTable = ArrayNew(new __Usual[] { 10 });
					LiteralTable.__SetElement(_GetStringDXAX(VOStringResources.RT_MSG_SHORT_TRUE),0);
					LiteralTable.__SetElement(_GetStringDXAX(VOStringResources.RT_MSG_SHORT_FALSE),1);
					LiteralTable.__SetElement(_GetStringDXAX(VOStringResources.RT_MSG_LONG_TRUE),2);
					LiteralTable.__SetElement(_GetStringDXAX(VOStringResources.RT_MSG_LONG_FALSE),3);
					LiteralTable.__SetElement(_GetStringDXAX(VOStringResources.RT_MSG_SHORT_YES),4);
					LiteralTable.__SetElement(_GetStringDXAX(VOStringResources.RT_MSG_SHORT_NO),5);
					LiteralTable.__SetElement(_GetStringDXAX(VOStringResources.RT_MSG_LONG_YES),6);
					LiteralTable.__SetElement(_GetStringDXAX(VOStringResources.RT_MSG_LONG_NO),7);
					LiteralTableLoaded = true;
					break;
				}

			}
			switch ((!IsNumeric(nOrdinal)))
			{
				case true :
				{
					return (__Usual)(cOld);
				}

			}
			switch ((!IsLogic(lSetDefault)))
			{
				case true :
				{
					lSetDefault = (__Usual)(false);
					break;
				}

			}
			// For example, an ordinal of RT_MSG_LITERAL+3 gives nIndex 3, which reads and writes
			// element 2. Offsets 1 to 10 are the only ones accepted.
			int nIndex = ((int)(nOrdinal)) - (int)VOStringResources.RT_MSG_LITERAL;
			switch (((nIndex > 0) && (nIndex <= 10)))
			{
				case true :
				{
					cOld = (string)(LiteralTable.__GetElement(nIndex-1));
					// A NIL cNew leaves the entry unchanged, unless lSetDefault is true; then the
					// entry is reloaded from the resource with the same ordinal. Any non-NIL cNew
					// is stored as given.
					switch (IsNil(cNew))
					{
						case true :
						{
							switch ((bool)(lSetDefault))
							{
								case true :
								{
									LiteralTable.__SetElement(_GetStringDXAX((VOStringResources)(int)nOrdinal),nIndex-1);
									break;
								}

							}
							break;
						}

						case false :
						{
							LiteralTable.__SetElement(cNew,nIndex-1);
							break;
						}

					}
					break;
				}

				case false :
				{
					cOld = "";
					break;
				}

			}
			return (__Usual)(cOld);
		}

		/// <summary>
		/// Reads the area's current scope, replaces only its FOR codeblock, and writes the scope
		/// back. The other scope settings are kept.
		/// </summary>
		public static bool VODBSetLocate(Vulcan.Codeblock uCob)
		{
			RDDBase rdd = GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBSETLOCATE");
			IntPtr ptrScope = IntPtr.Zero;
			bool lResult = default;
			switch ((rdd != null))
			{
				case true :
				{
					DBSCOPEINFO cScopeInfo = new DBSCOPEINFO();
					rdd.GetScope(cScopeInfo);
					cScopeInfo.itmCobFor = uCob;
					lResult = rdd.SetScope(cScopeInfo,ref ptrScope);
					break;
				}

			}
			return lResult;
		}

		[Obsolete("'DBToSB()' is not supported", true)]
		static public string DBToSB(string s)
		{
			return s;
		}

		public static bool InListExact(__Usual u,params __Usual[] args)
		{
			// Same as an in-list search, but the true flag asks ContainsValue for exact
			// comparison.
			return ContainsValue(u,args,true);
		}

		public static bool IsMethod(object o,string cName)
		{
			// Looks the method up on the runtime type of o; a null object gives false.
			return (o != null?__IsMethodHelper(o.GetType(),cName) : (bool)default);
		}

		public static bool SetExclusive()
		{
			return Runtime.State.Exclusive;
		}

		/// <summary>
		/// Stores the new setting and returns the previous one.
		/// </summary>
		public static bool SetExclusive(bool value)
		{
			bool orig_value = (bool)Runtime.State.Exclusive;
			Runtime.State.Exclusive = value;
			return orig_value;
		}

		/// <summary>
		/// Renders a value for debug display. Strings are wrapped in double quotes, chars in single
		/// quotes, and symbols are prefixed with #. Null becomes NULL, and anything else uses
		/// ToString.
		/// </summary>
		internal static __Usual FormatDebugValue(object o)
		{
			string strValue = "";
			switch (o == null)
			{
				case true :
				{
					strValue = "NULL";
					break;
				}

				case false :
				{
					switch (o.GetType() == typeof(string))
					{
						case true :
						{
							strValue = "\"" + o.ToString() + "\"";
							break;
						}

						case false :
						{
							switch (o.GetType() == typeof(char))
							{
								case true :
								{
									strValue = "'" + o.ToString() + "'";
									break;
								}

								case false :
								{
									switch (o.GetType() == typeof(__Symbol))
									{
										case true :
										{
											strValue = "#" + o.ToString();
											break;
										}

										case false :
										{
											strValue = o.ToString();
											break;
										}

									}
									break;
								}

							}
							break;
						}

					}
					break;
				}

			}
			return (__Usual)strValue;
		}

		/// <summary>
		/// Lower-cases the caller's variable in place with the current culture and also returns it.
		/// </summary>
		public static string LowerA(ref string c)
		{
			c = c.ToLower();
			return c;
		}

		[Vulcan.Internal.ClipperCallingConvention(new string[] {"cTarget", "cReplaceHardCR", "cReplaceSoftCR"})]
		public static string MemoTran(params __Usual[] a)
		{
			__Usual cTarget = default;
			__Usual cReplaceHardCR = default;
			__Usual cReplaceSoftCR = default;
			if(a != null && a.Length > 0)
			{
				cTarget = a[0];
				if(a.Length > 1)
				{
					cReplaceHardCR = a[1];
					if(a.Length > 2)
						cReplaceSoftCR = a[2];
				}
			}
			// NIL replacements default to ";" for hard returns and a space for soft ones. Each
			// replacement must be a string, and so must cTarget.
			if(cReplaceHardCR == __Usual._NIL) cReplaceHardCR = (__Usual)";";
			if(cReplaceSoftCR == __Usual._NIL) cReplaceSoftCR = (__Usual)" ";
			switch (((cTarget == __Usual._NIL) || !cTarget.IsString))
			{
				case true :
				{
					throw Vulcan.Error.ArgumentError(
						"MemoTran"
							,
						"cTarget"
							,
						1
							,
						new __Array(new __Usual[]{cTarget}))
						; 
				}

			}
			switch ((!cReplaceHardCR.IsString))
			{
				case true :
				{
					throw Vulcan.Error.ArgumentError(
						"MemoTran"
							,
						"cReplaceHardCR"
							,
						2
							,
						new __Array(new __Usual[]{cReplaceHardCR}))
						; 
				}

			}
			switch ((!cReplaceSoftCR.IsString))
			{
				case true :
				{
					throw Vulcan.Error.ArgumentError(
						"MemoTran"
							,
						"cReplaceSoftCR"
							,
						3
							,
						new __Array(new __Usual[]{cReplaceSoftCR}))
						; 
				}

			}
			// CR LF pairs are replaced first, then Chr(141) followed by LF. For example, "a\r\nb"
			// becomes "a;b" with the defaults.
			return (((string)(cTarget))).Replace("\r\n",(string)cReplaceHardCR).Replace(Chr(141) + "\n",(string)cReplaceSoftCR);
		}

		public static string Repli(string c,uint n)
		{
			return Replicate(c,n);
		}

		public static bool VODBOrdCondSet(DBORDERCONDINFO ptrCondInfo)
		{
			RDDBase rdd = GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBORDCONDSET");
			bool lResult = default;
			switch ((rdd != null))
			{
				case true :
				{
					// The condition is set under a lock on the area, as in VODBOrderInfo.
					Monitor.Enter(rdd);
					try
					{
						lResult = rdd.OrderCondition(ptrCondInfo);
					}
					finally
					{
						Monitor.Exit(rdd);
					}
					break;
				}

			}
			return lResult;
		}

		/// <summary>
		/// Orders two strings as -1, 0 or 1. Null sorts before any string, and two nulls are equal.
		/// </summary>
		static public int __StringCompare(string l,string r)
		{
			int result;
			switch ((l == null))
			{
				case true :
				{
					switch ((r == null))
					{
						case true :
						{
							result = 0;
							break;
						}

						case false :
						{
							result = -1;
							break;
						}

					}
					break;
				}

				case false :
				{
					switch ((r == null))
					{
						case true :
						{
							result = 1;
							break;
						}

						case false :
						{
							// When the exact setting is off, l equals r if r is a prefix of l, and
							// an empty r matches anything. So "ABCD" against "AB" gives 0, but
							// "AB" against "ABCD" falls through to the full comparison.
							switch ((!Runtime.State.Exact))
							{
								case true :
								{
									int searcher = r.Length;
									switch (((searcher == 0) || ((searcher <= l.Length) && (String.Compare(l,0,r,0,searcher,StringComparison.Ordinal) == 0))))
									{
										case true :
										{
											return 0;
										}

									}
									break;
								}

							}
							// the nation tables of the CLIPPER collation weigh the characters of the DOS code page
							System.Text.Encoding oEncoding = Runtime.State.Collation == "CLIPPER" ? System.Text.Encoding.GetEncoding((int)Runtime.State.DosCodePage) : System.Text.Encoding.Default;
							byte[] lBytes = oEncoding.GetBytes(l);
							byte[] rBytes = oEncoding.GetBytes(r);
							// Only the common byte length is compared with the runtime's
							// collation. If that part ties, the longer byte string ranks higher.
							result = Runtime.State.StringCompare(lBytes,rBytes,(uint)(Math.Min(lBytes.Length,rBytes.Length)));
							switch ((result == 0) && (lBytes.Length != rBytes.Length))
							{
								case true :
								{
									switch ((lBytes.Length > rBytes.Length))
									{
										case true :
										{
											result = 1;
											break;
										}

										case false :
										{
											result = -1;
											break;
										}

									}
									break;
								}

							}
							break;
						}

						default :
						{
							result = 0;
							break;
						}

					}
					break;
				}

				default :
				{
					result = 0;
					break;
				}

			}
			return result;
		}

		/// <summary>
		/// Transforms uiSourceLen bytes at cSource in place. Each byte is XORed with the cycling
		/// key byte and with a byte drawn from a 16-bit state that evolves per byte. Inputs shorter
		/// than two bytes, or keys shorter than two bytes, are left untouched.
		/// </summary>
		public static unsafe void Crypt4(byte* cSource, byte* cKey, uint uiSourceLen, uint uiKeyLen)
		{
			if(uiSourceLen < 2 || uiKeyLen < 2)
				return;

			// The state is seeded from the first two key bytes, read as one native-order ushort,
			// XORed with the key length. The state never depends on the data, so running the
			// routine again with the same key restores the original bytes.
			ushort	uiSum = (ushort)(*(ushort*)cKey ^ uiKeyLen);
			ushort	uiInit = 0xAAAA;

			byte* psz = cSource;
			byte* pszKey = cKey;
			ushort wKeyRest = 0;
			byte ubTmp = 0;

			// wKeyRest starts at 0, so the first pass points pszKey at the key's start. After
			// that, the key repeats every uiKeyLen bytes.
			for(uint ui = 0; ui < uiSourceLen; ui++, wKeyRest--, psz++, pszKey++)
			{
				if(wKeyRest == 0)
				{
					pszKey = cKey;
					wKeyRest =(ushort)uiKeyLen;
				}
				byte ubXor = (byte)(*psz ^ *pszKey);
				
				uiSum ^= (ushort)(uiSum >> 8);
				ushort ui8 = (ushort)(uiSum & 0xF);
				uiSum = (ushort)(uiSum >> ui8 | uiSum << (16 - ui8));
				uiSum ^= uiInit;
				uiSum += 0x10;
				// ui2 is even, from 2 to 32. The inner loop takes two decrements per pass, so it
				// runs 1 to 16 times and always sets ubTmp.
				ushort ui2 = (ushort)(uiSum & 0x1E);

				ui2++;
				ui2++;

				while(ui2 != 0)
				{
					ui2--;
					ui8 = (ushort)(ui2 & 0xF);
					// rotate right
					uiInit = (ushort)(uiInit >> ui8 | uiInit << (16 - ui8));
					// Swap with complement
					uiInit = (ushort)((uiInit << 8) | (uiInit >> 8 ^ 0xFF));
					uiInit = (ushort)((uiInit << 1) | (uiInit >> 15));  /* rotate left one bit */
					uiInit ^= 0xAAAA;
					ubTmp = (byte)(uiInit & ((byte)0xFF));
					ubTmp = (byte)(ubTmp << 1 | ubTmp >> 7);
					uiInit = (ushort)((uiInit & (ushort)0xFF00)|(ubTmp));
					ui2--;
				}
				*psz = (byte)(ubXor ^ ubTmp);
			}
		}

		static public string DBDriver()
		{
			return VODBRDDName();
		}

		public static string Logic2Bin(bool l)
		{
			// Returns a one-character string holding char code 1 for true or 0 for false.
			return l ? "\x1" : "\x0";
		}

		[Obsolete("'CollectForced()' is not supported and has no effect")]
		static public void CollectForced()
		{
		}

		/// <summary>
		/// Returns the upper eight bits; for example, 0x1234 gives 0x12.
		/// </summary>
		static public byte HiByte(ushort wValue)
		{
			return (byte)(wValue >> 8);
		}

		static public void SetPath(string cPath)
		{
			Runtime.State.Path = cPath;
		}

		/// <summary>
		/// Parses a formatted value back into a typed value, chosen by the first letter of cType:
		/// N, C, L or D, upper-cased. A two-character cType ending in "0", such as "N0", sets a
		/// flag passed to each parser. Any other type yields a NIL value.
		/// </summary>
		public static __Usual Unformat(string cValue,string cSayPicture,string cType)
		{
			bool lString0;
			switch ((cType.Length == 2))
			{
				case true :
				{
					lString0 = Right(cType,1) == "0";
					break;
				}

				default :
				{
					lString0 = false;
					break;
				}

			}
			cType = Upper(Left(cType,1));
			cSayPicture = Upper(cSayPicture);
			__Usual retVal = default;
			switch (cType == "N")
			{
				case true :
				{
					retVal = ParseEditedNumber(cValue,cSayPicture,lString0);
					break;
				}

				case false :
				{
					switch (cType == "C")
					{
						case true :
						{
							retVal = (__Usual)ApplySayPicture(cValue,cSayPicture,lString0);
							break;
						}

						case false :
						{
							switch (cType == "L")
							{
								case true :
								{
									retVal = (__Usual)TryUnformatLOG(cValue,cSayPicture,lString0);
									break;
								}

								case false :
								{
									switch (cType == "D")
									{
										case true :
										{
											retVal = (__Usual)ParseDateWithPicture(cValue,cSayPicture,lString0);
											break;
										}

									}
									break;
								}

							}
							break;
						}

					}
					break;
				}

			}
			return retVal;
		}

		/// <summary>
		/// Returns the month name in the current culture for 1 to 12, and "" for anything else;
		/// year 1, day 1 are used only to build a DateTime.
		/// </summary>
		static public string NToCMonth(uint n)
		{
			string result = "";
			switch (((n >= 1) && (n <= 12)))
			{
				case true :
				{
					result = new System.DateTime(1,(int)n,1).ToString("MMMM");
					break;
				}

			}
			return result;
		}

		/// <summary>
		/// Copies the current record to area nDest through the driver's TransRec. DBTF_MATCH is set
		/// only when BuildFieldTransferMap succeeds. DBTF_PUTREC is added only if both areas report
		/// DBI_CANPUTREC as true. TransRec is called even when the map fails.
		/// </summary>
		public static bool VODBTransRec(uint nDest,_FIELDNAMES fldNames)
		{
			RDDBase rdd = GetCurrentWorkarea("VULCANRTFUNCS.FUNCTIONS:VODBTRANSREC");
			object oValue = default;
			bool lResult = default;
			switch ((rdd != null))
			{
				case true :
				{
					DBTRANSINFO oInfo = new DBTRANSINFO(fldNames.uiFieldCount);
					oInfo.lpaDest = RDDBase.GetArea(nDest);
					oInfo.uiItemCount = fldNames.uiFieldCount;
					switch (BuildFieldTransferMap(oInfo,fldNames,rdd,oInfo.lpaDest))
					{
						case true :
						{
							oInfo.uiFlags = oInfo.uiFlags | (uint)DBTRANSINFO.DBTF_MATCH;
							switch (rdd.Info(Vulcan.RDD.DBInfo.DBI_CANPUTREC,ref oValue))
							{
								case true :
								{
									switch ((bool)(oValue))
									{
										case true :
										{
											switch (RDDBase.GetArea(nDest).Info(Vulcan.RDD.DBInfo.DBI_CANPUTREC,ref oValue))
											{
												case true :
												{
													switch ((bool)(oValue))
													{
														case true :
														{
															oInfo.uiFlags = oInfo.uiFlags | (uint)DBTRANSINFO.DBTF_PUTREC;
															break;
														}

													}
													break;
												}

											}
											break;
										}

									}
									break;
								}

							}
							break;
						}

					}

					lResult = rdd.TransRec(oInfo);
					break;
				}

			}
			return lResult;
		}

		[Vulcan.Internal.ClipperCallingConvention(new string[] {"uOrder", "cOrdBag"})]
		public static bool OrdDestroy(params __Usual[] a)
		{
			__Usual uOrder = default;
			__Usual cOrdBag = default;
			if(a != null && a.Length > 0)
			{
				uOrder = a[0];
				if(a.Length > 1)
					cOrdBag = a[1];
			}
			// A NIL bag becomes "". Only a string order name is passed on for destruction.
			switch (IsNil(cOrdBag))
			{
				case true :
				{
					cOrdBag = (__Usual)("");
					break;
				}

			}
			bool lResult;
			switch (IsString(uOrder))
			{
				case true :
				{
					lResult = VODBOrdDestroy((string)(cOrdBag),uOrder);
					break;
				}

				default :
				{
					// Any other order value fills the shared error info as an argument error and
					// counts as failure.
					Runtime.ErrorInfo oErrInfo = _VODBErrInfoPtr();
					oErrInfo.SubSystem = "DBCMD";
					oErrInfo.GenCode = EG_ARG;
					oErrInfo.Severity = 2;
					oErrInfo.CanDefault = false;
					oErrInfo.CanRetry = true;
					oErrInfo.CanSubstitute = false;
					oErrInfo.Arg = uOrder.ToString();
					oErrInfo.ArgType = UsualType(uOrder);
					lResult = false;
					break;
				}

			}

			// On failure, the value returned by DoError becomes the function's result.
			switch ((!lResult))
			{
				case true :
				{
					lResult = (bool)(DoError(
						"ORDDESTROY"
							)
						) ; 
					break;
				}

			}
			return lResult;
		}

		/// <summary>
		/// Writes under the fixed application key. The machine-wide copy is updated only if the
		/// value already exists there. The per-user copy is always written, and errors at both
		/// stages are ignored. The result tells whether the per-user value can be read afterwards.
		/// </summary>
		static public bool SetRTRegString(string cSubKey,string cKeyName,string cKeyVal)
		{
			string cKeyValue = "";
			cKeyValue = @"HKEY_LOCAL_MACHINE\Software\ComputerAssociates\CA-Visual Objects Applications";
			switch (!String.IsNullOrEmpty(cSubKey))
			{
				case true :
				{
					cKeyValue += @"\" + cSubKey;
					break;
				}

			}
			try
			{
				switch ((Microsoft.Win32.Registry.GetValue(cKeyValue,cKeyName,null) != null))
				{
					case true :
					{
						Microsoft.Win32.Registry.SetValue(cKeyValue,cKeyName,cKeyVal);
						break;
					}

				}
			}
			catch
			{
			}

			cKeyValue = @"HKEY_CURRENT_USER\Software\ComputerAssociates\CA-Visual Objects Applications";
			switch (!String.IsNullOrEmpty(cSubKey))
			{
				case true :
				{
					cKeyValue += @"\" + cSubKey;
					break;
				}

			}
			try
			{
				Microsoft.Win32.Registry.SetValue(cKeyValue,cKeyName,cKeyVal);
			}
			catch
			{
			}

			return (Microsoft.Win32.Registry.GetValue(cKeyValue,cKeyName,null) != null);
		}

		static public double Cos(double n)
		{
			return Math.Cos(n);
		}

		static public uint ProcLine()
		{
			// ProcLine() binds to the int overload with 1. That makes frame 2 the caller of
			// ProcLine().
			return ProcLine(1);
		}

		static public uint ProcLine(uint activation)
		{
			// Adds one level to skip this overload's own frame, so an activation of 0 still names
			// the immediate caller.
			return ProcLine((int)activation + 1);
		}

		static public uint ProcLine(__Usual activation)
		{
			return ProcLine((int)activation + 1);
		}

		/// <summary>
		/// Frame 0 is this method, hence the extra +1. A frame beyond the stack gives 0, as does a
		/// frame without file and line information.
		/// </summary>
		static public uint ProcLine(int activation)
		{
			var stackTrace = (new StackTrace(true));
			uint line = 0;
			
			if (activation + 1 < stackTrace.FrameCount)
				line = (uint) stackTrace.GetFrame(activation + 1).GetFileLineNumber();
			return line;
		}
	}
}
