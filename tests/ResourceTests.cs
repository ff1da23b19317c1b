// The runtime's embedded texts and collation tables (issue 4).
using Vulcan;
using VulcanRTFuncs;
using Xunit;

namespace BrateRa.Tests
{
	public class ResourceTests
	{
		[Fact]
		public void UsualTypeErrorNamesOperationAndArguments()
		{
			__Usual logic = true;
			__Usual date = new __VODate(2020, 1, 2);
			// Adding a logical and a date raises an Error whose message names the operator, the
			// description and each argument with its value and type.
			Error e = Assert.Throws<Error>(() => logic + date);
			string text = e.Message;
			Assert.Contains("Function: +", text);
			Assert.Contains("Description: The argument has a type this operation does not accept.", text);
			Assert.Contains("Argument 1: True (type LOGIC)", text);
			Assert.Contains("(type DATE)", text);
		}

		[Fact]
		public void ErrStringAndDosErrStringGiveTexts()
		{
			// A known code gives its own text, and any code without a text, such as 60 or 9999,
			// gives the shared unknown-number text.
			Assert.Equal("The value has the wrong data type.", Functions.ErrString(33));
			Assert.Equal("The error number is not known.", Functions.ErrString(60));
			Assert.Equal("The file was not found.", Functions.DosErrString(2));
			Assert.Equal("The error number is not known.", Functions.DosErrString(9999));
		}

		[Fact]
		public void GermanTableOrdersClipperCollation()
		{
			// SetCollation returns the previous collation, which finally restores together with
			// the built-in nation table.
			string old = Functions.SetCollation("CLIPPER");
			try
			{
				Assert.True(Functions.SetNatDll("GERMAN"));
				// the nation table puts lower case next to its capital: a < B < b < Z
				Assert.True(Functions.__StringCompare("apfel", "Birne") < 0);
				Assert.True(Functions.__StringCompare("birne", "Zebra") < 0);
				// an umlaut sorts with its base letter
				Assert.True(Functions.__StringCompare("\u00e4pfel", "birne") < 0);
				// Only the nation table changes here; the collation stays CLIPPER.
				Functions.SetNatDll("VO28NAT");
				// the built-in table orders by code: all capitals first
				Assert.True(Functions.__StringCompare("apfel", "Birne") > 0);
			}
			finally
			{
				Functions.SetNatDll("VO28NAT");
				Functions.SetCollation(old);
			}
		}

		[Fact]
		public void SetLiteralReturnsTheLiteralTexts()
		{
			string[] texts = { "T", "F", ".T.", ".F.", "Y", "N", "Yes", "No" };
			// The eight literal texts follow RT_MSG_LITERAL in order, from offset 1 to 8.
			for (int i = 0; i < texts.Length; i++)
				Assert.Equal(texts[i], (string)Functions.SetLiteral((uint)VOStringResources.RT_MSG_LITERAL + (uint)i + 1u));
			// Replaces the long yes text. A query with true as the third argument returns the
			// replacement "Ja", while the plain query still returns "Yes".
			Functions.SetLiteral((uint)VOStringResources.RT_MSG_LONG_YES, "Ja");
			Assert.Equal("Ja", (string)Functions.SetLiteral((uint)VOStringResources.RT_MSG_LONG_YES, __Usual._NIL, true));
			Assert.Equal("Yes", (string)Functions.SetLiteral((uint)VOStringResources.RT_MSG_LONG_YES));
		}

		[Fact]
		public void VOSprintfLoadsStringTableText()
		{
			// Given only a resource number, VO_Sprintf returns that string table text.
			Assert.Equal("Yes", Functions.VO_Sprintf((uint)VOStringResources.RT_MSG_LONG_YES));
		}
	}
}
