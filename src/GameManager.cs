/*
 * Runs a 30-second countdown while TurnedOn is set and advances an in-game clock on every frame.
 * The countdown reaching zero loads the "Die" scene, and the clock reaching hour 19 loads
 * "TimeDie". Both go through one coroutine, which the losing flag lets start only once.
 * Notifications are handed out at random without repeats until each has been drawn, and then the
 * pool refills.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{

    private static GameManager i;

    [Header("Starting time")]
    public int currentHours;
    public int currentMinutes;
    public float currentSeconds;

    [Header("Notifcations")]
    public Notification[] AllNotifications;

    public static GameManager I { get { return i; } }
    public float MaxTime { get; private set; }
    public float TimeLeft { get; private set; }
    public List<Notification> AvailableNotifications { get; set; }
    
    public string HourString
    {
        get
        {
            // Pads to two digits: 7 becomes "07" and 12 stays "12".
            if(currentHours > 9)
            {
                return currentHours.ToString();
            }

            return "0" + currentHours;
        }
    }

    public string MinuteString
    {
        get
        {
            if (currentMinutes > 9)
            {
                return currentMinutes.ToString();
            }

            return "0" + currentMinutes;
        }
    }

	public string SecondString
	{
		get
		{
			// Seconds are rounded up, so 8.2 shows as "09" and 9.4 shows as "10".
			if (currentSeconds > 9)
			{
				return Mathf.CeilToInt(currentSeconds).ToString();
			}

			return "0" + Mathf.CeilToInt(currentSeconds);
		}
	}

	public bool TurnedOn { get; set; }

	private bool losing;

	void Awake()
    {
        i = this;
        MaxTime = 30;
        TimeLeft = MaxTime;
        AvailableNotifications = new List<Notification>();
        foreach(Notification notif in AllNotifications)
        {
            AvailableNotifications.Add(notif);
        }
    }

    void Update()
    {
        if (TurnedOn)
        {
            TimeLeft -= Time.deltaTime;
            if (TimeLeft <= 0)
            {
                Die();
            }
        }
        else
        {
            Debug.Log("Time is paused");
        }

        // The clock advances whether or not TurnedOn is set.
        UpdateInGameTime();
    }

    private void UpdateInGameTime()
    {
        currentSeconds += Time.deltaTime;
        if (currentSeconds > 59)
        {
            currentSeconds = 0;
            currentMinutes++;
            if (currentMinutes > 59)
            {
                currentMinutes = 0;
                currentHours++;
            }
        }

        // Checked every frame, so TimeDie is requested repeatedly after 19:00, and the losing flag
        // lets only the first request act.
        if (currentHours >= 19)
        {
            TimeDie();
        }
    }

    public Notification GetNewNotification()
    {
        // Refills from the full list once every notification has been drawn, so each one appears
        // once per round.
        if (AvailableNotifications.Count == 0)
        {
            foreach (Notification notif in AllNotifications)
            {
                AvailableNotifications.Add(notif);
            }
        }

        Notification notification = AvailableNotifications[Random.Range(0, AvailableNotifications.Count)];
        AvailableNotifications.Remove(notification);
        return notification;
    }

    private void Die()
    {
        if (!losing)
        {
            StartCoroutine(Losecoroutine("Die"));
        }
    }

    private void TimeDie()
    {
        if (!losing)
        {
            StartCoroutine(Losecoroutine("TimeDie"));
        }
    }

    /// <summary>
    /// Fades out, waits one second for the fade, then loads the named scene; Die and TimeDie start it once.
    /// </summary>
    private IEnumerator Losecoroutine(string scene)
    {
        // Set before the wait so that Die and TimeDie calls during the fade do nothing.
        losing = true;
        FadeManager.i.Hide();
        yield return new WaitForSeconds(1);
        SceneManager.LoadScene(scene);
    }

}
