using System;

namespace FenveRex.Extentions.BIDGUI.CommandManager
{
    /// <summary>
    /// One command of the BID data form: its name (also the name and localisation key of its menu
    /// item) and the handler that runs it.
    /// </summary>
    public class Command
    {
        public string Name { get; private set; }
        public EventHandler Execute { get; private set; }

        public Command(string name, EventHandler execute)
        {
            Name = name;
            Execute = execute;
        }
    }
}
