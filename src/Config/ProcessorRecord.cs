using System;

using FetchAndProcess.Models;

namespace FetchAndProcess.Config
{
    /// <summary>
    /// An active processor as the managers run it: its DLL and the configuration record its
    /// plug-in built.
    /// </summary>
    public class ProcessorRecord
    {
        public string AssemblyDllName { get; private set; }
        public ProcessorConfigBaseRec processorConfig { get; private set; }

        public ProcessorRecord(string assemblyDllName, ProcessorConfigBaseRec processorConfigRec)
        {
            this.AssemblyDllName = assemblyDllName;
            this.processorConfig = processorConfigRec;
        }
    }
}
