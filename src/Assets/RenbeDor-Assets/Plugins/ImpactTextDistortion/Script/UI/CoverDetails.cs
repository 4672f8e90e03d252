/*
 * Shows one music pack's detail panel: Setup stores a PackInfo, fills the title, lazily builds a
 * MusicList child for the tracks and background, then shows the price and whichever of the
 * purchase, download or delete buttons fits the pack's state. Button listeners are attached once
 * in Awake and all act on the stored packInfo, so Setup must run before any button is pressed.
 * Purchase and delete go through dialogs whose callbacks refresh the panel afterward, and download
 * and delete also raise events for outside listeners.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CoverDetails : MonoBehaviour
{
    [Header("Prefabs")]
    [SerializeField] private GameObject MusicListPrefab;

    [Header("References")]
    [SerializeField] private Transform musicListParent;
    [SerializeField] private Button purchaseButton;
    [SerializeField] private Button downloadButton;
    [SerializeField] private Button deleteButton;
    [SerializeField] private TextMeshProUGUI priceText;
    [SerializeField] private TextMeshProUGUI coverNameText;

    /// <summary>
    /// Created on the first Setup and reused by later calls, which only swap its background and
    /// list contents.
    /// </summary>
    public MusicList MusicList { get; private set; }
    public InputContextComponent InputContext;

    private PackInfo packInfo;

    /// <summary>
    /// Both events start with an empty handler, so they can be invoked without a null check.
    /// </summary>
    public event Action OnDownloadStarted = () => { };

    public event Action OnDeleteCover = () => { };

    public void Setup(PackInfo packInfo)
    {
        this.packInfo = packInfo;
        coverNameText.text = packInfo.ShowTitle ? packInfo.GetTranslatedName() : "";

        if (MusicList == null) CreateMusicList();

        MusicList.Background.sprite = MusicDlcManager.GetCoverBack(packInfo.Id);
        MusicList.SetMusicList(packInfo);
        SetupButtonsAndText(packInfo);

        enabled = true;
    }

    public void Cleanup()
    {
        enabled = false;
    }

    private void Awake()
    {
        SetupButtons();
    }

    private void OnDestroy()
    {
        Cleanup();
    }

    private void SetupButtonsAndText(PackInfo packInfo)
    {
        // Read once so the price text and the button set reflect the same state.
        PackState packState = packInfo.GetPackState();

        SetPriceText(packInfo, packState);
        SwitchButtons(packState);
    }

    private void SetupButtons()
    {
        purchaseButton.onClick.AddListener(PurchasePack);
        downloadButton.onClick.AddListener(DownloadPack);
        deleteButton.onClick.AddListener(DeletePack);
    }

    private void SetPriceText(PackInfo packInfo, PackState state)
    {
        // Either the state doesn't matter or it's Not Purchased.
        if (state == PackState.NotPurchased && !string.IsNullOrEmpty(packInfo.Price))
        {
            // The price needs to be set and it needs to be free.
            int price = int.Parse(new string(packInfo.Price.Where(c => char.IsDigit(c)).ToArray()));
            priceText.text = price != 0 ? packInfo.Price : Language.Get("price-free");
        }
        else
        {
            // No need to set the price, it's either already purchased
            // or there's has been no information about the price loaded.
            priceText.text = null;
        }
    }

    private void CloseDialog()
    {
    }

    private void CreateMusicList()
    {
        GameObject musicListObj = Instantiate(MusicListPrefab);

        musicListObj.layer = LayerMask.NameToLayer("Tertiary");
        // Passing false keeps the prefab's local layout under the new parent instead of preserving
        // its world position.
        musicListObj.transform.SetParent(musicListParent, false);

        MusicList = musicListObj.GetComponent<MusicList>();
    }

    private void SwitchButtons(PackState packState)
    {
        bool showPurchase = false;
        bool showDownload = false;
        bool showDelete = false;

        // Any state not listed leaves all three buttons hidden; Downloading still shows the
        // download button, though DownloadPack does nothing in that state.
        switch (packState)
        {
            case PackState.NotPurchased:
                showPurchase = true;
                break;
            case PackState.NotDownloaded:
            case PackState.Downloading:
                showDownload = true;
                break;
            case PackState.Available:
                showDelete = true;
                break;
        }

        purchaseButton.gameObject.SetActive(showPurchase);
        downloadButton.gameObject.SetActive(showDownload);
        deleteButton.gameObject.SetActive(showDelete);
    }

    private void PurchasePack()
    {
        // Only packs that aren't purchased can be purchased. There's nothing you can do with these packs.
        if (packInfo.GetPackState() != PackState.NotPurchased)
            return;

        if (!Userdata.HasFeature(AppFeatures.FullVersion))
        {
            ConfirmationDialog.Create(Language.Get("dlcs-not-available-on-trial"), NotAvailableOnTrial);
            return;
        }

        // The callback re-runs Setup so the price and buttons follow the new state.
        UnlockDLCDialog.Create(packInfo.GetTranslatedName(), packInfo.Id, () => Setup(packInfo));
    }

    private void DownloadPack()
    {
        PackState state = packInfo.GetPackState();

        if (state == PackState.NotDownloaded)
        {
            // Packs needing a newer game version are refused with an information dialog instead of
            // downloading.
            if (packInfo.MinGameVersion > Version.Number)
            {
                InformationDialog.Create(Language.Get("additional-gallery-update-required-information"));
                return;
            }

            MusicDlcManager.DownloadPack(packInfo.Id);
            OnDownloadStarted();
        }
        // If already downloaded, just refresh
        else if (state == PackState.Available)
        {
            Setup(packInfo);
        }
    }

    private void DeletePack()
    {
        ConfirmationDialog.Create(
            Language.Get("additional-gallery-delete-pack-confirmation"), () =>
            {
                // Listeners are told before the pack is removed; the list and buttons are then
                // rebuilt from the post-delete state.
                OnDeleteCover();

                MusicDlcManager.DeletePack(packInfo.Id);
                MusicList.RefreshList();

                SwitchButtons(packInfo.GetPackState());
            }
        );
    }

    private void NotAvailableOnTrial()
    {
        UnlockFullVersionDialogBase.Create(() =>
        {
            SetupButtonsAndText(packInfo);
            // DownloadPack acts only if the pack is now NotDownloaded or Available; in any other
            // state this callback just refreshes the panel.
            DownloadPack();
        }, null, null, null, true, true, false, false);
    }
}
