// Stand-in for Yarn Spinner's Yarn 1.x compiler: reads .yarn text (node headers, ---, ===) into nodes of statements.
using System;
using System.Collections.Generic;

namespace Yarn
{
    internal static class YarnParser
    {
        // One piece of a body line: text, a <<command>>, a [[option]] or a -> shortcut, with the line's indentation.
        private class Item
        {
            public int indent;
            public char kind; // 't' text, 'c' command, 'o' option, 's' shortcut
            public string content;
            public int lineNumber;
        }

        // Splits a .yarn file into nodes. A node that fails to parse is kept with isEnabled false.
        public static List<Node> ParseFile(string text, string fileName, Action<string> logError)
        {
            var result = new List<Node>();
            string[] lines = text.Replace("\r\n", "\n").Replace('\r', '\n').TrimStart('\uFEFF').Split('\n');
            int i = 0;
            while (i < lines.Length)
            {
                // Header: key: value lines up to ---
                var node = new Node();
                bool sawHeader = false;
                while (i < lines.Length && lines[i].Trim() != "---")
                {
                    string header = lines[i].Trim();
                    i++;
                    if (header.Length == 0 || header == "===")
                    {
                        continue;
                    }
                    sawHeader = true;
                    int colon = header.IndexOf(':');
                    if (colon < 0)
                    {
                        continue;
                    }
                    string key = header.Substring(0, colon).Trim();
                    string value = header.Substring(colon + 1).Trim();
                    if (key == "title")
                    {
                        node.name = value;
                    }
                    else if (key == "tags")
                    {
                        node.tags.AddRange(value.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries));
                    }
                }
                if (i >= lines.Length)
                {
                    if (sawHeader)
                    {
                        logError(fileName + ": node '" + node.name + "' has no body (missing ---)");
                    }
                    break;
                }
                i++; // ---
                int bodyStart = i;
                var body = new List<string>();
                while (i < lines.Length && lines[i].Trim() != "===")
                {
                    body.Add(lines[i]);
                    i++;
                }
                i++; // ===
                if (string.IsNullOrEmpty(node.name))
                {
                    logError(fileName + ": a node at line " + bodyStart + " has no title");
                    continue;
                }
                try
                {
                    List<Item> items = ReadItems(body, bodyStart + 1);
                    int pos = 0;
                    string terminator;
                    node.statements = ParseBlock(items, ref pos, items.Count, out terminator);
                    if (terminator != null)
                    {
                        throw new ParseException("<<" + terminator + ">> without <<if>>");
                    }
                    node.isEnabled = true;
                }
                catch (ParseException e)
                {
                    node.isEnabled = false;
                    logError(fileName + ": node '" + node.name + "' does not compile: " + e.Message);
                }
                result.Add(node);
            }
            return result;
        }

        private static int IndentOf(string line)
        {
            int indent = 0;
            foreach (char c in line)
            {
                if (c == ' ')
                {
                    indent++;
                }
                else if (c == '\t')
                {
                    indent += 4;
                }
                else
                {
                    break;
                }
            }
            return indent;
        }

        private static List<Item> ReadItems(List<string> body, int firstLineNumber)
        {
            var items = new List<Item>();
            for (int n = 0; n < body.Count; n++)
            {
                string raw = body[n];
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("//"))
                {
                    continue;
                }
                int indent = IndentOf(raw);
                int lineNumber = firstLineNumber + n;
                if (line.StartsWith("->"))
                {
                    items.Add(new Item { indent = indent, kind = 's', content = line.Substring(2).Trim(), lineNumber = lineNumber });
                    continue;
                }
                if (!line.StartsWith("<<") && !line.StartsWith("[["))
                {
                    items.Add(new Item { indent = indent, kind = 't', content = line, lineNumber = lineNumber });
                    continue;
                }
                // A run of <<commands>> and [[options]]; anything left after them is a line of text.
                string rest = line;
                while (rest.StartsWith("<<") || rest.StartsWith("[["))
                {
                    bool isCommand = rest.StartsWith("<<");
                    int close = rest.IndexOf(isCommand ? ">>" : "]]", 2, StringComparison.Ordinal);
                    if (close < 0)
                    {
                        throw new ParseException("line " + lineNumber + ": unclosed " + (isCommand ? "<<" : "[["));
                    }
                    items.Add(new Item { indent = indent, kind = isCommand ? 'c' : 'o', content = rest.Substring(2, close - 2).Trim(), lineNumber = lineNumber });
                    rest = rest.Substring(close + 2).TrimStart();
                }
                if (rest.Length > 0)
                {
                    items.Add(new Item { indent = indent, kind = 't', content = rest, lineNumber = lineNumber });
                }
            }
            return items;
        }

        private static string FirstWord(string command, out string rest)
        {
            int space = command.IndexOfAny(new[] { ' ', '\t' });
            if (space < 0)
            {
                rest = string.Empty;
                return command;
            }
            rest = command.Substring(space + 1).Trim();
            return command.Substring(0, space);
        }

        // Parses items [pos, end) until the end or an <<elseif>>/<<else>>/<<endif>>, which is returned in terminator
        // ("elseif <expr>", "else", "endif").
        private static List<Statement> ParseBlock(List<Item> items, ref int pos, int end, out string terminator)
        {
            var statements = new List<Statement>();
            terminator = null;
            while (pos < end)
            {
                Item item = items[pos];
                switch (item.kind)
                {
                    case 't':
                        statements.Add(new LineStatement { text = item.content });
                        pos++;
                        break;
                    case 'o':
                        statements.Add(ParseOption(item));
                        pos++;
                        break;
                    case 's':
                        statements.Add(ParseShortcuts(items, ref pos, end));
                        break;
                    default:
                        string rest;
                        string word = FirstWord(item.content, out rest);
                        if (word == "elseif" || word == "else" || word == "endif")
                        {
                            terminator = item.content;
                            pos++;
                            return statements;
                        }
                        pos++;
                        statements.Add(ParseCommand(item, word, rest, items, ref pos, end));
                        break;
                }
            }
            return statements;
        }

        private static OptionStatement ParseOption(Item item)
        {
            int bar = item.content.LastIndexOf('|');
            if (bar < 0)
            {
                return new OptionStatement { label = null, destination = item.content.Trim() };
            }
            return new OptionStatement { label = item.content.Substring(0, bar).Trim(), destination = item.content.Substring(bar + 1).Trim() };
        }

        private static Statement ParseCommand(Item item, string word, string rest, List<Item> items, ref int pos, int end)
        {
            try
            {
                switch (word)
                {
                    case "set":
                        return ParseSet(rest);
                    case "if":
                        return ParseIf(Expression.Parse(rest), items, ref pos, end);
                    case "jump":
                        if (rest.Length == 0)
                        {
                            throw new ParseException("<<jump>> needs a node name");
                        }
                        return new JumpStatement { destination = rest };
                    case "stop":
                        return new StopStatement();
                    default:
                        return new CommandStatement { text = item.content };
                }
            }
            catch (ParseException e)
            {
                throw new ParseException("line " + item.lineNumber + ": " + e.Message);
            }
        }

        private static SetStatement ParseSet(string rest)
        {
            // $variable to <expr>   or   $variable = <expr>
            string variable;
            string after;
            variable = FirstWord(rest, out after);
            if (!variable.StartsWith("$"))
            {
                throw new ParseException("<<set>> needs a $variable: " + rest);
            }
            int eq = variable.IndexOf('=');
            if (eq > 0)
            {
                after = variable.Substring(eq) + " " + after;
                variable = variable.Substring(0, eq);
            }
            string keyword;
            string expr;
            if (after.StartsWith("="))
            {
                keyword = "=";
                expr = after.Substring(1);
            }
            else
            {
                keyword = FirstWord(after, out expr);
            }
            // Only "to" and "=" are accepted here. A compound form such as "<<set $x += 1>>"
            // reaches this check with "+=" and throws, whereas Yarn Spinner 1.x's <<set>> also
            // accepts +=, -=, *= and /=.
            if (keyword != "to" && keyword != "=")
            {
                throw new ParseException("<<set>> expects 'to': " + rest);
            }
            return new SetStatement { variable = variable, value = Expression.Parse(expr) };
        }

        private static IfStatement ParseIf(Expression condition, List<Item> items, ref int pos, int end)
        {
            var statement = new IfStatement();
            var clause = new IfClause { condition = condition };
            while (true)
            {
                string terminator;
                clause.body = ParseBlock(items, ref pos, end, out terminator);
                statement.clauses.Add(clause);
                if (terminator == null)
                {
                    throw new ParseException("<<if>> without <<endif>>");
                }
                string rest;
                string word = FirstWord(terminator, out rest);
                if (word == "endif")
                {
                    return statement;
                }
                if (clause.condition == null)
                {
                    throw new ParseException("<<" + word + ">> after <<else>>");
                }
                clause = new IfClause { condition = word == "elseif" ? Expression.Parse(rest) : null };
            }
        }

        private static ShortcutGroup ParseShortcuts(List<Item> items, ref int pos, int end)
        {
            var group = new ShortcutGroup();
            int indent = items[pos].indent;
            while (pos < end && items[pos].kind == 's' && items[pos].indent == indent)
            {
                Item item = items[pos];
                pos++;
                var option = new ShortcutOption { text = item.content };
                // -> text <<if expr>>
                int cond = option.text.IndexOf("<<if ", StringComparison.Ordinal);
                if (cond >= 0 && option.text.EndsWith(">>"))
                {
                    string expr = option.text.Substring(cond + 5, option.text.Length - cond - 7);
                    option.text = option.text.Substring(0, cond).Trim();
                    try
                    {
                        option.condition = Expression.Parse(expr);
                    }
                    catch (ParseException e)
                    {
                        throw new ParseException("line " + item.lineNumber + ": " + e.Message);
                    }
                }
                // The option's body: the items indented deeper than the arrow.
                int bodyEnd = pos;
                while (bodyEnd < end && items[bodyEnd].indent > indent)
                {
                    bodyEnd++;
                }
                string terminator;
                option.body = ParseBlock(items, ref pos, bodyEnd, out terminator);
                if (terminator != null)
                {
                    throw new ParseException("line " + item.lineNumber + ": <<" + terminator + ">> without <<if>> in an option");
                }
                group.options.Add(option);
            }
            return group;
        }
    }
}
