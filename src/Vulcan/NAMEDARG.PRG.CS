using System.Runtime.InteropServices;
using Vulcan.Runtime;
using Vulcan;

namespace Vulcan
{
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
public class NamedArg
{
    public string ArgName;
    public __Usual Value;

    public NamedArg(string symArgName, __Usual uValue)
    {
        ArgName = symArgName;
        Value = uValue;
    }

    public override string ToString()
    {
        string retValue = "";
        try
        {
            retValue = (string)((__Usual)("NamedArg{ " + ArgName + ": ") + Value + (__Usual)" }");
        }
        catch
        {
        }
        return retValue;
    }
}
}
