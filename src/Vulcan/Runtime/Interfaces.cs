using System;
using System.Reflection;

namespace Vulcan.Runtime
{
	/// <summary>
	/// A compiled block that the runtime and the storage drivers evaluate: Vulcan.Codeblock and
	/// RuntimeCodeblock implement it.
	/// </summary>
	public interface ICodeblock
	{
		object EvalBlock(params object[] args);
		int PCount();
	}

	/// <summary>
	/// Turns the text of an expression or of a codeblock into a block; State.MacroCompiler holds one.
	/// </summary>
	public interface IMacroCompiler
	{
		ICodeblock Compile(string macro, bool voCompatibleSyntax, Module module, ref bool isCodeblock);
	}

	/// <summary>
	/// A numeric value with its display width and decimals.
	/// </summary>
	public interface IFloat
	{
		double Value { get; set; }
		int Digits { get; set; }
		int Decimals { get; set; }
	}

	/// <summary>
	/// A date value of the runtime.
	/// </summary>
	public interface IDate
	{
		bool IsEmpty { get; }
		DateTime Value { get; }
	}

	/// <summary>
	/// The body of a RuntimeCodeblock: takes the block's arguments, returns its value.
	/// </summary>
	public delegate object RuntimeCodeblockDelegate(object[] args);

	/// <summary>
	/// Generic error codes; ErrString gives the text of each.
	/// </summary>
	public enum GenCodes : uint
	{
		EG_ARG = 1,
		EG_SYNTAX = 7,
		EG_OPEN = 21,
		EG_UNSUPPORTED = 30,
		EG_CORRUPTION = 32,
		EG_DATATYPE = 33,
		EG_UNKNOWN = 59
	}

	/// <summary>
	/// Subcodes of the storage drivers' errors; the member names are resource keys.
	/// </summary>
	public enum SubCodes : uint
	{
		EDB_SEEK = 1001,
		EDB_GOTO = 1003,
		EDB_RELATION = 1004,
		EDB_USE = 1005,
		EDB_ORDERNAME = 1006,
		EDB_ORDERBAG = 1008,
		EDB_WRONGFIELDNAME = 1009,
		EDB_BADALIAS = 1010,
		EDB_DUPALIAS = 1011,
		EDB_FILTER = 1012,
		EDB_BLOBPOS = 1017,
		EDB_SELECT = 1018,
		EDB_KEYEXPR = 1022,
		EDB_CREATEINSTANCE = 1030,
		EDB_AREANUMBER = 1031,
		EDB_NOFREEAREA = 1032,
		EDB_NOTARGETFIELDS = 1035,
		EDB_FIELDMAP = 1041,
		EDB_NOTABLE = 1050,
		EDB_NOFIELDS = 1110,
		EDB_EXPRESSION = 1111,
		EDB_DRIVERLOAD = 1112,
		ERDD_UNSUPPORTED = 1121,
		// a value of the wrong type or too wide for its field; VODBFieldPut raises it
		ERDD_DATATYPE = 1122
	}
}
