public enum GameState
{
    Menu,
    GamePlay,
    GameOver,
    Play = GamePlay
}
