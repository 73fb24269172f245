using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


/// <summary>
/// Base script for core game functionality.
/// </summary>
public class BubbleShooterBase : MonoBehaviour
{
    public enum MoveType { SUCCESSFUL, UNSUCCESSFUL }

    /// <summary>
    /// Signature for gameover event.
    /// </summary>
    public delegate void GameOverDelegate();
    /// <summary>
    /// Signature for bubbles finished event.
    /// </summary>
    public delegate void BubblesFinishedDelegate();
    /// <summary>
    /// Signature for move made event.
    /// </summary>
    /// <param name="moveType">Type of the move just made.</param>
    public delegate void MoveMadeDelegate(MoveType moveType);
    /// <summary>
    /// Signature for game paused/resumed event.
    /// </summary>
    /// <param name="isPaused">True for paused, false for resumed.</param>
    public delegate void PauseDelegate(bool isPaused);

    /// <summary>
    /// Event triggered when game is over.
    /// </summary>
    public event GameOverDelegate GameOver;
    /// <summary>
    /// Event triggered when all bubbles are finished.
    /// </summary>
    public event BubblesFinishedDelegate BubblesFinished;
    /// <summary>
    /// Event triggered when a move is made.
    /// </summary>
    public event MoveMadeDelegate MoveMade;
    /// <summary>
    /// Event triggered when game is paused/resumed.
    /// </summary>
    public event PauseDelegate GamePaused;

    public GameObject player;
    public GameObject playerBubblePrefab;
    public GameObject bubblePrefab;
    public GameObject nextPlayerBubblePrefab;
    [SerializeField]
    private Transform playerBubbleSpawnPoint;
    [SerializeField]
    private Transform nextBubbleSpawnPoint;
    public int numberOfRows;
    public int numberOfColumns;
    public float bubbleWidth;
    public float bubbleHeight;
    public float rowHeight;
    public Vector2 firstBubblePosition;
    public List<Sprite> bubbleSprites;
    public float bubbleMoveSpeed;
    public float bubbleDropSpeed;
    public Transform leftBoundary;
    public Transform rightBoundary;
    public Transform topBoundary;
    public AnimationClip bubbleLoadAnim;
    public AnimationClip nextBubbleAppearAnim;
    public AnimationClip playerBubbleLoad;
    public AnimationClip nextBubbleLoad;
    [SerializeField]
    private ObjectPooler bubbleBurstFXPooler;
    public int scorePerBubbleBurst = 10;
    public int scorePerBubbleDrop = 20;
    public ColorMappings colorMappings;
    public Sprite gameOverBubbleSprite;
    [SerializeField]
    private GameUI gameUI;
    [SerializeField]
    private AudioClip shiftBubblesDownSound;

    private GameObject bubblesHolder;
    private Bubble[][] bubbles;
    private Bubble playerBubble;
    private Bubble nextBubble;
    private Bubble nextBubble2;
    private Bubble nextBubble3;
    private Bubble nextBubble4;
    private Bubble nextBubble5;

    private AudioSource audioSource;
    private Animation playerBubbleAnim;
    private Animation nextBubbleAnim;

    private int rowOffset;
    private float leftBoundaryWidth;
    private float rightBoundaryWidth;
    private float topBoundaryHeight;

    private int initialRows;
    private float initialFirstBubblePosY;
    private float initialTopBoundaryPosY;
    private List<Gradient> bubbleBurstFXGradients;
    private List<Texture2D> textures;
    private Vector3 scale = new Vector3(0.6f, 0.6f, 0.6f);
    private int bubblesDropped;

    // Neighbors offset are relative to staggering row: 0-even, 1-odd
    private int[][][] neighborsoffsets = new int[][][]
    {
        new int[][]
        {
            new int[]{1,0},
            new int[]{0,1},
            new int[]{-1,1},
            new int[]{-1,0},
            new int[]{-1,-1},
            new int[]{0,-1}
        },
        new int[][]
        {
            new int[]{1,0},
            new int[]{1,1},
            new int[]{0,1},
            new int[]{-1,0},
            new int[]{0,-1},
            new int[]{1,-1}
        }
    };

    private bool canShootBubble;
    private bool isGamePaused;
    private bool isGameOver;
    private bool editMode;
    private ObjectShaker objectShaker;

    private int score;

    /// <summary>
    /// Gets current bubbles grid.
    /// </summary>
    public Bubble[][] Bubbles
    {
        get { return bubbles; }
    }

    /// <summary>
    /// Gets sprite of current player bubble.
    /// </summary>
    public Sprite PlayerBubbleSprite
    {
        get
        {
            // BubbleType outside the sprite list, including -1 for an empty slot, yields null
            // instead of throwing on the list index.
            if (playerBubble.BubbleType < 0 || playerBubble.BubbleType >= bubbleSprites.Count)
            {
                return null;
            }
            return bubbleSprites[playerBubble.BubbleType];
        }
    }

    /// <summary>
    /// Gets whether player can shoot the next bubble.
    /// </summary>
    public bool CanShootBubble
    {
        get { return canShootBubble; }
    }

    /// <summary>
    /// Gets whether game is paused.
    /// </summary>
    public bool IsGamePaused
    {
        get { return isGamePaused; }
    }

    /// <summary>
    /// Gets whether game is over.
    /// </summary>
    public bool IsGameOver
    {
        get { return isGameOver; }
    }

    /// <summary>
    /// Gets the total bubbles count.
    /// </summary>
    public int TotalBubbles
    {
        get { return numberOfRows * numberOfColumns; }
    }

    /// <summary>
    /// Gets the total number of moves made (successful + unsuccessful).
    /// </summary>
    public int TotalMovesCount { get; private set; }

    /// <summary>
    /// Gets the total number of unsuccessful moves made (nothing popped).
    /// </summary>
    public int UnsuccessfulMovesCount { get; private set; }

    /// <summary>
    /// Sets or gets the score.
    /// </summary>
    public int Score
    {
        set
        {
            this.score = value;
            gameUI.SetScoreTxt(score.ToString());
        }
        get
        {
            return this.score;
        }
    }

    private void Awake()
    {
        // Get base bubble prefab measurements.
        bubbleWidth = Utils.GetWidthByRenderer(bubblePrefab);
        bubbleHeight = Utils.GetHeightByRenderer(bubblePrefab);
        // Get boundaries measurements.
        leftBoundaryWidth = Utils.GetWidthByBoxCollider(leftBoundary.gameObject);
        rightBoundaryWidth = Utils.GetWidthByBoxCollider(rightBoundary.gameObject);
        topBoundaryHeight = Utils.GetHeightByRenderer(topBoundary.gameObject);
        // Setup audio.
        audioSource = GetComponent<AudioSource>();
        InitBubblesGrid();
        // Setup player bubble.
        GameObject playerBubbleGO = Instantiate<GameObject>(playerBubblePrefab, playerBubbleSpawnPoint.position, Quaternion.identity);
        playerBubble = playerBubbleGO.GetComponent<Bubble>();
        playerBubbleAnim = playerBubbleGO.GetComponent<Animation>();

        //nextBubbleSpawnPoint           
        GameObject nextBubbleGO = Instantiate<GameObject>(playerBubblePrefab, nextBubbleSpawnPoint.position, Quaternion.identity);
        nextBubble = nextBubbleGO.GetComponent<Bubble>();
        nextBubbleAnim = nextBubbleGO.GetComponent<Animation>();

        Vector3 tempPos = nextBubbleSpawnPoint.position;
        GameObject nextPlayerBubbleGO = Instantiate<GameObject>(nextPlayerBubblePrefab, new Vector3(tempPos.x + .5f, tempPos.y, tempPos.z), Quaternion.identity);
        nextBubble2 = nextPlayerBubbleGO.GetComponent<Bubble>();

        GameObject nextPlayerBubbleGO3 = Instantiate<GameObject>(nextPlayerBubblePrefab, new Vector3(tempPos.x + 1.0f, tempPos.y, tempPos.z), Quaternion.identity);
        nextBubble3 = nextPlayerBubbleGO3.GetComponent<Bubble>();

        GameObject nextPlayerBubbleGO4 = Instantiate<GameObject>(nextPlayerBubblePrefab, new Vector3(tempPos.x + 1.5f, tempPos.y, tempPos.z), Quaternion.identity);
        nextBubble4 = nextPlayerBubbleGO4.GetComponent<Bubble>();

        GameObject nextPlayerBubbleGO5 = Instantiate<GameObject>(nextPlayerBubblePrefab, new Vector3(tempPos.x + 2.0f, tempPos.y, tempPos.z), Quaternion.identity);
        nextBubble5 = nextPlayerBubbleGO5.GetComponent<Bubble>();

        initialRows = numberOfRows;
        initialFirstBubblePosY = firstBubblePosition.y;
        initialTopBoundaryPosY = topBoundary.position.y;
        // Setup bubble burst FX gradients.
        bubbleBurstFXGradients = new List<Gradient>();
        textures = new List<Texture2D>();
        for (int i = 0; i < colorMappings.mappings.Count; i++)
        {
            bubbleBurstFXGradients.Add(colorMappings.mappings[i].bubbleBurstFXGradient);
            textures.Add(colorMappings.mappings[i].texture);
        }

        objectShaker = gameObject.AddComponent<ObjectShaker>();

        GameObject.Find("level").GetComponent<Text>().text = LevelLoader.Instance.levelToStart.ToString();
    }

    private void Start()
    {
    }

    /// <summary>
    /// Shoots player's bubble.
    /// </summary>
    public void ShootBubble()
    {
        if (!playerBubble.IsMoving)
        {
            StartCoroutine(ShootBubbleCo());
        }
    }

    /// <summary>
    /// Moves the player bubble along its local up axis each frame until it snaps. Side walls
    /// reflect it by negating the Z euler angle, and the top wall or any overlap with an occupied
    /// cell ends the flight.
    /// </summary>
    private IEnumerator ShootBubbleCo()
    {
        canShootBubble = false;
        playerBubble.IsMoving = true;
        Transform playerBubbleTransform = playerBubble.transform;
        playerBubbleTransform.rotation = player.transform.rotation;
        while (playerBubble.IsMoving)
        {
            playerBubbleTransform.position += playerBubbleTransform.up * Time.deltaTime * bubbleMoveSpeed;
            // The wall's X is its center, so half the wall width plus half the bubble width is the
            // distance at which the two touch.
            if (playerBubbleTransform.position.x - bubbleWidth / 2 - leftBoundaryWidth / 2 <= leftBoundary.position.x)
            {
                Vector3 rot = playerBubbleTransform.rotation.eulerAngles;
                // Negating Z mirrors the direction across the vertical axis, so a shot at 30
                // degrees leaves the wall at -30 degrees.
                rot.z *= -1;
                playerBubbleTransform.rotation = Quaternion.Euler(rot);
                // Clamping back inside the wall keeps the bubble from staying in contact and
                // flipping its angle again on the next frame.
                float x = leftBoundary.position.x + bubbleWidth / 2 + leftBoundaryWidth / 2;
                playerBubbleTransform.position = new Vector3(x, playerBubbleTransform.position.y, playerBubbleTransform.position.z);
            }
            else if (playerBubbleTransform.position.x + bubbleWidth / 2 + rightBoundaryWidth / 2 >= rightBoundary.position.x)
            {
                Vector3 rot = playerBubbleTransform.rotation.eulerAngles;
                rot.z *= -1;
                playerBubbleTransform.rotation = Quaternion.Euler(rot);
                float x = rightBoundary.position.x - bubbleWidth / 2 - rightBoundaryWidth / 2;
                playerBubbleTransform.position = new Vector3(x, playerBubbleTransform.position.y, playerBubbleTransform.position.z);
            }
            // Check top collision
            if (playerBubbleTransform.position.y + bubbleHeight / 2 + topBoundaryHeight / 2 >= topBoundary.position.y)
            {
                float y = topBoundary.position.y - bubbleHeight / 2 - topBoundaryHeight / 2;
                playerBubbleTransform.position = new Vector3(playerBubbleTransform.position.x, y, playerBubbleTransform.position.z);
                // There is no yield break after this, so the grid scan below still runs in the
                // same frame. IsMoving is now false, which ends the loop after this pass.
                SnapBubble(playerBubble);
            }
            // Check bubbles collision
            for (int i = 0; i < numberOfRows; i++)
            {
                for (int j = 0; j < numberOfColumns; j++)
                {
                    Bubble bubble = bubbles[i][j];
                    // Skip non-existing bubbles.
                    if (bubble.BubbleType < 0)
                    {
                        continue;
                    }
                    Vector2 bubblePos = GetBubblePosition(i, j);
                    // Both radii are half a bubble width, so cells touch when their centers are
                    // one bubble width apart.
                    if (Utils.DoCirclesIntersect(playerBubbleTransform.position.x, playerBubbleTransform.position.y, bubbleWidth / 2, bubblePos.x, bubblePos.y, bubbleWidth / 2))
                    {
                        SnapBubble(playerBubble);
                        // Stops right away so the bubble cannot snap twice in one frame.
                        yield break;
                    }
                }
            }
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Odd rows, counted after rowOffset, shift half a bubble right to form the hex layout. With
    /// width 1 and rowOffset 0, cell (1,2) is 2.5 units right of firstBubblePosition.
    /// </summary>
    private Vector2 GetBubblePosition(int bubbleRow, int bubbleColumn)
    {
        // Calculate X position.
        float x = bubbleColumn * bubbleWidth;
        // Add horizontal offset.
        if ((bubbleRow + rowOffset) % 2 == 1)
        {
            x += bubbleWidth / 2f;
        }
        // Calculate Y position, the first bubble is at the top.
        float y = bubbleRow * rowHeight;
        // Prepare final position.
        Vector2 finalPos = firstBubblePosition;
        finalPos.x += x;
        finalPos.y -= y;
        return finalPos;
    }

    /// <summary>
    /// Get the indices based on bubble position.
    /// </summary>
    /// <param name="bubblePosition">The position to determine the indices for.</param>
    /// <returns></returns>
    public Index2D GetBubbleIndex(Vector2 bubblePosition)
    {
        // Make position relative to origin.
        bubblePosition.x += Mathf.Abs(firstBubblePosition.x);
        bubblePosition.y -= firstBubblePosition.y;
        Index2D index = new Index2D();
        // The absolute value maps positions slightly above the first row to row 0 or 1 instead of
        // a negative row.
        index.i = Mathf.RoundToInt(Mathf.Abs(bubblePosition.y / rowHeight));
        float horizontalOffset = 0;
        if ((index.i + rowOffset) % 2 == 1)
        {
            horizontalOffset = bubbleWidth / 2;
        }
        // Removes the half-bubble stagger before rounding, so the same row parity rule as
        // GetBubblePosition applies.
        index.j = Mathf.RoundToInt((bubblePosition.x - horizontalOffset) / bubbleWidth);
        return index;
    }

    /// <summary>
    /// Creates every cell object once. Empty cells are bubbles with type -1, so bubbles[i][j] is
    /// never null while the grid size stays fixed.
    /// </summary>
    private void InitBubblesGrid()
    {
        if (bubblesHolder == null)
        {
            bubblesHolder = new GameObject("BubblesHolder");
        }
        bubbles = new Bubble[numberOfRows][];
        for (int i = 0; i < numberOfRows; i++)
        {
            Bubble[] newRow = new Bubble[numberOfColumns];
            for (int j = 0; j < numberOfColumns; j++)
            {
                GameObject bubbleGO = Instantiate<GameObject>(bubblePrefab, bubblesHolder.transform);
                Bubble bubble = bubbleGO.GetComponent<Bubble>();
                // Remember position indices.
                bubble.IndexI = i;
                bubble.IndexJ = j;
                newRow[j] = bubble;
                bubble.transform.position = GetBubblePosition(i, j);
            }
            bubbles[i] = newRow;
        }
    }

    /// <summary>
    /// Create a level.
    /// </summary>
    /// <param name="bubbleTypes">bubbleTypes[i][j] - i: row index; j: column index
    /// bubbleTypes[i][j] value is the bubble type index: value cannot be bigger than the total number of bubble types.
    /// or less than 0 (empty space).
    /// </param>
    public bool CreateLevel(List<List<int>> bubbleTypes)
    {
        if (bubbleTypes == null)
        {
            return false;
        }

        // Reset unchangeable variables.
        numberOfRows = initialRows;
        if (bubbleTypes.Count != numberOfRows || (bubbleTypes.Count > 0 && bubbleTypes[0].Count != numberOfColumns))
        {
            Debug.LogError("INVALID LEVEL DATA PROVIDED.");
            return false;
        }
        firstBubblePosition.y = initialFirstBubblePosY;
        topBoundary.position = new Vector3(topBoundary.position.x, initialTopBoundaryPosY,
                                            topBoundary.position.z);
        // Resetting to 0 restores the stagger from the level's start. This has to come before
        // UpdateBubblePositions.
        rowOffset = 0;

        // Refresh game variables.
        TotalMovesCount = 0;
        UnsuccessfulMovesCount = 0;
        UpdateBubblePositions();
        isGameOver = false;
        canShootBubble = true;

        // Setup level.
        for (int i = 0; i < numberOfRows; i++)
        {
            for (int j = 0; j < numberOfColumns; j++)
            {
                int bubbleType = bubbleTypes[i][j];
                SetBubbleType(bubbles[i][j], bubbleType);
            }
        }

        // Refresh next bubbles.
        if (!editMode)
        {
            // In edit mode the player and queue bubbles stay hidden, so none are dealt.
            SetNextBubbles(true);
        }
        return true;
    }

    private void UpdateBubblePositions()
    {
        for (int i = 0; i < numberOfRows; i++)
        {
            for (int j = 0; j < numberOfColumns; j++)
            {
                GameObject bubbleGO = bubbles[i][j].gameObject;
                if (bubbleGO != null)
                {
                    bubbleGO.transform.position = GetBubblePosition(i, j);
                }
            }
        }
    }

    /// <summary>
    /// Snaps a bubble to it's correct position in the grid.
    /// </summary>
    /// <param name="bubbleToSnap">The bubble to snap.</param>
    public void SnapBubble(Bubble bubbleToSnap)
    {
        bubbleToSnap.IsMoving = false;
        // Check stop border limits
        Index2D index = GetBubbleIndex(bubbleToSnap.transform.position);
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

        // Make sure we found an empty spot.
        bool emptySpotFound = false;
        if (bubbles[index.i][index.j].BubbleType != -1)
        {
            // We hit an existing bubble, snap only to an empty spot.
            for (int i = index.i + 1; i < numberOfRows; i++)
            {
                if (bubbles[i][index.j].BubbleType == -1)
                {
                    index.i = i;
                    emptySpotFound = true;
                    break;
                }
            }
        }
        else
        {
            // We hit an empty spot
            emptySpotFound = true;
        }

        TotalMovesCount++;

        if (emptySpotFound)
        {
            // We hit an existing valided empty spot, snap to that spot.
            SetBubbleType(bubbles[index.i][index.j], bubbleToSnap.BubbleType);
            // The player bubble is cleared right after its type is copied into the grid, so the
            // flying object can be reused for the next shot.
            SetBubbleType(playerBubble, -1);
            playerBubble.transform.position = playerBubbleSpawnPoint.position;

            // Check Game Over
            if (CheckForGameOver())
            {
                return;
            }
            // Check if there are neighbors with the same type, forming a cluster.
            List<Bubble> cluster = FindCluster(index.i, index.j, true, true, false);
            // Three or more same-type bubbles, counting the one just placed, make a pop.
            if (cluster.Count >= 3)
            {
                // We found a cluster, remove it.
                StartCoroutine(RemoveCluster(cluster, 5));
                // Fire event.
                if (MoveMade != null)
                {
                    MoveMade(MoveType.SUCCESSFUL);
                }
                return;
            }
            else
            {
                // A miss hides the rightmost visible preview bubble, so the row acts as a counter
                // of shots left.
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
                    nextBubble2.SetBubbleType(1, null);
                    nextBubble3.SetBubbleType(1, null);
                    nextBubble4.SetBubbleType(1, null);
                    nextBubble5.SetBubbleType(1, null);
                }

            }
        }
        // Unsuccessful move.
        UnsuccessfulMovesCount++;
        // Fire event.
        if (MoveMade != null)
        {
            MoveMade(MoveType.UNSUCCESSFUL);
        }

        SetNextBubbles();
    }

    /// <summary>
    /// Runs a depth-first flood fill from (i,j) using an explicit stack. Empty cells end a branch.
    /// With matchType false, every connected bubble is collected. IsProcessed marks cells when they
    /// are pushed, so no cell enters the stack twice.
    /// </summary>
    private List<Bubble> FindCluster(int i, int j, bool matchType, bool reset, bool skipRemoved)
    {
        if (reset)
        {
            ResetProcessed();
        }

        Bubble startBubble = bubbles[i][j];
        List<Bubble> cluster = new List<Bubble>();
        List<Bubble> nodesToCheck = new List<Bubble>();
        nodesToCheck.Add(startBubble);
        // The start bubble is added even when empty. In that case an empty cluster is returned.
        startBubble.IsProcessed = true;
        List<Bubble> neighbors;
        while (nodesToCheck.Count > 0)
        {
            // Get last item
            Bubble node = nodesToCheck[nodesToCheck.Count - 1];
            nodesToCheck.RemoveAt(nodesToCheck.Count - 1);
            // Skip empty space.
            if (node.BubbleType == -1)
            {
                continue;
            }
            
            // Bubbles marked for popping act as gaps, so the pieces they held up show as
            // disconnected.
            if (skipRemoved && node.IsRemoved)
            {
                continue;
            }
            // Check type match.
            if (matchType == false || node.BubbleType == startBubble.BubbleType)
            {
                cluster.Add(node);
                neighbors = GetNeighbors(node);
                for (int ni = 0; ni < neighbors.Count; ni++)
                {
                    Bubble nBubble = neighbors[ni];
                    // Check if not processed.
                    if (nBubble.IsProcessed == false)
                    {
                        nodesToCheck.Add(nBubble);
                        nBubble.IsProcessed = true;
                    }
                }
            }
        }
        return cluster;
    }

    /// <summary>
    /// A connected group is floating when none of its bubbles sits in row 0. Processed flags are
    /// reset once only, so a bubble that is already part of a found group is never scanned again.
    /// </summary>
    public List<List<Bubble>> FindFloatingClusters()
    {
        // Reset Processed flags.
        ResetProcessed();

        List<List<Bubble>> foundClusters = new List<List<Bubble>>();
        for (int i = 0; i < numberOfRows; i++)
        {
            for (int j = 0; j < numberOfColumns; j++)
            {
                Bubble bubble = bubbles[i][j];
                if (bubble.IsProcessed == false)
                {
                    // skipRemoved is true so the cluster being popped does not link other groups
                    // to the top.
                    List<Bubble> cluster = FindCluster(i, j, false, false, true);
                    if (cluster.Count > 0)
                    {
                        bool floatingCluster = true;
                        // Check if cluster is floating.
                        for (int ci = 0; ci < cluster.Count; ci++)
                        {
                            if (cluster[ci].IndexI == 0)
                            {
                                // Cluster is not floating.
                                floatingCluster = false;
                                break;
                            }
                        }
                        if (floatingCluster)
                        {
                            foundClusters.Add(cluster);
                        }
                    }
                }
            }
        }
        return foundClusters;
    }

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

    /// <summary>
    /// Returns up to six hex neighbors. Pairs in neighborsoffsets are {column, row}, and the set
    /// used depends on row parity after rowOffset. Cells outside the grid are left out.
    /// </summary>
    private List<Bubble> GetNeighbors(Bubble bubble)
    {
        // Determine which offset set to use.
        int staggerRowIndex = (bubble.IndexI + rowOffset) % 2;
        List<Bubble> neighbors = new List<Bubble>();
        int[][] staggerRowOffset = neighborsoffsets[staggerRowIndex];
        for (int i = 0; i < staggerRowOffset.Length; i++)
        {
            int nRow = bubble.IndexI + staggerRowOffset[i][1];
            int nCol = bubble.IndexJ + staggerRowOffset[i][0];
            // Check if valid neighbor.
            if ((nRow >= 0 && nRow < numberOfRows) && (nCol >= 0 && nCol < numberOfColumns))
            {
                neighbors.Add(bubbles[nRow][nCol]);
            }
        }
        return neighbors;
    }

    /// <summary>
    /// Pops the cluster one bubble at a time, drops the floating groups, waits until each drop
    /// finishes, and then deals the next bubble and checks for a win.
    /// </summary>
    private IEnumerator RemoveCluster(List<Bubble> cluster, int fixedFramesInterval)
    {
        // Reset Removed flags.
        ResetRemoved();
        // Mark cluster bubbles.
        for (int i = 0; i < cluster.Count; i++)
        {
            cluster[i].IsRemoved = true;
        }
        // Find floating clusters only after the cluster bubbles are marked as removed.
        List<List<Bubble>> floatingClusters = FindFloatingClusters();

        for (int i = 0; i < cluster.Count; i++)
        {
            int framesToSkip = fixedFramesInterval;
            if (i == 0)
            {
                // Wait an extra half of the interval for the first bubble pop.
                framesToSkip /= 2;
            }
            for (int j = 0; j < framesToSkip; j++)
            {
                yield return new WaitForFixedUpdate();
            }

            // Burst!
            GameObject burstFXGO = bubbleBurstFXPooler.GetObject();
            if (burstFXGO != null)
            {
                burstFXGO.SetActive(true);
                burstFXGO.transform.position = cluster[i].transform.position;

                // Update burst FX color.
                ParticleSystem burstFX = burstFXGO.GetComponent<ParticleSystem>();
                if (burstFX != null)
                {
                    Material burstFXMaterial = burstFX.GetComponent<Renderer>().material;
                    // BubbleType is still set here, because SetBubbleType to -1 only happens
                    // below. A type without a matching colorMappings entry would throw.
                    burstFXMaterial.mainTexture = textures[cluster[i].BubbleType];
                    burstFX.Play();
                }

                //Deactivate burst effect.
                StartCoroutine(DelayedActionCo(2f, () =>
                {
                    burstFXGO.SetActive(false);
                }));
            }


            // Update cluster matrix.
            SetBubbleType(cluster[i], -1);
        }
        // Calculate how many bubbles to drop.
        int bubblesToDrop = 0;
        bubblesDropped = 0;
        for (int fi = 0; fi < floatingClusters.Count; fi++)
        {
            for (int i = 0; i < floatingClusters[fi].Count; i++)
            {
                Bubble bubble = floatingClusters[fi][i];
                DropBubble(bubble);
                bubblesToDrop++;
            }
        }
        // DropBubble callbacks increment bubblesDropped. The wait counts them up to the total that
        // were started.
        while (bubblesDropped < bubblesToDrop)
        {
            yield return new WaitForEndOfFrame();
        }
        // Prepare new player bubble.
        SetNextBubbles();
        // Check if game won.
        bool bubbleFound = false;
        for (int i = 0; i < numberOfRows; i++)
        {
            for (int j = 0; j < numberOfColumns; j++)
            {
                if (bubbles[i][j].BubbleType >= 0) //if there is a bubble left...
                {
                    bubbleFound = true;
                    // The first bubble still present ends the coroutine, so the win branch only
                    // runs once the grid is empty.
                    yield break;
                }
            }
        }
        if (!bubbleFound)
        {
            // Fire event.
            if (BubblesFinished != null)
            {
                BubblesFinished();
            }

            StartCoroutine(DelayedActionCo(.1f, () =>
            {
                AudioManager.Instance.StopBGMusic();
                AudioManager.Instance.PlayGameWinSound();
                gameUI.ShowGameWinUI();
                ShowGameWinAd();
            }));
        }
    }

    /// <summary>
    /// The game is lost as soon as any cell in the last active row holds a bubble. Events and the
    /// UI fire on each call that finds one.
    /// </summary>
    public bool CheckForGameOver()
    {
        // Check for game over.
        for (int i = 0; i < numberOfColumns; i++)
        {
            if (bubbles[numberOfRows - 1][i].BubbleType != -1)
            {
                // Game Over.
                isGameOver = true;

                // Fire event.
                if (GameOver != null)
                {
                    GameOver();
                }

                AudioManager.Instance.StopBGMusic();
                StartCoroutine(DelayedActionCo(.1f, () =>
                {
                    // Show Game Over UI.
                    gameUI.ShowGameOverUI();
                    // Show Ad.
                    ShowGameOverAd();
                }));

                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Adds a new row of bubbles at the top.
    /// </summary>
    public void AddBubblesAtTop()
    {
        // Shift bubbles down by one row.
        for (int i = 0; i < numberOfRows - 1; i++)
        {
            for (int j = 0; j < numberOfColumns; j++)
            {
                int bubbleType = bubbles[numberOfRows - 1 - i - 1][j].BubbleType;
                SetBubbleType(bubbles[numberOfRows - 1 - i][j], bubbleType);
            }
        }
        // Add new random bubbles at top.
        List<int> remainingColors = GetRemainingColors();
        for (int j = 0; j < numberOfColumns; j++)
        {
            // This throws if the board is empty, because Random.Range(0,0) returns 0 and indexes
            // an empty list.
            int index = UnityEngine.Random.Range(0, remainingColors.Count);
            int randomType = remainingColors[index];
            SetBubbleType(bubbles[0][j], randomType);
        }

        // Update row offset.
        rowOffset = (rowOffset + 1) % 2;

        // Update bubble positions
        UpdateBubblePositions();

        // Play sound
        audioSource.clip = shiftBubblesDownSound;
        audioSource.Play();

        // Check for game over.
        CheckForGameOver();
    }

    /// <summary>
    /// Shifts bubbles down by one row.
    /// </summary>
    public void ShiftBubblesDown()
    {
        // Decrement bubbles rows and update first bubble position.
        numberOfRows--;
        firstBubblePosition.y -= rowHeight;
        // Shift top boundary down to prevent collision detection isues on when the pause menu appears.
        Vector3 newTopBoundaryPos = new Vector3(topBoundary.position.x,
                                                topBoundary.position.y - rowHeight,
                                                topBoundary.position.z);
        topBoundary.position = newTopBoundaryPos;
        // Update bubble positions
        UpdateBubblePositions();

        // Play sound
        audioSource.clip = shiftBubblesDownSound;
        audioSource.Play();

        // Check for game over.
        CheckForGameOver();
    }

    /// <summary>
    /// Lists the distinct types still on the board in order of first appearance. It stops early
    /// once every sprite type is found. Dealing only these colors keeps the player from getting a
    /// color that cannot match.
    /// </summary>
    private List<int> GetRemainingColors()
    {
        List<int> remainingColors = new List<int>();
        for (int i = 0; i < numberOfRows; i++)
        {
            for (int j = 0; j < numberOfColumns; j++)
            {
                int bubbleType = bubbles[i][j].BubbleType;
                if (bubbleType >= 0 && !remainingColors.Contains(bubbleType))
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

    /// <summary>
    /// starting deals fresh player and next bubbles. Otherwise it promotes the next bubble to the
    /// player slot and deals a new next bubble halfway through the load animation. Shooting is
    /// enabled again only after the full animation.
    /// </summary>
    private void SetNextBubbles(bool starting = false)
    {
        if (isGameOver)
        {
            return;
        }

        List<int> remainingColors = GetRemainingColors();
        // An empty board means the game is won, and dealing from an empty list would throw.
        if (remainingColors.Count <= 0)
        {
            return;
        }

        nextBubble.transform.localScale = scale;
        nextBubble2.transform.localScale = scale;
        nextBubble3.transform.localScale = scale;
        nextBubble4.transform.localScale = scale;
        nextBubble5.transform.localScale = scale;

        if (starting)
        {
            // Set player bubble.
            int randomIndex = UnityEngine.Random.Range(0, remainingColors.Count);
            int randomType = remainingColors[randomIndex];
            SetBubbleType(playerBubble, randomType);
            // Set next bubble.
            int randomIndex2 = UnityEngine.Random.Range(0, remainingColors.Count);
            int randomType2 = remainingColors[randomIndex2];
            SetBubbleType(nextBubble, randomType2);

            nextBubble2.SetBubbleType(1, null);
            nextBubble3.SetBubbleType(1, null);
            nextBubble4.SetBubbleType(1, null);
            nextBubble5.SetBubbleType(1, null);
        }
        else
        {
            // Set the correct position.
            playerBubble.transform.rotation = Quaternion.identity;
            // The player bubble starts the load animation from the next-bubble spot and is moved
            // back to the spawn point afterwards.
            playerBubble.transform.position = nextBubbleSpawnPoint.position;
            // Set player bubble.
            SetBubbleType(playerBubble, nextBubble.BubbleType);
            // Set next bubble.
            SetBubbleType(nextBubble, -1);


            // Play the load animation.
            playerBubbleAnim.clip = bubbleLoadAnim;
            playerBubbleAnim.Play();
            StartCoroutine(DelayedActionCo(bubbleLoadAnim.length, () =>
            {
                playerBubble.transform.position = playerBubbleSpawnPoint.position;
                canShootBubble = true;
            }));
            StartCoroutine(DelayedActionCo(bubbleLoadAnim.length / 2, () =>
            {
                // remainingColors is captured when the load starts, so bubbles popped during the
                // delay can still be dealt.
                int randomIndex = UnityEngine.Random.Range(0, remainingColors.Count);
                int randomType = remainingColors[randomIndex];
                SetBubbleType(nextBubble, randomType);
                // Play the animation.
                nextBubbleAnim.clip = nextBubbleAppearAnim;
                nextBubbleAnim.Play();
                StartCoroutine(DelayedActionCo(nextBubbleAppearAnim.length, () =>
                {
                    nextBubble.transform.position = nextBubbleSpawnPoint.position;
                }));               
            }));
            
        }
    }

    /// <summary>
    /// Drops a bubble.
    /// </summary>
    /// <param name="bubble">The bubble to drop.</param>
    public void DropBubble(Bubble bubble)
    {
        // Calculate target position
        Vector3 targetPos = bubble.transform.position;
        targetPos.y -= .5f;
        // The Foreground layer draws the falling bubble above the grid, and the callback restores
        // the Bubbles layer.
        bubble.SetSpriteSortingLayer("Foreground");
        StartCoroutine(bubble.DropCo(targetPos, bubbleDropSpeed, () =>
        {
            // Set bubble to empty and reset position.
            SetBubbleType(bubble, -1);
            bubble.transform.position = GetBubblePosition(bubble.IndexI, bubble.IndexJ);
            bubble.SetSpriteSortingLayer("Bubbles");
            // Increment dropped bubbles.
            bubblesDropped++;
        }));
    }

    /// <summary>
    /// Drops all available bubbles.
    /// </summary>
    public void DropAllBubbles()
    {
        for (int i = 0; i < numberOfRows; i++)
        {
            for (int j = 0; j < numberOfColumns; j++)
            {
                Bubble bubble = bubbles[i][j];
                if (bubble.BubbleType != -1)
                {
                    DropBubble(bubble);
                }
            }
        }
    }

    /// <summary>
    /// Kills all the remaning alive bubbles.
    /// </summary>
    public void KillAllBubbles()
    {
        for (int i = 0; i < numberOfRows; i++)
        {
            for (int j = 0; j < numberOfColumns; j++)
            {
                Bubble bubble = bubbles[i][j];
                if (bubble.BubbleType != -1)
                {
                    bubble.SetBubbleSprite(gameOverBubbleSprite);
                    DropBubble(bubble);
                }
            }
        }
    }

    /// <summary>
    /// Shakes the bubbles holder until a certain condition.
    /// </summary>
    /// <param name="until">Callback for determining when the shaking should stop.</param>
    public void ShakeBubblesUntil(Func<bool> until)
    {
        objectShaker.Shake(bubblesHolder.transform, until, 0.03f, 2, null);
    }

    /// <summary>
    /// Sets the type of a bubble.
    /// </summary>
    /// <param name="bubble">The bubble to change.</param>
    /// <param name="bubbleType">The new type to apply.</param>
    public void SetBubbleType(Bubble bubble, int bubbleType)
    {
        // Types outside the sprite range, such as -1 for empty, get a null sprite.
        Sprite bubbleSprite = null;
        if (bubbleType >= 0 && bubbleType < bubbleSprites.Count)
        {
            bubbleSprite = bubbleSprites[bubbleType];
        }
        bubble.SetBubbleType(bubbleType, bubbleSprite);
    }

    /// <summary>
    /// Gets a bubble at a certain position (by indices).
    /// </summary>
    /// <param name="i">Row index.</param>
    /// <param name="j">Column index.</param>
    public Bubble GetBubbleAt(int i, int j)
    {
        // Check invalid input.
        if (i < 0 || i >= numberOfRows || j < 0 || j >= numberOfColumns)
        {
            return null;
        }
        return bubbles[i][j];
    }

    /// <summary>
    /// Gets the types from all bubbles.
    /// </summary>
    /// <returns>Returns the bi-dimensional type array of all bubbles.</returns>
    public int[][] GetBubbleTypes()
    {
        int[][] types = new int[numberOfRows][];
        for (int i = 0; i < numberOfRows; i++)
        {
            int[] row = new int[numberOfColumns];
            for (int j = 0; j < numberOfColumns; j++)
            {
                row[j] = bubbles[i][j].BubbleType;
            }
            types[i] = row;
        }
        return types;
    }

    /// <summary>
    /// Gets the total number of bubbles of a certain type.
    /// </summary>
    /// <param name="bubbleType">Type of bubble to be looked for.</param>
    /// <returns>Returns the number of bubbles of a certain type.</returns>
    public int GetNumberOfBubblesOfType(int bubbleType)
    {
        int totalBubbles = 0;
        for (int i = 0; i < numberOfRows; i++)
        {
            for (int j = 0; j < numberOfColumns; j++)
            {
                if (bubbles[i][j].BubbleType == bubbleType)
                {
                    totalBubbles++;
                }
            }
        }
        return totalBubbles;
    }

    /// <summary>
    /// Pauses current game and shows pause menu.
    /// </summary>
    public void PauseGame(bool pauseMusic = true)
    {
        // A timeScale of 0 freezes WaitForSeconds and deltaTime movement, so the flight and
        // delayed actions stop too.
        Time.timeScale = 0f;
        isGamePaused = true;
        if (pauseMusic)
        {
            AudioManager.Instance.PauseBGMusic();
        }
        // Fire event.
        if(GamePaused!= null)
        {
            GamePaused (true);
        }
    }

    /// <summary>
    /// Resumes current game and quits pause menu.
    /// </summary>
    public void ResumeGame(bool resumeMusic = true)
    {
        Time.timeScale = 1f;
        isGamePaused = false;
        if (resumeMusic)
        {
            AudioManager.Instance.ResumeBGMusic();
        }
        // Fire event.
        if (GamePaused != null)
        {
            GamePaused(false);
        }
    }

    /// <summary>
    /// Sets the UI for game win.
    /// </summary>
    /// <param name="ui">GameWinUI component or component's successor.</param>
    public void SetGameWinUI(GameWinUI ui)
    {
        gameUI.SetGameWinUI(ui);
    }

    /// <summary>
    /// Sets the UI for game over.
    /// </summary>
    /// <param name="ui">GameOverUI component or it's successor.</param>
    public void SetGameOverUI(GameOverUI ui)
    {
        gameUI.SetGameOverUI(ui);
    }

    /// <summary>
    /// Shows the pause menu.
    /// </summary>
    /// <param name="restartBtnAction">Callback for when the restart button is pressed.</param>
    public void SetPauseUI(UnityEngine.Events.UnityAction restartBtnAction)
    {
        gameUI.SetPauseUI(restartBtnAction);
    }

    /// <summary>
    /// Sets editor mode (on/off).
    /// </summary>
    public void SetEditMode(bool on)
    {
        // player.SetActive uses the reverse of this flag, so the shooter is hidden while editing.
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
            // Deactivate added next bubble.
            nextBubble2.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Runs an action after a delay.
    /// </summary>

    private IEnumerator DelayedActionCo(float delay, System.Action postAction)
    {
        yield return new WaitForSeconds(delay);
        postAction();
    }

    /// <summary>
    /// Runs the action once until() returns false, checking at each frame end.
    /// </summary>
    private IEnumerator DelayedActionCo(Func<bool> until, System.Action postAction)
    {
        while (until())
        {
            yield return new WaitForEndOfFrame();
        }
        postAction();
    }

    private void ShowGameOverAd()
    {
        AdsManager.Instance.ShowInterstitial();
    }

    private void ShowGameWinAd()
    {
        AdsManager.Instance.ShowInterstitial();
    }

    public void AExchange()
    {
        StartCoroutine(StartAExchange());
    }

    /// <summary>
    /// Swaps the player and next bubbles, including both types and sprites. The type is read before
    /// the sprite change so the player's old type survives.
    /// </summary>
    private IEnumerator StartAExchange()
    {
        AudioManager.Instance.PlayBtnSound();
        Sprite oldSprite = playerBubble.GetComponent<SpriteRenderer>().sprite;
        int oldType = playerBubble.BubbleType;

        playerBubble.GetComponent<SpriteRenderer>().sprite = nextBubble.gameObject.GetComponent<SpriteRenderer>().sprite;
        nextBubble.gameObject.GetComponent<SpriteRenderer>().sprite = oldSprite;
        // This sets the sprite again from the type, which overrides the manual sprite swap when
        // the type is in range.
        SetBubbleType(playerBubble, nextBubble.BubbleType);

        SetBubbleType(nextBubble, oldType);
        yield return new WaitForSeconds(0.5f);
    }
}
