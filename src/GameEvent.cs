/// <summary>
/// Game events, where each unnumbered member is one more than the member before it:
/// PlayStopButtonPressed is 2 and JumpButtonPressed is 14. Explicit values restart the count:
/// EditedGraph = 15 gives MultiPlankCreated 21, MapEditorEntering = 105 gives MainMenuExiting 108,
/// and MapLoaded = 48 runs to ObjectivePanelVisible at 75. Values such as 115 and 200–211 sit
/// outside these runs, and every value is distinct. Inserting an unnumbered member shifts each
/// following one up to the next explicit value.
/// </summary>
public enum GameEvent
{
    None = 0,
    BackButtonPressed = 1,
    PlayStopButtonPressed,
    PauseButtonPressed,
    GridButtonPressed,
    ClearButtonPressed,
    UndoButtonPressed,
    RedoButtonPressed,
    RetryLevelButtonPressed,
    MainBuildButtonPressed,
    PlankButtonPressed,
    LogButtonPressed,
    WheelButtonPressed,
    RopeButtonPressed,
    JumpButtonPressed,
    SupportButtonPressed = 115,
    EditedGraph = 15,
    PlankCreated,
    LogCreated,
    WheelCreated,
    BigWheelCreated,
    RopeCreated,
    MultiPlankCreated,
    JumpCreated = 210,
    SupportCreated = 211,
    ChairStartCreated = 202,
    ChairEndCreated = 203,
    FoundationCreated = 204,
    ObjectDeleted = 22,
    WheelTypeChanged,
    BuildModeDirty,
    BuildTypeChanged,
    MoneyChecked,
    MoneySpent,
    PlankBroken,
    LogBroken,
    WheelBroken,
    BigWheelBroken,
    RopeBroken,
    JumpBroken = 200,
    SupportBroken = 201,
    FirstGraphItemBroken = 102,
    CableLinkBrokenDueToContact = 33,
    CableLinkBrokenDueToTension = 100,
    CableBrokenDueToContact = 34,
    CableBrokenDueToTension = 101,
    SimulationSpeedChanged = 35,
    RiderAtTop,
    RiderDied,
    LevelLoaded,
    LevelSaved,
    LevelEntered,
    MapUnloaded,
    LevelComplete,
    SimulationModeEntering = 44,
    SimulationModeExiting,
    BuildModeEntering,
    BuildModeExiting,
    MapEditorEntering = 105,
    MapEditorExiting,
    MainMenuEntering,
    MainMenuExiting,
    MapLoaded = 48,
    MouseClicked,
    HighlightObjectsStart,
    HighlightObjectsFinish,
    MapEditorSettingsUpdated,
    MapEditorTerrainChanged,
    KeyBindingsChanged,
    GameHutMoved,
    Camera2D,
    Camera3D,
    OutOfBudget,
    OutOfResource,
    DataCleared,
    EnvironmentStateChanged,
    CharacterControlsUsed,
    LiftEdited,
    RopeConnected,
    RopeDisconnected,
    ItemsCopied,
    ItemsPasted,
    Paused,
    Resumed,
    TutorialActionPassed,
    AnyKeyDown,
    LevelTransitionBegin,
    LevelTransitionEnd,
    QueueSliderUsed,
    ObjectivePanelVisible
}
