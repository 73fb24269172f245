/*
 * Turns touches into cannon aim and shots. Each frame, while SBubbleShooterBase allows shooting,
 * every touch not over a UI element rotates the cannon toward the finger and moves the aim star
 * and shooter guide in SAimController. Lifting the finger calls ShootBubble only if the last aim
 * angle was within ±maxPlayerRotation. The Animation and AudioSource on the same object play the
 * press, fire or release clips.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SPlayerController : MonoBehaviour
{
    [HideInInspector]
    public float maxPlayerRotation;

    public SAimController aimController;
    public AnimationClip cannonPressAnim;
    public AnimationClip cannonReleaseAnim;
    public AnimationClip cannonFireAnim;
    [SerializeField]
    private AudioClip shootSound;

    private SBubbleShooterBase bubbleShooterBase;
    private Animation playerAnim;
    private AudioSource playerAudio;
    /// <summary>
    /// True once the press animation has started for the current touch; reset on Ended so the next
    /// touch plays it again.
    /// </summary>
    private bool frameSkipped;
    /// <summary>
    /// Whether the latest aim angle was in range; read when the touch ends.
    /// </summary>
    private bool canShoot;

    private void Awake()
    {
        bubbleShooterBase = GameObject.FindObjectOfType<SBubbleShooterBase>();
        playerAnim = GetComponent<Animation>();
        playerAudio = GetComponent<AudioSource>();
    }

    private void Start()
    {
        aimController.ShowShooter(0.0f);
    }

    private void Update()
    {
        if (!bubbleShooterBase.CanShootBubble || bubbleShooterBase.IsGameOver)
            return;
        else if (bubbleShooterBase.IsGamePaused)
        {
            aimController.HideAim();
            return;
        }

        for (int i = 0; i < Input.touchCount; ++i)
        {
            Touch touch = Input.GetTouch(i);

            // Touches on UI are skipped so tapping a button neither aims nor fires.
            if (EventSystem.current.IsPointerOverGameObject(touch.fingerId))
                continue;

            if (touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Moved ||
                touch.phase == TouchPhase.Stationary)
            {
                if (!frameSkipped)
                {
                    playerAnim.clip = cannonPressAnim;
                    playerAnim.Play();
                    frameSkipped = true;
                }

                Vector3 touchWorldPos = Camera.main.ScreenToWorldPoint(touch.position);
                Vector3 diffPos = touchWorldPos - transform.position;
                // Atan2 measures from +x, and subtracting 90 measures from straight up: a touch
                // directly above gives 90−90=0, one level to the right gives −90.
                float angle = Mathf.Atan2(diffPos.y, diffPos.x) * Mathf.Rad2Deg - 90;
                float clampAngle = Utils.ClampAngle(angle, -maxPlayerRotation, maxPlayerRotation);
                transform.rotation = Quaternion.AngleAxis(clampAngle, Vector3.forward);

                Vector3 targetPos = touchWorldPos + Vector3.up;
                aimController.ShowStar(targetPos);
                aimController.ShowShooter(clampAngle);

                // Tests the raw angle rather than the clamped one, so the cannon still turns to
                // its limit but the aim hides and release plays the release animation instead of
                // firing.
                if (angle < -maxPlayerRotation || angle > maxPlayerRotation)
                {
                    aimController.HideAim();
                    canShoot = false;                   
                }
                else
                    canShoot = true;
            }

            if (touch.phase == TouchPhase.Ended)
            {
                if (canShoot)
                {
                    playerAnim.clip = cannonFireAnim;
                    playerAnim.Play();
                    playerAudio.clip = shootSound;
                    playerAudio.Play();
                    bubbleShooterBase.ShootBubble();
                    aimController.HideAim();
                    canShoot = false;
                }
                else
                {
                    playerAnim.clip = cannonReleaseAnim;
                    playerAnim.Play();
                }

                frameSkipped = false;
            }
        }
    }
}
