/// <summary>
/// Empty event types; the type alone signals a game pause or unpause.
/// </summary>
public class GamePauseEvent { }

public class GameUnPauseEvent { }
