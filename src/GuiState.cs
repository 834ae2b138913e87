/// <summary>
/// Ten screens or panels the interface can be in.
/// </summary>
public enum GuiState
{
    Menu,
    GamePlay,
    Weapons,
    Achivments,
    About,
    GoldenShop,
    Language,
    Settings,
    DailyPrize,
    FullTutorial
}
