/*
 * Three texture resolution settings: Low = 0, Medium = 1, High = 2.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Management; 
using Microsoft.Xna.Framework.Content;

namespace ProjectFluid
{
	public enum TextureResolutionLevel
	{
		Low,
		Medium,
		High
	}
}
