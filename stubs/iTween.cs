// Small working replacement for the iTween plug-in: Hash and ValueTo with Vector2 values, the only
// calls the scripts make. The tween runs as a component on its target, so it gets the target's frames.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    Hashtable args;
    float elapsed;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable hash = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            hash[args[i]] = args[i + 1];
        }
        return hash;
    }

    /// Sends onupdate with the value to onupdatetarget (the target when not given) each frame; the
    /// last update gives exactly "to".
    public static void ValueTo(GameObject target, Hashtable args)
    {
        target.AddComponent<iTween>().args = args;
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        float time = (float)args["time"];
        Vector2 to = (Vector2)args["to"];
        Vector2 value = elapsed >= time ? to : Vector2.Lerp((Vector2)args["from"], to, elapsed / time);
        ((GameObject)(args["onupdatetarget"] ?? gameObject)).SendMessage((string)args["onupdate"], value);
        if (elapsed >= time)
        {
            Destroy(this);
        }
    }
}
