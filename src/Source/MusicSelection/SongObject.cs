/*
 * The base song row with a label, two buttons, a border and an index. Disable only sets the lock
 * flag; subclasses add the visuals.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SongObject : MonoBehaviour
{
	public TextMeshProUGUI Text;
	public Button MainButton;
	public Button SecondaryButton;
	public Transform OverlayedBorder;
	[HideInInspector] public SongInfo SongInfo;
	public int Index;
	protected bool isLocked = false;
	public bool IsLocked => isLocked;

	public virtual void Disable(string text)
	{
		isLocked = true;
	}
}
