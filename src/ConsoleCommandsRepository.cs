using System;
using System.Collections.Generic;

/// <summary>
/// The developer console's commands. Scripts register a handler under a name (ConsoleInitializer
/// registers all of them at boot); a typed line is split at spaces into the command name and its
/// arguments, and the handler's text is the console's answer. The repository is a plain object,
/// so the commands stay registered across scene loads.
/// </summary>
public class ConsoleCommandsRepository
{
    public delegate string ConsoleCommand(params string[] args);

    private static ConsoleCommandsRepository _instance;

    // Names are matched without regard to case.
    private Dictionary<string, ConsoleCommand> mCommands = new Dictionary<string, ConsoleCommand>(StringComparer.OrdinalIgnoreCase);

    public static ConsoleCommandsRepository Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ConsoleCommandsRepository();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Registering a name again replaces its handler, so a console created again after a restart
    /// answers with its own handlers.
    /// </summary>
    public void RegisterCommand(string name, ConsoleCommand command)
    {
        mCommands[name] = command;
    }


    /// <summary>
    /// Runs a typed line such as "setPartyHp 0 25". An empty line answers with nothing. The
    /// handler's own exceptions (most read their first argument without checking) are not caught.
    /// </summary>
    public string ExecuteCommand(string line)
    {
        string[] tokens = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (tokens.Length == 0)
        {
            return string.Empty;
        }

        string name = tokens[0];
        string[] args = new string[tokens.Length - 1];
        Array.Copy(tokens, 1, args, 0, args.Length);

        ConsoleCommand command;
        if (!mCommands.TryGetValue(name, out command))
        {
            return "Command " + name + " not found.";
        }
        return command(args);
    }
}
