using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace rogue
{
    /// <summary>
    /// Grid A* search with eight directions. A straight step costs 10 and a diagonal step costs 14.
    /// H is the Manhattan distance times 10. Parents and scores are written straight into Nodes.
    /// </summary>
    public class PathFinder
    {
        /// <summary>
        /// All nodes in the area
        /// </summary>
        public Node[,] Nodes { get; set; }

        /// <summary>
        /// Both lists are searched with Contains, so each check scans the whole list. Both are
        /// sized to nodes.Length up front.
        /// </summary>
        List<Point> openList;   //List containing all open nodes
        List<Point> closedList; //List containing all closed nodes

        //Sorounding nodes used in the system
        readonly Point[] neighbours = { new Point(0, 1), new Point(1, 1), new Point(1, 0), new Point(1, -1), new Point(0, -1), new Point(-1, -1), new Point(-1, 0), new Point(-1, 1) };

        /// <summary>
        /// PathFinding constructor
        /// </summary>
        /// <param name="nodes">All nodes in the area</param>
        public PathFinder(Node[,] nodes)
        {
            //Sets the nodes
            Nodes = nodes;

            //Creates the lists
            openList = new List<Point>(nodes.Length);
            closedList = new List<Point>(nodes.Length);
        }

        /// <summary>
        /// Seaches for a path
        /// </summary>
        /// <param name="sX">Starting X value</param>
        /// <param name="sY">Starting Y value</param>
        /// <param name="eX">Ending X value</param>
        /// <param name="eY">Ending Y value</param>
        /// <returns>A list of nodes containing the directions to the ending destination</returns>
        public List<Node> SearchPath(int sX, int sY, int eX, int eY)
        {
            //Clears the lists
            openList.Clear();
            closedList.Clear();

            //lastTile: Last tile being indexed used for for loops and the node list

            List<Point> neighbourTiles; //List of neighbour tiles (using "var" on these isn't possible because of the for loops)

            Point lastTile = new Point(sX, sY); //Sets the start node gets the coordinates passed in
            // An earlier search on the same grid may have scored and parented the start cell, so
            // it is reset here: the walk back must end at the start.
            Nodes[sX, sY].Parent = new Point(-1, -1);
            Nodes[sX, sY].GScore = 0;
            openList.Add(lastTile); //Adds the lastNode to the openList

            //Loop until the end node is found
            while (openList.Count > 0 && !closedList.Contains(new Point(eX, eY)))
            {
                lastTile = openList[0]; //Makes the current open node the node to analize

                for (int i = 1; i < openList.Count; i++)    //Loops through all open tiles
                {
                    // Linear scan for the lowest Score. Because of ">=", a tie goes to the later
                    // cell in the list.
                    if (Nodes[lastTile.X, lastTile.Y].Score >= Nodes[openList[i].X, openList[i].Y].Score)   //If the lastNode.X.Y.F value is larger or the same as the tile in openList then set the current tile to the tile in the open list
                        lastTile = openList[i];
                }

                // A cell is only added to openList when it isn't already there, so this removes
                // its single entry.
                openList.Remove(lastTile);  //Remove the current tile from the open list
                closedList.Add(lastTile);   //Add the current tile to the closed list

                // This also opens and scores new cells. It returns only the ones that were already
                // open, so the loop below can re-check them for a cheaper route.
                neighbourTiles = HandleNeighbours(lastTile.X, lastTile.Y, eX, eY);  //Makes a new list of all the neighbour tiles

                for (int i = 0; i < neighbourTiles.Count; i++)  //Loops though all neighbour tiles
                {
                    int moveCost = 10;   //Sets the G score to 10
                    if (lastTile.X != neighbourTiles[i].X && lastTile.Y != neighbourTiles[i].Y)    //If the tile isn't in the same column or row as the current tile...
                    {
                        moveCost = 14;   //Sets the G Score to 14 (diagnal)
                        // The same corner rule as SetScore, so the step is judged at what it costs.
                        if (Nodes[lastTile.X, neighbourTiles[i].Y].CanCutCorners == false || Nodes[neighbourTiles[i].X, lastTile.Y].CanCutCorners == false)
                            moveCost = 10000;
                    }

                    // Example: current G is 20 and a diagonal neighbour, with its corners free to
                    // cut, has G 50. Since 20+14=34 is less than 50, the neighbour is re-parented
                    // to the current cell.
                    if (Nodes[neighbourTiles[i].X, neighbourTiles[i].Y].GScore > Nodes[lastTile.X, lastTile.Y].GScore + moveCost)   //If the neighbour tile's G score is higher then the proposed G score then...
                    {
                        Nodes[neighbourTiles[i].X, neighbourTiles[i].Y].Parent = lastTile;  //Sets the neighbour tile's parent to current tile
                        SetScore(lastTile.X, lastTile.Y, neighbourTiles[i].X, neighbourTiles[i].Y, eX, eY);    //Sets the G, H, and F score for that tile
                    }
                }
            }

            //If the list contains the end...
            if (closedList.Contains(new Point(eX, eY)))
                return CreatePathList(Nodes[lastTile.X, lastTile.Y]);   //Returns the way back to the path
            else
                return new List<Node>(0);   //Returns an empty node
        }

        /// <summary>
        /// Creates a list (using the last node) that contains all the nodes for the way back
        /// </summary>
        /// <param name="lastNode">Node to start at</param>
        /// <returns>The list containing the nodes for the way back</returns>
        private List<Node> CreatePathList(Node lastNode)
        {
            // This is only a capacity hint. For the end cell HScore is 0, so the list grows as
            // needed.
            List<Node> pathList = new List<Node>(lastNode.HScore / 10); //Creates the path list
            int steps = 0; //Starts the forloop at 0
            // The start cell (Parent -1) is not added, so the path holds every step after the
            // start, up to and including the end.
            while (lastNode.Parent.X != -1) //While the parent of the current node if not the start value
            {
                steps++;   //Adds 1 to the for values(total)
                pathList.Add(lastNode); //Adds the current node to the node list
                lastNode = Nodes[lastNode.Parent.X, lastNode.Parent.Y];  //Sets the current node to the parent of the current node

                // Caps the walk at 100000 steps. If parents form a loop, an empty list comes back
                // instead of looping forever.
                if (steps > 100000)     //If the walk back has gone on too long...
                    return new List<Node>();    //Returns an empty list
            }

            // After this the list runs from the first step to the end cell.
            pathList.Reverse();     //Flips the list around

            return pathList;    //Returns the freshley made list
        }

        /// <summary>
        /// Check the neighbours for openess
        /// </summary>
        /// <param name="tX">Neighbours of this X value</param>
        /// <param name="tY">Neighbours of this Y value</param>
        /// <param name="eX">End X value</param>
        /// <param name="eY">End Y value</param>
        /// <returns>A list containing all open neighbours</returns>
        private List<Point> HandleNeighbours(int tX, int tY, int eX, int eY)
        {
            // This local hides the offsets field, which is reached through this.neighbours.
            List<Point> neighbours = new List<Point>(8);    //List containing all neighbour tiles
            foreach (Point n in this.neighbours)    //Loops tough all the neighbours
            {
                Point neighbour = new Point(tX + n.X, tY + n.Y);    //Sets the neighbour varible to the current neighbour
                //If the neighbour tile is in bounds, isn't a wall, and isn't in the closed list...
                    if (neighbour.X >= 0 && neighbour.X <= Nodes.GetUpperBound(0) && neighbour.Y >= 0 && neighbour.Y <= Nodes.GetUpperBound(1) && Nodes[neighbour.X, neighbour.Y].IsWalkable && !closedList.Contains(neighbour))
                        if (openList.Contains(neighbour))   //If the tile is in the open list...
                            neighbours.Add(neighbour);      //The neighbour tile gets added to the open neighbour list
                        else //If the tile isn't in the open list but is not in the closed... (check)
                        {
                            // A newly seen cell gets its parent and score right away, then joins
                            // the open list.
                            Nodes[neighbour.X, neighbour.Y].Parent = new Point(tX, tY); //Set the tile's parent to the parent tile
                            SetScore(tX, tY, neighbour.X, neighbour.Y, eX, eY); //Set the nodes score
                            openList.Add(neighbour);    //Add the tile to the open list
                        }
            }

            return neighbours;  //Returns a list of opened neighbours
        }

        /// <summary>
        /// Sets the G, H, and F value for a tile
        /// </summary>
        /// <param name="sX">The start X value (start is the previous node)</param>
        /// <param name="sY">The start Y value</param>
        /// <param name="tX">The target X value (target being the node to set the values for)</param> 
        /// <param name="tY">The target Y value</param> 
        /// <param name="eX">The end X value</param>
        /// <param name="eY">The end Y value</param>
        private void SetScore(int sX, int sY, int tX, int tY, int eX, int eY)
        {
            int GScoreMove = 10;    //The G score to move (10 is on straight movement, 14 is on diagonal movement)

            if (sX != tX && sY != tY)   //Sees if the tiles are not on the same X or Y axos (checking for diagonal movement)
            {
                GScoreMove = 14;    //Sets the G score to 14
                // A diagonal step past a side cell with CanCutCorners false costs 10000 instead of
                // 14. Such a step is only taken when every other route costs more.
                if (Nodes[sX, tY].CanCutCorners == false || Nodes[tX, sY].CanCutCorners == false)
                    GScoreMove = 10000;
            }

            Nodes[tX, tY].GScore = GScoreMove + Nodes[sX, sY].GScore;   //Sets the G score to the movement speed plus the parent's G score
            // Example: from (3,4) to the end at (0,0), H is (3+4)*10 = 70. Diagonal moves are not
            // counted here.
            Nodes[tX, tY].HScore = (Math.Abs(tX - eX) + Math.Abs(tY - eY)) * 10;    //Sets the H score to be the amount of tiles from this tile to the end tile
        }
    }
}
