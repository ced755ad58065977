/*
 * Plays the sound named by the public field each time this object's Button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayMeAFuckingSoundWhenIClick:MonoBehaviour {
    public string fuckingSound;

    private void Awake() {
        GetComponent<Button>().onClick.AddListener(() => {
            GiveMeSomeFuckingSound.PlaySound(fuckingSound, 1f);
        });
    }
}
