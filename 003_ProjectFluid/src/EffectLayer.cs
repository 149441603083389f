/*
 * Post-effect layers, with _Max equal to their count of 8, plus a timed layer interface.
 */
namespace ProjectFluid
{
	public enum EffectLayer
	{
		Desaturation,
		Sharpening,
		Blur,
		GamePadVibrationRight,
		GamePadVibrationLeft,
		TimeWarp,
		VolumetricFogAdjust,
		RadialBlur,
		_Max
	}

	public interface ITimedPostEffectLayer
	{
		bool Alive();

		float Evaluate(EffectLayer layer, float delta);
	}
}
