using System;
using Telbetra.Pos.BaseLibrary.Models;

namespace Telbetra.Pos.BaseLibrary
{
    /// <summary>
    /// Builds and parses the line protocol, where each line is a five-letter command name, a colon,
    /// then the command's text.
    /// </summary>
    public class PipeUtil
    {
        public string GetCommand(IngenicoCommands cmd)
        {
            return cmd.ToString().ToUpper() + ":";
        }
        public (IngenicoCommands, string) ParseCommand(string line)
        {
            var cmd = "";
            if (line.Length > 5)
            {
                if (line[5] == ':')
                    cmd = line.Substring(0, 5);
            }

            IngenicoCommands.TryParse(cmd, out IngenicoCommands command);

            var command_text = string.Empty;
            if (line.Length > 6)
            {
                // Removes every occurrence of the prefix, not just the leading one, so a payload
                // that repeats it loses those copies too.
                command_text = line.Replace((cmd + ':'), "");
            }
            return (command, command_text);
        }
    }

}
