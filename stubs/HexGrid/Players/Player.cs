// Stand-in for the Player of the hex-grid turn-based framework (global namespace; the game's copy is not available):
// one turn slot. Its PlayerNumber is the PlayerNumber of the unit that plays in that slot.
using UnityEngine;

public abstract class Player : MonoBehaviour
{
    public int PlayerNumber;

    /// <summary>
    /// Called by the CellGrid when the slot's turn begins.
    /// </summary>
    public abstract void Play(CellGrid cellGrid);
}
