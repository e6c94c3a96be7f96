/*
 * Turns game signals into Unity Analytics custom events. Awake subscribes one private handler per
 * signal. Each handler builds a fresh string-keyed dictionary and sends it under an event name
 * taken from Constants. The level and world handlers read their fields from DataManager.Instance
 * when the signal fires, so DataManager must already point at the level or world the event is
 * about. The other handlers send only the values their signal passes in.
 */
using UnityEngine;
using UnityEngine.Analytics;

using System.Collections.Generic;

public class AnalyticsManager : MonoBehaviour
{
    private static AnalyticsManager instance;
    /// <summary>
    /// Finds the scene's AnalyticsManager on the first read and caches it. It stays null while
    /// there is none in the scene.
    /// </summary>
    public static AnalyticsManager Instance
    {
        get
        {
            if (instance == null) { instance = FindObjectOfType<AnalyticsManager>(); }

            return instance;
        }
    }

    /// <summary>
    /// Only signals raised after this object has woken are reported.
    /// </summary>
    public void Awake()
    {
        Signals.OnGameStateChanged += OnGameStateChanged;
        Signals.OnSelectLevel += OnSelectLevel;
        Signals.OnSelectWorld += OnSelectWorld;
        Signals.OnLevelComplete += OnLevelComplete;
        Signals.OnWorldComplete += OnWorldComplete;
        Signals.OnUpdateCurrentWorldPackComplete += OnUpdateCurrentWorldPackComplete;
        Signals.OnRequestWorldPackComplete += OnRequestWorldPackComplete;
        Signals.OnShowUnlockMenu += OnShowUnlockMenu;
        Signals.OnRequestPurchase += OnRequestPurchase;
        Signals.OnRequestPurchaseComplete += OnRequestPurchaseComplete;
    }
    /// <summary>
    /// Sends the new state as the enum value itself. The transition time is not reported.
    /// </summary>
    private void OnGameStateChanged(States.GameState newState, float transitionTime)
    {
        Analytics.CustomEvent(Constants.ANALYTICS_GAME_STATE_CHANGED,
          new Dictionary<string, object>{
            {"state", newState}
          });
    }
    /// <summary>
    /// Reads CurrentLevel when the event fires, so it reports whichever level DataManager selected
    /// before raising the signal.
    /// </summary>
    private void OnSelectLevel()
    {
        Analytics.CustomEvent(Constants.ANALYTICS_SELECT_LEVEL,
          new Dictionary<string, object>{
            {"name", DataManager.Instance.CurrentLevel.name},
            {"levelNumber", DataManager.Instance.CurrentLevel.levelNumber},
            {"isComplete", DataManager.Instance.CurrentLevel.isComplete},
          });
    }
    private void OnSelectWorld()
    {
        Analytics.CustomEvent(Constants.ANALYTICS_SELECT_WORLD,
          new Dictionary<string, object>{
            {"name", DataManager.Instance.CurrentWorld.name},
            {"percentComplete", DataManager.Instance.CurrentWorld.percentComplete},
            {"isUnlocked", DataManager.Instance.CurrentWorld.isUnlocked},
          });
    }
    private void OnLevelComplete()
    {
        Analytics.CustomEvent(Constants.ANALYTICS_LEVEL_COMPLETE,
          new Dictionary<string, object>{
            {"name", DataManager.Instance.CurrentLevel.name}
          });
    }
    private void OnWorldComplete()
    {
        Analytics.CustomEvent(Constants.ANALYTICS_WORLD_COMPLETE,
          new Dictionary<string, object>{
            {"name", DataManager.Instance.CurrentWorld.name},
          });
    }
    private void OnUpdateCurrentWorldPackComplete()
    {
        Analytics.CustomEvent(Constants.ANALYTICS_UPDATE_CURRENT_WORLD_PACK_COMPLETE,
          new Dictionary<string, object>{
            {"name", DataManager.Instance.CurrentWorld.name}
          });
    }
    private void OnRequestWorldPackComplete(string packName)
    {
        Analytics.CustomEvent(Constants.ANALYTICS_REQUEST_WORLD_PACK_COMPLETE,
          new Dictionary<string, object>{
            {"packName", packName}
          });
    }
    /// <summary>
    /// The signal carries no data, so the payload is a constant flag marking that the menu was
    /// shown.
    /// </summary>
    private void OnShowUnlockMenu()
    {

        Analytics.CustomEvent(Constants.ANALYTICS_SHOW_UNLOCK_MENU,
          new Dictionary<string, object>{
            {"showUnlock", true}
          });
    }
    private void OnRequestPurchase(string optionName)
    {
        Analytics.CustomEvent(Constants.ANALYTICS_REQUEST_PURCHASE,
          new Dictionary<string, object>{
            {"optionName", optionName}
          });
    }
    /// <summary>
    /// Reports the option name together with the outcome, so successful and failed purchases share
    /// one event name.
    /// </summary>
    private void OnRequestPurchaseComplete(bool isSuccess, string optionName)
    {
        Analytics.CustomEvent(Constants.ANALYTICS_REQUEST_PURCHASE_COMPLETE,
          new Dictionary<string, object>{
            {"optionName", optionName},
            {"isSuccess", isSuccess}
          });
    }
}
