// The game-flow state of GameController; a round is being played exactly when it is Playing.
public enum GameState
{
	Paused,
	Playing,
	GameOver
}
