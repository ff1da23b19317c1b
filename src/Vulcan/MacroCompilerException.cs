/*
 * Exception for a failed macro compilation that keeps the input text and pulls a numeric error
 * code out of the message.
 */
using System;

namespace Vulcan
{
	public class MacroCompilerException: ApplicationException
	{
		private string _input;
		private int _errnum;

		public MacroCompilerException(string message, string input)
			: base(message)
		{
			_input = input;
			_errnum = 0;
			// Matches the first "VN" followed by four digits and a colon, so "VN1234: ..." yields
			// 1234. With no match, ErrorNumber stays 0.
			System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("(?:VN(\\d{4}):)");
			System.Text.RegularExpressions.Match m = regex.Match(message); 
			if (m != null && m.Success)
				int.TryParse(m.Groups[1].Value,out _errnum);
		}

		private string Input { get { return _input; } }
		
		/// <summary>
		/// Adds the stored input, quoted, after the standard exception text.
		/// </summary>
		public override string ToString()
		{
			return base.ToString() + Environment.NewLine + Environment.NewLine +
				"Input: \"" + _input + "\"" + Environment.NewLine;
		}
		
		public int ErrorNumber { get { return _errnum; } }	
	}
}
