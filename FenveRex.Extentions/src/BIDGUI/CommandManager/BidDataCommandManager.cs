using System.Collections.Generic;

namespace FenveRex.Extentions.BIDGUI.CommandManager
{
    /// <summary>
    /// The commands of the BID data form by name.
    /// </summary>
    public class BidDataCommandManager
    {
        public CommandCollection Commands = new CommandCollection();
    }

    /// <summary>
    /// Commands keyed by name; adding a command under a name that is already there replaces it.
    /// </summary>
    public class CommandCollection : Dictionary<string, Command>
    {
        public void Add(Command command)
        {
            this[command.Name] = command;
        }
    }
}
