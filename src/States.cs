/// <summary>
/// Keeps the global game state and signals each real change. Setting the same state again does
/// nothing.
/// </summary>
public static class States
{
    private static GameState _state = GameState.Preloading;
    public enum GameState
    {
        Preloading,
        Introducing,
        Playing,
        Advancing,
        Paused,
    }
    public static GameState State
    {
        get { return _state; }
        set { UpdateState(value, 0f); }
    }

    public static void UpdateState(GameState newState, float transitionTime)
    {

        if (_state == newState) { return; }

        // Listeners run before _state is updated, so State still reads the old value inside them.
        Signals.GameStateChanged(newState, transitionTime);

        _state = newState;
    }

}
