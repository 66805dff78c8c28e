using System;

using FetchAndProcess.Models;

namespace FetchAndProcess.Config
{
    /// <summary>
    /// An active processor as the managers run it: its DLL, the configuration record its plug-in
    /// built, and the optional configFile attribute of its element (null when absent).
    /// </summary>
    public class ProcessorRecord
    {
        public string AssemblyDllName { get; private set; }
        public ProcessorConfigBaseRec processorConfig { get; private set; }
        public string ProcessConfigFile { get; private set; }

        public ProcessorRecord(string assemblyDllName, ProcessorConfigBaseRec processorConfigRec, string processConfigFile)
        {
            this.AssemblyDllName = assemblyDllName;
            this.processorConfig = processorConfigRec;
            this.ProcessConfigFile = processConfigFile;
        }
    }
}
