/*
 * Schedules and cancels Android local notifications: daily challenge reminders, idle reminders and
 * a daily letter reminder, with text taken from shuffled localisation ids. On Start it loads the
 * previously scheduled list from PlayerPrefs and cancels those notifications. When the game pauses
 * it schedules a fresh set, and on resume it cancels them again; quitting schedules only if
 * nothing is scheduled yet. Every scheduled notification is recorded in pendingNotifications and
 * saved as JSON, because cancelling needs the same id, minutes, body, title and sound that
 * scheduled it. Ids come from a counter capped at kMaxNotifications that is reset to zero on each
 * clear.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class LocalNotificationsMgr : SingletonMonoBehaviour<LocalNotificationsMgr>
{
    /// <summary>
    /// Upper bound checked by GetNextNotificationId; one CreateLocalNotifications call takes at
    /// most four ids (debug, letter, challenge, idle), so the limit is reached only after several
    /// creations without a clear.
    /// </summary>
    const int kMaxNotifications = 20;

    [Tooltip("When enabled, the app will create an extra local push notification on minimise that will fire in one minute for testing")]
    public bool debugNotification = false;
    #region Variable declarations
    [UILocalisation]
    [UnityEngine.Serialization.FormerlySerializedAs("notificationTextIds")]
    public string[] idleTextIds;

    public int challengeMinute;
    [UILocalisationAttribute]
    public string[] dailyChallengeTextIds;
    int randNotificationIndex;
    #endregion
    #region Adjustable Data
    [HeaderAttribute("~ Idle Notification ~")]
    [Tooltip("Days after idle to repeat the idle notification")]
    public int[] idleDays = { 1, 2, 3, 7, 14, 21 };
    [Tooltip("In 24 hour format")]
    public int idleHour = 8;
    public int idleMinute = 55;

    [HeaderAttribute("~ Daily Challenge Notification ~")]
    [Tooltip("Days after day 1 of being idel to repeat the daily challenge notification. NOTE it will always do it for day 0 and day 1")]
    public int[] challengeDays = { 2, 3 };
    [Tooltip("In 24 hour format")]
    public int challengeHour = 20;
    #endregion
    #region Pending Notifications
    #region Helper Classes
    /// <summary>
    /// Hands out text ids in shuffled order, using each id once before reshuffling and starting a
    /// new round.
    /// </summary>
    public class RandomTextSelector
    {
        string[] textIds;
        int nextIndex = 0;

        public RandomTextSelector(string[] pTextIds)
        {
            // Copies the array so shuffling never reorders the caller's inspector array; pTextIds
            // must not be null, since its Length is read.
            textIds = new string[pTextIds.Length];
            Array.Copy(pTextIds, textIds, pTextIds.Length);

            Random_Shuffle.Shuffle(textIds);
        }

        public string GetNextTextId()
        {
            // An empty list yields null, which GetNextTextLocalised passes on instead of looking
            // up a localisation.
            if (textIds.Length == 0)
                return null;

            // After the last id, reshuffle and wrap; with 3 ids, the 4th call starts a new
            // shuffled round.
            if (nextIndex >= textIds.Length)
            {
                nextIndex = 0;
                Random_Shuffle.Shuffle(textIds);
            }

            return textIds[nextIndex++];
        }

        public string GetNextTextLocalised()
        {
            string id = GetNextTextId();

            if (id == null)
                return null;

            return SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(id);
        }
    }

    [System.Serializable]
    class NotificationData
    {
        public int id;
        public int minutes;
        public string body;
        public string title;
        public string sound;

        #region Serialisation

        public NotificationData()
        {
        }

        public NotificationData(int id, int minutes, string body, string title, string sound)
        {
            this.id = id;
            this.minutes = minutes;
            this.body = body;
            this.title = title;
            this.sound = sound;
        }

        public string ToJSON()
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add("id", id);
            data.Add("minutes", minutes);
            data.Add("body", body);
            data.Add("title", title);
            data.Add("sound", sound);

            return MiniJSON.Json.Serialize(data);
        }

        public void FromJSON(string json)
        {
            Dictionary<string, object> data = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
            // Numbers are parsed from their text form, so whatever numeric type the JSON reader
            // returns becomes an int.
            id = int.Parse(data["id"].ToString());
            minutes = int.Parse(data["minutes"].ToString());
            body = data["body"] as string;
            title = data["title"] as string;
            sound = data["sound"] as string;
        }

        #endregion
    }

    [System.Serializable]
    class Notifications
    {
        public List<NotificationData> notifications = new List<NotificationData>();
        public Notifications()
        {
        }

        #region Serialisation

        /// <summary>
        /// Each entry is serialised to its own JSON string first, so the result is a JSON array of
        /// strings, each holding one object.
        /// </summary>
        public string ToJSON()
        {
            List<string> serialisedNotifications = new List<string>();
            for (int i = 0; i < notifications.Count; i++)
            {
                serialisedNotifications.Add(notifications[i].ToJSON());
            }

            return MiniJSON.Json.Serialize(serialisedNotifications);
        }

        /// <summary>
        /// Always replaces the list; null or empty input leaves it empty, as on a first run when
        /// PlayerPrefs has no entry.
        /// </summary>
        public void FromJSON(string json)
        {
            notifications = new List<NotificationData>();
            if (!string.IsNullOrEmpty(json))
            {
                IList<object> rawNotifications = MiniJSON.Json.Deserialize(json) as IList<object>;
                for (int i = 0; i < rawNotifications.Count; ++i)
                {
                    NotificationData notification = new NotificationData();
                    // Each array element is the inner JSON string written by ToJSON, parsed a
                    // second time here.
                    notification.FromJSON(rawNotifications[i].ToString());
                    notifications.Add(notification);
                }
            }
        }

        #endregion
    }
    #endregion

    [Header("Internal")]
    [SerializeField]
    Notifications pendingNotifications;

    /// <summary>
    /// Next id to hand out; it also serves as the flag read by HasCreatedNotifications.
    /// </summary>
    int nextNotificationId = 0;

    RandomTextSelector idleTextSelector;
    RandomTextSelector challengeTextSelector;

    bool pendingNotificationsDirty;
    #endregion

    string kPlayerPrefsKey_Notifications = "com.brivaro.localnotifications.notifications";

    [SerializeField]
    [Tooltip("For android this mp3 must be in res/raw")]
    string androidNotificationSound = "push_notification.mp3";
    [SerializeField]
    [Tooltip("For ios this wav must moved to the xcode project by the LocalNotifications.projmods file")]
    string iosNotificationSound = "push_notification.wav";


    void Start()
    {
        // Loading before clearing lets ClearLocalNotifications cancel what the previous session
        // scheduled and then save the empty list.
        LoadNotifications();
        ClearLocalNotifications();

        // Pausing schedules and resuming cancels, through ApplicationPause.
        SingletonMonoBehaviour<GameController>.Instance.PauseCallback += ApplicationPause;
        // The selectors copy the inspector arrays as they are now, so later edits to idleTextIds
        // or dailyChallengeTextIds are not seen.
        idleTextSelector = new RandomTextSelector(idleTextIds);
        challengeTextSelector = new RandomTextSelector(dailyChallengeTextIds);

        // register debug notification setting with moonbug
        MoonBug.AddToggle(MoonBugMenus.Technical, "Debug Local Notifications", debugNotification, (newState) => debugNotification = newState);
    }

    public void OnApplicationQuit()
    {
        // Skips scheduling if a pause already created notifications that have not been cleared
        // since.
        if (!HasCreatedNotifications())
            CreateLocalNotifications();
    }

    void ApplicationPause(bool isPaused)
    {
        if (isPaused)
            CreateLocalNotifications();
        else
            ClearLocalNotifications();
    }

    bool HasCreatedNotifications()
    {
        return nextNotificationId > 0;
    }

    int GetNextNotificationId()
    {
        // Returns the current value, then increments it; after a clear the first call gives 0 and
        // the next gives 1.
        if (nextNotificationId < kMaxNotifications)
            return nextNotificationId++;

        throw new System.Exception("Maximum local notification indexes reached. Add more to kMaxNotification or reduce your usage!");
    }

    void ClearLocalNotifications()
    {
        Debug.Log("[LocalNotifications] Clearing all notifications");

        if(pendingNotifications != null)
        {
            // Cancels with the same arguments that scheduled each notification.
            for (int i = 0; i < pendingNotifications.notifications.Count; ++i)
            {
                NotificationData data = pendingNotifications.notifications[i];
                LocalNotificationsAndroid.CancelNotification(data.id, data.minutes, data.body, data.title, data.sound);
            }
        }

        if (pendingNotifications != null)
            pendingNotifications.notifications.Clear();

        // Resetting the counter lets ids start at 0 again and makes HasCreatedNotifications return
        // false.
        nextNotificationId = 0;

        SaveNotifications();
    }

    [ContextMenu("Create notifications")]
    void Test()
    {
        ClearLocalNotifications();
        CreateLocalNotifications();
    }

    void CreateLocalNotifications()
    {
        Debug.Log("[LocalNotifications] Adding notifications");

        if (debugNotification)
        {
            // 1 minute after refreshing
            int debugId = GetNextNotificationId();
            // The minute may go past 59; the TimeSpan in CreateNotification carries it into hours.
            // When more than 45 seconds of the current minute have passed, the target moves one
            // minute further on.
            CreateNotification("1 MINUTE TEST NOTIFICATION!", 0, DateTime.Now.Hour, DateTime.Now.Minute + 1 +  (DateTime.Now.Second > 45 ? 1 : 0), debugId);
            // 2 minutes after refreshing
            CreateNotification("2 MINUTE TEST NOTIFICATION!", 0, DateTime.Now.Hour, DateTime.Now.Minute + 2 + (DateTime.Now.Second > 45 ? 1 : 0), debugId);
        }

        // schedule daily letter if not complete
        if(!SingletonMonoBehaviour<LetterPickupManager>.Instance.TodayComplete)
        {
            // at 20:00 today
            CreateNotification(challengeTextSelector.GetNextTextLocalised(), 0, 20, 0);
        }

        long firstRun = 0;
        SingletonMonoBehaviour<User>.Instance.GetSetting("FirstPlayedDate", out firstRun);

        // schedule the notifications for the daily challenge. Note that it will always schedule for day 1 and then schedule days in the challengeDays array in the inspector
        int notificationId = GetNextNotificationId();

        // schedule challenge for day 1
        CreateNotification(challengeTextSelector.GetNextTextLocalised(), 1, challengeHour, challengeMinute, notificationId);

        for (int i = 0; i < challengeDays.Length; i++)
        {
            if (challengeDays[i] <= 1)
            {
                Debug.LogError("[LocalNotifications] The data in LocalNotificationMgr should not have day 0 or day 1 included for Challenge days, as these are included by default.");
                continue;

            }
            // All challenge days reuse the single notificationId taken above.
            CreateNotification(challengeTextSelector.GetNextTextLocalised(), challengeDays[i], challengeHour, challengeMinute, notificationId);
        }

        // schedule idle reminders
        int id = GetNextNotificationId();
        // Idle reminders also share one id; the default idleDays give six notifications at 08:55
        // on days 1, 2, 3, 7, 14 and 21.
        for (int i = 0; i < idleDays.Length; i++)
        {
            CreateNotification(idleTextSelector.GetNextTextLocalised(), idleDays[i], idleHour, idleMinute, id);
        }

        // Saved once after all scheduling, so the list survives a quit and can be cancelled at the
        // next Start.
        SaveNotifications();
    }

    /// <summary>
    /// Fires dayOffset days from today at timeHours:timeMinutes; passing -1 (the default) draws a
    /// fresh id.
    /// </summary>
    void CreateNotification(string message, int dayOffset, int timeHours, int timeMinutes, int notificationId = -1)
    {
        if (notificationId == -1)
            notificationId = GetNextNotificationId();

        // time to fire
        TimeSpan timeDelta = new TimeSpan(0, System.DateTime.Now.Hour, System.DateTime.Now.Minute, System.DateTime.Now.Second);
        TimeSpan timeFire = new TimeSpan(dayOffset, timeHours, timeMinutes, 0);
        // Both spans are measured from today's midnight. At 14:30:00, with dayOffset 1 and 20:00,
        // the result is 1 day 5:30, or 1770 minutes.
        TimeSpan timeToFire = timeFire.Subtract(timeDelta);

        // skip if it should have been fired short. Unlikely but just incase.
        if (timeToFire.TotalMilliseconds < 0)
        {
            // A target already past, such as dayOffset 0 at 20:00 when it is 21:00, is dropped
            // rather than moved to tomorrow.
            Debug.Log("[LocalNotifications] Ignored message as it is in the past:" + dayOffset + "d " + timeHours +
                      "h " + timeMinutes + "m Message:" + message);
            return;
        }

        // determine when this notification will actually fire
        DateTime showTime = DateTime.Now + timeToFire;

        Debug.Log(string.Format("[LocalNotifications] Creating local notification ID:{0} for day:{1} hour:{2} minute:{3} will be shown at: {4:H:mm:ss zzz dd/MM/yy } with message: {5} ", notificationId, dayOffset, timeHours, timeMinutes, showTime, message));

        // create notification by the native layers
        NotificationData data = new NotificationData(notificationId, Mathf.Max(1, (int)timeToFire.TotalMinutes), message, Application.productName, GetDefaultSound());
        // The minutes passed on are truncated whole minutes, at least 1; 30 seconds away gives
        // 0.5, which is cast to 0 and raised to 1.
        CreateNotificationNative(data);
    }

    string GetDefaultSound()
    {
        return androidNotificationSound;
    }

    void CreateNotificationNative(NotificationData data)
    {
        // Fills a missing sound with the Android file, so the stored record matches what the
        // native call received.
        if (data.sound == null)
            data.sound = androidNotificationSound;

        LocalNotificationsAndroid.ScheduleNotification(data.id, data.minutes, data.body, data.title, data.sound);

        // Recorded only after scheduling; the caller saves the list, not this method.
        pendingNotifications.notifications.Add(data);
    }

    [ContextMenu("Load Notifications from PlayerPrefs")]
    void LoadNotifications()
    {
        // A missing key returns null, which Notifications.FromJSON treats as no notifications.
        string json = PlayerPrefs.GetString(kPlayerPrefsKey_Notifications, null);
        pendingNotifications = new Notifications();
        pendingNotifications.FromJSON(json);
        Debug.Log("[LocalNotifications] Loaded " + pendingNotifications.notifications.Count + " notifications");
    }

    void SaveNotifications()
    {
        if (pendingNotifications != null)
        {
            string json = pendingNotifications.ToJSON();
            PlayerPrefs.SetString(kPlayerPrefsKey_Notifications, json);
            Debug.Log("[LocalNotifications] Saved " + pendingNotifications.notifications.Count + " notifications");
        }
    }
}
