/*
 * Holds one bubble's type, grid indices, measured sprite size and state flags. A negative type
 * hides the object. DropCo is a coroutine that moves the bubble to a point and then runs a
 * callback.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class Bubble : MonoBehaviour
{
    [SerializeField]
    int bubbleType;

    public int IndexI { get; set; }
    public int IndexJ { get; set; }

    public int BubbleType
    {
        get { return bubbleType; }
        private set { bubbleType = value; }
    }

    public bool IsMoving { get; set; }
    public bool IsDropping { get; private set; }

    private float bubbleWidth;
    public float BubbleWidth { get { return bubbleWidth; } }
    private float bubbleHeight;
    public float BubbleHeight { get { return bubbleHeight; } }

    [SerializeField]
    private SpriteRenderer spriteRenderer;

    public bool IsProcessed { get; set; }
    public bool IsRemoved { get; set; }

    void Awake()
    {
        // The size is read from the renderer bounds once, so it reflects the sprite and scale at
        // Awake and not later sprite changes.
        bubbleWidth = spriteRenderer.bounds.size.x;
        bubbleHeight = spriteRenderer.bounds.size.y;

        if (BubbleType < 0)
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Run this with StartCoroutine. Each frame the bubble moves dropSpeed × deltaTime, about 0.17
    /// units at speed 10 and 60 fps. It stops within 0.1 of the target without snapping to it, and
    /// a null postDropAction throws at the end.
    /// </summary>
    public IEnumerator DropCo(Vector3 dropPosition, float dropSpeed, UnityAction postDropAction)
    {
        IsDropping = true;

        while (Vector3.Distance(transform.position, dropPosition) > 0.1f)
        {
            float step = Time.deltaTime * dropSpeed;
            transform.position = Vector3.MoveTowards(transform.position, dropPosition, step);
            
            yield return new WaitForEndOfFrame();
        }

        IsDropping = false;

        postDropAction();
    }

    public void PlaySnapAnim()
    {
    }

    /// <summary>
    /// A negative type hides the bubble. A non-negative type shows it and swaps the sprite only if
    /// one is given.
    /// </summary>
    public void SetBubbleType(int type, Sprite bubbleSprite = null)
    {
        BubbleType = type;

        if (BubbleType < 0)
        {
            gameObject.SetActive(false);
        } else {
            gameObject.SetActive(true);
            if (bubbleSprite != null)
            {
                spriteRenderer.sprite = bubbleSprite;
            }
        }
    }

    public void SetSpriteSortingLayer (string layerName)
    {
        spriteRenderer.sortingLayerName = layerName;
    }

    public void SetSpriteSortingOrder (int order)
    {
        spriteRenderer.sortingOrder = order;
    }

    public SpriteRenderer GetBubbleRenderer()
    {
        return spriteRenderer;
    }

    /// <summary>
    /// Unlike SetBubbleType, this ignores nulls and leaves the type and active state untouched.
    /// </summary>
    public void SetBubbleSprite(Sprite sprite)
    {
        if (spriteRenderer != null && sprite != null)
        {
            spriteRenderer.sprite = sprite;
        }
    }
}
