/*
 * Activates an app window and slides it up from (0, -566) to (0, 0) over 0.4 seconds. An iTween
 * value tween sends each interpolated position back to MoveGuiElement.
 */
using UnityEngine;

public class AppIconBehaviour : MonoBehaviour {
    public GameObject appWindow;
    private RectTransform uGuiElement;
    private float animationTime = 0.4f;
    private Vector2 targetPosition;

    public void OpenWindow() {
        appWindow.SetActive(true);
        uGuiElement = appWindow.GetComponent<RectTransform>();
        // Placing the window at the closed position first fixes the tween's start value.
        MoveGuiElement(new Vector2(0, -566));
        iTween.ValueTo(uGuiElement.gameObject, iTween.Hash("from", uGuiElement.anchoredPosition, "to", new Vector2(0, 0), "time", animationTime,
            "onupdatetarget", gameObject, "onupdate", "MoveGuiElement"));
    }

    public void MoveGuiElement(Vector2 position) {
        uGuiElement.anchoredPosition = position;
    }
}
