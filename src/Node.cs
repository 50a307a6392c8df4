using Microsoft.Xna.Framework;

namespace rogue
{
    /// <summary>
    /// One cell of the search grid. Parent stays (-1,-1) until the cell is reached, and PathFinder
    /// stops walking back at that value.
    /// </summary>
    public class Node
    {
        public Point Parent;        //Used in for walking back through the path
        public bool IsWalkable;     //Used for testing walkability
        public bool CanCutCorners;  //A way to set if the node can move, diagonally, across this node
        public int GScore;          //G cost for this node
        public int HScore;          //H Cost for this node
        /// <summary>
        /// The mixed value of the G and H cost
        /// </summary>
        public int Score
        {
            // F score. SearchPath expands the open cell with the lowest value first.
            get { return GScore + HScore; }
        }
        /// <summary>
        /// Node with default paramaters
        /// </summary>
        public Node() : this(true, true) { }
        /// <summary>
        /// Node constructor
        /// </summary>
        /// <param name="isWalkable">Is the node a wall or path</param>
        /// <param name="canCutCorners">Can the node be walked diagonally</param>
        public Node(bool isWalkable, bool canCutCorners)
        {
            //Sets the walkable property
            IsWalkable = isWalkable;

            //Set the corner cutting
            CanCutCorners = canCutCorners;

            //Sets the parent to -1,-1
            Parent = new Point(-1, -1);

            //Sets the score to 0
            GScore = 0;
            HScore = 0;
        }

        public Vector2 Position
        {
            get { return new Vector2(Parent.X, Parent.Y); }
        }
    }
}
