/*
 * Renders a MusicXML score as a vertically scrolling sheet and drives its playback. LoadScore
 * stores the score and calls loadScore. loadScore destroys the previous sheet objects, sizes the
 * shared config objects from SheetArea's current width and hands layout to SheetInstantiatorAux.
 * It keeps the per-measure object lists that the aux returns, and ToggleColors and PlayScore both
 * read those lists. The playback methods forward to SheetPlayer. A listener registered in Awake
 * and removed in OnDestroy tweens the ScrollRect so it follows the playing position.
 */
using DG.Tweening;
using MusicXml.Domain;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

 public class SheetInstantiator : MonoBehaviour
{
    public float SheetAreaTopPadding = 500;
    public float SheetAreaBottomPadding = 100;
    public RectTransform SheetArea;
    public RectTransform SheetElementsParent;
    public ScrollRect ScrollRect;
    
    public string[] MusicXMLPaths = new string[0];

    public bool IsColoredSheet = true;

    public SheetPlayer SheetPlayer;
    public AudioSource SoundPlayer;
    public float PlayingStickScaleMult = 0.5f;
    
    public SheetConfig SheetConfig;
    public StaffConfig StaffConfig;
    public FiguresGeneralConfig GeneralConfig;
    public FiguresHorizontalConfig HorizontalConfig;
    public FiguresVerticalConfig VerticalConfig;

    private bool wasLoadedFromFileAtLeastOnce = false;

    void OnValidate()
    {
        // Rebuilds the sheet live when inspector values change, but only in play mode, on an
        // active object, and after LoadScore has received a non-null score at least once.
        if (wasLoadedFromFileAtLeastOnce && score != null && Application.isPlaying && this.gameObject.activeSelf)
        {
            loadScore();
        }
    }

    void Awake()
    {
        Events.AddListener<OnSheetPlayingPositionChangedEvent>(onSheetPlayingPositionChanged);
    }

    void OnDestroy()
    {
        Events.RemoveListener<OnSheetPlayingPositionChangedEvent>(onSheetPlayingPositionChanged);
    }

    private ScorePartWise score;

    public void LoadScore(ScorePartWise score)
    {
        wasLoadedFromFileAtLeastOnce = true;
        this.score = score;
        
        if (score == null)
        {
            Debug.LogError("ERROR: Music track has no MusicXML file for sheet. Displaying blank.");
            // Reset so that later ToggleColors or PlayScore calls see no measures instead of the
            // previous score's destroyed objects.
            sheetObjs = new List<List<LastingEventObject>>();

            foreach (Transform c in SheetElementsParent)
            {
                Destroy(c.gameObject);
            }
            
            return;
        }
        
        loadScore();
    }

    public void ToggleColors()
    {
        // The flag flipped here is the one on GeneralConfig, and Setup is rerun so the NoteSkinner
        // passed below is read after the change.
        GeneralConfig.IsColoredSheet = !GeneralConfig.IsColoredSheet;
        GeneralConfig.Setup();
        
        foreach (List<LastingEventObject> evObjs in sheetObjs)
        {
            foreach (LastingEventObject evObj in evObjs)
            {
                // This is an exact type match, so objects of types derived from NoteEventObject
                // are not reskinned.
                if (evObj.GetType() == typeof(NoteEventObject))
                {
                    ((NoteEventObject) evObj).Skin(GeneralConfig.NoteSkinner);
                }
            }
        }
    }
    
    public void PlayScore()
    {
        // The playing stick is sized from the staff height. For example, StaffHeight 100 and
        // PlayingStickScaleMult 0.5 give a stick of (50, 75). The row layout values are passed so
        // the player can locate measures in the same coordinates the aux used.
        SheetPlayer.Play(score, sheetObjs, SheetElementsParent, GeneralConfig, new Vector2(SheetConfig.StaffHeight * PlayingStickScaleMult, SheetConfig.StaffHeight * 3f / 4f), SheetConfig.NOfMeasuresInLine, SheetConfig.StaffHeight, SheetConfig.StaffSpacingY, null);
    }

    public void PauseScore()
    {
        SheetPlayer.Pause();
    }

    public void StopScore()
    {
        SheetPlayer.Stop();
    }

    public void RestartScore()
    {
        // Stopping first means Play is always entered from a stopped state.
        SheetPlayer.Stop();
        PlayScore();
    }

    public bool IsScoreStopped()
    {
        return SheetPlayer.IsStopped();
    }

    private void onSheetPlayingPositionChanged(OnSheetPlayingPositionChangedEvent ev)
    {
        float contentHeight = ScrollRect.content.rect.height;
        // Maps the playing y (which runs downward, so it is negative) to a normalized scroll
        // position, where 1 is the top. Example: contentHeight 2100 with paddings 500 and 100
        // gives a usable height of 1500. A position y of -750 gives 1 - 0.5 - 500/2100 ≈ 0.26.
        float scrolledPercentage = 1 - (-ev.Position.y / (contentHeight - SheetAreaTopPadding - SheetAreaBottomPadding)) - SheetAreaTopPadding / contentHeight;
        
        if (!Mathf.Approximately(ScrollRect.verticalNormalizedPosition, scrolledPercentage))
        {
            // Each position change that moves the target starts a new half-second tween on
            // verticalNormalizedPosition.
            DOTween.To(() => ScrollRect.verticalNormalizedPosition, x => ScrollRect.verticalNormalizedPosition = x, scrolledPercentage, .5f);
        }
    }

    private List<List<LastingEventObject>> sheetObjs = new List<List<LastingEventObject>>();
    
    private void loadScore() {
        // Destroy is deferred to the end of the frame, so the old children still exist while the
        // new sheet is built.
        foreach (Transform c in SheetElementsParent) {
            Destroy(c.gameObject);
        }

        // The width is read from the live UI rect, so a reload picks up any resize of SheetArea.
        SheetConfig.SheetWidth = SheetArea.rect.width;
        StaffConfig.UpdateSizes(SheetConfig.StaffHeight);

        GeneralConfig.Parent = SheetElementsParent;
        // Placing the cursor at minus half the width makes staves span from -width/2 to +width/2
        // in the parent's local space. The first staff row sits half a staff below the origin.
        GeneralConfig.InitialPosition.x = -SheetConfig.SheetWidth / 2f;
        GeneralConfig.InitialPosition.y = -SheetConfig.StaffHeight / 2f;
        GeneralConfig.Setup();
        
        HorizontalConfig.MaxSize = SheetConfig.SheetWidth;
        VerticalConfig.NoteSpotHeight = StaffConfig.NoteSpotHeightInWorld;
        
        // Checked before layout because the aux divides the sheet width by this count to get each
        // measure's width.
        if (SheetConfig.NOfMeasuresInLine <= 0)
        {
            Debug.LogError("Invalid config!");
            return;
        }
        
        SheetInstantiatorAux aux = new SheetInstantiatorAux
        {
            score = score,
            sheetConfig = SheetConfig,
            staffConfig = StaffConfig,
            config = GeneralConfig,
            horizontalConfig = HorizontalConfig,
            verticalConfig = VerticalConfig
        };
        float sheetHeight = aux.CreateSheet();
        sheetObjs = aux.GetSheetObjs();

        // The scroll content height is the laid-out sheet height plus both paddings, which are the
        // same paddings the scroll formula above subtracts.
        SheetArea.sizeDelta = new Vector2(SheetConfig.SheetWidth, sheetHeight + SheetAreaTopPadding + SheetAreaBottomPadding);
        ScrollRect.verticalNormalizedPosition = 1f;
    }
}
