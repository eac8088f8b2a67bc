// Stand-in for Yarn Spinner's Yarn.Dialogue: loads .yarn text and runs nodes, yielding lines, options and commands.
using System.Collections.Generic;

namespace Yarn
{
    public class Dialogue
    {
        public abstract class RunnerResult
        {
        }

        public class LineResult : RunnerResult
        {
            public Line line;
        }

        public class OptionSetResult : RunnerResult
        {
            public Options options;
            public OptionChooser setSelectedOptionDelegate;
        }

        public class CommandResult : RunnerResult
        {
            public Command command;
        }

        public VariableStorage variableStorage;

        // Null until some text is loaded.
        public Program program;

        public Dialogue(VariableStorage variableStorage)
        {
            this.variableStorage = variableStorage;
        }

        // Adds the nodes of one .yarn file to the program. A title seen before keeps its first node.
        public void LoadString(string text, string fileName = "<input>")
        {
            if (program == null)
            {
                program = new Program();
            }
            foreach (Node node in YarnParser.ParseFile(text, fileName, UnityEngine.Debug.LogError))
            {
                // A repeated title is logged and skipped in this stub, whereas Yarn Spinner throws
                // when a program already has a node of that name.
                if (program.nodes.ContainsKey(node.name))
                {
                    UnityEngine.Debug.LogError(fileName + ": a node named '" + node.name + "' is already loaded");
                    continue;
                }
                program.nodes.Add(node.name, node);
            }
        }

        public bool NodeExists(string nodeName)
        {
            return program != null && program.nodes.ContainsKey(nodeName);
        }

        // What one pass through a node left behind: options to offer at its end, or a jump/stop.
        private class NodeRun
        {
            public List<OptionStatement> options = new List<OptionStatement>();
            public string jumpTarget;
            public bool stopped;

            public bool Halted
            {
                get { return stopped || jumpTarget != null; }
            }
        }

        /// Runs from startNode until the dialogue ends. Each option set waits for its chooser to be called
        /// before the enumeration goes on; if none was chosen, the dialogue ends there.
        public IEnumerable<RunnerResult> Run(string startNode = "Start")
        {
            string next = startNode;
            while (next != null)
            {
                Node node;
                if (program == null || !program.nodes.TryGetValue(next, out node))
                {
                    UnityEngine.Debug.LogError("No node named " + next);
                    yield break;
                }
                if (!node.isEnabled)
                {
                    UnityEngine.Debug.LogError("Node " + next + " did not compile and cannot run");
                    yield break;
                }

                var run = new NodeRun();
                foreach (RunnerResult result in Execute(node.statements, run))
                {
                    yield return result;
                }

                next = null;
                if (run.stopped)
                {
                    yield break;
                }
                if (run.jumpTarget != null)
                {
                    next = run.jumpTarget;
                }
                else if (run.options.Count == 1 && run.options[0].label == null)
                {
                    next = run.options[0].destination;
                }
                else if (run.options.Count > 0)
                {
                    var labels = new List<string>();
                    foreach (OptionStatement option in run.options)
                    {
                        labels.Add(option.label ?? option.destination);
                    }
                    int chosen = -1;
                    yield return new OptionSetResult
                    {
                        options = new Options { options = labels },
                        setSelectedOptionDelegate = index => chosen = index
                    };
                    if (chosen < 0 || chosen >= run.options.Count)
                    {
                        yield break;
                    }
                    next = run.options[chosen].destination;
                }
            }
        }

        private IEnumerable<RunnerResult> Execute(List<Statement> statements, NodeRun run)
        {
            foreach (Statement statement in statements)
            {
                if (run.Halted)
                {
                    yield break;
                }

                if (statement is LineStatement line)
                {
                    yield return new LineResult { line = new Line { text = line.text } };
                }
                else if (statement is CommandStatement command)
                {
                    yield return new CommandResult { command = new Command { text = command.text } };
                }
                else if (statement is SetStatement set)
                {
                    variableStorage.SetValue(set.variable, set.value.Evaluate(variableStorage));
                }
                else if (statement is IfStatement ifStatement)
                {
                    foreach (IfClause clause in ifStatement.clauses)
                    {
                        if (clause.condition == null || clause.condition.Evaluate(variableStorage).AsBool)
                        {
                            foreach (RunnerResult result in Execute(clause.body, run))
                            {
                                yield return result;
                            }
                            break;
                        }
                    }
                }
                else if (statement is OptionStatement option)
                {
                    run.options.Add(option);
                }
                else if (statement is ShortcutGroup group)
                {
                    var available = new List<ShortcutOption>();
                    foreach (ShortcutOption shortcut in group.options)
                    {
                        if (shortcut.condition == null || shortcut.condition.Evaluate(variableStorage).AsBool)
                        {
                            available.Add(shortcut);
                        }
                    }
                    if (available.Count == 0)
                    {
                        continue;
                    }
                    var labels = new List<string>();
                    foreach (ShortcutOption shortcut in available)
                    {
                        labels.Add(shortcut.text);
                    }
                    int chosen = -1;
                    yield return new OptionSetResult
                    {
                        options = new Options { options = labels },
                        setSelectedOptionDelegate = index => chosen = index
                    };
                    if (chosen < 0 || chosen >= available.Count)
                    {
                        run.stopped = true;
                        yield break;
                    }
                    foreach (RunnerResult result in Execute(available[chosen].body, run))
                    {
                        yield return result;
                    }
                }
                else if (statement is JumpStatement jump)
                {
                    run.jumpTarget = jump.destination;
                }
                else if (statement is StopStatement)
                {
                    run.stopped = true;
                }
            }
        }
    }
}
