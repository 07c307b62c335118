/// <summary>
/// Top-level game modes, covering play, pause, menus, score screens, credits and demo exits.
/// </summary>
enum GameMode { running, paused, mainMenu, gameOver, testMode, displayHighScore, inputHighScore, optionsMode, titleScreen, victory, credits, demoExit, demoReturn}
