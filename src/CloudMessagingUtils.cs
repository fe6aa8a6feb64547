/*
 * Logs Firebase Cloud Messaging registration tokens and the sender of each incoming message,
 * staying alive across scene loads.
 */
using UnityEngine;
using Firebase.Messaging;

public class CloudMessagingUtils : MonoBehaviour
{
	public void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	// Use this for initialization
	public void Start()
	{
		FirebaseMessaging.TokenReceived += OnTokenReceived;
		FirebaseMessaging.MessageReceived += OnMessageReceived;
	}

	public void OnDestroy()
	{
		// Detaching stops the static Firebase events from calling a destroyed component.
		FirebaseMessaging.TokenReceived -= OnTokenReceived;
		FirebaseMessaging.MessageReceived -= OnMessageReceived;
	}

	public void OnTokenReceived(object sender, TokenReceivedEventArgs token)
	{
		UnityEngine.Debug.Log("Received Registration Token: " + token.Token);
	}

	public void OnMessageReceived(object sender, MessageReceivedEventArgs e)
	{
		UnityEngine.Debug.Log("Received a new message from: " + e.Message.From);
	}
}
