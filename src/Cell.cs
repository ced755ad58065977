using UnityEngine;

/// <summary>
/// Sits on a road tile; says which of its four sides border a wall.
/// </summary>
public class Cell : MonoBehaviour
{
    public bool upIsWall;
    public bool leftIsWall;
    public bool rightIsWall;
    public bool downIsWall;
}
