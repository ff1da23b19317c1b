// VulcanMacroCompiler: a small working stand-in for the runtime's macro compiler, written for this
// project. It compiles the expression texts the runtime hands it (Evaluate, MCompile, FieldBlock,
// filters and keys of the work areas) into RuntimeCodeblock closures that compute through __Usual's
// own operators and conversions and call the runtime's public functions.
// Syntax: numbers, '..' and ".." strings, .T. .F. NIL, names (a block parameter, else a field of the
// current work area), alias->field, calls f(a, ..), IIF/IF, := on a parameter or a field,
// + - * / % ^ ** = == != <> # < <= > >= $ .AND. .OR. .NOT. ! ( ), codeblocks {|a, b| e, e}, arrays {e, e}.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Vulcan.Runtime;
using VulcanRTFuncs;

namespace Vulcan
{
	using E = Func<__Usual[], __Usual>;

	public class MacroCompiler
	{
		/// <summary>
		/// The token table has no '[', ']' or a lone ':', so in this stub a macro with an array
		/// subscript such as a[1] or a send such as o:Name fails in Lex as "unexpected", while the
		/// runtime's own macro compiler accepts these xBase expressions.
		/// </summary>
		static readonly string[] ops = { ":=", "==", "!=", "<>", "<=", ">=", "**", "->", "+", "-", "*", "/", "%", "^", "=", "#", "<", ">", "$", "!", "(", ")", "{", "}", "|", "," };
		static Dictionary<string, List<MethodInfo>> funcs;
		static readonly Dictionary<Type, MethodInfo> convs = new Dictionary<Type, MethodInfo>();

		string text;
		List<string> toks;	// numbers, strings (with their opening quote), names, .WORD.s, operators
		int pos;	// the next token
		List<string> pars = new List<string>();

		/// <summary>Compiles a macro text; a codeblock text gives that block, any other text a block of PCount -1 that computes it.</summary>
		public ICodeblock Compile(string macro, bool voCompatibleSyntax, Module module) => new MacroCompiler().Run(macro);

		ICodeblock Run(string macro)
		{
			text = macro ?? "";
			Lex();
			ICodeblock blk;
			if (Peek(0) == "{" && Peek(1) == "|")
				blk = Block();
			else
			{
				E e = Expr();
				blk = new RuntimeCodeblock(a => __Usual.ToObject(e(new __Usual[0])), -1);
			}
			if (pos < toks.Count)
				Fail("unexpected '" + toks[pos] + "'");
			return blk;
		}

		void Fail(string msg)
		{
			throw new MacroCompilerException("VN1001: syntax error: " + msg, text);
		}

		void Lex()
		{
			toks = new List<string>();
			string s = text;
			for (int i = 0, j; i < s.Length; i = j)
			{
				char c = s[i];
				j = i + 1;
				if (char.IsWhiteSpace(c))
					continue;
				if (c == '\'' || c == '"')
				{
					j = s.IndexOf(c, i + 1) + 1;
					if (j == 0)
						Fail("unterminated string");
					toks.Add(s.Substring(i, j - i - 1));
					continue;
				}
				if (char.IsDigit(c) || c == '.' && j < s.Length && char.IsDigit(s[j]))
					while (j < s.Length && (char.IsDigit(s[j]) || s[j] == '.' && j + 1 < s.Length && char.IsDigit(s[j + 1])))
						j++;
				else if (char.IsLetter(c) || c == '_')
					while (j < s.Length && (char.IsLetterOrDigit(s[j]) || s[j] == '_'))
						j++;
				else if (c == '.')
				{
					j = s.IndexOf('.', j) + 1;
					if (j == 0)
						Fail("'.' without its closing '.'");
				}
				else
				{
					string op = Array.Find(ops, o => string.CompareOrdinal(s, i, o, 0, o.Length) == 0);
					if (op == null)
						Fail("unexpected '" + c + "'");
					j = i + op.Length;
				}
				toks.Add(c == '.' && !char.IsDigit(s[i + 1]) ? s.Substring(i, j - i).ToUpperInvariant() : s.Substring(i, j - i));
			}
		}

		string Peek(int k) => pos + k < toks.Count ? toks[pos + k] : null;

		void Take(string t)
		{
			if (Peek(0) != t)
				Fail("'" + t + "' expected");
			pos++;
		}

		static bool IsName(string t) => t != null && (char.IsLetter(t[0]) || t[0] == '_');

		string Name()
		{
			if (!IsName(Peek(0)))
				Fail("name expected");
			return toks[pos++];
		}

		// e, e, .. up to the closing token, which it takes
		List<E> Exprs(string close)
		{
			var list = new List<E>();
			while (Peek(0) != close)
			{
				if (list.Count > 0)
					Take(",");
				list.Add(Expr());
			}
			Take(close);
			return list;
		}

		int Param(string name) => pars.FindIndex(x => string.Equals(x, name, StringComparison.OrdinalIgnoreCase));

		// {|a, b| e, e}: the parameters form the frame the body's closures read and write
		RuntimeCodeblock Block()
		{
			List<string> outer = pars;
			pars = new List<string>();
			Take("{");
			Take("|");
			while (Peek(0) != "|")
			{
				if (pars.Count > 0)
					Take(",");
				pars.Add(Name());
			}
			Take("|");
			List<E> body = Exprs("}");
			int n = pars.Count;
			pars = outer;
			return new RuntimeCodeblock(a =>
			{
				var f = new __Usual[n];
				for (int i = 0; i < n; i++)
					f[i] = a != null && i < a.Length ? ToUsual(a[i]) : __Usual._NIL;
				__Usual r = __Usual._NIL;
				foreach (E e in body)
					r = e(f);
				return __Usual.ToObject(r);
			}, n);
		}

		// name := e, alias->name := e; otherwise the operators from the weakest binding on
		E Expr()
		{
			int s = pos;
			E e = Left(And, ".OR.");
			if (Peek(0) != ":=")
				return e;
			bool plain = pos == s + 1 && IsName(toks[s]), aliased = pos == s + 3 && toks[s + 1] == "->";
			string name = toks[aliased ? s + 2 : s], alias = toks[s];
			pos++;
			E v = Expr();
			int i = Param(name);
			if (plain && i >= 0)
				return f => f[i] = v(f);
			if (plain)
				return f => Functions.__FieldSet(name, v(f));
			if (!aliased)
				Fail("':=' needs a name on its left");
			return f => Functions.__FieldSetWa(alias, name, v(f));
		}

		E Left(Func<E> next, params string[] set)
		{
			E l = next();
			while (Array.IndexOf(set, Peek(0)) >= 0)
			{
				string o = toks[pos++];
				l = Bin(o, l, next());
			}
			return l;
		}

		E And() => Left(Not, ".AND.");
		E Rel() => Left(Add, "=", "==", "!=", "<>", "#", "<", "<=", ">", ">=", "$");
		E Add() => Left(Mul, "+", "-");
		E Mul() => Left(Pow, "*", "/", "%");
		E Pow() => Left(Unary, "^", "**");

		E Not()
		{
			if (Peek(0) != ".NOT." && Peek(0) != "!")
				return Rel();
			pos++;
			E a = Not();
			return f => !a(f);
		}

		E Unary()
		{
			if (Peek(0) == "+" || Peek(0) == "-")
			{
				bool neg = toks[pos++] == "-";
				E a = Unary();
				return neg ? f => -a(f) : a;
			}
			return Primary();
		}

		static E Bin(string o, E a, E b)
		{
			switch (o)
			{
				case ".OR.": return f => (bool)a(f) || (bool)b(f);
				case ".AND.": return f => (bool)a(f) && (bool)b(f);
				case "=": return f => __Usual.__InexactEquals(a(f), b(f));
				case "==": return f => a(f) == b(f);
				case "<": return f => a(f) < b(f);
				case "<=": return f => a(f) <= b(f);
				case ">": return f => a(f) > b(f);
				case ">=": return f => a(f) >= b(f);
				case "$": return f => Functions.InStr((string)a(f), (string)b(f));
				case "+": return f => a(f) + b(f);
				case "-": return f => a(f) - b(f);
				case "*": return f => a(f) * b(f);
				case "/": return f => a(f) / b(f);
				case "%": return f => a(f) % b(f);
				case "^": case "**": return f => __Usual.__Pow(a(f), b(f));
				default: return f => __Usual.__InexactNotEquals(a(f), b(f));	// != <> #
			}
		}

		E Primary()
		{
			string t = Peek(0);
			if (t == null)
				Fail("unexpected end of text");
			char c = t[0];
			if (c == '\'' || c == '"')
			{
				__Usual s = t.Substring(1);
				pos++;
				return f => s;
			}
			if (char.IsDigit(c) || c == '.' && t.Length > 1 && char.IsDigit(t[1]))
			{
				__Usual n = Number(t);
				pos++;
				return f => n;
			}
			if (t == "{" && Peek(1) != "|")
			{
				pos++;
				E[] a = Exprs("}").ToArray();
				return f => new __Array(Array.ConvertAll(a, x => x(f)));
			}
			if (t == "{")
			{
				int s = pos;
				Codeblock cb = new _Codeblock(Block(), string.Join(" ", toks.GetRange(s, pos - s)));
				return f => cb;
			}
			pos++;
			switch (t)
			{
				case ".T.": case ".Y.": return f => true;
				case ".F.": case ".N.": return f => false;
				case "(":
					E e = Expr();
					Take(")");
					return e;
			}
			if (!IsName(t))
				Fail("unexpected '" + t + "'");
			if (Peek(0) == "(")
				return Call(t);
			if (Peek(0) == "->")
			{
				pos++;
				string field = Name();
				return f => Functions.__FieldGetWa(t, field);
			}
			if (string.Equals(t, "NIL", StringComparison.OrdinalIgnoreCase))
				return f => __Usual._NIL;
			int i = Param(t);
			if (i >= 0)
				return f => f[i];
			return f => Functions.__FieldGet(t);
		}

		static __Usual Number(string t)
		{
			int dot = t.IndexOf('.');
			if (dot >= 0)
				return new __VOFloat(double.Parse(t, CultureInfo.InvariantCulture), t.Length - dot - 1);
			if (int.TryParse(t, NumberStyles.None, CultureInfo.InvariantCulture, out int i))
				return i;
			if (long.TryParse(t, NumberStyles.None, CultureInfo.InvariantCulture, out long l))
				return l;
			return double.Parse(t, CultureInfo.InvariantCulture);
		}

		E Call(string name)
		{
			Take("(");
			E[] a = Exprs(")").ToArray();
			if (string.Equals(name, "IIF", StringComparison.OrdinalIgnoreCase) || string.Equals(name, "IF", StringComparison.OrdinalIgnoreCase))
			{
				// only the branch chosen runs
				if (a.Length != 3)
					Fail(name + " needs three arguments");
				return f => (bool)a[0](f) ? a[1](f) : a[2](f);
			}
			MethodInfo[] ms = Methods(name);
			if (ms.Length == 0 && !ProgramFunction(name))
				throw new MacroCompilerException("VN2800: unknown function: " + name, text);
			return f =>
			{
				var v = new __Usual[a.Length];
				for (int i = 0; i < a.Length; i++)
					v[i] = a[i](f);
				return Invoke(name, ms, v);
			};
		}

		// The public functions of the runtime by name, ignoring case
		static MethodInfo[] Methods(string name)
		{
			lock (convs)
			{
				if (funcs == null)
				{
					funcs = new Dictionary<string, List<MethodInfo>>(StringComparer.OrdinalIgnoreCase);
					foreach (MethodInfo m in typeof(Functions).GetMethods(BindingFlags.Public | BindingFlags.Static))
					{
						if (m.ContainsGenericParameters || m.ReturnType.IsPointer || Array.Exists(m.GetParameters(), x => x.ParameterType.IsPointer || x.ParameterType.IsByRef && x.ParameterType.GetElementType().IsPointer))
							continue;
						if (!funcs.TryGetValue(m.Name, out List<MethodInfo> l))
							funcs.Add(m.Name, l = new List<MethodInfo>());
						l.Add(m);
					}
				}
				return funcs.TryGetValue(name, out List<MethodInfo> found) ? found.ToArray() : new MethodInfo[0];
			}
		}

		// Whether _CallClipFunc finds a function of the program's own by that name
		static bool ProgramFunction(string name)
		{
			foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				var at = (Vulcan.Internal.VulcanClassLibraryAttribute)Attribute.GetCustomAttribute(asm, typeof(Vulcan.Internal.VulcanClassLibraryAttribute));
				Type t = at == null ? null : asm.GetType(at.globalClassName);
				if (t != null && t.GetMethod(name, BindingFlags.IgnoreCase | BindingFlags.Static | BindingFlags.Public, null, new[] { typeof(__Usual[]) }, null) != null)
					return true;
			}
			return false;
		}

		// Calls the overload the arguments fit best; a name the runtime lacks goes to the program's own functions
		static __Usual Invoke(string name, MethodInfo[] ms, __Usual[] a)
		{
			if (ms.Length == 0)
				return Functions._CallClipFunc(name, new __Array(a));
			MethodInfo best = null;
			object[] bestArgs = null;
			int bestScore = -1;
			foreach (MethodInfo m in ms)
			{
				int score = 0;
				object[] args = Bind(m, a, ref score);
				if (args != null && score > bestScore)
				{
					best = m;
					bestArgs = args;
					bestScore = score;
				}
			}
			if (best == null)
				throw Error.ArgumentError(name.ToUpperInvariant(), "", 1u, new __Array(a));
			object r = null;
			try
			{
				r = best.Invoke(null, bestArgs);
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
			return best.ReturnType == typeof(void) ? __Usual._NIL : ToUsual(r);
		}

		static object[] Bind(MethodInfo m, __Usual[] a, ref int score)
		{
			ParameterInfo[] ps = m.GetParameters();
			int n = ps.Length;
			bool rest = n > 0 && ps[n - 1].ParameterType == typeof(__Usual[]) && ps[n - 1].IsDefined(typeof(ParamArrayAttribute), false);
			if (rest)
				n--;
			else
				score++;
			if (a.Length > n && !rest)
				return null;
			var r = new object[ps.Length];
			for (int i = 0; i < n; i++)
			{
				Type t = ps[i].ParameterType;
				if (t.IsByRef)
					t = t.GetElementType();
				if (i < a.Length)
				{
					if (!Conv(a[i], t, ref r[i], ref score))
						return null;
				}
				else if (!ps[i].IsOptional)
					return null;
				else
					r[i] = ps[i].HasDefaultValue && ps[i].DefaultValue != null ? ps[i].DefaultValue : t.IsValueType ? Activator.CreateInstance(t) : null;
			}
			if (rest)
			{
				var v = new __Usual[Math.Max(a.Length - n, 0)];
				if (v.Length > 0)
					Array.Copy(a, n, v, 0, v.Length);
				r[n] = v;
				score += v.Length;
			}
			return r;
		}

		// An argument for a typed parameter: as it is, or through __Usual's own implicit conversions
		static bool Conv(__Usual u, Type t, ref object r, ref int score)
		{
			object o = __Usual.ToObject(u);
			if (t == typeof(__Usual) || t == typeof(object))
			{
				r = t == typeof(object) ? o : u;
				score++;
				return true;
			}
			if (o != null && t.IsInstanceOfType(o))
			{
				r = o;
				score += 2;
				return true;
			}
			MethodInfo cv;
			lock (convs)
				if (!convs.TryGetValue(t, out cv))
					convs[t] = cv = Array.Find(typeof(__Usual).GetMethods(BindingFlags.Public | BindingFlags.Static), x => x.Name == "op_Implicit" && x.ReturnType == t && x.GetParameters()[0].ParameterType == typeof(__Usual));
			if (o == null ? cv == null && t.IsValueType : cv == null || !Numeric(o.GetType()) || !Numeric(t))
				return false;
			r = cv == null ? null : cv.Invoke(null, new object[] { u });
			return true;
		}

		static bool Numeric(Type t)
		{
			TypeCode c = Type.GetTypeCode(t);
			return c >= TypeCode.SByte && c <= TypeCode.Decimal || t == typeof(__VOFloat);
		}

		static __Usual ToUsual(object o)
		{
			if (o == null)
				return __Usual._NIL;
			if (o is Codeblock cb)
				return cb;
			return new __Usual(o);
		}
	}
}
