/*
 * Part of the project's small replacement of the X-UniTMX library (see Map.cs): the tiles of a
 * layer by column and row; an empty place, or one outside the grid, holds null.
 */
namespace X_UniTMX
{
    public class TileGrid
    {
        private readonly Tile[,] _tiles;

        public int Width { get; private set; }
        public int Height { get; private set; }

        internal TileGrid(int width, int height)
        {
            Width = width;
            Height = height;
            _tiles = new Tile[width, height];
        }

        public Tile this[int x, int y]
        {
            get
            {
                if (x < 0 || y < 0 || x >= Width || y >= Height)
                {
                    return null;
                }
                return _tiles[x, y];
            }
            internal set { _tiles[x, y] = value; }
        }
    }
}
