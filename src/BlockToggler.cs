/*
 * Hides this object at startup if any direction flagged on it has no wall on the parent Cell. It
 * stays visible only when every flagged side is a wall.
 */
using UnityEngine;

public class BlockToggler:MonoBehaviour {
    public bool isUp;
    public bool isLeft;
    public bool isRight;
    public bool isDown;

    private void Awake() {
        var parentCell = GetComponentInParent<Cell>();
        if (((!parentCell.upIsWall&&isUp)||
            (!parentCell.leftIsWall&&isLeft)||
            (!parentCell.rightIsWall&&isRight)||
            (!parentCell.downIsWall&&isDown))) {
            gameObject.SetActive(false);
        }
    }
}
