/*
 * Groups configuration values into three mutable structs: general install and user details,
 * runtime architecture and debug options, and language and licensing parameters.
 */
using System;

namespace UtilityLibrary.Tipi
{
    /// <summary>
    /// As value types, these structs are copied when assigned, so setting a property on a copy
    /// leaves the original unchanged.
    /// </summary>
    public struct GeneralInformations
    {
        public string SistemaOperativo { get; set; }
        public DateTime InstallationDateTime { get; set; }
        public long LastExecutionTimestamp { get; set; }
        public string UserName { get; set; }
    }

    public struct Architecture
    {
        public int CpuNumber { get; set; }
        public Boolean DebugMode { get; set; }
        public string TraceFile { get; set; }
        public string DebugFile { get; set; }
        public int MaxDegradeParallel { get; set; }
    }


    public struct Parameters
    {
        public string Lingua { get; set; }
        public string DixLanguageFile { get; set; }
        public VersionLicensed Version {get;set;}
    }
}
