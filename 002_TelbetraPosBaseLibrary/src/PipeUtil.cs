/*
 * Builds and splits pipe lines of the form "NAME:payload", where NAME is a five-letter
 * IngenicoCommands member.
 */
using System;
using Telbetra.Pos.BaseLibrary.Models;

namespace Telbetra.Pos.BaseLibrary
{
    public class PipeUtil
    {
        public string GetCommand(IngenicoCommands cmd)
        {
            // An enum converts to its name, so PINGG gives "PINGG:".
            return cmd + ":";
        }
        public (IngenicoCommands Command, string Data) ParseCommand(string line)
        {
            var cmd = "";
            if (line.Length > 5)
            {
                if (line[5] == ':')
                    cmd = line.Substring(0, 5);
            }

            // The TryParse result is ignored. An unknown or absent prefix leaves command at its
            // default value, START.
            Enum.TryParse(cmd, out IngenicoCommands command);

            var commandText = string.Empty;
            // A line of six characters or fewer, such as "OKAAY:", yields empty data.
            if (line.Length > 6)
            {
                // Only the leading prefix is cut, so a payload that repeats it keeps those copies.
                commandText = cmd.Length > 0 ? line.Substring(6) : line;
            }
            return (command, commandText);
        }
    }

}
