// Stand-in for DevExpress's criteria text parser, written from the criteria strings in this
// project. Precedence, highest first: NOT / !, comparisons, AND / &&, OR / ||.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace DevExpress.Data.Filtering
{
    /// <summary>
    /// Turns criteria text into a CriteriaOperator tree in two passes: Lex splits the whole text
    /// into tokens closed by an "end" token, then recursive descent moves _index through them, with
    /// OR groups over AND groups over comparisons over Not over primary values. Each '?' becomes an
    /// OperandValue filled from the parameters in order, or null once they run out, and all of them
    /// are handed back to the caller.
    /// </summary>
    internal sealed class CriteriaParser
    {
        static readonly Dictionary<string, BinaryOperatorType> Comparisons = new Dictionary<string, BinaryOperatorType>
        {
            { "=", BinaryOperatorType.Equal }, { "==", BinaryOperatorType.Equal },
            { "<>", BinaryOperatorType.NotEqual }, { "!=", BinaryOperatorType.NotEqual },
            { "<", BinaryOperatorType.Less }, { "<=", BinaryOperatorType.LessOrEqual },
            { ">", BinaryOperatorType.Greater }, { ">=", BinaryOperatorType.GreaterOrEqual }
        };

        readonly string _text;
        readonly object[] _parameters;
        readonly List<OperandValue> _placeholders = new List<OperandValue>();
        readonly List<Token> _tokens = new List<Token>();
        int _index;

        CriteriaParser(string text, object[] parameters)
        {
            _text = text;
            _parameters = parameters ?? new object[0];
        }

        internal static CriteriaOperator Parse(string text, object[] parameters, out OperandValue[] placeholders)
        {
            placeholders = new OperandValue[0];
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }
            var parser = new CriteriaParser(text, parameters);
            parser.Lex();
            CriteriaOperator result = parser.ParseGroup(GroupOperatorType.Or);
            // Keywords the DevExpress grammar reads after an operand, such as Is Null, In, Between
            // or Like, are not parsed here; for example, with "[A] Is Null" the parse stops at the
            // name Is, and this check throws the unexpected text error.
            parser.Expect("end");
            placeholders = parser._placeholders.ToArray();
            return result;
        }

        /// <summary>Operands joined by OR (each an AND group) or by AND (each a comparison).</summary>
        CriteriaOperator ParseGroup(GroupOperatorType type)
        {
            bool isOr = type == GroupOperatorType.Or;
            var operands = new List<CriteriaOperator>();
            do
            {
                operands.Add(isOr ? ParseGroup(GroupOperatorType.And) : ParseComparison());
            }
            while (isOr ? Accept("||") || AcceptWord("OR") : Accept("&&") || AcceptWord("AND"));
            return operands.Count == 1 ? operands[0] : new GroupOperator(type, operands.ToArray());
        }

        CriteriaOperator ParseComparison()
        {
            CriteriaOperator left = ParseUnary();
            if (!Comparisons.TryGetValue(_tokens[_index].Kind, out BinaryOperatorType type))
            {
                return left;
            }
            _index++;
            return new BinaryOperator(left, ParseUnary(), type);
        }

        CriteriaOperator ParseUnary()
        {
            return Accept("!") || AcceptWord("NOT") ? new UnaryOperator(UnaryOperatorType.Not, ParseUnary()) : ParsePrimary();
        }

        CriteriaOperator ParsePrimary()
        {
            Token token = _tokens[_index++];
            switch (token.Kind)
            {
                case "(":
                    CriteriaOperator inner = ParseGroup(GroupOperatorType.Or);
                    Expect(")");
                    return inner;
                case "?":
                    var placeholder = new OperandValue(_placeholders.Count < _parameters.Length ? _parameters[_placeholders.Count] : null);
                    _placeholders.Add(placeholder);
                    return placeholder;
                case "value":
                    return new OperandValue(token.Value);
                case "name" when IsWord(token, "True") || IsWord(token, "False"):
                    return new OperandValue(IsWord(token, "True"));
                case "name" when !IsWord(token, "AND") && !IsWord(token, "OR") && !IsWord(token, "NOT"):
                    return Accept("(") ? ParseFunction(token) : ParsePath(token.Text);
                case "prop":
                    return ParsePath(token.Text);
            }
            throw Error(token.Position, "expected a value");
        }

        CriteriaOperator ParseFunction(Token name)
        {
            var arguments = new List<CriteriaOperator>();
            if (!Accept(")"))
            {
                do
                {
                    arguments.Add(ParseGroup(GroupOperatorType.Or));
                }
                while (Accept(","));
                Expect(")");
            }
            if (!FunctionOperator.IsSupported(name.Text, arguments.Count))
            {
                throw Error(name.Position, $"unknown function {name.Text} with {arguments.Count} argument(s)");
            }
            return new FunctionOperator(name.Text, arguments.ToArray());
        }

        /// <summary>A property path continued by '.Name' segments, or ending in '.Count()'.</summary>
        CriteriaOperator ParsePath(string path)
        {
            while (Accept("."))
            {
                Token segment = Expect("name");
                if (IsWord(segment, "Count") && Accept("("))
                {
                    Expect(")");
                    return new AggregateOperand(new OperandProperty(path));
                }
                path += "." + segment.Text;
            }
            return new OperandProperty(path);
        }

        bool Accept(string kind)
        {
            if (_tokens[_index].Kind != kind)
            {
                return false;
            }
            _index++;
            return true;
        }

        bool AcceptWord(string word)
        {
            return IsWord(_tokens[_index], word) && Accept("name");
        }

        static bool IsWord(Token token, string word)
        {
            return token.Kind == "name" && string.Equals(token.Text, word, StringComparison.OrdinalIgnoreCase);
        }

        Token Expect(string kind)
        {
            Token token = _tokens[_index];
            if (token.Kind != kind)
            {
                throw Error(token.Position, kind == "end" ? "unexpected text" : kind == "name" ? "expected a name" : $"expected '{kind}'");
            }
            _index++;
            return token;
        }

        FormatException Error(int position, string message)
        {
            string where = position < _text.Length ? $"at \"{_text.Substring(position)}\"" : "at the end";
            // Errors come as FormatException here, where the DevExpress parser throws
            // CriteriaParserException.
            return new FormatException($"Cannot parse criteria \"{_text}\": {message} {where}.");
        }

        void Lex()
        {
            int i = 0;
            while (true)
            {
                while (i < _text.Length && char.IsWhiteSpace(_text[i]))
                {
                    i++;
                }
                int start = i;
                if (i >= _text.Length)
                {
                    _tokens.Add(new Token("end", null, null, i));
                    return;
                }
                char c = _text[i];
                if (c == '[')
                {
                    int close = _text.IndexOf(']', i);
                    string name = close < 0 ? "" : _text.Substring(i + 1, close - i - 1).Trim();
                    if (name.Length == 0)
                    {
                        throw Error(i, close < 0 ? "missing ']'" : "empty property name");
                    }
                    _tokens.Add(new Token("prop", name, null, start));
                    i = close + 1;
                }
                else if (c == '\'')
                {
                    // '' inside a string stands for one quote.
                    var value = new StringBuilder();
                    for (i++; ; i++)
                    {
                        if (i >= _text.Length)
                        {
                            throw Error(start, "unterminated string");
                        }
                        if (_text[i] == '\'')
                        {
                            if (i + 1 >= _text.Length || _text[i + 1] != '\'')
                            {
                                break;
                            }
                            i++;
                        }
                        value.Append(_text[i]);
                    }
                    _tokens.Add(new Token("value", null, value.ToString(), start));
                    i++;
                }
                else if (char.IsDigit(c))
                {
                    while (i < _text.Length && (char.IsDigit(_text[i]) || _text[i] == '.'))
                    {
                        i++;
                    }
                    string text = _text.Substring(start, i - start);
                    // Whole numbers become int (long when too big), others decimal.
                    object number = long.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out long whole)
                        ? (whole <= int.MaxValue ? (int)whole : (object)whole)
                        : decimal.TryParse(text, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out decimal fraction)
                        ? fraction : throw Error(start, "bad number '" + text + "'");
                    _tokens.Add(new Token("value", text, number, start));
                }
                else if (char.IsLetter(c) || c == '_')
                {
                    while (i < _text.Length && (char.IsLetterOrDigit(_text[i]) || _text[i] == '_'))
                    {
                        i++;
                    }
                    _tokens.Add(new Token("name", _text.Substring(start, i - start), null, start));
                }
                else
                {
                    // Only the symbols listed here are known, so arithmetic operators and '#' date
                    // literals, which the DevExpress parser reads, are rejected with an unexpected
                    // character error.
                    string pair = i + 1 < _text.Length ? _text.Substring(i, 2) : "";
                    string symbol = Comparisons.ContainsKey(pair) || pair == "&&" || pair == "||" ? pair
                        : "=<>!(),.?".IndexOf(c) >= 0 ? c.ToString()
                        : throw Error(i, "unexpected character '" + c + "'");
                    _tokens.Add(new Token(symbol, null, null, start));
                    i += symbol.Length;
                }
            }
        }

        /// <summary>Kind is "name", "prop" ([...]), "value" (a literal), "end" or the symbol itself.</summary>
        sealed class Token
        {
            public readonly string Kind, Text;
            public readonly object Value;
            public readonly int Position;

            public Token(string kind, string text, object value, int position)
            {
                Kind = kind;
                Text = text;
                Value = value;
                Position = position;
            }
        }
    }
}
