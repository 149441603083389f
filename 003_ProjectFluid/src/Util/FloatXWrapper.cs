/*
 * Declares FloatXWrapperChanged, a parameterless delegate type that returns nothing.
 */
using Microsoft.Xna.Framework;

namespace ProjectFluid.Util
{
	public delegate void FloatXWrapperChanged();
}
