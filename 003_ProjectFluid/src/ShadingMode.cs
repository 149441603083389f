/*
 * Lighting models to choose from: Phong, Gouraud and smooth Gouraud.
 */
namespace ProjectFluid
{
	public enum ShadingMode
	{
		Phong,
		Gouraud,
		SmoothGouraud
	}
}
