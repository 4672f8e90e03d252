/*
 * Fetches a song's MusicXML text from wherever the song's origin points and parses it into a
 * part-wise score.
 */
using MusicXml;
using MusicXml.Domain;
using UnityEngine;

public static class SongFilesReader
{
    public static ScorePartWise LoadScore(SongInfo songInfo)
    {
        var scoreXml = LoadScoreXML(songInfo);
        // Null or empty text, which includes an origin that matches no case, gives null with no
        // parse attempt.
        if (string.IsNullOrEmpty(scoreXml))
            return null;

        return ParseScoreXML(scoreXml);
    }
    
    public static string LoadScoreXML(SongInfo songInfo)
    {
        switch (songInfo.Origin)
        {
            case SongOrigin.Resources:
                // Resources paths leave out the file extension, unlike the folder case.
                return Resources.Load<TextAsset>($"{songInfo.path}/score").text;

            case SongOrigin.Folder:
                return UnifiedIO.File.ReadText($"{songInfo.path}/score.xml");
            
            case SongOrigin.AssetBundle:
                return MusicDlcManager.GetScore(songInfo.path).text;    
        }
        
        return null;
    }
    
    public static ScorePartWise ParseScoreXML(string xml)
    {
        var score = MusicXmlParser.GetScore(xml);
        // A score parsed as any other kind, such as time-wise, throws.
        if (score is not ScorePartWise scorePartWise)
            throw new System.Exception($"{score.GetType()} not supported");

        return scorePartWise;
    }
}
