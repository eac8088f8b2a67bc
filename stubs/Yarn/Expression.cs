// Stand-in for Yarn Spinner's expression compiler and evaluator (Yarn 1.x expressions, evaluated in place).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Yarn
{
    internal abstract class Expression
    {
        public abstract Value Evaluate(VariableStorage storage);

        // Parses a whole expression; throws ParseException on anything that is not Yarn 1.x syntax.
        public static Expression Parse(string text)
        {
            var parser = new ExpressionParser(Tokenize(text), text);
            Expression result = parser.ParseOr();
            if (!parser.AtEnd)
            {
                throw new ParseException("Unexpected '" + parser.Peek.text + "' in expression: " + text);
            }
            return result;
        }

        internal enum TokenKind
        {
            Number,
            String,
            Variable,
            Word,
            Symbol
        }

        internal class Token
        {
            public TokenKind kind;
            public string text;
        }

        internal static List<Token> Tokenize(string text)
        {
            var tokens = new List<Token>();
            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                if (char.IsWhiteSpace(c))
                {
                    i++;
                    continue;
                }
                if (char.IsDigit(c) || (c == '.' && i + 1 < text.Length && char.IsDigit(text[i + 1])))
                {
                    int start = i;
                    while (i < text.Length && (char.IsDigit(text[i]) || text[i] == '.'))
                    {
                        i++;
                    }
                    tokens.Add(new Token { kind = TokenKind.Number, text = text.Substring(start, i - start) });
                    continue;
                }
                if (c == '"')
                {
                    var sb = new StringBuilder();
                    i++;
                    while (i < text.Length && text[i] != '"')
                    {
                        if (text[i] == '\\' && i + 1 < text.Length)
                        {
                            i++;
                        }
                        sb.Append(text[i]);
                        i++;
                    }
                    if (i >= text.Length)
                    {
                        throw new ParseException("Unterminated string in expression: " + text);
                    }
                    i++;
                    tokens.Add(new Token { kind = TokenKind.String, text = sb.ToString() });
                    continue;
                }
                if (c == '$' || char.IsLetter(c) || c == '_')
                {
                    int start = i;
                    i++;
                    while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_' || text[i] == '.'))
                    {
                        i++;
                    }
                    string word = text.Substring(start, i - start);
                    tokens.Add(new Token { kind = c == '$' ? TokenKind.Variable : TokenKind.Word, text = word });
                    continue;
                }
                string two = i + 1 < text.Length ? text.Substring(i, 2) : null;
                if (two == "==" || two == "!=" || two == "<=" || two == ">=" || two == "&&" || two == "||")
                {
                    tokens.Add(new Token { kind = TokenKind.Symbol, text = two });
                    i += 2;
                    continue;
                }
                if ("+-*/%()<>!^=".IndexOf(c) >= 0)
                {
                    tokens.Add(new Token { kind = TokenKind.Symbol, text = c.ToString() });
                    i++;
                    continue;
                }
                throw new ParseException("Unexpected character '" + c + "' in expression: " + text);
            }
            return tokens;
        }
    }

    internal class ParseException : Exception
    {
        public ParseException(string message) : base(message)
        {
        }
    }

    internal class LiteralExpression : Expression
    {
        public Value value;

        public override Value Evaluate(VariableStorage storage)
        {
            return value;
        }
    }

    internal class VariableExpression : Expression
    {
        public string name;

        public override Value Evaluate(VariableStorage storage)
        {
            return storage.GetValue(name) ?? Value.NULL;
        }
    }

    internal class UnaryExpression : Expression
    {
        public string op;
        public Expression operand;

        public override Value Evaluate(VariableStorage storage)
        {
            Value v = operand.Evaluate(storage);
            if (op == "-")
            {
                return new Value(-v.AsNumber);
            }
            return new Value(!v.AsBool);
        }
    }

    internal class BinaryExpression : Expression
    {
        public string op;
        public Expression left;
        public Expression right;

        public override Value Evaluate(VariableStorage storage)
        {
            Value a = left.Evaluate(storage);
            if (op == "and")
            {
                return new Value(a.AsBool && right.Evaluate(storage).AsBool);
            }
            if (op == "or")
            {
                return new Value(a.AsBool || right.Evaluate(storage).AsBool);
            }
            Value b = right.Evaluate(storage);
            switch (op)
            {
                case "xor":
                    return new Value(a.AsBool ^ b.AsBool);
                case "==":
                    return new Value(a.EqualsValue(b));
                case "!=":
                    return new Value(!a.EqualsValue(b));
                case "<":
                    return new Value(a.CompareTo(b) < 0);
                case ">":
                    return new Value(a.CompareTo(b) > 0);
                case "<=":
                    return new Value(a.CompareTo(b) <= 0);
                case ">=":
                    return new Value(a.CompareTo(b) >= 0);
                case "+":
                    if (a.type == Value.Type.String || b.type == Value.Type.String)
                    {
                        return new Value(a.AsString + b.AsString);
                    }
                    return new Value(a.AsNumber + b.AsNumber);
                case "-":
                    return new Value(a.AsNumber - b.AsNumber);
                case "*":
                    return new Value(a.AsNumber * b.AsNumber);
                case "/":
                    return new Value(a.AsNumber / b.AsNumber);
                case "%":
                    return new Value(a.AsNumber % b.AsNumber);
            }
            throw new InvalidOperationException("Unknown operator " + op);
        }
    }

    // Recursive descent, loosest first: or, xor, and, equality, comparison, + -, * / %, unary, primary.
    internal class ExpressionParser
    {
        private readonly List<Expression.Token> tokens;
        private readonly string source;
        private int pos;

        public ExpressionParser(List<Expression.Token> tokens, string source)
        {
            this.tokens = tokens;
            this.source = source;
        }

        public bool AtEnd { get { return pos >= tokens.Count; } }

        public Expression.Token Peek { get { return AtEnd ? null : tokens[pos]; } }

        // The canonical operator a token stands for (word and symbol spellings), or null.
        private string OperatorOf(Expression.Token t)
        {
            if (t == null || t.kind == Expression.TokenKind.String || t.kind == Expression.TokenKind.Number || t.kind == Expression.TokenKind.Variable)
            {
                return null;
            }
            switch (t.text)
            {
                case "or": case "||": return "or";
                case "and": case "&&": return "and";
                case "xor": case "^": return "xor";
                case "not": case "!": return "not";
                case "==": case "is": case "eq": return "==";
                case "!=": case "neq": return "!=";
                case "<": case "lt": return "<";
                case ">": case "gt": return ">";
                case "<=": case "lte": return "<=";
                case ">=": case "gte": return ">=";
                case "+": case "-": case "*": case "/": case "%": case "(": case ")": return t.text;
            }
            return null;
        }

        private Expression Binary(Func<Expression> next, params string[] ops)
        {
            Expression left = next();
            while (!AtEnd && Array.IndexOf(ops, OperatorOf(Peek)) >= 0)
            {
                string op = OperatorOf(Peek);
                pos++;
                left = new BinaryExpression { op = op, left = left, right = next() };
            }
            return left;
        }

        public Expression ParseOr() { return Binary(ParseXor, "or"); }
        private Expression ParseXor() { return Binary(ParseAnd, "xor"); }
        private Expression ParseAnd() { return Binary(ParseEquality, "and"); }
        private Expression ParseEquality() { return Binary(ParseComparison, "==", "!="); }
        private Expression ParseComparison() { return Binary(ParseAdditive, "<", ">", "<=", ">="); }
        private Expression ParseAdditive() { return Binary(ParseMultiplicative, "+", "-"); }
        private Expression ParseMultiplicative() { return Binary(ParseUnary, "*", "/", "%"); }

        private Expression ParseUnary()
        {
            string op = OperatorOf(Peek);
            if (op == "not" || op == "-")
            {
                pos++;
                return new UnaryExpression { op = op, operand = ParseUnary() };
            }
            return ParsePrimary();
        }

        private Expression ParsePrimary()
        {
            if (AtEnd)
            {
                throw new ParseException("Expression ends too early: " + source);
            }
            Expression.Token t = tokens[pos++];
            switch (t.kind)
            {
                case Expression.TokenKind.Number:
                    float number;
                    if (!float.TryParse(t.text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                    {
                        throw new ParseException("Bad number '" + t.text + "' in expression: " + source);
                    }
                    return new LiteralExpression { value = new Value(number) };
                case Expression.TokenKind.String:
                    return new LiteralExpression { value = new Value(t.text) };
                case Expression.TokenKind.Variable:
                    return new VariableExpression { name = t.text };
                // Any word other than true, false or null ends in a ParseException below. So a
                // function call such as visited("Start") does not parse, unlike in Yarn Spinner
                // 1.x, whose expressions can call registered functions.
                case Expression.TokenKind.Word:
                    if (t.text == "true" || t.text == "false")
                    {
                        return new LiteralExpression { value = new Value(t.text == "true") };
                    }
                    if (t.text == "null")
                    {
                        return new LiteralExpression { value = Value.NULL };
                    }
                    break;
                case Expression.TokenKind.Symbol:
                    if (t.text == "(")
                    {
                        Expression inner = ParseOr();
                        if (AtEnd || tokens[pos].text != ")")
                        {
                            throw new ParseException("Missing ')' in expression: " + source);
                        }
                        pos++;
                        return inner;
                    }
                    break;
            }
            throw new ParseException("Unexpected '" + t.text + "' in expression: " + source);
        }
    }
}
