/*
 * A persistent singleton that stores the notification opt-in and the "asked" flag in
 * UserPreferences and manages Firebase Messaging topic subscriptions. The topic list is saved as a
 * comma-joined string and restored in Awake. Token and message handlers are attached only while
 * notifications are enabled, from Awake or EnableNotifications, and are detached by
 * DisableNotifications or OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Firebase.Messaging;

public class NotificationsManager : MonoBehaviour 
{
	public static NotificationsManager Instance;
	/// <summary>
	/// For example ["general", "u42"] is stored as "general,u42"; a topic that contains a comma
	/// would split into two on restore.
	/// </summary>
	private const string subscribedTopicsKey = "notifications_subscribed_topics";
	private List<string> subscribedTopics = new List<string>();

	public bool AreNotificationsEnabled
	{
		get { return UserPreferences.GetBool("notifications", false); }
		set { UserPreferences.SetBool("notifications", value); }
	}

	public bool AlreadyAskedForNotifications
	{
		get { return UserPreferences.GetBool("asked_for_notifications", false); }
		set { UserPreferences.SetBool("asked_for_notifications", value); }
	}

	void Awake()
	{
        // The first instance is kept. A duplicate is destroyed before it attaches handlers, and
        // its OnDestroy skips cleanup because Instance is not it.
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

		Instance = this;
		DontDestroyOnLoad(gameObject);

		RestoreSubscribedTopics();

		if (AreNotificationsEnabled)
		{
			FirebaseMessaging.TokenReceived += OnTokenReceived;
			FirebaseMessaging.MessageReceived += OnMessageReceived;
		}
	}

	void OnTokenReceived(object sender, TokenReceivedEventArgs args)
	{
		foreach (string topic in subscribedTopics)
		{
			SubscribeToTopic(topic);
		}
	}

	public void UnsubscribeFromAll()
	{
		foreach (string topic in subscribedTopics)
		{
			FirebaseMessaging.UnsubscribeAsync(topic);
		}

		// The list is saved as an empty string, so the next restore leaves it empty.
		subscribedTopics.Clear();
		
		SaveSubscribedTopics();
	}

	public void EnableNotifications()
	{
		// The guard makes repeated calls do nothing and keeps the handlers from being attached
		// twice.
		if (AreNotificationsEnabled)
			return;

		AreNotificationsEnabled = true;
		AlreadyAskedForNotifications = true;

		FirebaseMessaging.TokenReceived += OnTokenReceived;
		FirebaseMessaging.MessageReceived += OnMessageReceived;

		AskForPermissions();

		// AskForPermissions has already added "general", so this call returns early on the
		// Contains check.
		SubscribeToTopic("general");
		
		string userId = LoginManager.Instance.UserId;
		// The per-user topic is added only when a user ID exists.
		if (!string.IsNullOrEmpty(userId))
			Instance.SubscribeToTopic(userId);
	}

	public void DisableNotifications()
	{
		if (!AreNotificationsEnabled)
			return;

		AreNotificationsEnabled = false;

		FirebaseMessaging.TokenReceived -= OnTokenReceived;
		FirebaseMessaging.MessageReceived -= OnMessageReceived;
		
		UnsubscribeFromAll();
	}

	public void AskForNotificationsIfNeeded()
	{
		// For example, the fifth kit start triggers the prompt if the user has not been asked yet.
		if (!AlreadyAskedForNotifications && MainManager.Instance.KitStartCount >= 5)
		{
			ForceAskForNotifications();
		}
	}

	public void ForceAskForNotifications()
	{
		// Set here as well, because EnableNotifications returns before setting it when
		// notifications are already on.
		AlreadyAskedForNotifications = true;
       
		Instance.EnableNotifications();
	}

	public void SubscribeToTopic(string topic)
	{
		// The Contains check keeps duplicates out of the saved list.
		if (subscribedTopics.Contains(topic))
			return;

		FirebaseMessaging.SubscribeAsync(topic);
		
		subscribedTopics.Add(topic);
		
		SaveSubscribedTopics();
	}
	
	private void SaveSubscribedTopics()
	{
		string topics = string.Join(",", subscribedTopics.ToArray());
		UserPreferences.SetString(subscribedTopicsKey, topics);
	}
	
	private void RestoreSubscribedTopics()
	{
		subscribedTopics.Clear();
		
		string topics = UserPreferences.GetString(subscribedTopicsKey, null);
		
		if (string.IsNullOrEmpty(topics))
			return;
		
		subscribedTopics = topics.Split(',').ToList();
	}

	public void UnsubscribeFromTopic(string topic)
	{
		// The unsubscribe request is sent even for untracked topics, and the list is saved either
		// way.
		FirebaseMessaging.UnsubscribeAsync(topic);

		if (subscribedTopics.Contains(topic))
		{
			subscribedTopics.Remove(topic);
		}
		
		SaveSubscribedTopics();
	}

	void OnMessageReceived(object sender, MessageReceivedEventArgs args)
	{
		Debug.Log("FIREBASE MESSAGING: Received message = " + args.Message.RawData);
	}

	public void AskForPermissions()
	{
		FirebaseMessaging.RequestPermissionAsync();
		SubscribeToTopic("general");
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			if (AreNotificationsEnabled)
			{
				FirebaseMessaging.TokenReceived -= OnTokenReceived;
				FirebaseMessaging.MessageReceived -= OnMessageReceived;
			}
			
			Instance = null;
		}
	}
}
