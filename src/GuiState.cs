public enum GuiState
{
    GamePlay,
    Menu,
    Weapons,
    Achivments,
    About,
    GoldenShop,
    Language,
    Settings,
    DailyPrize,
    FullTutorial,
    MainMenu = Menu
}
