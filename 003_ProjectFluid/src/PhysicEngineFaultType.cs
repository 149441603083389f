namespace ProjectFluid
{
    /// <summary>
    /// Fault the physics step reports to a body's owner through OnPhysicEngineFault.
    /// </summary>
    public enum PhysicEngineFaultType
    {
        /// <summary> The body left the level bounds </summary>
        OUT_OF_FUCKING_MAP,
    }
}
