// Stands in for the game's mod interface, console, log and connections; this is not the game's
// code. There are no clients: what would be sent to one, or to all, is written to the log as
// one line that says what it is and to whom.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public interface IModApi
{
    void InitMod(Mod modInstance);
}

public class Mod
{
    public string Name;
    public string Path;
}

public class ModEvent<T1, T2>
{
    private readonly List<Action<T1, T2>> handlers = new List<Action<T1, T2>>();

    public void RegisterHandler(Action<T1, T2> handler)
    {
        handlers.Add(handler);
    }

    internal void Invoke(T1 first, T2 second)
    {
        foreach (Action<T1, T2> handler in handlers.ToList())
        {
            handler(first, second);
        }
    }

    internal void Clear()
    {
        handlers.Clear();
    }
}

public static class ModEvents
{
    /// <summary>
    /// Raised with the victim and the killer, or null, when an entity's health reaches 0.
    /// </summary>
    public static readonly ModEvent<Entity, Entity> EntityKilled = new ModEvent<Entity, Entity>();
}

public struct CommandSenderInfo
{
}

public abstract class ConsoleCmdAbstract
{
    protected abstract string[] getCommands();

    protected abstract string getDescription();

    public virtual string GetHelp()
    {
        return null;
    }

    public abstract void Execute(List<string> _params, CommandSenderInfo _senderInfo);

    internal string[] Names
    {
        get { return getCommands().Where(name => !string.IsNullOrEmpty(name)).ToArray(); }
    }

    internal string Description
    {
        get { return getDescription(); }
    }
}

/// <summary>
/// Every line written to the log is kept, in order, and printed.
/// </summary>
public static class Log
{
    internal static readonly List<string> Lines = new List<string>();

    public static void Out(string line)
    {
        lock (Lines)
        {
            Lines.Add(line);
            Console.WriteLine("INF " + line);
        }
    }

    public static void Out(string format, params object[] args)
    {
        Out(string.Format(format, args));
    }
}

/// <summary>
/// The server console: runs typed command lines through the registered commands and keeps
/// and prints what they output.
/// </summary>
public class SdtdConsole
{
    public static SdtdConsole Instance = new SdtdConsole();

    internal readonly List<string> Lines = new List<string>();
    private readonly List<ConsoleCmdAbstract> commands = new List<ConsoleCmdAbstract>();
    private readonly Dictionary<string, ConsoleCmdAbstract> commandsByName = new Dictionary<string, ConsoleCmdAbstract>(StringComparer.OrdinalIgnoreCase);

    public void Output(string line)
    {
        lock (Lines)
        {
            Lines.Add(line);
            Console.WriteLine(line);
        }
    }

    public void Output(string format, params object[] args)
    {
        Output(string.Format(format, args));
    }

    internal void RegisterCommand(ConsoleCmdAbstract command)
    {
        commands.Add(command);
        foreach (string name in command.Names)
        {
            commandsByName[name] = command;
        }
    }

    /// <summary>
    /// Runs one command line and gives back the lines the console output meanwhile. An unknown
    /// command, or an exception from the command, is reported on one line.
    /// </summary>
    public List<string> ExecuteLine(string line)
    {
        int start;
        lock (Lines)
        {
            start = Lines.Count;
        }

        List<string> words = Split(line);
        if (words.Count > 0)
        {
            string name = words[0];
            List<string> parameters = words.Skip(1).ToList();
            if (name.Equals("help", StringComparison.OrdinalIgnoreCase))
            {
                Help(parameters);
            }
            else if (commandsByName.TryGetValue(name, out ConsoleCmdAbstract command))
            {
                try
                {
                    command.Execute(parameters, new CommandSenderInfo());
                }
                catch (Exception ex)
                {
                    Output("ERR Executing command '{0}' failed: {1}: {2}", line, ex.GetType().Name, ex.Message);
                }
            }
            else
            {
                Output("ERR Unknown command '{0}'", name);
            }
        }

        lock (Lines)
        {
            return Lines.Skip(start).ToList();
        }
    }

    private void Help(List<string> parameters)
    {
        if (parameters.Count == 0)
        {
            Output("*** Commands ***");
            Output("help => Lists the commands, or shows the help of one: help <command>");
            foreach (ConsoleCmdAbstract command in commands)
            {
                Output("{0} => {1}", string.Join(" ", command.Names), command.Description);
            }
        }
        else if (commandsByName.TryGetValue(parameters[0], out ConsoleCmdAbstract command))
        {
            Output("*** Command: {0} ***", string.Join(" ", command.Names));
            Output(string.IsNullOrEmpty(command.GetHelp()) ? command.Description : command.GetHelp());
        }
        else
        {
            Output("ERR Unknown command '{0}'", parameters[0]);
        }
    }

    /// <summary>
    /// Words split on spaces; a word in double quotes may hold spaces.
    /// </summary>
    internal static List<string> Split(string line)
    {
        List<string> words = new List<string>();
        StringBuilder word = new StringBuilder();
        bool quoted = false;
        bool inWord = false;
        foreach (char c in line)
        {
            if (c == '"')
            {
                quoted = !quoted;
                inWord = true;
            }
            else if (c == ' ' && !quoted)
            {
                if (inWord)
                {
                    words.Add(word.ToString());
                    word.Clear();
                    inWord = false;
                }
            }
            else
            {
                word.Append(c);
                inWord = true;
            }
        }
        if (inWord)
        {
            words.Add(word.ToString());
        }
        return words;
    }
}

public class ClientInfo
{
    public int entityId;
    internal string playerName;

    public void SendPackage(NetPackage package)
    {
        Log.Out("{0} to {1}: {2}", package.GetType().Name, this, package);
    }

    public override string ToString()
    {
        return playerName + " (" + entityId + ")";
    }

    /// <summary>
    /// "Name (id)" for a connected player, else the id alone.
    /// </summary>
    internal static string Describe(int entityId)
    {
        ClientInfo client = ConnectionManager.Instance.Clients.ForEntityId(entityId);
        return client == null ? entityId.ToString() : client.ToString();
    }
}

public class ClientList
{
    internal readonly List<ClientInfo> list = new List<ClientInfo>();

    public ClientInfo ForEntityId(int entityId)
    {
        return list.FirstOrDefault(client => client.entityId == entityId);
    }
}

public static class ConsoleHelper
{
    /// <summary>
    /// The connected client whose entity id or player name is the text, else null. The two
    /// flags that the callers pass don't narrow the search here.
    /// </summary>
    public static ClientInfo ParseParamIdOrName(string text, bool flag1 = true, bool flag2 = false)
    {
        return ConnectionManager.Instance.Clients.list.FirstOrDefault(client =>
            client.entityId.ToString() == text || string.Equals(client.playerName, text, StringComparison.OrdinalIgnoreCase));
    }
}

public class SingletonMonoBehaviour<T> where T : class, new()
{
    public static T Instance = new T();
}

public class ConnectionManager : SingletonMonoBehaviour<ConnectionManager>
{
    public readonly ClientList Clients = new ClientList();

    public void SendPackage(NetPackage package)
    {
        Log.Out("{0} to all: {1}", package.GetType().Name, package);
    }
}

public abstract class NetPackage
{
}

public static class NetPackageManager
{
    public static T GetPackage<T>() where T : NetPackage, new()
    {
        return new T();
    }
}

public class NetPackageTeleportPlayer : NetPackage
{
    private Vector3 position;
    private Vector3? rotation;

    public NetPackageTeleportPlayer Setup(Vector3 position, Vector3? rotation = null, bool onlyIfNotFlying = false)
    {
        this.position = position;
        this.rotation = rotation;
        return this;
    }

    public override string ToString()
    {
        return "position " + position + (rotation.HasValue ? ", rotation " + rotation.Value : "");
    }
}

public class NetPackageConsoleCmdClient : NetPackage
{
    private string command;

    public NetPackageConsoleCmdClient Setup(string command, bool fromServer)
    {
        this.command = command;
        return this;
    }

    public override string ToString()
    {
        return "command '" + command + "'";
    }
}

public class NetPackageEntityCollect : NetPackage
{
    private int entityId;
    private int playerId;
    private string content;

    /// <summary>
    /// The item entity's stack is read here, while the entity is still in the world.
    /// </summary>
    public NetPackageEntityCollect Setup(int entityId, int playerId)
    {
        this.entityId = entityId;
        this.playerId = playerId;
        EntityItem item = GameManager.Instance.World.GetEntity(entityId) as EntityItem;
        content = item == null ? "nothing" : item.itemStack.ToString();
        return this;
    }

    public override string ToString()
    {
        return "entity " + entityId + " (" + content + ") for player " + playerId;
    }
}

public class NetPackageGameStats : NetPackage
{
    private string stats;

    public NetPackageGameStats Setup(GameStats gameStats)
    {
        stats = gameStats.ToString();
        return this;
    }

    public override string ToString()
    {
        return stats;
    }
}

public class NetPackageVehicleDataSync : NetPackage
{
    private string vehicle;

    public NetPackageVehicleDataSync Setup(EntityVehicle entityVehicle, int senderId, int flags)
    {
        Vehicle data = entityVehicle.GetVehicle();
        vehicle = entityVehicle.name + " (" + entityVehicle.entityId + ") fuel " + data.fuel + " of " + data.GetMaxFuelLevel();
        return this;
    }

    public override string ToString()
    {
        return vehicle;
    }
}
