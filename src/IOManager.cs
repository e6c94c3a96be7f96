/*
 * Manages saved data: player preferences, the unlock marker file, and the per-pack progress files
 * that hold world data. On start it loads the last pack's worlds and additively loads the Game
 * scene. OnPreloadStepComplete counts both completions, then starts the intro and sets
 * hasPreloaded. After that, a pack switch saves progress on a worker, repoints the save file and
 * reloads worlds, with LoadWorldsData and SaveProgress moving between the Unity thread and a
 * worker through Ninja.JumpToUnity and Ninja.JumpBack. A successful purchase writes the unlock
 * file, whose mere existence GetIsUnlocked checks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Newtonsoft.Json;
using CielaSpike;

public class IOManager : MonoBehaviour
{
    #region Constants
    private const string UNLOCKED_FILE_POST = "Status.gd";
    private const string SAVE_FILE_POST = "Progress.gd";
    #endregion

    #region Player Preferences
    private const string AUDIO_PREFERENCE = "AUDIO_PREFERENCE";
    private const string INTRO_TUTORIAL = "INTRO_TUTORIAL";
    private const string LAST_PLAYED_PACK_INDEX = "LAST_PLAYED_PACK_INDEX";
    private const string LAST_PLAYED_WORLD_INDEX = "LAST_PLAYED_WORLD_INDEX";
    private const string LAST_PLAYED_LEVEL_INDEX = "LAST_PLAYED_LEVEL_INDEX";
    #endregion

    private static IOManager instance;

    public static IOManager Instance { 
        get {
            if (instance == null) {
                instance = FindObjectOfType<IOManager>();
            }
            return instance;
        }
    }

    string saveFilePre;
    string saveFile;
    string unlockedFile;

    /// <summary>
    /// Maps pack indices 0 to 4 to a Resources asset name, which also prefixes that pack's save
    /// file name.
    /// </summary>
    Dictionary<int, string> worldPacksDictionary;
    PackWorldLevelIndicesData packWorldLevelIndicesData;

    /// <summary>
    /// Two preload steps, the scene load and the world data, must both report before the intro
    /// starts.
    /// </summary>
    int preloadRequirementsCount;
    int preloadRequirementsCountCurrent;
    bool hasPreloaded;

    List<WorldData> loadedWorlds;

    /*
     * Init
    */

    public void Awake()
    {
        Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");

        worldPacksDictionary = new Dictionary<int, string>();
        worldPacksDictionary.Add(0, "WorldPack1");
        worldPacksDictionary.Add(1, "WorldPack2");
        worldPacksDictionary.Add(2, "WorldPack3");
        worldPacksDictionary.Add(3, "WorldPack4");
        worldPacksDictionary.Add(4, "WorldPack5");

        // Must run before UpdateSaveFile: while packWorldLevelIndicesData is still null this calls
        // GetIsUnlocked, which fills saveFilePre.
        packWorldLevelIndicesData = GetLastPlayedIndices();
        UpdateSaveFile(packWorldLevelIndicesData.packIndex);
        
        Signals.OnPreloadGameSceneComplete += OnPreloadStepComplete;
        Signals.OnPreloadWorldDataComplete += OnPreloadStepComplete;
        Signals.OnRequestWorldPack += OnRequestWorldPack;
        Signals.OnRequestWorldPackComplete += OnRequestWorldPackComplete;
        Signals.OnRequestPurchaseComplete += OnRequestPurchaseComplete;

        hasPreloaded = false;
        preloadRequirementsCount = 2;
        preloadRequirementsCountCurrent = 0;
    }

    public void Start()
    {
        var lastPackIndex = packWorldLevelIndicesData.packIndex;
        StartCoroutine(LoadWorldsData(lastPackIndex, worldPacksDictionary[lastPackIndex]));
        StartCoroutine(LoadGameScene());
    }

    public void OnApplicationPause(bool isPausing)
    {
        if (isPausing)
        {
            // Saves on the Unity thread, without Ninja jumps, whenever the app is paused.
            StartCoroutine(SaveProgress(false));
        }
    }

    /*
     * Player Preferences
    */

    public bool GetAudioPreference()
    {
        return PlayerPrefs.GetInt(AUDIO_PREFERENCE, 0) == 1 ? true : false;
    }

    public void SetAudioPreference(bool val)
    {
        PlayerPrefs.SetInt(AUDIO_PREFERENCE, val ? 1 : 0);
        PlayerPrefs.Save();
    }

    public bool GetHasCompletedTutorial()
    {
        return PlayerPrefs.GetInt(INTRO_TUTORIAL, 0) == 1 ? true : false;
    }

    public void SetHasCompletedTutorial(bool val)
    {
        PlayerPrefs.SetInt(INTRO_TUTORIAL, val ? 1 : 0);
        PlayerPrefs.Save();
    }

    public bool GetIsUnlocked()
    {
        // Paths are built lazily on first use, and saveFilePre is also set here, which
        // UpdateSaveFile depends on.
        if (unlockedFile == null) {
            saveFilePre = Application.persistentDataPath;
            unlockedFile = Path.Combine(saveFilePre, UNLOCKED_FILE_POST);
        }
        return File.Exists(unlockedFile);
    }

    public PackWorldLevelIndicesData GetLastPlayedIndices()
    {
        if (packWorldLevelIndicesData != null)
        {
            return packWorldLevelIndicesData;
        }
        else
        {
            // A locked player always resumes in pack 0, whatever pack index is stored; world and
            // level indices are still read from preferences.
            var packIndex = !GetIsUnlocked() ? 0 : PlayerPrefs.GetInt(LAST_PLAYED_PACK_INDEX, 0);
            var worldIndex = PlayerPrefs.GetInt(LAST_PLAYED_WORLD_INDEX, 0);
            var levelIndex = PlayerPrefs.GetInt(LAST_PLAYED_LEVEL_INDEX, 0);
            return new PackWorldLevelIndicesData(packIndex, worldIndex, levelIndex);
        }
    }
    
    void ResetLastPlayedIndices(int newPackIndex)
    {
        // Changes the shared indices object that GetLastPlayedIndices returns, so a pack switch
        // restarts at world 0, level 0.
        packWorldLevelIndicesData.packIndex = newPackIndex;
        packWorldLevelIndicesData.worldIndex = 0;
        packWorldLevelIndicesData.levelIndex = 0;
    }

    /*
     * Save / Load
    */

    public List<WorldData> GetLoadedWorlds()
    {
        return loadedWorlds;
    }

    public IEnumerator LoadWorldsData(int packIndex, string packName)
    {
        // Before preloading, this runs as a plain coroutine on the Unity thread; afterwards it is
        // started on a worker, so it moves to the Unity thread for the File and Resources calls.
        if (hasPreloaded)
        {
            yield return Ninja.JumpToUnity;
        }

        string storedDataStr;
        
        // A saved progress file for the pack takes priority over the pack's bundled Resources
        // data.
        if (File.Exists(saveFile)) {
            if (hasPreloaded)
            {
                // After preloading, reading the file and deserializing run off the Unity thread.
                yield return Ninja.JumpBack;
            }

            using (FileStream file = File.Open(saveFile, FileMode.Open))
            {
                storedDataStr = ReadStoredString(file);
            }
        }
        else {
            var request = Resources.LoadAsync(worldPacksDictionary[packIndex]);
            yield return request;
            storedDataStr = request.asset.ToString();

            if (hasPreloaded)
            {
                yield return Ninja.JumpBack;
            }
        }

        // Both sources are parsed as the same JSON list of WorldData.
        loadedWorlds = JsonConvert.DeserializeObject<List<WorldData>>(storedDataStr);

        if (hasPreloaded)
        {
            yield return Ninja.JumpToUnity;
        }

        // The first load feeds the preload count, and later loads announce the new pack by name.
        if (!hasPreloaded)
        {
            Signals.PreloadWorldDataComplete();
        } 
        else
        {
            Signals.RequestWorldPackComplete(packName);
        }
    }

    // Save files hold one serialized string: a 17-byte stream header, then a
    // string record (type 6, object id, length-prefixed UTF-8 text).
    private static string ReadStoredString(Stream stream)
    {
        var reader = new BinaryReader(stream);
        reader.ReadBytes(17);
        if (reader.ReadByte() != 6)
        {
            // Any other record type ends the load coroutine with this exception, so loadedWorlds
            // and the completion signals are not updated.
            throw new InvalidDataException("Unexpected save file contents.");
        }
        reader.ReadInt32();
        return reader.ReadString();
    }

    public IEnumerator LoadGameScene()
    {
        AsyncOperation async = Application.LoadLevelAdditiveAsync("Game");
        yield return async;

        Signals.PreloadGameSceneComplete();
    }

    void UpdateSaveFile(int packIndex) {
        // The pack name is joined to the folder and then suffixed directly: pack 2 gives
        // WorldPack3Progress.gd inside the persistent data folder.
        saveFile = Path.Combine(saveFilePre, worldPacksDictionary[packIndex]) + SAVE_FILE_POST;
    }

    IEnumerator SaveProgress(bool useThreading)
    {
        if (useThreading)
        {
            yield return Ninja.JumpToUnity;
        }
        
        // PlayerPrefs is written on the Unity thread; when threaded, only the file write below
        // runs on the worker.
        PlayerPrefs.SetInt(LAST_PLAYED_PACK_INDEX, DataManager.Instance.CurrentPackIndex);
        PlayerPrefs.SetInt(LAST_PLAYED_WORLD_INDEX, DataManager.Instance.CurrentWorldIndex);
        PlayerPrefs.SetInt(LAST_PLAYED_LEVEL_INDEX, DataManager.Instance.CurrentLevelIndex);
        PlayerPrefs.Save();

        if (useThreading)
        {
            yield return Ninja.JumpBack;
        }

        FileCreator.Instance.Create(saveFile, DataManager.Instance.Worlds);

        if (useThreading)
        {
            yield return Ninja.JumpToUnity;
        }
    }

    IEnumerator SaveUnlockFile()
    {
        // Only the file's existence matters to GetIsUnlocked; today's date is written as its
        // content.
        FileCreator.Instance.Create(unlockedFile, DateTime.Today);
        yield return Ninja.JumpToUnity;
    }

    IEnumerator ThreadSafeSaveAndLoad(string packName)
    {
        Task task;
        this.StartCoroutineAsync(SaveProgress(true), out task);
        // The save must finish first: UpdateSaveFile below repoints saveFile, and a save still
        // running would write the old pack's worlds into the new pack's file.
        yield return StartCoroutine(task.Wait());

        foreach (int index in worldPacksDictionary.Keys)
        {
            // A name that is not in the dictionary matches nothing, so the save file stays
            // unchanged and no load happens.
            if (worldPacksDictionary[index].Equals(packName))
            {
                UpdateSaveFile(index);
                ResetLastPlayedIndices(index);
                // Started on a worker; because hasPreloaded is true, it ends by raising
                // RequestWorldPackComplete.
                this.StartCoroutineAsync(LoadWorldsData(index, packName));
                break;
            }
        }
    }

    /*
     * Listeners
    */

    void OnPreloadStepComplete()
    {
        preloadRequirementsCountCurrent++;
        if (preloadRequirementsCountCurrent == preloadRequirementsCount)
        {
            Signals.UpdateCurrentWorldPack();
            States.UpdateState(States.GameState.Introducing, Constants.TRANSITION_1);

            // Unsubscribing and setting hasPreloaded make this branch run once; later world loads
            // take the RequestWorldPackComplete path instead.
            Signals.OnPreloadGameSceneComplete -= OnPreloadStepComplete;
            Signals.OnPreloadWorldDataComplete -= OnPreloadStepComplete;
            hasPreloaded = true;
        }
    }

    void OnRequestWorldPack(string packName)
    {
        StartCoroutine(ThreadSafeSaveAndLoad(packName));
    }

    void OnRequestWorldPackComplete(string packName)
    {
        Signals.UpdateCurrentWorldPack();
    }

    void OnRequestPurchaseComplete(bool isSuccess, string optionName)
    {
        if (isSuccess) 
        {
            this.StartCoroutineAsync(SaveUnlockFile());
            // Only the first successful purchase writes the unlock file; after a failure this
            // keeps listening.
            Signals.OnRequestPurchaseComplete -= OnRequestPurchaseComplete;
        }
    }
}
