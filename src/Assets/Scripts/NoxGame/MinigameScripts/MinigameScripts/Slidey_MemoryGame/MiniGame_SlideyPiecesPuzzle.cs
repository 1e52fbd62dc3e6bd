/*
 * Runs a sliding-tile puzzle minigame. Start sizes a 3x3 or 4x4 grid from the sprite count, and
 * SetUpGrid shuffles the pieces into a solvable order and builds one GridTile per cell through
 * CreateTile, each keyed in _GridDictionary by its "X,Y" string. Directional input walks a
 * selector over the cells through MoveSelector, and the hold-breath input slides the selected
 * piece into the gap when that cell is flagged movable. MoveSelectedTile swaps images and solved
 * targets between the two cells, MoveEmptyTile moves the gap record and refreshes which neighbours
 * are movable, and CheckSuccessState then decides whether the win sequence runs. _CurrentGameState
 * gates both move inputs: interact sets it to paused, Start's coroutine then switches it to
 * active, and each slide pauses input until the slide finishes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using TMPro;
using MoreMountains.Feedbacks;
using RenveDor;

public class MiniGame_SlideyPiecesPuzzle : BaseMinigame
{
    #region Inspector Var

    /// <summary>
    /// Endscreen that EndState begins once the game is over.
    /// </summary>
    [SerializeField] private MinigameEndscreenControl ArcadeEndscreen;

    /// <summary>
    /// A sprite's index in _GridImages is its solved cell read row by row, so index 5 in a 3x3 grid
    /// belongs at column 3, row 2; the last index is the gap's slot, and that sprite is never shown
    /// on a tile.
    /// </summary>
    [Header("Make sure the sprites are added in, in the CORRECT order")]

    [SerializeField]
    private List<Sprite> _GridImages = new(); //Images for the jigsaw puzzle pieces, Make sure this is the finished grid, with a blank space (alpha = 0), at the end.

    [SerializeField]
    private GameObject _GridTilePrefab; //Refers to the grid tiles, that contains the belonging resize script.

    [SerializeField]
    private RectTransform _TileSelector; //The Tile selector parent ui element

    [SerializeField]
    private RectTransform _GridParent; //Holds the list of grid tiles so they can be rescaled dynamically if need be.
    /// <summary>
    /// Fetched in Start, where its cellSize is set to match the chosen grid size.
    /// </summary>
    private GridLayoutGroup _GridParent_LG; //Holds the list of grid tiles so they can be cleared if need be.

    [SerializeField]
    private CanvasGroup _FooterUI;

    [SerializeField]
    private CanvasGroup GameOverUI;

    [SerializeField]
    private TMP_Text _GameOverText;
    [SerializeField]
    private MixedAudioPlayer winSound;

    [SerializeField, Space]
    private UnityEvent _TileHover_Event;

    [SerializeField, Space]
    private UnityEvent _SlidePiece_Event;

    [SerializeField, Space]
    private UnityEvent _GameSuccess_Event;

    #endregion

    #region Inspector Var (Serialized)

    /// <summary>
    /// Set in Start to 3 or 4 from the sprite count; it is the upper bound of the 1-based X and Y
    /// coordinates.
    /// </summary>
    [SerializeField] private int _GridSize;

    [SerializeField] private float _Image_W_H;

    /// <summary>
    /// Cell the selector sits on; its Coords string is the key OnHoldBreathInput looks up to decide
    /// whether a slide may start.
    /// </summary>
    [SerializeField]
    private XYCoords _SelectorCoordinates;

    [SerializeField]
    private List<GridTile> _GridTiles = new(); //list so unity can display values

    /// <summary>
    /// Keys never change after CreateTile, because a cell record's X and Y stay fixed; only what
    /// the cell holds is swapped.
    /// </summary>
    private Dictionary<string, GridTile> _GridDictionary = new(); //Lookup of _GridTiles by their coordinates


    /// <summary>
    /// Separate record that follows the gap around the grid; its Coords is passed as the gap key to
    /// MoveSelectedTile, and its stored adjacency strings are cleared on each move.
    /// </summary>
    [SerializeField]
    private GridTile _EmptyTile;


    /// <summary>
    /// Keys are 0 to n-1, matching each sprite's index in _GridImages.
    /// </summary>
    private Dictionary<int, Sprite> _SpriteDictionary = new();

    [SerializeField]
    private GameState _CurrentGameState;

    [SerializeField]
    private GameObject _StopMusic;

    [SerializeField, TextArea]
    private string _GameOver_SuccessMessage;

    #endregion

    /// <summary>
    /// notActive until interact is pressed, paused during the start delay and during each slide,
    /// active while moves are accepted, and success once the board is solved.
    /// </summary>
    private enum GameState
    {
        notActive,
        active,
        paused,
        success,
    }

    /// <summary>
    /// One record per grid cell. tile, isEmptyTile and the Correct target are swapped with the
    /// gap's cell when a piece slides, so correctPosition tells whether the piece now shown in this
    /// cell belongs there.
    /// </summary>
    [System.Serializable]
    private class GridTile
    {
        public RectTransform tileRoot;
        public RectTransform tile;
        public Sprite tileSprite;

        public XYCoords tileLocation;
        public bool movable;
        public bool isEmptyTile;
        public bool correctPosition;
        public int spriteID;

        public GridTile(RectTransform tileRoot, RectTransform tile, Sprite tileSprite, bool movable, bool isEmptyTile, bool correctPosition)
        {
            this.tileRoot = tileRoot;
            this.tile = tile;
            this.tileSprite = tileSprite;
            this.movable = movable;
            this.isEmptyTile = isEmptyTile;
            this.correctPosition = correctPosition;
        }

        /// <summary>
        /// Must be called after X, Y or the Correct values change, so that Coords and
        /// correctPosition stay current.
        /// </summary>
        public void UpdateCoordinates()
        {
            correctPosition = tileLocation.UpdateCords();//if true, then it should be done in the right place
        }
    }

    /// <summary>
    /// X is the 1-based column and Y the 1-based row, with row 1 at the top; Coords is the "X,Y"
    /// lookup key, and CorrectX/CorrectY are the solved cell of the piece this record holds.
    /// </summary>
    [System.Serializable]
    private struct XYCoords
    {
        public int X;
        public int Y;

        public int CorrectX;
        public int CorrectY;

        public string Coords;

        //Adjacency
        public string North;
        public string South;
        public string East;
        public string West;

        /// <summary>
        /// Rebuilds the key from X and Y, then reports whether the record is on its solved cell;
        /// X=2, Y=3 with Correct (2,3) gives "2,3" and true.
        /// </summary>
        public bool UpdateCords()
        {
            Coords = X + "," + Y;

            if (X == CorrectX && Y == CorrectY)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// North is the row above (Y-1) and South the row below (Y+1); East holds X-1 and West
        /// holds X+1. With the gap at (3,3) in a 3x3 grid, the keys are "3,2", "3,4", "2,3" and
        /// "4,3", and only "3,2" and "2,3" exist in the grid to be marked movable.
        /// </summary>
        public void UpdateAdjacentTileCoords(MiniGame_SlideyPiecesPuzzle Puzzle = null, bool IsEmptyTile = false)
        {
            North = X + "," + (Y - 1);//no Y's have to be flipped, as up/down is being used for input instead
            South = X + "," + (Y + 1);
            East = (X - 1) + "," + Y;
            West = (X + 1) + "," + Y;

            if (IsEmptyTile && Puzzle)
            {
                Puzzle.SetTileMovableStatus(North, true);
                Puzzle.SetTileMovableStatus(South, true);
                Puzzle.SetTileMovableStatus(East, true);
                Puzzle.SetTileMovableStatus(West, true);
            }
        }

        /// <summary>
        /// Reads the adjacency strings already stored, so it has to run before X and Y move on;
        /// Puzzle has to be passed in despite the null default.
        /// </summary>
        public void SetLocalTilesUnmovable(MiniGame_SlideyPiecesPuzzle Puzzle = null)
        {
            Puzzle.SetTileMovableStatus(North, false);
            Puzzle.SetTileMovableStatus(South, false);
            Puzzle.SetTileMovableStatus(East, false);
            Puzzle.SetTileMovableStatus(West, false);
        }
    }

    public override int Priority => 9000;

    /// <summary>
    /// Scratch copy of the gap cell's location, used during a slide to swap the Correct values.
    /// </summary>
    private XYCoords _TempCoords;
    /// <summary>
    /// Target cell built from the selector plus the input offset.
    /// </summary>
    private XYCoords _MoveAttempt;
    public override bool DefaultInputConsumption => true;
    private IEnumerator Start()
    {
        // Stops the room music that is playing by destroying its audio source object.
        if (SingletonMB<BonnieController>.Instance && SingletonMB<BonnieController>.Instance.GetSpringBonnie.sameRoomMusic.mixedAudio.PlayingSource != null)
        {
            Destroy(SingletonMB<BonnieController>.Instance.GetSpringBonnie.sameRoomMusic.mixedAudio.PlayingSource.gameObject);
        }
        if (SingletonMB<LocationManager>.Instance)
        {
            EVENT_IDENTIFIER = "Arcade/SlideyPiecePuzzle";
        }
        // Outside arcade mode, disables the AI, hides both characters and the HUD before the
        // puzzle runs.
        if (SingletonMB<GameManager>.Instance)
        {
            if (SingletonMB<BonnieController>.Instance)
            {
                SingletonMB<BonnieController>.Instance.DisableAI();
            }
            SingletonMB<GameManager>.Instance.Oswald.gameObject.SetActive(false);
            SingletonMB<GameManager>.Instance.SpringBonnie.gameObject.SetActive(false);
            SingletonMB<GameManager>.Instance.DisableHUD();
        }
        // Setup is delayed to the end of the first frame, after which the layout group is read and
        // resized.
        yield return new WaitForEndOfFrame();
        _GridParent_LG = _GridParent.GetComponent<GridLayoutGroup>();
        // 16 sprites give a 4x4 grid of 64px cells in a 256px panel; 9 give a 3x3 grid of 100px
        // cells in a 300px panel.
        switch (_GridImages.Count)
        {
            case 16:
                _GridSize = 4;
                _GridParent.SetWidth(256);
                _GridParent.SetHeight(256);
                _GridParent_LG.cellSize = new Vector2(64, 64);
                break;
            case 9:
                _GridSize = 3;
                _GridParent.SetWidth(300);
                _GridParent.SetHeight(300);
                _GridParent_LG.cellSize = new Vector2(100, 100);
                break;
            default:
                Debug.LogError("Amount of added sprites is incorrect, make sure it's either 16 or 9");
                yield return null;
                break;
        }
        // Keys equal list indexes; SetUpGrid later derives solved cells from them.
        for (var i = 0; i < _GridImages.Count; i++)
        {
            _SpriteDictionary.Add(i, _GridImages[i]);
        }
        SetUpGrid();
        // Selector starts on the top-left cell, which is never the gap because the gap is built in
        // the bottom-right cell.
        _SelectorCoordinates.X = 1;
        _SelectorCoordinates.Y = 1;
        _SelectorCoordinates.UpdateCords();
        MoveSelector(_SelectorCoordinates);
        _TileSelector.gameObject.SetActive(true);
        yield return new WaitForSeconds(.5f);
        // Cancel can end the game from half a second after setup onwards.
        allowEarlyExit = true;
        // Holds here until OnInteractInput sets paused, then waits half a second more before moves
        // are accepted.
        yield return new WaitUntil(() => _CurrentGameState == GameState.paused);//stops the game from updating before all other objects have been deactivated
        yield return new WaitForSeconds(.5f);
        _CurrentGameState = GameState.active;
    }

    private void SetUpGrid()
    {
        int x = 1;
        int y = 1;
        // numbers holds the sprite indexes 0 to TotalGridSize-2, which is 8 values for a 3x3 grid;
        // the gap's index is left out so the gap stays fixed in the last cell.
        var TotalGridSize = _GridSize * _GridSize;

        #region Randomize the list

        //Stolen from: https://stackoverflow.com/questions/5593327/randomize-a-list-of-integers-in-unity
        int[] numbers = Enumerable.Range(0, TotalGridSize - 1).ToArray();

        int correctX;
        int correctY;

        // Swaps each position with a random one, and reshuffles the whole array until isSolvable
        // accepts the order.
        do
        {
            for (int t = 0; t < numbers.Length; t++)
            {
                int tmp = numbers[t];
                int r = Random.Range(0, numbers.Length);
                int swapped = numbers[r];
                numbers[r] = tmp;
                numbers[t] = swapped;

            }
        }

        while (!isSolvable(numbers));
        #endregion

        for (int i = 0; i < numbers.Length; i++)
        {
            // Cells are filled row by row; after 8 pieces in a 3x3 grid, x and y are left at 3,3,
            // which is where the gap goes.
            if (x > _GridSize)
            {
                x = 1;
                y++;
            }
            // The key is the sprite's original index, and it fixes where this piece belongs.
            var sprite = _SpriteDictionary.ElementAt(numbers[i]);

            // Key 5 in a 3x3 grid gives column 5 % 3 = 2 and row 5 / 3 = 1, which become (3,2)
            // once shifted to 1-based.
            correctX = (sprite.Key % _GridSize);
            correctY = (sprite.Key / _GridSize);

            CreateTile(x, y, _SpriteDictionary[sprite.Key], correctX + 1, correctY + 1, sprite.Key);
            x++;
        }

        // The gap's solved cell is the last one; index 8 in a 3x3 grid gives (3,3).
        correctX = (TotalGridSize - 1) % _GridSize;
        correctY = (TotalGridSize - 1) / _GridSize;

        // The gap is created last so that its neighbours already exist in _GridDictionary when
        // CreateTile marks them movable.
        CreateTile(x, y, null, correctX + 1, correctY + 1, (TotalGridSize - 1));
    }

    /// <summary>
    /// With the gap fixed in the last cell, a piece order can be slid back into place only if its
    /// inversion count is even; [1,0,2,...] has one inversion and is rejected.
    /// </summary>
    bool isSolvable(int[] proposedOrder)
    {
        int getInversions(int[] tiles)
        {
            int inversions = 0;
            for (int i = 0; i < tiles.Length; i++)
            {
                int localNumberOfTilesComesBeforeButIsLarger = 0;
                for (int j = i + 1; j < tiles.Length; j++)
                {
                    if (tiles[i] > tiles[j])
                    {
                        localNumberOfTilesComesBeforeButIsLarger++;
                    }
                }
                inversions += localNumberOfTilesComesBeforeButIsLarger;
            }
            return inversions;
        }
        // If the number of inversions is even, the permutation is solvable
        return getInversions(proposedOrder) % 2 == 0;
    }

    /// <summary>
    /// The prefab instance is the cell root, and its first child holds the Image that shows the
    /// piece.
    /// </summary>
    private void CreateTile(int X, int Y, Sprite Image, int CorrectX, int CorrectY, int spriteID)
    {
        var tileRoot = Instantiate(_GridTilePrefab, _GridParent);
        var tile = tileRoot.transform.GetChild(0).GetComponent<Image>();

        GridTile NewTile = new(tile.transform.parent.GetComponent<RectTransform>(),
                               tile.transform.GetComponent<RectTransform>(),
                               Image, false, false, false);
        NewTile.tileLocation.CorrectX = CorrectX;
        NewTile.tileLocation.CorrectY = CorrectY;
        NewTile.spriteID = spriteID;


        tile.sprite = Image;

        // Both branches place the record at X,Y; a piece only needs correctPosition worked out,
        // while the gap also marks its neighbours movable and is hidden.
        if (Image != null)
        {
            NewTile.tileLocation.X = X;
            NewTile.tileLocation.Y = Y;
            NewTile.UpdateCoordinates();
        }
        else
        {
            NewTile.tileLocation.X = X;
            NewTile.tileLocation.Y = Y;
            NewTile.isEmptyTile = true;
            NewTile.UpdateCoordinates();//we can check these values if we want to give a general hint in regards to which piece is out
            NewTile.tileLocation.UpdateAdjacentTileCoords(this, true);
            tile.color = new Color(0, 0, 0, 0);
            // _EmptyTile is a distinct object, and assigning the struct copies the location, so
            // later moves of _EmptyTile leave this cell record's X and Y untouched.
            _EmptyTile = new GridTile(NewTile.tileRoot, NewTile.tile, null, true, false, false);
            _EmptyTile.tileLocation = NewTile.tileLocation;
        }
        _GridTiles.Add(NewTile);

        // Each "X,Y" is added once; adding a key that already exists would throw.
        _GridDictionary.Add(NewTile.tileLocation.Coords, NewTile);
    }

    /// <summary>
    /// Coords is the cell holding the selected piece, and EmptyCoords is the gap's cell.
    /// </summary>
    private IEnumerator MoveSelectedTile(string Coords, string EmptyCoords)//to make it easier to track swaps, I create two references
    {
        // Pausing blocks both move inputs until the slide has been checked.
        _CurrentGameState = GameState.paused;
        // The gap's invisible image is dropped straight into the piece's cell and centred there.
        _GridDictionary[EmptyCoords].tile.transform.SetParent(_GridDictionary[Coords].tileRoot);
        _GridDictionary[EmptyCoords].tile.anchoredPosition = Vector2.zero;

        // SetParent keeps the world position by default, so the tween below slides the piece from
        // its old cell to the centre of the gap's cell over 0.1s.
        _GridDictionary[Coords].tile.transform.SetParent(_GridDictionary[EmptyCoords].tileRoot);

        LeanTween.moveLocal(_GridDictionary[Coords].tile.gameObject, Vector3.zero, .1f);

        _GridDictionary[EmptyCoords].isEmptyTile = false;
        _GridDictionary[EmptyCoords].tile = _GridDictionary[Coords].tile;

        // The copy is needed because the gap cell's Correct values are overwritten before they are
        // handed to the piece's old cell.
        _TempCoords = _GridDictionary[EmptyCoords].tileLocation;

        // Solved targets travel with the images, so each cell's correctPosition reflects what it
        // now shows.
        _GridDictionary[EmptyCoords].tileLocation.CorrectX = _GridDictionary[Coords].tileLocation.CorrectX;
        _GridDictionary[EmptyCoords].tileLocation.CorrectY = _GridDictionary[Coords].tileLocation.CorrectY;

        _GridDictionary[Coords].tileLocation.CorrectX = _TempCoords.CorrectX;
        _GridDictionary[Coords].tileLocation.CorrectY = _TempCoords.CorrectY;

        _GridDictionary[Coords].isEmptyTile = true;
        _GridDictionary[Coords].tile = _GridDictionary[Coords].tileRoot.GetChild(0).GetRectTransform();

        // Recomputes correctPosition for both cells after the swap.
        _GridDictionary[EmptyCoords].UpdateCoordinates();
        _GridDictionary[Coords].UpdateCoordinates();

        _SlidePiece_Event?.Invoke();

        // Moves the gap record to the piece's old cell and refreshes which cells may slide.
        MoveEmptyTile(Coords);

        // The selector follows the moved piece to its new cell.
        MoveSelector(_GridDictionary[EmptyCoords].tileLocation);

        // Waits longer than the 0.1s tween so the slide finishes before success is checked.
        yield return new WaitForSeconds(.15f);

        // Win sequence: stop the clock, wait, show the success message with sound and a fade-in,
        // then record the win, stop the timer with the win flag set, and end through EndState.
        if (CheckSuccessState())
        {
            _GameSuccess_Event?.Invoke();
            _StopMusic.SetActive(true);
            _CurrentGameState = GameState.success;
            timerRef.StopTimer();
            yield return new WaitForSeconds(2f);
            _GameOverText.text = _GameOver_SuccessMessage;
            winSound.PlayAudio();
            LeanTween.alphaCanvas(GameOverUI, 1f, 1f);
            yield return new WaitForSeconds(2.5f);
            ActiveMinigameSuccess = true;
            timerRef.StopTimer(true);
            EndState();
            Debug.LogError("Success You Win!");
        }
        else
        {
            // Board not solved yet, so input resumes.
            _CurrentGameState = GameState.active;
            Debug.LogError("Puzzle still not correct!");
        }
    }

    /// <summary>
    /// The old neighbours are cleared before the gap moves; the cell the piece just left borders
    /// the new gap, so it is marked movable again straight after.
    /// </summary>
    private void MoveEmptyTile(string Coords)
    {
        _EmptyTile.tileLocation.SetLocalTilesUnmovable(this);

        // Reads single characters because X and Y never exceed 4, so a key is always three
        // characters; "2,3" gives X 2 and Y 3.
        _EmptyTile.tileLocation.X = (int)char.GetNumericValue(Coords[0]);
        _EmptyTile.tileLocation.Y = (int)char.GetNumericValue(Coords[2]);

        _EmptyTile.isEmptyTile = true;
        _EmptyTile.UpdateCoordinates();

        _EmptyTile.tileLocation.UpdateAdjacentTileCoords(this, true);
    }

    /// <summary>
    /// Coordinates is a struct copy, so stepping it here never changes the caller's value. Landing
    /// on the gap steps one more cell in Direction: from (1,2) with the gap at (2,2), right lands
    /// on (3,2). If that extra step would leave the grid, or Direction is -1, it returns false and
    /// the selector stays put.
    /// </summary>
    private bool MoveSelector(XYCoords Coordinates, int Direction = -1)
    {
        if (_GridDictionary.ContainsKey(Coordinates.Coords))
        {
            if (_GridDictionary[Coordinates.Coords].isEmptyTile)
            {
                if (Direction == -1)
                {
                    return false;
                }

                switch (Direction)
                {
                    case 0://up
                        if (Coordinates.Y - 1 >= 1)
                        {
                            Coordinates.Y--;
                            Coordinates.UpdateCords();
                        }
                        else
                        {
                            return false;
                        }
                        break;
                    case 1://down
                        if (Coordinates.Y + 1 <= _GridSize)
                        {
                            Coordinates.Y++;
                            Coordinates.UpdateCords();
                        }
                        else
                        {
                            return false;
                        }
                        break;
                    case 2://right
                        if (Coordinates.X + 1 <= _GridSize)
                        {
                            Coordinates.X++;
                            Coordinates.UpdateCords();
                        }
                        else
                        {
                            return false;
                        }
                        break;
                    case 3://left
                        if (Coordinates.X - 1 >= 1)
                        {
                            Coordinates.X--;
                            Coordinates.UpdateCords();
                        }
                        else
                        {
                            return false;
                        }
                        break;
                }
            }

            // Passing false places the selector in the cell's local layout instead of keeping its
            // world position.
            _TileSelector.SetParent(_GridDictionary[Coordinates.Coords].tileRoot, false);

            _TileHover_Event?.Invoke();
            _SelectorCoordinates.X = Coordinates.X;
            _SelectorCoordinates.Y = Coordinates.Y;
            _SelectorCoordinates.UpdateCords();
            return true;
        }

        // Keys off the grid, such as "0,1", end up here.
        return false;
    }

    /// <summary>
    /// Keys off the grid are ignored; the result is always false.
    /// </summary>
    private bool SetTileMovableStatus(string Coords, bool Status)
    {
        if (_GridDictionary.ContainsKey(Coords))
        {
            _GridDictionary[Coords].movable = Status;
        }

        return false;
    }

    /// <summary>
    /// The gap's cell record is checked too, so the board counts as solved only once the gap is
    /// back in the last cell.
    /// </summary>
    private bool CheckSuccessState()
    {
        foreach (var keyval in _GridDictionary)
        {
            if (!keyval.Value.correctPosition)
            {
                return false;
            }
        }
        ActiveMinigameSuccess = true;
        _CurrentGameState = GameState.success;
        return true;
    }

    /// <summary>
    /// Acts only on the first frame of a press while active. Vertical input is checked first, so a
    /// diagonal counts as up or down.
    /// </summary>
    public override bool OnMoveInput(InputAction.CallbackContext ctx)
    {
        if (_CurrentGameState == GameState.active && ctx.started)
        {
            var moveVal = ctx.ReadValue<Vector2>();
            int XOffset = 0;
            int YOffset = 0;
            int Value = -1;

            if (moveVal.y > 0)//moved up
            {
                // Up lowers Y because row 1 is the top row.
                YOffset = -1;
                // The codes 0 to 3 match the cases in MoveSelector's switch; with no direction,
                // Value stays -1 and the target is the current cell.
                Value = 0;//used to select directions in movement
            }
            else if (moveVal.y < 0)//moved down
            {
                YOffset = 1;
                Value = 1;//used to select directions in movement
            }
            else if (moveVal.x > 0)//moved right
            {
                XOffset = 1;
                Value = 2;//used to select directions in movement
            }
            else if (moveVal.x < 0)//moved left
            {
                XOffset = -1;
                Value = 3;//used to select directions in movement
            }

            //The Y offsets have to be inverted for the Coordinates to be calculated correctly
            _MoveAttempt.X = _SelectorCoordinates.X + XOffset;
            _MoveAttempt.Y = _SelectorCoordinates.Y + YOffset;

            _MoveAttempt.UpdateCords();

            MoveSelector(_MoveAttempt, Value);
        }

        return false;
    }

    public override bool OnHoldBreathInput(InputAction.CallbackContext ctx)
    {
        if (_CurrentGameState == GameState.active && ctx.performed)
        {
            // Only cells next to the gap are flagged movable, so only those pieces can slide.
            if (_GridDictionary[_SelectorCoordinates.Coords].movable)
            {
                StartCoroutine(MoveSelectedTile(_SelectorCoordinates.Coords, _EmptyTile.tileLocation.Coords));
            }
        }
        return false;
    }

    /// <summary>
    /// Starting sets paused, which releases the WaitUntil in Start, and starts the visible timer.
    /// </summary>
    public override bool OnInteractInput(InputAction.CallbackContext ctx)
    {
        if (_CurrentGameState == GameState.notActive)//Start
        {
            LeanTween.alphaCanvas(_FooterUI, 0f, 1f);
            OnStartMinigame();
            _CurrentGameState = GameState.paused;
            timerRef.gameObject.SetActive(true);
            highscoreTimerRef.SetActive(true);
            timerRef.StartTimer();
        }
        return false;
    }

    /// <summary>
    /// Runs the win sequence without checking the board.
    /// </summary>
    public void DebugEndGame()
    {
        StartCoroutine(DebugWin());
    }

    IEnumerator DebugWin()
    {
        _GameSuccess_Event?.Invoke();
        _StopMusic.SetActive(true);
        _CurrentGameState = GameState.success;
        timerRef.StopTimer();
        yield return new WaitForSeconds(2f);
        _GameOverText.text = _GameOver_SuccessMessage;
        winSound.PlayAudio();
        LeanTween.alphaCanvas(GameOverUI, 1f, 1f);
        yield return new WaitForSeconds(2.5f);
        ActiveMinigameSuccess = true;
        timerRef.StopTimer(true);
        EndState();
        Debug.LogError("Success You Win!");
    }

    /// <summary>
    /// A right mouse click on cancel is ignored; otherwise the game ends as a failure once
    /// allowEarlyExit has been set.
    /// </summary>
    public override bool OnCancelInput(InputAction.CallbackContext ctx)
    {
        if (ctx.action.activeControl.ToString() == "Button:/Mouse/rightButton")
        {
            return false;
        }

        if (ctx.performed && allowEarlyExit)
        {
            MinigameFailure();
            _StopMusic.SetActive(true);
            EndMinigame();
            Debug.Log("EarlyExitFix");
        }
        return false;
    }

    /// <summary>
    /// On the first win in a save, isSlideyPuzzleBeaten is set to 1 and the alternative music is
    /// unlocked; once that flag is 1, later wins skip the unlock.
    /// </summary>
    public override void EndMinigame()
    {
        GlobalSave.Current.SetInt("SlideyPiecesPuzzleCurrentScore", 1);

        //Alternative music unlock black magic.
        if (GlobalSave.Current.GetInt("SlideyPiecesPuzzleCurrentScore") == 1 && GlobalSave.Current.GetInt("isSlideyPuzzleBeaten") == 0 && getHasWon())
        {
            GlobalSave.Current.SetInt("isSlideyPuzzleBeaten", 1);
            AudioManager.Instance?.SlideyPiecesAltMusic();

            AlternativeMusicManager.UnlockAlternativeMusic("Slidey Pieces Puzzle");
        }

        base.EndMinigame();
    }


    /// <summary>
    /// Reports success or failure from ActiveMinigameSuccess. With no GameManager (arcade mode), it
    /// queues this scene to load in Single mode, then shows the endscreen.
    /// </summary>
    protected void EndState()
    {
        if (!ActiveMinigameSuccess)
        {
            MinigameFailure();
        }
        else
        {
            MinigameSuccess();
        }
        if (!GameManager.Instance) //Arcade mode usage
        {
            SceneFader.LoadSceneMode = UnityEngine.SceneManagement.LoadSceneMode.Single;
            QueuedCinematics = gameObject.scene.name;
        }
        _StopMusic.SetActive(true);
        ArcadeEndscreen.Begin();
    }

    /// <summary>
    /// Stopped without a flag when the win begins, then stopped with true to show the final time
    /// and submit the high score.
    /// </summary>
    [SerializeField] MiniGame_SlideyTimer timerRef;

    [SerializeField] GameObject highscoreTimerRef;
}
