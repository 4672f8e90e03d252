// Scenes are loaded by name (the first declared name of each value); the other names of a value are the same scene.
public enum SceneId
{
	Opening = 100,						// the logos
	ProfileChooser = 200,
	MainMenu = 300,
	GameSetup = MainMenu,				// the story's forced end: straight to the menu
	SongSelect = 1000,					// the music selection screen
	PlaylistScene = SongSelect,
	FlutePhase1 = SongSelect,
	SongCreation = SongSelect,
	NoteLearningIntro = 1100,			// the note tutorial
	SongDisplay = 2000,					// the tower intro, which preloads the song scene
	Game_PlaySongScreen = 2100,			// the song scene
	Level_1 = Game_PlaySongScreen,
	FlutePhase4 = Game_PlaySongScreen,	// leaving the tutorial of a song's notes plays the song
	FluteGameCompleted = 3000,			// the book and certificate
	Credits = 3100,
	GameCompletedNew_Hijacker = Credits,	// after the certificate
}
