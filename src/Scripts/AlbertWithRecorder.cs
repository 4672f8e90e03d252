/*
 * Shows a recorder and the fingers on its holes for one note. Init must run first: it fills the
 * finger and sprite-name arrays, builds a reusable pop-up tween for the recorder name and
 * subscribes to language changes. SetRecorderType swaps the recorder picture and name.
 * SetFluteNoteIndex reads the hole states for that type and note, picks each finger's sprite by
 * name, toggles the half-hole warning icons and forwards the index to the hole-state view while it
 * is active.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AlbertWithRecorder : MonoBehaviour {
	[Header("Assets")]
	[SerializeField] private TutorialFingersSprites fingerSprites = null;
	[SerializeField] private Sprite warningIconGerman = null;
	[SerializeField] private Sprite warningIconBaroque = null;
	
	[Header("Local References")]
	[SerializeField] private HoleStatesController holeStatesController = null;
	
	[Header("UI")]
	[SerializeField] private TextMeshProUGUI recorderTypeText = null;
	
	[Header("Recorder")]
	[SerializeField] private Image recorder = null;

	[Header("Fingers")]
	[SerializeField] private Image fingerL1 = null;
	[SerializeField] private Image fingerL2 = null;
	[SerializeField] private Image fingerL3 = null;
	[SerializeField] private Image fingerL4 = null;
	[SerializeField] private Image fingerL5 = null;
	
	[Space]
	[SerializeField] private Image fingerR1 = null;
	[SerializeField] private Image fingerR2 = null;
	[SerializeField] private Image fingerR3 = null;
	[SerializeField] private Image fingerR4 = null;

	[Space]
	[SerializeField] private Image halfHoleIndicator_L5 = null;
	[SerializeField] private Image halfHoleIndicator_R3 = null;
	[SerializeField] private Image halfHoleIndicator_R4 = null;

	
	public int FluteNoteIndex { get; private set; }
	public RecorderType RecorderType { get; private set; }

	private Image[] fingers;
	private string[] fingerNames;
	
	private Sequence recorderTextSequence;

	public void Init(){
		fingerSprites.Init();

		// Entry i here pairs with entry i of fingerNames and with hole state i from
		// Flute.GetFingerPositions, so reordering one array alone shows the wrong sprites; L4 is
		// left out and set separately.
		fingers = new Image[] { fingerR4, fingerR3, fingerR2, fingerR1, fingerL3, fingerL2, fingerL1, fingerL5 };
		fingerNames = new string[] { "R4", "R3", "R2", "R1", "L3", "L2", "L1", "L5" };

		// Not auto-killed and paused so every recorder change can Restart it: pop to 1.2 with
		// overshoot in 0.25 s, hold 1 s, shrink to zero in 0.25 s.
		recorderTextSequence = DOTween.Sequence().SetAutoKill(false)
			.Append(recorderTypeText.transform.parent.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.25f).SetEase(Ease.OutBack, 2))
			.AppendInterval(1f)
			.Append(recorderTypeText.transform.parent.DOScale(new Vector3(0f, 0f, 1f), 0.25f))
			.Pause();

		Language.OnLanguageChanged += OnLanguageChanged;
	}
	
	private void OnDestroy(){
		Language.OnLanguageChanged -= OnLanguageChanged;
		recorderTextSequence?.Kill();
	}
	
	public void SetActive_HoleStates(bool active) => holeStatesController.gameObject.SetActive(active);
	
	public void SetRecorderType(RecorderType recorderType, bool animateText = true){
		RecorderType = recorderType;
		// Each RecorderType value needs a sprite named "Recorder <type>" under
		// Resources/Textures/Recorders.
		recorder.sprite = Resources.Load<Sprite>($"Textures/Recorders/Recorder {RecorderType}");
		recorderTypeText.text = RecorderType.ToLocalizedName();
		if(animateText) recorderTextSequence.Restart();
	}

	public void ChangeRecorderTypeText(Vector3 localPosition, Vector3 localScale){
		// Jumps the pop-up to its end and stops it, so it cannot overwrite the position and scale
		// set below.
		recorderTextSequence.Complete();
		recorderTypeText.transform.parent.localPosition = localPosition;
		recorderTypeText.transform.parent.localScale = localScale;
	}
	
	public void SetFluteNoteIndex(int fluteNoteIndex){
		FluteNoteIndex = fluteNoteIndex;
		// A negative index means no note and shows every hole open, though the negative value is
		// still stored.
		if(fluteNoteIndex < 0){
			ClearFluteNoteIndex();
			return;
		}
		
		// One state per finger: 0 open, 1 closed, any other value half closed; the array may not
		// be longer than the eight fingers.
		int[] fingerPositions = Flute.GetFingerPositions(RecorderType, fluteNoteIndex);
		for(int i=0;i<fingerPositions.Length;i++){
			Image finger = fingers[i];
			int holeState = fingerPositions[i];
			string holeStateName = holeState switch {
				0 => "Open",
				1 => "Closed",
				_ => "Half Closed"
			};
			
			UpdateHalfHoleIndicator(finger, holeState);
			finger.sprite = fingerSprites.Get($"{fingerNames[i]} {holeStateName}");
		}
		
		// L4 copies entry 4, the L3 finger, showing closed for both closed and half closed.
		string fingerL4SpriteName = fingerPositions[4] == 0 ? "L4 Open" : "L4 Closed";
		fingerL4.sprite = fingerSprites.Get(fingerL4SpriteName);

		if(holeStatesController.isActiveAndEnabled) holeStatesController.SetFluteNoteIndex(fluteNoteIndex);
	}

	public void ClearFluteNoteIndex(){
		for(int i=0;i<fingers.Length;i++){
			Image finger = fingers[i];
			int holeState = 0; //open
			string holeStateName = "Open";

			UpdateHalfHoleIndicator(finger, holeState);
			finger.sprite = fingerSprites.Get($"{fingerNames[i]} {holeStateName}");
		}
		
		fingerL4.sprite = fingerSprites.Get("L4 Closed");

		if(holeStatesController.isActiveAndEnabled) holeStatesController.ClearFluteNoteIndex();
	}

	/// <summary>
	/// Only L5, R3 and R4 have an indicator, shown for state 2 exactly.
	/// </summary>
	private void UpdateHalfHoleIndicator(Image finger, int holeState){
		Image halfHoleIndicator = GetHalfHoleIndicator(finger);
		if(halfHoleIndicator != null){
			halfHoleIndicator.gameObject.SetActive(holeState == 2);
			SetHalfHoleIndicatorSprite(halfHoleIndicator);
		}
	}
	
	private Image GetHalfHoleIndicator(Image finger){
		if(finger == fingerL5) return halfHoleIndicator_L5;
		if(finger == fingerR3) return halfHoleIndicator_R3;
		if(finger == fingerR4) return halfHoleIndicator_R4;
		return null;
	}
	
	private void SetHalfHoleIndicatorSprite(Image halfHoleIndicator){
		// L5 always takes the German icon; R3 and R4 follow the recorder type.
		if(halfHoleIndicator == halfHoleIndicator_L5) halfHoleIndicator_L5.sprite = warningIconGerman;
		else if(halfHoleIndicator == halfHoleIndicator_R3) halfHoleIndicator_R3.sprite = RecorderType == RecorderType.German ? warningIconGerman : warningIconBaroque;
		else if(halfHoleIndicator == halfHoleIndicator_R4) halfHoleIndicator_R4.sprite = RecorderType == RecorderType.German ? warningIconGerman : warningIconBaroque;
	}
	
	private void OnLanguageChanged() => recorderTypeText.text = RecorderType.ToLocalizedName();
}
