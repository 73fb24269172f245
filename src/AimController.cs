/*
 * Computes and draws a dotted aim path for a shot. ShowAim casts a circle of the bubble's radius
 * from this transform along its up axis and bounces it off surfaces until it meets an object
 * tagged "Bubble" or "TopBoundary", misses, or runs out of casts. The contact points go to
 * DrawAim, which places pooled segment objects along each leg. Placed segments are kept in
 * aimSegments so that ClearAimSegments can deactivate them before a redraw, on HideAim, and in
 * ShowStar. The arrow objects follow the same pattern with their own pooler and list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Script contolling the bubble aim trajectory.
/// Raycasting from the bubble start position to detect bubbles and calculating the reflection when hitting the walls.
/// </summary>
public class AimController : MonoBehaviour
{
    /// <summary>
    /// Number of bounces allowed; ShowAim makes maxReflections + 1 casts, so a value of 1 gives the
    /// first leg plus one bounce.
    /// </summary>
    public int maxReflections = 1;

    public float lastReflectionLength = 2.0f;

    /// <summary>
    /// Segments per world unit of path: a 3-unit leg at density 2 gets RoundToInt(6) = 6 steps.
    /// </summary>
    [Range(1, 10)]
    public int aimSegmentsDensity;

    public ObjectPooler aimSegmentsPooler;

    public ObjectPooler arrowSegmentsPooler;

    private Transform aimTransform;
    private Vector2 rayOrigin;
    private Vector2 rayDirection;
    private RaycastHit2D aimHit;

    private List<Vector3> aimPoints;
    private List<GameObject> aimSegments;
    private List<GameObject> arrowSegments;

    void Awake()
    {
        aimTransform = transform;
        aimPoints = new List<Vector3>();
        aimSegments = new List<GameObject>();
        arrowSegments = new List<GameObject>();
    }

    void Start()
    {
    }

    public void ShowAim(float bubbleRadius, Sprite aimSegmentSprite)
    {
        aimPoints.Clear();
        aimPoints.Add(aimTransform.position);

        rayOrigin = aimTransform.position;
        rayDirection = aimTransform.up;

        // Each pass casts one leg, and a bounce only changes the origin and direction for the next
        // pass.
        for (int i = 0; i < maxReflections + 1; i++)
        {
            aimHit = Physics2D.CircleCast(rayOrigin, bubbleRadius, rayDirection, 50.0f);

            if (aimHit)
            {
                // The centroid is where the cast circle's centre rests at contact; the next cast
                // starts a little along the bounce from there, so it does not meet the same wall
                // again.
                Vector2 aimHitCenter = aimHit.centroid;

                aimPoints.Add(aimHitCenter);

                // The contact point is added before these checks, so a path that stops on a bubble
                // or the top boundary still ends at the resting centre.
                if (aimHit.collider.tag == "Bubble")
                {
                    break;
                }

                if (aimHit.collider.tag == "TopBoundary")
                {
                    break;
                }

                rayDirection = Vector2.Reflect(rayDirection, aimHit.normal);
                rayOrigin = aimHitCenter + rayDirection * 0.05f;
            }
            else
            {
                break;
            }
        }

        // If the first cast misses, only the start point is in the list and nothing is redrawn, so
        // segments from an earlier call stay visible.
        if ( aimPoints.Count >= 2)
        {
            DrawAim(aimPoints, aimSegmentSprite);
        }
    }

    public void HideAim()
    {
        ClearAimSegments();
    }

    private void DrawAim(List<Vector3> points, Sprite aimSegmentSprite)
    {
        ClearAimSegments();

        for (int i = 0; i < points.Count - 1; i++)
        {
            Vector3 segmentStart = points[i];
            Vector3 segmentEnd = points[i + 1];
            
            // Only the last leg of a path with at least one bounce is shortened. A 5-unit final
            // leg with lastReflectionLength 2 ends 2 units along, while a 1.5-unit leg keeps its
            // length.
            if (i == points.Count - 2 && points.Count > 2)
            {
                Vector3 reflectionVector = (segmentEnd - segmentStart);
                Vector3 shortenedSegmentEnd = segmentStart + reflectionVector.normalized * lastReflectionLength;
                if (Vector3.Distance(segmentStart, shortenedSegmentEnd) < Vector3.Distance(segmentStart, segmentEnd))
                {
                    segmentEnd = shortenedSegmentEnd;
                }
            }

            // A leg shorter than half a step rounds to 0, and 1.0f/0 is infinity, so the loop
            // places a single segment at the leg start and exits.
            int segmentCount = Mathf.RoundToInt(Vector3.Distance(segmentStart, segmentEnd) * aimSegmentsDensity);

            
            // The ratio steps from 0 toward 1, so 6 steps give up to seven segments, including
            // both ends of the leg.
            for (float ratio = 0.0f; ratio <= 1.0; ratio += 1.0f/segmentCount)
            {
                GameObject aimSegment = aimSegmentsPooler.GetObject();

                // A null from the pooler is skipped, and the trail simply has fewer segments.
                if (aimSegment != null)
                {
                    aimSegment.SetActive(true);

                    Vector3 aimSegmentPosition = Vector3.Lerp(segmentStart, segmentEnd, ratio);
                    aimSegment.transform.position = aimSegmentPosition;

                    aimSegments.Add(aimSegment);
                }
            }
        }
    }


    /// <summary>
    /// Segments are only deactivated, not destroyed, and the list is emptied so that the next draw
    /// starts from none.
    /// </summary>
    private void ClearAimSegments()
    {
        for (int i = 0; i < aimSegments.Count; i++)
        {
            aimSegments[i].SetActive(false);
        }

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

    /// <summary>
    /// Replaces the trail with one segment at the given position, with z forced to 0.
    /// </summary>
    public void ShowStar(Vector3 mousePosition)
    {
        ClearAimSegments();

        GameObject aimSegment = aimSegmentsPooler.GetObject();

        if (aimSegment != null)
        {
            aimSegment.SetActive(true);
            aimSegment.transform.position = new Vector3(mousePosition.x, mousePosition.y, 0.0f);

            aimSegments.Add(aimSegment);
        }
    }

    /// <summary>
    /// z is an angle in degrees about the view axis. The previous arrow is cleared first, so at
    /// most one arrow is tracked.
    /// </summary>
    public void ShowShooter(float z)
    {
      
        ClearArrowSegments();

        GameObject arrow = arrowSegmentsPooler.GetObject();

        if (arrow != null)
        {
            arrow.SetActive(true);

            arrow.transform.rotation = Quaternion.AngleAxis(z, Vector3.forward);

            arrowSegments.Add(arrow);
        }

    }

}
