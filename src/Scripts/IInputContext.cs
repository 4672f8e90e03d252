/*
 * Holds key and axis listeners; a listener returns true to consume its input.
 */
using System;
using UnityEngine;

public interface IInputContext
{
	bool IsExclusive { get; set; }

	void AddKeyListener(KeyCode key, KeyState state, Func<KeyCode, KeyState, bool> listener);

	void AddAxisListener(string axisName, Func<string, float, bool> listener);
}
