/*
 * Enable registers the owned mappers' listeners once, then puts this context on top of
 * InputContextManager. Disable and OnDestroy take it off. Every context's Update asks the manager
 * to dispatch. The manager acts only once a frame and calls back into Dispatch, passing sets
 * shared by all contexts that frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// A keyboard context: the IInputMapper components of this GameObject and of its children (those not under a
// context of their own) register their listeners here, which hear the keys while the context is enabled.
public class InputContextComponent : MonoBehaviour, IInputContext
{
	private struct KeyListener
	{
		public KeyCode Key;
		public KeyState State;
		public Func<KeyCode, KeyState, bool> Callback;
	}

	private struct AxisListener
	{
		public string Axis;
		public Func<string, float, bool> Callback;
	}

	[SerializeField] private bool enableOnStart = true;
	[SerializeField] private bool isExclusive = false;

	private readonly List<KeyListener> keyListeners = new List<KeyListener>();
	private readonly List<AxisListener> axisListeners = new List<AxisListener>();
	private bool registered;
	/// <summary>
	/// Set by Enable or Disable, so Start does not override a choice made before it ran.
	/// </summary>
	private bool enabledOrDisabledByCode;

	public IInputContext Context { get { return this; } }

	public bool IsExclusive {
		get { return isExclusive; }
		set { isExclusive = value; }
	}

	private void Start() {
		if(enableOnStart && !enabledOrDisabledByCode) {
			Enable();
		}
	}

	private void Update() {
		// All contexts call this each frame, but the manager's frame check runs the dispatch once.
		InputContextManager.Dispatch();
	}

	private void OnDestroy() {
		InputContextManager.Remove(this);
	}

	public void Enable() {
		enabledOrDisabledByCode = true;
		// Registration happens only once, so enabling again does not add the listeners twice.
		if(!registered) {
			registered = true;
			// Includes inactive children.
			foreach(var mapper in GetComponentsInChildren<IInputMapper>(true)) {
				// ownerOf searches upward from the mapper's own object, so a mapper under a nested
				// context registers there and not here.
				if(ownerOf((Component)mapper) == this) {
					mapper.Register(this);
				}
			}
		}
		// Push moves an already active context to the top.
		InputContextManager.Push(this);
	}

	public void Disable() {
		enabledOrDisabledByCode = true;
		InputContextManager.Remove(this);
	}

	public void AddKeyListener(KeyCode key, KeyState state, Func<KeyCode, KeyState, bool> listener) {
		keyListeners.Add(new KeyListener { Key = key, State = state, Callback = listener });
	}

	public void AddAxisListener(string axisName, Func<string, float, bool> listener) {
		axisListeners.Add(new AxisListener { Axis = axisName, Callback = listener });
	}

	internal void Dispatch(HashSet<KeyCode> consumedKeys, HashSet<string> consumedAxes) {
		for(int i = 0; i < keyListeners.Count; i++) {
			var listener = keyListeners[i];
			// A key consumed by a higher context, or earlier in this one, is skipped; listeners
			// run in the order they were added.
			if(!consumedKeys.Contains(listener.Key) && isInState(listener.Key, listener.State)) {
				if(listener.Callback(listener.Key, listener.State)) {
					consumedKeys.Add(listener.Key);
				}
			}
		}
		for(int i = 0; i < axisListeners.Count; i++) {
			var listener = axisListeners[i];
			if(consumedAxes.Contains(listener.Axis)) {
				continue;
			}
			float value = Input.GetAxis(listener.Axis);
			// A zero axis value never calls the listener.
			if(value != 0f && listener.Callback(listener.Axis, value)) {
				consumedAxes.Add(listener.Axis);
			}
		}
	}

	private static bool isInState(KeyCode key, KeyState state) {
		switch(state) {
			case KeyState.PressedThisFrame:
				return Input.GetKeyDown(key);
			case KeyState.HoldDown:
				return Input.GetKey(key);
			case KeyState.UpPressed:
				return Input.GetKeyUp(key);
		}
		return false;
	}

	private static InputContextComponent ownerOf(Component mapper) {
		for(Transform t = mapper.transform; t != null; t = t.parent) {
			var context = t.GetComponent<InputContextComponent>();
			if(context != null) {
				return context;
			}
		}
		return null;
	}
}
