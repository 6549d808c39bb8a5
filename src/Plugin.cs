/*
 * Changes the cut direction of notes as a level plays, according to a swap mode picked with the N
 * key in menus and saved in ModPrefs. OnApplicationStart reads the saved mode and switches the
 * plugin off if a plugin named Practice Plugin is loaded. OnLevelWasInitialized resets per-scene
 * state, creates the menu label on scene 2, and on other non-menu scenes saves the mode, turns on
 * no-fail and sets flags so OnUpdate finds the spawn controller and setup data once they exist.
 * The spawn handler then swaps each new note for a copy with the new direction.
 */
using IllusionInjector;
using IllusionPlugin;
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System.Text;
using UnityEngine;

namespace HitSwap
{
    public class Plugin : IPlugin
    {
        // main stuff

        private bool doNothing = false;

        /// <summary>
        /// Kept so its jump event can be unsubscribed when a later scene other than 0 or 1
        /// initializes.
        /// </summary>
        BeatmapObjectSpawnController spawnController = null;

        MainGameSceneSetupData gameModeSetup = null;

        /// <summary>
        /// Time.timeSinceLevelLoad of the last swapped note; oldData is emptied when a note arrives
        /// at a different time.
        /// </summary>
        float timeOnLastNote = 0f;

        private bool findController = false;
        private bool findSetup = false;

        /// <summary>
        /// Read from the setup data in OnUpdate; SoloNoArrows turns swapping off. Not reset between
        /// levels, so it holds the last read value until new setup data is found.
        /// </summary>
        private GameplayMode gameMode = 0;

        /// <summary>
        /// Replacement notes spawned at the current frame time; the handler skips any note whose
        /// noteData matches one of these, so a spawned copy is not swapped again.
        /// </summary>
        List<NoteData> oldData = new List<NoteData>();

        SwapMode mode;

        // for rotate mode

        bool inGame = false;

        /// <summary>
        /// Next index into rotateDirections for NoteA notes (rotateDirection) and NoteB notes
        /// (rotateDirectionRight); each wraps to 0 after 7 and neither is reset when a level loads.
        /// </summary>
        int rotateDirection = 0;
        int rotateDirectionRight = 0;

        /// <summary>
        /// The eight arrow directions in clockwise order starting at Up, stepped through by Rotate
        /// mode.
        /// </summary>
        List<NoteCutDirection> rotateDirections = new List<NoteCutDirection>()
        {
            NoteCutDirection.Up,
            NoteCutDirection.UpRight,
            NoteCutDirection.Right,
            NoteCutDirection.DownRight,
            NoteCutDirection.Down,
            NoteCutDirection.DownLeft,
            NoteCutDirection.Left,
            NoteCutDirection.UpLeft
        };

        // for any notes

        bool swapAnyNotes = false;

        // for random swapping

        System.Random randomNotes;

        // ui stuff

        HitSwapUI ui;

        public string Name => "Hit Swap";
        public string Version => "0.9.5";

        // funcs

        static Dictionary <NoteCutDirection, NoteCutDirection> mirrorVals = new Dictionary<NoteCutDirection, NoteCutDirection>()
        {
            {NoteCutDirection.Any, NoteCutDirection.Any },
            {NoteCutDirection.Up, NoteCutDirection.Down },
            {NoteCutDirection.Down, NoteCutDirection.Up },
            {NoteCutDirection.Right, NoteCutDirection.Left },
            {NoteCutDirection.Left, NoteCutDirection.Right },
            {NoteCutDirection.DownLeft, NoteCutDirection.UpRight },
            {NoteCutDirection.UpRight, NoteCutDirection.DownLeft },
            {NoteCutDirection.DownRight, NoteCutDirection.UpLeft },
            {NoteCutDirection.UpLeft, NoteCutDirection.DownRight }
        };

        #region Defaults

        public void OnApplicationStart()
        {
            Log("Checking for Practice Plugin");
            doNothing = false;
            var plugins = (List<IPlugin>)PluginManager.Plugins;
            // Only an exact Name match of "Practice Plugin" sets doNothing, which makes the scene,
            // update and note handlers return at once.
            if (plugins.Exists(x => x.Name == "Practice Plugin"))
            {
                Log("Practice Plugin does not work with HitSwap. Remove Practice Plugin (don't delete it!) to use HitSwap.");
                Log("Disabling HitSwap");
                doNothing = true;
            }

            // Enum.Parse accepts a member name or a number; any other stored text makes it throw.
            mode = (SwapMode)Enum.Parse(typeof(SwapMode), ModPrefs.GetString("HitSwap", "SwapMode", "None"));
            swapAnyNotes = ModPrefs.GetBool("HitSwap", "SwapAnyNotes", false);
        }

        public static void Log(string log)
        {
            Console.WriteLine("[HitSwap] " + log);
        }

        public void OnApplicationQuit()
        {

        }

        public void OnLevelWasLoaded(int level)
        {

        }

        /// <summary>
        /// Scenes 0 and 1 leave the controller and setup references in place, scene 2 gets the menu
        /// label, and every other index is treated as a level.
        /// </summary>
        public void OnLevelWasInitialized(int level)
        {
            if (doNothing) return;
            Log(SceneManager.GetSceneByBuildIndex(level).name + " | " + level);
            if (level != 0 && level != 1 && spawnController != null)
            {
                // Unsubscribing before dropping the reference stops the old controller from still
                // calling the handler.
                spawnController.noteDidStartJumpEvent -= SpawnController_noteDidStartJumpEvent;
                spawnController = null;
            }

            if (level != 0 && level != 1 && gameModeSetup != null)
            {
                gameModeSetup = null;
            }

            // Cleared for every scene and set again only for levels, so the N key and menu search
            // work only outside levels.
            inGame = false;

            if (level == 2)
            {
                // A new label object is made each time scene 2 initializes; FindMenu attaches its
                // text once the difficulty view appears.
                ui = new GameObject("HitSwapUI").AddComponent<HitSwapUI>();
                ui.foundMenu = false;
            }

            if (level != 0 && level != 1 && level != 2)
            {
                ModPrefs.SetString("HitSwap", "SwapMode", Enum.GetName(typeof(SwapMode), mode));
                if (mode != SwapMode.None)
                {
                    EnableNoFail();
                }

                // Fresh generator per level, so Random mode draws a new sequence each time.
                randomNotes = new System.Random();
                // The controller and setup data may not exist yet when the scene initializes, so
                // OnUpdate polls for them.
                findSetup = true;
                findController = true;
                inGame = true;
            }

            Log(inGame.ToString());
        }
        #endregion
        #region Hit Swap
        /// <summary>
        /// Runs for each note as it starts its jump. Leaves the note alone if it is a copy spawned
        /// at this frame time, a ghost note or bomb, an Any-direction note while swapAnyNotes is
        /// off, or if mode is None, the game is SoloNoArrows, or the plugin is off.
        /// </summary>
        private void SpawnController_noteDidStartJumpEvent(BeatmapObjectSpawnController spawner, NoteController note)
        {
            if (oldData.Find(x => x == note.noteData) != null || note.noteData.noteType == NoteType.GhostNote || note.noteData.noteType == NoteType.Bomb || note.noteData.cutDirection == NoteCutDirection.Any && !swapAnyNotes || mode == SwapMode.None || gameMode == GameplayMode.SoloNoArrows || doNothing) return;

            NoteData noteD = note.noteData;
            NoteCutDirection cDirection;

            switch (mode)
            {
                case SwapMode.Mirror:
                    // mirrorVals maps each direction to its opposite, e.g. UpLeft to DownRight,
                    // and keeps Any as Any.
                    cDirection = mirrorVals[noteD.cutDirection];
                    break;
                case SwapMode.Random:
                    // Next(8) gives an integer from 0 to 7, cast straight to NoteCutDirection.
                    cDirection = (NoteCutDirection)randomNotes.Next(8);
                    break;
                case SwapMode.Down:
                    cDirection = NoteCutDirection.Down;
                    break;
                case SwapMode.Up:
                    cDirection = NoteCutDirection.Up;
                    break;
                case SwapMode.Left:
                    cDirection = NoteCutDirection.Left;
                    break;
                case SwapMode.Right:
                    cDirection = NoteCutDirection.Right;
                    break;
                case SwapMode.DownLeft:
                    cDirection = NoteCutDirection.DownLeft;
                    break;
                case SwapMode.DownRight:
                    cDirection = NoteCutDirection.DownRight;
                    break;
                case SwapMode.UpLeft:
                    cDirection = NoteCutDirection.UpLeft;
                    break;
                case SwapMode.UpRight:
                    cDirection = NoteCutDirection.UpRight;
                    break;
                case SwapMode.Rotate:
                    // NoteA and NoteB notes keep separate counters. With rotateDirection at 7 a
                    // NoteA note gets UpLeft and the counter becomes 8; the next NoteA note resets
                    // it to 0 and gets Up.
                    switch (noteD.noteType)
                    {
                        case NoteType.NoteA:
                            if (rotateDirection > 7) rotateDirection = 0;
                            cDirection = rotateDirections[rotateDirection];
                            Log(rotateDirection.ToString());
                            rotateDirection++;
                            break;
                        case NoteType.NoteB:
                            if (rotateDirectionRight > 7) rotateDirectionRight = 0;
                            cDirection = rotateDirections[rotateDirectionRight];
                            Log(rotateDirectionRight.ToString());
                            rotateDirectionRight++;
                            break;
                        default:
                            cDirection = noteD.cutDirection;
                            break;
                    }
                    break;
                case SwapMode.Directionless:
                    cDirection = NoteCutDirection.Any;
                    break;
                default:
                    cDirection = noteD.cutDirection;
                    break;
            }

            // The copy keeps id, time and positions, replacing only the cut direction; the last
            // two arguments are passed as 0.
            NoteData newN = new NoteData(noteD.id, noteD.time, noteD.lineIndex, noteD.noteLineLayer, noteD.startNoteLineLayer, noteD.noteType, cDirection, 0f, 0f);

            // Entries are only needed for notes sharing the current frame time, so the list is
            // emptied once the time moves on.
            if (timeOnLastNote != Time.timeSinceLevelLoad)
            {
                // clear in case there are a lot of missing notes cause why not
                oldData.Clear();
            }

            // clean up note prefab

            note.Dissolve(0f);
            // The original note is dissolved and its component destroyed before the copy is
            // spawned in its place.
            UnityEngine.Object.Destroy(note);

            // Recorded before NoteSpawnCallback so that, if spawning raises the jump event for the
            // copy, the check at the top of this handler skips it.
            oldData.Add(newN);

            spawner.NoteSpawnCallback(newN);
          
            timeOnLastNote = Time.timeSinceLevelLoad;
        }
        #endregion

        public void OnUpdate()
        {
            if (doNothing ) return;
            // findController is cleared after the first hit, so the handler is subscribed once per
            // level.
            if (findController && UnityEngine.Object.FindObjectOfType<BeatmapObjectSpawnController>() != null)
            {
                spawnController = UnityEngine.Object.FindObjectOfType<BeatmapObjectSpawnController>();
                spawnController.noteDidStartJumpEvent += SpawnController_noteDidStartJumpEvent; 
                findController = false;
            }

            if (findSetup && UnityEngine.Object.FindObjectOfType<MainGameSceneSetupData>() != null)
            {
                gameModeSetup = UnityEngine.Object.FindObjectOfType<MainGameSceneSetupData>();
                gameMode = gameModeSetup.gameplayMode;
                findSetup = false;
            }

            // The menu label is searched for only outside levels, and only until FindMenu reports
            // success.
            if (ui != null)
            {
                if (!inGame)
                {
                    if (!ui.foundMenu)
                    {
                        ui.FindMenu(mode);
                    }
                }
            }


            #region input
            // main mode changing
            if (Input.GetKeyDown(KeyCode.N)) 
            {
                // Mode keys do nothing in a level; this return also skips the no-fail call at the
                // end of OnUpdate for that frame.
                if (inGame) return;
                // anynotes
                if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
                {
                    // Ctrl+N toggles only swapAnyNotes; the toggle is not written to ModPrefs
                    // here, while the mode is saved when a level starts.
                    swapAnyNotes = !swapAnyNotes;
                    Log(swapAnyNotes.ToString());
                    return;
                }

                // modes
                if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                {
                    // Shift+N steps backward. Values run 0 to 12, so decrementing None gives -1,
                    // which wraps to Directionless, and incrementing Directionless gives 13, which
                    // wraps to None.
                    mode--;
                    if (mode < SwapMode.None) mode = SwapMode.Directionless;
                }
                else
                {
                    mode++;
                    if (mode > SwapMode.Directionless) mode = SwapMode.None;
                }
                if (ui != null) ui.ChangeModeText(mode.ToString());
                Log(mode.ToString());
            }
            #endregion

            // no fail
            if (mode != SwapMode.None) EnableNoFail();
        }

        /// <summary>
        /// Sets the current player's noEnergy option when it is off; called at level start and each
        /// frame while a mode other than None is selected.
        /// </summary>
        private void EnableNoFail()
        {
            if (!PersistentSingleton<GameDataModel>.instance.gameDynamicData.GetCurrentPlayerDynamicData().gameplayOptions.noEnergy)
                PersistentSingleton<GameDataModel>.instance.gameDynamicData.GetCurrentPlayerDynamicData().gameplayOptions.noEnergy = true;
        }

        public void OnFixedUpdate()
        {

        }
    }
    #region enums
    /// <summary>
    /// None is 0 and the modes run 1 to 12 without gaps, which the N-key wrap-around depends on;
    /// the saved preference stores the member name.
    /// </summary>
    public enum SwapMode
    {
        Mirror = 1,
        Random = 2,
        Rotate = 3,
        Down = 4,
        Up = 5,
        Left = 6,
        Right = 7,
        DownLeft = 8,
        DownRight = 9,
        UpLeft = 10,
        UpRight = 11,
        Directionless = 12,
        None = 0
    }
    #endregion
}
