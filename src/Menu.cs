/*
 * Calls FadeManager.i.Show when the menu scene's object starts.
 */
using UnityEngine;

public class Menu : MonoBehaviour
{
    private void Start()
    {
        FadeManager.i.Show();
    }
}
