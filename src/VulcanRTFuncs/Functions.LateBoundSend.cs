/*
 * Resolves and calls methods by name at run time, and also holds runtime helpers for dates, work
 * areas, orders and strings. LateBoundSend looks up a public instance method on the object's
 * runtime type, ignoring case, and caches what it finds in MemberCache, a Hashtable that maps each
 * Type to a Hashtable keyed by name. When IsDisabled is set it compiles a DynamicMethod delegate
 * for some method shapes. Otherwise it maps the __Usual arguments onto the CLR parameters, fills
 * in defaults and calls MethodInfo.Invoke. PSZ strings created for defaults are freed in a finally
 * once the call returns. The ClipperCallingConvention wrappers unpack a params __Usual[] by
 * position and pass the values on to VODB*, DBInfo or DBOrderInfo.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using System.Resources;
using System.Windows.Forms;
using Vulcan.Internal;
using Vulcan.Runtime;
using Vulcan;
using DefaultParameterValueAttribute = Vulcan.Internal.DefaultParameterValueAttribute;

namespace VulcanRTFuncs
{
	public sealed partial class Functions 
	{
        #region Functions about runtimes
		#region Functions about late bound access
		#region Send support
        #region Late bound send function
		/// <summary>
		/// Late bound method/property access ondersteunende helper functie
		/// </summary>
		/// <param name="oObject">Het object waarvan een methode of eigenschap wordt aangevraagd</param>
		/// <param name="cName">Tekenreeks met naam van methode of eigenschap</param>
		/// <param name="args">Verzameling parameters</param>
		/// <param name="retval">Functieresultaat</param>
		/// <returns>True indien de methode of eigenschap gevonden is, anders False</returns>
		internal static bool LateBoundSend(object oObject, string cName, __Usual[] args, ref __Usual retval)
		{
			// Holds unmanaged PSZ strings allocated for flag-4 default parameters, so they stay
			// valid until Invoke returns and are released in the outer finally.
			List<IntPtr> pszList = null;
			__SendMethodInfo oMethod = default(__SendMethodInfo);
			MethodInfo oMI = null;
			bool bInfoClipperCallConv = false;
			ParameterInfo[] aParas = null;
			object[] parms = null;
			Type oType;
			bool lUseDelegates;
			Hashtable typeMethods;

			try
			{
				pszList = new List<IntPtr>();
				#region Late bound access support initialization
                // One-time creation of MemberCache under a lock on the flag: state 0 creates the
                // cache, state 2 marks creation in progress and throws StaticLocalInitException if
                // seen on entry.
                lock (MemberCacheInitFlag)
                {
                    try
                    {
                        if (MemberCacheInitFlag.State == 0)
                        {
                            MemberCacheInitFlag.State = 2;
                            MemberCache = new Hashtable();
                        }
                        else if (MemberCacheInitFlag.State == 2)
                        {
                            throw new StaticLocalInitException();
                        }
                    }
                    finally
                    {
                        // The flag ends at 1 on every exit from the inner try, so later calls skip
                        // creation.
                        MemberCacheInitFlag.State = 1;
                    }
                }
				#endregion
				// The null check comes after cache setup, so the cache exists even when this error
				// is raised.
				if (oObject == null)
				{
					throw Error.NullArgumentError("VULCANRTFUNCS.FUNCTIONS:$LATEBINDING$__SENDHELPER",
						"oObject", 1);
				}
				oType = oObject.GetType();
				// When IsDisabled is true, compiled delegates are built and used instead of
				// reflection Invoke.
				lUseDelegates = IsDisabled;
				#region Late bound access
				try
				{
					// Hashtable lookups by cName are case-sensitive while GetMethod ignores case,
					// so "Foo" and "FOO" get separate cache entries for the same method.
					typeMethods = (Hashtable)MemberCache[oType];
					if ((typeMethods != null) && typeMethods.ContainsKey(cName))
					{
						// al eerder aangevraagde en gevonden CLR method of property op dit type...
						oMethod = (__SendMethodInfo)typeMethods[cName];
						oMI = oMethod.oMethodInfo;
						bInfoClipperCallConv = oMethod.lClipper;
					}
					// Only successful lookups are cached; a name that has no match is searched
					// again on each call, and the method then returns false.
					if (oMI == null)
					{
						// eerste aanvraag mbt. CLR method/property op dit type...
						oMI = oType.GetMethod(cName, BindingFlags.IgnoreCase
							| BindingFlags.Instance | BindingFlags.Public);
						if (oMI != null)
						{
							// match gevonden op 1st level
							aParas = oMI.GetParameters();
							// A method uses the Clipper convention only if it has one parameter
							// and either carries ClipperCallingConventionAttribute or is a params
							// __Usual[] method whose name is exactly "Eval" (case-sensitive).
							// Every other parameter count gives false.
							if (aParas.Length == 1)
							{
								bInfoClipperCallConv = oMI.IsDefined(
									typeof(ClipperCallingConventionAttribute), false);
								if (!bInfoClipperCallConv)
								{
									if ((aParas[0].ParameterType == typeof(__Usual[]))
										&& (aParas[0].GetCustomAttributes(typeof(ParamArrayAttribute), false).Length > 0))
									{
										bInfoClipperCallConv = (oMI.Name == "Eval");
									}
								}
							}
                            else
							{
								bInfoClipperCallConv = false;
							}
							// The first match on a type creates its name table; a duplicate-key
							// exception from Add, such as when another thread registered the type
							// first, is discarded.
							if (typeMethods == null)
							{
								typeMethods = new Hashtable();
								try
								{
									lock (MemberCache) MemberCache.Add(oType, typeMethods);
								}
								catch { } // kan niet echt falen...
							}
							oMethod = new __SendMethodInfo(oMI, bInfoClipperCallConv);
							if (lUseDelegates)
							{
								// && binds tighter than ||, so a delegate is built for Clipper
								// methods with a non-pointer return, or for parameterless methods
								// that return __Usual.
								if ((bInfoClipperCallConv && (!oMI.ReturnType.IsPointer))
									|| (oMI.GetParameters().Length == 0)
									&& (oMI.ReturnType == typeof(__Usual)))
								{
									ConstructorInfo oCTor;
									DynamicMethod oDM;
									ILGenerator oIL;

									oCTor = typeof(__Usual).GetConstructor(
										new Type[] { typeof(object), typeof(Type) });
                                    if (bInfoClipperCallConv)
                                    {
                                        // The Clipper signature (object, __Usual[], Type) matches
                                        // __SendClipConvDelegate. The owning module is the target
                                        // type's module when that type is not public, and
                                        // __Usual's module otherwise.
                                        oDM = new DynamicMethod("__LateBoundCall_" + oType.Name + ":"
                                            + cName
                                            + "()", typeof(__Usual), new Type[] { typeof(object), typeof(__Usual[]), typeof(Type) }
                                            , (oType.IsNotPublic ? oType.Module : typeof(__Usual).Module));
                                    }
                                    else
                                    {
                                        // Non-Clipper signature takes only the target object,
                                        // matching __SendAsUsualDelegate.
                                        oDM = new DynamicMethod("__LateBoundCall_" + oType.Name + ":"
                                            + cName
                                            + "()", typeof(__Usual), new Type[] { typeof(object) }
                                            , (oType.IsNotPublic ? oType.Module : typeof(__Usual).Module));
                                    }
                                    oIL = oDM.GetILGenerator();
									// Arg 0 is the target; for Clipper methods arg 1, the argument
									// array, follows. OpCodes.Call makes a non-virtual call to
									// oMI.
									oIL.Emit(OpCodes.Ldarg_0);
									if (bInfoClipperCallConv)
									{
										oIL.Emit(OpCodes.Ldarg_1);
									}
									oIL.Emit(OpCodes.Call, oMI);
									// Void returns yield __Usual._NIL. Other non-__Usual returns
									// are boxed if they are value types and wrapped with the
									// return Type from arg 2. Ldarg_2 is reached only for Clipper
									// methods, because the non-Clipper path requires a __Usual
									// return.
									if (oMI.ReturnType == typeof(void))
									{
										oIL.Emit(OpCodes.Ldsfld, typeof(__Usual).GetField("_NIL",
											BindingFlags.Static | BindingFlags.Public));
									}
									else if (oMI.ReturnType != typeof(__Usual))
									{
										if (oMI.ReturnType.IsValueType)
										{
											oIL.Emit(OpCodes.Box, oMI.ReturnType);
										}
										oIL.Emit(OpCodes.Ldarg_2);
										oIL.Emit(OpCodes.Newobj, oCTor);
									}
									oIL.Emit(OpCodes.Ret);
									if (bInfoClipperCallConv)
									{
										// The delegate type must match the DynamicMethod's
										// parameter list chosen above.
										oMethod.oDelegate = oDM.CreateDelegate(typeof(__SendClipConvDelegate));
									}
									else
									{
										oMethod.oDelegate = oDM.CreateDelegate(typeof(__SendAsUsualDelegate));
									}
								}
							}
							try
							{
								// Caches the entry even without a delegate, so later calls skip
								// GetMethod; duplicates are discarded.
								lock (typeMethods) typeMethods.Add(cName, oMethod);
							}
							catch { } // kan niet echt falen...
						}
					}
					else
					{
						// On a cache hit, parameter info is needed only when the reflection path
						// below will run.
						if ((oMethod.oDelegate == null) || (!lUseDelegates))
						{
							aParas = oMI.GetParameters();
						}
					}
				}
				catch (AmbiguousMatchException)
				{
					// zelfde methode (naam) voor diverse access niveau's op de hiërarchie...
					throw Error.VOError(56, "Send", "cName", 2, new __Array(new __Usual[] { cName }));
				}
				#endregion
				if (oMI != null)
				{
					// Fast path: the compiled delegate returns the __Usual directly, and no
					// parameter array is built.
					if ((oMethod.oDelegate != null) && lUseDelegates)
					{
						// snelle delegate op basis van OpCodes.
						if (bInfoClipperCallConv)
						{
							retval = ((__SendClipConvDelegate)oMethod.oDelegate)(oObject, args, oMI.ReturnType);
						}
						else
						{
							retval = ((__SendAsUsualDelegate)oMethod.oDelegate)(oObject);
						}
						return true;
					}
                    #region Build parameter list from available argument values
					{
						// i walks CLR parameters and j walks VO arguments, both 1-based. Each
						// non-params parameter takes exactly one argument, so j equals i until a
						// params array takes all remaining arguments.
						int iCLRParCount = aParas.Length;
						int iVOParCount = args.Length;
						int i = 1;
						int j = 1;

						// Clipper methods get the whole argument array as their single argument.
						if (bInfoClipperCallConv)
						{
							parms = new object[] { args };
						}
						else if (iCLRParCount > 0)
						{
							parms = new object[iCLRParCount];
							while (i <= iCLRParCount)
							{
								ParameterInfo oPI = aParas[i - 1];

								// Parameters past the supplied arguments get a CLR default, then a
								// DefaultParameterValueAttribute value, then an empty params array
								// or NIL, or else error 57.
								if (i <= iVOParCount)
								{
									// __Usual parameters take the argument unchanged; assignable
									// or NIL arguments are unwrapped with ToObject.
									if (oPI.ParameterType == typeof(__Usual))
									{
										// de positioneel overeenkomstige CLR parmslot bestaat
										parms[i - 1] = args[j++ - 1];
									}
									else if (oPI.ParameterType.IsAssignableFrom(args[j - 1].SystemType)
										|| args[j - 1].IsNil)
									{
										// de arg past op het type van de CLR parameter of is leeg...
										parms[i - 1] =__Usual.ToObject(args[j++ - 1]);
									}
									else
									{
										object[] paramAttrs;
										paramAttrs = oPI.GetCustomAttributes(
											typeof(ParamArrayAttribute), false);
										// A params parameter gets an array of the element type
										// that holds every remaining argument. Example: two CLR
										// parameters, the second params int[], and four arguments:
										// i = j = 2, the array length is 4 - 2 + 1 = 3, and
										// arguments 2..4 land at indexes j - i = 0, 1, 2.
										if (paramAttrs.Length > 0)
										{
											Type oParType = oPI.ParameterType.GetElementType();
											Array oValue;
							
											oValue = Array.CreateInstance(
												oParType, iVOParCount - j + 1);
											while (j <= iVOParCount)
											{
												// Each element is unwrapped if assignable, cast
												// explicitly for __VOFloat, or else converted with
												// Convert.ChangeType. On InvalidCastException the
												// unwrapped value is stored as is.
												if (oParType.IsAssignableFrom(args[j - 1].SystemType))
												{
													oValue.SetValue(__Usual.ToObject(args[j - 1]), j - i);
												}
												else
												{
													try
													{
														if (oParType == typeof(__VOFloat))
														{
                                                            // geen impliciete unboxing ondersteund...
                                                            oValue.SetValue((__VOFloat) args[j - 1]
                                                                , j - i);
                                                        }
														else
														{
															oValue.SetValue(Convert.ChangeType(args[j - 1],
															    oParType), j - i);
                                                        }
													}
													catch (InvalidCastException)
													{
														oValue.SetValue(__Usual.ToObject(args[j - 1]), j - i);
													}
												}
												j++;
											}
											parms[i - 1] = oValue;
										}
										else
										{
											// A non-params mismatch uses the same conversion:
											// explicit cast for __VOFloat, ChangeType otherwise,
											// and the unwrapped value on InvalidCastException.
											try
											{
												if (oPI.ParameterType == typeof(__VOFloat))
												{
                                                    // geen impliciete unboxing ondersteund...
												    parms[i - 1] = (__VOFloat) args[j - 1];
                                                }
												else
												{
													parms[i - 1] = Convert.ChangeType(args[j - 1],
														oPI.ParameterType);
                                                }
											}
											catch (InvalidCastException)
											{
												parms[i - 1] = __Usual.ToObject(args[j - 1]);
											}
											j++;
										}
									}
								}
								else if (oPI.DefaultValue != DBNull.Value)
								{
									// explicite default waarde...
									parms[i - 1] = oPI.DefaultValue;
								}
								else
								{
									// Flag 0 uses the stored value, 1 NIL, 2 a date built from the
									// Int64 ticks, 3 a symbol from the string, and 4 a PSZ added
									// to pszList. Any other flag leaves the slot null.
									object[] oAttrs = oPI.GetCustomAttributes(
										typeof(DefaultParameterValueAttribute), false);

									if (oAttrs.Length > 0)
									{
										switch (((DefaultParameterValueAttribute)(oAttrs[0])).Flag)
										{
											case 0:
												parms[i - 1] = ((DefaultParameterValueAttribute)(oAttrs[0])).Value;
												break;
											case 1:
												parms[i - 1] = __Usual._NIL;
												break;
											case 2:
												parms[i - 1] = (__VODate) new DateTime((Int64)
													((DefaultParameterValueAttribute)(oAttrs[0])).Value);
												break;
											case 3:
												parms[i - 1] = String2Symbol((string)
													((DefaultParameterValueAttribute)(oAttrs[0])).Value);
												break;
											case 4:
												parms[i - 1] = new PszPointer(CompilerServices.String2Psz(
													(string)((DefaultParameterValueAttribute)(oAttrs[0])).Value, pszList));
												break;
											default:
												break;
										}
									}
									else
									{
										// With no default attribute, a params parameter gets an
										// empty array and a __Usual parameter gets NIL. Any other
										// type raises VO error 57 with the parameter name and its
										// 1-based position.
										oAttrs = oPI.GetCustomAttributes(
											typeof(ParamArrayAttribute), false);
										if (oAttrs.Length > 0)
										{
											parms[i - 1] = Array.CreateInstance(
												oPI.ParameterType.GetElementType(), 0);
										}
										else if (oPI.ParameterType == typeof(__Usual))
										{
											parms[i - 1] = __Usual._NIL;
										}
										else
										{
											// onvoldoende parameters...
											throw Error.VOError(57, "Send", oPI.Name, (uint) i,
												new __Array(new __Usual[0]));
										}
									}
								}
								i++;
							}
						}
					}
					#endregion
					// The result is wrapped together with the declared return type, which also
					// applies to void and __Usual returns on this path.
					retval = new __Usual(oMI.Invoke(oObject, parms), oMI.ReturnType);
				}
				// False means only that no public instance method by that name was found; failures
				// inside the call propagate as exceptions.
				return (oMI != null);
			}
			finally
			{
				// Runs on every exit, including thrown errors, so each allocated PSZ is freed
				// exactly here.
				CompilerServices.String2PszRelease(pszList);
			}
		}
		#endregion
		#endregion
		#endregion
		#endregion
		#region __StrZero
		/// <summary>
		/// Turns leading blanks of a right-aligned number into zeros and moves a sign to the first
		/// position. Example: "  -12" becomes "00-12" while scanning, then "-0012" once index 2
		/// moves '-' to index 0. Input that is null, empty or does not start with a blank is
		/// returned unchanged.
		/// </summary>
		internal static string __StrZero(string sNumber)
		{
			StringBuilder sb;
			int i;

			if (!String.IsNullOrEmpty(sNumber) && (sNumber[0] == ' '))
			{
				sb = new StringBuilder(sNumber);
				i = sNumber.Length;
				for (int j = 0; j < i; j++)
				{
					if (sb[j] == '+')
					{
						sb[0] = '+';
						sb[j] = '0';
					}
					else if (sb[j] == '-')
					{
						sb[0] = '-';
						sb[j] = '0';
					}
					else if (sb[j] == ' ')
					{
						sb[j] = '0';
					}
					else
					{
						break;
					}
				}
				sNumber = sb.ToString();

			}
			return sNumber;
		}
		#endregion
		#region ElapTime
		static 
		/// <summary>
		/// Retourneer het verschil tussen twee tijdstippen als tekenreeks met de vorm hh:mm:ss.
		/// </summary>
		/// <param name="cStart">Begintijd</param>
		/// <param name="cEnd">Eindtijd</param>
		public
		string ElapTime(string cStart, string cEnd)
		{
			// A negative difference means the end lies past midnight, so a full day of 86400
			// seconds is added. Example: a difference of -79200 becomes 7200, which TimeSpan
			// prints as "02:00:00".
			int nSecs = (int)(Secs(cEnd) - Secs(cStart));

			if (nSecs < 0)
				nSecs = 24 * 3600 + nSecs;

			return new TimeSpan(0, 0, nSecs).ToString();
		}
		#endregion
		#region ASend
        /// <summary>
        /// Roept de methode of eigenschap aan op ieder element van de array
        /// </summary>
        /// <param name="a">Array met aan te spreken objecten</param>
        /// <param name="cName">Tekenreeks met naam van methode of eigenschap</param>
        /// <param name="args">Verzameling parameters</param>
        public static __Array
		ASend(__Array a, string cName, params __Usual[] args)
		{
            // A null array or an empty name does nothing. Otherwise each element is unwrapped and
            // sent the same arguments, the results are discarded, and the same array is returned.
            if ((a != null) && (!String.IsNullOrEmpty(cName)))
            {
                int nLen = a.Count;
                for (int i = 1; i <= nLen; i++)
                {
                    __Send(__Usual.ToObject(a.__GetElement(i - 1)), cName, args);
                }
            }

			return a;
		}
		#endregion
		#region __DateStringMMDDYY
		/// <summary>
		/// Reads nLen ASCII digits from nStart and returns their value, or -1 for an empty string
		/// or any non-digit. Example: "0312" with start 0 and length 2 gives 3.
		/// </summary>
		internal static int GetNumber(string cDate, int nStart, int nLen)
		{
			char ch;
			int result = 0;

			if (cDate.Length == 0) return -1;
			// no data...
			while (nLen > 0)
			{
				ch = cDate[nStart];
				// VO is NOT locale aware...
				if ((ch >= '0') && (ch <= '9'))
					result = result * 10 + (ch - '0');
				else
					return -1;
				// non digit...
				nLen--;
				nStart++;
            }

			return result;
		}
		#endregion
		#region OOPTreeClass
        public
		static
		__Array
		OOPTreeClass
(string c)
		{
			// Returns null when no class with that name is found.
			Type oType = __FindClass(c);
			__Array result = null;

			if (oType != null)
			result = BuildTypeDescriptor(oType);
			return result;
		}
		#endregion
		#region ClassName
        public
		static
		string
		ClassName
(object o)
		{
			// Null gives an empty string; otherwise the type's short name without namespace,
			// uppercased with the invariant culture.
			if (o == null) return "";
			// always return a uppercase name in VO 
            return o.GetType().Name.ToUpperInvariant();
		}
		#endregion
		#region String2Psz
		/// <summary>
        /// Kopieert een tekenreeks naar een nieuwe PSZ (ANSI-codetabel)
		/// </summary>
		/// <param name="s">Tekenreeksparameter</param>
		/// <returns>Een PszPointer naar de kopie</returns>
		public static PszPointer String2Psz(string s)
		{ return new PszPointer(s); }
		#endregion
        #region DBSetOrder
        /// <summary>
        /// Activeert de opgegeven order (index of tag) als controlerende order.
        /// </summary>
        /// <param name="args">uOrder en cBagname</param>
        /// <returns>True indien succesvol, anders False</returns>
        [ClipperCallingConvention(new string[] { "uOrder", "cBagname" })]
        public static bool DBSetOrder(params __Usual[] args)
        {
            // Arguments are unpacked by position: the first is the order and the second the bag
            // name, which Default sets to "" before the string cast.
            __Usual uOrder = default(__Usual), cOrder = default(__Usual);
            string sBagTagName = "";

            if ((args != null) && (args.Length > 0))
            {
                uOrder = args[0];

                if (args.Length > 1)
                    cOrder = args[1];
            }

            Default(ref cOrder, "");

            // The tag name written back into sBagTagName is not returned.
            return VODBOrdSetFocus((string)cOrder, uOrder, ref sBagTagName);
        }
        #endregion

        #region MaxAtom
        ///<summary>
        ///Retourneert de maximaal mogelijke waarde van een atoom
        ///</summary>
        public
		static
		uint
		MaxAtom
()
		{ return __Symbol.MaxAtom(); }
		#endregion
		#region MCShort
		/// <summary>
        /// Niet ondersteund.
		/// </summary>
        [Obsolete("'MCShort()' is not supported", true)]
		public 
		static 
		bool 
		MCShort() 
		{ return false; }
		/// <summary>
        /// Niet ondersteund.
		/// </summary>
        [Obsolete("'MCShort()' is not supported", true)]
		public 
		static 
		bool 
		MCShort
 (bool l) 
		{ return false; }
		#endregion
 
		#region DBSelect
        /// <summary>
        /// Selecteert een werkgebied en retourneert het werkgebied dat daarvoor actief was.
        /// </summary>
        /// <param name="args">nNew</param>
        [ClipperCallingConvention(new string[] { "nNew" })]
        public
		static
						uint DBSelect
(params __Usual[] args)
		{
            // A missing or NIL area number goes through Default with 0 before the uint cast.
            __Usual nNew = default(__Usual);

            if ((args != null) && (args.Length > 0))
                nNew = args[0];

            Default(ref nNew, 0);
		uint retval = default(uint);
            // VODBSelect writes the previously active area into retval, which is returned.
            VODBSelect((uint)nNew, ref retval);
            return retval;
		}
		#endregion
		#region OrdKeyDel
        /// <summary>
        /// Markeert de sleutel in de opgegeven order als verwijderd.
        /// </summary>
        /// <param name="args">xOrder, cOrdBag en xVal</param>
        /// <returns>True indien succesvol, anders False</returns>
        [ClipperCallingConvention(new string[] { "xOrder", "cOrdBag", "xVal" })]
        public
		static
						bool OrdKeyDel
(params __Usual[] args)
		{
            // xVal is unpacked but not forwarded.
            __Usual xOrder = default(__Usual), cOrdBag = default(__Usual), xVal = default(__Usual);

            if ((args != null) && (args.Length > 0))
            {
                xOrder = args[0];

                if (args.Length > 1)
                {
                    cOrdBag = args[1];
                    // Info code 37 is sent with the bag before the order, followed by NIL.
                    if (args.Length > 2)
                        xVal = args[2];
                }
            }

            // xVal wordt niet ondersteund...
            return (bool)DBOrderInfo(new __Usual[] { 37, cOrdBag, xOrder, __Usual._NIL });
        }
		#endregion
		
		#region SetDateCountry
        /// <summary>
        /// Retourneert de huidige datumweergave-instelling.
        /// </summary>
		public
		static
		uint SetDateCountry
()
		{	
			return State.DateCountry;
		}
        /// <summary>
        /// Stelt de datumweergave-instelling in en retourneert de vorige instelling.
        /// </summary>
        /// <param name="n">Nieuwe datumweergave-instelling</param>
		public
		static
		uint SetDateCountry
(uint n)
		{
			// Only values 1 to 8 that differ from the current setting change anything; the old
			// setting is returned either way.
			uint old = State.DateCountry;
			string y = "";
			if ((n != old) && (n > 0) && (n < 9))
			{
				string f = "";
				// The century flag picks a four- or two-digit year; for example, 5 with century
				// off gives "DD.MM.YY".
				if (State.Century)
				{
					y = "YYYY";
				}
				else
				{
					y = "YY";
				}
				// Settings 3 and 4 produce the same "DD/MM/" format.
				if (n == 1)
					f = "MM/DD/" + y;
				else if (n == 2)
					f = y + ".MM.DD";
				else if ((n == 3) || (n == 4))
					f = "DD/MM/" + y;
				else if (n == 5)
					f = "DD.MM." + y;
				else if (n == 6)
					f = "DD-MM-" + y;
				else if (n == 7)
					f = y + "/MM/DD";
				else if (n == 8)
					f = "MM-DD-" + y;

				SetDateFormat(f);
				// DateCountry is stored only after the new format has been applied.
				State.DateCountry = n;
			}
			return old;
		}
		#endregion
		#region Frac
		/// <summary>
		/// Retourneer het fractionele deel van een getal
		/// </summary>
		/// <param name="n">Getal</param>
		/// <returns>Fractioneel deel van het getal</returns>
		public 
		static 
		__VOFloat 
		Frac

			(__VOFloat n)
		{ return (__VOFloat) ((__Usual) n - Integer(n)); }
		#endregion
		#region BLOBDirectExport
        /// <summary>
        /// Exporteert een BLOB naar een bestand.
        /// </summary>
        /// <param name="args">nPointer, cTargetFile en nMode</param>
        /// <returns>True indien succesvol, anders False</returns>
        [ClipperCallingConvention(new string[] { "nPointer", "cTargetFile", "nMode" })]
        public
		static
						bool BLOBDirectExport

(params __Usual[] args)
		{
            // Missing trailing arguments stay as default(__Usual) before being unwrapped.
            __Usual nPointer = default(__Usual), cTargetFile = default(__Usual), nMode = default(__Usual);

            if ((args != null) && (args.Length > 0))
            {
                nPointer = args[0];

                if (args.Length > 1)
                {
                    cTargetFile = args[1];

                    if (args.Length > 2)
                    {
                        nMode = args[2];
                    }
                }
            }
		bool result = false;
            // DBInfo receives info code 217 plus a nested array of the three unwrapped arguments.
            __Usual[] acPars = new __Usual[]
            {
                217,
                new object[]{ __Usual.ToObject(nPointer), __Usual.ToObject(cTargetFile), __Usual.ToObject(nMode) }
            };

            result = (bool)DBInfo(acPars);
            // A false result raises an error under this function's name before false is returned.
            if (!result) DoError("BLOBDIRECTEXPORT");
            return result;
		}
		#endregion
 
		#region SetCentury
        /// <summary>
        /// Retourneert de huidige eeuwweergave-instelling.
        /// </summary>
        public
		static
		bool SetCentury
()
		{	
			return State.Century;
		}
        /// <summary>
        /// Zet de eeuwweergave aan of uit en retourneert de vorige instelling.
        /// </summary>
        /// <param name="lDisplayCentury">True voor een jaartal van 4 cijfers</param>
		public
		static
		bool SetCentury
(bool lDisplayCentury)
		{
			// Only a change rewrites the format; turning the century on turns "DD.MM.YY" into
			// "DD.MM.YYYY", and turning it off reverses this.
			bool old = State.Century;

			if (lDisplayCentury != old)
			{
				string s = State.DateFormat;

				if (lDisplayCentury)
					s = s.Replace("YY", "YYYY");
				else
					s = s.Replace("YYYY", "YY");

				SetDateFormat(s);
			}

			return old;
		}
		#endregion
		#region Function table collection(er) (default function...)
		/// <summary>
		/// SpecialName marks the method for tools that treat specially named members differently;
		/// it only calls InitSettings.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public static void ResetSettings()
		{
			InitSettings();
		}
		#endregion
	}
}
