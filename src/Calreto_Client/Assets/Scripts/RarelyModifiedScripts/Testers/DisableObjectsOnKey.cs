/*
 * Component with object and key settings that switches itself off in Start.
 */
using UnityEngine;

public class DisableObjectsOnKey : MonoBehaviour
{
    public GameObject[] Objects;
    public KeyCode Key;

    bool[] originalState;
    bool disabled;

    void Start()
    {
        enabled = false;
    }
}
