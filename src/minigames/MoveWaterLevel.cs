/*
 * The move water board as it stands: the hex in each slot. The controller makes it from the
 * level data at load, and Hex swaps its entries as the player swaps hexes.
 */
namespace minigames
{
    public class MoveWaterLevel
    {
        public Hex[] hexes;

        public MoveWaterLevel(int slots)
        {
            hexes = new Hex[slots];
        }
    }
}
