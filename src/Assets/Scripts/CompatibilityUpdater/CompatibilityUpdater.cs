using System.Collections;
using UnityEngine;

// One versioned update step of the start-up scene, run by AppStartupBase as a coroutine.
public abstract class CompatibilityUpdater : MonoBehaviour
{
	public abstract IEnumerator ExecuteUpdate(int lastRunVersion);
}
