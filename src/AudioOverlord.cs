/*
 * Holds one shared set of mute flags for four audio channels and tells subscribed listeners about
 * each change. The first instance to wake becomes the static instance and seeds the flags from the
 * active user profile, or unmutes every channel when there is no profile. Each static setter
 * stores its flag and raises that channel's event only when the value differs. Every static member
 * goes through the instance, so it must be set before any call.
 */
using System;
using UnityEngine;

public class AudioOverlord : MonoBehaviour
{
	/// <summary>
	/// Each event starts with a no-op handler, so raising it with no subscribers does not throw a
	/// null reference.
	/// </summary>
	private event Action<bool> onSetMuteMelody = _ => { };
	private event Action<bool> onSetMuteBacking = _ => { };
	private event Action<bool> onSetMuteAmbient = _ => { };
	private event Action<bool> onSetMuteSfx = _ => { };

	private static AudioOverlord instance;
	private bool muteMelody;
	private bool muteBacking;
	private bool muteAmbient;
	private bool muteSfx;

	private void Awake()
	{
		// Only the first instance is stored as the static one; later instances leave it unchanged.
		if (instance == null)
		{
			instance = this;
			SetMuteStatesFromProfile();
		}
	}

	public static bool MuteMelody
	{
		get { return instance.muteMelody; }
	}

	public static bool MuteBacking
	{
		get { return instance.muteBacking; }
	}

	public static bool MuteAmbient
	{
		get { return instance.muteAmbient; }
	}

	public static bool MuteSfx
	{
		get { return instance.muteSfx; }
	}

	public static void RegisterOnSetMuteMelody(Action<bool> method)
	{
		instance.onSetMuteMelody += method;
	}

	public static void RegisterOnSetMuteBacking(Action<bool> method)
	{
		instance.onSetMuteBacking += method;
	}

	public static void RegisterOnSetMuteAmbient(Action<bool> method)
	{
		instance.onSetMuteAmbient += method;
	}

	public static void RegisterOnSetMuteSfx(Action<bool> method)
	{
		instance.onSetMuteSfx += method;
	}

	public static void DeregisterOnSetMuteMelody(Action<bool> method)
	{
		instance.onSetMuteMelody -= method;
	}

	public static void DeregisterOnSetMuteBacking(Action<bool> method)
	{
		instance.onSetMuteBacking -= method;
	}

	public static void DeregisterOnSetMuteAmbient(Action<bool> method)
	{
		instance.onSetMuteAmbient -= method;
	}

	public static void DeregisterOnSetMuteSfx(Action<bool> method)
	{
		instance.onSetMuteSfx -= method;
	}

	public static void SetMuteStatesFromProfile()
	{
		if (UserProfile.Active != null)
		{
			// Profile flags say which channels are in use, so each one is negated: UseMelody true
			// gives muteMelody false.
			SetMuteMelody(!UserProfile.Active.UseMelody);
			SetMuteBacking(!UserProfile.Active.UseBacking);
			SetMuteAmbient(!UserProfile.Active.UseAmbient);
			SetMuteSfx(!UserProfile.Active.UseSfx);
		}
		else
		{
			SetMuteMelody(false);
			SetMuteBacking(false);
			SetMuteAmbient(false);
			SetMuteSfx(false);
		}
	}

	public static void SetMuteMelody(bool mute)
	{
		// Equal values are skipped, so listeners hear only real changes: setting true and then
		// true again raises the event once.
		if (instance.muteMelody != mute)
		{
			instance.muteMelody = mute;
			instance.onSetMuteMelody(mute);
		}
	}

	public static void SetMuteBacking(bool mute)
	{
		if (instance.muteBacking != mute)
		{
			instance.muteBacking = mute;
			instance.onSetMuteBacking(mute);
		}
	}

	public static void SetMuteAmbient(bool mute)
	{
		if (instance.muteAmbient != mute)
		{
			instance.muteAmbient = mute;
			instance.onSetMuteAmbient(mute);
		}
	}

	public static void SetMuteSfx(bool mute)
	{
		if (instance.muteSfx != mute)
		{
			instance.muteSfx = mute;
			instance.onSetMuteSfx(mute);
		}
	}
}
