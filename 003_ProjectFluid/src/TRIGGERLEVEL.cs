namespace ProjectFluid
{
    /// <summary>
    /// Range of TriggerEntity.TriggerLevel: the number of fully charged fluids a trigger needs.
    /// </summary>
    public enum TRIGGERLEVEL
    {
        LOW = 1,
        HIGH = 3,
    }
}
