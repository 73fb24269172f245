/*
 * Runs a hex-grid bubble shooter. It keeps a fixed rows-by-columns grid of reusable bubble
 * objects, and only their BubbleType changes, with -1 meaning empty. The player bubble flies along
 * its facing until it touches the top wall or a grid bubble, then SnapBubble places its type in a
 * cell and checks the bottom active row for game over. SnapBubble then either starts
 * RemoveCluster, which bursts the group, drops floating groups, scores and checks for a cleared
 * grid, or counts a miss and reloads through SetNextBubbles. Cell positions and neighbor lookups
 * both depend on the shared rowOffset parity, firstBubblePosition and numberOfRows;
 * AddBubblesAtTop and ShiftBubblesDown change these, and CreateLevel restores the values recorded
 * in Awake, so Awake must run first.
 */
using UnityEngine.Events;

using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class SBubbleShooterBase : MonoBehaviour
{
    #region Public Delegates/Events

    /// <summary>
    /// Passed through MoveMade: SUCCESSFUL only when a snap forms a same-type group of three or
    /// more, UNSUCCESSFUL for every other snap, including one where no empty cell was found.
    /// </summary>
    public enum MoveType
    {
        SUCCESSFUL = 0,
        UNSUCCESSFUL = 1
    }

    public delegate void MoveMadeDelegate(MoveType moveType);
    public event MoveMadeDelegate MoveMade;

    public delegate void BubblesFinishedDelegate();
    /// <summary>
    /// Raised by RemoveCluster only when no active cell holds a bubble after a burst and its drops
    /// have finished.
    /// </summary>
    public event BubblesFinishedDelegate BubblesFinished;

    public delegate void GameOverDelegate();
    /// <summary>
    /// Raised by CheckForGameOver each time it finds a bubble in the bottom active row.
    /// </summary>
    public event GameOverDelegate GameOver;

    public delegate void PauseDelegate(bool isPaused);
    /// <summary>
    /// Called with true by PauseGame and with false by ResumeGame.
    /// </summary>
    public event PauseDelegate GamePaused;

    #endregion

    #region Public Members
    public GameObject player;
    // The bubble used at the player bubble position
    public GameObject playerBubblePrefab;
    // The bubble used in the grid and at the next position
    public GameObject bubblePrefab;

    /// <summary>
    /// Instantiated four times in Awake for the preview bubbles lined up to the left of the next
    /// bubble spawn point.
    /// </summary>
    public GameObject nextPlayerBubblePrefab;

    public Text addScoreText;
    /// <summary>
    /// Holds only the most recent score popup; each burst instantiates a new one.
    /// </summary>
    private Text tempAddScoreText;

    [SerializeField]
    private Transform playerBubbleSpawnPoint;
    [SerializeField]
    private Transform nextBubbleSpawnPoint;

    // The amount of rows of bubbles
    public int numberOfRows;
    // The amount of columns of bubbles
    public int numberOfColumns;

    // The amount of points to add to a player's score per bubble burst
    public int scorePerBubbleBurst = 20;
    // The amount of points to add to a player's score per bubble dropped
    public int scorePerBubbleDrop = 10;

    // The width of the bubble, used to position the bubbles
    public float bubbleWidth;
    // The height of the bubble, used to position the bubbles
    public float bubbleHeight;
    // The height of the rows, used to position the bubbles
    public float rowHeight;
    // The position of the first bubble, used to position the bubbles
    public Vector2 firstBubblePosition;

    // A list of sprites that can be used for the bubbles
    public List<Sprite> bubbleSprites;

    // The speed of the player bubble
    public float bubbleMoveSpeed;
    // The speed of the bubbles dropping
    public float bubbleDropSpeed;

    // Boundaries surrounding the game world
    public Transform leftBoundary;
    public Transform rightBoundary;
    public Transform topBoundary;

    // The animation used for loading the player bubble
    public AnimationClip bubbleLoadAnim;
    // The animation used for loading the next bubble
    public AnimationClip nextBubbleAppearAnim;

    // The pooler used for burst visual effects
    [SerializeField]
    private ObjectPooler bubbleBurstFXPooler;

    // The colormappings that maps bubble colors effects to the bubbles
    public ColorMappings colorMappings;

    // The sprite to use for the bubbles in the game over animation
    public Sprite gameOverBubbleSprite;

    // Reference to the UI
    [SerializeField]
    private SGameUI gameUI;

    [SerializeField]
    private AudioClip shiftBubblesDownSound;

    /// <summary>
    /// Capacity of the active rows, not the number of occupied cells; it drops when
    /// ShiftBubblesDown lowers numberOfRows.
    /// </summary>
    public int TotalBubbles
    {
        get
        {
            return numberOfRows * numberOfColumns;
        }
    }

    /// <summary>
    /// Incremented on every snap, whether or not the bubble found a cell; reset by CreateLevel.
    /// </summary>
    public int TotalMovesCount { get; private set; }

    /// <summary>
    /// Counts snaps that formed no group of three, including snaps that found no free cell.
    /// </summary>
    public int UnsuccessfulMovesCount { get; private set; }

    private int score;
    /// <summary>
    /// The setter pushes every change to the UI; Start adds to the backing field directly, so that
    /// addition does not go through the setter.
    /// </summary>
    public int Score
    {
        get { return score; }
        set
        {
            score = value;
            gameUI.SetScoreTxt(score.ToString());
        }
    }

    public Bubble[][] Bubbles
    {
        get {
            return bubbles;
        }
    }

    /// <summary>
    /// Null while the player bubble is empty (type -1), for example between a snap and the next
    /// reload.
    /// </summary>
    public Sprite PlayerBubbleSprite
    {
        get
        {
            if (playerBubble.BubbleType < 0 || playerBubble.BubbleType >= bubbleSprites.Count)
            {
                return null;
            }

            return bubbleSprites[playerBubble.BubbleType];
        }
    }

    /// <summary>
    /// False from the start of a shot until SetNextBubbles finishes the load animation; ShootBubble
    /// itself only checks IsMoving, so callers must read this.
    /// </summary>
    public bool CanShootBubble
    {
        get
        {
            return canShootBubble;
        }
    }

    public bool IsGamePaused
    {
        get
        {
            return isGamePaused;
        }
    }

    public bool IsGameOver
    {
        get
        {
            return isGameOver;
        }
    }

    #endregion

    #region Private Members

    private GameObject bubblesHolder;
    private Bubble[][] bubbles;
    private Bubble playerBubble;
    private Bubble nextBubble;
    private Bubble nextBubble2;
    private Bubble nextBubble3;
    private Bubble nextBubble4;
    private Bubble nextBubble5;
    private Animation playerBubbleAnim;
    private Animation nextBubbleAnim;

    /// <summary>
    /// Either 0 or 1, flipped by AddBubblesAtTop. A row whose (row + rowOffset) is odd sits half a
    /// bubble to the right, in GetBubblePosition, GetBubbleIndex and GetNeighbors alike.
    /// </summary>
    private int rowOffset;
    private float leftBoundaryWidth, rightBoundaryWidth, topBoundaryHeight;

    /// <summary>
    /// Recorded in Awake so CreateLevel can undo the compression done by ShiftBubblesDown.
    /// </summary>
    private int initialRows;
    private float initialFirstBubblePosY;
    private float initialTopBoundaryPosY;

    /// <summary>
    /// Both are filled in Awake in colorMappings order; RemoveCluster indexes textures by bubble
    /// type, so mapping index i must correspond to type i.
    /// </summary>
    private List<Gradient> bubbleBurstFXGradients;
    private List<Texture2D> textures;

    /// <summary>
    /// Incremented by each DropBubble completion callback; RemoveCluster resets it and waits until
    /// it reaches the number of bubbles it dropped.
    /// </summary>
    private int bubblesDropped;

    private bool canShootBubble;

    private bool isGamePaused;

    private bool isGameOver;

    private bool editMode;

    private AudioSource audioSource;

    /// <summary>
    /// Two tables of six {column, row} deltas. Table 0 is for unshifted rows, whose diagonal
    /// neighbors are at j-1 and j; table 1 is for shifted rows, whose diagonals are at j and j+1.
    /// GetNeighbors picks the table by (row + rowOffset) % 2.
    /// </summary>
    private int[][][] neighborsoffsets = new int[][][]
    {
        new int[][]
        {
            new int[] {1, 0}, new int[] {0, 1},
            new int[] {-1, 1}, new int[] {-1, 0},
            new int[] {-1, -1}, new int[] {0, -1}
        },
        new int[][]
        {
            new int[] {1, 0}, new int[] {1, 1},
            new int[] {0, 1}, new int[] {-1, 0},
            new int[] {0, -1}, new int[] {1, -1}
        }
    };
    
    private ObjectShaker objectShaker;

    /// <summary>
    /// Applied to the next and preview bubbles by every SetNextBubbles call that gets past its
    /// early returns.
    /// </summary>
    private Vector3 scale = new Vector3(0.7f, 0.7f, 0.7f);
    /// <summary>
    /// Cycles 3, 2, 1, 4 in SnapBubble and sets how many previews (three, two, one, four) get type
    /// 1 once all previews have been hidden; it starts at 3.
    /// </summary>
    private int loop = 3;

    #endregion

    private void Awake()
    {
        // Sizes measured from the prefab's renderer replace whatever bubbleWidth and bubbleHeight
        // were set to in the inspector.
        bubbleWidth = Utils.GetWidthByRenderer(bubblePrefab);
        bubbleHeight = Utils.GetHeightByRenderer(bubblePrefab);

        leftBoundaryWidth = Utils.GetWidthByBoxCollider(leftBoundary.gameObject);
        rightBoundaryWidth = Utils.GetWidthByBoxCollider(rightBoundary.gameObject);
        // Side walls are measured by collider width and the top wall by renderer height;
        // ShootBubbleCo uses half of each as the wall's thickness in its hit tests.
        topBoundaryHeight = Utils.GetHeightByRenderer(topBoundary.gameObject);

        this.audioSource = GetComponent<AudioSource>();

        // Builds the grid before anything reads bubbles. The array is sized from the inspector row
        // count and never resized, which is why numberOfRows may later shrink but is never raised
        // above initialRows.
        InitBubblesGrid();

        GameObject playerBubbleGO = Instantiate(playerBubblePrefab, playerBubbleSpawnPoint.position, Quaternion.identity);
        playerBubble = playerBubbleGO.GetComponent<Bubble>();
        playerBubbleAnim = playerBubbleGO.GetComponent<Animation>();

        // The next bubble comes from the same prefab as the player bubble; SetNextBubbles copies
        // its type into the player bubble and plays the load and appear animations on these two.
        GameObject nextBubbleGO = Instantiate(playerBubblePrefab, nextBubbleSpawnPoint.position, Quaternion.identity);
        nextBubble = nextBubbleGO.GetComponent<Bubble>();
        nextBubbleAnim = nextBubbleGO.GetComponent<Animation>();

        var nextBubblePos = nextBubbleSpawnPoint.position;


        // Previews sit 0.45, 0.9, 1.35 and 1.8 units left of the next spawn point; SnapBubble
        // hides them on misses starting from the farthest, nextBubble5.
        GameObject nextBubble2GO = Instantiate(nextPlayerBubblePrefab, new Vector3(nextBubblePos.x - 0.45f, nextBubblePos.y, nextBubblePos.z), Quaternion.identity);
        nextBubble2 = nextBubble2GO.GetComponent<Bubble>();


        GameObject nextBubble3GO = Instantiate(nextPlayerBubblePrefab, new Vector3(nextBubblePos.x - 0.9f, nextBubblePos.y, nextBubblePos.z), Quaternion.identity);
        nextBubble3 = nextBubble3GO.GetComponent<Bubble>();

        GameObject nextBubble4GO = Instantiate(nextPlayerBubblePrefab, new Vector3(nextBubblePos.x - 1.35f, nextBubblePos.y, nextBubblePos.z), Quaternion.identity);
        nextBubble4 = nextBubble4GO.GetComponent<Bubble>();

        GameObject nextBubble5GO = Instantiate(nextPlayerBubblePrefab, new Vector3(nextBubblePos.x - 1.8f, nextBubblePos.y, nextBubblePos.z), Quaternion.identity);
        nextBubble5 = nextBubble5GO.GetComponent<Bubble>();


        initialRows = numberOfRows;
        initialFirstBubblePosY = firstBubblePosition.y;
        initialTopBoundaryPosY = topBoundary.position.y;

        bubbleBurstFXGradients = new List<Gradient>();
        textures = new List<Texture2D>();

        // Builds parallel lists in mapping order, so mapping index equals bubble type.
        for (int i = 0; i < colorMappings.mappings.Count; i++)
        {
            bubbleBurstFXGradients.Add(colorMappings.mappings[i].bubbleBurstFXGradient);
            textures.Add(colorMappings.mappings[i].texture);
        }

        // Added at runtime and used only by ShakeBubblesUntil.
        objectShaker = gameObject.AddComponent<ObjectShaker>();
    }

    private void Start()
    {
        // UpdateCookie later reads this text back as the best score to compare against.
        GameObject.Find("BestScore").GetComponent<Text>().text = GameData.instance.LoadScore().ToString();
        // The stored current score is displayed only when the flag is "Y", but it is added to the
        // score field in every case.
        if (GameData.instance.flag.Equals("Y"))
        {
            GameObject.Find("Score/Value").GetComponent<Text>().text = GameData.instance.currentScore.ToString();
        }
        score += GameData.instance.currentScore;
    }
    // Tells the controller to fire the player bubble
    public void ShootBubble()
    {
        // A second call during a flight is ignored because IsMoving is still true.
        if (playerBubble.IsMoving == false)
        {
            StartCoroutine(ShootBubbleCo());
        }
    }

    /// <summary>
    /// Advances the bubble one step per frame. The flight ends when SnapBubble clears IsMoving
    /// after a top-wall hit, or at the yield break after a grid hit.
    /// </summary>
    private IEnumerator ShootBubbleCo()
    {
        // The bubble moves until it is snapped
        canShootBubble = false;
        playerBubble.IsMoving = true;

        Transform playerBubbleTransform = playerBubble.transform;

        // Takes the aim from the player object; the bubble then travels along its own up vector.
        playerBubbleTransform.rotation = player.transform.rotation;

        while (playerBubble.IsMoving)
        {
            // Move the bubble position according to its rotation
            playerBubbleTransform.position += playerBubbleTransform.up * Time.deltaTime * bubbleMoveSpeed;

            // Check if the player bubble has hit the left or right boundaries
            if (playerBubbleTransform.position.x - bubbleWidth / 2.0f - leftBoundaryWidth / 2.0f <= leftBoundary.position.x)
            {
                // The player bubble has hit the left boundary so change its rotation angle and make it bounce
                Vector3 rotationAngles = playerBubbleTransform.rotation.eulerAngles;
                rotationAngles.z *= -1.0f;
                playerBubbleTransform.rotation = Quaternion.Euler(rotationAngles);

                // Set position so the bubble does not end up outside of the wall
                float newX = leftBoundary.position.x + bubbleWidth / 2.0f + leftBoundaryWidth / 2.0f;
                playerBubbleTransform.position = new Vector3(newX, playerBubbleTransform.position.y, playerBubbleTransform.position.z);
            }
            else if (playerBubbleTransform.position.x + bubbleWidth / 2.0f + rightBoundaryWidth / 2.0f >= rightBoundary.position.x)
            {
                // The player bubble has hit the right boundary so change its rotation angle and make it bounce
                Vector3 rotationAngles = playerBubbleTransform.rotation.eulerAngles;
                rotationAngles.z *= -1.0f;
                playerBubbleTransform.rotation = Quaternion.Euler(rotationAngles);

                // Set position so the bubble does not end up outside of the boundary
                float newX = rightBoundary.position.x - bubbleWidth / 2.0f - rightBoundaryWidth / 2.0f;
                playerBubbleTransform.position = new Vector3(newX, playerBubbleTransform.position.y, playerBubbleTransform.position.z);
            }

            // Check for top collisions
            if (playerBubbleTransform.position.y + bubbleHeight / 2.0f + topBoundaryHeight / 2.0f >= topBoundary.position.y)
            {
                // The player bubble has hit the top boundary
                float newY = topBoundary.position.y - bubbleHeight / 2.0f - topBoundaryHeight / 2.0f;
                playerBubbleTransform.position = new Vector3(playerBubbleTransform.position.x, newY, playerBubbleTransform.position.z);

                SnapBubble(playerBubble);
            }

            // Check for bubble collisions
            for (int i = 0; i < numberOfRows; i++)
            {
                for (int j = 0; j < numberOfColumns; j++)
                {
                    Bubble bubble = bubbles[i][j];

                    // Skip empty spots in the grid
                    if (bubble.BubbleType < 0)
                    {
                        continue;
                    }

                    // Check for a collision
                    Vector2 bubblePos = GetBubblePosition(i, j);

                    // The bubble is snapped at its current position, so GetBubbleIndex rounds it
                    // to the nearest cell, and any occupied cell is then resolved inside
                    // SnapBubble.
                    if (Utils.DoCirclesIntersect(playerBubbleTransform.position.x, playerBubbleTransform.position.y, bubbleWidth / 2.0f, bubblePos.x, bubblePos.y, bubbleWidth / 2.0f))
                    {
                        SnapBubble(playerBubble);
                        yield break;
                    }
                }
            }
            
            yield return new WaitForEndOfFrame();
        }
    }

    // Returns the local position for the bubble given its row and column index
    private Vector2 GetBubblePosition(int bubbleRow, int bubbleColumn)
    {
        // Example with width 0.5 and rowHeight 0.44: row 1, column 2, rowOffset 0 gives x = 1.0 +
        // 0.25 = 1.25 right of firstBubblePosition and y = 0.44 below it.
        float x = bubbleColumn * bubbleWidth;
        if ((bubbleRow + rowOffset) % 2 == 1)
        {
            x += bubbleWidth / 2.0f;
        }

        float y = bubbleRow * rowHeight;

        Vector2 position = firstBubblePosition;
        position.x += x;
        position.y -= y;

        return position;
    }

    // Gets the indices in the bubbles grid for the given position
    public Index2D GetBubbleIndex(Vector2 bubblePosition)
    {
        // Normalize the position, so that (x=0, y=0) would be the first bubble position in the grid
        bubblePosition.x += Mathf.Abs(firstBubblePosition.x);
        bubblePosition.y -= firstBubblePosition.y;

        Index2D index = new Index2D();

        // The absolute value maps points above the first row to positive row numbers too; e.g. 0.9
        // below with rowHeight 0.44 gives 2.05, rounded to row 2.
        index.i = Mathf.RoundToInt(Mathf.Abs(bubblePosition.y / rowHeight));

        float padding = 0.0f;
        if ((index.i + rowOffset) % 2 == 1)
        {
            padding = bubbleWidth / 2.0f;
        }

        // The result can fall outside the grid, for example -1 left of the first column;
        // SnapBubble clamps it.
        index.j = Mathf.RoundToInt((bubblePosition.x - padding) / bubbleWidth);

        return index;
    }

    // Initializes the bubbles grid
    public void InitBubblesGrid()
    {
        // The holder is created only once; ShakeBubblesUntil shakes this transform, which moves
        // every grid bubble together.
        if (bubblesHolder == null)
        {
            bubblesHolder = new GameObject("BubblesHolder");
        }

        bubbles = new Bubble[numberOfRows][];
        for (int i = 0; i < numberOfRows; i++)
        {
            Bubble[] bubbleRow = new Bubble[numberOfColumns];
            for (int j = 0; j < numberOfColumns; j++)
            {
                // Every cell gets an object, including empty ones. Emptiness is only BubbleType
                // -1, so later changes reuse these objects instead of creating or destroying them.
                GameObject bubbleGO = Instantiate(bubblePrefab, bubblesHolder.transform);
                Bubble bubble = bubbleGO.GetComponent<Bubble>();

                // These indices never change, because types move between objects rather than
                // objects between cells; GetNeighbors and FindFloatingClusters rely on them.
                bubble.IndexI = i;
                bubble.IndexJ = j;

                bubbleRow[j] = bubble;

                // Set the position
                bubble.transform.position = GetBubblePosition(i, j);
            }

            bubbles[i] = bubbleRow;
        }
    }

    /// <summary>
    /// Returns false for null or wrongly sized data, and in that case changes nothing except
    /// restoring numberOfRows. Only the first row's length is checked against numberOfColumns.
    /// </summary>
    public bool CreateLevel(List<List<int>> bubbleTypes)
    {
        if (bubbleTypes == null)
        {
            return false;
        }

        // Restored before validation, so data sized for the original row count is accepted even
        // after ShiftBubblesDown has shrunk the grid.
        numberOfRows = initialRows;

        if (bubbleTypes.Count != numberOfRows || (bubbleTypes.Count > 0 && bubbleTypes[0].Count != numberOfColumns))
        {
            Debug.LogError("INVALID LEVEL DATA PROVIDED.");
            return false;
        }

        firstBubblePosition.y = initialFirstBubblePosY;
        topBoundary.position = new Vector3(topBoundary.position.x, initialTopBoundaryPosY, topBoundary.position.z);

        rowOffset = 0;

        TotalMovesCount = 0;
        UnsuccessfulMovesCount = 0;

        // Runs after the first position and rowOffset are reset, so every bubble returns to its
        // starting layout.
        UpdateBubblePositions();

        isGameOver = false;
        canShootBubble = true;

        for (int i = 0; i < numberOfRows; i++)
        {
            for (int j = 0; j < numberOfColumns; j++)
            {
                int bubbleType = bubbleTypes[i][j];

                SetBubbleType(bubbles[i][j], bubbleType);
            }
        }

        // In edit mode the player and next bubbles are left untouched.
        if (!editMode)
        {
            SetNextBubbles(true);
        }

        return true;
    }

    // Updates the bubble positions when moving the grid downwards
    private void UpdateBubblePositions()
    {
        // Only active rows are repositioned; rows cut off by ShiftBubblesDown stay where they
        // were.
        for (int i = 0; i < numberOfRows; i++)
        {
            for (int j = 0; j < numberOfColumns; j++)
            {
                GameObject bubbleGo = bubbles[i][j].gameObject;

                if (bubbleGo != null)
                {
                    bubbleGo.transform.position = GetBubblePosition(i, j);
                }
            }
        }
    }

    // Snaps a single bubble to the grid
    public void SnapBubble(Bubble bubbleToSnap)
    {
        // Stop the bubble movement
        bubbleToSnap.IsMoving = false;

        // Get the bubble grid index
        Index2D index = GetBubbleIndex(bubbleToSnap.transform.position);

        // Clamping keeps a snap beside the walls or above the top inside the grid, e.g. a column
        // index of -1 becomes 0.
        if (index.i < 0)
        {
            index.i = 0;
        }
        if (index.i >= numberOfRows)
        {
            index.i = numberOfRows - 1;
        }
        if (index.j < 0)
        {
            index.j = 0;
        }
        if (index.j >= numberOfColumns)
        {
            index.j = numberOfColumns - 1;
        }

        bool validPosition = false;

        // try to find a empty position in this column
        if (bubbles[index.i][index.j].BubbleType != -1)
        {
            for (int i = index.i + 1; i < numberOfRows; i++)
            {
                if (bubbles[i][index.j].BubbleType == -1)
                {
                    index.i = i;
                    validPosition = true;                    
                    break;
                }
            }            
        }
        else
        {
            validPosition = true;
        }

        // Counted whether or not the bubble found a cell.
        TotalMovesCount++;

        if (validPosition)
        {
            // Update the grid
            SetBubbleType(bubbles[index.i][index.j], bubbleToSnap.BubbleType);

            // Update the player and next bubbles
            SetBubbleType(playerBubble, -1);

            playerBubble.transform.position = playerBubbleSpawnPoint.position;

            // Game over is checked before matching, so a bubble landing in the bottom active row
            // ends the game even if it would complete a group; no MoveMade is raised then.
            if (CheckForGameOver())
            {
                return;
            }

            // Find clusters
            List<Bubble> cluster = FindCluster(index.i, index.j, true, true, false);
            if (cluster.Count >= 3)
            {
                // RemoveCluster calls SetNextBubbles once the drops finish, so this path returns
                // early and skips the miss bookkeeping.
                StartCoroutine(RemoveCluster(cluster, 5));

                if (MoveMade != null)
                {
                    MoveMade(MoveType.SUCCESSFUL);
                }

                return;
            }

            // A miss hides one preview, starting with the farthest, nextBubble5, and moving
            // inward.
            if (nextBubble5.gameObject.activeInHierarchy)
            {
                nextBubble5.gameObject.SetActive(false);
            }
            else if (nextBubble4.gameObject.activeInHierarchy)
            {
                nextBubble4.gameObject.SetActive(false);
            }
            else if (nextBubble3.gameObject.activeInHierarchy)
            {
                nextBubble3.gameObject.SetActive(false);
            }
            else if (nextBubble2.gameObject.activeInHierarchy)
            {
                nextBubble2.gameObject.SetActive(false);
            }
            else if (nextBubble.gameObject.activeInHierarchy)
            {
                // Reached only when all four previews are hidden; loop decides how many previews
                // get type 1 and then steps to the next count.
                switch (loop)
                {
                    case 4:
                        nextBubble2.SetBubbleType(1);
                        nextBubble3.SetBubbleType(1);
                        nextBubble4.SetBubbleType(1);
                        nextBubble5.SetBubbleType(1);
                        loop = 3;
                        break;
                    case 3:
                        nextBubble2.SetBubbleType(1);
                        nextBubble3.SetBubbleType(1);
                        nextBubble4.SetBubbleType(1);
                        loop = 2;
                        break;
                    case 2:
                        nextBubble2.SetBubbleType(1);
                        nextBubble3.SetBubbleType(1);
                        loop= 1;
                        break;
                    case 1:
                        nextBubble2.SetBubbleType(1);
                        loop = 4;
                        break;
                    default:
                        break;
                }
            }
        }

        // Reached both for a snap with no free cell and for a snap with no group of three.
        UnsuccessfulMovesCount++;

        if (MoveMade != null)
        {
            MoveMade(MoveType.UNSUCCESSFUL);
        }


        // Moves the next bubble into the player slot and plays the reload animation.
        SetNextBubbles();
    }

    // Finds a bubble cluster using flood fill
    private List<Bubble> FindCluster(int i, int j, bool matchType, bool reset, bool skipRemoved)
    {
        if (reset)
        {
            ResetProcessed();
        }

        Bubble startBubble = bubbles[i][j];
        
        List<Bubble> nodesToCheck = new List<Bubble>();
        nodesToCheck.Add(startBubble);

        // Bubbles are marked when they are queued, so each one enters the stack at most once per
        // pass.
        startBubble.IsProcessed = true;

        // data structure, Last In First Out LIFO, OpenClosedList
        List<Bubble> cluster = new List<Bubble>();
        while (nodesToCheck.Count > 0)
        {
            Bubble checkBubble = nodesToCheck[nodesToCheck.Count - 1];
            nodesToCheck.RemoveAt(nodesToCheck.Count - 1);

            // Empty cells are visited but never expanded, so groups connect only through occupied
            // cells.
            if (checkBubble.BubbleType == -1)
            {
                continue;
            }

            // Bubbles marked for bursting count as empty, so floating detection ignores them.
            if (skipRemoved && checkBubble.IsRemoved)
            {
                continue;
            }

            // With matchType false any occupied neighbor is followed. With it true, bubbles of
            // another type are marked processed but neither added nor expanded; an empty start
            // bubble yields an empty list.
            if (!matchType || checkBubble.BubbleType == startBubble.BubbleType)
            {
                cluster.Add(checkBubble);

                List<Bubble> neighbors = GetNeighbors(checkBubble);
                for (int n = 0; n < neighbors.Count; n++)
                {
                    if (neighbors[n].IsProcessed == false)
                    {
                        nodesToCheck.Add(neighbors[n]);
                        neighbors[n].IsProcessed = true;
                    }
                }
            }
        }

        return cluster;
    }

    // Finds a cluster of floating bubbles using flood fill
    public List<List<Bubble>> FindFloatingClusters()
    {
        // Reset once here; FindCluster is then called with reset false, so processed flags carry
        // across start cells and each bubble belongs to at most one component.
        ResetProcessed();

        List<List<Bubble>> clusters = new List<List<Bubble>>();

        for (int i = 0; i < numberOfRows; i++)
        {
            for (int j = 0; j < numberOfColumns; j++)
            {
                Bubble bubble = bubbles[i][j];

                if (bubble.IsProcessed == false)
                {
                    // An empty or removed start cell gives an empty list and is skipped.
                    List<Bubble> cluster = FindCluster(i, j, false, false, true);

                    if (cluster.Count > 0)
                    {
                        bool isFloating = true;

                        // If one of the bubbles is on the first row then it is not floating
                        for (int c = 0; c < cluster.Count; c++)
                        {
                            // A component touching row 0 hangs from the top; e.g. a group
                            // occupying only rows 3 and 4 is returned as floating.
                            if (cluster[c].IndexI == 0)
                            {
                                isFloating = false;
                                break;
                            }
                        }

                        if (isFloating)
                        {
                            clusters.Add(cluster);
                        }
                    }
                }
            }
        }

        return clusters;
    }

    // Resets the processed flags
    private void ResetProcessed()
    {
        for (int i = 0; i < numberOfRows; i++)
        {
            for (int j = 0; j < numberOfColumns; j++)
            {
                bubbles[i][j].IsProcessed = false;
            }
        }
    }
    
    // Resets the removed flags
    private void ResetRemoved()
    {
        for (int i = 0; i < numberOfRows; i++)
        {
            for (int j = 0; j < numberOfColumns; j++)
            {
                bubbles[i][j].IsRemoved = false;
            }
        }
    }

    // Returns the neighbor bubbles of the specified bubble
    private List<Bubble> GetNeighbors(Bubble bubble)
    {
        // Example with rowOffset 0: row 2, column 3 is even and uses table 0, giving (2,4), (3,3),
        // (3,2), (2,2), (1,2) and (1,3). At most six neighbors, fewer at the edges.
        int rowOffsetIndex = (bubble.IndexI + rowOffset) % 2;

        List<Bubble> neighbors = new List<Bubble>();

        int[][] offsets = neighborsoffsets[rowOffsetIndex];
        for (int i = 0; i < offsets.Length; i++)
        {
            // Each offset is stored as {column delta, row delta}.
            int neighborI = bubble.IndexI + offsets[i][1];
            int neighborJ = bubble.IndexJ + offsets[i][0];

            // Make sure the bubble is within bounds
            if (neighborI >= 0 && neighborI < numberOfRows && neighborJ >= 0 && neighborJ < numberOfColumns)
            {
                neighbors.Add(bubbles[neighborI][neighborJ]);
            }
        }

        return neighbors;
    }

    // Removes a cluster of bubbles
    private IEnumerator RemoveCluster(List<Bubble> cluster, int fixedFramesInterval)
    {
        ResetRemoved();

        int count = cluster.Count;
        for (int i = 0; i < count; i++)
        {
            cluster[i].IsRemoved = true;
        }

        // Find floating bubbles
        List<List<Bubble>> floatingClusters = FindFloatingClusters();

        // Remove cluster
        for (int i = 0; i < count; i++)
        {
            // Integer division halves the first wait, 5 becomes 2; each later bubble waits the
            // full interval.
            int framesToSkip = fixedFramesInterval;
            if (i == 0)
            {
                framesToSkip /= 2;
            }

            for (int j = 0; j < framesToSkip; j++)
            {
                yield return new WaitForFixedUpdate();
            }

            GameObject burstFXGO = bubbleBurstFXPooler.GetObject();
            if (burstFXGO != null)
            {
                burstFXGO.SetActive(true);
                burstFXGO.transform.position = cluster[i].transform.position;

                ParticleSystem burstFX = burstFXGO.GetComponent<ParticleSystem>();
                if (burstFX != null)
                {
                    Renderer ren = burstFXGO.GetComponent<Renderer>();
                    Material mat = ren.material;
                    // The texture must be read before the type is cleared a few lines below,
                    // because the type is the index into textures.
                    mat.mainTexture = textures[cluster[i].BubbleType];
                    burstFX.Play();
                }

                // Each effect object is hidden again two scaled seconds later.
                StartCoroutine(DelayedActionCo(2.0f, () =>
                {
                    burstFXGO.SetActive(false);
                }));
            }
            
            SetBubbleType(cluster[i], -1);

            // Goes through the Score setter, so the UI updates for each bubble.
            Score += scorePerBubbleBurst;
        }


        // Remove floating
        int bubblesToDrop = 0;
        bubblesDropped = 0;
        for (int i = 0; i < floatingClusters.Count; i++)
        {
            for (int j = 0; j < floatingClusters[i].Count; j++)
            {
                Bubble bubble = floatingClusters[i][j];

                // The cell stays occupied until its drop finishes and the callback clears it.
                DropBubble(bubble);

                Score += scorePerBubbleDrop;
                bubblesToDrop++;
            }
        }

        // add score animation
        int scores = scorePerBubbleBurst * count + scorePerBubbleDrop * bubblesToDrop;
        tempAddScoreText = Instantiate(addScoreText);
        tempAddScoreText.transform.SetParent(GameObject.Find("GameUI").transform, true);
        tempAddScoreText.text = "+" + scores;
        Vector3 pos = cluster[0].transform.position;
        // The first bubble's world position is multiplied by 90 to set the popup's anchored UI
        // position, which DOTween then moves 30 units up over one second.
        tempAddScoreText.rectTransform.anchoredPosition3D = new Vector3(pos.x*90, pos.y *90, 0);
        tempAddScoreText.transform.localScale = new Vector3(1, 1, 1);
        tempAddScoreText.rectTransform.DOAnchorPosY(pos.y*90 + 30, 1f);        

        // wait until all the bubbles are dropped
        while (bubblesDropped < bubblesToDrop)
        {
            yield return new WaitForEndOfFrame();
        }

        SetNextBubbles();

        // Check if there are any bubbles left
        bool bubbleFound = false;
        // Any occupied cell ends the coroutine here; the win branch below runs only when every
        // active cell is empty.
        for (int i = 0; i < numberOfRows; i++)
        {
            for (int j = 0; j < numberOfColumns; j++)
            {
                if (bubbles[i][j].BubbleType >= 0)
                {
                    bubbleFound = true;
                    yield break;
                }
            }
        }

        // Finish the level
        if (bubbleFound == false)
        {
            if (BubblesFinished != null)
            {
                BubblesFinished();
            }

            SetNextBubbles();

            // The music, sound, win UI and ad run after 0.1 scaled seconds.
            StartCoroutine(DelayedActionCo(0.1f, () =>
            {
                AudioManager.Instance.StopBGMusic();
                AudioManager.Instance.PlayGameWinSound();
                gameUI.ShowGameWinUI();
                ShowGameWinAd();
            }));
        }
    }

    // Checks if the game is over
    public bool CheckForGameOver()
    {
        // The bottom active row is numberOfRows - 1, so it moves up by one each time
        // ShiftBubblesDown runs.
        for (int j = 0; j < numberOfColumns; j++)
        {
            if (bubbles[numberOfRows - 1][j].BubbleType != -1)
            {
                // Set first, so any later SetNextBubbles call returns immediately.
                isGameOver = true;

                if (GameOver != null)
                {
                    GameOver();
                }

                AudioManager.Instance.StopBGMusic();

                // Cleanup UI
                SetNextBubbles();

                // The game-over UI, score save and ad run after 0.1 scaled seconds.
                StartCoroutine(DelayedActionCo(0.1f, () =>
                {
                    gameUI.ShowGameOverUI();
                    UpdateCookie();
                    ShowGameOverAd();
                }));
                
                // Returns at the first occupied column, so the event fires at most once per call.
                return true;
            }
        }

        return false;
    }

    private void UpdateCookie()
    {
        // Reads the displayed scores back as text; int.Parse throws a FormatException if either
        // text is not a plain integer.
        string val = GameObject.Find("Value").GetComponent<Text>().text;
        string best = GameObject.Find("BestScore").GetComponent<Text>().text;
        // Both branches end the session the same way (current score 0, flag "N", empty bubble
        // types, then save); they differ only in the best score stored.
        if (int.Parse(val) > int.Parse(best))
        {
            GameData.instance.bestScoreIn = int.Parse(val);
            GameData.instance.currentScoreIn = 0;
            GameData.instance.flagIn = "N";
            GameData.instance.bubbleTypeIn = string.Empty;
            GameData.instance.openedLevelIn = GameData.instance.openedLevel;
            GameData.instance.SaveScore();
            best = val;
        }
        else {
            GameData.instance.bestScoreIn = GameData.instance.bestScore;
            GameData.instance.currentScoreIn = 0;
            GameData.instance.flagIn = "N";
            GameData.instance.bubbleTypeIn = string.Empty;
            GameData.instance.openedLevelIn = GameData.instance.openedLevel;
            GameData.instance.SaveScore();
        }
    // Fills the game-over texts and the in-game texts with the same values.
    GameObject.Find("yourValue").GetComponent<Text>().text = val;
    GameObject.Find("BestScoreValue").GetComponent<Text>().text = best;
    GameObject.Find("Value").GetComponent<Text>().text = val;
    GameObject.Find("BestScore").GetComponent<Text>().text = best;
    }
    // Adds a row of bubbles at the top
    public void AddBubblesAtTop()
    {
        //shift down the current bubbles.  row 14 -> 15;   row 13-> 14 ...  row 0 -> 1
        for (int i = 0; i < numberOfRows - 1; i++)
        {
            for (int j = 0; j < numberOfColumns; j++)
            {
                // the one above it
                int bubbleType = bubbles[numberOfRows - 1 - i - 1][j].BubbleType;

                SetBubbleType(bubbles[numberOfRows - 1 - i][j], bubbleType);
            }
        }

        // Add a new line of random bubbles
        List<int> remainingColors = GetRemainingColors();
        for (int j = 0; j < numberOfColumns; j++)
        {
            int bubbleType = remainingColors[UnityEngine.Random.Range(0, remainingColors.Count)];
            SetBubbleType(bubbles[0][j], bubbleType);
        }

        // Move the spawns (all bubbles)
        rowOffset = (rowOffset + 1) % 2;

        UpdateBubblePositions();

        audioSource.clip = shiftBubblesDownSound;
        audioSource.Play();

        // Check for game over
        CheckForGameOver();
    }

    // Shifts the bubbles down without adding others at the top
    // Compresses the boundaries
    public void ShiftBubblesDown()
    {
        // One fewer active row. The last array row is then skipped by every loop, while the
        // remaining rows and the top wall move down by one rowHeight. rowOffset is unchanged, so
        // row parity stays the same.
        numberOfRows--;
        firstBubblePosition.y -= rowHeight;

        Vector3 pos = new Vector3(topBoundary.position.x, topBoundary.position.y - rowHeight, topBoundary.position.z);
        topBoundary.position = pos;

        UpdateBubblePositions();

        audioSource.clip = shiftBubblesDownSound;
        audioSource.Play();

        CheckForGameOver();
    }

    // Returns a list with the existing bubble colors
    private List<int> GetRemainingColors()
    {
        // Distinct types in row-major order of first appearance, e.g. a grid reading 2, 0, 2, 1
        // gives [2, 0, 1]. The scan stops once every sprite type has been seen; an empty grid
        // gives an empty list.
        List<int> remainingColors = new List<int>();

        for (int i = 0; i < numberOfRows; i++)
        {
            for (int j = 0; j < numberOfColumns; j++)
            {
                int bubbleType = bubbles[i][j].BubbleType;

                if (bubbleType >= 0 && remainingColors.Contains(bubbleType) == false)
                {
                    remainingColors.Add(bubbleType);

                    if (remainingColors.Count == bubbleSprites.Count)
                    {
                        return remainingColors;
                    }
                }
            }
        }

        return remainingColors;
    }

    // Setup the next bubbles to be shot
    private void SetNextBubbles(bool starting = false)
    {
        if (isGameOver)
        {
            return;
        }

        List<int> remainingColors = GetRemainingColors();
        // An empty grid reloads nothing, which is the case after the last bubble is burst.
        if (remainingColors.Count <= 0)
        {
            return;
        }

        // Player bubble
        playerBubble.transform.SetParent(transform);
        nextBubble.transform.SetParent(transform);

        nextBubble.transform.localScale = scale;
        nextBubble2.transform.localScale = scale;
        nextBubble3.transform.localScale = scale;
        nextBubble4.transform.localScale = scale;
        nextBubble5.transform.localScale = scale;

        // The first setup picks random types for both bubbles and sets the four previews to type
        // 1, without animations.
        if (starting)
        {
            // first time init.
            int playerValue = remainingColors[UnityEngine.Random.Range(0, remainingColors.Count)];
            SetBubbleType(playerBubble, playerValue);

            int nextValue = remainingColors[UnityEngine.Random.Range(0, remainingColors.Count)];
            SetBubbleType(nextBubble, nextValue);

            nextBubble2.SetBubbleType(1);
            nextBubble3.SetBubbleType(1);
            nextBubble4.SetBubbleType(1);
            nextBubble5.SetBubbleType(1);
        }
        else
        {
            // The player bubble jumps to the next slot, takes the next bubble's type and animates
            // back; the next slot is emptied until it is refilled at half the animation length.
            playerBubble.transform.rotation = Quaternion.identity;
            playerBubble.transform.position = nextBubbleSpawnPoint.position;

            // swap(playerBubble, nextBubble)
            SetBubbleType(playerBubble, nextBubble.BubbleType);

            SetBubbleType(nextBubble, -1);


            playerBubbleAnim.clip = bubbleLoadAnim;
            playerBubbleAnim.Play();

            // Shooting is enabled again only here, once the full load animation has played.
            StartCoroutine(DelayedActionCo(bubbleLoadAnim.length, () =>
            {
                playerBubble.transform.position = playerBubbleSpawnPoint.position;
                canShootBubble = true;              
            }));

            StartCoroutine(DelayedActionCo(bubbleLoadAnim.length / 2.0f, () =>
            {
                // The color list was taken when this call started, so the delayed pick uses the
                // colors present at that time.
                int nextValue = remainingColors[UnityEngine.Random.Range(0, remainingColors.Count)];
                SetBubbleType(nextBubble, nextValue);

                nextBubbleAnim.clip = nextBubbleAppearAnim;
                nextBubbleAnim.Play();

                StartCoroutine(DelayedActionCo(nextBubbleAppearAnim.length, () =>
                {
                    nextBubble.transform.position = nextBubbleSpawnPoint.position;
                }));
            }));
        }
    }

    // Drops a bubble the specified direction
    public void DropBubble(Bubble bubble)
    {
        Vector3 newPosition = bubble.transform.position;
        // Each dropped bubble falls to 0.5 units below where it started.
        newPosition.y -= 0.5f;
        bubble.SetSpriteSortingLayer("Foreground");

        StartCoroutine(bubble.DropCo(newPosition, bubbleDropSpeed, () =>
        {
            // Completion empties the cell, puts the object back at its grid position and layer for
            // reuse, and counts the drop for RemoveCluster.
            SetBubbleType(bubble, -1);
            bubble.transform.position = GetBubblePosition(bubble.IndexI, bubble.IndexJ);
            bubble.SetSpriteSortingLayer("Bubbles");
            bubblesDropped++;
        }));
    }

    // Drop all the current bubbles
    public void DropAllBubbles()
    {
        for (int i = 0; i < numberOfRows; i++)
        {
            for (int j = 0; j < numberOfColumns; j++)
            {
                Bubble bubble = bubbles[i][j];

                // Only occupied cells are dropped; each one empties when its own drop completes.
                if (bubble.BubbleType != -1)
                {
                    DropBubble(bubble);
                }
            }
        }
    }

    // Kills all the current bubbles
    public void KillAllBubbles()
    {
        for (int i = 0; i < numberOfRows; i++)
        {
            for (int j = 0; j < numberOfColumns; j++)
            {
                Bubble bubble = bubbles[i][j];

                if (bubble.BubbleType != -1)
                {
                    // The sprite is swapped before the drop, and the completion callback clears it
                    // with the type.
                    bubble.SetBubbleSprite(gameOverBubbleSprite);
                    DropBubble(bubble);
                }
            }
        }
    }

    // Shake the bubbles
    public void ShakeBubblesUntil(Func<bool> until)
    {
        // Shaking the holder moves every grid bubble at once; the predicate is handed to
        // ObjectShaker unchanged.
        objectShaker.Shake(bubblesHolder.transform, until, 0.03f, 2, null);
    }

    // Changes the type of a bubble
    public void SetBubbleType(Bubble bubble, int bubbleType)
    {
        Sprite bubbleSprite = null;
        // -1 and any type outside the sprite list get a null sprite.
        if (bubbleType >= 0 && bubbleType < bubbleSprites.Count)
        {
            bubbleSprite = bubbleSprites[bubbleType];
        }

        bubble.SetBubbleType(bubbleType, bubbleSprite);
    }

    // Gets the bubble at the specified index
    public Bubble GetBubbleAt(int i, int j)
    {
        // Bounds are checked against the active rows, so rows cut off by ShiftBubblesDown return
        // null.
        if (i < 0 || i >= numberOfRows || j < 0 || j >= numberOfColumns)
        {
            return null;
        }

        return bubbles[i][j];
    }

    // Gets the types for all the bubbles in the grid
    public int[][] GetBubbleTypes()
    {
        // Builds new arrays, so changing the result does not affect the grid.
        int[][] bubbleTypes = new int[numberOfRows][];
        for (int i = 0; i < numberOfRows; i++)
        {
            int[] bubbleTypeRow = new int[numberOfColumns];

            for (int j = 0; j < numberOfColumns; j++)
            {
                bubbleTypeRow[j] = bubbles[i][j].BubbleType;
            }

            bubbleTypes[i] = bubbleTypeRow;
        }

        return bubbleTypes;
    }

    // Returns the number of bubbles for the specified bubble type
    public int GetNumberOfBubblesOfType(int bubbleType)
    {
        int bubbleTypeCount = 0;

        for (int i = 0; i < numberOfRows; i++)
        {
            for (int j = 0; j < numberOfColumns; j++)
            {
                // Passing -1 counts the empty cells.
                if (bubbles[i][j].BubbleType == bubbleType)
                {
                    bubbleTypeCount++;
                }
            }
        }

        return bubbleTypeCount;
    }

    // Pauses the game
    public void PauseGame(bool pauseMusic = true)
    {
        // With timeScale at 0, deltaTime-driven movement and WaitForSeconds delays stop until
        // ResumeGame.
        Time.timeScale = 0.0f;

        isGamePaused = true;

        if (pauseMusic)
        {
            AudioManager.Instance.PauseBGMusic();
        }

        if (GamePaused != null)
        {
            GamePaused(true);
        }
    }

    // Resume the game
    public void ResumeGame(bool resumeMusic = true)
    {
        Time.timeScale = 1.0f;

        isGamePaused = false;

        if (resumeMusic)
        {
            AudioManager.Instance.ResumeBGMusic();
        }

        if (GamePaused != null)
        {
            GamePaused(false);
        }
    }

    public void SetGameWinUI(GameWinUI ui)
    {
        gameUI.SetGameWinUI(ui);
    }

    public void SetGameOverUI(GameOverUI ui)
    {
        gameUI.SetGameOverUI(ui);
    }

    public void SetPauseUI(UnityAction restartBtnAction)
    {
        gameUI.SetPauseUI(restartBtnAction);
    }

    // Toggles edit mode
    public void SetEditMode(bool on)
    {
        // Edit mode hides the aimer and both loaded bubbles; leaving it rerolls them as at level
        // start.
        editMode = on;

        player.SetActive(!on);
        if (!on)
        {
            SetNextBubbles(true);
        }
        else
        {
            playerBubble.gameObject.SetActive(false);
            nextBubble.gameObject.SetActive(false);
        }
    }

    // Delayed action
    private IEnumerator DelayedActionCo(float delay, Action postAction)
    {
        // The delay is in scaled time, so it does not finish while the game is paused.
        yield return new WaitForSeconds(delay);

        postAction();
    }

    // Delayed action
    private IEnumerator DelayedActionCo(Func<bool> until, Action postAction)
    {
        // Checks the predicate once per frame and runs the action on the first frame it returns
        // false.
        while (until())
        {
            yield return new WaitForEndOfFrame();
        }

        postAction();
    }

    private void ShowGameOverAd()
    {
        // The win and game-over paths make the same interstitial call.
        AdsManager.Instance.ShowInterstitial();
    }

    private void ShowGameWinAd()
    {
        AdsManager.Instance.ShowInterstitial();
    }
}
