/*
 * Schedules and cancels local notifications through an ELANNotification component in response to
 * LbEventSys events, which reach the private handlers via NotifyEvent. Nothing is scheduled or
 * cancelled until InitialLoadComplete sets _gameLoaded. Each notification type has a fixed ID that
 * is saved in local player data when scheduled and reset to 0 when cancelled, so a later cancel
 * can find it. Regaining focus restarts the DontForget reminder.
 */
using UnityEngine;
using Newtonsoft.Json;
using LansaLix;

public class NotificationManager : MonoSingleton<NotificationManager>, ILbEventListener
{
    /// <summary>
    /// Scheduled IDs are the enum value plus one, e.g. FullLives is 1 and IntroDeal is 4, so a
    /// stored 0 means none is pending.
    /// </summary>
    public enum NotificationType
    {
        FullLives,
        DontForget,
        FreeTool,
        IntroDeal,
    }

    bool _gameLoaded;
	ELANNotification _elanNotification;

    private void Start()
    {
		MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.InitialLoadComplete);
		MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.PlayerLivesChanged);
		MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.PlayerGiftedFreeTool);
		MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.IntroDealTimerChanged);
		MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.PlayerPurchasedIntroPack);
        MonoSingleton<LbEventSys>.Instance.AddListener(this, LbEventID.NotificationsDisablingChanged);

		// Reuses a component already on this GameObject or adds one, then keeps it across scene
		// loads and sets the Android activity name and total-delay timing.
		_elanNotification = this.gameObject.GetComponent<ELANNotification>();
		if(_elanNotification == null)
		{
			_elanNotification = this.gameObject.AddComponent<ELANNotification>();
		}
		
		if(_elanNotification != null)
		{
			DontDestroyOnLoad(_elanNotification.gameObject);
			_elanNotification.fullClassName = AppConfig.Instance.BuildConfigDesc.androidActivityName;
            _elanNotification.delayTypeTime = EnumTimeType.TOTAL_DELAY_TIME;
		}
    }

	void OnApplicationFocus(bool focusStatus)
	{
		if(focusStatus)
		{
            // Deferred through UnityMainThreadRunner; the resume logic still does nothing until
            // the initial load has completed.
            UnityMainThreadRunner.Run(() =>
			{
				OnResumingSession();
			});
		}
    }

	void OnInitialLoadComplete()
	{
        _gameLoaded = true;
		OnResumingSession();
	}
    
	void OnResumingSession()
	{
        if(_gameLoaded)
        {
            // Cancelling before scheduling restarts the inactivity countdown from now on every
            // resume.
            CancelNotification(NotificationType.DontForget);
            ScheduleDontForgetNotification();
        }
	}

	void OnPlayerLivesChanged(int numLives)
	{
        if(_gameLoaded)
        {
            // Schedules when lives reach zero and cancels on any other count; an event without
            // data counts as zero lives.
            if (numLives == 0)
            {
                ScheduleFullLivesNotification();
            }
            else
            {
                CancelNotification(NotificationType.FullLives);
            }
        }
	}

    void OnPlayerGiftedFreeTool()
    {
        if(_gameLoaded)
        {
            ScheduleFreeToolNotification();
        }
    }

    void OnIntroDealTimerChanged()
	{
        if(_gameLoaded)
        {
            ScheduleIntroDealNotification();
        }
	}

	void OnPlayerPurchasedIntroDeal()
	{
        if(_gameLoaded)
        {
            CancelNotification(NotificationType.IntroDeal);
        }
	}

    void OnNotificationsDisablingChanged()
    {
        // Acts only when notifications become disabled; turning them back on schedules nothing
        // until the next trigger event.
        if(_gameLoaded && AppConfig.Instance.DataManager.LocalPlayerData.DisableNotifications)
        {
            CancelNotification(NotificationType.FullLives);
            CancelNotification(NotificationType.DontForget);
            CancelNotification(NotificationType.FreeTool);
            CancelNotification(NotificationType.IntroDeal);
        }
    }

    void ScheduleFullLivesNotification()
    {
        var localPlayerData = AppConfig.Instance.DataManager.LocalPlayerData;

        //How many seconds must pass before lives refill.
		int seconds = (int) localPlayerData.LifeRechargeTimeSpan.TotalSeconds * localPlayerData.MaxLives;

		ScheduleNotification(NotificationType.FullLives, GetFormattedTitleText("TXTID_NOTIFICATION_TITLE_LIVES_FORMAT"), GetMessageText("TXTID_NOTIFICATION_MSG_LIVES"), seconds);
	}

    void ScheduleDontForgetNotification()
    {
		int inactivityHours = AppConfig.Instance.DataManager.TuningBag.GetInt("notification_dont_forget_time_hours");
		// Converts the tuning hours to seconds, e.g. 24 hours gives 86400.
		int inactivityTime = inactivityHours * 60 * 60;

		ScheduleNotification(NotificationType.DontForget, GetFormattedTitleText("TXTID_NOTIFICATION_TITLE_DONTFORGET_FORMAT"), GetMessageText("TXTID_NOTIFICATION_MSG_DONTFORGET"), inactivityTime);
	}

    void ScheduleFreeToolNotification()
    {
        int freeToolMinutes = AppConfig.Instance.DataManager.TuningBag.GetInt("free_tool_time_minutes");
        int seconds = freeToolMinutes * 60;

        ScheduleNotification(NotificationType.FreeTool, GetFormattedTitleText("TXTID_NOTIFICATION_TITLE_FREETOOL_FORMAT"), GetMessageText("TXTID_NOTIFICATION_MSG_FREETOOL"), seconds);
    }

    void ScheduleIntroDealNotification(int hours = -1)
    {
		// A negative hours value, the default, means the lead time comes from tuning.
		if(hours < 0)
		{
			hours = AppConfig.Instance.DataManager.TuningBag.GetInt("notification_intro_pack_hours_left");
		}
		
		var localPlayerData = AppConfig.Instance.DataManager.LocalPlayerData;

		// Fires the given hours before the deal ends: with 30 hours left and 6 hours of lead,
		// seconds is 24 * 3600 = 86400; if the deal ends within the lead time, nothing is
		// scheduled.
		int seconds = (int) localPlayerData.TimeUntilIntroductoryPackageUnavailable.TotalSeconds - (hours * 60 * 60);

        if(seconds > 0)
		{
			ScheduleNotification(NotificationType.IntroDeal, GetFormattedTitleText("TXTID_NOTIFICATION_TITLE_INTRODEAL_FORMAT"), string.Format(GetMessageText("TXTID_NOTIFICATION_MSG_INTRODEAL"), hours), seconds);
		}
    }

	string GetFormattedTitleText(string txtFormatID)
	{
        // The localized format string receives the app name as its first argument.
        return string.Format(Localization.Get(txtFormatID), Localization.Get("TXTID_APP_NAME_PR"));
	}

	string GetMessageText(string txtID)
	{
		return Localization.Get(txtID);
	}

	void ScheduleNotification(NotificationType type, string title, string message, int delayInSeconds)
    {
        var dataManager = AppConfig.Instance.DataManager;

        if(_gameLoaded && !dataManager.LocalPlayerData.DisableNotifications)
        {
            // The ID depends only on the type, so scheduling the same type again reuses its ID.
            int id = (int)type + 1;

            // Any exception is swallowed; if send throws, the ID is not stored, so a later cancel
            // for that type finds 0 and does nothing.
            try
            {
                if(_elanNotification != null)
				{
					_elanNotification.title = title;
                    _elanNotification.message = message;
					_elanNotification.delay = delayInSeconds;
					_elanNotification.ID = id;
					
					_elanNotification.send();
                }
				
				dataManager.LocalPlayerData.SetNotificationId(type, id);
                dataManager.SaveLocalPlayer(true);
            }
            catch
            {
            }
        }
    }

    void CancelNotification(NotificationType type)
    {
        if(_gameLoaded)
        {
            int id = AppConfig.Instance.DataManager.LocalPlayerData.GetNotificationId(type);

            // A stored 0 means nothing of this type is pending, so no cancel or save happens.
            if(id != 0)
            {
                if(_elanNotification != null)
				{
					_elanNotification.ID = id;
					_elanNotification.cancel();
				}

                AppConfig.Instance.DataManager.LocalPlayerData.SetNotificationId(type, 0);
                AppConfig.Instance.DataManager.SaveLocalPlayer(true);
            }
        }
    }
    
    public virtual bool NotifyEvent(LbEventID eventID, LbEventData data = null)
    {
        switch(eventID)
        {
			case LbEventID.InitialLoadComplete:
            {
				OnInitialLoadComplete();
				break;
			}
			case LbEventID.PlayerLivesChanged:
			{
				OnPlayerLivesChanged(data != null ? data.miParam0 : 0);
				break;
			}
			case LbEventID.PlayerGiftedFreeTool:
			{
				OnPlayerGiftedFreeTool();
				break;
			}
			case LbEventID.IntroDealTimerChanged:
			{
				OnIntroDealTimerChanged();
				break;
			}
			case LbEventID.PlayerPurchasedIntroPack:
			{
				OnPlayerPurchasedIntroDeal();
				break;
			}
			case LbEventID.NotificationsDisablingChanged:
			{
				OnNotificationsDisablingChanged();
				break;
			}
        }
        
        // Always reports the event as unhandled, whatever the case.
        return false;
    }
}
