using System;

namespace FetchAndProcess.Config
{
    /// <summary>
    /// A plug-in binary from the General section: the fetcher or processor type it serves and the
    /// path of its DLL.
    /// </summary>
    public class FetcherAndProcessorBin
    {
        public string Type { get; private set; }
        public string Dll { get; private set; }

        public FetcherAndProcessorBin(string type, string dll)
        {
            this.Type = type;
            this.Dll = dll;
        }
    }
}
