using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace rogue
{
	/// <summary>
	/// A class to store the skeleton itself.
	/// </summary>
	public class Skeleton
	{
		#region Properties

		public Vector2 MapPosition;

        public byte Index; //What skeleton texture is our one with.

		public string TextureName
		{
			// Texture names are 1-based, so Index 0 maps to "skeleton1".
			get { return "skeleton"+(Index +1 ).ToString(); }
		}

		#endregion
	}
}
