/*
 * Entry point that runs one PipeServer, with no cancellation, until Execute returns.
 */
using System.Threading;
using Telbetra.Pos.BaseLibrary;

namespace Telbetra.Pos.Ingenico
{
    static class Program
    {
        static void Main()
        {
            new PipeServer(new HspLogger(null)).Execute(CancellationToken.None);
        }
    }
}
