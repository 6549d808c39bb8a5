// Host example: does the part of the game and the plug-in loader that the plug-ins need. It loads the
// plug-ins from ./Plugins, boots to the menu, then plays one frame a line of standard input.
using System;
using System.Linq;
using IllusionInjector;
using UnityEngine;
using Object = UnityEngine.Object;

// Taken once, so every callback below goes to the same plug-in objects; PluginManager fills it
// from ./Plugins on first use.
var plugins = PluginManager.Plugins.ToList();
// scene is the index of the last Load: note lines act only in 3 and the label prints only in 2.
// nextId numbers spawned notes from 0.
int scene = 0, nextId = 0;
StandardLevelDifficultyViewController view = null;

// Start, then scenes 0, 1 and 2 (Boot, Warning, Menu), so the first input line plays in the menu.
foreach (var plugin in plugins) plugin.OnApplicationStart();
Load(0);
Load(1);
Load(2);

string line;
while ((line = Console.ReadLine()) != null)
{
    // Empty entries are dropped, so extra spaces don't count and a blank line plays a keyless
    // frame.
    string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
    // Keys last one line only; without clearing, N would stay down in every later frame.
    Input.down.Clear();
    Input.held.Clear();
    if (words.Length == 0) { }
    else if (words[0] == "N" || words[0] == "Shift+N" || words[0] == "Ctrl+N")
    {
        Input.down.Add(KeyCode.N);
        if (words[0] == "Shift+N") Input.held.Add(KeyCode.LeftShift);
        if (words[0] == "Ctrl+N") Input.held.Add(KeyCode.LeftControl);
    }
    else if (words[0] == "menu") Load(2);
    else if (words[0] == "play")
    {
        Load(3, words.Length > 1 ? Enum.Parse<GameplayMode>(words[1]) : 0);
        Console.WriteLine("no-fail: " + PersistentSingleton<GameDataModel>.instance.gameDynamicData.GetCurrentPlayerDynamicData().gameplayOptions.noEnergy);
    }
    else if (scene == 3 && words.Length == 2 && Enum.TryParse(words[0], out NoteType type) && Enum.TryParse(words[1], out NoteCutDirection direction))
    {
        var spawner = Object.FindObjectOfType<BeatmapObjectSpawnController>();
        // The spawner raises noteDidStartJumpEvent before returning, so a plug-in's handler can
        // replace the note's data before it is printed below.
        spawner.NoteSpawnCallback(new NoteData(nextId++, Time.timeSinceLevelLoad, 1, NoteLineLayer.Base, NoteLineLayer.Base, type, direction, 0f, 0f));
        var note = Object.FindObjectOfType<NoteController>();
        Console.WriteLine($"{type} {direction} -> {note.noteData.cutDirection}");
        // Removing each note keeps the next lookup from finding an older one.
        Object.Destroy(note);
    }
    else Console.WriteLine("? N, Shift+N, Ctrl+N, menu, play [SoloNoArrows], or in gameplay: NoteA|NoteB|Bomb|GhostNote Direction");

    foreach (var plugin in plugins)
    {
        plugin.OnUpdate();
        plugin.OnFixedUpdate();
    }
    // Time moves 0.02 per line after the plug-ins run; Load sets it back to 0.
    Time.timeSinceLevelLoad += 0.02f;
    if (scene == 2)
        Console.WriteLine("label: " + Object.FindObjectsOfType<TMPro.TextMeshProUGUI>().FirstOrDefault(t => t.rectTransform.parent == view.rectTransform)?.text);
}
foreach (var plugin in plugins) plugin.OnApplicationQuit();

// Loading a scene: the last scene's objects leave play, its own are made, then the plug-ins are told.
void Load(int index, GameplayMode mode = 0)
{
    // Every live object goes, so lookups in the new scene can't find the last one's spawner, notes
    // or labels.
    foreach (var old in Object.FindObjectsOfType<Object>()) Object.Destroy(old);
    Time.timeSinceLevelLoad = 0;
    scene = index;
    if (index == 2) view = new GameObject("Menu").AddComponent<StandardLevelDifficultyViewController>();
    if (index == 3)
    {
        // Made before the plug-ins are told, so their load handlers can find the spawner and the
        // mode.
        new GameObject("Spawner").AddComponent<BeatmapObjectSpawnController>();
        new GameObject("Setup").AddComponent<MainGameSceneSetupData>().gameplayMode = mode;
    }
    foreach (var plugin in plugins)
    {
        plugin.OnLevelWasLoaded(index);
        plugin.OnLevelWasInitialized(index);
    }
}
