using System;
using System.IO;
using System.Threading.Tasks;

using FetchAndProcess.WordCount;
using Xunit;

// The managers, the work-item queue and the example's counts are static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FetchAndProcess.Tests
{
    /// <summary>
    /// Writes test configurations and data files into one temporary folder, and runs a pipeline
    /// with the console captured.
    /// </summary>
    internal static class TestFiles
    {
        private static readonly string dir = Directory.CreateTempSubdirectory("fetchandprocess").FullName;

        /// <summary>
        /// Writes the text to a file of that name and returns its path.
        /// </summary>
        internal static string Text(string name, string text)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// Writes a configuration whose General section has the example's TextFile and WordCount
        /// binaries, followed by the given elements, and returns its path.
        /// </summary>
        internal static string Config(string elements)
        {
            string dll = typeof(WordCountProcessor).Assembly.Location;
            return Text(Guid.NewGuid() + ".xml", "<FetchAndProcess><General>"
                + $"<FetcherBin type='TextFile' dll='{dll}'/><ProcessorBin type='WordCount' dll='{dll}'/>"
                + "</General>" + elements + "</FetchAndProcess>");
        }

        /// <summary>
        /// Runs the action with the console captured, failing instead of hanging when it does not
        /// return, and returns what was printed.
        /// </summary>
        internal static string Run(Action run)
        {
            StringWriter output = new StringWriter();
            TextWriter original = Console.Out;
            Console.SetOut(output);
            try
            {
                Assert.True(Task.Run(run).Wait(TimeSpan.FromSeconds(30)), "the pipeline did not reach its end");
            }
            finally
            {
                Console.SetOut(original);
            }
            return output.ToString();
        }
    }
}
