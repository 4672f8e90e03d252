// Scenes are loaded by name (SceneLoader takes the first declared name of a value; each value here has just one).
public enum SceneId
{
	/// <summary>
	/// Each name must match a scene name, because SceneLoader loads scenes by a value's name.
	/// </summary>
	Opening = 100,						// the logos
	ProfileChooser = 200,
	MainMenu = 300,
	SongSelect = 1000,					// the music selection screen
	NoteLearningIntro = 1100,			// the note tutorial
	SongDisplay = 2000,					// the tower intro, which preloads the song scene
	Game_PlaySongScreen = 2100,			// the song scene
	FluteGameCompleted = 3000,			// the book and certificate
	Credits = 3100,
}
