/*
 * Shows a fingering as hole sprites. SetFluteNoteIndex looks up the finger positions for the
 * current recorder type and maps each value to an open, closed or half-closed sprite. A negative
 * index resets every hole to open. The recorder type must be set before the index for the lookup
 * to use it.
 */
using UnityEngine;
using UnityEngine.UI;


public class HoleStatesController : MonoBehaviour
{
    [Header("Sprite References")]
    [SerializeField] private Sprite HoleOpenSprite = null;
    [SerializeField] private Sprite HoleClosedSprite = null;
    [SerializeField] private Sprite HoleHalfClosedSprite = null;
    [SerializeField] private Sprite HoleHalfClosedBaroqueSprite = null;

    [Header("Local References")]
    [SerializeField] private Transform HoleStatesParent = null;
    [SerializeField] private Text recorderTypeText = null;

    public int FluteNoteIndex { get; private set; }
    public RecorderType RecorderType { get; private set; }


    public void SetRecorderType(RecorderType recorderType)
    {
        RecorderType = recorderType;
    }

    public void SetFluteNoteIndex(int fluteNoteIndex)
    {
        FluteNoteIndex = fluteNoteIndex;

        // Stores the negative index before clearing, so FluteNoteIndex still reports it.
        if (fluteNoteIndex < 0)
        {
            ClearFluteNoteIndex();
            return;
        }

        var fingerPositions = Flute.GetFingerPositions(RecorderType, fluteNoteIndex);
        for (int i = 0; i < fingerPositions.Length; ++i)
        {
            Sprite sprite = null;

            if (fingerPositions[i] == 0)
            {
                sprite = HoleOpenSprite;
            }
            else if (fingerPositions[i] == 1)
            {
                sprite = HoleClosedSprite;
            }
            else if (fingerPositions[i] == 2)
            {
                // Positions from index 2 onward always use the standard half-hole sprite; the
                // first two use the baroque variant unless the type is German.
                if (i >= 2)
                {
                    sprite = HoleHalfClosedSprite;
                }
                else
                {
                    sprite = RecorderType == RecorderType.German ? HoleHalfClosedSprite : this.HoleHalfClosedBaroqueSprite;
                }
            }

            // Children are filled in reverse: with 8 children, position 0 goes to child 7 and
            // position 7 to child 0.
            HoleStatesParent.GetChild(HoleStatesParent.childCount - 1 - i).GetComponent<Image>().sprite = sprite;
        }
    }

    public void ClearFluteNoteIndex()
    {
        foreach (Transform child in HoleStatesParent)
        {
            child.GetComponent<Image>().sprite = HoleOpenSprite;
        }
    }
}
