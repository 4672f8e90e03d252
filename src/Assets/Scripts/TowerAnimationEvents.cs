/*
 * Plays the tower sequence's audio clips by enum value and passes three moments of the sequence on
 * to subscribers as events.
 */
using UnityEngine;
using System;

public class TowerAnimationEvents : MonoBehaviour
{
    [SerializeField]
    private AudioClip flightSound1 = null;
    [SerializeField]
    private AudioClip flightSound2 = null;
    [SerializeField]
    private AudioClip flightSound3 = null;
    [SerializeField]
    private AudioClip wingsSound = null;
    [SerializeField]
    private AudioClip grabSound = null;
    [SerializeField]
    private AudioClip fireSound = null;
    [SerializeField]
    private AudioClip melody1Sound = null;
    [SerializeField]
    private AudioClip melody2Sound = null;
    [SerializeField]
    private AudioClip melody3Sound = null;

    /// <summary>
    /// Each event starts with an empty handler, so raising it needs no null check even when nothing
    /// has subscribed.
    /// </summary>
    public event Action OnInitiateTowerApproach = () => { };
    public event Action OnStartedBreathingFire = () => { };
    public event Action OnInitiateCameraMovement = () => { };

    public enum TowerAnimationSoundType
    {
        FlightSound1, FlightSound2, FlightSound3, WingsSound, GrabSound, FireSound,
        Melody1, Melody2, Melody3
    }
    /// <summary>
    /// Maps each enum value to its serialized clip. FireSound also raises OnStartedBreathingFire
    /// after starting its clip, and a value outside the enum plays nothing.
    /// </summary>
    public void PlaySound(TowerAnimationSoundType soundType)
    {
        switch (soundType)
        {
            case TowerAnimationSoundType.FlightSound1:
                SoundsPlayer.PlaySound(flightSound1);
                break;
            case TowerAnimationSoundType.FlightSound2:
                SoundsPlayer.PlaySound(flightSound2);
                break;
            case TowerAnimationSoundType.FlightSound3:
                SoundsPlayer.PlaySound(flightSound3);
                break;
            case TowerAnimationSoundType.WingsSound:
                SoundsPlayer.PlaySound(wingsSound);
                break;
            case TowerAnimationSoundType.GrabSound:
                SoundsPlayer.PlaySound(grabSound);
                break;
            case TowerAnimationSoundType.FireSound:
                SoundsPlayer.PlaySound(fireSound);
                OnStartedBreathingFire();
                break;
            case TowerAnimationSoundType.Melody1:
                SoundsPlayer.PlaySound(melody1Sound);
                break;
            case TowerAnimationSoundType.Melody2:
                SoundsPlayer.PlaySound(melody2Sound);
                break;
            case TowerAnimationSoundType.Melody3:
                SoundsPlayer.PlaySound(melody3Sound);
                break;
        }
    }
    
    /// <summary>
    /// Outside code cannot raise an event directly, so this method and InitiateCameraMovement are
    /// how other callers trigger those two events.
    /// </summary>
    public void InitiateTowerApproach()
    {
        OnInitiateTowerApproach();
    }
    public void InitiateCameraMovement()
    {
        OnInitiateCameraMovement();
    }
}
