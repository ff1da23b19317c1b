/*
 * InitializeRuntime records the module of the application's function class as the app module,
 * turns off the VO11 compiler option and resets runtime settings. It wraps any failure in an
 * exception that keeps the original as its inner exception. RunInitProcs only resets settings.
 */
#pragma warning disable 1591

using System;
using Vulcan;
using Vulcan.Runtime;
using VulcanRTFuncs;


	internal class RuntimeInit 
	{

		internal static void InitializeRuntime()
		{
			try
			{
				Vulcan.Runtime.State.AppModule = typeof(BrateRa.Exe.Functions).Module;
				Vulcan.Runtime.State.CompilerOptionVO11 = false;
				VulcanRTFuncs.Functions.ResetSettings();
			}
			catch (System.Exception ex)
			{
				throw new System.Exception("Error when executing code in INIT procedure", ex);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public static void RunInitProcs() => Functions.ResetSettings();
	} // Module 
