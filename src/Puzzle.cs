using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// The biggest class in the game.
/// This class generates all puzzle related things.
/// It also generates the shadow pieces and checks for finger input,
/// checks for stylus input,
/// scatters the pieces,
/// zooms in/out,
/// movement of puzzle,
/// determines if the puzzle is done
/// </summary>
public class Puzzle : NorvitiaMonoBehaviour
{
    /// <summary>
    /// Distance, in units, within which two pieces should connect (when dragging 1,000 pixel texture).
    /// </summary>
    public const float DISTANCE_CONNECTION = 22f;

    /// <summary>
    /// The speed of each piece flying towards its destination.
    /// </summary>
    public const float PIECES_FLY_TIME = 0.75f;

    /// <summary>
    /// Number of seconds the preview puzzle is shown before the puzzle is scattered.
    /// </summary>
    public const float PREVIEW_PUZZLE_TIME = 1.75f;

    /// <summary>
    /// The distance to fly from screen offscreen.
    /// </summary>
    public const float FLY_SCREEN_OFFSET = 20f;

    /// <summary>
    /// Time used to fade the puzzle alpha to 0 (hide it) when completing the puzzle.
    /// </summary>
    public const float FINISHED_FADE_TIME = 1f;

    /// <summary>
    /// The final x position of the centered puzzle.
    /// </summary>
    public const float FINISHED_PUZZLE_X = -90f;

    /// <summary>
    /// The final y position of the centered puzzle, when displaying banner ads.
    /// </summary>
    public const float FINISHED_PUZZLE_Y = 50f;

    /// <summary>
    /// The speed of each piece rotating.
    /// </summary>
    public const float PIECE_ROTATE_TIME = 0.25f;

    /// <summary>
    /// The speed of each piece scaling.
    /// </summary>
    public const float PIECE_SCALE_TIME = 0.25f;

    /// <summary>
    /// The amount of extra pixels of texture to be visible along each side of puzzle.
    /// Since each side has an arm or a hole, which juts out, the texture should not be
    /// cut so tight against the wall side of the frame. Instead it should span as far north/south
    /// or east/west as the hole or arm.
    /// </summary>
    public const float FRAME_SIZE = 16f;

    /// <summary>
    /// The amount of extra space that each piece has for clicking/dragging.
    /// </summary>
    public const float PIECE_COLLIDER_EXTRA = 0.3f;

    /// <summary>
    /// Maximum amount of pixels to extend the collider per side.
    /// </summary>
    public const float PIECE_COLLIDER_EXTRA_MAX = 20f;

    /// <summary>
    /// The start Z position of the Pieces and overlay.
    /// </summary>
    public const float Z_START = -1f;

    /// <summary>
    /// The start Z position of piece shadow.
    /// </summary>
    public const float Z_START_SHADOW = -0.5f;

    /// <summary>
    /// The distance a piece descends on Z when locked.
    /// </summary>
    public const float Z_LOCK = -0.5f;

    /// <summary>
    /// The starting decline on Z from piece to piece.
    /// </summary>
    public const float ADJUST_Z = 0.000002f;

    /// <summary>
    /// The amount of movement per second to zoom out.
    /// </summary>
    public const float AUTO_ZOOM = 400f;

    /// <summary>
    /// The number to multiply position changes by, in order
    /// to store a Z position in an integer.
    /// </summary>
    public const float Z_MULTIPLY = 1000000f;

    /// <summary>
    /// Maximum number of save games to keep in inprogress options value, to avoid character limit.
    /// </summary>
    public const int MAX_SAVES = 30;

    /// <summary>
    /// Pooled prefab spawned once per grid cell in ThreadGeneratePuzzle and despawned again in
    /// ResetGame; its instances must carry a PuzzlePiece component, which generation reads with
    /// GetComponent.
    /// </summary>
    public Transform PrefabPiece = null;
    /// <summary>
    /// Pooled prefab for the per-piece shadows, spawned only when the PieceShadow option is on; its
    /// instances must carry a tk2dSprite.
    /// </summary>
    public Transform PrefabPieceShadow = null;
    /// <summary>
    /// Scaled to the inverse of the puzzle scale during generation, so it keeps its size on screen
    /// while the board above it is scaled; ClampPuzzlePosition multiplies the pan range by this
    /// scale.
    /// </summary>
    public Transform TransformBackground = null;
    /// <summary>
    /// Frame sprite around the puzzle; generation sizes it to 632 board units, which is 16 units of
    /// border on each side of the 600-unit board, matching FRAME_SIZE.
    /// </summary>
    public tk2dSlicedSprite SpritePuzzleFrame = null;
    /// <summary>
    /// Parent of all shadow sprites; shown or hidden as a whole by SetPieceShadowState and hidden
    /// when the puzzle is finished.
    /// </summary>
    public Transform TransformPiecesShadow = null;
    /// <summary>
    /// Parent of all piece transforms; pausing deactivates it, and the finish animation moves and
    /// scales it.
    /// </summary>
    public Transform TransformPieces = null;
    public Transform TransformPuzzlePreview = null;
    public Transform TransformPuzzlePreviewBlack = null;
    public Transform TransformPuzzleFrame = null;
    public Color ColorPreview = new Color(1f, 1f, 1f, 0.3f);
    public Material MaterialPuzzlePreview = null;
    public MeshFilter MeshFilterPuzzlePreview = null;
    /// <summary>
    /// One PieceDrag per finger that currently holds a group, found by FingerID; pinching clears
    /// the list so a zoom never moves pieces. Mouse input uses finger id 100.
    /// </summary>
    public List<PieceDrag> ListDraggingPieces = new List<PieceDrag>();
    /// <summary>
    /// Edge pieces that are not locked yet; filled during generation and shrunk as edge pieces
    /// lock. When it empties while the edges-only view is on, CheckPieceConnected switches the view
    /// back to all pieces.
    /// </summary>
    public List<PuzzlePiece> ListNonConnectedEdgePieces = new List<PuzzlePiece>();
    /// <summary>
    /// Groups of pieces that move together. Each piece starts in its own item; a merge moves all
    /// pieces into one item and removes the other, and locking gives each locked piece a fresh
    /// single-piece item.
    /// </summary>
    public List<ConnectionsItem> ListConnectionsItem = new List<ConnectionsItem>();
    public GameObject GoPaused = null;
    public GameObject GoDescription = null;
    public tk2dTextMesh LabelDescription = null;
    /// <summary>
    /// Sprite collection for the generated pieces atlas; the sprite at index y + x * puzzleHeight
    /// is the slot of piece [x, y]. It is dropped once painting is done.
    /// </summary>
    public tk2dSpriteCollectionData ScDataPieces = null;
    public tk2dSpriteCollectionData ScDataPiecesShadow = null;
    public tk2dSpriteCollectionData ScDataParts = null;
    /// <summary>
    /// Source picture; its pixels are copied into the pieces and it is shown through
    /// MaterialPuzzlePreview as the preview.
    /// </summary>
    public Texture2D TexturePuzzle = null;
    /// <summary>
    /// Atlas holding the overlay, mask and shadow part shapes; it is released after generation and
    /// reloaded by CreatePieceShadow if shadows are needed later.
    /// </summary>
    public Texture2D TextureParts = null;
    public Material MaterialPieces = null;
    public Material MaterialPiecesShadow = null;
    /// <summary>
    /// NONE until generation finishes, PLAYING once the pieces are out, COMPLETED after
    /// FinishedPuzzle; most input handlers check it first.
    /// </summary>
    public PUZZLE_STATE PuzzleState = PUZZLE_STATE.NONE;
    /// <summary>
    /// Replaced by the fitted puzzle scale during generation, so full zoom-out is the size that
    /// fits the screen; ZoomBoard clamps the scale between this and MaxZoomIn.
    /// </summary>
    public float MaxZoomOut = 1f;
    public float MaxZoomIn = 2f;
    /// <summary>
    /// StartGame and Load always set width and height to the same value, so the grid is square even
    /// where code reads only one of them.
    /// </summary>
    public int puzzleWidth = 0;
    public int puzzleHeight = 0;
    /// <summary>
    /// Side of the puzzle area in screen units, 0.9375 of the screen height or 0.78125 on tablets;
    /// scatter spacing, the load position test and the full-preview hover test all use it.
    /// </summary>
    public float puzzleTotalSize = 0f;
    /// <summary>
    /// Running depth offset, lowered by ADJUST_Z each time a piece is spawned, locked or brought
    /// forward; the hit test picks the lowest z, so the most recently handled pieces are grabbed
    /// first.
    /// </summary>
    public float startZ = 0f;
    public bool paused = false;
    /// <summary>
    /// When on, the preview is drawn in front of the pieces; dragging a piece over the board turns
    /// it off.
    /// </summary>
    public bool fullPreview = false;
    public bool showingEdgePieces = false;
    public bool rotationEnabled = false;
    /// <summary>
    /// Set while a scatter starts; taps, drags and a second scatter call are ignored while it is
    /// set.
    /// </summary>
    public bool scatteringPieces = false;
    /// <summary>
    /// Set when a shadow build starts, so CreatePieceShadow does not start a second one.
    /// </summary>
    public bool createdShadow = false;
    /// <summary>
    /// Indexed [column, row] by grid position; ResetGame, NumPiecesNotLocked and the finish loop
    /// expect every cell to hold a piece.
    /// </summary>
    public PuzzlePiece[,] ArrayPieces = null;

    /// <summary>
    /// The fade tween used when completing puzzle.
    /// </summary>
    public GoTween TweenFinishedFade = null;

    /// <summary>
    /// The tween that makes the button Menu pulsate up/down.
    /// </summary>
    public GoTween TweenPuzzleMenuButton = null;

    /// <summary>
    /// Rotations in progress; UpdateRotation turns them each frame and removes each once it reaches
    /// its target angle.
    /// </summary>
    public List<RotationItem> ListRotation = new List<RotationItem>();

    /// <summary>
    /// True while ThreadGeneratePuzzle runs; Hide keeps the board active meanwhile, and
    /// HandleGenerateException clears it when generation fails.
    /// </summary>
    public bool isGenerating = false;

    /// <summary>
    /// The id of the current pieceset (for pieceshadow).
    /// </summary>
    public int pieceSet = 0;

    /// <summary>
    /// Completion percentage from 0 to 100 computed by CalculateProgress; it is saved with the game
    /// and drives AutoSavePuzzle.
    /// </summary>
    private int progress = 0;
    /// <summary>
    /// Tens bucket of the last auto-save, so the save store is written at most once per ten percent
    /// of progress.
    /// </summary>
    private int lastAutoSaveProgress = 0;
    /// <summary>
    /// Set once a piece is grabbed or a saved game is loaded; Save does nothing before that, so
    /// merely opening a puzzle does not create a save.
    /// </summary>
    private bool hasMoved = false;
    /// <summary>
    /// Flipped on every connection so the two placed-piece sounds alternate.
    /// </summary>
    private bool placedSound = false;
    /// <summary>
    /// Cleared when the stuck-player check is armed and set again by grabbing a piece or
    /// scattering; the delayed check only scatters if it is still false.
    /// </summary>
    private bool hasMovedSinceLastCheck = false;
    /// <summary>
    /// Whether the puzzle description is shown; only taps on a completed puzzle toggle it.
    /// </summary>
    private bool showingDescription = false;
    /// <summary>
    /// Set by Load when a restored piece lies far outside the screen, so generation scatters even a
    /// loaded game; cleared again after that scatter.
    /// </summary>
    private bool forceScatter = false;

    /// <summary>
    /// Id of the item group, corresponding to the .xml file in /Resources/packs/xml-data/PackDataGroup-*.xml
    /// </summary>
    public PackDataGroup CurrentPackDataGroup = null;

    /// <summary>
    /// Detailed levels of the puzzle pack from file /Resources/packs/xml-data/PacksDataGroup-*.xml
    /// </summary>
    public PackDataItem CurrentPackDataItem = null;

    /// <summary>
    /// True while a pinch is in progress or the finish auto-zoom runs; Tap and Drag ignore input
    /// meanwhile.
    /// </summary>
    public bool IsZooming = false;
    /// <summary>
    /// While true, UpdateAutoZoom shrinks the board each frame until it reaches AutoZoomTarget.
    /// </summary>
    public bool IsAutoZoom = false;
    public float AutoZoomTarget = 0f;
    /// <summary>
    /// Cleared by ResetGame and set once the rotation list drains, or right after loading;
    /// UpdateRotation only checks connections and re-aligns groups while it is set.
    /// </summary>
    public bool firstTimeRotation = false;
    /// <summary>
    /// Elapsed play time in seconds as a float; Save stores it truncated to whole seconds.
    /// </summary>
    public float PuzzleTime = 0f;
    /// <summary>
    /// The clock starts with the first piece movement in MovePiece, not when the board appears.
    /// </summary>
    public bool StartedTime = false;
    /// <summary>
    /// Whole second last written to the clock label, so the text changes only once per second.
    /// </summary>
    public int LastSetTime = 0;
    /// <summary>
    /// Mouse-emulation state: whether the button was down last frame, where the press began, and
    /// the position last frame, used for deltas and the tap test.
    /// </summary>
    public bool isTouchDown = false;
    public Vector3 startTouchPos = Vector3.zero;
    public Vector3 previousTouchPos = Vector3.zero;

    #region Start Functions

    /// <summary>
    /// Start a new game.
    /// </summary>
    /// <param name="puzzleSize">Dimensions of puzzle (always rectangle from now on, since it's easier).</param>
    /// <param name="rotation"></param>
    public void StartGame(int puzzleSize, bool rotation)
    {
        // Must run before the new size is stored: it walks ArrayPieces with the previous
        // puzzleWidth and puzzleHeight to despawn the old pieces.
        ResetGame();

        puzzleWidth = puzzleSize;
        puzzleHeight = puzzleSize;
        rotationEnabled = rotation;

        // Remembers which puzzle is in progress; tutorial games have no pack item and skip this.
        if (CurrentPackDataItem != null)
        {
            Globals.TheOptions.PreviousProgress = CurrentPackDataItem.ID;
        }

        // Generation runs as a coroutine over several frames; PuzzleState stays NONE until it
        // finishes, so input is ignored meanwhile.
        StartCoroutine(ThreadGeneratePuzzle());
    }
    /// <summary>
    /// Prepare for a new game.
    /// </summary>
    public void ResetGame()
    {
        // Back to NONE so input handlers ignore the board until the next generation ends.
        PuzzleState = PUZZLE_STATE.NONE;
        // Undo any zoom from the last game; generation sets the real fitted scale.
        this.trans.localScale = Vector3.one;

        if (!SceneMain.Instance.TheTutorial.IsActive)
        {
            SceneMain.Instance.GoButtonPuzzleMenu.SetActive(true);
        }

        // Outside the tutorial, the puzzle menu button pulses until the player has clicked it
        // once.
        if (!SceneMain.Instance.TheTutorial.IsActive && !Globals.TheOptions.TutorialPuzzleMenuClicked)
        {
            SceneMain.Instance.GoTutorialPuzzleMenu.SetActive(true);
            StartTweenPuzzleMenuButton();
        }

        // Move the pieces, preview and frame back to the origin at scale 1, since the finish
        // animation moved and scaled them.
        TransformPieces.SetX(0f);
        TransformPieces.SetY(0f);
        TransformPieces.localScale = Vector3.one;

        TransformPuzzlePreview.SetX(0f);
        TransformPuzzlePreview.SetY(0f);
        TransformPuzzlePreview.localScale = Vector3.one;

        TransformPuzzleFrame.SetX(0f);
        TransformPuzzleFrame.SetY(0f);
        TransformPuzzleFrame.localScale = Vector3.one;

        // Re-clamp the board position for the reset scale.
        ClampPuzzlePosition();

        // Each toggle is cleared and its Set...State call is made, so the buttons' colors and what
        // the toggles show match the cleared values.
        fullPreview = false;
        SetFullPreviewButtonState();

        showingEdgePieces = false;
        SetEdgePiecesButtonState();

        paused = false;
        SetPauseButtonState();

        firstTimeRotation = false;

        createdShadow = false;

        //Puzzle completion percentage and auto-save tracking.
        progress = 0;
        lastAutoSaveProgress = 0;

        hasMoved = false;
        // Starts true so a stuck-player check still pending from the last game finds movement and
        // does not scatter.
        hasMovedSinceLastCheck = true;

        showingDescription = false;
        SetDescriptionState();

        string description = string.Empty;
        if (this.CurrentPackDataItem != null)
        {
            // Daily custom puzzles take their description from the daily item, found by the id
            // with its 'custom-daily-' prefix removed; other puzzles look the text up by item id,
            // defaulting to empty.
            if (CurrentPackDataItem.ID.StartsWith("custom-daily-"))
            {
                DailyCustomItem dItem = SceneMain.Instance.ThePacksBehaviour.FindDailyCustomItem(CurrentPackDataItem.ID.Replace("custom-daily-", string.Empty));
                if (dItem != null)
                {
                    description = dItem.Description;
                }
            }
            else
            {
                description = Globals.TextPuzzleManager.GetText(CurrentPackDataItem.ID, string.Empty);
            }
        }
        LabelDescription.text = description;
        // maxChars is set to the text length so the label shows the whole description.
        LabelDescription.maxChars = description.Length;
        LabelDescription.Commit();

        // Clock and both time labels go back to 00:00; the clock is visible only when the ShowTime
        // option is on.
        StartedTime = false;
        PuzzleTime = 0f;
        LastSetTime = 0;
        SceneMain.Instance.TextTime.text = "00:00";
        SceneMain.Instance.TextTime.Commit();
        SceneMain.Instance.TextTimeShadow.text = "00:00";
        SceneMain.Instance.TextTimeShadow.Commit();
        SceneMain.Instance.TextTime.gameObject.SetActive(Globals.TheOptions.ShowTime);

        ListNonConnectedEdgePieces.Clear();
        ListConnectionsItem.Clear();

        // Old pieces and their shadows go back to the shared pool 'PoolMain', and every reference
        // is cleared so nothing keeps pointing at a recycled object.
        PathologicalGames.SpawnPool spawnPool = PathologicalGames.PoolManager.Pools["PoolMain"];
        if (ArrayPieces != null)
        {
            for (int x = 0; x < puzzleWidth; x++)
            {
                for (int y = 0; y < puzzleHeight; y++)
                {
                    if (ArrayPieces[x, y].TransformPieceShadow != null)
                    {
                        spawnPool.Despawn(ArrayPieces[x, y].TransformPieceShadow);
                    }
                    ArrayPieces[x, y].SpritePieceShadow = null;
                    ArrayPieces[x, y].TransformPieceShadow = null;
                    spawnPool.Despawn(ArrayPieces[x, y].trans);
                    ArrayPieces[x, y] = null;
                }
            }
        }

        // If the finished panel is still showing from the last game, Activate is called on it with
        // a very short time.
        if (SceneMain.Instance.TheFinishedMenuBehaviour.PanelState == NorvitiaPanel.PANEL_STATE.SHOWING)
        {
            SceneMain.Instance.TheFinishedMenuBehaviour.Activate(0.01f);
        }
    }

    /// <summary>
    /// Creates at most one endless ping-pong tween scaling the button to 1.3 and back, 0.8 s per
    /// leg; a call while one exists does nothing.
    /// </summary>
    private void StartTweenPuzzleMenuButton()
    {
        if (TweenPuzzleMenuButton == null)
        {
            TweenPuzzleMenuButton = Go.to(SceneMain.Instance.GoButtonPuzzleMenu.transform, 0.8f, new GoTweenConfig()
                .scale(1.3f, false)
                .setEaseType(GoEaseType.SineInOut)
                .setIterations(-1, GoLoopType.PingPong)
                );
        }
    }

    /// <summary>
    /// Stop the button Menu pulsate up/down.
    /// </summary>
    public void StopTweenPuzzleMenuButton()
    {
        // Destroying the tween leaves the button at whatever scale it had reached, so the scale is
        // set back to 1.
        if (TweenPuzzleMenuButton != null)
        {
            TweenPuzzleMenuButton.destroy();
            TweenPuzzleMenuButton = null;

            SceneMain.Instance.GoButtonPuzzleMenu.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Writes the game into the savegame store under keys prefixed 's.s.&lt;item id&gt;.'. Only
    /// runs while playing, for non-tutorial puzzles, and once a piece has been grabbed; otherwise
    /// any earlier save is left as it was.
    /// </summary>
    public void Save()
    {
        bool isTutorial = (CurrentPackDataItem == null);

        if (PuzzleState == PUZZLE_STATE.PLAYING && !isTutorial && this.hasMoved)
        {
            string itemID = CurrentPackDataItem.ID;
            string saveprefix = string.Format("s.s.{0}.", itemID);

            // Always 1 here because of the guard above; Load restores a game only when it reads 1.
            Globals.TheSavegame.save.SetInt(saveprefix + "state", (PuzzleState == PUZZLE_STATE.PLAYING) ? 1 : 0, false);
            Globals.TheSavegame.save.SetInt(saveprefix + "time", (int)PuzzleTime, false);
            Globals.TheSavegame.save.SetInt(saveprefix + "size", puzzleWidth, false);
            Globals.TheSavegame.save.SetInt(saveprefix + "rotation", (rotationEnabled)? 1 : 0, false);
            Globals.TheSavegame.save.SetInt(saveprefix + "progress", progress, false);
            Globals.TheSavegame.save.SetInt(saveprefix + "pieceset", pieceSet, false);

            // One record per piece in x-major order, which Load relies on: 'x;y;z;angle;' then six
            // packed digits for lock, rotation, bottom, left, right and top, closed by '|'.
            // Rotation is 0 to 3, so each flag fits one digit.
            StringBuilder sbPieces = new StringBuilder();
            for (int i = 0; i < puzzleWidth; i++)
            {
                for (int j = 0; j < puzzleHeight; j++)
                {
                    PuzzlePiece pp = ArrayPieces[i, j];
                    if (pp != null)
                    {
                        // z is stored as the distance behind the base depth (Z_LOCK for locked
                        // pieces, Z_START otherwise) times Z_MULTIPLY, so stacking order survives
                        // as an integer. Example: an unlocked piece at z -1.000004 stores roughly
                        // 4.
                        int pz = 0;
                        if (pp.IsLocked)
                        {
                            pz = (int)((Z_LOCK - pp.trans.localPosition.z) * Z_MULTIPLY);
                        }
                        else
                        {
                            pz = (int)((Z_START - pp.trans.localPosition.z) * Z_MULTIPLY);
                        }
                        //X;Y;Z;Angle
                        //Lock,Rotation,Bottom,Left,Right,Top
                        sbPieces.AppendFormat("{0};{1};{2};{3};{4}{5}{6}{7}{8}{9}|",
                            (int)pp.trans.localPosition.x,
                            (int)pp.trans.localPosition.y,
                            pz,
                            (int)pp.trans.localEulerAngles.z,
                            (pp.IsLocked) ? 1 : 0,
                            pp.Rotation,
                            (int)pp.SideBottom,
                            (int)pp.SideLeft,
                            (int)pp.SideRight,
                            (int)pp.SideTop
                            );
                    }
                }
            }
            Globals.TheSavegame.save.SetString(saveprefix + "pieces", sbPieces.ToString(), false);

            //Save matches.
            sbPieces = new StringBuilder();
            for (int i = 0; i < ListConnectionsItem.Count; i++)
            {
                ConnectionsItem ci = ListConnectionsItem[i];
                for (int j = 0; j < ci.ListPieces.Count; j++)
                {
                    sbPieces.AppendFormat("{0:D2}x{1:D2};", ci.ListPieces[j].ArrayX, ci.ListPieces[j].ArrayY);
                }
                sbPieces.Append("|");
            }
            Globals.TheSavegame.save.SetString(saveprefix + "connections", sbPieces.ToString(), false);

            //Set the string of saves, to keep track of them, so saves can be deleted.            
            if (!Globals.TheOptions.InProgress.Contains(itemID + "|"))
            {
                // InProgress is a '|'-separated list of item ids with saves; new ids are appended,
                // so the oldest come first.
                Globals.TheOptions.InProgress += (itemID + "|");
            }

            //Delete any extra in-progress games (do not want to reach character limit in Options value, "InProgress".
            string[] saves = Globals.TheOptions.InProgress.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
            // Holds more than MAX_SAVES ids, e.g. 31: the oldest id at the front is cleared, and
            // the list is split again before the next test.
            while (saves.GetUpperBound(0) >= MAX_SAVES)
            {
                //At MAX_SAVES, delete oldest in-progress game.
                if (saves.GetUpperBound(0) >= 0)
                {
                    //Delete oldest save.
                    string idOldest = saves[0];
                    SceneMain.Instance.ThePacksBehaviour.ClearPackDataItemSaveProgress(idOldest);
                }
                saves = Globals.TheOptions.InProgress.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
            }
        }
    }

    /// <summary>
    /// Restores a saved game into the pieces ThreadGeneratePuzzle has just spawned, so it must run
    /// after ArrayPieces is filled and before the pieces are shown. Nothing changes for the
    /// tutorial or when the stored 'state' is not 1.
    /// </summary>
    public void Load()
    {
        bool isTutorial = (CurrentPackDataItem == null);

        if (!isTutorial)
        {
            string saveprefix = string.Format("s.s.{0}.", CurrentPackDataItem.ID);

            int state = Globals.TheSavegame.save.GetInt(saveprefix + "state", 0, false, true, false);
            if (state == 1)
            {
                StartedTime = false;
                // The clock stays stopped until the next move; LastSetTime is synced so the label
                // shows the saved time at once.
                PuzzleTime = Globals.TheSavegame.save.GetInt(saveprefix + "time", 0, false, false, false);
                LastSetTime = (int)PuzzleTime;
                SetTimeText();

                // Height is forced equal to width, matching StartGame.
                puzzleWidth = Globals.TheSavegame.save.GetInt(saveprefix + "size", 0, false, false, false);
                puzzleHeight = puzzleWidth;
                rotationEnabled = (Globals.TheSavegame.save.GetInt(saveprefix + "rotation", 0, false, false, false) == 1) ? true : false;
                progress = Globals.TheSavegame.save.GetInt(saveprefix + "progress", 0, false, false, false);
                pieceSet = Globals.TheSavegame.save.GetInt(saveprefix + "pieceset", 0, false, false, false);
                
                string sPieces = Globals.TheSavegame.save.GetString(saveprefix + "pieces", string.Empty, false, true, false);
                string[] pieces = sPieces.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);

                for (int i = 0; i < puzzleWidth; i++)
                {
                    for (int j = 0; j < puzzleHeight; j++)
                    {
                        PuzzlePiece pp = ArrayPieces[i, j];
                        if (pp != null)
                        {
                            //X;Y;Z;Angle;Lock,Rotation,Bottom,Left,Right,Top
                            string[] attributes = pieces[(i * puzzleWidth) + j].Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                            // Digits of the packed flags field in Save's order: lock, rotation,
                            // then the bottom, left, right and top side types.
                            string packedFlags = attributes[4];
                            pp.IsLocked = (Globals.TryParseInt(packedFlags[0].ToString(), 0) == 1);
                            pp.Rotation = Globals.TryParseInt(packedFlags[1].ToString(), 0);
                            pp.SideBottom = (PuzzlePiece.SIDE_TYPE)Globals.TryParseInt(packedFlags[2].ToString(), 0);
                            pp.SideLeft = (PuzzlePiece.SIDE_TYPE)Globals.TryParseInt(packedFlags[3].ToString(), 0);
                            pp.SideRight = (PuzzlePiece.SIDE_TYPE)Globals.TryParseInt(packedFlags[4].ToString(), 0);
                            pp.SideTop = (PuzzlePiece.SIDE_TYPE)Globals.TryParseInt(packedFlags[5].ToString(), 0);
                            // Turns the stored integer back into a depth offset: 4 gives trueZ
                            // -0.000004. An offset deeper than Z_START is replaced by the next
                            // startZ value.
                            float ppz = Globals.TryParseInt(attributes[2], 0);
                            float trueZ = -(ppz / Z_MULTIPLY);
                            if (trueZ < Z_START)
                            {
                                trueZ = this.startZ;
                                this.startZ -= ADJUST_Z;
                            }
                            // The offset is added back onto the base depth for the piece's locked
                            // or free state.
                            if (pp.IsLocked)
                            {
                                ppz = Z_LOCK + trueZ;
                            }
                            else
                            {
                                ppz = Z_START + trueZ;
                            }

                            pp.trans.localEulerAngles = new Vector3(0, 0, Globals.TryParseFloat(attributes[3], 0));
                            pp.trans.localPosition = new Vector3(Globals.TryParseInt(attributes[0], 0), Globals.TryParseInt(attributes[1], 0), ppz);

                            // Locked pieces ignore the saved position and angle and go straight to
                            // their grid spot, keeping the restored z.
                            if (pp.IsLocked)
                            {
                                pp.trans.localEulerAngles = Vector3.zero;
                                pp.trans.SetWithCurrentZ(pp.OriginalPosition);
                            }
                            else
                            {
                                //Make sure position is reasonable.
                                float clampValue = 0.5f;
                                Vector3 originalPosition = pp.trans.localPosition;
                                Vector3 check = originalPosition;
                                float sizePieceX = puzzleTotalSize / puzzleWidth * 1.2f;
                                float sizePieceY = puzzleTotalSize / puzzleHeight * 1.2f;
                                int gapAllowed = 250;
                                ClampPositionWithinScreen(ref check, new Vector2(sizePieceX * clampValue, sizePieceY * clampValue), new Vector2(sizePieceX * (clampValue * 2), sizePieceY * (clampValue * 2)));
                                check -= originalPosition;
                                if ((int)Mathf.Abs(check.x) > gapAllowed || (int)Mathf.Abs(check.y) > gapAllowed)
                                {
                                    if (!forceScatter)
                                    {
                                        Globals.Log("Loaded piece outside of screen. Force scattering.");
                                    }
                                    forceScatter = true;
                                }
                            }

                            // Locked edge pieces leave the list so the edges-only view counts only
                            // edge pieces still to place.
                            if (pp.IsEdgePiece && pp.IsLocked)
                            {
                                //Remove edge pieces from list (that do not count towards puzzle completion).
                                ListNonConnectedEdgePieces.Remove(pp);
                            }

                            // startZ follows the deepest restored offset, and one more step is
                            // taken after the loop, so pieces handled later go in front of all
                            // loaded ones.
                            if (trueZ < this.startZ)
                            {
                                this.startZ = trueZ;
                            }
                        }
                    }
                }
                this.startZ -= ADJUST_Z;

                // Each saved group is rebuilt by merging every listed unlocked piece's item into
                // the first piece's item; locked pieces are skipped because locking gives them an
                // item of their own.
                string connections = Globals.TheSavegame.save.GetString(saveprefix + "connections", string.Empty, false, true, false);
                string[] lines = connections.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);                
                for (int i = 0; i <= lines.GetUpperBound(0); i++)
                {
                    string[] idsCombined = lines[i].Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                    List<PuzzlePiece> piecesConnected = new List<PuzzlePiece>();
                    for (int j = 0; j <= idsCombined.GetUpperBound(0); j++)
                    {
                        string[] arrayLocation = idsCombined[j].Split(new string[] { "x" }, StringSplitOptions.RemoveEmptyEntries);
                        PuzzlePiece pp = ArrayPieces[Globals.TryParseInt(arrayLocation[0], -1), Globals.TryParseInt(arrayLocation[1], -1)];
                        if (pp != null && !pp.IsLocked)
                        {
                            piecesConnected.Add(pp);
                        }
                    }
                    // With one listed piece the loop below does nothing, so that piece keeps its
                    // single item.
                    if (piecesConnected.Count >= 1)
                    {
                        ConnectionsItem first = FindConnectionsItem(piecesConnected[0]);
                        for (int j = 1; j < piecesConnected.Count; j++)
                        {
                            ConnectionsItem second = FindConnectionsItem(piecesConnected[j]);
                            MergeConnectionItems(second, first);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds shadows later in a game, after the option is turned on. The parts texture and sprite
    /// data are released after generation, so they are reloaded first when missing.
    /// </summary>
    public void CreatePieceShadow()
    {
        if (!createdShadow)
        {
            if (TextureParts == null)
            {
                SceneMain.Instance.TheLoadingGameBehaviour.LoadPartsTexture();
            }
            if (ScDataParts == null)
            {
                SceneMain.Instance.TheLoadingGameBehaviour.LoadPartsSpriteCollectionData();
            }            

            StartCoroutine(ThreadGenerateShadow());
        }
    }


    /// <summary>
    /// With onlyLog false it aborts the game: clears the generating flags, returns to the pack
    /// screen with its options and shows an error box. Either way one line is logged with both pack
    /// item ids, size, piece set, network reachability, HD and tablet flags, and the picture size,
    /// or -1 when there is no picture.
    /// </summary>
    private void HandleGenerateException(Exception ex, string where, bool onlyLog)
    {
        if (!onlyLog)
        {
            isGenerating = false;
            SceneMain.Instance.ThePacksBehaviour.isLoadingGame = false;
            SceneMain.Instance.ThePacksBehaviour.Activate(-1f);
            SceneMain.Instance.ThePacksBehaviour.ShowGameOptions();
            SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK,
                    Globals.TextManager.GetText("MESSAGE GENERATE ERROR"),
                    Globals.TextManager.GetText("OK"),
                    string.Empty,
                    string.Empty,
                    null
                    );
        }

        //Log error.
        string logMSG = string.Format("{0}, PB:{1}, THIS:{2}, {3}, {4}, {5}, HD:{6}, Tablet:{7}, Texture:{8}x{9}",
            where,
            SceneMain.Instance.ThePacksBehaviour.CurrentPackDataItem == null ? "NULL" : SceneMain.Instance.ThePacksBehaviour.CurrentPackDataItem.ID,
            CurrentPackDataItem == null ? "NULL" : CurrentPackDataItem.ID,
            this.puzzleWidth,
            Globals.TheOptions.PieceSet,
            Application.internetReachability,
            Globals.Is2x,
            Globals.IsTablet(),
            TexturePuzzle == null ? -1 : TexturePuzzle.width,
            TexturePuzzle == null ? -1 : TexturePuzzle.height
            );
        Globals.Log(logMSG + " - " + ex.ToString());
    }

    /// <summary>
    /// Uses FingerGestures to detect a single tap.
    /// 
    /// While no puzzle is being played, a tap on the startup panel opens the game menu.
    /// When the puzzle is completed, a tap toggles the description of the puzzle.
    /// While playing, a tap rotates the tapped piece (if rotation is enabled)
    /// and closes the bar panels.
    /// </summary>
    /// <param name="gesture"></param>
    public void OnTap(TapGesture gesture)
    {
        Tap(gesture.Position);
    }
    /// <summary>
    /// Shared by finger taps and the mouse emulation in UpdateStylus. The screen point becomes a
    /// world point through the game camera, then state decides: NONE opens the game menu from the
    /// startup panel, COMPLETED toggles the description, PLAYING rotates a piece and closes the bar
    /// panels.
    /// </summary>
    public void Tap(Vector2 screenPos)
    {
        Vector3 pos = new Vector3(screenPos.x, screenPos.y, 0);
        Vector3 position = SceneMain.Instance.CameraGame.ScreenToWorldPoint(pos);

        if (PuzzleState == PUZZLE_STATE.NONE)
        {
            // Only from the startup panel and outside every tutorial message; a tap on a GUI
            // collider is left to that control.
            if ((SceneMain.Instance.CurrentMainPanel == SceneMain.Instance.TheStartupBehaviour) &&
                !SceneMain.Instance.TheTutorial.IsActive && 
                !SceneMain.Instance.TheTutorial.TutorialPlayMessage &&
                !SceneMain.Instance.TheTutorial.TutorialTouchMessage                
                )
            {
                if (DidHitGuiCollider(position, false))
                {
                    return;
                }
                
                SceneMain.Instance.TheGameMenuBehaviour.Activate();
            }
            return;
        }

        if (PuzzleState == PUZZLE_STATE.COMPLETED)
        {
            // The description toggles only when there is text to show.
            if (!string.IsNullOrEmpty(LabelDescription.text))
            {
                showingDescription = !showingDescription;
                SetDescriptionState();
            }
            return;
        }

        if (PuzzleState != PUZZLE_STATE.PLAYING)
        {
            return;
        }

        // While playing, nothing happens while a main panel is open, while zooming, while pieces
        // are flying, or when the tap hit a GUI collider.
        if (SceneMain.Instance.CurrentMainPanel != null)
        {
            return;
        }

        if (this.IsZooming)
        {
            return;
        }

        if (scatteringPieces)
        {
            return;
        }

        if (DidHitGuiCollider(position, false))
        {
            return;
        }

        // Taps rotate pieces only in games started with rotation.
        if (rotationEnabled)
        {
            CheckTapPieceHitColliders(position);
        }

        // Any open bar panel and extra bar panel is sent Activate, the same as after a piece
        // moves.
        if (PuzzleState != PUZZLE_STATE.COMPLETED && SceneMain.Instance.CurrentBarPanel != null)
        {
            SceneMain.Instance.CurrentBarPanel.Activate();
        }

        if (PuzzleState != PUZZLE_STATE.COMPLETED && SceneMain.Instance.CurrentExtraBarPanel != null)
        {
            SceneMain.Instance.CurrentExtraBarPanel.Activate();
        }

        return;
    }

    /// <summary>
    /// Double taps are received but not acted on.
    /// </summary>
    public void OnDoubleTap(TapGesture gesture)
    {
    }

    /// <summary>
    /// Pinching the pieces calls this function.
    /// Zooming is also detected when one finger is on the puzzle and the other
    /// finger is moving (in that case it's still detected as pinching).
    /// </summary>
    /// <param name="gesture"></param>
    public void OnPinch(PinchGesture gesture)
    {
        // ignore when gesture just recognized
        if (gesture.State == GestureRecognitionState.Started)
        {
            // The first event of a pinch has no movement to apply.
            return;
        }

        //No zooming while a main panel is showing.
        if (SceneMain.Instance.CurrentMainPanel != null)
        {
            return;
        }

        //Always allow zooming (in-game).
        ZoomBoard(gesture.Delta);
        // IsZooming stays true until the pinch ends, so Drag and Tap ignore input between; drags
        // are dropped so fingers that were holding pieces do not move them afterwards.
        IsZooming = (gesture.State == GestureRecognitionState.InProgress);
        ListDraggingPieces.Clear(); //If you zoom, dont move pieces!
    }

    private void ZoomBoard(float delta)
    {
        // Adds the pinch delta to the uniform board scale, with factor 0.01 on PC builds and
        // 0.0025 elsewhere: a delta of 40 adds 0.4 on PC or 0.1 on a device, then the result is
        // clamped to [MaxZoomOut, MaxZoomIn].
        float newScale = this.trans.localScale.x + (delta * ((Globals.IsPcBuild()) ? 0.01f : 0.0025f));
        newScale = Mathf.Clamp(newScale, MaxZoomOut, MaxZoomIn);
        this.trans.localScale = new Vector3(newScale, newScale, newScale);

        // The allowed pan range depends on the scale, so the position is re-clamped after every
        // zoom.
        ClampPuzzlePosition();
    }

    private void ClampPuzzlePosition()
    {
        // Panning is limited by how far the board is zoomed past full zoom-out. Example:
        // MaxZoomOut 1.2 and scale 2.4 give offset 1.2; background scale 1/1.2 makes rangeX equal
        // to the screen width, so x stays within half a screen each way. At full zoom-out the
        // range is 0 and the board is pinned to the center.
        float offset = this.trans.localScale.x - MaxZoomOut;

        float rangeX = SceneMain.Instance.tk2dCameraGame.ScreenExtents.width * offset * this.TransformBackground.localScale.x;
        float rangeY = SceneMain.Instance.tk2dCameraGame.ScreenExtents.height * offset * this.TransformBackground.localScale.y;

        Rect r = new Rect(-(rangeX / 2), -(rangeY / 2), rangeX, rangeY);

        Vector3 pos = this.trans.localPosition;
        pos.x = Mathf.Clamp(pos.x, r.xMin, r.xMax);
        pos.y = Mathf.Clamp(pos.y, r.yMin, r.yMax);

        this.trans.localPosition = pos;
    }

    /// <summary>
    /// Show this game gui.
    /// </summary>
    public void Show()
    {
        // Shows the board and, outside the tutorial, the menu button; the puzzle menu button and
        // its pulsing hint only while playing. Bars of the finished and puzzle menus come back if
        // those panels are still showing.
        this.trans.gameObject.SetActive(true);

        if (!SceneMain.Instance.TheTutorial.IsActive)
        {
            SceneMain.Instance.GoButtonMenu.SetActive(true);
            if (PuzzleState == PUZZLE_STATE.PLAYING)
            {
                SceneMain.Instance.GoButtonPuzzleMenu.SetActive(true);
                if (!Globals.TheOptions.TutorialPuzzleMenuClicked)
                {
                    SceneMain.Instance.GoTutorialPuzzleMenu.SetActive(true);
                    StartTweenPuzzleMenuButton();
                }
            }
        }
        
        if (SceneMain.Instance.TheFinishedMenuBehaviour.PanelState == NorvitiaPanel.PANEL_STATE.SHOWING)
        {
            SceneMain.Instance.TransformPanelBarFinishedMenu.gameObject.SetActive(true);
        }

        if (SceneMain.Instance.ThePuzzleMenuBehaviour.PanelState == NorvitiaPanel.PANEL_STATE.SHOWING)
        {
            SceneMain.Instance.TransformPanelBarPuzzleMenu.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Hide this game gui.
    /// </summary>
    public void Hide()
    {
        // The menu button stays visible on the startup panel; every other game button and bar is
        // hidden.
        if (SceneMain.Instance.CurrentMainPanel != SceneMain.Instance.TheStartupBehaviour)
        {
            SceneMain.Instance.GoButtonMenu.SetActive(false);
        }
        SceneMain.Instance.GoButtonPuzzleMenu.SetActive(false);

        SceneMain.Instance.GoTutorialPuzzleMenu.SetActive(false);

        SceneMain.Instance.TransformPanelBarFinishedMenu.gameObject.SetActive(false);
        SceneMain.Instance.TransformPanelBarPuzzleMenu.gameObject.SetActive(false);

        // While generating, the board stays active; deactivating a GameObject stops its
        // coroutines, which would halt generation.
        if (isGenerating)
        {
            return;
        }

        // The board itself is deactivated only when a main panel covers it.
        if (SceneMain.Instance.CurrentMainPanel != null)
        {
            this.trans.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Processes gestures.
    /// </summary>
    /// <param name="gesture"></param>
    public void OnDrag(DragGesture gesture)
    {
        Drag(gesture.Position, gesture.DeltaMove, gesture.Fingers[0].Index, gesture.State);
    }
    /// <summary>
    /// Shared by FingerGestures drags and the mouse emulation, keyed by finger id. A finger already
    /// holding a group moves it or, on Ended, drops it and checks for connections; a finger holding
    /// nothing either grabs the front-most free piece under it or pans the whole board.
    /// </summary>
    public void Drag(Vector2 screenPos, Vector2 deltaMove, int fingerId, GestureRecognitionState state)
    {
        if (PuzzleState == PUZZLE_STATE.NONE)
        {
            return;
        }

        if (scatteringPieces)
        {
            return;
        }

        if (IsZooming)
        {
            return;
        }

        if (SceneMain.Instance.CurrentMainPanel != null)
        {
            return;
        }

        Vector3 pos = new Vector3(screenPos.x, screenPos.y, 0);
        Vector3 position = SceneMain.Instance.CameraGame.ScreenToWorldPoint(pos);

        PieceDrag pd = FindFingerDragPiece(fingerId);
        // A Started event for a finger that still has a drag means that drag was never ended, so
        // it is discarded and the finger starts fresh.
        if (pd != null && state == GestureRecognitionState.Started)
        {
            //We should always be at "Inprogress" state but just in case something weird happens...
            ListDraggingPieces.Remove(pd);
            pd = null;
        }

        if (pd != null)
        {
            if (state == GestureRecognitionState.Ended)
            {
                ListDraggingPieces.Remove(pd);
                CheckPieceConnected(pd.ThePuzzlePiece);
            }
            else
            {
                MovePiece(pd, deltaMove, position);
            }

            //If hovering over board then activate preview.
            if (fullPreview)
            {
                Vector3 localPos = TransformPieces.InverseTransformPoint(position);
                Vector2 onPuzzle = new Vector2(localPos.x, localPos.y);
                Rect puzzleArea = new Rect(-puzzleTotalSize / 2, -puzzleTotalSize / 2, puzzleTotalSize, puzzleTotalSize);
                if (puzzleArea.Contains(onPuzzle))
                {
                    //Hovering over board.
                    ActivateFullPreview();
                }
            }

            //Hide bar panel (piece moved).
            if (PuzzleState != PUZZLE_STATE.COMPLETED && SceneMain.Instance.CurrentBarPanel != null)
            {
                SceneMain.Instance.CurrentBarPanel.Activate();
            }
            if (PuzzleState != PUZZLE_STATE.COMPLETED && SceneMain.Instance.CurrentExtraBarPanel != null)
            {
                SceneMain.Instance.CurrentExtraBarPanel.Activate();
            }
        }
        else
        {
            // CheckDragPieceHitColliders both looks for a piece and, when it finds one, registers
            // the drag; only a miss pans the board.
            if (!CheckDragPieceHitColliders(fingerId, position))
            {
                //Clicked on nothing, so drag the whole board.
                if (state == GestureRecognitionState.Ended)
                {
                    //Round position when done dragging.
                    float tmpZ = trans.localPosition.z;
                    // On release the board position is rounded to whole units; z is saved and put
                    // back.
                    trans.localPosition = trans.localPosition.RoundToIntVector3();
                    trans.SetZ(tmpZ);
                }
                else
                {
                    // distScale converts screen pixels to camera units: extents 640 high on a
                    // 1280-pixel screen give 0.5, so a 10-pixel move pans 5 units.
                    float distScale = SceneMain.Instance.tk2dCameraGame.ScreenExtents.height / SceneMain.Instance.CameraGame.pixelHeight;
                    trans.localPosition += new Vector3(deltaMove.x * distScale, deltaMove.y * distScale, 0);
                    ClampPuzzlePosition();
                }
            }
            else
            {
                // Grabbing a piece counts as movement for the stuck-player check.
                hasMovedSinceLastCheck = true;
            }
        }
    }

    private void MovePiece(PieceDrag pd, Vector2 deltaMove, Vector3 position)
    {
        // Starts the clock, then moves every piece of the dragged group by the finger delta in
        // board units. distScale also divides by the board scale: at 0.5 units per pixel and scale
        // 2, a 10-pixel move shifts pieces 2.5 units.
        StartedTime = true;
        float distScale = SceneMain.Instance.tk2dCameraGame.ScreenExtents.height / SceneMain.Instance.CameraGame.pixelHeight * (1f / trans.localScale.x);
        Rect rArea = pd.GetExtentsArea();
        Vector2 fDeltaMove = deltaMove;
        PuzzlePiece tpp = null;

        //You can drag pieces outside the viewing area, so we stop
        //dragging the puzzle pieces if it's outside the viewing area.
        if (position.x < SceneMain.Instance.tk2dCameraGame.ScreenExtents.xMin)
        {
            fDeltaMove.x = 0;
        }
        if (position.x > SceneMain.Instance.tk2dCameraGame.ScreenExtents.xMax)
        {
            fDeltaMove.x = 0;
        }
        if (position.y < SceneMain.Instance.tk2dCameraGame.ScreenExtents.yMin)
        {
            fDeltaMove.y = 0;
        }
        if (position.y > SceneMain.Instance.tk2dCameraGame.ScreenExtents.yMax)
        {
            fDeltaMove.y = 0;
        }

        // The group's bounds are recomputed around the finger for its rotation; on any axis where
        // the group center would leave the allowed area, the delta is replaced by the distance
        // from the center to that edge.
        pd.CalculateSize(position, pd.ListMovePieces[0].Rotation, MaxZoomOut);

        //Next, predict where piece(s) will end up and dont allow it to move offscreen.
        Vector3 nextLocalPos = new Vector3(pd.PieceSize.center.x + fDeltaMove.x * distScale, pd.PieceSize.center.y + fDeltaMove.y * distScale, 0);
        if (nextLocalPos.x < rArea.xMin)
        {
            fDeltaMove.x = rArea.xMin - pd.PieceSize.center.x;
        }
        if (nextLocalPos.x > rArea.xMax)
        {
            fDeltaMove.x = rArea.xMax - pd.PieceSize.center.x;
        }
        if (nextLocalPos.y < rArea.yMin)
        {
            fDeltaMove.y = rArea.yMin - pd.PieceSize.center.y;
        }
        if (nextLocalPos.y > rArea.yMax)
        {
            fDeltaMove.y = rArea.yMax - pd.PieceSize.center.y;
        }

        // All members get the same offset, so a group keeps its shape while dragged.
        for (int i = 0; i < pd.ListMovePieces.Count; i++)
        {
            tpp = pd.ListMovePieces[i];
            if (tpp != null)
            {
                tpp.trans.localPosition += new Vector3(fDeltaMove.x * distScale, fDeltaMove.y * distScale, 0);
            }
        }
    }

    public void FinishedPuzzle()
    {
        // Ends the game once all pieces are connected or locked: switches buttons, awards new
        // stars, marks the pack item done and clears its save, starts the finish animation,
        // reports analytics, saves, and pre-downloads the next puzzle in the group.
        bool isTutorial = (CurrentPackDataItem == null);
        Globals.Log("Finished Puzzle!");

        SceneMain.Instance.GoButtonMenu.SetActive(true);
        SceneMain.Instance.GoButtonPuzzleMenu.SetActive(false);
        SceneMain.Instance.GoTutorialPuzzleMenu.SetActive(false);

        showingDescription = false;
        SetDescriptionState();
        
        if (SceneMain.Instance.TheTutorial.IsActive)
        {
            //Close tutorial ASAP.
            SceneMain.Instance.TheTutorial.CloseTutorial();
        }

        if (SceneMain.Instance.CurrentBarPanel != null)
        {
            SceneMain.Instance.CurrentBarPanel.Hide(0.5f);
        }

        // The tutorial pack always earns all three stars; otherwise ThePacksBehaviour decides each
        // star for this size, and the third also for rotation.
        bool isTutorialPack = (CurrentPackDataItem == SceneMain.Instance.ThePacksBehaviour.TutorialPackDataItem);

        bool[] isShowStars = new bool[3];
        isShowStars[0] = isTutorialPack || SceneMain.Instance.ThePacksBehaviour.Get1stStar(this.puzzleWidth);
        isShowStars[1] = isTutorialPack || SceneMain.Instance.ThePacksBehaviour.Get2ndStar(this.puzzleWidth);
        isShowStars[2] = isTutorialPack || SceneMain.Instance.ThePacksBehaviour.Get3rdStar(this.puzzleWidth, this.rotationEnabled);

        bool[] isNewStars = new bool[3];
        // A star is new only when it is earned now and was not stored before; with no pack item
        // every earned star counts as new.
        isNewStars[0] = (isTutorial) ? isShowStars[0] : (!CurrentPackDataItem.CompletedStars[0] && isShowStars[0]);
        isNewStars[1] = (isTutorial) ? isShowStars[1] : (!CurrentPackDataItem.CompletedStars[1] && isShowStars[1]);
        isNewStars[2] = (isTutorial) ? isShowStars[2] : (!CurrentPackDataItem.CompletedStars[2] && isShowStars[2]);

        bool[] isSaveStars = new bool[3];
        // Stars to keep are those stored before or earned now, read as (!isTutorial && stored) ||
        // earned, so a weaker replay never removes a star.
        isSaveStars[0] = !isTutorial && CurrentPackDataItem.CompletedStars[0] || isShowStars[0];
        isSaveStars[1] = !isTutorial && CurrentPackDataItem.CompletedStars[1] || isShowStars[1];
        isSaveStars[2] = !isTutorial && CurrentPackDataItem.CompletedStars[2] || isShowStars[2];

        if (isNewStars[0])
        {
            SceneMain.Instance.TheStarsBehaviour.AddStars(1);
        }
        if (isNewStars[1])
        {
            SceneMain.Instance.TheStarsBehaviour.AddStars(1);
        }
        if (isNewStars[2])
        {
            SceneMain.Instance.TheStarsBehaviour.AddStars(1);
        }

        // The rating prompt is passed as not wanted when a finished-level ad will be shown.
        bool showRate = true;
        if (Globals.TheAdSystem.showFinishedLevelAd)
        {
            //Do not override ad.
            showRate = false;
        }

        // COMPLETED is set before the rest so taps switch to toggling the description.
        PuzzleState = PUZZLE_STATE.COMPLETED;
        SceneMain.Instance.ShowPanelFinished(isNewStars, CurrentPackDataItem == SceneMain.Instance.ThePacksBehaviour.TutorialPackDataItem);
        if (!isTutorial)
        {
            CurrentPackDataItem.Completed = true;
            CurrentPackDataItem.CompletedStars = isSaveStars;

            SceneMain.Instance.ThePacksBehaviour.ClearPackDataItemSaveProgress(CurrentPackDataItem.ID);
        }        

        Globals.TheOptions.PreviousProgress = string.Empty;
        
        Globals.TheGoalManager.SetCompletedPuzzle(CurrentPackDataItem, (int)PuzzleTime);
        SceneMain.Instance.PlaySoundClip(SceneMain.Instance.TheSoundCore.SoundFinishedPuzzle);

        // UpdateAutoZoom brings the board back to the fitted scale; IsZooming blocks drags and
        // taps meanwhile.
        this.IsAutoZoom = true;
        this.IsZooming = true;
        this.AutoZoomTarget = MaxZoomOut;

        Vector3 position = new Vector3(FINISHED_PUZZLE_X, 0f, 0f);
        Vector3 scale = Vector3.one;

        // With a banner ad the finished picture moves up to FINISHED_PUZZLE_Y and shrinks to leave
        // 100 units of height, divided by MaxZoomOut because the parent board is scaled by it.
        // Example: a 640-high screen gives 540/640 = 0.84375 before that division; a camera
        // override with no auto-scale keeps scale 1.
        if (Globals.TheAdSystem.isShowingBannerAd)
        {            
            float pieceScale;
            if (SceneMain.Instance.tk2dCameraGame.resolutionOverride[0].autoScaleMode == tk2dCameraResolutionOverride.AutoScaleMode.None)
            {
                pieceScale = 1f;
            }
            else
            {
                pieceScale = (SceneMain.Instance.tk2dCameraGame.ScreenExtents.height - 100f) / SceneMain.Instance.tk2dCameraGame.ScreenExtents.height / MaxZoomOut;
            }

            position.y = FINISHED_PUZZLE_Y;
            scale = new Vector3(pieceScale, pieceScale, pieceScale);
        }

        if (Globals.IsWeb())
        {
            position.x -= 22f;
        }

		// Pieces, preview and frame get the same move and scale tween so they stay aligned; only
		// the pieces tween clears TweenFinishedFade when done.
		TweenFinishedFade = Go.to(TransformPieces, FINISHED_FADE_TIME, new GoTweenConfig()
            .scale(scale, false)
            .localPosition(new Vector3(position.x, position.y, TransformPieces.localPosition.z), false)
            .setEaseType(GoEaseType.SineInOut)
            .onComplete(CompletedFinishedFade)
            );

        Go.to(TransformPuzzlePreview, FINISHED_FADE_TIME, new GoTweenConfig()
            .scale(scale, false)
            .localPosition(new Vector3(position.x, position.y, TransformPuzzlePreview.localPosition.z), false)
            .setEaseType(GoEaseType.SineInOut)
            );

        Go.to(TransformPuzzleFrame, FINISHED_FADE_TIME, new GoTweenConfig()
            .scale(scale, false)
            .localPosition(new Vector3(position.x, position.y, TransformPuzzleFrame.localPosition.z), false)
            .setEaseType(GoEaseType.SineInOut)
            );

        // Shadows and the black backing are hidden and the preview shown, so the fading pieces
        // reveal the full picture underneath.
        TransformPiecesShadow.gameObject.SetActive(false);
        TransformPuzzlePreview.gameObject.SetActive(true);
        TransformPuzzlePreviewBlack.gameObject.SetActive(false);

        // Each piece fades to Globals.COLOR_INVISIBLE over FINISHED_FADE_TIME with a quadratic
        // ease-in.
        for (int i = 0; i < puzzleWidth; i++)
        {
            for (int j = 0; j < puzzleHeight; j++)
            {
                ArrayPieces[i, j].TweenFade = new TweenSequence(ArrayPieces[i, j].SpritePiece, ArrayPieces[i, j].TweenCompletedFade);
                ArrayPieces[i, j].TweenFade.Add(FINISHED_FADE_TIME, new GoTweenConfig().colorProp("color", Globals.COLOR_INVISIBLE, false).setEaseType(GoEaseType.QuadIn));
                ArrayPieces[i, j].TweenFade.Play();
            }
        }

        if (NorvitiaNetwork.Instance != null)
        {
            NorvitiaNetwork.Instance.AskRate(showRate);
        }
        KxGameSocial.Instance.ReportScore();

        if (!isTutorial && CurrentPackDataItem.Parent != null)
        {
            // puzzleInt is the group's base-36 code times 10000 plus the item's index in its
            // group, or the number after the group-id prefix when the item is not found there; any
            // exception leaves -1.
            int puzzleInt = -1;
            try
            {
                PackDataGroup pdGroup = CurrentPackDataItem.Parent as PackDataGroup;
                int itemIndex = -1;
                if (pdGroup != null)
                {
                    itemIndex = pdGroup.ListChildren.IndexOf(CurrentPackDataItem);
                    if (itemIndex == -1)
                    {
                        itemIndex = Globals.TryParseInt(CurrentPackDataItem.ID.Replace(pdGroup.ID + "-", string.Empty), 0);
                    }
                    puzzleInt = ((int)Intworks.BigInt.Base36.Decode(pdGroup.CodeID) * 10000) + itemIndex;
                }
            }
            catch (Exception)
            {
            }

            // Time is bucketed up to the next 30-second mark: 95 s reports 120 and 60 s reports
            // 90.
            SceneMain.Instance.UnityAnalyticsLogEventWithParameters("Completed Puzzle 2", new Dictionary<string, object>
            {
                { "PuzzleInt", puzzleInt }
              , { "Time", ((int)PuzzleTime / 30 * 30) + 30 }
              , { "Size", "Size " + puzzleWidth.ToString() }
              , { "PieceSet", "Set " + Globals.TheOptions.PieceSet.ToString() }
              , { "Rotation", this.rotationEnabled.ToString() }
            });
        }

        Globals.TheSavegame.Save(true);

        // The next puzzle of the group is downloaded ahead of time when there is one with a
        // parent.
        PackDataItem nextItem = GetNextPuzzle();
        if (nextItem != null && nextItem.Parent != null)
        {
            SceneMain.Instance.TheAutoDownloadManager.DownloadSingleItem(nextItem);
        }
        
        // The tutorial pack is not kept as the current item once finished.
        if (CurrentPackDataItem == SceneMain.Instance.ThePacksBehaviour.TutorialPackDataItem)
        {
            SceneMain.Instance.ThePacksBehaviour.CurrentPackDataGroup = null;
            SceneMain.Instance.ThePacksBehaviour.CurrentPackDataItem = null;
            CurrentPackDataGroup = null;
            CurrentPackDataItem = null;
        }
    }

    public PackDataItem GetNextPuzzle()
    {
        // Returns the item after the current one in its group, or null when there is no group or
        // item, the item is not in the group, it is the last child, or the next child is not a
        // PackDataItem.
        if (SceneMain.Instance.ThePuzzle.CurrentPackDataGroup == null)
        {
            return null;
        }
        if (SceneMain.Instance.ThePuzzle.CurrentPackDataItem == null)
        {
            return null;
        }

        List<PackDataBase> list = SceneMain.Instance.ThePuzzle.CurrentPackDataGroup.ListChildren;
        int myIndex = list.IndexOf(SceneMain.Instance.ThePuzzle.CurrentPackDataItem);
        if (myIndex == -1 || myIndex == list.Count - 1)
        {
            return null;
        }
        else
        {
            return list[myIndex + 1] as PackDataItem;
        }
    }

    private void CompletedFinishedFade(AbstractGoTween tween)
    {
        TweenFinishedFade = null;
    }

    private float GetDistanceConnection()
    {
        // Snap tolerance in board units, widened for small grids: factor 5 / width, never below 1,
        // times DISTANCE_CONNECTION. A width of 3 gives about 36.7; 5 or more gives 22.
        var factor = 5f / this.puzzleWidth;
        if (factor < 1f)
            factor = 1f;

        return factor * DISTANCE_CONNECTION;
    }
    /// <summary>
    /// Checks to see if this puzzle matches with any adjacent puzzle pieces.
    /// Also check if all puzzle pieces available are connected, if so, then it means its game over, user won game.
    /// </summary>
    /// <param name="puzzlePiece"></param>
    private void CheckPieceConnected(PuzzlePiece puzzlePiece)
    {
        if (puzzlePiece == null)
        {
            return;
        }

        // Called when a drag ends and after rotations. If the dropped piece has rotation 0 and
        // lies within the tolerance of its home spot, its whole group locks; otherwise every group
        // member is compared with its four grid neighbours and matching neighbours' groups are
        // merged in.
        bool performedAnyConnection = false;

        List<PuzzlePiece> pieces = null;

        // FindConnectionsItem returns a new empty item when the piece is in none, so ci is never
        // null.
        ConnectionsItem ci = FindConnectionsItem(puzzlePiece);
        Vector3 comparePositions = puzzlePiece.trans.localPosition.GetVector3CustomZ(0) - puzzlePiece.OriginalPosition.GetVector3CustomZ(0);

        // Example on a 6x6 grid, tolerance 22: a piece 15 units right and 10 down of its home spot
        // locks; one 25 units off on either axis does not.
        if (puzzlePiece.Rotation == 0 && 
            Mathf.Abs(comparePositions.x) <= GetDistanceConnection() &&
            Mathf.Abs(comparePositions.y) <= GetDistanceConnection())
        {
            performedAnyConnection = true;

            // The group's item is removed and each piece gets its own single item again below, so
            // locked pieces no longer move with anything.
            DeleteConnectionsItem(ci);

            pieces = ci.ListPieces;
            // Sorting by name, the grid label 'xx' 'yy', fixes the order in which the z steps are
            // handed out.
            pieces.Sort((x, y) => x.name.CompareTo(y.name));
            for (int i = 0; i < pieces.Count; i++)
            {
                PuzzlePiece p = pieces[i];
                if (p != null)
                {
                    // A pending rotation on a piece about to lock is dropped so it does not keep
                    // turning.
                    RotationItem tRotationItem = FindRotationItem(p);
                    if (tRotationItem != null)
                    {
                        ListRotation.Remove(tRotationItem);
                    }

                    p.IsLocked = true;
                    p.Rotation = 0;

                    p.trans.localEulerAngles = Vector3.zero;
                    // Snap to the grid spot at the locked depth and take the next z step.
                    p.trans.localPosition = new Vector3(p.OriginalPosition.x, p.OriginalPosition.y, Z_LOCK + this.startZ);
                    this.startZ -= ADJUST_Z;
                    ResetTweenMatch(p);

                    if (p.IsEdgePiece)
                    {
                        ListNonConnectedEdgePieces.Remove(p);
                    }

                    //Make shadow pieces invisible on lock.
                    if (p.TransformPieceShadow != null)
                    {
                        p.TransformPieceShadow.gameObject.SetActive(false);
                    }

                    CreateConnectionsItem(p);
                }
            }

            //Check if any pieces are still visible (not shown),
            //if not, then show all pieces (only if we are showing
            //edge pieces only).
            if (ListNonConnectedEdgePieces.Count == 0 && showingEdgePieces)
            {
                ActivateEdgePieces();
            }
        }
        else
        {
            // pieces is the group's live list, so pieces merged in during this loop are themselves
            // checked against their neighbours before it ends.
            pieces = ci.ListPieces;
            for (int i = 0; i < pieces.Count; i++)
            {
                PuzzlePiece p = pieces[i];                
                if (p != null)
                {
                    ConnectionsItem ciTo = FindConnectionsItem(p);
                    if (CheckPieceConnectedCode(ciTo, p, p.ArrayX - 1, p.ArrayY))
                    {
                        performedAnyConnection = true;
                    }
                    if (CheckPieceConnectedCode(ciTo, p, p.ArrayX + 1, p.ArrayY))
                    {
                        performedAnyConnection = true;
                    }
                    if (CheckPieceConnectedCode(ciTo, p, p.ArrayX, p.ArrayY - 1))
                    {
                        performedAnyConnection = true;
                    }
                    if (CheckPieceConnectedCode(ciTo, p, p.ArrayX, p.ArrayY + 1))
                    {
                        performedAnyConnection = true;
                    }
                }
            }            

            // After any merge, running pulses are stopped and every member is re-placed relative
            // to the last piece in the list, so joined pieces line up exactly.
            if (performedAnyConnection)
            {   
                for (int i = 0; i < pieces.Count; i++)
                {
                    PuzzlePiece p = pieces[i];                    
                    ResetTweenMatch(p);
                }

                MovePiecesIntoPlace(pieces[pieces.Count - 1], pieces);

                // When this group now holds every edge piece while only edges are shown, the view
                // is switched back to all pieces.
                ConnectionsItem ciCheck = FindConnectionsItem(puzzlePiece);
                if (ciCheck.NumberOfEdgePieces == CalculateNumberOfEdgePieces() && showingEdgePieces)
                {
                    ActivateEdgePieces();
                }
            }
        }

        if (performedAnyConnection)
        {
            if (SceneMain.Instance.TheTutorial.IsActive)
            {
                SceneMain.Instance.TheTutorial.FinishedTutorialPuzzle();
            }

            // After a lock this is the removed item's list, which still holds every piece just
            // locked; the game ends when it holds all pieces or no piece is left unlocked.
            pieces = ci.ListPieces;
            if (pieces.Count == puzzleWidth * puzzleHeight)
            {
                FinishedPuzzle();
            }
            else
            {
                if (NumPiecesNotLocked() == 0)
                {
                    FinishedPuzzle();
                }
            }

            // Progress counts either locked pieces or this group's size, whichever is larger.
            CalculateProgress(pieces.Count);

            if (PuzzleState == PUZZLE_STATE.PLAYING)
            {
                CheckNotFindingPieces();
            }
            CacheFullscreenAd(pieces.Count);

            // Each member pulses to 1.03 times its scale and back, PIECE_SCALE_TIME per leg.
            if (PuzzleState != PUZZLE_STATE.COMPLETED)
            {
                //Tween Match.
                for (int i = 0; i < pieces.Count; i++)
                {
                    TweenSequence matchT = new TweenSequence(pieces[i].trans, pieces[i].TweenCompletedMatch);
                    matchT.Add(PIECE_SCALE_TIME, new GoTweenConfig()
                        .scale(pieces[i].trans.localScale * 1.03f, false)
                        .setEaseType(GoEaseType.SineInOut)
                        );
                    matchT.Add(PIECE_SCALE_TIME, new GoTweenConfig()
                        .scale(pieces[i].trans.localScale, false)
                        .setEaseType(GoEaseType.SineInOut)
                        );
                    matchT.Play();
                    pieces[i].TweenMatch = matchT;
                }
            }
            
            placedSound = !placedSound;
            SceneMain.Instance.PlaySoundClip((placedSound) ? 
                SceneMain.Instance.TheSoundCore.SoundPlacedPiece :
                SceneMain.Instance.TheSoundCore.SoundPlacedPiece2
                );

            // May write the save store if progress reached a new tens bucket.
            AutoSavePuzzle();
        }
    }

    private int CalculateNumberOfEdgePieces()
    {
        // Pieces on the border of a width by height grid, corners counted once: 6x6 gives 20.
        return (puzzleWidth * 2) + (puzzleHeight * 2) - 4;
    }

    private ConnectionsItem FindConnectionsItem(PuzzlePiece pp)
    {
        // Linear search over all groups; when the piece is in none, a new item is returned that is
        // not added to the list, so callers get an empty, unregistered group.
        for (int i = 0; i < ListConnectionsItem.Count; i++)
        {
            ConnectionsItem ci = ListConnectionsItem[i];
            for (int j = 0; j < ci.ListPieces.Count; j++)
            {
                if (ci.ListPieces[j] == pp)
                {
                    return ci;
                }
            }
        }
        return new ConnectionsItem();
    }

    private void AddToConnectionsItem(ConnectionsItem ci, PuzzlePiece pp)
    {
        // Adds a piece once and counts edge pieces, so CheckPieceConnected can compare a group
        // with the total edge count; null arguments and duplicates are ignored.
        if (pp == null)
        {
            return;
        }

        if (ci == null)
        {
            return;
        }

        if (!ci.ListPieces.Contains(pp))
        {
            ci.ListPieces.Add(pp);

            if (pp.IsEdgePiece)
            {
                ci.NumberOfEdgePieces++;
            }
        }
    }

    private void CreateConnectionsItem(PuzzlePiece pp)
    {
        if (pp == null)
        {
            return;
        }
        // Registers a new group holding just this piece.
        ConnectionsItem ci = new ConnectionsItem();
        AddToConnectionsItem(ci, pp);
        ListConnectionsItem.Add(ci);
    }

    private void MergeConnectionItems(ConnectionsItem from, ConnectionsItem to)
    {
        // Moves every piece of 'from' into 'to', skipping duplicates, then unregisters 'from';
        // nothing happens when either is null.
        if (from == null)
        {
            return;
        }
        if (to == null)
        {
            return;
        }
        for (int i = 0; i < from.ListPieces.Count; i++)
        {
            AddToConnectionsItem(to, from.ListPieces[i]);
        }

        DeleteConnectionsItem(from);
    }

    private void DeleteConnectionsItem(ConnectionsItem ci)
    {
        ListConnectionsItem.Remove(ci);
    }

    public void AutoSavePuzzle()
    {              
        // Saves whenever progress enters a new tens bucket below 100. Example: progress 37 gives
        // bucket 30; if the last save was at 20 it saves and records 30. At 100 nothing is written
        // here; FinishedPuzzle saves separately.
        int nextProgress = ((progress / 10) * 10);
        if (nextProgress != lastAutoSaveProgress && nextProgress != 100)
        {
            lastAutoSaveProgress = nextProgress;
            Globals.TheSavegame.Save(false);
            PlayerPrefs.Save();
        }
    }

    private void CheckNotFindingPieces()
    {
        // On grids of 64 or more pieces with at most 3 unlocked, the movement flag is cleared and
        // a check runs 20 seconds later.
        if ((puzzleWidth * puzzleHeight >= 64))
        {
            if (NumPiecesNotLocked() <= 3 && PuzzleState == PUZZLE_STATE.PLAYING)
            {
                hasMovedSinceLastCheck = false;
                Invoke("InvokeCheckNotFindingPieces", 20f);
            }
        }
    }

    private void InvokeCheckNotFindingPieces()
    {
        // Scatters the remaining pieces if nothing was grabbed or scattered during the wait and
        // the game is still on; exceptions from the scatter are caught and ignored.
        if (!hasMovedSinceLastCheck && PuzzleState == PUZZLE_STATE.PLAYING)
        {
            try
            {
                ScatterPieces();
            }
            catch (Exception)
            {
            }
        }
    }

    private void CalculateProgress(int numDragConnectedPieces)
    {        
        // Example on 36 pieces with 9 locked and a dropped group of 12: progress1 is 25, progress2
        // is 33, so progress is 33.
        int progress1 = (int)(((puzzleWidth * puzzleHeight) - NumPiecesNotLocked()) / (float)(puzzleWidth * puzzleHeight) * 100);
        int progress2 = (int)(numDragConnectedPieces / (float)(puzzleWidth * puzzleHeight) * 100);

        progress = Mathf.Max(progress1, progress2);
    }

    private void CacheFullscreenAd(int numDragConnectedPieces)
    {
        // Prepares the finished-level ad near the end (the dropped group holds half the pieces, or
        // 8 or fewer are unlocked), only when online options enable it with an interval of at
        // least 3 and the player's completed count is at least 8, at least the interval and a
        // multiple of it. Example: interval 4 with 12 completed qualifies; 10 does not.
        if (numDragConnectedPieces >= (puzzleWidth * puzzleHeight) / 2 || NumPiecesNotLocked() <= 8)
        {
            if (OnlineOptions.showad4 == 1 && OnlineOptions.numlevelsad4 >= 3)
            {
                //Need to make sure they've already completed some levels.
                if (Globals.TheGoalManager.NumCompletedPuzzles >= 8 &&
                    Globals.TheGoalManager.NumCompletedPuzzles >= OnlineOptions.numlevelsad4 &&
                    (Globals.TheGoalManager.NumCompletedPuzzles % OnlineOptions.numlevelsad4 == 0))
                {
                    Globals.TheAdSystem.PrepareFinishedLevelAd();
                }
            }
        }
    }

    private int NumPiecesNotLocked()
    {
        // Counts pieces not yet locked; every cell must hold a piece.
        int count = 0;

        for (int i = 0; i < puzzleWidth; i++)
        {
            for (int j = 0; j < puzzleHeight; j++)
            {
                if (!ArrayPieces[i, j].IsLocked)
                {
                    count++;
                }
            }
        }

        return count;
    }

    private bool CheckPieceConnectedCode(ConnectionsItem ciTo, PuzzlePiece puzzlePiece, int arrayX, int arrayY)
    {
        // Tests one grid neighbour; coordinates outside the grid return false.
        if (arrayX < 0 || arrayX >= puzzleWidth)
        {
            return false;
        }

        if (arrayY < 0 || arrayY >= puzzleHeight)
        {
            return false;
        }

        PuzzlePiece fromPiece = ArrayPieces[arrayX, arrayY];
        // Neighbours that are missing, locked, hidden, turned differently or already in the group
        // are not joined.
        if (fromPiece != null &&
            !fromPiece.IsLocked &&
            puzzlePiece.Rotation == fromPiece.Rotation &&
            fromPiece.gameObject.activeSelf &&
            !ciTo.ListPieces.Contains(fromPiece)
           )
        {
            // The actual offset between the pieces is compared with their home offset turned by
            // the piece's rotation. Example: home offset (100, 0), now (105, -8): the difference
            // (5, -8) is within 22, so the neighbour's group merges into ciTo.
            Vector3 comparePositions = puzzlePiece.trans.localPosition.GetVector3CustomZ(0) - fromPiece.trans.localPosition.GetVector3CustomZ(0);
            Vector3 originalPositions = puzzlePiece.OriginalPosition.GetVector3CustomZ(0) - fromPiece.OriginalPosition.GetVector3CustomZ(0);
            originalPositions = puzzlePiece.GetConnectionVector3(originalPositions);

            Vector3 calculatePosition = comparePositions - originalPositions;
            if (Mathf.Abs(calculatePosition.x) <= GetDistanceConnection() &&
                Mathf.Abs(calculatePosition.y) <= GetDistanceConnection())
            {
                ConnectionsItem ciFrom = FindConnectionsItem(fromPiece);
                MergeConnectionItems(ciFrom, ciTo);

                ResetTweenMatch(puzzlePiece);
                ResetTweenMatch(fromPiece);

                return true;
            }
        }
        return false;
    }

    private void ResetTweenMatch(PuzzlePiece pp)
    {
        // Finishes a running match pulse and restores scale 1, so a later pulse starts from the
        // normal size.
        if (pp == null)
        {
            return;
        }
        if (pp.TweenMatch != null)
        {
            pp.TweenMatch.Complete();
            pp.TweenMatch = null;
            pp.trans.localScale = Vector3.one;
        }
    }

    private void MovePiecesIntoPlace(PuzzlePiece checkPiece, List<PuzzlePiece> ListPieces)
    {
        // Each piece is placed at checkPiece's current position plus their home offset turned by
        // checkPiece's rotation, keeping its own z; checkPiece gets a zero offset and stays put.
        for (int i = 0; i < ListPieces.Count; i++)
        {
            PuzzlePiece pp = ListPieces[i];
            Vector3 pos = pp.OriginalPosition - checkPiece.OriginalPosition;
            pos = checkPiece.GetConnectionVector3(pos);
            pp.trans.localPosition = new Vector3(
                checkPiece.trans.localPosition.x + pos.x,
                checkPiece.trans.localPosition.y + pos.y, 
                pp.trans.localPosition.z);
        }
    }

    private bool DidHitGuiCollider(Vector3 position, bool excludeGameGui)
    {
        // Casts a ray along +z on the GUI layer only. With excludeGameGui, hits on the two menu
        // buttons count as no hit, so a drag starting over them still reaches pieces or pans the
        // board.
        RaycastHit hit;
        //Layer 8 is the GUI layer.
        if (Physics.Raycast(position, Vector3.forward, out hit, Mathf.Infinity, (1 << Globals.UNITY_LAYER_GUI)))
        {
            if (excludeGameGui)
            {
                //button menu?
                if (hit.collider.name == SceneMain.Instance.GoButtonMenu.name || hit.collider.name == SceneMain.Instance.GoButtonPuzzleMenu.name)
                {
                    return false;
                }
            }
            return true;
        }
        return false;
    }
    private PuzzlePiece GetBestPieceHitCollider(ref RaycastHit[] hits)
    {
        // Hits are sorted by local z ascending and the first free object tagged 'Piece' is
        // returned, i.e. the front-most one; null when none qualifies.
        List<RaycastHit> hitList = new List<RaycastHit>(hits);
        hitList.Sort((x, y) => x.transform.localPosition.z.CompareTo(y.transform.localPosition.z));

        foreach (RaycastHit hit in hitList)
        {
            if (hit.collider.tag == "Piece")
            {
                PuzzlePiece pp = hit.collider.gameObject.GetComponent<PuzzlePiece>();
                if (pp != null && !pp.IsLocked)
                {
                    return pp;
                }
            }
        }
        return null;
    }
    private bool CheckDragPieceHitColliders(int fingerId, Vector3 position)
    {
        // Starts a drag on the front-most free, non-rotating piece; returns false on a GUI hit or
        // no piece, which makes Drag pan the board instead.
        if (DidHitGuiCollider(position, true))
        {
            return false;
        }

        RaycastHit[] hits = Physics.RaycastAll(position, Vector3.forward);
        if (hits != null && hits.Length != 0)
        {
            PuzzlePiece pp = GetBestPieceHitCollider(ref hits);
            if (pp != null && !pp.IsRotating && !pp.IsLocked)
            {
                //Connected pieces need to be on top as well.
                ConnectionsItem ci = FindConnectionsItem(pp);
                List<PuzzlePiece> pieces = ci.ListPieces;
                pieces.Sort((x, y) => x.name.CompareTo(y.name));

                //The frontmost of the pieces needs to be the front piece
                //(the last one to click)
                for (int i = 0; i < pieces.Count; i++)
                {
                    PuzzlePiece p = pieces[i];
                    p.trans.SetZ(Z_START + this.startZ);
                    p.DragStartPosition = p.trans.localPosition;
                    this.startZ -= ADJUST_Z;
                }

                PieceDrag pd = new PieceDrag(fingerId, pp, pieces);
                ListDraggingPieces.Add(pd);
                pd.CalculateSize(position, pp.Rotation, MaxZoomOut);

                // From here Save will write this game.
                hasMoved = true;

                return true;
            }
        }

        return false;
    }

    private void CheckTapPieceHitColliders(Vector3 position)
    {
        // Turns the tapped group a quarter turn: every member's Rotation steps 0, 1, 2, 3, 0, and
        // each gets a RotationItem toward its new angle around one shared pivot.
        if (DidHitGuiCollider(position, false))
        {
            return;
        }

        RaycastHit[] hits = Physics.RaycastAll(position, Vector3.forward);
        if (hits != null && hits.Length != 0)
        {
            PuzzlePiece pp = GetBestPieceHitCollider(ref hits);
            if (pp != null && !pp.IsRotating && !pp.IsLocked)
            {
                //If rotation is enabled, handle rotation logic here.
                ConnectionsItem ci = FindConnectionsItem(pp);
                List<PuzzlePiece> pieces = ci.ListPieces;
                // The rotation before the step is read first, since the loop below changes it; the
                // pivot is the group's center measured at that old rotation.
                int rotationValue = pieces[0].Rotation;

                for (int i = 0; i < pieces.Count; i++)
                {
                    PuzzlePiece p = pieces[i];
                    p.Rotation += 1;
                    if (p.Rotation >= 4)
                    {
                        p.Rotation = 0;
                    }
                }

                PieceDrag pd = new PieceDrag(-1, pp, pieces);
                pd.CalculateSize(Vector3.zero, rotationValue, MaxZoomOut);
                Vector3 aroundPoint = TransformPieces.TransformPoint(pd.PieceSize.center * (1f / MaxZoomOut));

                for (int i = 0; i < pieces.Count; i++)
                {
                    PuzzlePiece p = pieces[i];

                    ListRotation.Add(new RotationItem(p.trans, aroundPoint, PIECE_ROTATE_TIME, p.GetRotationValue().z, p, ci));
                    p.IsRotating = true;
                }
            }
        }

        // Closes any open bar panel, as the caller also does.
        if (PuzzleState != PUZZLE_STATE.COMPLETED && SceneMain.Instance.CurrentBarPanel != null)
        {
            SceneMain.Instance.CurrentBarPanel.Activate();
        }
    }

    private PieceDrag FindFingerDragPiece(int fingerID)
    {
        // Returns the drag registered for this finger, or null when it holds nothing.
        for (int i = 0; i < ListDraggingPieces.Count; i++)
        {
            PieceDrag pd = ListDraggingPieces[i];
            if (pd != null)
            {
                if (pd.FingerID == fingerID)
                {
                    return pd;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Show the Puzzle Preview? If option says to show preview and we are not viewing preview
    /// in fullscreen mode via options, then show the preview (with medium alpha).
    /// </summary>
    public void SetPuzzlePreviewState(bool force = false)
    {
        //Done playing game, never show puzzle preview or shadow pieces.
        if (PuzzleState != PUZZLE_STATE.PLAYING && !force)
        {
            // Generation passes force = true because the state is still NONE then.
            return;
        }

        if (fullPreview)
        {
            // Full preview sets the preview itself, so the option applies only when it is off.
            return;
        }
        TransformPuzzlePreview.gameObject.SetActive(Globals.TheOptions.PuzzlePreview);
    }

    /// <summary>
    /// Show pieces Shadows?
    /// </summary>
    public void SetPieceShadowState(bool force = false)
    {
        //Puzzle completed, never show pieces shadow.
        if (PuzzleState != PUZZLE_STATE.PLAYING && !force)
        {
            // Generation passes force = true; once the game is over the shadows are left as they
            // are.
            return;
        }
        TransformPiecesShadow.gameObject.SetActive(Globals.TheOptions.PieceShadow);
    }

    /// <summary>
    /// Change color of the Pause button and actually show/hide the pieces.
    /// </summary>
    private void SetPauseButtonState()
    {
        SceneMain.Instance.ThePuzzleMenuBehaviour.SpriteButtonPause.color = ((paused) ? PuzzleMenuBehaviour.COLOR_ACTIVE : PuzzleMenuBehaviour.COLOR_NOTACTIVE);
        GoPaused.SetActive(paused);
        // Pausing hides the whole pieces root so only the picture behind it shows.
        TransformPieces.gameObject.SetActive(!paused);
    }

    /// <summary>
    /// Change color of the Edges button.
    /// </summary>
    private void SetEdgePiecesButtonState()
    {
        SceneMain.Instance.ThePuzzleMenuBehaviour.SpriteButtonShowEdges.color = ((showingEdgePieces) ? PuzzleMenuBehaviour.COLOR_ACTIVE : PuzzleMenuBehaviour.COLOR_NOTACTIVE);
    }

    /// <summary>
    /// Change color of the Fullscreen preview button and bring the
    /// preview in front of the pieces (or back behind them).
    /// </summary>
    private void SetFullPreviewButtonState()
    {
        SceneMain.Instance.ThePuzzleMenuBehaviour.SpriteButtonFullPreview.color = ((fullPreview) ? PuzzleMenuBehaviour.COLOR_ACTIVE : PuzzleMenuBehaviour.COLOR_NOTACTIVE);
        
        // Pieces start at z -1 and lower z is in front, so -1.6 puts the preview over the pieces
        // and -1.63 the frame over the preview; when off, the preview returns to 0 behind the
        // pieces and the frame to -0.58.
        if (fullPreview)
        {
            //When the fullpreview is being shown make sure that the frame
            //is visible.
            TransformPuzzlePreviewBlack.gameObject.SetActive(false);
            TransformPuzzlePreview.SetZ(-1.6f);
            TransformPuzzlePreview.gameObject.SetActive(true);
            TransformPuzzleFrame.SetZ(-1.63f);
        }
        else
        {
            //Return to standard values.
            TransformPuzzlePreviewBlack.gameObject.SetActive(true);
            TransformPuzzlePreview.SetZ(0f);
            TransformPuzzlePreview.gameObject.SetActive(Globals.TheOptions.PuzzlePreview);
            TransformPuzzleFrame.SetZ(-0.58f);
        }
    }

    private void SetDescriptionState()
    {
        GoDescription.SetActive(showingDescription);
    }

    /// <summary>
    /// Pauses the game, hiding the pieces and showing the image behind them.
    /// </summary>
    public void ActivatePause()
    {
        if (PuzzleState != PUZZLE_STATE.PLAYING)
        {
            return;
        }

        // Turning pause on while full preview is on toggles the preview off. The two methods call
        // each other only when both are on, so the chain stops after one step.
        paused = !paused;
        SetPauseButtonState();

        if (paused && fullPreview)
        {
            ActivateFullPreview();
        }
    }

    /// <summary>
    /// Show a preview of the entire fullscreen puzzle.
    /// </summary>
    public void ActivateFullPreview()
    {
        if (PuzzleState != PUZZLE_STATE.PLAYING)
        {
            return;
        }

        // Turning full preview on while paused unpauses, through the same one-step chain.
        fullPreview = !fullPreview;
        SetFullPreviewButtonState();
        if (paused && fullPreview)
        {
            ActivatePause();
        }
    }

    /// <summary>
    /// Hide all non-locked puzzle pieces. Show only edge pieces.
    /// </summary>
    public void ActivateEdgePieces()
    {
        if (PuzzleState != PUZZLE_STATE.PLAYING)
        {
            return;
        }

        // All pieces are hidden first, then locked pieces and every group holding a free edge
        // piece are shown. If no free edge piece exists, the view switches itself back off and all
        // pieces are shown.
        showingEdgePieces = !showingEdgePieces;
        SetEdgePiecesButtonState();
        ShowHideAllPieces(!showingEdgePieces);
        bool showAllPieces = true;

        if (showingEdgePieces)
        {
            for (int i = 0; i < puzzleWidth; i++)
            {
                for (int j = 0; j < puzzleHeight; j++)
                {
                    if (ArrayPieces[i, j].IsLocked)
                    {
                        ArrayPieces[i, j].gameObject.SetActive(true);
                    }
                    else
                    {
                        if (ArrayPieces[i, j].IsEdgePiece)
                        {
                            showAllPieces = false;
                            ConnectionsItem ci = FindConnectionsItem(ArrayPieces[i, j]);
                            List<PuzzlePiece> ListPieces = ci.ListPieces;
                            for (int k = 0; k < ListPieces.Count; k++)
                            {
                                ListPieces[k].gameObject.SetActive(true);
                            }
                        }
                    }
                }
            }

            if (showAllPieces)
            {
                //Puzzle was solved earlier, or there is only one edge piece unfound (so show all pieces).
                showingEdgePieces = false;
                SetEdgePiecesButtonState();
                ShowHideAllPieces(!showingEdgePieces);
            }
        }

        // Changing the edge view while paused unpauses.
        if (paused)
        {
            ActivatePause();
        }
    }

    public void ShowHideAllPieces(bool state)
    {
        for (int i = 0; i < puzzleWidth; i++)
        {
            for (int j = 0; j < puzzleHeight; j++)
            {
                ArrayPieces[i, j].gameObject.SetActive(state);
            }
        }
    }

    public void SetTimeText()
    {
        // Formats whole seconds as minutes:seconds, 125 giving '02:05'; minutes are not capped, so
        // 6000 gives '100:00'. The shadow label copies the text.
        SceneMain.Instance.TextTime.text = string.Format("{0:00}:{1:00}", LastSetTime / 60, LastSetTime % 60);
        SceneMain.Instance.TextTime.Commit();

        SceneMain.Instance.TextTimeShadow.text = SceneMain.Instance.TextTime.text;
        SceneMain.Instance.TextTimeShadow.Commit();
    }
    public RotationItem FindRotationItem(PuzzlePiece pp)
    {
        // Returns the pending rotation of this piece, or null.
        if (ListRotation == null)
        {
            return null;
        }
        RotationItem tRotationItem = null;
        for (int i = 0; i < ListRotation.Count; i++)
        {
            tRotationItem = ListRotation[i];
            if (tRotationItem != null && tRotationItem.Piece == pp)
            {
                return tRotationItem;
            }
        }
        return null;
    }
    #endregion



    #region Update Functions

    /// <summary>
    /// On update, checks to see if a puzzle piece (or pieces) is rotating
    /// and finishes the rotation (if time would be exceeded).
    /// Also checks for stylus input (for dragging the puzzle pieces and board).
    /// </summary>
    public void Update()
    {
        // Time runs only while playing; stylus input, rotations and auto-zoom are updated in every
        // state.
        switch (PuzzleState)
        {
            case PUZZLE_STATE.PLAYING:
                UpdatePlaying();
                break;
        }

        UpdateStylus();
        UpdateRotation();
        UpdateAutoZoom();
    }

    public void UpdateRotation()
    {
        // Turns every rotation item a step each frame and finishes it when its time runs out or
        // its z angle reaches the target. Finished items are collected and removed after the loop.
        if (ListRotation.Count == 0)
        {
            return;
        }

        List<RotationItem> workDone = new List<RotationItem>();
        List<ConnectionsItem> checkedConnectedPiecesAlready = new List<ConnectionsItem>();

        //Checks to see if any piece rotation needs to finalize rotation state (be done).
        for (int i = 0; i < ListRotation.Count; i++)
        {
            RotationItem tRotationItem = ListRotation[i];
            if (tRotationItem != null)
            {
                tRotationItem.TimeLeft -= Time.deltaTime;

                // Example: an AngleAmount of 90 turns 360 degrees per second, so a quarter turn
                // takes 0.25 s, matching PIECE_ROTATE_TIME.
                float angle = -(tRotationItem.AngleAmount / 90f * 360f * Time.deltaTime);
                tRotationItem.TheTransform.RotateAround(tRotationItem.AroundPoint, tRotationItem.TheTransform.forward, angle);
                if (tRotationItem.TimeLeft <= 0 || tRotationItem.TheTransform.localEulerAngles.z <= tRotationItem.TargetAngle)
                {
                    // Rotate about the pivot by the remaining difference, so the position follows
                    // the pivot, then set the exact target angle.
                    tRotationItem.TheTransform.RotateAround(tRotationItem.AroundPoint, tRotationItem.TheTransform.forward, tRotationItem.TargetAngle - tRotationItem.TheTransform.localEulerAngles.z);
                    tRotationItem.TheTransform.localEulerAngles = new Vector3(0f, 0f, tRotationItem.TargetAngle);
                    tRotationItem.Piece.IsRotating = false;
                    workDone.Add(tRotationItem);

                    //On first time rotating, automatically check
                    //if pieces are connected together.
                    if (this.firstTimeRotation && tRotationItem.ConnectionsItem != null &&
                        !checkedConnectedPiecesAlready.Contains(tRotationItem.ConnectionsItem) &&
                        tRotationItem.ConnectionsItem.ListPieces.Count < 20)
                    {
                        CheckPieceConnected(tRotationItem.Piece);
                        checkedConnectedPiecesAlready.Add(tRotationItem.ConnectionsItem);
                    }
                }
            }
        }
        for (int i = 0; i < workDone.Count; i++)
        {
            // Free pieces' groups are re-aligned to the finished piece, so frame-by-frame rotation
            // leaves no drift between members.
            if (this.firstTimeRotation && !workDone[i].Piece.IsLocked)
            {
                ConnectionsItem ci = FindConnectionsItem(workDone[i].Piece);
                List<PuzzlePiece> ListPieces = ci.ListPieces;
                MovePiecesIntoPlace(workDone[i].Piece, ListPieces);
            }

            ListRotation.Remove(workDone[i]);
        }

        //When we are all done, allow it again.
        if (ListRotation.Count == 0)
        {
            // Set once all pending rotations have finished.
            this.firstTimeRotation = true;
        }

        checkedConnectedPiecesAlready.Clear();
        workDone.Clear();
    }

    public void UpdateAutoZoom()
    {
        // Shrinks the board by Time.deltaTime * AUTO_ZOOM through ZoomBoard, which is 4 scale
        // units per second on PC or 1 elsewhere, until the clamp lands on the target; the exact
        // equality holds because Mathf.Clamp returns the bound itself.
        if (this.IsAutoZoom)
        {
            ZoomBoard(-(Time.deltaTime * Puzzle.AUTO_ZOOM));

            if (this.trans.localScale.x == this.AutoZoomTarget)
            {
                this.IsAutoZoom = false;
                this.IsZooming = false;
            }
        }
    }

    /// <summary>
    /// Advances the puzzle time while playing.
    /// </summary>
    public void UpdatePlaying()
    {
        //Timespan
        if (this.StartedTime && !IsShowingMainPanel() && !paused)
        {
            // The clock counts only after the first piece move and stops while paused or under a
            // main panel.
            PuzzleTime += Time.deltaTime;

            if ((int)PuzzleTime != LastSetTime)
            {
                LastSetTime = (int)PuzzleTime;
                SetTimeText();
            }
        }
    }

    /// <summary>
    /// If the mouse is down without any touches, it is treated
    /// like a single finger dragging (and tapping) on the touch screen.
    /// </summary>
    public void UpdateStylus()
    {
        // Mouse input counts only when there are no touches; finger id 100 keeps it apart from
        // real fingers. The first frame with the button down sends Started, later frames
        // InProgress with the mouse delta.
        if (Input.touchCount == 0 && Input.GetMouseButton(0))
        {
            if (this.isTouchDown)
            {
                Drag(Input.mousePosition, Input.mousePosition - previousTouchPos, 100, GestureRecognitionState.InProgress);
                previousTouchPos = Input.mousePosition;
            }
            else
            {
                this.isTouchDown = true;

                this.previousTouchPos = Input.mousePosition;
                this.startTouchPos = this.previousTouchPos;

                Drag(Input.mousePosition, Input.mousePosition - previousTouchPos, 100, GestureRecognitionState.Started);
            }
        }
        else
        {
            // On release an Ended drag is sent, then the larger axis of the total movement,
            // converted from pixels by FingerGestures, decides whether it was a tap.
            if (this.isTouchDown)
            {
                //Behavior similar to finish dragging.
                Drag(Input.mousePosition, Input.mousePosition - previousTouchPos, 100, GestureRecognitionState.Ended);

                Vector2 deltaMove = startTouchPos - Input.mousePosition;

                //Convert biggest value in delta move to centimeters
                float distance = Mathf.Max(Mathf.Abs(deltaMove.x), Mathf.Abs(deltaMove.y));
                distance = FingerGestures.Convert(distance, DistanceUnit.Pixels, DistanceUnit.Centimeters);

                //Real tap function. Less than 0.2 cm and then its a real tap (user didnt move finger over this amount).
                if(distance < 0.2f)
                {
                    Tap(Input.mousePosition);
                }
            }
            this.isTouchDown = false;
        }
    }
    #endregion



    #region Mesh Generation Functions

    public static void CalculateUvsPosition(ref Vector2[] uvs, ref int minX, ref int maxX, ref int minY, ref int maxY,
                                            int textureWidth, int textureHeight)
    {
        //Find the texture sizing.
        float max_y = -1, min_y = -1, max_x = -1, min_x = -1;

        minY = -1;
        maxY = -1;
        minX = -1;
        maxX = -1;
        for (int i = 0; i < uvs.Length; i++)
        {
            if (uvs[i].x < min_x || min_x == -1)
            {
                min_x = uvs[i].x;
            }
            if (uvs[i].x > max_x || max_x == -1)
            {
                max_x = uvs[i].x;
            }
            if (uvs[i].y < min_y || min_y == -1)
            {
                min_y = uvs[i].y;
            }
            if (uvs[i].y > max_y || max_y == -1)
            {
                max_y = uvs[i].y;
            }
        }

        minX = (int)(min_x * textureWidth);
        maxX = (int)(max_x * textureWidth);
        minY = (int)(min_y * textureHeight);
        maxY = (int)(max_y * textureHeight);
    }

    /// <summary>
    /// Does all the puzzle generation, primary function of the game.
    /// This coroutine generates the puzzle for the first time.
    /// It's based on the difficulty (number of pieces).
    /// The sides of each piece (arm or hole) are randomized unless a saved game is loaded.
    /// </summary>
    /// <returns></returns>
    private IEnumerator ThreadGeneratePuzzle()
    {
        // Runs in phases split by end-of-frame waits: layout and sides, painting the piece atlas,
        // optional shadows, then reveal and scatter. A failure in either try block ends the
        // coroutine through HandleGenerateException.
        isGenerating = true;

        PieceSprite partFrame = null;
        PieceSprite partBottomArm = null;
        PieceSprite partBottomHole = null;
        PieceSprite partBottomWall = null;
        PieceSprite partTopArm = null;
        PieceSprite partTopHole = null;
        PieceSprite partTopWall = null;
        PieceSprite partLeftArm = null;
        PieceSprite partLeftHole = null;
        PieceSprite partLeftWall = null;
        PieceSprite partRightArm = null;
        PieceSprite partRightHole = null;
        PieceSprite partRightWall = null;
        PieceSprite partMaskFrame = null;
        PieceSprite partMaskBottomArm = null;
        PieceSprite partMaskBottomHole = null;
        PieceSprite partMaskBottomWall = null;
        PieceSprite partMaskTopArm = null;
        PieceSprite partMaskTopHole = null;
        PieceSprite partMaskTopWall = null;
        PieceSprite partMaskLeftArm = null;
        PieceSprite partMaskLeftHole = null;
        PieceSprite partMaskLeftWall = null;
        PieceSprite partMaskRightArm = null;
        PieceSprite partMaskRightHole = null;
        PieceSprite partMaskRightWall = null;
        Vector3 startPos = Vector3.zero;
        tk2dSpriteCollectionData scData = null;
        bool isLoading = false;

        Globals.Log("Start Generate Puzzle");
        try
        {
            MaterialPuzzlePreview.mainTexture = TexturePuzzle;
            TransformPuzzlePreviewBlack.gameObject.SetActive(true);
            // Forced, because the state is still NONE during generation.
            SetPuzzlePreviewState(true);
            SetPieceShadowState(true);

            // Each overlay and mask part is wrapped in a PieceSprite with its pixel bounds in the
            // parts texture computed, one per side and shape plus the frame.
            scData = ScDataParts.inst;
            int partsWidth = TextureParts.width;
            int partsHeight = TextureParts.height;

            //Overlay parts.
            partFrame = new PieceSprite(scData.GetSpriteDefinition("overlay-frame"), partsWidth, partsHeight);
            partFrame.CalculatePosition();
            partLeftWall = new PieceSprite(scData.GetSpriteDefinition("overlay-left-wall"), partsWidth, partsHeight);
            partLeftWall.CalculatePosition();
            partLeftHole = new PieceSprite(scData.GetSpriteDefinition("overlay-left-hole"), partsWidth, partsHeight);
            partLeftHole.CalculatePosition();
            partLeftArm = new PieceSprite(scData.GetSpriteDefinition("overlay-left-arm"), partsWidth, partsHeight);
            partLeftArm.CalculatePosition();
            partTopWall = new PieceSprite(scData.GetSpriteDefinition("overlay-top-wall"), partsWidth, partsHeight);
            partTopWall.CalculatePosition();
            partTopHole = new PieceSprite(scData.GetSpriteDefinition("overlay-top-hole"), partsWidth, partsHeight);
            partTopHole.CalculatePosition();
            partTopArm = new PieceSprite(scData.GetSpriteDefinition("overlay-top-arm"), partsWidth, partsHeight);
            partTopArm.CalculatePosition();
            partRightWall = new PieceSprite(scData.GetSpriteDefinition("overlay-right-wall"), partsWidth, partsHeight);
            partRightWall.CalculatePosition();
            partRightHole = new PieceSprite(scData.GetSpriteDefinition("overlay-right-hole"), partsWidth, partsHeight);
            partRightHole.CalculatePosition();
            partRightArm = new PieceSprite(scData.GetSpriteDefinition("overlay-right-arm"), partsWidth, partsHeight);
            partRightArm.CalculatePosition();
            partBottomWall = new PieceSprite(scData.GetSpriteDefinition("overlay-bottom-wall"), partsWidth, partsHeight);
            partBottomWall.CalculatePosition();
            partBottomHole = new PieceSprite(scData.GetSpriteDefinition("overlay-bottom-hole"), partsWidth, partsHeight);
            partBottomHole.CalculatePosition();
            partBottomArm = new PieceSprite(scData.GetSpriteDefinition("overlay-bottom-arm"), partsWidth, partsHeight);
            partBottomArm.CalculatePosition();

            //Mask parts.
            partMaskFrame = new PieceSprite(scData.GetSpriteDefinition("mask-frame"), partsWidth, partsHeight);
            partMaskFrame.CalculatePosition();
            partMaskLeftWall = new PieceSprite(scData.GetSpriteDefinition("mask-left-wall"), partsWidth, partsHeight);
            partMaskLeftWall.CalculatePosition();
            partMaskLeftHole = new PieceSprite(scData.GetSpriteDefinition("mask-left-hole"), partsWidth, partsHeight);
            partMaskLeftHole.CalculatePosition();
            partMaskLeftArm = new PieceSprite(scData.GetSpriteDefinition("mask-left-arm"), partsWidth, partsHeight);
            partMaskLeftArm.CalculatePosition();
            partMaskTopWall = new PieceSprite(scData.GetSpriteDefinition("mask-top-wall"), partsWidth, partsHeight);
            partMaskTopWall.CalculatePosition();
            partMaskTopHole = new PieceSprite(scData.GetSpriteDefinition("mask-top-hole"), partsWidth, partsHeight);
            partMaskTopHole.CalculatePosition();
            partMaskTopArm = new PieceSprite(scData.GetSpriteDefinition("mask-top-arm"), partsWidth, partsHeight);
            partMaskTopArm.CalculatePosition();
            partMaskRightWall = new PieceSprite(scData.GetSpriteDefinition("mask-right-wall"), partsWidth, partsHeight);
            partMaskRightWall.CalculatePosition();
            partMaskRightHole = new PieceSprite(scData.GetSpriteDefinition("mask-right-hole"), partsWidth, partsHeight);
            partMaskRightHole.CalculatePosition();
            partMaskRightArm = new PieceSprite(scData.GetSpriteDefinition("mask-right-arm"), partsWidth, partsHeight);
            partMaskRightArm.CalculatePosition();
            partMaskBottomWall = new PieceSprite(scData.GetSpriteDefinition("mask-bottom-wall"), partsWidth, partsHeight);
            partMaskBottomWall.CalculatePosition();
            partMaskBottomHole = new PieceSprite(scData.GetSpriteDefinition("mask-bottom-hole"), partsWidth, partsHeight);
            partMaskBottomHole.CalculatePosition();
            partMaskBottomArm = new PieceSprite(scData.GetSpriteDefinition("mask-bottom-arm"), partsWidth, partsHeight);
            partMaskBottomArm.CalculatePosition();

            // startPos is the top-left grid cell in the 600-unit board space, shifted by the frame
            // part's offset.
            startPos = new Vector3(-(300f + partFrame.sd.positions[2].x), 300f - partFrame.sd.positions[2].y, 0f);

            //Size the puzzle to the screen.
            float puzzleScale = 1f;
            // The board is laid out in 600 units and scaled by puzzleTotalSize / 600. Example: a
            // 768-high phone screen gives 720 and scale 1.2; a 768-high tablet gives 600 and scale
            // 1.
            this.puzzleTotalSize = SceneMain.Instance.tk2dCameraGame.ScreenExtents.height * 0.9375f;
            if (Globals.IsTablet())
            {
                this.puzzleTotalSize = SceneMain.Instance.tk2dCameraGame.ScreenExtents.height * 0.78125f;
            }
            puzzleScale = puzzleTotalSize / 600f;
            trans.localScale = new Vector3(puzzleScale, puzzleScale, puzzleScale);
            // The frame is sized in scaled units and then divided back by the scale, since it
            // lives under the scaled board: at scale 1.2, 632 becomes 758, then 631 after
            // truncation.
            SpritePuzzleFrame.dimensions = new Vector2((int)(632f * puzzleScale), (int)(632f * puzzleScale));

            float backgroundScale = 1f / puzzleScale;
            TransformBackground.localScale = new Vector3(backgroundScale, backgroundScale, backgroundScale);
            // Full zoom-out is the fitted scale.
            MaxZoomOut = puzzleScale;

            SpritePuzzleFrame.dimensions = new Vector2((int)(SpritePuzzleFrame.dimensions.x * backgroundScale), (int)(SpritePuzzleFrame.dimensions.y * backgroundScale));
            SpritePuzzleFrame.gameObject.SetActive(true);

            //Spawn the pieces.
            PathologicalGames.SpawnPool pool = PathologicalGames.PoolManager.Pools["PoolMain"];
            // One pooled piece per cell, hidden until the atlas is painted. Cells are 600 / size
            // units apart: in a 5x5 grid piece [2, 1] sits 240 right and 120 down from startPos.
            // Each gets the next z step and its own group.
            ArrayPieces = new PuzzlePiece[puzzleWidth, puzzleHeight];
            startZ = 0f;
            for (int x = 0; x < puzzleWidth; x++)
            {
                for (int y = 0; y < puzzleHeight; y++)
                {
                    Transform transPiece = pool.Spawn(PrefabPiece);
                    transPiece.parent = TransformPieces;
                    transPiece.name = string.Format("{0:D2}x{1:D2}", x, y);
                    transPiece.localScale = Vector3.one;
                    transPiece.gameObject.SetActive(false);

                    PuzzlePiece pp = transPiece.GetComponent<PuzzlePiece>();
                    ArrayPieces[x, y] = pp;
                    pp.Reset();
                    pp.ArrayX = x;
                    pp.ArrayY = y;
                    pp.trans.localPosition = new Vector3(startPos.x + 600f / puzzleWidth * x, startPos.y - 600f / puzzleHeight * y, 0f);
                    pp.OriginalPosition = pp.trans.localPosition;
                    pp.IsEdgePiece = (x == 0 || x == puzzleWidth - 1 || y == 0 || y == puzzleHeight - 1);
                    pp.trans.SetZ(Z_START + startZ);
                    // The sprite index y + x * height matches the x-then-y spawn order.
                    pp.SpritePiece.SetSprite(ScDataPieces, y + x * puzzleHeight);
                    pp.SpritePiece.color = Color.white;

                    if (pp.IsEdgePiece)
                    {
                        ListNonConnectedEdgePieces.Add(pp);
                    }

                    CreateConnectionsItem(pp);
                    startZ -= ADJUST_Z;
                }
            }

            // Only progress groups hold saved games; Load then restores positions, sides and
            // groups instead of random sides.
            isLoading = (CurrentPackDataGroup != null && CurrentPackDataGroup.GroupType == PackDataGroup.GROUP_TYPE.PROGRESS);
            if (isLoading)
            {
                forceScatter = false;
                Load();
                // Loaded games check connections after rotations at once and count as moved, so
                // Save works without a new grab.
                firstTimeRotation = true;
                hasMoved = true;
            }

            if (!isLoading)
            {
                //Decide the sides of each piece, matching the neighbours.
                for (int x = 0; x < puzzleWidth; x++)
                {
                    for (int y = 0; y < puzzleHeight; y++)
                    {
                        PuzzlePiece pi = ArrayPieces[x, y];
                        if (x == 0)
                        {
                            pi.SideLeft = PuzzlePiece.SIDE_TYPE.WALL;
                        }
                        if (x == puzzleWidth - 1)
                        {
                            pi.SideRight = PuzzlePiece.SIDE_TYPE.WALL;
                        }
                        if (y == 0)
                        {
                            pi.SideTop = PuzzlePiece.SIDE_TYPE.WALL;
                        }
                        if (y == puzzleHeight - 1)
                        {
                            pi.SideBottom = PuzzlePiece.SIDE_TYPE.WALL;
                        }

                        PuzzlePiece piLeft = GetArrayItem(ref ArrayPieces, x - 1, y);
                        PuzzlePiece piTop = GetArrayItem(ref ArrayPieces, x, y - 1);
                        PuzzlePiece piRight = GetArrayItem(ref ArrayPieces, x + 1, y);
                        PuzzlePiece piBottom = GetArrayItem(ref ArrayPieces, x, y + 1);

                        if (piLeft != null)
                        {
                            if (piLeft.SideRight == PuzzlePiece.SIDE_TYPE.ARM)
                            {
                                pi.SideLeft = PuzzlePiece.SIDE_TYPE.HOLE;
                            }
                            if (piLeft.SideRight == PuzzlePiece.SIDE_TYPE.HOLE)
                            {
                                pi.SideLeft = PuzzlePiece.SIDE_TYPE.ARM;
                            }
                        }
                        if (piTop != null)
                        {
                            if (piTop.SideBottom == PuzzlePiece.SIDE_TYPE.ARM)
                            {
                                pi.SideTop = PuzzlePiece.SIDE_TYPE.HOLE;
                            }
                            if (piTop.SideBottom == PuzzlePiece.SIDE_TYPE.HOLE)
                            {
                                pi.SideTop = PuzzlePiece.SIDE_TYPE.ARM;
                            }
                        }
                        if (piRight != null)
                        {
                            if (piRight.SideLeft == PuzzlePiece.SIDE_TYPE.ARM)
                            {
                                pi.SideRight = PuzzlePiece.SIDE_TYPE.HOLE;
                            }
                            if (piRight.SideLeft == PuzzlePiece.SIDE_TYPE.HOLE)
                            {
                                pi.SideRight = PuzzlePiece.SIDE_TYPE.ARM;
                            }
                        }
                        if (piBottom != null)
                        {
                            if (piBottom.SideTop == PuzzlePiece.SIDE_TYPE.ARM)
                            {
                                pi.SideBottom = PuzzlePiece.SIDE_TYPE.HOLE;
                            }
                            if (piBottom.SideTop == PuzzlePiece.SIDE_TYPE.HOLE)
                            {
                                pi.SideBottom = PuzzlePiece.SIDE_TYPE.ARM;
                            }
                        }

                        if (pi.SideLeft == PuzzlePiece.SIDE_TYPE.NONE)
                        {
                            pi.SideLeft = GetRandomSideType();
                        }
                        if (pi.SideTop == PuzzlePiece.SIDE_TYPE.NONE)
                        {
                            pi.SideTop = GetRandomSideType();
                        }
                        if (pi.SideRight == PuzzlePiece.SIDE_TYPE.NONE)
                        {
                            pi.SideRight = GetRandomSideType();
                        }
                        if (pi.SideBottom == PuzzlePiece.SIDE_TYPE.NONE)
                        {
                            pi.SideBottom = GetRandomSideType();
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Failure before painting: the game is aborted.
            HandleGenerateException(ex, "A", false);
            yield break;
        }

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        try
        {
            // The pieces atlas is 1024 square, or 2048 in HD; all pixels are composed in a CPU
            // array and uploaded once at the end.
            int textureSize = (Globals.Is2x) ? 2048 : 1024;
            Texture2D TextureNewPieces = new Texture2D(textureSize, textureSize, TextureFormat.RGBA32, false);
            TextureNewPieces.name = "TextureNewPieces";
            MaterialPieces.mainTexture = TextureNewPieces;
            int textureNewPiecesWidth = TextureNewPieces.width;
            int textureNewPiecesHeight = TextureNewPieces.height;

            Color32[] colorsParts = TextureParts.GetPixels32();
            Color32[] colorsNewPieces = new Color32[TextureNewPieces.width * TextureNewPieces.height];
            Color32[] colorsPuzzle = TexturePuzzle.GetPixels32();

            int puzzleX = 0;
            int puzzleY = 0;
            int texturePuzzleHeight = TexturePuzzle.height;
            int texturePuzzlePosition = 0;
            // Offset of the frame part inside its sprite, used to line picture pixels up with each
            // part.
            int addColorX = (int)partFrame.sd.positions[2].x;
            int addColorY = (int)partFrame.sd.positions[2].y;
            int scale = (Globals.Is2x) ? 2 : 1;

            // Magenta in a mask marks pixels taken from the puzzle picture.
            Color32 checkColor = new Color32(255, 0, 255, 255);
            Color32 puzzleColor = new Color32(0, 0, 0, 0);
            Color32 maskColor = new Color32(255, 255, 255, 255);

            for (int x = 0; x < puzzleWidth; x++)
            {
                for (int y = 0; y < puzzleHeight; y++)
                {
                    PuzzlePiece ppiece = ArrayPieces[x, y];
                    // Pixel position of the piece's cell in the picture: in a 5x5 grid in HD,
                    // piece [2, 1] is at 480, 240. The row is flipped because texture rows count
                    // from the bottom.
                    puzzleX = (int)(ppiece.OriginalPosition.x - startPos.x) * scale;
                    puzzleY = (int)Mathf.Abs(ppiece.OriginalPosition.y - startPos.y) * scale;
                    texturePuzzlePosition = texturePuzzleHeight - 1 - puzzleY;

                    // The piece's slot in the new atlas; CopyInPiecePart also grows its total
                    // bounds to the painted area.
                    PieceSprite currentPieceSprite = new PieceSprite(ppiece.SpritePiece.GetCurrentSpriteDef(), textureNewPiecesWidth, textureNewPiecesHeight);
                    currentPieceSprite.CalculatePosition();

                    // The frame is painted first, then one shape per side, each blended over what
                    // is already there.
                    CopyInPiecePart(ref checkColor, ref puzzleColor, ref maskColor, ref currentPieceSprite, ref partFrame, ref partMaskFrame,
                        ref colorsPuzzle, ref colorsNewPieces, ref colorsParts, puzzleX, puzzleY, texturePuzzlePosition, texturePuzzleHeight, addColorX, addColorY, false);

                    //Left side.
                    if (ppiece.SideLeft == PuzzlePiece.SIDE_TYPE.WALL)
                    {
                        CopyInPiecePart(ref checkColor, ref puzzleColor, ref maskColor, ref currentPieceSprite, ref partLeftWall, ref partMaskLeftWall,
                            ref colorsPuzzle, ref colorsNewPieces, ref colorsParts, puzzleX, puzzleY, texturePuzzlePosition, texturePuzzleHeight, addColorX, addColorY, false);
                    }
                    else if (ppiece.SideLeft == PuzzlePiece.SIDE_TYPE.HOLE)
                    {
                        CopyInPiecePart(ref checkColor, ref puzzleColor, ref maskColor, ref currentPieceSprite, ref partLeftHole, ref partMaskLeftHole,
                            ref colorsPuzzle, ref colorsNewPieces, ref colorsParts, puzzleX, puzzleY, texturePuzzlePosition, texturePuzzleHeight, addColorX, addColorY, false);
                    }
                    else if (ppiece.SideLeft == PuzzlePiece.SIDE_TYPE.ARM)
                    {
                        CopyInPiecePart(ref checkColor, ref puzzleColor, ref maskColor, ref currentPieceSprite, ref partLeftArm, ref partMaskLeftArm,
                            ref colorsPuzzle, ref colorsNewPieces, ref colorsParts, puzzleX, puzzleY, texturePuzzlePosition, texturePuzzleHeight, addColorX, addColorY, false);
                    }

                    //Top side.
                    if (ppiece.SideTop == PuzzlePiece.SIDE_TYPE.WALL)
                    {
                        CopyInPiecePart(ref checkColor, ref puzzleColor, ref maskColor, ref currentPieceSprite, ref partTopWall, ref partMaskTopWall,
                            ref colorsPuzzle, ref colorsNewPieces, ref colorsParts, puzzleX, puzzleY, texturePuzzlePosition, texturePuzzleHeight, addColorX, addColorY, false);
                    }
                    else if (ppiece.SideTop == PuzzlePiece.SIDE_TYPE.HOLE)
                    {
                        CopyInPiecePart(ref checkColor, ref puzzleColor, ref maskColor, ref currentPieceSprite, ref partTopHole, ref partMaskTopHole,
                            ref colorsPuzzle, ref colorsNewPieces, ref colorsParts, puzzleX, puzzleY, texturePuzzlePosition, texturePuzzleHeight, addColorX, addColorY, false);
                    }
                    else if (ppiece.SideTop == PuzzlePiece.SIDE_TYPE.ARM)
                    {
                        CopyInPiecePart(ref checkColor, ref puzzleColor, ref maskColor, ref currentPieceSprite, ref partTopArm, ref partMaskTopArm,
                            ref colorsPuzzle, ref colorsNewPieces, ref colorsParts, puzzleX, puzzleY, texturePuzzlePosition, texturePuzzleHeight, addColorX, addColorY, false);
                    }

                    //Right side.
                    if (ppiece.SideRight == PuzzlePiece.SIDE_TYPE.WALL)
                    {
                        CopyInPiecePart(ref checkColor, ref puzzleColor, ref maskColor, ref currentPieceSprite, ref partRightWall, ref partMaskRightWall,
                            ref colorsPuzzle, ref colorsNewPieces, ref colorsParts, puzzleX, puzzleY, texturePuzzlePosition, texturePuzzleHeight, addColorX, addColorY, false);
                    }
                    else if (ppiece.SideRight == PuzzlePiece.SIDE_TYPE.HOLE)
                    {
                        CopyInPiecePart(ref checkColor, ref puzzleColor, ref maskColor, ref currentPieceSprite, ref partRightHole, ref partMaskRightHole,
                            ref colorsPuzzle, ref colorsNewPieces, ref colorsParts, puzzleX, puzzleY, texturePuzzlePosition, texturePuzzleHeight, addColorX, addColorY, false);
                    }
                    else if (ppiece.SideRight == PuzzlePiece.SIDE_TYPE.ARM)
                    {
                        CopyInPiecePart(ref checkColor, ref puzzleColor, ref maskColor, ref currentPieceSprite, ref partRightArm, ref partMaskRightArm,
                            ref colorsPuzzle, ref colorsNewPieces, ref colorsParts, puzzleX, puzzleY, texturePuzzlePosition, texturePuzzleHeight, addColorX, addColorY, false);
                    }

                    //Bottom side.
                    if (ppiece.SideBottom == PuzzlePiece.SIDE_TYPE.WALL)
                    {
                        CopyInPiecePart(ref checkColor, ref puzzleColor, ref maskColor, ref currentPieceSprite, ref partBottomWall, ref partMaskBottomWall,
                            ref colorsPuzzle, ref colorsNewPieces, ref colorsParts, puzzleX, puzzleY, texturePuzzlePosition, texturePuzzleHeight, addColorX, addColorY, false);
                    }
                    else if (ppiece.SideBottom == PuzzlePiece.SIDE_TYPE.HOLE)
                    {
                        CopyInPiecePart(ref checkColor, ref puzzleColor, ref maskColor, ref currentPieceSprite, ref partBottomHole, ref partMaskBottomHole,
                            ref colorsPuzzle, ref colorsNewPieces, ref colorsParts, puzzleX, puzzleY, texturePuzzlePosition, texturePuzzleHeight, addColorX, addColorY, false);
                    }
                    else if (ppiece.SideBottom == PuzzlePiece.SIDE_TYPE.ARM)
                    {
                        CopyInPiecePart(ref checkColor, ref puzzleColor, ref maskColor, ref currentPieceSprite, ref partBottomArm, ref partMaskBottomArm,
                            ref colorsPuzzle, ref colorsNewPieces, ref colorsParts, puzzleX, puzzleY, texturePuzzlePosition, texturePuzzleHeight, addColorX, addColorY, false);
                    }

                    //Size the collider to the piece, with some extra space.
                    float sizeX = currentPieceSprite.totalMaxX - currentPieceSprite.totalMinX;
                    float sizeY = currentPieceSprite.totalMaxY - currentPieceSprite.totalMinY;
                    // The collider gets 30% extra width and height, at most PIECE_COLLIDER_EXTRA_MAX units each.
                    float addX = Mathf.Clamp(sizeX * PIECE_COLLIDER_EXTRA, 0f, PIECE_COLLIDER_EXTRA_MAX);
                    float addY = Mathf.Clamp(sizeY * PIECE_COLLIDER_EXTRA, 0f, PIECE_COLLIDER_EXTRA_MAX);
                    // Example: a piece 50 wide gets 15 extra, 65 in all; one 100 wide would get 30
                    // but is capped at 20, 120 in all. The collider is centered on the painted
                    // area.
                    ppiece.TheCollider.size = new Vector3(sizeX + addX, sizeY + addY, ppiece.TheCollider.size.z);
                    ppiece.TheCollider.center = new Vector3(currentPieceSprite.totalMinX + sizeX / 2f, currentPieceSprite.totalMinY + sizeY / 2f, 0f);
                }
            }

            // The pixels are uploaded with Apply(false, true), which also makes the texture no
            // longer readable from script.
            ScDataPieces = null;
            TextureNewPieces.SetPixels32(colorsNewPieces);
            TextureNewPieces.Apply(false, true);

            //Release memory.
            scData = null;
            colorsParts = null;
            colorsNewPieces = null;
            colorsPuzzle = null;
            partFrame = partBottomArm = partBottomHole = partBottomWall = null;
            partTopArm = partTopHole = partTopWall = null;
            partLeftArm = partLeftHole = partLeftWall = null;
            partRightArm = partRightHole = partRightWall = null;
            partMaskFrame = partMaskBottomArm = partMaskBottomHole = partMaskBottomWall = null;
            partMaskTopArm = partMaskTopHole = partMaskTopWall = null;
            partMaskLeftArm = partMaskLeftHole = partMaskLeftWall = null;
            partMaskRightArm = partMaskRightHole = partMaskRightWall = null;
        }
        catch (Exception ex)
        {
            HandleGenerateException(ex, "B", false);
            yield break;
        }

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        Globals.Log("Finished Generating Puzzle");

        // Shadows are built inline when the option is on, and generation waits for them.
        if (Globals.TheOptions.PieceShadow)
        {
            yield return StartCoroutine(ThreadGenerateShadow());
        }

        // Parts data is released only after the shadows are done; CreatePieceShadow reloads it if
        // shadows are wanted later.
        TextureParts = null;
        ScDataParts = null;

        yield return new WaitForEndOfFrame();

        ClampPuzzlePosition();
        SceneMain.Instance.TheLoadingGameBehaviour.FinishedLoading();

        // Pieces appear only now, after painting and shadows.
        for (int x = 0; x < puzzleWidth; x++)
        {
            for (int y = 0; y < puzzleHeight; y++)
            {
                PuzzlePiece pp = ArrayPieces[x, y];
                if (pp != null)
                {
                    pp.gameObject.SetActive(true);
                }
            }
        }

        // New games show the assembled picture for PREVIEW_PUZZLE_TIME, scatter, then wait
        // PIECES_FLY_TIME; loaded games skip both waits and scatter only when Load found a piece
        // off screen.
        if (!isLoading)
        {
            yield return new WaitForSeconds(PREVIEW_PUZZLE_TIME);
        }

        if (!isLoading || forceScatter)
        {
            ScatterPieces();
        }
        forceScatter = false;

        if (!isLoading)
        {
            yield return new WaitForSeconds(PIECES_FLY_TIME);
        }

        Resources.UnloadUnusedAssets();
        GC.Collect();

        // Only from here do input handlers treat the game as playing.
        PuzzleState = PUZZLE_STATE.PLAYING;
        isGenerating = false;
        SceneMain.Instance.ThePacksBehaviour.isLoadingGame = false;

        // The rotation hint is shown once, after the pieces have landed.
        if (rotationEnabled && Globals.TheOptions.FirstRotation)
        {
            Globals.TheOptions.FirstRotation = false;
            Invoke("InvokeFirstTimeRotatingMessage", PIECES_FLY_TIME);
        }
    }

    /// <summary>
    /// Generates the shadow texture and the shadow sprites of each piece.
    /// </summary>
    /// <returns></returns>
    private IEnumerator ThreadGenerateShadow()
    {
        tk2dSpriteCollectionData scData = null;
        PieceSprite partShadowFrame = null;
        PieceSprite partShadowBottomArm = null;
        PieceSprite partShadowBottomHole = null;
        PieceSprite partShadowBottomWall = null;
        PieceSprite partShadowTopArm = null;
        PieceSprite partShadowTopHole = null;
        PieceSprite partShadowTopWall = null;
        PieceSprite partShadowLeftArm = null;
        PieceSprite partShadowLeftHole = null;
        PieceSprite partShadowLeftWall = null;
        PieceSprite partShadowRightArm = null;
        PieceSprite partShadowRightHole = null;
        PieceSprite partShadowRightWall = null;
        PieceSprite partMaskFrame = null;
        PieceSprite partMaskBottomArm = null;
        PieceSprite partMaskBottomHole = null;
        PieceSprite partMaskBottomWall = null;
        PieceSprite partMaskTopArm = null;
        PieceSprite partMaskTopHole = null;
        PieceSprite partMaskTopWall = null;
        PieceSprite partMaskLeftArm = null;
        PieceSprite partMaskLeftHole = null;
        PieceSprite partMaskLeftWall = null;
        PieceSprite partMaskRightArm = null;
        PieceSprite partMaskRightHole = null;
        PieceSprite partMaskRightWall = null;

        // Set at the start, so CreatePieceShadow does not start another build even if this one
        // fails; failures turn the PieceShadow option off and are only logged.
        createdShadow = true;
        Globals.Log("Start Generate Shadow");
        try
        {
            // Mask parts are always measured; shadow parts only when the option is on.
            scData = ScDataParts.inst;
            int partsWidth = TextureParts.width;
            int partsHeight = TextureParts.height;
            bool pieceShadow = Globals.TheOptions.PieceShadow;

            //Mask parts.
            partMaskFrame = new PieceSprite(scData.GetSpriteDefinition("mask-frame"), partsWidth, partsHeight);
            partMaskFrame.CalculatePosition();
            partMaskLeftWall = new PieceSprite(scData.GetSpriteDefinition("mask-left-wall"), partsWidth, partsHeight);
            partMaskLeftWall.CalculatePosition();
            partMaskLeftHole = new PieceSprite(scData.GetSpriteDefinition("mask-left-hole"), partsWidth, partsHeight);
            partMaskLeftHole.CalculatePosition();
            partMaskLeftArm = new PieceSprite(scData.GetSpriteDefinition("mask-left-arm"), partsWidth, partsHeight);
            partMaskLeftArm.CalculatePosition();
            partMaskTopWall = new PieceSprite(scData.GetSpriteDefinition("mask-top-wall"), partsWidth, partsHeight);
            partMaskTopWall.CalculatePosition();
            partMaskTopHole = new PieceSprite(scData.GetSpriteDefinition("mask-top-hole"), partsWidth, partsHeight);
            partMaskTopHole.CalculatePosition();
            partMaskTopArm = new PieceSprite(scData.GetSpriteDefinition("mask-top-arm"), partsWidth, partsHeight);
            partMaskTopArm.CalculatePosition();
            partMaskRightWall = new PieceSprite(scData.GetSpriteDefinition("mask-right-wall"), partsWidth, partsHeight);
            partMaskRightWall.CalculatePosition();
            partMaskRightHole = new PieceSprite(scData.GetSpriteDefinition("mask-right-hole"), partsWidth, partsHeight);
            partMaskRightHole.CalculatePosition();
            partMaskRightArm = new PieceSprite(scData.GetSpriteDefinition("mask-right-arm"), partsWidth, partsHeight);
            partMaskRightArm.CalculatePosition();
            partMaskBottomWall = new PieceSprite(scData.GetSpriteDefinition("mask-bottom-wall"), partsWidth, partsHeight);
            partMaskBottomWall.CalculatePosition();
            partMaskBottomHole = new PieceSprite(scData.GetSpriteDefinition("mask-bottom-hole"), partsWidth, partsHeight);
            partMaskBottomHole.CalculatePosition();
            partMaskBottomArm = new PieceSprite(scData.GetSpriteDefinition("mask-bottom-arm"), partsWidth, partsHeight);
            partMaskBottomArm.CalculatePosition();

            //Shadow parts.
            partShadowFrame = new PieceSprite(scData.GetSpriteDefinition("shadow-frame"), partsWidth, partsHeight);
            if (pieceShadow)
            {
                partShadowFrame.CalculatePosition();
            }
            partShadowLeftWall = new PieceSprite(scData.GetSpriteDefinition("shadow-left-wall"), partsWidth, partsHeight);
            if (pieceShadow)
            {
                partShadowLeftWall.CalculatePosition();
            }
            partShadowLeftHole = new PieceSprite(scData.GetSpriteDefinition("shadow-left-hole"), partsWidth, partsHeight);
            if (pieceShadow)
            {
                partShadowLeftHole.CalculatePosition();
            }
            partShadowLeftArm = new PieceSprite(scData.GetSpriteDefinition("shadow-left-arm"), partsWidth, partsHeight);
            if (pieceShadow)
            {
                partShadowLeftArm.CalculatePosition();
            }
            partShadowTopWall = new PieceSprite(scData.GetSpriteDefinition("shadow-top-wall"), partsWidth, partsHeight);
            if (pieceShadow)
            {
                partShadowTopWall.CalculatePosition();
            }
            partShadowTopHole = new PieceSprite(scData.GetSpriteDefinition("shadow-top-hole"), partsWidth, partsHeight);
            if (pieceShadow)
            {
                partShadowTopHole.CalculatePosition();
            }
            partShadowTopArm = new PieceSprite(scData.GetSpriteDefinition("shadow-top-arm"), partsWidth, partsHeight);
            if (pieceShadow)
            {
                partShadowTopArm.CalculatePosition();
            }
            partShadowRightWall = new PieceSprite(scData.GetSpriteDefinition("shadow-right-wall"), partsWidth, partsHeight);
            if (pieceShadow)
            {
                partShadowRightWall.CalculatePosition();
            }
            partShadowRightHole = new PieceSprite(scData.GetSpriteDefinition("shadow-right-hole"), partsWidth, partsHeight);
            if (pieceShadow)
            {
                partShadowRightHole.CalculatePosition();
            }
            partShadowRightArm = new PieceSprite(scData.GetSpriteDefinition("shadow-right-arm"), partsWidth, partsHeight);
            if (pieceShadow)
            {
                partShadowRightArm.CalculatePosition();
            }
            partShadowBottomWall = new PieceSprite(scData.GetSpriteDefinition("shadow-bottom-wall"), partsWidth, partsHeight);
            if (pieceShadow)
            {
                partShadowBottomWall.CalculatePosition();
            }
            partShadowBottomHole = new PieceSprite(scData.GetSpriteDefinition("shadow-bottom-hole"), partsWidth, partsHeight);
            if (pieceShadow)
            {
                partShadowBottomHole.CalculatePosition();
            }
            partShadowBottomArm = new PieceSprite(scData.GetSpriteDefinition("shadow-bottom-arm"), partsWidth, partsHeight);
            if (pieceShadow)
            {
                partShadowBottomArm.CalculatePosition();
            }

            //Spawn the shadow of each piece.
            PathologicalGames.SpawnPool pool = PathologicalGames.PoolManager.Pools["PoolMain"];
            for (int x = 0; x < puzzleWidth; x++)
            {
                for (int y = 0; y < puzzleHeight; y++)
                {
                    PuzzlePiece pp = ArrayPieces[x, y];
                    if (Globals.TheOptions.PieceShadow && pp != null)
                    {
                        // Each shadow sits at its piece's home spot at Z_START_SHADOW plus the
                        // next z step, hidden until painted, using the same sprite index as its
                        // piece.
                        pp.TransformPieceShadow = pool.Spawn(PrefabPieceShadow);
                        pp.TransformPieceShadow.parent = TransformPiecesShadow;
                        pp.TransformPieceShadow.name = pp.trans.name;
                        pp.TransformPieceShadow.localScale = Vector3.one;
                        pp.TransformPieceShadow.gameObject.SetActive(false);
                        pp.TransformPieceShadow.localPosition = pp.OriginalPosition;
                        pp.TransformPieceShadow.SetZ(Z_START_SHADOW + startZ);
                        pp.SpritePieceShadow = pp.TransformPieceShadow.GetComponent<tk2dSprite>();
                        pp.SpritePieceShadow.SetSprite(ScDataPiecesShadow, y + x * puzzleHeight);
                        pp.SpritePieceShadow.color = Color.black;
                    }
                    // startZ steps for every cell, shadow or not.
                    startZ -= ADJUST_Z;
                }
            }
        }
        catch (Exception ex)
        {
            Globals.TheOptions.PieceShadow = false;
            SetPieceShadowState(true);
            HandleGenerateException(ex, "Shadow A", true);
            yield break;
        }

        yield return new WaitForEndOfFrame();

        try
        {
            Texture2D TextureNewPiecesShadow = null;
            int textureNewPiecesShadowWidth = 0;
            int textureNewPiecesShadowHeight = 0;
            Color32[] colorsParts = TextureParts.GetPixels32();
            Color32[] colorsNewPiecesShadow = null;
            Color32[] colorsPuzzle = null;

            if (Globals.TheOptions.PieceShadow)
            {
                int textureSize = (Globals.Is2x) ? 2048 : 1024;
                // The shadow atlas uses RGBA4444 and the same size rule as the pieces atlas.
                TextureNewPiecesShadow = new Texture2D(textureSize, textureSize, TextureFormat.RGBA4444, false);
                TextureNewPiecesShadow.name = "TextureNewPiecesShadow";
                MaterialPiecesShadow.mainTexture = TextureNewPiecesShadow;
                colorsNewPiecesShadow = new Color32[TextureNewPiecesShadow.width * TextureNewPiecesShadow.height];
                textureNewPiecesShadowWidth = TextureNewPiecesShadow.width;
                textureNewPiecesShadowHeight = TextureNewPiecesShadow.height;
            }

            // Same startPos formula as generation, taken from the mask frame.
            Vector3 startPos = new Vector3(-(300f + partMaskFrame.sd.positions[2].x), 300f - partMaskFrame.sd.positions[2].y, 0f);
            int puzzleX = 0;
            int puzzleY = 0;
            int texturePuzzleHeight = TexturePuzzle.height;
            int texturePuzzlePosition = 0;
            int addColorShadowX = (int)partShadowFrame.sd.positions[2].x;
            int addColorShadowY = (int)partShadowFrame.sd.positions[2].y;
            int scale = (Globals.Is2x) ? 2 : 1;

            Color32 checkColor = new Color32(255, 0, 255, 255);
            Color32 puzzleColor = new Color32(0, 0, 0, 0);
            Color32 maskColor = new Color32(255, 255, 255, 255);

            for (int x = 0; x < puzzleWidth; x++)
            {
                for (int y = 0; y < puzzleHeight; y++)
                {
                    PuzzlePiece pp = ArrayPieces[x, y];
                    // With isShadow true, CopyInPiecePart reads no picture pixels, so colorsPuzzle
                    // can stay null.
                    puzzleX = (int)(pp.trans.localPosition.x - startPos.x) * scale;
                    puzzleY = (int)Mathf.Abs(pp.trans.localPosition.y - startPos.y) * scale;
                    texturePuzzlePosition = texturePuzzleHeight - 1 - puzzleY;

                    if (Globals.TheOptions.PieceShadow)
                    {
                        PieceSprite currentPieceSpriteShadow = new PieceSprite(pp.SpritePieceShadow.GetCurrentSpriteDef(), textureNewPiecesShadowWidth, textureNewPiecesShadowHeight);
                        currentPieceSpriteShadow.CalculatePosition();

                        CopyInPiecePart(ref checkColor, ref puzzleColor, ref maskColor, ref currentPieceSpriteShadow, ref partShadowFrame, ref partMaskFrame,
                            ref colorsPuzzle, ref colorsNewPiecesShadow, ref colorsParts, puzzleX, puzzleY, texturePuzzlePosition, texturePuzzleHeight, addColorShadowX, addColorShadowY, true);

                        //Left side.
                        if (pp.SideLeft == PuzzlePiece.SIDE_TYPE.WALL)
                        {
                            CopyInPiecePart(ref checkColor, ref puzzleColor, ref maskColor, ref currentPieceSpriteShadow, ref partShadowLeftWall, ref partMaskLeftWall,
                                ref colorsPuzzle, ref colorsNewPiecesShadow, ref colorsParts, puzzleX, puzzleY, texturePuzzlePosition, texturePuzzleHeight, addColorShadowX, addColorShadowY, true);
                        }
                        else if (pp.SideLeft == PuzzlePiece.SIDE_TYPE.HOLE)
                        {
                            CopyInPiecePart(ref checkColor, ref puzzleColor, ref maskColor, ref currentPieceSpriteShadow, ref partShadowLeftHole, ref partMaskLeftHole,
                                ref colorsPuzzle, ref colorsNewPiecesShadow, ref colorsParts, puzzleX, puzzleY, texturePuzzlePosition, texturePuzzleHeight, addColorShadowX, addColorShadowY, true);
                        }
                        else if (pp.SideLeft == PuzzlePiece.SIDE_TYPE.ARM)
                        {
                            CopyInPiecePart(ref checkColor, ref puzzleColor, ref maskColor, ref currentPieceSpriteShadow, ref partShadowLeftArm, ref partMaskLeftArm,
                                ref colorsPuzzle, ref colorsNewPiecesShadow, ref colorsParts, puzzleX, puzzleY, texturePuzzlePosition, texturePuzzleHeight, addColorShadowX, addColorShadowY, true);
                        }

                        //Top side.
                        if (pp.SideTop == PuzzlePiece.SIDE_TYPE.WALL)
                        {
                            CopyInPiecePart(ref checkColor, ref puzzleColor, ref maskColor, ref currentPieceSpriteShadow, ref partShadowTopWall, ref partMaskTopWall,
                                ref colorsPuzzle, ref colorsNewPiecesShadow, ref colorsParts, puzzleX, puzzleY, texturePuzzlePosition, texturePuzzleHeight, addColorShadowX, addColorShadowY, true);
                        }
                        else if (pp.SideTop == PuzzlePiece.SIDE_TYPE.HOLE)
                        {
                            CopyInPiecePart(ref checkColor, ref puzzleColor, ref maskColor, ref currentPieceSpriteShadow, ref partShadowTopHole, ref partMaskTopHole,
                                ref colorsPuzzle, ref colorsNewPiecesShadow, ref colorsParts, puzzleX, puzzleY, texturePuzzlePosition, texturePuzzleHeight, addColorShadowX, addColorShadowY, true);
                        }
                        else if (pp.SideTop == PuzzlePiece.SIDE_TYPE.ARM)
                        {
                            CopyInPiecePart(ref checkColor, ref puzzleColor, ref maskColor, ref currentPieceSpriteShadow, ref partShadowTopArm, ref partMaskTopArm,
                                ref colorsPuzzle, ref colorsNewPiecesShadow, ref colorsParts, puzzleX, puzzleY, texturePuzzlePosition, texturePuzzleHeight, addColorShadowX, addColorShadowY, true);
                        }

                        //Right side.
                        if (pp.SideRight == PuzzlePiece.SIDE_TYPE.WALL)
                        {
                            CopyInPiecePart(ref checkColor, ref puzzleColor, ref maskColor, ref currentPieceSpriteShadow, ref partShadowRightWall, ref partMaskRightWall,
                                ref colorsPuzzle, ref colorsNewPiecesShadow, ref colorsParts, puzzleX, puzzleY, texturePuzzlePosition, texturePuzzleHeight, addColorShadowX, addColorShadowY, true);
                        }
                        else if (pp.SideRight == PuzzlePiece.SIDE_TYPE.HOLE)
                        {
                            CopyInPiecePart(ref checkColor, ref puzzleColor, ref maskColor, ref currentPieceSpriteShadow, ref partShadowRightHole, ref partMaskRightHole,
                                ref colorsPuzzle, ref colorsNewPiecesShadow, ref colorsParts, puzzleX, puzzleY, texturePuzzlePosition, texturePuzzleHeight, addColorShadowX, addColorShadowY, true);
                        }
                        else if (pp.SideRight == PuzzlePiece.SIDE_TYPE.ARM)
                        {
                            CopyInPiecePart(ref checkColor, ref puzzleColor, ref maskColor, ref currentPieceSpriteShadow, ref partShadowRightArm, ref partMaskRightArm,
                                ref colorsPuzzle, ref colorsNewPiecesShadow, ref colorsParts, puzzleX, puzzleY, texturePuzzlePosition, texturePuzzleHeight, addColorShadowX, addColorShadowY, true);
                        }

                        //Bottom side.
                        if (pp.SideBottom == PuzzlePiece.SIDE_TYPE.WALL)
                        {
                            CopyInPiecePart(ref checkColor, ref puzzleColor, ref maskColor, ref currentPieceSpriteShadow, ref partShadowBottomWall, ref partMaskBottomWall,
                                ref colorsPuzzle, ref colorsNewPiecesShadow, ref colorsParts, puzzleX, puzzleY, texturePuzzlePosition, texturePuzzleHeight, addColorShadowX, addColorShadowY, true);
                        }
                        else if (pp.SideBottom == PuzzlePiece.SIDE_TYPE.HOLE)
                        {
                            CopyInPiecePart(ref checkColor, ref puzzleColor, ref maskColor, ref currentPieceSpriteShadow, ref partShadowBottomHole, ref partMaskBottomHole,
                                ref colorsPuzzle, ref colorsNewPiecesShadow, ref colorsParts, puzzleX, puzzleY, texturePuzzlePosition, texturePuzzleHeight, addColorShadowX, addColorShadowY, true);
                        }
                        else if (pp.SideBottom == PuzzlePiece.SIDE_TYPE.ARM)
                        {
                            CopyInPiecePart(ref checkColor, ref puzzleColor, ref maskColor, ref currentPieceSpriteShadow, ref partShadowBottomArm, ref partMaskBottomArm,
                                ref colorsPuzzle, ref colorsNewPiecesShadow, ref colorsParts, puzzleX, puzzleY, texturePuzzlePosition, texturePuzzleHeight, addColorShadowX, addColorShadowY, true);
                        }
                    }
                }
            }

            // Shadow pixels are uploaded and the parts data released only when the atlas was
            // built.
            if (Globals.TheOptions.PieceShadow && TextureNewPiecesShadow != null)
            {
                TextureParts = null;
                ScDataPiecesShadow = null;
                ScDataParts = null;
                TextureNewPiecesShadow.SetPixels32(colorsNewPiecesShadow);
                TextureNewPiecesShadow.Apply(false, true);
            }

            //Release memory.
            scData = null;
            colorsParts = null;
            colorsNewPiecesShadow = null;
            colorsPuzzle = null;
            partShadowFrame = partShadowBottomArm = partShadowBottomHole = partShadowBottomWall = null;
            partShadowTopArm = partShadowTopHole = partShadowTopWall = null;
            partShadowLeftArm = partShadowLeftHole = partShadowLeftWall = null;
            partShadowRightArm = partShadowRightHole = partShadowRightWall = null;
            partMaskFrame = partMaskBottomArm = partMaskBottomHole = partMaskBottomWall = null;
            partMaskTopArm = partMaskTopHole = partMaskTopWall = null;
            partMaskLeftArm = partMaskLeftHole = partMaskLeftWall = null;
            partMaskRightArm = partMaskRightHole = partMaskRightWall = null;
        }
        catch (Exception ex)
        {
            Globals.TheOptions.PieceShadow = false;
            SetPieceShadowState(true);
            HandleGenerateException(ex, "Shadow B", true);
            yield break;
        }

        yield return new WaitForEndOfFrame();

        for (int x = 0; x < puzzleWidth; x++)
        {
            for (int y = 0; y < puzzleHeight; y++)
            {
                PuzzlePiece pp = ArrayPieces[x, y];
                if (pp != null && Globals.TheOptions.PieceShadow && pp.TransformPieceShadow != null)
                {
                    // Shadows appear only once their atlas is uploaded.
                    pp.TransformPieceShadow.gameObject.SetActive(true);
                }
            }
        }

        // The option is then applied to the shadow root, unforced, so it changes only while
        // playing.
        SceneMain.Instance.ThePuzzle.SetPieceShadowState(false);
        Globals.Log("Finished Generating Shadow");

        Resources.UnloadUnusedAssets();
        GC.Collect();
    }

    /// <summary>
    /// Blend first and second colors into origin.
    /// </summary>
    /// <param name="org"></param>
    /// <param name="first"></param>
    /// <param name="second"></param>
    public void Blend(ref Color32 org, ref Color32 first, ref Color32 second)
    {
        // Each channel moves from first toward second by second's alpha; alpha keeps first's
        // unless it is 0. Example: first red 200 over second red 0 with alpha 128 gives 99, and
        // first's alpha 255 is kept.
        org.r = LerpUnclamped(first.r, second.r, second.a);
        org.g = LerpUnclamped(first.g, second.g, second.a);
        org.b = LerpUnclamped(first.b, second.b, second.a);
        org.a = (first.a == 0) ? second.a : first.a;
    }

    /// <summary>
    /// Lerp the colors like floats.
    /// </summary>
    /// <param name="from"></param>
    /// <param name="to"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public static byte LerpUnclamped(byte from, byte to, byte value)
    {
        // Bytes are mapped to 0..1, mixed, and truncated back to a byte: from 200 to 0 at value
        // 128 gives 99.
        float fFrom = from / 255f;
        float fTo = to / 255f;
        float fValue = value / 255f;
        return (byte)(((1f - fValue) * fFrom + fValue * fTo) * 255f);
    }
    #endregion



    public bool IsShowingMainPanel()
    {
        // True whenever any main panel is open; the clock stops then.
        return (SceneMain.Instance.CurrentMainPanel != null);
    }



    public void InvokeFirstTimeRotatingMessage()
    {
        SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK,
                        Globals.TextManager.GetText("MESSAGE ROTATE"),
                        Globals.TextManager.GetText("OK"),
                        string.Empty,
                        string.Empty,
                        null
                        );
    }

    public float GetRandomFloat(float maxValue)
    {
        // Scales SimpleRNG's uniform value by maxValue; used for the small jitter in organized
        // scattering.
        return (float)SimpleRNG.GetUniform() * maxValue;
    }

    /// <summary>
    /// Scatter the pieces into random positions.
    /// </summary>
    public void ScatterPieces()
    {
        // Scattering counts as movement for the stuck-player check; the OrganizedScatter option
        // picks rows or random placement.
        hasMovedSinceLastCheck = true;
        if (Globals.TheOptions.OrganizedScatter)
        {
            ScatterPiecesOrganized();
        }
        else
        {
            ScatterPiecesRandom();
        }
    }

    /// <summary>
    /// Scatter the pieces evenly.
    /// </summary>
    public void ScatterPiecesOrganized()
    {
        // Places each free group in rows and columns in the bands beside the puzzle (or above and
        // below it on tablets), alternating sides. Members of a group get the same tweened offset,
        // so groups stay together.
        if (scatteringPieces)
        {
            return;
        }
        scatteringPieces = true;

        bool flipY = false;
        bool flipX = false;
        bool isTablet = Globals.IsTablet();
        List<PuzzlePiece> listScattered = new List<PuzzlePiece>();
        Rect screen = SceneMain.Instance.tk2dCameraGame.ScreenExtents;
        Vector3 sizeMenu = SceneMain.Instance.ColliderButtonMenu.size;
        Vector3 sizePuzzleMenu = SceneMain.Instance.ColliderButtonPuzzleMenu.size;

        //Areas of the menu buttons, where no piece should land.
        Rect rectMenu = new Rect(-(screen.width / 2f), screen.height / 2f - sizeMenu.y * 0.85f, sizeMenu.x * 0.9f, sizeMenu.y * 0.85f);
        // Top-left and top-right button areas, shrunk to 90% width and 85% height, where targets
        // are avoided.
        Rect rectPuzzleMenu = new Rect(screen.width / 2f - sizePuzzleMenu.x, screen.height / 2f - sizePuzzleMenu.y * 0.85f, sizePuzzleMenu.x * 0.9f, sizePuzzleMenu.y * 0.85f);

        List<PuzzlePiece> listPieces = new List<PuzzlePiece>();
        // One cell is a piece plus 20%: a 600-unit board in a 5x5 grid gives 144.
        float sizePieceX = puzzleTotalSize / puzzleWidth * 1.2f;
        float sizePieceY = puzzleTotalSize / puzzleHeight * 1.2f;
        int column = 0;
        int row = 0;
        int pairCount = 0;
        float offset = 0f;
        bool scattered = false;

        //Shuffle the free pieces.
        for (int x = 0; x < puzzleWidth; x++)
        {
            for (int y = 0; y < puzzleHeight; y++)
            {
                PuzzlePiece pp = ArrayPieces[x, y];
                if (pp != null && !pp.IsLocked && !pp.IsRotating)
                {
                    listPieces.Insert(UnityEngine.Random.Range(0, listPieces.Count), pp);
                }
            }
        }

        if (showingEdgePieces)
        {
            //Edge pieces first.
            listPieces.Sort((x, y) => y.IsEdgePiece.CompareTo(x.IsEdgePiece));
        }

        // Tablets with width 6 or more use the bands above and below while at least four rows'
        // worth of pieces is free: 8x8 with 40 free pieces qualifies, since 40 is at least 32.
        bool useVertical = isTablet && puzzleWidth >= 6 && !(listPieces.Count < puzzleWidth * 4);

        for (int i = 0; i < listPieces.Count; i++)
        {
            PuzzlePiece piece = listPieces[i];
            scattered = false;
            if (piece != null && !piece.IsLocked && !piece.IsRotating)
            {
                // Members of a group already moved with another piece are skipped.
                if (listScattered.Contains(piece))
                {
                    continue;
                }

                ConnectionsItem ci = FindConnectionsItem(piece);
                List<PuzzlePiece> pieces = ci.ListPieces;
                PieceDrag pd = new PieceDrag(-1, piece, pieces);
                pd.CalculateSize(Vector3.zero, piece.Rotation, MaxZoomOut);
                Rect area = pd.GetExtentsArea();
                // Space left beside and above the puzzle, minus one cell.
                float sideWidth = (screen.width - puzzleTotalSize) / 2f - sizePieceX * 1f;
                float sideHeight = (screen.height - puzzleTotalSize) / 2f - sizePieceY * 1f;
                int tries = 0;
                Vector3 target = Vector3.zero;
                scattered = true;

                do
                {
                    target = Vector3.zero;
                    if (useVertical)
                    {
                        // Vertical: x walks columns across the puzzle width and y steps rows into
                        // the band above or below by flipY. Horizontal: x steps columns into the
                        // left or right band by flipX and y walks rows down from the top. Up to 5
                        // units of jitter are added.
                        float distance = sideHeight - row * sizePieceY - offset + GetRandomFloat(5f);
                        target.x = sideWidth + sizePieceX / 2f + area.xMin + column * sizePieceX + GetRandomFloat(5f);
                        target.y = (flipY ? area.yMax : area.yMin) + (flipY ? -distance : distance);
                    }
                    else
                    {
                        float distance = sideWidth - column * sizePieceX - offset + GetRandomFloat(5f);
                        target.x = (flipX ? area.xMax : area.xMin) + (flipX ? -distance : distance);
                        target.y = area.yMax - row * sizePieceY + GetRandomFloat(5f);
                    }

                    float clampValue = 0.5f;
                    // Keeps at least half a cell of the target inside the screen.
                    ClampPositionWithinScreen(ref target, new Vector2(sizePieceX * clampValue, sizePieceY * clampValue), new Vector2(sizePieceX * (clampValue * 2f), sizePieceY * (clampValue * 2f)));

                    //Two pieces per row (one on each side), then the next row, then the next column.
                    pairCount++;
                    if (pairCount >= 2)
                    {
                        pairCount = 0;
                        row++;
                        // Rows wrap after filling the band, columns after filling its width; when
                        // columns run out, placement restarts at column 0 in the side bands with a
                        // half-cell offset, and vertical placement ends for the remaining groups.
                        if ((useVertical && row >= sideHeight / (sizePieceY * 0.8f)) || (!useVertical && row >= screen.height / sizePieceY))
                        {
                            row = 0;
                            column++;
                            if ((useVertical && column >= puzzleTotalSize / (sizePieceX * 1f)) || (!useVertical && column >= (screen.width - puzzleTotalSize) / 2f / sizePieceX))
                            {
                                column = 0;
                                offset = useVertical ? 0f : sizePieceX / 2f;
                                useVertical = false;
                            }
                        }
                    }

                    tries++;
                    // Up to ten candidates; the last is used even if it lies on a button.
                    if (!rectMenu.Contains(target) && !rectPuzzleMenu.Contains(target))
                    {
                        break;
                    }
                } while (tries < 10);

                // The screen target becomes an offset from the group's center in board units by
                // dividing by MaxZoomOut.
                target = (target - (Vector3)pd.PieceSize.center) * (1f / MaxZoomOut);
                target.z = 0f;

                for (int j = 0; j < pieces.Count; j++)
                {
                    PuzzlePiece p = pieces[j];
                    if (p != null)
                    {
                        listScattered.Add(p);
                        p.TweenFly = new TweenSequence(p.trans, p.TweenCompletedFly);
                        p.TweenFly.Add(PIECES_FLY_TIME, new GoTweenConfig()
                            .localPosition(p.trans.localPosition + target, false)
                            .setEaseType(GoEaseType.SineInOut)
                            );
                        p.TweenFly.Play();
                    }
                }
            }

            // Sides alternate after each placed group.
            if (scattered)
            {
                flipX = !flipX;
                flipY = !flipY;
            }
        }

        listScattered.Clear();
        listScattered = null;
    }

    /// <summary>
    /// Scatter the pieces randomly around the puzzle.
    /// </summary>
    public void ScatterPiecesRandom()
    {
        // Places every free group at a random spot in the bands around the puzzle, moving all
        // members by one tweened offset; a second call is ignored while scatteringPieces is set.
        if (scatteringPieces)
        {
            return;
        }
        scatteringPieces = true;

        // Random starting sides; both flags then alternate.
        bool flipY = SimpleRNG.GetUniform() <= 0.5;
        bool flipX = SimpleRNG.GetUniform() <= 0.5;
        int count = 0;
        bool isTablet = Globals.IsTablet();
        List<PuzzlePiece> listScattered = new List<PuzzlePiece>();
        float sizePieceX = puzzleTotalSize / puzzleWidth * 1.2f;
        float sizePieceY = puzzleTotalSize / puzzleHeight * 1.2f;
        Rect screen = SceneMain.Instance.tk2dCameraGame.ScreenExtents;
        Vector3 sizeMenu = SceneMain.Instance.ColliderButtonMenu.size;
        Vector3 sizePuzzleMenu = SceneMain.Instance.ColliderButtonPuzzleMenu.size;

        //Areas of the menu buttons, where no piece should land.
        Rect rectMenu = new Rect(-(screen.width / 2f), screen.height / 2f - sizeMenu.y, sizeMenu.x, sizeMenu.y);
        // Full-size button areas at the top corners, where targets are avoided.
        Rect rectPuzzleMenu = new Rect(screen.width / 2f - sizePuzzleMenu.x, screen.height / 2f - sizePuzzleMenu.y, sizePuzzleMenu.x, sizePuzzleMenu.y);

        for (int x = 0; x < puzzleWidth; x++)
        {
            for (int y = 0; y < puzzleHeight; y++)
            {
                PuzzlePiece piece = ArrayPieces[x, y];
                bool vertical = false;
                if (piece != null && !piece.IsLocked && !piece.IsRotating)
                {
                    if (listScattered.Contains(piece))
                    {
                        continue;
                    }

                    //On tablets, every third piece goes above/below the puzzle.
                    if (isTablet && count % 3 == 0)
                    {
                        // flipY alternates between above and below for each such piece.
                        vertical = true;
                        flipY = !flipY;
                    }

                    ConnectionsItem ci = FindConnectionsItem(piece);
                    List<PuzzlePiece> pieces = ci.ListPieces;
                    PieceDrag pd = new PieceDrag(-1, piece, pieces);
                    pd.CalculateSize(Vector3.zero, piece.Rotation, MaxZoomOut);
                    Rect area = pd.GetExtentsArea();
                    // Half of what the area exceeds the puzzle by, i.e. the width of one side
                    // band.
                    float distanceX = (area.width - puzzleTotalSize) / 2f;
                    float distanceY = (area.height - puzzleTotalSize) / 2f;
                    int tries = 0;
                    Vector3 target = Vector3.zero;

                    do
                    {
                        target = Vector3.zero;
                        // Vertical pieces get any x across the area and a y inside the top or
                        // bottom band; others get any y and an x in the left or right band,
                        // measured from the area edge chosen by flipX.
                        if (vertical)
                        {
                            target.x = area.xMin + (float)SimpleRNG.GetUniform() * area.width;
                        }
                        else
                        {
                            float randomX = (float)SimpleRNG.GetUniform() * distanceX;
                            target.x = flipX ? area.xMax - randomX : area.xMin + randomX;
                        }

                        if (!vertical)
                        {
                            target.y = area.yMin + (float)SimpleRNG.GetUniform() * area.height;
                        }
                        else
                        {
                            float randomY = (float)SimpleRNG.GetUniform() * distanceY;
                            target.y = flipY ? area.yMax - randomY : area.yMin + randomY;
                        }

                        float clampValue = 0.5f;
                        ClampPositionWithinScreen(ref target, new Vector2(sizePieceX * clampValue, sizePieceY * clampValue), new Vector2(sizePieceX * (clampValue * 2f), sizePieceY * (clampValue * 2f)));

                        tries++;
                        if (!rectMenu.Contains(target) && !rectPuzzleMenu.Contains(target))
                        {
                            break;
                        }
                    } while (tries < 10);

                    // The screen target becomes an offset from the group's center in board units.
                    target = (target - (Vector3)pd.PieceSize.center) * (1f / MaxZoomOut);
                    target.z = 0f;

                    for (int j = 0; j < pieces.Count; j++)
                    {
                        PuzzlePiece p = pieces[j];
                        if (p != null)
                        {
                            listScattered.Add(p);
                            p.TweenFly = new TweenSequence(p.trans, p.TweenCompletedFly);
                            p.TweenFly.Add(PIECES_FLY_TIME, new GoTweenConfig()
                                .localPosition(p.trans.localPosition + target, false)
                                .setEaseType(GoEaseType.SineInOut)
                                );
                            p.TweenFly.Play();
                        }
                    }
                }

                // flipX toggles for every cell except those skipped as already moved, so
                // consecutive pieces alternate sides.
                flipX = !flipX;
                count++;
            }
        }

        listScattered.Clear();
        listScattered = null;
    }

    public void CopyInPiecePart(ref Color32 checkColor, ref Color32 puzzleColor, ref Color32 maskColor, 
                                ref PieceSprite pieceSprite, ref PieceSprite partSprite, ref PieceSprite partSpriteMask,
                                ref Color32[] colorsPuzzle, ref Color32[] colorsNewPieces, ref Color32[] colorsParts, 
                                int puzzleX, int puzzleY, int texturePuzzlePosition, int texturePuzzleHeight, 
                                int addColorX, int addColorY, bool isShadow)
    {
        // Paints one part, the frame or one side shape, of a piece into the atlas array. For each
        // part pixel the matching mask pixel is read; where it is exact magenta and this is not a
        // shadow, the base is the picture pixel, otherwise the atlas pixel already there. The part
        // pixel is blended over that base by its alpha and written back, so later parts cover
        // earlier ones.
        int indexPart = 0;
        int indexMask = 0;
        int indexPiece = 0;
        int offsetX = 0;
        int offsetY = 0;
        int indexPuzzle = 0;
        int scale = (Globals.Is2x) ? 2 : 1;
        int partX = (int)partSprite.sd.positions[2].x;
        int partY = (int)partSprite.sd.positions[2].y;
        // Start offsets in the atlas and in the picture, doubled in HD; offsetY counts rows down
        // from the top, so destination rows run from the start row downward.
        int pieceStartX = pieceSprite.minX + partX * scale;
        int pieceStartY = pieceSprite.maxY + partY * scale;
        int puzzleStartX = puzzleX + (partX - addColorX) * scale;
        int puzzleStartY = texturePuzzlePosition + (partY - addColorY) * scale;

        // Grows the piece sprite's total bounds to include this part, which later sizes the
        // collider.
        pieceSprite.UpdateTotalSize(partX, (int)partSprite.sd.positions[1].x, partY, (int)partSprite.sd.positions[1].y);

        for (int y = partSprite.minY; y <= partSprite.maxY; y++)
        {
            for (int x = partSprite.minX; x <= partSprite.maxX; x++)
            {
                offsetX = x - partSprite.minX;
                offsetY = partSprite.maxY - y;
                indexPart = x + y * partSprite.textureWidth;
                // Mask and atlas pixels are read at the same offset from their own top-left
                // corners as the part pixel.
                indexMask = partSpriteMask.minX + offsetX + (partSpriteMask.maxY - offsetY) * partSpriteMask.textureWidth;
                indexPiece = pieceStartX + offsetX + (pieceStartY - offsetY) * pieceSprite.textureWidth;

                maskColor = colorsParts[indexMask];
                puzzleColor = colorsNewPieces[indexPiece];

                //Where the mask has the check color, take the color of the puzzle picture.
                if (!isShadow &&
                    maskColor.r == checkColor.r &&
                    maskColor.g == checkColor.g &&
                    maskColor.b == checkColor.b &&
                    maskColor.a == checkColor.a)
                {
                    indexPuzzle = puzzleStartX + offsetX + (puzzleStartY - offsetY) * texturePuzzleHeight;
                    puzzleColor = colorsPuzzle[indexPuzzle];
                }

                Blend(ref colorsNewPieces[indexPiece], ref puzzleColor, ref colorsParts[indexPart]);
            }
        }
    }

    public PuzzlePiece.SIDE_TYPE GetRandomSideType()
    {
        // Arm or hole with equal chance.
        int side = (SimpleRNG.GetUniform() <= 0.5) ? 0 : 1;
        if (side == 0)
        {
            return PuzzlePiece.SIDE_TYPE.ARM;
        }
        return PuzzlePiece.SIDE_TYPE.HOLE;
    }

    public PuzzlePiece GetArrayItem(ref PuzzlePiece[,] ArrayPuzzle, int x, int y)
    {
        // Returns null outside the array bounds, so the side loop can look up neighbours of border
        // cells.
        if (x < 0)
        {
            return null;
        }
        if (x > ArrayPuzzle.GetUpperBound(0))
        {
            return null;
        }
        if (y < 0)
        {
            return null;
        }
        if (y > ArrayPuzzle.GetUpperBound(1))
        {
            return null;
        }
        return ArrayPuzzle[x, y];
    }

    public void ClampPositionWithinScreen(ref Vector3 pos, Vector2 addExtraPos, Vector2 addExtraSize)
    {
        // Clamps pos into the screen shrunk by addExtraPos at the low edges and by addExtraSize
        // overall. Example: screen width 960 with a 120 cell and clampValue 0.5 gives x within
        // [-420, 420].
        Rect screen = SceneMain.Instance.tk2dCameraGame.ScreenExtents;
        Rect r = new Rect(-(screen.width / 2f) + addExtraPos.x,
                          -(screen.height / 2f) + addExtraPos.y,
                          screen.width - addExtraSize.x,
                          screen.height - addExtraSize.y);

        pos.x = Mathf.Clamp(pos.x, r.xMin, r.xMax);
        pos.y = Mathf.Clamp(pos.y, r.yMin, r.yMax);
    }

    public enum PUZZLE_STATE
    {
        /// <summary>
        /// NONE while no game runs or while generating; PLAYING after generation; COMPLETED after
        /// FinishedPuzzle.
        /// </summary>
        NONE,
        PLAYING,
        COMPLETED        
    }
}
