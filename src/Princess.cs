using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AMG
{
	/// <summary>
	/// Stands where the level puts her at the end of the final maze. She is never picked up; the
	/// ending sequence finds her by her tag and walks the avatar to her.
	/// </summary>
	public class Princess : MazeObject
	{
		public Princess(AvatarMazeGame game, string tag, Vector3 position, Model model, Texture2D texture)
			: base(game, tag, position, model, texture)
		{
		}

		public override void OnTrigger()
		{
		}
	}
}
