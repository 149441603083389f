/*
 * Rendering quality levels, stored in the user config as integers.
 */
namespace ProjectFluid_PCClient
{
    public enum QualityLevel
    {
        VeryHigh = 4,
        High = 3,
        Medium = 2,
        Low = 1,
        ExtremelyLow = 0
    }
}
