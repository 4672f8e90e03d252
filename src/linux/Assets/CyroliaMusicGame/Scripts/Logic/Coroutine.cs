using System.Collections;
using UnityEngine;

// A coroutine started on an owner that can be aborted from outside; what the routine yields passes through.
public class Coroutine<T>
{
    private readonly MonoBehaviour owner;
    private Coroutine coroutine;
    private bool exited;

    public Coroutine(MonoBehaviour owner, IEnumerator routine)
    {
        this.owner = owner;
        coroutine = owner.StartCoroutine(Run(routine));
    }

    public void Exit()
    {
        exited = true;
        if (owner != null && coroutine != null)
        {
            owner.StopCoroutine(coroutine);
        }
        coroutine = null;
    }

    private IEnumerator Run(IEnumerator routine)
    {
        while (!exited && routine.MoveNext())
        {
            yield return routine.Current;
        }
    }
}
