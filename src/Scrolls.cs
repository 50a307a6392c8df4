/*
 * Gives scroll items random nonsense names and applies scroll effects keyed by the CodeTag values
 * S001 to S007. UseScroll runs the effect and then lifts the description lock on every scroll with
 * the same tag in the master list, the level list and the inventory. The effects work through the
 * shared Main: level monsters, map tiles, player state and AwardManager counters.
 * GetRandomPositionThatCanReachExit and RoomCanReachExit build a walkability grid from tile types
 * and ask PathFinder for a route to every staircase.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace rogue
{
	public class Scrolls
	{
		Main main; 
		IMessageDisplay messageDisplay;
		public Scrolls(Main m)
		{
			main = m;
			messageDisplay = (IMessageDisplay)m.screenManager.Game.Services.GetService(typeof(IMessageDisplay));
		}

		/// <summary>
		/// Each scroll gets its own independent random name, and nothing stops two scrolls sharing
		/// one.
		/// </summary>
		public void RandomizeScrolls(List<Item> scrolls)
		{
			foreach (Item i in scrolls)
			{
				if (i.itemType == ItemType.Scroll)
				{
					i.Name = RandomScrollName();
				}
			}
		}

		public void UseScroll(Item scroll)
		{
			switch (scroll.CodeTag)
			{
				case "S001": FreezeMonster(); break;
				case "S002": EnchantArmor(); break;
				case "S003": MagicMapping(); break;
				case "S004": Sleep(); break;
				case "S005": Teleport(); break;
				case "S006": Identify(); break;
				case "S007": RemoveCurse(); break;
			}

			foreach (Item i in main.staticItems.staticItems)
			{
				if (i.itemType == ItemType.Scroll && i.CodeTag == scroll.CodeTag)
				{
					i.DescriptionLocked = false;
				}
			}

			foreach (Item i in main.staticItems.levelItems)
			{
				if (i.itemType == ItemType.Scroll && i.CodeTag == scroll.CodeTag)
				{
					i.DescriptionLocked = false;
				}
			}

			foreach (Item i in main.player.ItemsCarried)
			{
				if (i.itemType == ItemType.Scroll && i.CodeTag == scroll.CodeTag)
				{
					i.DescriptionLocked = false;
				}
			}
		}

		/// <summary>
		/// Appends random words until their letters total at least 15, then, if the total is over
		/// 15, cuts the spaced string to 15 characters. Example: foo, bar, blogga and snrk total
		/// 16, so "foo bar blogga snrk " becomes "foo bar blogga ". A total of exactly 15 is
		/// returned uncut, trailing space included.
		/// </summary>
		private string RandomScrollName()
		{
			string returnString = "";

			int length = 0;

			while (length < 15)
			{
				int rnd = main.random.Next(0, 16);
				string word = "";

				switch (rnd)
				{
					case 0: word = "foo"; break;
					case 1: word = "bar"; break;
					case 2: word = "blogga"; break;
					case 3: word = "snrk"; break;
					case 4: word = "gag"; break;
					case 5: word = "retch"; break;
					case 6: word = "fubar"; break;
					case 7: word = "boom"; break;
					case 8: word = "wagga"; break;
					case 9: word = "tera"; break;
					case 10: word = "pata"; break;
					case 11: word = "ofla"; break;
					case 12: word = "gwrjka"; break;
					case 13: word = "ugg"; break;
					case 14: word = "upta"; break;
					case 15: word = "fwoosh"; break;
				}

				length += word.Length;

				returnString += (word + " ");
			}

			if (length > 15)
			{
				returnString = returnString.Substring(0, 15);
			}

			return returnString;
		}

		private void FreezeMonster()
		{
			bool frozen = false;
			Vector2 playerPos = main.player.Position;
			int freezeSquareSize = 10;
			// Centres a 10 by 10 box on the player. With the player at (20, 30) the box starts at
			// (15, 25), and Rectangle.Contains accepts x 15 to 24 and y 25 to 34.
			int rectLeft = (int)(playerPos.X - (freezeSquareSize / 2));
			int rectTop = (int)(playerPos.Y - (freezeSquareSize / 2));
			Rectangle scrollrectangle = new Rectangle(rectLeft, rectTop, freezeSquareSize, freezeSquareSize);

			foreach (Monster m in main.staticMonsters.levelMonsters)
			{
				if (scrollrectangle.Contains((int)m.position.X, (int)m.position.Y))
				{
					frozen = true;
					m.Frozen = true;
				}					
			}

			if (frozen)
			{
				messageDisplay.ShowMessage("the monsters around you freeze");
			}
			else
			{
				messageDisplay.ShowMessage("you feel a strange sense of loss");
			}
		}

		private void EnchantArmor()
		{
			if (main.player.CurrentArmor != null)
			{
				// Next(1, 3) yields 1 or 2, added to both current and max defense.
				int randomAmountEnchanted = main.random.Next(1, 3); 
				AwardManager.NumItemsEnhanced++;
				main.player.CurrentArmor.Enchanted = true;
				main.player.CurrentArmor.Modifier_CurDefense += randomAmountEnchanted;
				main.player.CurrentArmor.Modifier_MaxDefense += randomAmountEnchanted;

				messageDisplay.ShowMessage("your armor glows blue for a moment");
			}
			else
			{
				messageDisplay.ShowMessage("you feel a strange sense of loss");
			} 
		}

		private void MagicMapping()
		{
			// Walks the array's own bounds, so every tile becomes visible whatever the map size.
			Tile[,] theTiles = main.level.tiles;
			int maxX = theTiles.GetUpperBound(0);
			int maxY = theTiles.GetUpperBound(1);

			for (int x = theTiles.GetLowerBound(0); x <= maxX; x++)
			{
				for (int y = theTiles.GetLowerBound(1); y <= maxY; y++)
				{
					Tile t = theTiles[x, y];
					t.Visible = true;
				}
			}

			messageDisplay.ShowMessage("this scroll has a map on it");
		}

		private void Sleep()
		{
			AwardManager.NumSleeps++;
			// Sets rather than adds, so reading while asleep resets the sleep to 10.
			main.player.SleepTime = 10;
			messageDisplay.ShowMessage("you fall asleep");
		}

		/// <summary>
		/// Moves the player into the room of the first staircase that is in bounds and not a
		/// vertical wall, onto a random tile off the room's border. Any exception ends in "Nothing
		/// happened...", and so does landing on the old position.
		/// </summary>
		private void Teleport()
		{ 
			AwardManager.NumTeleports++;

			try
			{
				// clear the tile we were standing on
				main.level.SetTileCovered(main.player.Position, CoveredBy.Nothing);
				// save the current position
				Vector2 oldPosition = main.player.Position;

				// loop through stairs until we find one we can safelyn move to
				foreach (Staircase s in main.level.staircases)
				{
					// is stairs tile standable
					if (main.level.TileIsSafe(s.position.X, s.position.Y))
					{
						// get the tile
						Tile t = main.level.tiles[(int)s.position.X, (int)s.position.Y];
						// can we stand there (not a wall)
						if (t.tileType != TileType.VerticalWall)
						{
							// now find the room the staircase is in
							foreach (Room r in main.level.rooms)
							{
								// if the room contains our staircase
								if (r.sizePosition.Contains(new Point((int)s.position.X, (int)s.position.Y)))
								{
									// move player to random tile in this room (its quaranteed to not be
									// in a wall because the staircase is not in the wall)
									int X = main.random.Next(r.sizePosition.Left + 1, r.sizePosition.Right - 1);
									// Next excludes its upper bound, so X and Y both skip the
									// room's outer ring: for Left 10 and Right 18, X falls in 11
									// to 16.
									int Y = main.random.Next(r.sizePosition.Top + 1, r.sizePosition.Bottom - 1);

									main.player.Position.X = X;
									main.player.Position.Y = Y;

									// Leaves only the room loop. The break below then ends the
									// staircase loop after the first usable staircase, even if no
									// room contained it.
									break;
								}
							}

							// break out of stairs loop, we are finished
							break;
						}
					}
				}

				// we are alive, and now standing at new position
				// so update covered by tiles
				main.level.SetTileCovered(main.player.Position, CoveredBy.Player);
				main.level.UpdateItemTiles();
				main.level.SetTilesVisible(main.player.Position);

				// if we didn't move, inform the player
				if (main.player.Position == oldPosition)
					messageDisplay.ShowMessage("Nothing happened...");
			}
			catch  
			{
				messageDisplay.ShowMessage("Nothing happened...");
			}
		}

		/// <summary>
		/// Only shows two messages, counts the use and sets the player's Identify flag; no item is
		/// identified here.
		/// </summary>
		private void Identify()
		{
			AwardManager.NumIdentifies++;
			messageDisplay.ShowMessage("this is a scroll of identify");
			messageDisplay.ShowMessage("what would you like to identify?");
			
			// let the player know they can use their identch skillz
			main.player.Identify = true;
		}

		/// <summary>
		/// Clears Cursed on every carried item but leaves modifiers and NeedToBeRemoved as they
		/// are.
		/// </summary>
		private void RemoveCurse()
		{
			messageDisplay.ShowMessage("you feel as though someone is watching over you");

			foreach (Item i in main.player.ItemsCarried)
			{
				i.Cursed = false;
			}
		}

		/// <summary>
		/// Tests at most 21 candidates: the first, then one more per failed check until the counter
		/// passes 20. At that point the player's current position is returned untested.
		/// </summary>
		private Vector2 GetRandomPositionThatCanReachExit()
		{
			Vector2 newPos = main.player.RandomPlayerPosition();
			int counter = 0;

			while (!RoomCanReachExit(newPos))
			{
				newPos = main.player.RandomPlayerPosition();
				counter++;
				if (counter > 20)
				{
					return main.player.Position;
				}
			}

			return newPos;

		}

		/// <summary>
		/// Door, passage, passage junction and floor tiles are walkable, and all others block.
		/// Returns true only if every staircase has a non-empty path, and true with no staircases
		/// at all; each staircase gets a fresh PathFinder over the same grid.
		/// </summary>
		private bool RoomCanReachExit(Vector2 newPos)
		{
			//Dealing with the tile types
			Node[,] nodes = new Node[Map.LevelXsize, Map.LevelYsize];
			for (int x = 0; x < Map.LevelXsize; x++)
			{
				for (int y = 0; y < Map.LevelYsize; y++)
				{
					TileType tt = main.level.GetTileFromPosition(new Vector2(x, y)).tileType;
					bool isWalkable = false;

					switch (tt)
					{
						case TileType.Door:
						case TileType.PassageJunction:
						case TileType.Passage:
						case TileType.Floor: isWalkable = true; break;
						default: break;
					}
					
					nodes[x, y] = new Node(isWalkable, false);
				}
			}

			foreach(Staircase s in main.level.staircases) { 
				PathFinder pf = new PathFinder(nodes);

				List<Node> path = pf.SearchPath((int)newPos.X, (int)newPos.Y, (int)s.position.X, (int)s.position.Y);

				if (path.Count <= 0)
				{
					return false;
				}
			}

			return true;
		}
	}
}
