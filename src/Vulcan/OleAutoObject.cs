/*
 * Wraps a COM or other .NET object for late-bound access by member name. Constructors get the
 * object from a ProgID, from a running instance first when asked, or from an existing object,
 * unwrapping any OleAutoObject so wrappers do not nest. NoIVarGet, NoIVarPut and NoMethod route
 * property reads, writes and method calls through the static __OleIvarGet, __OleIVarPut and
 * OleSend helpers. Those helpers use reflection with case-insensitive public instance lookup.
 * Results of reads and calls are rewrapped by OleWrapObject, and member counts are computed lazily
 * and cached, with -1 meaning not yet computed.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Vulcan.Internal;
using Vulcan.Runtime;
using Vulcan;

namespace Vulcan
{
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
[DebuggerDisplay("Type= {__ComObject}", Type = "OleAutoObject")]
public class OleAutoObject
{
    /// <summary>
    /// The wrapped object. It is null when creation or lookup failed, and then lOk is false.
    /// </summary>
    protected object oComObject;
    protected bool lOk;
    /// <summary>
    /// Cached method and property counts. __Init sets them to -1, which makes the dwFuncs and
    /// dwVars getters recompute them.
    /// </summary>
    protected int _liFuncs;
    protected int _liVars;
    /// <summary>
    /// Type used for reflection by NoIVarGet, NoIVarPut and NoMethod. The (object, Type)
    /// constructor takes it from its argument even when the object ends up null.
    /// </summary>
    protected Type oType;
    /// <summary>
    /// Chooses how DateTime results are wrapped. It is read once from the runtime setting in
    /// __Init.
    /// </summary>
    protected bool lDateTimeAsDate;
    /// <summary>
    /// Clipper-convention setter: argument 0 is the member name and argument 1 the value. Missing
    /// arguments stay default usuals. The name is cast to string and the write goes through oType.
    /// </summary>
    [ClipperCallingConvention(new [] {"cName", "uValue"})]
    public void NoIvarPut(params __Usual[] args)
    {
        __Usual cName, uValue;
        cName = default(__Usual);
        uValue = default(__Usual);
        if (args !=null && args.Length > 0)
        {
            cName = args[0];
            if (args.Length >= 2)
                uValue = args[1];
        }
        OleAutoObject.__OleIVarPut(oComObject,oType, (string)cName, uValue,null);
        return ;
    }

    /// <summary>
    /// The get overloads differ only in dims: none for a plain field or property, an index array,
    /// or a single index wrapped in a one-element array. They reflect on oObject.GetType(), so a
    /// null oObject fails there before __OleIvarGet's null check is reached.
    /// </summary>
    public static object OleIvarGet(object oObject, string strName)
    {
        return __OleIvarGet(oObject, oObject.GetType(), strName, null);
    }
    public static object OleIvarGet(object oObject, string symName, __Usual[] dims)
    {
        return __OleIvarGet(oObject, oObject.GetType() , symName,dims);
    }
    public static object OleIvarGet(object oObject, string symName, __Usual index)
    {
        return __OleIvarGet(oObject, oObject.GetType() , symName, new __Usual[] { index});
    }
    public int dwVars
    {
        get
        {
            // Returns 0 when no object was obtained. Otherwise it counts public properties of the
            // object's runtime type once and caches the count.
            if (lOk)
            {
                if (_liVars < 0)
                {
                    Type oType = oComObject.GetType();
                    _liVars = oType.GetProperties().Length;
                }
                return _liVars;
            }
            else
                return 0;
        }
    }
    /// <summary>
    /// Argument 1 (through the 1-based __GetFParam__) is the method name, and the rest become the
    /// call's arguments. For example, ("Open", x, y) sends Open with {x, y}. With no arguments at
    /// all it raises VO error 57, and the result is rewrapped with OleWrapObject.
    /// </summary>
    [ClipperCallingConvention(new string[] { })]
    public __Usual NoMethod(params __Usual[] args)
    {

        string cName = "";
        int argc = args != null ? args.Length : 0;
        __Usual[] sendArgs;
        if (argc >= 1)
        {
            cName = (string)VulcanRTFuncs.Functions.__GetFParam__(1u, args);

            sendArgs = new __Usual[argc-1];
            for(int i = 2;i <= argc;i++)
            {
                sendArgs[i-1-1] = VulcanRTFuncs.Functions.__GetFParam__((uint)i,args);
            }
        }
        else
            throw Error.VOError( 57u, "OleAutoObject:NoMethod", "Send", 0u, (__Array)null );
        object oRetVal;
        oRetVal =  OleSend(oComObject, oType, cName, sendArgs);
        return OleAutoObject.OleWrapObject(oRetVal, lDateTimeAsDate);
    }
    public void NoIVarPutCollection(string cName, __Usual uValue, __Usual[] dims)
    {
        // Passes dims as index arguments and reflects on the object's runtime type rather than
        // oType.
        OleIVarPut(oComObject, cName, uValue, dims );
        return ;
    }
    /// <summary>
    /// Same overload scheme as OleIvarGet: no dims, an index array, or a single index wrapped into
    /// one.
    /// </summary>
    public static void OleIVarPut(object oObject, string symName, __Usual uValue )
    {
        __OleIVarPut(oObject, oObject.GetType(), symName, uValue, null);
    }
    public static void OleIVarPut(object oObject, string symName, __Usual uValue, __Usual[] dims )
    {
        __OleIVarPut(oObject, oObject.GetType() , symName, uValue, dims);
    }
    public static void OleIVarPut(object oObject, string symName, __Usual uValue, __Usual index )
    {
        __OleIVarPut(oObject, oObject.GetType() , symName, uValue, new __Usual[] {index});
    }
    /// <summary>
    /// Creates a new instance from the ProgID. If that fails, oComObject stays null and fInit
    /// reports false.
    /// </summary>
    public OleAutoObject(string cProgId)
    {
        __Init();
        oComObject = OleCreateObject(cProgId);
        lOk = (oComObject != null);
        if (lOk)
            oType = oComObject.GetType();
    }

    /// <summary>
    /// When fRotCheck is set, this first tries to attach to a running instance and creates a new
    /// one only if none is found.
    /// </summary>
    public OleAutoObject(string cProgId, bool fRotCheck)
    {
        __Init();
        if (fRotCheck)
            oComObject = OleGetObject(cProgId);
        if (oComObject == null)
            oComObject = OleCreateObject(cProgId);
        lOk = (oComObject != null);
        if (lOk)
            oType = oComObject.GetType();
    }

    /// <summary>
    /// An OleAutoObject argument is replaced by its inner object, so the new wrapper holds the raw
    /// object.
    /// </summary>
    public OleAutoObject(object oObject)
    {
        __Init();
        oComObject = OleUnWrapObject(oObject);
        lOk = (oComObject != null);
        if (lOk)
            oType = oComObject.GetType();
    }

    /// <summary>
    /// Unwraps according to the given type and keeps that type for later reflection.
    /// </summary>
    public OleAutoObject(object oObject,Type _type)
    {
        __Init();
        oComObject = OleUnWrapObject(oObject,_type);
        oType = _type;
        lOk = (oComObject != null);
    }

    /// <summary>
    /// Throws a null-argument error when there is no object, then unwraps both the target and the
    /// value. A public instance field matching cName case-insensitively is set directly. Otherwise
    /// InvokeMember sets the field or property with any dims first and the value last: dims {1, 2}
    /// and value v give args {1, 2, v}.
    /// </summary>
    public static void __OleIVarPut(object oComObject, Type oType, string cName, __Usual uValue, __Usual[] dims)
    {
        string cMsg = "VULCAN.OLEAUTOOBJECT:__OLEIVARPUT";
        if (oComObject == null)
        {
            throw Error.NullArgumentError( cMsg, nameof(oComObject), 1 );
        }
        oComObject = OleUnWrapObject(oComObject, oType);
        uValue = __Usual.op_Implicit(OleUnWrapObject(__Usual.ToObject(uValue)));
        Type oCurrentType= oType;
        bool fDimensionalIVar = dims !=null;
        var fieldInfo = oCurrentType.GetField(cName, System.Reflection.BindingFlags.Public|System.Reflection.BindingFlags.Instance| System.Reflection.BindingFlags.IgnoreCase);
        if (fieldInfo != null)
            fieldInfo.SetValue(oComObject, __Usual.ToObject(uValue));
        else
        {
            System.Reflection.BindingFlags BindingFlags;
            BindingFlags =  System.Reflection.BindingFlags.SetField | System.Reflection.BindingFlags.SetProperty | System.Reflection.BindingFlags.IgnoreCase | System.Reflection.BindingFlags.FlattenHierarchy | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public;
            object[] args;
            if (fDimensionalIVar)
            {

                args = new object[dims.Length + 1];
                for (int i = 1; i <= dims.Length; i++)
                {
                    args[i-1] = OleUnWrapObject(__Usual.ToObject(dims[i-1]));
                }
            }
            else
            {
                args = new object[1] ;
            }
            args[args.Length - 1] =  __Usual.ToObject(uValue);
            oType.InvokeMember(cName, BindingFlags, null , oComObject,  args);
        }
        return ;
    }

    public object __ComObject
    {
        get
        {
            return oComObject;
        }
    }
    public bool fInit
    {
        get
        {
            // True only when an object was obtained.
            return lOk;
        }
    }
    /// <summary>
    /// Reads an indexed member through the object's runtime type and rewraps the result.
    /// </summary>
    public __Usual NoIVarGetCollection(string cName, __Usual[] dims)
    {
        object oRetVal;
        oRetVal = OleIvarGet(oComObject, cName, dims );
        return OleAutoObject.OleWrapObject(oRetVal, lDateTimeAsDate);
    }
    public static object OleUnWrapObject(object oObject)
    {
        return OleUnWrapObject(oObject, oObject == null ? null : oObject.GetType());
    }
    /// <summary>
    /// Whether to unwrap is decided by t, not by the object's own type. Any other value, including
    /// null, passes through unchanged.
    /// </summary>
    public static object OleUnWrapObject(object oObject, Type t)
    {
        if (oObject != null)
            if (typeof(OleAutoObject).IsAssignableFrom(t))
            {
                OleAutoObject oOle;
                oOle = (OleAutoObject)oObject;
                oObject = oOle.__ComObject;
            }
        return oObject;
    }
    /// <summary>
    /// Null gives an empty usual. A DateTime becomes a __VODate when lDateTimeAsDate is set, and
    /// otherwise an OleDateTime holding the value. A COM object is wrapped in a new OleAutoObject
    /// so later access stays late-bound, and anything else converts to a usual directly.
    /// </summary>
    public static __Usual OleWrapObject(object oObject, bool lDateTimeAsDate)
    {
        __Usual uRetVal = default(__Usual);

        if (oObject != null)
        {
            Type oType = oObject.GetType();
            TypeCode tc = System.Type.GetTypeCode(oType);
            if (tc == TypeCode.DateTime)
            {
                if (lDateTimeAsDate)
                {
                    var dt = (DateTime)oObject;
                    uRetVal = new __VODate(dt);
                }
                else
                {
                    var oDateTime = new OleDateTime(new __Usual[0]);
                    oDateTime.DateTime = (DateTime)oObject;
                    uRetVal = __Usual.op_Implicit((object)oDateTime);
                }
            }
            else if (oType.IsCOMObject)
            {
                uRetVal = __Usual.op_Implicit((object)new OleAutoObject(oObject, oType));
            }
            else
            {
                uRetVal = __Usual.op_Implicit(oObject);
            }
        }
        return uRetVal;
    }

    /// <summary>
    /// Returns the running instance registered for the ProgID, or null if the lookup throws for any
    /// reason.
    /// </summary>
    public static object OleGetObject(string cProgId)
    {
        object oRetVal = null;
        try
        {
            oRetVal =  System.Runtime.InteropServices.Marshal.GetActiveObject(cProgId);
        }
        catch (Exception)
        {
        }
        return oRetVal;
    }
    public int dwFuncs
    {
        // Lazily counts public methods of the runtime type when an object exists, and returns 0
        // otherwise. The setter overwrites the cache, and a negative value makes the next read
        // recount.
        get
        {
            if (lOk)
            {
                if (_liFuncs < 0)
                {
                    Type oType = oComObject.GetType();
                    _liFuncs = oType.GetMethods().Length;
                }
                return _liFuncs;
            }
            else
                return 0;
        }
        set
        {
            _liFuncs=value;
        }
    }
    /// <summary>
    /// Calls method cName on the object. A case-insensitive public instance lookup comes first,
    /// then an exact-case GetMethod. If neither finds a method, the call goes through InvokeMember
    /// with all arguments unwrapped. Reflection failures there become VO error 13 for a missing
    /// method and EG_ARG otherwise.
    /// </summary>
    public static unsafe object OleSend(object oComObject, Type oType, string cName, __Usual[] args)
    {
        object oRetVal = null;
        string cMsg = "VULCAN.OLEAUTOOBJECT:OLESEND";
        if (oComObject == null)
        {
            throw Error.NullArgumentError( cMsg, nameof(oComObject), 1 );
        }


        Type oCurrentType = oType;
        oComObject = OleAutoObject.OleUnWrapObject(oComObject, oCurrentType);
        System.Reflection.BindingFlags BindingFlags;
        BindingFlags =  System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.FlattenHierarchy| System.Reflection.BindingFlags.IgnoreCase |System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public;

        System.Reflection.MethodInfo oMethodInfo;
        try
        {
            // GetMethod throws AmbiguousMatchException when several overloads share the name. The
            // outer catch turns that into VO error 56.
            oMethodInfo = oCurrentType.GetMethod(cName, BindingFlags);
            if (oMethodInfo == null)
            {
                oMethodInfo = oCurrentType.GetMethod(cName);
            }
            if (oMethodInfo == null)
            {
                try
                {
                    object[] argList;
                    argList = new object[args.Length];
                    for (int i = 1; i <= args.Length; i++)
                    {
                        argList[i-1] = OleAutoObject.OleUnWrapObject(__Usual.ToObject(args[i-1]));
                    }
                    oRetVal = oCurrentType.InvokeMember(cName, BindingFlags, null, oComObject, argList);
                }
                catch (ArgumentException)
                {
                    throw Error.VOError( (uint)GenCodes.EG_ARG, cMsg, "args", 4u, new __Array(args) );
                }
                catch (System.Reflection.TargetException)
                {
                    throw Error.VOError( (uint)GenCodes.EG_ARG, cMsg, "args", 4u, new __Array(args) );
                }
                catch (MissingMethodException)
                {
                    throw Error.VOError( 13u, cMsg, nameof(cName), 2u, new __Array(new __Usual[] { cName }) );
                }
                catch (Exception)
                {
                    throw Error.VOError( (uint)GenCodes.EG_ARG, cMsg, "args", 4u, new __Array(args) );
                }

            }
            else
            {
                System.Reflection.ParameterInfo[] aParams = oMethodInfo.GetParameters();
                // A method with a single Clipper-convention parameter receives the whole args
                // array as that one argument.
                if (aParams.Length==1 && oMethodInfo.IsDefined(typeof(ClipperCallingConventionAttribute),false) )
                {
                    object[] argList = new object[1];
                    argList[0] = args;
                    oRetVal =  oMethodInfo.Invoke(oComObject, argList);
                }
                else
                if (aParams.Length == 0)
                {
                    oRetVal = oMethodInfo.Invoke(oComObject, null);
                }
                else
                {
                    System.Reflection.ParameterInfo oParam;
                    string namedParameter = "";
                    // oArg has one slot per parameter. nArgs is how many arguments are mapped,
                    // capped at the parameter count, so with 3 parameters and 5 arguments only the
                    // first 3 are examined. Null args maps none.
                    int nParams = aParams.Length;
                    int nArgs;

                    object[] oArg;
                    oArg = new object[nParams];
                    if (args != null)
                        nArgs = Math.Min(args.Length, nParams);
                    else
                        nArgs = 0;
                    // nUsed ends as the count of positional arguments before the first named one.
                    // Slots after it may be filled by name or by defaults.
                    int nUsed = nArgs;

                    for (int i = 1; i <= nArgs; i++)
                    {
                        object oVar;
                        oVar = OleAutoObject.OleUnWrapObject(__Usual.ToObject(args[i-1]));
                        Type oCurType = oVar == null ? typeof(object) : oVar.GetType();
                        // A pointer argument is dereferenced, and the usual it points to is passed
                        // as a value.
                        if (VulcanRTFuncs.Functions.IsPtr(__Usual.op_Implicit(oVar)))
                        {
                            __Usual uPtr = __Usual.op_Implicit(oVar);
                            __Usual* pArg;
                            pArg = (__Usual*) (IntPtr) uPtr;
                            oArg[i-1] = __Usual.ToObject(*pArg);
                        }
                        else if (typeof(NamedArg).IsAssignableFrom(oCurType))
                        {
                            // A named argument ends the positional run and puts its value into the
                            // parameter whose name matches case-insensitively. With no match, the
                            // error reports the argument's position. Example: args (a, NamedArg
                            // "mode"=2) for parameters (x, mode, z) give oArg {a, 2, z's
                            // DefaultValue}.
                            nUsed = Math.Min(i-1, nUsed);
                            var oNamed = (NamedArg) oVar;
                            namedParameter = oNamed.ArgName;
                            bool fFound = false;
                            for (int j = 1; j <= nParams; j++)
                            {
                                oParam = aParams[j-1];
                                if (String.Compare(oParam.Name, namedParameter, System.StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    oArg[j-1] = __Usual.ToObject(oNamed.Value);
                                    fFound = true;
                                    break;
                                }
                            }
                            if (!fFound)
                            {
                                throw Error.VOError( (uint)GenCodes.EG_ARG, cMsg, namedParameter, (uint)i, new __Array(new __Usual[] { __Usual.op_Implicit((object)oNamed) }) );
                            }
                        }
                        else
                        {
                            oArg[i-1] = oVar;
                        }
                    }
                    //set all non-used parameters with defaults:
                    for (int i = nUsed + 1; i <= nParams; i++)
                    {
                        // Only empty slots after the positional run take the parameter's
                        // DefaultValue. Null positional values before nUsed stay null.
                        if (oArg[i-1] == null)
                        {
                            oParam = aParams[i-1];
                            oArg[i-1] = oParam.DefaultValue;
                        }
                    }
                    bool fOk;
                    try
                    {
                        oRetVal = oMethodInfo.Invoke(oComObject,oArg);
                        fOk = true;
                        // Invoke stores out-parameter results back into oArg, and those within the
                        // mapped range are copied to the caller through any pointer arguments.
                        for (int i = 1; i <= nArgs; i++)
                        {
                            oParam = aParams[i-1];
                            if ((oParam.Attributes & System.Reflection.ParameterAttributes.Out) != 0)
                            {
                                if (VulcanRTFuncs.Functions.IsPtr(args[i-1]))
                                {
                                    __Usual* pArg;
                                    pArg = (__Usual*) (IntPtr) args[i-1];
                                    *pArg = __Usual.op_Implicit(oArg[i-1]);
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        fOk = false;
                    }
                    // If the direct Invoke or the write-back threw, the same oArg is retried
                    // through InvokeMember. Argument, target and missing-method failures raise
                    // their errors at once, and any other failure leads to the EG_ARG error below.
                    if (!fOk)
                    {
                        try
                        {
                            oRetVal = oCurrentType.InvokeMember(cName, BindingFlags, null, oComObject, oArg);
                            fOk = true;
                        }
                        catch (ArgumentException)
                        {
                            throw Error.VOError( (uint)GenCodes.EG_ARG, cMsg, cMsg, 1u, new __Array(args) );
                        }
                        catch (System.Reflection.TargetException)
                        {
                            throw Error.VOError( (uint)GenCodes.EG_ARG, cMsg, cMsg, 1u, new __Array(args) );
                        }
                        catch (MissingMethodException)
                        {
                            throw Error.VOError( 13u, cMsg, nameof(cName), 2u, new __Array(new __Usual[] { cName }) );
                        }
                        catch (Exception)
                        {
                            fOk = false;
                        }
                    }
                    if (!fOk)
                    {
                        throw Error.VOError( (uint)GenCodes.EG_ARG, cMsg, cMsg, 1u, new __Array(args) );
                    }
                }
            }
        }
        catch (System.Reflection.AmbiguousMatchException)
        {
            throw Error.VOError( 56u, cMsg, nameof(cName), 2u, new __Array(new __Usual[] { cName }) );
        }
        return oRetVal;
    }
    /// <summary>
    /// Looks up the type for the ProgID without throwing and instantiates it. Any failure,
    /// including an unknown ProgID, returns null.
    /// </summary>
    public static object OleCreateObject(string cProgId)
    {
        object oRetVal = null;
        Type oType;
        try
        {
            oType = Type.GetTypeFromProgID(cProgId,false);
            if (oType != null)
                oRetVal = Activator.CreateInstance(oType);
        }
        catch
        {
        }
        return oRetVal;
    }
    /// <summary>
    /// Each constructor calls this first, so every field starts from a known state before the
    /// object is obtained.
    /// </summary>
    private void __Init()
    {
        _liFuncs = _liVars = -1;
        lOk = false;
        oComObject = null;
        oType = null;
        lDateTimeAsDate = VulcanRTFuncs.Functions.OleDateTimeAsDate();
    }

    /// <summary>
    /// Argument 0 is the member name. The read goes through oType, and the result is rewrapped.
    /// </summary>
    [ClipperCallingConvention(new [] { "cName"})]
    public __Usual NoIVarGet(params __Usual[] args)
    {
        __Usual cName;
        cName = default(__Usual);
        if (args!=null && args.Length > 0)
            cName = args[0];

        object oRetVal = OleAutoObject.__OleIvarGet(oComObject, oType , (string)cName, null);
        return OleAutoObject.OleWrapObject(oRetVal, lDateTimeAsDate);
    }

    /// <summary>
    /// Public fields are read directly. Otherwise InvokeMember fetches the property or field, with
    /// the unwrapped dims as index arguments when they are given and with no arguments otherwise.
    /// For example, dims {2} reads an indexed property at 2.
    /// </summary>
    public static object __OleIvarGet(object oComObject, Type oType, string cName, __Usual[] dims)
    {
        object oRetVal;
        string cMsg = "VULCAN.OLEAUTOOBJECT:__OLEIVARGET";
        if (oComObject == null)
            throw Error.NullArgumentError( cMsg, nameof(oComObject), 1);

        bool fDimensionalIVar = dims != null;
        Type oCurrentType= oType;
        oComObject = OleUnWrapObject(oComObject, oCurrentType);
        System.Reflection.BindingFlags nFlags;
        nFlags = System.Reflection.BindingFlags.GetProperty|System.Reflection.BindingFlags.GetField|System.Reflection.BindingFlags.IgnoreCase |System.Reflection.BindingFlags.FlattenHierarchy| System.Reflection.BindingFlags.Instance|System.Reflection.BindingFlags.Public ;

        System.Reflection.FieldInfo oFieldInfo = oCurrentType.GetField(cName,nFlags);

        if (oFieldInfo != null)
        {
            if (!oFieldInfo.IsPublic)
            {
                throw Error.VOError(16u, cMsg, nameof(cName), 2u, new __Array(new __Usual[] { cName }));
            }
            oRetVal = oFieldInfo.GetValue(oComObject);
        }
        else
        if (fDimensionalIVar)
        {
            object[] argList;
            argList = new object[dims.Length];
            for (int i = 1; i <= dims.Length; i++)
            {
                argList[i-1] = OleAutoObject.OleUnWrapObject(__Usual.ToObject(dims[i-1]));
            }
            oRetVal = oCurrentType.InvokeMember(cName, nFlags, null, oComObject, argList);
        }
        else
            oRetVal = oCurrentType.InvokeMember(cName, nFlags, null, oComObject, null);
        return oRetVal;

    }

}
}
