// Stand-in for the site provider's WQL evaluation (part of the Configuration Manager SDK stand-in):
// SELECT [DISTINCT] * | columns FROM class [[AS] alias] [INNER | LEFT | RIGHT JOIN class [[AS] alias] ON a.X = b.Y ...]
// [WHERE comparisons (=, <>, [NOT] LIKE with % and _, IN (values)) joined by AND / OR, parentheses].
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace Microsoft.ConfigurationManagement.ManagementProvider
{
    internal class WqlQuery
    {
        internal string ClassName;
        internal List<string> Columns; // null = all
        internal Func<WqlResultObject, bool> Where = row => true;
        internal bool Distinct;
        internal string Alias;
        internal List<WqlJoin> Joins = new List<WqlJoin>();

        /// <summary>A joined class: its rows are matched where its property (OnThis) equals one of the rows so far (OnOther).</summary>
        internal class WqlJoin
        {
            internal string Kind, ClassName, Alias, OnThis, OnOther;
        }

        private readonly List<string> tokens = new List<string>();
        private readonly List<bool> quoted = new List<bool>();
        private int pos;

        internal static WqlQuery Parse(string wql)
        {
            if (string.IsNullOrWhiteSpace(wql))
            {
                throw new SmsException("The query is empty.");
            }
            var query = new WqlQuery();
            query.Tokenize(wql);
            query.Expect("SELECT");
            query.Distinct = query.Accept("DISTINCT");
            if (query.Peek() == "*")
            {
                query.pos++;
            }
            else
            {
                query.Columns = new List<string>();
                do
                {
                    query.Columns.Add(query.Next());
                }
                while (query.Accept(","));
            }
            query.Expect("FROM");
            query.ClassName = query.Next();
            query.Alias = query.ParseAlias(query.ClassName);
            string kind;
            while ((kind = query.Accept("INNER") ? "INNER" : query.Accept("LEFT") ? "LEFT" : query.Accept("RIGHT") ? "RIGHT" : null) != null || query.Peek()?.ToUpperInvariant() == "JOIN")
            {
                query.Expect("JOIN");
                var join = new WqlJoin { Kind = kind ?? "INNER", ClassName = query.Next() };
                join.Alias = query.ParseAlias(join.ClassName);
                query.Expect("ON");
                join.OnThis = query.Next();
                query.Expect("=");
                join.OnOther = query.Next();
                if (!join.OnThis.StartsWith(join.Alias + ".", StringComparison.OrdinalIgnoreCase))
                {
                    (join.OnThis, join.OnOther) = (join.OnOther, join.OnThis);
                }
                query.Joins.Add(join);
            }
            if (query.Columns != null && query.Joins.Count == 0)
            {
                query.Columns = query.Columns.ConvertAll(StripClass);
            }
            if (query.Accept("WHERE"))
            {
                query.Where = query.ParseOr();
            }
            if (query.pos < query.tokens.Count)
            {
                throw new SmsException("Unexpected '" + query.tokens[query.pos] + "' in query: " + wql);
            }
            return query;
        }

        private string ParseAlias(string className)
        {
            Accept("AS");
            string next = Peek();
            if (next == null || Array.Exists(new[] { "WHERE", "INNER", "LEFT", "RIGHT", "JOIN", "ON" }, k => k.Equals(next, StringComparison.OrdinalIgnoreCase)))
            {
                return className;
            }
            return Next();
        }

        private static string StripClass(string identifier)
        {
            int dot = identifier.LastIndexOf('.');
            return dot < 0 ? identifier : identifier.Substring(dot + 1);
        }

        private void Tokenize(string text)
        {
            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                if (char.IsWhiteSpace(c))
                {
                    i++;
                }
                else if (c == '\'' || c == '"')
                {
                    var value = new StringBuilder();
                    i++;
                    while (i < text.Length && text[i] != c)
                    {
                        if (text[i] == '\\' && i + 1 < text.Length)
                        {
                            i++;
                        }
                        value.Append(text[i]);
                        i++;
                    }
                    if (i >= text.Length)
                    {
                        throw new SmsException("Unterminated string in query: " + text);
                    }
                    i++;
                    tokens.Add(value.ToString());
                    quoted.Add(true);
                }
                else if (char.IsLetterOrDigit(c) || c == '_' || c == '-' && i + 1 < text.Length && char.IsDigit(text[i + 1]))
                {
                    int start = i++;
                    while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_' || text[i] == '.'))
                    {
                        i++;
                    }
                    tokens.Add(text.Substring(start, i - start));
                    quoted.Add(false);
                }
                else if (c == '<' && i + 1 < text.Length && text[i + 1] == '>')
                {
                    tokens.Add(text.Substring(i, 2));
                    quoted.Add(false);
                    i += 2;
                }
                else if ("=(),*".IndexOf(c) >= 0)
                {
                    tokens.Add(c.ToString());
                    quoted.Add(false);
                    i++;
                }
                else
                {
                    throw new SmsException("Unexpected character '" + c + "' in query: " + text);
                }
            }
        }

        private string Peek()
        {
            return pos < tokens.Count && !quoted[pos] ? tokens[pos] : null;
        }

        private bool Accept(string keyword)
        {
            if (string.Equals(Peek(), keyword, StringComparison.OrdinalIgnoreCase))
            {
                pos++;
                return true;
            }
            return false;
        }

        private void Expect(string keyword)
        {
            if (!Accept(keyword))
            {
                throw new SmsException("Expected " + keyword + " in the query.");
            }
        }

        private string Next()
        {
            if (pos >= tokens.Count)
            {
                throw new SmsException("The query ends too early.");
            }
            return tokens[pos++];
        }

        private Func<WqlResultObject, bool> ParseOr()
        {
            var left = ParseAnd();
            while (Accept("OR"))
            {
                var l = left;
                var r = ParseAnd();
                left = row => l(row) || r(row);
            }
            return left;
        }

        private Func<WqlResultObject, bool> ParseAnd()
        {
            var left = ParseFactor();
            while (Accept("AND"))
            {
                var l = left;
                var r = ParseFactor();
                left = row => l(row) && r(row);
            }
            return left;
        }

        private Func<WqlResultObject, bool> ParseFactor()
        {
            if (Accept("("))
            {
                var inner = ParseOr();
                Expect(")");
                return inner;
            }
            string property = Joins.Count > 0 ? Next() : StripClass(Next()); // joined rows keep "alias.Property" names
            if (Accept("IN"))
            {
                Expect("(");
                var values = new List<object>();
                do
                {
                    bool quotedValue = pos < tokens.Count && quoted[pos];
                    string item = Next();
                    values.Add(quotedValue ? item : ParseConstant(item));
                }
                while (Accept(","));
                Expect(")");
                return row => values.Exists(v => Compare(Value(row, property), v) == 0);
            }
            bool notLike = Accept("NOT");
            bool like = Accept("LIKE") || notLike;
            string op = like ? "LIKE" : Next();
            bool isString = pos < tokens.Count && quoted[pos];
            string literal = Next();
            // An unquoted NULL is not a number, so ParseConstant throws and IS NULL or IS NOT NULL
            // fails here, unlike WQL, which accepts both.
            object constant = isString ? literal : ParseConstant(literal);
            if (like)
            {
                // Only % and _ act as wildcards here, and Regex.Escape makes brackets match
                // literally. In WQL LIKE patterns, [ ] names a character set or range.
                var regex = new Regex("^" + Regex.Escape(literal).Replace("%", ".*").Replace("_", ".") + "$",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline);
                return row => Value(row, property) is object v && regex.IsMatch(ResultObjectProperty.ToText(v)) != notLike;
            }
            switch (op)
            {
                case "=": return row => Compare(Value(row, property), constant) == 0;
                case "<>": return row => Compare(Value(row, property), constant) != 0;
                default: throw new SmsException("Unknown operator '" + op + "' in the query.");
            }
        }

        private static object ParseConstant(string literal)
        {
            if (decimal.TryParse(literal, NumberStyles.Float, CultureInfo.InvariantCulture, out decimal number)) return number;
            throw new SmsException("'" + literal + "' is not a value.");
        }

        private static object Value(WqlResultObject row, string property)
        {
            row.Values.TryGetValue(property, out object value);
            return value;
        }

        /// <summary>Orders a stored value against a constant; a missing value differs from every constant.</summary>
        internal static int Compare(object value, object constant)
        {
            if (value == null || constant == null)
            {
                return value == constant ? 0 : (value == null ? -1 : 1);
            }
            if (value is bool b && (constant as string == "1" || constant as string == "0"))
            {
                return b.CompareTo((string)constant == "1");
            }
            if (constant is decimal number)
            {
                decimal stored;
                if (value is bool flag)
                {
                    stored = flag ? 1 : 0;
                }
                else if (!decimal.TryParse(ResultObjectProperty.ToText(value), NumberStyles.Float, CultureInfo.InvariantCulture, out stored))
                {
                    return 1;
                }
                return stored.CompareTo(number);
            }
            return string.Compare(ResultObjectProperty.ToText(value), (string)constant, StringComparison.OrdinalIgnoreCase);
        }
    }
}
