/*
 * Which end-of-song screen to show: win, loss, or training.
 */
using UnityEngine;
using UnityEngine.Events;

public enum EndgameScreenType
{
    Winner,
    Loser,
    Training
}
