/*
 * Plain data pairing an integer value with a position and a time.
 */
using Microsoft.Xna.Framework;
namespace FarseerPhysics.HelloWorld.Models
{
	public class Score
	{
		public Vector2 Position;

		public int Value;

		public float Time;
	}
}
