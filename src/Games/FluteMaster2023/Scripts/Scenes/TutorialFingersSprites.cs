/*
 * Indexes finger sprites by their asset names. Init must run before Get, later sprites with a
 * duplicate name replace earlier ones, and Get throws for an unknown name.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialFingersSprites : MonoBehaviour
{
    public Sprite[] Fingers;

    public Dictionary<string, Sprite> FingerSpritesDictionary;

    public void Init()
    {
        FingerSpritesDictionary = new Dictionary<string, Sprite>();
        foreach (var finger in Fingers)
        {
            FingerSpritesDictionary[finger.name] = finger;
        }
    }

    public Sprite Get(string name)
    {
        return FingerSpritesDictionary[name];
    }
}
