// Stand-in for the game: the views, the note spawner, the notes and the player's options that the
// plug-in touches. Nothing is drawn or played; the host example makes these objects.
using System;
using UnityEngine;

namespace VRUI
{
    public class VRUIViewController : MonoBehaviour
    {
        public readonly RectTransform rectTransform = new RectTransform();
    }
}

public class StandardLevelDifficultyViewController : VRUI.VRUIViewController { }

public enum NoteType { NoteA, NoteB, GhostNote, Bomb }

public enum NoteCutDirection { Up, Down, Left, Right, UpLeft, UpRight, DownLeft, DownRight, Any }

public enum NoteLineLayer { Base, Upper }

public class NoteData
{
    public readonly int id;
    public readonly float time;
    public readonly int lineIndex;
    public readonly NoteLineLayer noteLineLayer, startNoteLineLayer;
    public readonly NoteType noteType;
    public readonly NoteCutDirection cutDirection;

    /// <summary>The two last timings are taken and not used here.</summary>
    public NoteData(int id, float time, int lineIndex, NoteLineLayer noteLineLayer, NoteLineLayer startNoteLineLayer,
        NoteType noteType, NoteCutDirection cutDirection, float timingA, float timingB)
    {
        this.id = id;
        this.time = time;
        this.lineIndex = lineIndex;
        this.noteLineLayer = noteLineLayer;
        this.startNoteLineLayer = startNoteLineLayer;
        this.noteType = noteType;
        this.cutDirection = cutDirection;
    }
}

public class NoteController : MonoBehaviour
{
    public NoteData noteData;

    /// <summary>Dissolving takes the note out of play.</summary>
    public void Dissolve(float duration) { Destroy(this); }
}

public class BeatmapObjectSpawnController : MonoBehaviour
{
    public event Action<BeatmapObjectSpawnController, NoteController> noteDidStartJumpEvent;

    /// <summary>Puts a note for the data into play; it starts its jump at once.</summary>
    public void NoteSpawnCallback(NoteData noteData)
    {
        var note = new GameObject("Note").AddComponent<NoteController>();
        note.noteData = noteData;
        noteDidStartJumpEvent?.Invoke(this, note);
    }
}

public enum GameplayMode { Solo, SoloNoArrows }

public class MainGameSceneSetupData : MonoBehaviour
{
    public GameplayMode gameplayMode;
}

public class GameplayOptions
{
    public bool noEnergy;
}

public class PlayerDynamicData
{
    public readonly GameplayOptions gameplayOptions = new GameplayOptions();
}

public class GameDynamicData
{
    readonly PlayerDynamicData player = new PlayerDynamicData();

    public PlayerDynamicData GetCurrentPlayerDynamicData() => player;
}

public class GameDataModel
{
    public readonly GameDynamicData gameDynamicData = new GameDynamicData();
}

public static class PersistentSingleton<T> where T : new()
{
    public static readonly T instance = new T();
}
