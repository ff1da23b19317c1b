/*
 * Keeps a name-keyed table of storage drivers, each recorded by assembly and type name and
 * resolved to a Type only when Load is called. The static constructor registers the built-in
 * drivers. Find and Add both upper-case the name, so lookups ignore case.
 */
using System;
using System.Collections;
using System.Reflection;

namespace Vulcan.Runtime
{
    /// <summary>
    /// The RegisteredRDD class.
    /// </summary>
    internal class RegisteredRDD
    {
        /// <summary>
        /// Keyed by the upper-cased driver name; the values are RegisteredRDD entries.
        /// </summary>
        public static Hashtable RDDs;
        public string AssemblyName = "";
        public System.Reflection.Assembly Assembly;
        public string RddName = "";
        public string TypeName = "";
        public Type RddType;

        static RegisteredRDD()
        {
            RDDs = new Hashtable();
            Add(new RegisteredRDD("VulcanRDD", "DBF", "Vulcan.RDD.DBF"));
            Add(new RegisteredRDD("VulcanRDD", "CAVODBF", "Vulcan.RDD.DBF"));
            Add(new RegisteredRDD("VulcanRDD", "DBFNTX", "Vulcan.RDD.DBFNTX"));
            Add(new RegisteredRDD("VulcanRDD", "DBFBLOB", "Vulcan.RDD.DBFBLOB"));
            Add(new RegisteredRDD("VulcanRDD", "DBFMEMO", "Vulcan.RDD.DBFMEMO"));
            Add(new RegisteredRDD("VulcanDBFCDX", "_DBFCDX", "Vulcan.RDD._DBFCDX"));
            Add(new RegisteredRDD("VulcanDBFFPT", "DBFCDX", "Vulcan.RDD.DBFCDX"));
        }

        /// <summary>
        /// Fills every field from the type, so Load has nothing left to resolve.
        /// </summary>
        public RegisteredRDD(string cRddName, Type oType)
        {
            RddName = cRddName;
            RddType = oType;
            TypeName = oType.FullName;
            Assembly = oType.Assembly;
            AssemblyName = oType.Assembly.GetName().Name;
        }

        public RegisteredRDD(string _AssemblyName, __Usual _RddName, string _TypeName)
        {
            AssemblyName = _AssemblyName;
            RddName = (string)_RddName;
            TypeName = _TypeName;
        }

        public static bool Add(RegisteredRDD oRDD)
        {
            string cName = oRDD.RddName.ToUpperInvariant();
            // An existing name is kept and the new entry ignored, so the first registration wins.
            if (RDDs.ContainsKey(cName))
            {
                return false;
            }
            else
            {
                RDDs.Add(cName, oRDD);
            }
            return true;
        }

        public void Load()
        {
            // Entries that are already resolved return at once.
            if (RddType == null)
            {
                if (Assembly == null)
                {
                    try
                    {
                        string cVulcanRtName;
                        cVulcanRtName = typeof(RegisteredRDD).Assembly.FullName;
                        // Appends this runtime assembly's full name, from its first comma on, to
                        // the driver's assembly name, so the driver is loaded with the same
                        // version, culture and key.
                        cVulcanRtName = AssemblyName + VulcanRTFuncs.Functions.SubStr2(cVulcanRtName, VulcanRTFuncs.Functions.At(",", cVulcanRtName));
                        Assembly = System.Reflection.Assembly.Load(cVulcanRtName);
                    }
                    catch (Exception)
                    {
                        // A failed load leaves Assembly null, so the next Load call tries again.
                        RddType = null;
                    }
                }

                if (Assembly != null)
                {
                    // GetType returns null when the assembly lacks the type, so RddType can still
                    // be null after Load.
                    RddType = Assembly.GetType(TypeName);
                }
            }
            return;
        }

        /// <summary>
        /// Upper-cases the name to match Add; unknown names give null.
        /// </summary>
        public static RegisteredRDD Find(string cRddName)
        {
            cRddName = cRddName.ToUpperInvariant();
            if (RDDs.ContainsKey(cRddName))
            {
                return (RegisteredRDD)RDDs[cRddName];
            }
            return null;
        }
    }
}
