// Stand-in for Utage's expression parser: boolean expressions over scenario parameters, such as
// `flag`, `!flag`, `a==1`, `a>=2 && b`, `(a+1)*2 < b || name=="Lucifer"`.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Utage
{
    /// <summary>
    /// A parsed expression. Operators, loosest first: || ; &amp;&amp; ; == != ; &lt; &lt;= &gt; &gt;= ; + - ; * / % ;
    /// unary ! and -; operands are numbers, "strings" or 'strings', true, false, parameter names
    /// (letters, digits, _ . [ ]) and parentheses. An unknown parameter counts as 0, "" or false.
    /// </summary>
    public class ExpressionParser
    {
        private readonly string _exp;
        private readonly List<string> _tokens = new List<string>();
        private readonly Func<Func<string, object>, object> _root;
        private int _pos;

        public ExpressionParser(string exp)
        {
            _exp = exp ?? string.Empty;
            try
            {
                Tokenize();
                if (_tokens.Count == 0) throw new FormatException("empty expression");
                _root = ParseOr();
                if (_pos < _tokens.Count) throw new FormatException($"unexpected '{_tokens[_pos]}'");
            }
            catch (FormatException e)
            {
                ErrorMsg = $"Expression error in \"{_exp}\": {e.Message}";
            }
        }

        /// <summary>Null when the expression parsed.</summary>
        public string ErrorMsg { get; }

        public string Exp => _exp;

        internal object Calc(Func<string, object> getParameter) => _root(getParameter);

        // ---- tokens ----

        private static bool IsNameChar(char c) => char.IsLetterOrDigit(c) || c == '_' || c == '.' || c == '[' || c == ']';

        private void Tokenize()
        {
            var i = 0;
            while (i < _exp.Length)
            {
                var c = _exp[i];
                if (char.IsWhiteSpace(c))
                {
                    i++;
                }
                else if (c == '"' || c == '\'')
                {
                    var end = _exp.IndexOf(c, i + 1);
                    if (end < 0) throw new FormatException("unterminated string");
                    _tokens.Add(_exp.Substring(i, end - i + 1));
                    i = end + 1;
                }
                else if (char.IsDigit(c))
                {
                    var start = i;
                    while (i < _exp.Length && (char.IsDigit(_exp[i]) || _exp[i] == '.')) i++;
                    _tokens.Add(_exp.Substring(start, i - start));
                }
                else if (IsNameChar(c))
                {
                    var start = i;
                    while (i < _exp.Length && IsNameChar(_exp[i])) i++;
                    _tokens.Add(_exp.Substring(start, i - start));
                }
                else
                {
                    var two = i + 1 < _exp.Length ? _exp.Substring(i, 2) : null;
                    if (two == "&&" || two == "||" || two == "==" || two == "!=" || two == "<=" || two == ">=")
                    {
                        _tokens.Add(two);
                        i += 2;
                    }
                    else if ("!<>+-*/%()".IndexOf(c) >= 0)
                    {
                        _tokens.Add(c.ToString());
                        i++;
                    }
                    else
                    {
                        throw new FormatException($"unexpected '{c}' at {i}");
                    }
                }
            }
        }

        private bool Accept(string token)
        {
            if (_pos < _tokens.Count && _tokens[_pos] == token)
            {
                _pos++;
                return true;
            }
            return false;
        }

        // ---- grammar ----

        private Func<Func<string, object>, object> ParseOr()
        {
            var left = ParseAnd();
            while (Accept("||"))
            {
                var l = left;
                var r = ParseAnd();
                left = p => ToBool(l(p)) || ToBool(r(p));
            }
            return left;
        }

        private Func<Func<string, object>, object> ParseAnd()
        {
            var left = ParseEquality();
            while (Accept("&&"))
            {
                var l = left;
                var r = ParseEquality();
                left = p => ToBool(l(p)) && ToBool(r(p));
            }
            return left;
        }

        private Func<Func<string, object>, object> ParseEquality()
        {
            var left = ParseRelation();
            while (true)
            {
                var l = left;
                if (Accept("=="))
                {
                    var r = ParseRelation();
                    left = p => AreEqual(l(p), r(p));
                }
                else if (Accept("!="))
                {
                    var r = ParseRelation();
                    left = p => !AreEqual(l(p), r(p));
                }
                else
                {
                    return left;
                }
            }
        }

        private Func<Func<string, object>, object> ParseRelation()
        {
            var left = ParseSum();
            while (true)
            {
                var l = left;
                if (Accept("<"))
                {
                    var r = ParseSum();
                    left = p => ToNumber(l(p)) < ToNumber(r(p));
                }
                else if (Accept("<="))
                {
                    var r = ParseSum();
                    left = p => ToNumber(l(p)) <= ToNumber(r(p));
                }
                else if (Accept(">"))
                {
                    var r = ParseSum();
                    left = p => ToNumber(l(p)) > ToNumber(r(p));
                }
                else if (Accept(">="))
                {
                    var r = ParseSum();
                    left = p => ToNumber(l(p)) >= ToNumber(r(p));
                }
                else
                {
                    return left;
                }
            }
        }

        private Func<Func<string, object>, object> ParseSum()
        {
            var left = ParseProduct();
            while (true)
            {
                var l = left;
                if (Accept("+"))
                {
                    var r = ParseProduct();
                    left = p =>
                    {
                        object a = l(p), b = r(p);
                        return a is string || b is string ? (object)(ToText(a) + ToText(b)) : Arithmetic(a, b, '+');
                    };
                }
                else if (Accept("-"))
                {
                    var r = ParseProduct();
                    left = p => Arithmetic(l(p), r(p), '-');
                }
                else
                {
                    return left;
                }
            }
        }

        private Func<Func<string, object>, object> ParseProduct()
        {
            var left = ParseUnary();
            while (_pos < _tokens.Count && (_tokens[_pos] == "*" || _tokens[_pos] == "/" || _tokens[_pos] == "%"))
            {
                var op = _tokens[_pos++][0];
                var l = left;
                var r = ParseUnary();
                left = p => Arithmetic(l(p), r(p), op);
            }
            return left;
        }

        private Func<Func<string, object>, object> ParseUnary()
        {
            if (Accept("!"))
            {
                var operand = ParseUnary();
                return p => !ToBool(operand(p));
            }
            if (Accept("-"))
            {
                var operand = ParseUnary();
                return p => Arithmetic(0, operand(p), '-');
            }
            return ParsePrimary();
        }

        private Func<Func<string, object>, object> ParsePrimary()
        {
            if (_pos >= _tokens.Count) throw new FormatException("operand expected at the end");
            var token = _tokens[_pos++];
            if (token == "(")
            {
                var inner = ParseOr();
                if (!Accept(")")) throw new FormatException("')' expected");
                return inner;
            }
            if (token[0] == '"' || token[0] == '\'')
            {
                var text = token.Substring(1, token.Length - 2);
                return p => text;
            }
            if (char.IsDigit(token[0]))
            {
                object number;
                int i;
                float f;
                if (int.TryParse(token, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) number = i;
                else if (float.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) number = f;
                else throw new FormatException($"bad number '{token}'");
                return p => number;
            }
            if (IsNameChar(token[0]))
            {
                if (token == "true") return p => true;
                if (token == "false") return p => false;
                return p => p(token);
            }
            throw new FormatException($"unexpected '{token}'");
        }

        // ---- values ----

        internal static bool ToBool(object value)
        {
            if (value == null) return false;
            if (value is bool) return (bool)value;
            if (value is string) return ((string)value).Length > 0;
            return ToNumber(value) != 0;
        }

        private static double ToNumber(object value)
        {
            if (value == null) return 0;
            if (value is bool) return (bool)value ? 1 : 0;
            var text = value as string;
            if (text != null)
            {
                double d;
                return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
            }
            return Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        private static string ToText(object value)
            => value == null ? string.Empty : Convert.ToString(value, CultureInfo.InvariantCulture);

        private static bool IsNumber(object value) => value is int || value is float || value is double || value is long;

        private static bool AreEqual(object a, object b)
        {
            if (IsNumber(a) || IsNumber(b)) return ToNumber(a) == ToNumber(b);
            if (a is bool || b is bool) return ToBool(a) == ToBool(b);
            return ToText(a) == ToText(b);
        }

        private static object Arithmetic(object a, object b, char op)
        {
            if (a is int && b is int || a == null && b is int || a is int && b == null)
            {
                int x = a == null ? 0 : (int)a, y = b == null ? 0 : (int)b;
                switch (op)
                {
                    case '+': return x + y;
                    case '-': return x - y;
                    case '*': return x * y;
                    case '/': return x / y;
                    default: return x % y;
                }
            }
            float fx = (float)ToNumber(a), fy = (float)ToNumber(b);
            switch (op)
            {
                case '+': return fx + fy;
                case '-': return fx - fy;
                case '*': return fx * fy;
                case '/': return fx / fy;
                default: return fx % fy;
            }
        }
    }
}
