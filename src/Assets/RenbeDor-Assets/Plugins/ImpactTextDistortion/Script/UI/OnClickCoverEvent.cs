/*
 * Event data for a cover click; Obj is the clicked GameObject.
 */
using UnityEngine;

public class OnClickCoverEvent
{
    public GameObject Obj;
}
