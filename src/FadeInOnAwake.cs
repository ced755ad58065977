/*
 * Calls FadeManager.i.Show on wake, so FadeManager.i must already be assigned.
 */
using UnityEngine;

public class FadeInOnAwake : MonoBehaviour
{
    void Awake()
    {
        FadeManager.i.Show();
    }
}
