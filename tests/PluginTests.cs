using System.Collections.Generic;
using System.IO;
using System.Linq;
using HitSwap;
using IllusionInjector;
using IllusionPlugin;
using TMPro;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using static NoteCutDirection;

/// <summary>Each test plays the host's part: the plug-in is in PluginManager.Plugins, and it gets the
/// start, scene loads, frames with keys, and notes from the spawner. The stand-ins' state starts clean.</summary>
public class PluginTests
{
    /// <summary>
    /// The cast holds because Plugins caches a List, so clearing and adding here changes the list
    /// the loader reports.
    /// </summary>
    readonly List<IPlugin> plugins = (List<IPlugin>)PluginManager.Plugins;
    readonly Plugin plugin = new Plugin();
    BeatmapObjectSpawnController spawner;

    static GameplayOptions Options => PersistentSingleton<GameDataModel>.instance.gameDynamicData.GetCurrentPlayerDynamicData().gameplayOptions;

    /// <summary>
    /// Text of the first live label, or null when none is in play.
    /// </summary>
    static string Label => Object.FindObjectOfType<TextMeshProUGUI>()?.text;

    public PluginTests()
    {
        // Prefs, the plug-in list and noEnergy outlive a test, so each is reset here.
        File.Delete("modprefs.ini");
        plugins.Clear();
        plugins.Add(plugin);
        Options.noEnergy = false;
    }

    void Start()
    {
        foreach (var p in plugins) p.OnApplicationStart();
        Load(0);
        Load(1);
        Load(2);
    }

    void Load(int level, GameplayMode mode = 0)
    {
        foreach (var old in Object.FindObjectsOfType<Object>()) Object.Destroy(old);
        Time.timeSinceLevelLoad = 0;
        if (level == 2) new GameObject("Menu").AddComponent<StandardLevelDifficultyViewController>();
        if (level == 3)
        {
            spawner = new GameObject("Spawner").AddComponent<BeatmapObjectSpawnController>();
            new GameObject("Setup").AddComponent<MainGameSceneSetupData>().gameplayMode = mode;
        }
        // Only the plug-in under test is told, and only through OnLevelWasInitialized; a keyless
        // frame follows each load.
        plugin.OnLevelWasInitialized(level);
        Frame();
    }

    /// <summary>One frame: the last key goes down, the ones before it are held.</summary>
    void Frame(params KeyCode[] keys)
    {
        Input.down.Clear();
        Input.held.Clear();
        // Frame(LeftShift, N) puts N down and LeftShift held. Only OnUpdate runs; OnFixedUpdate is
        // not called.
        if (keys.Length > 0) Input.down.Add(keys[^1]);
        Input.held.UnionWith(keys.SkipLast(1));
        plugin.OnUpdate();
        Time.timeSinceLevelLoad += 0.02f;
    }

    void Play(SwapMode mode, GameplayMode gameplay = 0)
    {
        // Each N press is one frame, and pressing stops once the label reads the mode's name;
        // gameplay then loads with that mode.
        Load(2);
        while (Label != mode.ToString()) Frame(KeyCode.N);
        Load(3, gameplay);
    }

    /// <summary>Spawns a note and gives back the data of the one note left in play.</summary>
    NoteData Spawn(NoteType type, NoteCutDirection direction, BeatmapObjectSpawnController from = null)
    {
        (from ?? spawner).NoteSpawnCallback(new NoteData(5, Time.timeSinceLevelLoad, 2, NoteLineLayer.Upper, NoteLineLayer.Base, type, direction, 0f, 0f));
        // Single fails if the handler left no note or more than one; destroying it keeps the next
        // spawn's count at one, and its data stays readable.
        var note = Assert.Single(Object.FindObjectsOfType<NoteController>());
        Object.Destroy(note);
        return note.noteData;
    }

    /// <summary>
    /// Does nothing; the test that lists it expects the HitSwap plug-in to stay off.
    /// </summary>
    class PracticePlugin : IPlugin
    {
        public string Name => "Practice Plugin";
        public string Version => "1";
        public void OnApplicationStart() { }
        public void OnApplicationQuit() { }
        public void OnLevelWasLoaded(int level) { }
        public void OnLevelWasInitialized(int level) { }
        public void OnUpdate() { }
        public void OnFixedUpdate() { }
    }

    [Fact]
    public void StartRestoresSavedModeAndAnyNotes()
    {
        // Saved before Start under the HitSwap section; the test expects both to be read back at
        // start.
        ModPrefs.SetString("HitSwap", "SwapMode", "Rotate");
        ModPrefs.SetString("HitSwap", "SwapAnyNotes", "True");
        Start();
        Assert.Equal("Rotate", Label);
        Load(3);
        Assert.Equal(Up, Spawn(NoteType.NoteA, Any).cutDirection);
    }

    [Fact]
    public void PracticePluginTurnsThePluginOff()
    {
        ModPrefs.SetString("HitSwap", "SwapMode", "Down");
        plugins.Add(new PracticePlugin());
        Start();
        Frame(KeyCode.N);
        // With the practice plug-in listed, N shows no label, noEnergy stays false and notes keep
        // their direction.
        Assert.Null(Label);
        Load(3);
        Assert.False(Options.noEnergy);
        Assert.Equal(Up, Spawn(NoteType.NoteA, Up).cutDirection);
    }

    [Fact]
    public void MenuLabelShowsTheModeOnTheDifficultyView()
    {
        Start();
        var label = Assert.Single(Object.FindObjectsOfType<TextMeshProUGUI>());
        Assert.Equal("None", label.text);
        Assert.Same(Object.FindObjectOfType<StandardLevelDifficultyViewController>().rectTransform, label.rectTransform.parent);
    }

    [Fact]
    public void NKeysStepTheModeAndWrapBothWays()
    {
        // Keys pressed before the menu view exists, in scene 1 or after a bare initialize call,
        // must not change the mode: the real menu still shows None.
        plugin.OnApplicationStart();
        Load(1);
        Frame(KeyCode.RightShift, KeyCode.N);
        plugin.OnLevelWasInitialized(2);
        Frame(KeyCode.N);
        Load(2);
        Assert.Equal("None", Label);
        var seen = new List<string>();
        // Thirteen presses walk every mode once and wrap from Directionless back to None.
        for (int i = 0; i < 13; i++)
        {
            Frame(KeyCode.N);
            seen.Add(Label);
        }
        Assert.Equal(new[] { "Mirror", "Random", "Rotate", "Down", "Up", "Left", "Right", "DownLeft", "DownRight",
            "UpLeft", "UpRight", "Directionless", "None" }, seen);
        // A held shift of either side steps back: None to Directionless, then UpRight; the N press
        // in gameplay after that leaves UpRight.
        Frame(KeyCode.RightShift, KeyCode.N);
        Assert.Equal("Directionless", Label);
        Frame(KeyCode.LeftShift, KeyCode.N);
        Assert.Equal("UpRight", Label);
        Load(3);
        Frame(KeyCode.N);
        Load(2);
        Assert.Equal("UpRight", Label);
    }

    [Fact]
    public void CtrlNTurnsOnSwappingOfAnyNotesAndKeepsTheMode()
    {
        Start();
        Play(SwapMode.Down);
        // Before Ctrl+N an Any note keeps Any in Down mode; after it the same note turns Down and
        // the label keeps Down.
        Assert.Equal(Any, Spawn(NoteType.NoteA, Any).cutDirection);
        Load(2);
        Frame(KeyCode.LeftControl, KeyCode.N);
        Assert.Equal("Down", Label);
        Load(3);
        Assert.Equal(Down, Spawn(NoteType.NoteA, Any).cutDirection);
    }

    [Fact]
    public void GameplaySavesTheModeAndForcesNoFail()
    {
        Start();
        // Entering gameplay saves the mode, None here; noEnergy stays false for None but turns
        // true for Mirror.
        Load(3);
        Assert.False(Options.noEnergy);
        Assert.Equal("None", ModPrefs.GetString("HitSwap", "SwapMode", ""));
        Play(SwapMode.Mirror);
        Assert.True(Options.noEnergy);
        Assert.Equal("Mirror", ModPrefs.GetString("HitSwap", "SwapMode", ""));
    }

    [Fact]
    public void NoteSwapReplacesTheCutDirectionByMode()
    {
        Start();
        Play(SwapMode.Mirror);
        var swapped = Spawn(NoteType.NoteB, Up);
        Assert.Equal((5, Time.timeSinceLevelLoad, 2, NoteLineLayer.Upper, NoteLineLayer.Base, NoteType.NoteB, Down),
            (swapped.id, swapped.time, swapped.lineIndex, swapped.noteLineLayer, swapped.startNoteLineLayer, swapped.noteType, swapped.cutDirection));
        // Indexed by enum value, Up 0 to DownRight 7: Left (2) becomes Right, UpLeft (4) becomes
        // DownRight.
        var mirror = new[] { Down, Up, Right, Left, DownRight, DownLeft, UpRight, UpLeft };
        for (var d = Up; d <= DownRight; d++) Assert.Equal(mirror[(int)d], Spawn(NoteType.NoteA, d).cutDirection);

        Play(SwapMode.Rotate);
        var clockwise = new[] { Up, UpRight, Right, DownRight, Down, DownLeft, Left, UpLeft, Up };
        // Nine NoteA spawns turn clockwise from Up and wrap back to Up; the next NoteB still gets
        // Up, so NoteA spawns don't move it.
        Assert.Equal(clockwise, clockwise.Select(_ => Spawn(NoteType.NoteA, Down).cutDirection));
        Assert.Equal(Up, Spawn(NoteType.NoteB, Down).cutDirection);

        Play(SwapMode.Random);
        // 200 spawns must hit all eight arrows, 0 to 7, and never Any.
        var random = Enumerable.Range(0, 200).Select(_ => Spawn(NoteType.NoteA, Up).cutDirection).Distinct();
        Assert.Equal(Enumerable.Range(0, 8).Select(d => (NoteCutDirection)d), random.OrderBy(d => d));

        Play(SwapMode.UpLeft);
        // Fixed modes give their direction whatever came in; Directionless gives Any.
        Assert.Equal(UpLeft, Spawn(NoteType.NoteB, Down).cutDirection);
        Play(SwapMode.Directionless);
        Assert.Equal(Any, Spawn(NoteType.NoteA, Left).cutDirection);
    }

    [Fact]
    public void NoteSwapLeavesOtherNotesAlone()
    {
        Start();
        Load(3);
        Assert.Equal(Left, Spawn(NoteType.NoteA, Left).cutDirection);
        Play(SwapMode.Down);
        // Bombs, ghost notes, Any notes without Ctrl+N and SoloNoArrows gameplay all keep their
        // direction.
        Assert.Equal(Up, Spawn(NoteType.Bomb, Up).cutDirection);
        Assert.Equal(Up, Spawn(NoteType.GhostNote, Up).cutDirection);
        Assert.Equal(Any, Spawn(NoteType.NoteB, Any).cutDirection);
        Play(SwapMode.Down, GameplayMode.SoloNoArrows);
        Assert.Equal(Up, Spawn(NoteType.NoteA, Up).cutDirection);
    }

    [Fact]
    public void LeavingGameplayUnhooksTheOldSpawner()
    {
        Start();
        Play(SwapMode.Down);
        var old = spawner;
        Load(2);
        // The old spawner, out of play after the menu load, no longer swaps; the new gameplay's
        // spawner does.
        Assert.Equal(Up, Spawn(NoteType.NoteA, Up, old).cutDirection);
        Load(3);
        Assert.Equal(Down, Spawn(NoteType.NoteA, Up).cutDirection);
    }
}
