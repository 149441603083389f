/*
 * Six axis directions: up, down, forward, backward, right and left.
 */
using Microsoft.Xna.Framework;

namespace ProjectFluid
{
	public enum Direction
	{
		UP,
		DOWN,
		FORWARD,
		BACKWARD,
		RIGHT,
		LEFT
	}
}
