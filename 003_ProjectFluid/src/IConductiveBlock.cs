/*
 * Contracts for blocks and connection ends that report whether they carry charge.
 */
using Microsoft.Xna.Framework;

namespace ProjectFluid
{
	public interface IConductiveBlock
	{
		bool IsCharged { get; }

		CurrentPipeBlockEntity ChargingPipe { get; }
	}

	public interface ICurrentConnectionEnd
	{
		Vector3 ChargeCenter { get; }

		bool IsCharged { get; }
	}
}
