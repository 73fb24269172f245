using System.Collections.Generic;
using UnityEngine;


// Script for the initial aim line to show when you start the game

public class SAimController : MonoBehaviour
{
    // Value for total of rounds till target
    [Range(1, 10)]
    public int aimSegmentsDensity;

    // Value for total of reflections till target
    public int maxReflections = 1;

    // Fixed aim length (value selection)
    public float lastReflectionLength = 2f;

    // Type of projector that shows the container of the gameobjects as segments
    public ObjectPooler aimSegmentsPooler, arrowSegmentsPooler;

    // Transform of the aim
    private Transform aimTransform;
    /// <summary>
    /// Kept as fields and overwritten at each bounce of the cast in ShowAim.
    /// </summary>
    private Vector2 rayOrigin, rayDirection;
    /// <summary>
    /// Holds the latest cast result; a collider-less hit converts to false and ends the line.
    /// </summary>
    private RaycastHit2D aimHit;

    // Settings for lists for storing aim points
    private List<Vector3> aimPoints;
    /// <summary>
    /// Tracks the pooled objects that are out, so Clear methods can deactivate and return them.
    /// </summary>
    private List<GameObject> aimSegments, arrowSegments;

    /// <summary>
    /// The lists are made in Awake, so ShowAim, ShowStar or ShowShooter called before it would meet
    /// null lists.
    /// </summary>
    private void Awake()
    {
        aimTransform = transform;
        aimPoints = new List<Vector3>();
        aimSegments = new List<GameObject>();
        arrowSegments = new List<GameObject>();
    }

    /// <summary>
    /// Left empty; setup happens in Awake.
    /// </summary>
    private void Start()
    {
        
    }


    // Function to show aim with particular bubble's radius to make a choice - and particular sprite for aiming direction
    public void ShowAim(float bubbleRadius, Sprite aimSegmentSprite)
    {
        // Clearing the aim points to get ready for new aim points
        aimPoints.Clear();

        // Add the first aim point to transform an aim comet (segment)
        aimPoints.Add(aimTransform.position);

        // Starts at the cannon and follows its up axis, which matches Quaternion.AngleAxis
        // rotation about Vector3.forward.
        rayOrigin = aimTransform.position;
        // Vector3 is reduced to Vector2 here, dropping z for the 2D cast.
        rayDirection = aimTransform.up;

        // Find an aim point - how far is aim supposed to go / or - find all the reflections, when the aim bounces around (variable no. of actions)
        for (int i = 0; i < maxReflections + 1; i++)
        {
            // Cast a circle of the bubble's radius to find its aim point
            aimHit = Physics2D.CircleCast(rayOrigin, bubbleRadius, rayDirection);

            // Stop the aim line if aim hit the object / hit the top boundary / hit the bubble
            // Bounce off the left/right walls in game mode

            if (aimHit)
            {
                // Calculate the impact point position
                Vector2 impactPoint = aimHit.centroid;

                // Adding this point to the shot line's points list
                aimPoints.Add(impactPoint);

                // Stop on bubble impact
                if (aimHit.collider.tag == "Bubble")
                {
                    // A bubble ends the line since the shot stops there.
                    break;
                }

                // Stop when the aim line collides with the top boundary
                if (aimHit.collider.tag == "TopBoundary")
                {
                    // The top boundary also ends the line, as the bubble attaches there.
                    break;
                }

                // Bounce shooting line off the walls in the gamemode for left and right edges of the screen

                // Reflect in another direction
                rayDirection = Vector2.Reflect(rayDirection, aimHit.normal);

                // The next cast starts a little along the bounce, so it does not meet the same wall again.
                rayOrigin = impactPoint + rayDirection * 0.05f;
            }

            // We didn't achieve any cast impact
            else
                break;
        }

        // Drawing shooting line points if we calculated some aim points
        if (aimPoints.Count >= 2)
        {
            // Fewer than two points means nothing was hit, so no segment is drawn and the old ones
            // stay.
            DrawAim(aimPoints, aimSegmentSprite);
        }
    }

    // Function to hide aim from the player's eyes
    public void HideAim()
    {
        // Only aim segments are cleared; the arrow from ShowShooter stays visible.
        ClearAimSegments();
    }

    // Function to draw our shooting line 
    private void DrawAim(List<Vector3> points, Sprite aimSegmentSprite)
    {
        // Before drawing a new aim segments - clear out the existing ones
        ClearAimSegments();

        // Looping through each given aim our aim point
        for (int i = 0; i < points.Count - 1; i++)
        {
            // Take 2 points to draw the line
            Vector3 p1 = points[i];
            // Pairs consecutive points, so n points give n-1 legs.
            Vector3 p2 = points[i + 1];

            // Deciding a special handling on last reflection and last point thanks to pointing towards target point
            if (i == points.Count - 2 && points.Count > 2)
            {
                // Get direction of the line (vector2)
                Vector3 direction = p2 - p1;

                // Only the final leg after at least one bounce is capped to lastReflectionLength,
                // so the bounce direction is hinted without showing the full path. Example: length
                // 2 and a 5-unit leg gives a 2-unit leg.
                Vector3 lastReflection = p1 + (direction.normalized * lastReflectionLength);

                // Check for distance
                if (Vector3.Distance(p1, lastReflection) < Vector3.Distance(p1, p2))
                {
                    // A shorter final leg is kept whole.
                    p2 = lastReflection;
                }
            }


            // Get the total no. of segments to show from distance (multiplied by a custom number) between the points
            int segmentsRound = Mathf.RoundToInt(Vector3.Distance(p1, p2) * aimSegmentsDensity);

            // Progress of aim percentage float value
            float progress = 0f;

            // Steps include both 0 and 1, so a leg of 1.5 units at density 2 rounds to 3 and gives
            // 4 dots.
            while (progress <= 1f)
            {
                // If the pool is empty the dot is skipped but progress still advances, so the line
                // just has a gap.
                GameObject segment = aimSegmentsPooler.GetObject();
                if (segment != null)
                {
                    segment.SetActive(true);

                    // Show segment between 2 points on the progress
                    Vector3 position = Vector3.Lerp(p1, p2, progress);
                    segment.transform.position = position;
                    aimSegments.Add(segment);
                }

                // Progress fraction -> distance between segments (for uneven distributions)
                progress += 1f / segmentsRound;
            }
        }
    }

    // Function to clear up aim segments - our comets
    private void ClearAimSegments()
    {
        for (int i = 0; i < aimSegments.Count; i++)
        {
            aimSegments[i].SetActive(false);
        }

        // Deactivated objects are released from the list so they are not counted twice.
        aimSegments.Clear();
    }

    private void ClearArrowSegments()
    {
        for (int i = 0; i < arrowSegments.Count; i++)
        {
            arrowSegments[i].SetActive(false);
        }

        arrowSegments.Clear();
    }


    // Function to show comet on clear space (not over UI)
    public void ShowStar(Vector3 mousePosition)
    {
        // Clear all secondary segments besides the star
        ClearAimSegments();

        // Uses the aim pool, so the star sits in aimSegments and is cleared by HideAim and the
        // next ShowAim.
        GameObject star = aimSegmentsPooler.GetObject();
        if (star != null)
        {
            star.SetActive(true);

            // z is forced to 0 so the star lies on the game plane whatever the camera depth.
            star.transform.position = new Vector3(mousePosition.x, mousePosition.y, 0f);

            aimSegments.Add(star);
        }
    }

    // Function to show shooting arrows
    public void ShowShooter(float z)
    {

        ClearArrowSegments();

        // Only one arrow is shown at a time, since the previous one is cleared first.
        GameObject arrow = arrowSegmentsPooler.GetObject();
        if (arrow != null)
        {
            arrow.SetActive(true);

            // Change shooter rotation
            arrow.transform.rotation = Quaternion.AngleAxis(z, Vector3.forward);
            arrowSegments.Add(arrow);
        }
    }
}
