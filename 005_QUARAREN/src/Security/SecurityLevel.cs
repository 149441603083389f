namespace QUARAREN.Security
{
    /// <summary>
    /// Strength of an encoding (FileHelper stores High as 30, Medium as 20, Low as 10).
    /// </summary>
    public enum SecurityLevel
    {
        Low,
        Medium,
        High
    }
}
