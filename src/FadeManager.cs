using UnityEngine;

/// <summary>
/// Made once in the start-up scene and kept across loads. alpha is the full-screen black overlay's.
/// </summary>
public class FadeManager : MonoBehaviour
{
    public static FadeManager i;

    public float alpha = 1;
    public float fadeTime = 0.5f;
    float targetAlpha = 1;

    void Awake()
    {
        i = this;
        DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
        alpha = Mathf.MoveTowards(alpha, targetAlpha, Time.deltaTime / fadeTime);
    }

    /// <summary>
    /// Starts from black and fades the overlay out, so the new scene appears.
    /// </summary>
    public void Show()
    {
        alpha = 1;
        targetAlpha = 0;
    }

    /// <summary>
    /// Fades the overlay in to black; calling it again does not restart the fade.
    /// </summary>
    public void Hide()
    {
        targetAlpha = 1;
    }
}
