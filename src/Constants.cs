/// <summary>
/// Holds shared durations, single-character display strings, a sixteen-entry colour palette,
/// analytics event names and the hex-to-colour helpers that build the palette. The fields are
/// static but not readonly, so any code can reassign them at run time. The palette is built once
/// during static initialisation: each hex string is parsed to an int and passed through HexToColor.
/// </summary>
public static class Constants
{
    /// <summary>
    /// Delay lengths passed to timed calls. GamePlayManager waits TRANSITION_2 after a completed
    /// level before it auto-advances.
    /// </summary>
    public static float TRANSITION_DOT_1 = 0.1f;
    public static float TRANSITION_DOT_2 = 0.2f;
    public static float TRANSITION_DOT_3 = 0.3f;
    public static float TRANSITION_DOT_5 = 0.5f;
    public static float TRANSITION_DOT_75 = 0.75f;
    public static float TRANSITION_1 = 1f;
    public static float TRANSITION_2 = 2f;
    public static float TRANSITION_3 = 3f;
    public static string COMPLETE = "\uE206";
    public static string LOCKED = "\uE2AD";
    public static string UNLOCKED = "\uE2AC";
    public static string AUDIO_PLAY = "\uE033";
    public static string AUDIO_PAUSE = "\uE030";
    /// <summary>
    /// Order matters here, because DataManager walks this list by index with wrap-around to give
    /// each world two gradient colours.
    /// </summary>
    public static System.Collections.Generic.List<UnityEngine.Color> COLORS = new System.Collections.Generic.List<UnityEngine.Color>()
    {
        HexToColor(int.Parse ("F44336", System.Globalization.NumberStyles.HexNumber)),
        HexToColor(int.Parse ("E91E63", System.Globalization.NumberStyles.HexNumber)),
        HexToColor(int.Parse ("9C27B0", System.Globalization.NumberStyles.HexNumber)),
        HexToColor(int.Parse ("673AB7", System.Globalization.NumberStyles.HexNumber)),
        HexToColor(int.Parse ("3F51B5", System.Globalization.NumberStyles.HexNumber)),
        HexToColor(int.Parse ("2196F3", System.Globalization.NumberStyles.HexNumber)),
        HexToColor(int.Parse ("03A9F4", System.Globalization.NumberStyles.HexNumber)),
        HexToColor(int.Parse ("00BCD4", System.Globalization.NumberStyles.HexNumber)),
        HexToColor(int.Parse ("009688", System.Globalization.NumberStyles.HexNumber)),
        HexToColor(int.Parse ("4CAF50", System.Globalization.NumberStyles.HexNumber)),
        HexToColor(int.Parse ("8BC34A", System.Globalization.NumberStyles.HexNumber)),
        HexToColor(int.Parse ("CDDC39", System.Globalization.NumberStyles.HexNumber)),
        HexToColor(int.Parse ("FFEB3B", System.Globalization.NumberStyles.HexNumber)),
        HexToColor(int.Parse ("FFC107", System.Globalization.NumberStyles.HexNumber)),
        HexToColor(int.Parse ("FF9800", System.Globalization.NumberStyles.HexNumber)),
        HexToColor(int.Parse ("FF5722", System.Globalization.NumberStyles.HexNumber))
    };

    /// <summary>
    /// Event names passed to Analytics.CustomEvent, so renaming one changes the event name that is
    /// sent.
    /// </summary>
    public static string ANALYTICS_GAME_STATE_CHANGED = "GameStateChanged";
    public static string ANALYTICS_SELECT_LEVEL = "SelectLevel";
    public static string ANALYTICS_SELECT_WORLD = "SelectWorld";
    public static string ANALYTICS_LEVEL_COMPLETE = "LevelComplete";
    public static string ANALYTICS_WORLD_COMPLETE = "WorldComplete";
    public static string ANALYTICS_UPDATE_CURRENT_WORLD_PACK_COMPLETE = "UpdateCurrentWorldPackComplete";
    public static string ANALYTICS_REQUEST_WORLD_PACK_COMPLETE = "RequestWorldPackComplete";
    public static string ANALYTICS_SHOW_UNLOCK_MENU = "ShowUnlockMenu";
    public static string ANALYTICS_REQUEST_PURCHASE = "RequestPurchase";
    public static string ANALYTICS_REQUEST_PURCHASE_COMPLETE = "RequestPurchaseComplete";

    /// <summary>
    /// Relies on the implicit Color32-to-Color conversion, which turns 0–255 channels into 0–1
    /// floats.
    /// </summary>
    public static UnityEngine.Color HexToColor(int hexVal)
    {

        return HexToColor32(hexVal);
    }
    /// <summary>
    /// Unpacks a 0xRRGGBB integer by shifting and masking one byte per channel. Bits above 23 are
    /// ignored and alpha is forced to 255. For 0x123456 this gives r = 0x12, g = 0x34, b = 0x56.
    /// </summary>
    public static UnityEngine.Color32 HexToColor32(int hexVal)
    {

        byte r = (byte)((hexVal >> 16) & 0xFF);
        byte g = (byte)((hexVal >> 8) & 0xFF);
        byte b = (byte)((hexVal) & 0xFF);

        return new UnityEngine.Color32(r, g, b, 255);

    }

}
