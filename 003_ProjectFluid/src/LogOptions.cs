namespace ProjectFluid
{
    /// <summary>
    /// Options of a log line, passed as (int) in the level argument of Logger.LogInformation and
    /// LogWarning. The base Logger reads that argument as a detail level and skips lines above
    /// its Detailedness, so combined options weigh as levels: DoNotDisplay (4 and above) is
    /// dropped at the launcher's detail level 4, the other combinations are kept.
    /// </summary>
    [System.Flags]
    public enum LogOptions
    {
        DoNotLogTime = 1,
        IgnoreOnDisplayRestrictions = 2,
        DoNotDisplay = 4,
    }

    /// <summary>
    /// Detail level of a trace line (a Logger level).
    /// </summary>
    public enum LogTraceVerbosity
    {
        MEDIUM = 3,
    }

    /// <summary>
    /// Subsystem of a log line; each logs at its own detail level.
    /// </summary>
    public enum ProjFluidLogCategory
    {
        Graphical = 3,
    }
}
