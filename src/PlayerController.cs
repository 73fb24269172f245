using UnityEngine.EventSystems;
using UnityEngine;


// Player controller script for the player on the level to control the shooter and aim

public class PlayerController : MonoBehaviour
{
    // Max rotation the player is capable of aiming before shooting
    public float maxPlayerRotation;

    // Shows the star and the arrow while the player aims
    public AimController aimController;

    // Settings for animations
    public AnimationClip cannonPressAnim, cannonReleaseAnim, cannonFireAnim;

    [SerializeField]
    private AudioClip shootSound;

    public Sprite shooter;

    /// <summary>
    /// Found once in Awake, so only one BubbleShooterBase is expected per scene.
    /// </summary>
    private BubbleShooterBase bubbleShooterBase;
    private Animation playerAnim;
    private AudioSource playerAudio;

    // Flags that show after certain events occur
    private bool frameSkipped, canShoot;

    /// <summary>
    /// References are taken in Awake so Start and Update can rely on them without looking them up
    /// again.
    /// </summary>
    private void Awake()
    {
        // Finds generic bubble shooter script of the whole scene, to be used (its functions) further.
        bubbleShooterBase = FindObjectOfType<BubbleShooterBase>();

        // Pick up player animator/audioSource to use further
        playerAnim = GetComponent<Animation>();
        playerAudio = GetComponent<AudioSource>();
    }

    /// <summary>
    /// Angle 0 points the arrow straight up, matching the cannon's default rotation before any
    /// touch.
    /// </summary>
    private void Start()
    {
        // Hide aiming comet on start to have it as a zero value safety
        aimController.ShowShooter(0f);
    }

    // Update is called once per frame
    void Update()
    {
        // Checking if all conditions are met that are necessary for shooting the bubbles
        if (!bubbleShooterBase.CanShootBubble || bubbleShooterBase.IsGameOver)
        {
            // Nothing is shown or updated while a bubble is in flight or the game has ended; the
            // touch state is left as it was.
            return;
        }

        // Hiding the whole aim line if the game is currently paused
        if (bubbleShooterBase.IsGamePaused)
        {
            // The aim is cleared on every paused frame so no line stays visible behind the pause
            // menu.
            aimController.HideAim();

            // Stop further actions
            return;
        }

        // Handling multiple touches
        for (int i = 0; i < Input.touchCount; i++)
        {
            // Getting a touch reference
            var touch = Input.GetTouch(i);

            // Out touch must be on a free space
            if (!EventSystem.current.IsPointerOverGameObject(touch.fingerId))
            {
                // If finger just hit the screen or is moving while holding the screen
                if (touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Stationary || touch.phase == TouchPhase.Moved)
                {
                    // Skip the first frame so the player get's a chance to see the default shoot position
                    if (!frameSkipped)
                    {
                        // Press the cannon animation
                        playerAnim.clip = cannonPressAnim;
                        // Plays the press animation once per touch; frameSkipped stays true until
                        // the finger lifts.
                        playerAnim.Play();

                        // Reset only on TouchPhase.Ended; a canceled touch leaves it true, so the
                        // next touch skips the press animation.
                        frameSkipped = true;
                    }

                    // Typecasting touch's position to be a 3D position depending on the main camera's position
                    Vector3 touchWorldPosition = Camera.main.ScreenToWorldPoint(touch.position);

                    // Getting player's position to aim with touch - math logic to help
                    Vector3 diffVector = touchWorldPosition - transform.position;

                    // Getting the angle for player's rotation using math function depending on player's position
                    float aimAngle = Mathf.Atan2(diffVector.y, diffVector.x) * Mathf.Rad2Deg - 90f;

                    // Clamping the shooting angle between defined max rotation floats
                    float clampedRotation = Utils.ClampAngle(aimAngle, -maxPlayerRotation, maxPlayerRotation);

                    // Rotating the player on its Vector.forward axis according to aspecific finger's touch position
                    transform.rotation = Quaternion.AngleAxis(clampedRotation, Vector3.forward);

                    // Offset of star animation based on player movement
                    Vector3 starPosition = touchWorldPosition + Vector3.up;

                    // Showing the aiming comet when finger is in the active input zone
                    aimController.ShowStar(starPosition);

                    // Showing the arrows according to Player's rotation
                    aimController.ShowShooter(clampedRotation);

                    // Check if player's rotation is less or more than player's maximum rotation 
                    if (aimAngle < -maxPlayerRotation || aimAngle > maxPlayerRotation)
                    {
                        // Hide aiming 
                        aimController.HideAim();
                        // Outside the range the cannon still turns to the clamped edge, but
                        // letting go only plays the release animation.
                        canShoot = false;
                    }
                    else
                    {
                        // Can shoot this bubble
                        canShoot = true;
                    }
                }

                // If finger just lifted off the screen
                if (touch.phase == TouchPhase.Ended)
                {
                    // Can shoot = return value from canShoot() i.e. check if the bubble can be shot first.
                    if (canShoot)
                    {
                        // Cannon FIRE animation
                        playerAnim.clip = cannonFireAnim;
                        // Firing happens on release, so the last aim of this touch decides the
                        // shot.
                        playerAnim.Play();

                        // Cannon FIRE SFX
                        playerAudio.clip = shootSound;
                        // Assigning the clip before each Play lets one AudioSource carry other
                        // sounds too.
                        playerAudio.Play();

                        // Calling the base's function to shoot the bubble
                        bubbleShooterBase.ShootBubble();

                        // Hiding the aim when the bubble is sent towards the grid
                        aimController.HideAim();

                        // Can no longer shoot
                        canShoot = false;
                    }

                    // Can no longer shoot
                    else
                    {
                        // Cannon RELEASE - return backwards
                        playerAnim.clip = cannonReleaseAnim;
                        // Plays when the aim ended outside the allowed range, so the cannon
                        // springs back without a shot.
                        playerAnim.Play();
                    }

                    // Lets the next touch play the press animation again whether or not it fired.
                    frameSkipped = false;
                }
            }
        }
    }
}
