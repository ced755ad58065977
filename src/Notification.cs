/*
 * An asset holding one notification's icon, app name and message, which the inspector can create.
 * GameManager draws these at random, and the fields are exposed read-only.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Notification", menuName ="Notification", order = 1)]
public class Notification : ScriptableObject
{
    [SerializeField] private Sprite icon;
    [SerializeField] private string appName;
    [SerializeField] private string message;

    public Sprite Icon { get { return icon; } }
    public string AppName { get { return appName; } }
    public string Message { get { return message; } }
}
