#pragma warning disable 1591

internal class VersionNumbers
{
	internal const string AssemblyVersion = "1.1.212.0";	
	internal const string AssemblyFileVersion = "1.1.212.0";
	internal const string RDDBaseAssemblyVersion = "1.1.212.0";	
	internal const string CopyRight = "Copyright (c) 2004-2012 Grafx Database Systems, Inc. West Palm Beach, Florida USA";
	internal const string WebSite = "http://www.govulcan.net";
	internal const string REG_KEY = @"HKEY_LOCAL_MACHINE\Software\Grafx\Vulcan.NET\2.0";
	internal const string REG_KEY_DEV = @"HKEY_LOCAL_MACHINE\Software\Grafx\Vulcan.NET_Dev";
	/// <summary>
	/// The {0} placeholder takes the path of the registry key that is missing or damaged.
	/// </summary>
	internal const string REGKEYCORRUPT = "Registry key '{0}' is missing or damaged.  Please run a repair install of Vulcan.NET.";
	internal const string INSTALLPATH = "Installpath";
}
