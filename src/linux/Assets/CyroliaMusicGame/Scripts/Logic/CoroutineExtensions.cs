/*
 * Starts routine on owner wrapped in a Coroutine<T>, which Exit can stop.
 */
using System.Collections;
using UnityEngine;

public static class CoroutineExtensions
{
    public static Coroutine<T> StartCoroutine<T>(this MonoBehaviour owner, IEnumerator routine)
    {
        return new Coroutine<T>(owner, routine);
    }
}
