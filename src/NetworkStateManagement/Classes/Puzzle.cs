using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NetworkStateManagement.Classes
{
    /*
     * The puzzle is one whole complete pucture
     * it is made up of 28 smaller pieces and a grid on which they go.
     * 
     *
     * getters/setters
     *  getNextPiece - returns whatevers left to place in the grid.
     *  getPiece - gets a specific piece from the 28 that make this up.
     */
    class Puzzle
    {

        public Grid grid;
        public Piece[] pieces;
        public Texture2D thumbnail;

        /// <summary>
        /// One Random is shared by all 28 pieces, so their start rotations come from a single
        /// sequence.
        /// </summary>
        public Puzzle(int puzzleNum)
        {
            grid = new Grid();
            pieces = new Piece[28];
            Random random = new Random();
            for(int i = 0; i < pieces.Length; i++){
                pieces[i] = new Piece(puzzleNum, i, random);
                thumbnail = GlobalVariables.content.Load<Texture2D>("Assets\\Puzzles\\" + puzzleNum + "\\orig");
            }
        }

        /// <summary>
        /// Picks uniformly among the indices whose grid location is still unplaced. Location i
        /// matches piece i. Returns null once all 28 are placed.
        /// </summary>
        public Piece getNextPiece()
        {
            List<int> possiblePieces = new List<int>();

            for (int i = 0; i < 28; i++) //Is unplaced loc so add as possible next piece
            {
                if (!grid.locations[i].hasBeenPlaced)
                {
                    possiblePieces.Add(i);
                }
            }

            if (possiblePieces.Count == 0) //No pieces left.
                return null;

            Random rnd = new Random();
            int nextPieceInd = rnd.Next(possiblePieces.Count);
            return pieces[possiblePieces[nextPieceInd]];
        }

        public Piece getPiece(int pieceIndex)
        {
            // Valid indices are 0–27. Anything else throws IndexOutOfRangeException.
            return pieces[pieceIndex];
        }
    }
}
