// Stand-in for Yarn Spinner's parse tree: the statements a Yarn 1.x node body is made of.
using System.Collections.Generic;

namespace Yarn
{
    internal abstract class Statement
    {
    }

    internal class LineStatement : Statement
    {
        public string text;
    }

    internal class CommandStatement : Statement
    {
        public string text;
    }

    internal class SetStatement : Statement
    {
        public string variable;
        public Expression value;
    }

    internal class IfClause
    {
        // Null for the <<else>> clause.
        public Expression condition;
        public List<Statement> body = new List<Statement>();
    }

    internal class IfStatement : Statement
    {
        public List<IfClause> clauses = new List<IfClause>();
    }

    // [[label|destination]] or [[destination]] (label null): offered when the node ends.
    internal class OptionStatement : Statement
    {
        public string label;
        public string destination;
    }

    internal class ShortcutOption
    {
        public string text;
        public Expression condition;
        public List<Statement> body = new List<Statement>();
    }

    // A run of -> options at one indentation, offered at once; the chosen one's body runs, then what follows.
    internal class ShortcutGroup : Statement
    {
        public List<ShortcutOption> options = new List<ShortcutOption>();
    }

    internal class JumpStatement : Statement
    {
        public string destination;
    }

    internal class StopStatement : Statement
    {
    }
}
