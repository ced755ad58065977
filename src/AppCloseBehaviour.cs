/*
 * Slides an app window down off screen over 0.4 seconds with an iTween value tween, then
 * deactivates the window once the tween delivers its end position.
 */
using UnityEngine;

public class AppCloseBehaviour : MonoBehaviour {
    public GameObject appWindow;
    private RectTransform uGuiElement;
    private float animationTime = 0.4f;

    public void CloseWindow() {
        uGuiElement = appWindow.GetComponent<RectTransform>();
        // Snapping to the open position first makes the tween always start from (0, 0).
        MoveGuiElement(new Vector2(0, 0));
        iTween.ValueTo(uGuiElement.gameObject, iTween.Hash("from", uGuiElement.anchoredPosition, "to", new Vector2(0, -566), "time", animationTime,
            "onupdatetarget", gameObject, "onupdate", "MoveGuiElement"));
    }

    public void MoveGuiElement(Vector2 position) {
        uGuiElement.anchoredPosition = position;
        // Deactivation happens only when an update carries exactly the end value (0, -566).
        if (position == new Vector2(0, -566)) {
            appWindow.SetActive(false);
        }
    }
}
