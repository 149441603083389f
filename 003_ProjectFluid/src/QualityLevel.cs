/*
 * Quality settings from 0 (ExtremelyLow) to 4 (VeryHigh); higher means better.
 */
namespace ProjectFluid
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
