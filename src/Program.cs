using System;
using System.Reflection;

using log4net;
using log4net.Config;

using FetchAndProcess.Config;
using FetchAndProcess.FetcherAndProcessor;

namespace FetchAndProcess
{
    /// <summary>
    /// Runs the whole pipeline once on the configuration file named by the first argument: fetch,
    /// process, then the end game.
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("Usage: FetchAndProcess <configuration.xml>");
                return 1;
            }
            BasicConfigurator.Configure(LogManager.GetRepository(Assembly.GetEntryAssembly()));

            AppConfig cfg = new AppConfig(args[0]);
            FetcherManager.KickOffDataFetcher(cfg);
            // Returns after the end marker, once every processor and the end game have run.
            DataProcessManager.kickOffProcessingData(cfg);
            return 0;
        }
    }
}
