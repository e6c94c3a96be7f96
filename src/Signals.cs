/*
 * Acts as a static event hub: each public static event has a matching static method that raises it
 * with the same arguments, so senders and listeners refer only to this class, never to each other.
 * A raiser checks for subscribers first, so calling it with none attached does nothing and throws
 * nothing. Handlers run synchronously on the caller's thread in subscription order, and an
 * exception in one skips the rest and surfaces at the raiser. Because the events are static,
 * subscriptions outlive any scene object and stay until removed with -=.
 */
using UnityEngine;

/// <summary>
/// Signal server.
/// </summary>
public class Signals : MonoBehaviour {

    /// <summary>
    /// Preload completion notices take no arguments, so listeners learn only that a load step
    /// finished.
    /// </summary>
    public static event System.Action OnPreloadGameSceneComplete;
    public static event System.Action OnPreloadWorldDataComplete;

    /// <summary>
    /// Update and its Complete counterpart form a start/finish pair; nothing here links them, so
    /// raising Complete is left to whoever handles the update.
    /// </summary>
    public static event System.Action OnUpdateCurrentWorldPack;
    public static event System.Action OnUpdateCurrentWorldPackComplete;

    /// <summary>
    /// Pack requests carry the pack name in both the request and the completion, so a listener can
    /// match a completion to its request.
    /// </summary>
    public static event System.Action<string> OnRequestWorldPack;
    public static event System.Action<string> OnRequestWorldPackComplete;

    /// <summary>
    /// Carries the new state and a transition time; TouchManager reads the time as the delay before
    /// touch input is re-enabled on Playing.
    /// </summary>
    public static event System.Action<States.GameState, float> OnGameStateChanged;
    public static event System.Action OnUnpause;

    /// <summary>
    /// Touch events hand listeners the TouchKit recognizer that fired, as wired by TouchManager:
    /// down and up come from the any-touch recognizer, move and end from the pan recognizer.
    /// </summary>
    public static event System.Action<TKAnyTouchRecognizer> OnGameBoardTouchDownChanged;
    public static event System.Action<TKAnyTouchRecognizer> OnGameBoardTouchUpChanged;
    public static event System.Action<TKPanRecognizer> OnGameBoardTouchPanMoveChanged;
    public static event System.Action<TKPanRecognizer> OnGameBoardTouchPanEndChanged;

    /// <summary>
    /// Tile piece lifecycle notices carry no data, so listeners must track for themselves which
    /// piece changed.
    /// </summary>
    public static event System.Action OnTilePieceRaised;
    public static event System.Action OnTilePieceLowered;
    public static event System.Action OnTilePieceInterlocked;
    public static event System.Action OnTilePieceLocked;
    public static event System.Action OnTileLocked;

    public static event System.Action OnTilesTransitionIn;
    public static event System.Action OnTilesTransitionOut;

    /// <summary>
    /// Passes an emit count chosen by the sender, which this class forwards unchanged.
    /// </summary>
    public static event System.Action<int> OnTilePieceLockedParticleEmission;
    public static event System.Action OnLevelComplete;

    public static event System.Action OnWorldComplete;

    /// <summary>
    /// UI notices carry no payload; Show and Hide pairs are separate events, so a listener that
    /// toggles visibility needs both.
    /// </summary>
    public static event System.Action OnSelectLevel;
    public static event System.Action OnSelectWorld;
    public static event System.Action OnShowMessage;
    public static event System.Action OnHideMessage;
    public static event System.Action OnShowUnlockMenu;
    public static event System.Action OnHideUnlockMenu;
    public static event System.Action OnToggleAudio;

    /// <summary>
    /// Purchase requests name an option; the completion echoes that name along with a success flag,
    /// so both outcomes reach listeners.
    /// </summary>
    public static event System.Action<string> OnRequestPurchase;
    public static event System.Action<bool, string> OnRequestPurchaseComplete;

    /// <summary>
    /// Every raiser below follows this shape: it skips the call when the event has no subscribers,
    /// and otherwise invokes all handlers in order.
    /// </summary>
    public static void PreloadGameSceneComplete()
    {
        if (OnPreloadGameSceneComplete != null)
        {
            OnPreloadGameSceneComplete();
        }
    }
    public static void PreloadWorldDataComplete()
    {
        if (OnPreloadWorldDataComplete != null)
        {
            OnPreloadWorldDataComplete();
        }
    }
    public static void UpdateCurrentWorldPack()
    {
        if (OnUpdateCurrentWorldPack != null)
        {
            OnUpdateCurrentWorldPack();
        }
    }
    public static void UpdateCurrentWorldPackComplete()
    {
        if (OnUpdateCurrentWorldPackComplete != null)
        {
            OnUpdateCurrentWorldPackComplete();
        }
    }
    public static void RequestWorldPack(string packName)
    {
        if (OnRequestWorldPack != null)
        {
            OnRequestWorldPack(packName);
        }
    }
    public static void RequestWorldPackComplete(string packName)
    {
        if (OnRequestWorldPackComplete != null)
        {
            OnRequestWorldPackComplete(packName);
        }
    }
    /// <summary>
    /// Both arguments reach every handler unchanged, and each handler decides what the state and
    /// time mean.
    /// </summary>
    public static void GameStateChanged(States.GameState newState, float transitionTime)
    {
        if (OnGameStateChanged != null)
        {
            OnGameStateChanged(newState, transitionTime);
        }
    }
    public static void Unpause()
    {
        if (OnUnpause != null)
        {
            OnUnpause();
        }
    }
    /// <summary>
    /// Called from the any-touch recognizer's entered handler in TouchManager.
    /// </summary>
    public static void GameBoardTouchDownChanged(TKAnyTouchRecognizer anyTouch)
    {
        if (OnGameBoardTouchDownChanged != null)
        {
            OnGameBoardTouchDownChanged(anyTouch);
        }
    }
    public static void GameBoardTouchUpChanged(TKAnyTouchRecognizer anyTouch)
    {
        if (OnGameBoardTouchUpChanged != null)
        {
            OnGameBoardTouchUpChanged(anyTouch);
        }
    }
    /// <summary>
    /// Raised from the pan recognizer's recognized handler, while its end twin is raised from the
    /// complete handler.
    /// </summary>
    public static void GameBoardTouchPanMoveChanged(TKPanRecognizer panTouch)
    {
        if (OnGameBoardTouchPanMoveChanged != null)
        {
            OnGameBoardTouchPanMoveChanged(panTouch);
        }
    }
    public static void GameBoardTouchPanEndChanged(TKPanRecognizer panTouch)
    {
        if (OnGameBoardTouchPanEndChanged != null)
        {
            OnGameBoardTouchPanEndChanged(panTouch);
        }
    }
    public static void TilePieceRaised()
    {
        if (OnTilePieceRaised != null)
        {
            OnTilePieceRaised();
        }
    }
    public static void TilePieceLowered()
    {
        if (OnTilePieceLowered != null)
        {
            OnTilePieceLowered();
        }
    }
    public static void TilePieceInterlocked()
    {
        if (OnTilePieceInterlocked != null)
        {
            OnTilePieceInterlocked();
        }
    }
    public static void TilePieceLocked()
    {
        if (OnTilePieceLocked != null)
        {
            OnTilePieceLocked();
        }
    }
    public static void TileLocked()
    {
        if (OnTileLocked != null)
        {
            OnTileLocked();
        }
    }
    public static void TilesTransitionIn()
    {
        if (OnTilesTransitionIn != null)
        {
            OnTilesTransitionIn();
        }
    }
    public static void TilesTransitionOut()
    {
        if (OnTilesTransitionOut != null)
        {
            OnTilesTransitionOut();
        }
    }
    public static void TilePieceLockedParticleEmission(int emitCount)
    {
        if (OnTilePieceLockedParticleEmission != null)
        {
            OnTilePieceLockedParticleEmission(emitCount);
        }
    }
    public static void LevelComplete()
    {
        if (OnLevelComplete != null)
        {
            OnLevelComplete();
        }
    }
    public static void WorldComplete()
    {
        if (OnWorldComplete != null)
        {
            OnWorldComplete();
        }
    }
    public static void SelectLevel()
    {
        if (OnSelectLevel != null)  
        {
            OnSelectLevel();
        }
    }
    public static void SelectWorld()
    {
        if (OnSelectWorld != null)
        {
            OnSelectWorld();
        }
    }
    public static void ShowMessage()
    {
        if (OnShowMessage != null)
        {
            OnShowMessage();
        }
    }
    public static void HideMessage()
    {
        if (OnHideMessage != null)
        {
            OnHideMessage();
        }
    }
    public static void ShowUnlockMenu()
    {
        if (OnShowUnlockMenu != null)
        {
            OnShowUnlockMenu();
        }
    }
    public static void HideUnlockMenu()
    {
        if (OnHideUnlockMenu != null)
        {
            OnHideUnlockMenu();
        }
    }
    public static void ToggleAudio()
    {
        if (OnToggleAudio != null)
        {
            OnToggleAudio();
        }
    }
    public static void RequestPurchase(string optionName)
    {
        if (OnRequestPurchase != null)
        {
            OnRequestPurchase(optionName);
        }
    }
    /// <summary>
    /// A false isSuccess still raises the event, so listeners handle both outcomes from one
    /// subscription.
    /// </summary>
    public static void RequestPurchaseComplete(bool isSuccess, string optionName)
    {
        if (OnRequestPurchaseComplete != null)
        {
            OnRequestPurchaseComplete(isSuccess, optionName);
        }
    }
}
