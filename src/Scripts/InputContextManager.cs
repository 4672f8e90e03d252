using System.Collections.Generic;
using UnityEngine;

// The active input contexts, the last enabled on top. Once a frame the keys and axes go from the top down:
// a listener that returns true consumes its key (or axis) for the frame, and an exclusive context hides the ones below it.
public static class InputContextManager
{
	private static readonly List<InputContextComponent> contexts = new List<InputContextComponent>();
	private static int lastDispatchFrame = -1;

	public static void Push(InputContextComponent context) {
		contexts.Remove(context);
		contexts.Add(context);
	}

	public static void Remove(InputContextComponent context) {
		contexts.Remove(context);
	}

	public static void ClearContexts() {
		contexts.Clear();
	}

	public static void Dispatch() {
		if(lastDispatchFrame == Time.frameCount) {
			return;
		}
		lastDispatchFrame = Time.frameCount;

		var consumedKeys = new HashSet<KeyCode>();
		var consumedAxes = new HashSet<string>();
		var snapshot = contexts.ToArray();
		for(int i = snapshot.Length - 1; i >= 0; i--) {
			var context = snapshot[i];
			if(context == null || !contexts.Contains(context) || !context.isActiveAndEnabled) {
				continue;
			}
			context.Dispatch(consumedKeys, consumedAxes);
			if(context.IsExclusive) {
				break;
			}
		}
	}
}
