/*
 * Magic entities raise OnDied with themselves as sender, play spark sounds, toggle a thunderbolt
 * to the player and move between hangouts; chain targets only expose a center.
 */
using Microsoft.Xna.Framework;

namespace ProjectFluid
{
	public delegate void MagicFluidEntityEvent(IMagicEntity sender);

	public interface IMagicChainTarget
	{
		Vector3 Center { get; }
	}

	public interface IMagicEntity : IMagicChainTarget
	{
		event MagicFluidEntityEvent OnDied;

		void ThunderboltToPlayer(bool doit);

		float ExtraSoundPitch { get; set; }

		void QuickplaySparkSound(float strength = 1f, float pitch = 0f);

		void StartMoveTo(MagicHangoutEntity nextHangout);

		void RequestMoveToNext();
	}
}
