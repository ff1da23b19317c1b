/*
 * Holds one DateTime built from an OLE Automation number, a date or a string, and exposes its date
 * and time parts separately. Date setters keep the current time of day and time setters keep the
 * current date, so the two parts can be set in either order. AsReal8 returns the value as an OLE
 * Automation double.
 */
using System;
using System.Runtime.InteropServices;
using Vulcan.Runtime;
using Vulcan;

namespace Vulcan
{
[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
public class OleDateTime
{
    protected DateTime dt;

    public OleDateTime(params __Usual[] args)
    {
        // With no arguments or an unhandled first argument, dt stays at DateTime's default.
        __Usual uValue = default(__Usual);
        if (args != null && args.Length > 0)
            uValue = args[0];

        if (VulcanRTFuncs.Functions.IsNumeric(uValue))
            // treat as OLE Automation Date - a double is REQUIRED
            dt = DateTime.FromOADate((double)uValue);
        else if (VulcanRTFuncs.Functions.IsDate(uValue))
            dt = ((__VODate)uValue).ToDateTime();
        else if (VulcanRTFuncs.Functions.IsString(uValue))
            dt = DateTime.Parse((string)uValue);
    }

    public virtual string ToString(IFormatProvider provider)
    {
        return dt.ToString(provider);
    }

    public virtual string ToString(string s, IFormatProvider fp)
    {
        return dt.ToString(s, fp);
    }

    public override string ToString()
    {
        return dt.ToString();
    }

    public __VODate DateVal
    {
        get
        {
            return (__VODate)dt;
        }
        set
        {
            var date = value.ToDateTime();
            dt = new DateTime(date.Year, date.Month, date.Day, dt.Hour, dt.Minute, dt.Second, dt.Millisecond);
        }
    }

    public string TimeString
    {
        get
        {
            return dt.TimeOfDay.ToString();
        }
        set
        {
            var t = TimeSpan.Parse(value);
            // Whole days in the parsed span are dropped: "1.02:30:00" sets 02:30:00.
            dt = new DateTime(dt.Year,dt.Month,dt.Day,t.Hours,t.Minutes,t.Seconds,t.Milliseconds);
        }

    }

    public string AsString()
    {
        return dt.ToString();
    }

    public DateTime DateTime
    {
        get{ 
            return dt;
        }
        set
        {
            dt = value;
        }
    }
    
    public __VOFloat TimeVal
    {
        get
        {
            // Returns only the time of day as a fraction of a day, e.g. 18:00 gives 0.75.
            return (__VOFloat)dt.TimeOfDay.TotalDays;
        }
        set
        {
            // The value is a fraction of a day, and whole days are dropped: 0.25 and 1.25 both
            // give 06:00:00.
            var t = TimeSpan.FromDays((double)value);
            dt = new DateTime(dt.Year,dt.Month,dt.Day,t.Hours,t.Minutes,t.Seconds,t.Milliseconds);
        }
    }



    public double AsReal8()
    {
        return dt.ToOADate();
    }
}
}
