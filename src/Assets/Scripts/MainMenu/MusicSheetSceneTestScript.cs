/*
 * Loads the song named by SongToLoad at startup and passes it to the assigned sheet controller, so
 * the sheet scene can run alone.
 */
using MusicXml;
using MusicXml.Domain;
using UnityEngine;
using UnityEngine.Networking;

public class MusicSheetSceneTestScript : MonoBehaviour
{
    public MusicSheetController SheetControllerNew;

    public string SongToLoad = "Eddie";

    public string[] SavedSongsToLoad;

    private void Start()
    {
        var songInfo = SongInfo.LoadSingleMain(SongToLoad);

        SheetControllerNew.LoadSong(songInfo);
    }
}
