using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Grid bubble; a negative type marks an empty cell and keeps the object hidden.
/// </summary>
public class SBubble : MonoBehaviour
{
    // Properties

    // Index of the bubble -> automatically
    public int IndexI { set; get; }
    /// <summary>
    /// Grid indices are set by the owner of the grid, not by the bubble.
    /// </summary>
    public int IndexJ { set; get; }

    // Bubble's identity type index
    [SerializeField]
    int bubbleType;
    public int BubbleType
    {
        get { return bubbleType; }
        private set { bubbleType = value; }
    }
    
    // Bubble's move state
    public bool IsMoving { get; set; }
    
    // Bubble's drop state
    public bool IsDropping { get; private set; }

    // Bubble's width
    private float bubbleWidth;
    /// <summary>
    /// Size comes from the sprite bounds in Awake, so it includes the object's scale at that time
    /// and is not updated later.
    /// </summary>
    public float BubbleWidth { get { return bubbleWidth; } }
    
    // Bubble's height
    private float bubbleHeight;
    public float BubbleHeight { get { return bubbleHeight; } }


    // Bubble's process state
    public bool IsProcessed { get; set; }
    
    // Bubble's removal state
    public bool IsRemoved { get; set; }



    [SerializeField]
    SpriteRenderer spriteRenderer;

    private void Awake()
    {
        bubbleWidth = spriteRenderer.bounds.size.x;
        bubbleHeight = spriteRenderer.bounds.size.y;

        // Covers the serialized type as well as the later SetBubbleType call.
        if (BubbleType < 0)
        {
            // Hide the bubble from view
            gameObject.SetActive(false);

        }
    }

    // Coroutine to make the drop of the bubble public
    public IEnumerator DropCo(Vector3 dropPosition, float dropSpeed, UnityEngine.Events.UnityAction postDropAction)
    {
        // Set during the drop so other code can skip bubbles still falling.
        IsDropping = true;

        // Stops within 0.1 units, so the final position can be up to 0.1 off dropPosition; a zero
        // or negative speed never arrives.
        while (Vector3.Distance(transform.position, dropPosition) > 0.1f)
        {
            // Get the interpolation position
            float step = Time.deltaTime * dropSpeed;
            transform.position = Vector3.MoveTowards(transform.position, dropPosition, step);
            // One step per frame; the coroutine yields at the end of each frame.
            yield return new WaitForEndOfFrame();
        }

        IsDropping = false;

        // Execute the action after the drop
        postDropAction();
    }


    /// <summary>
    /// Does nothing; callers can invoke it without effect.
    /// </summary>
    public void PlaySnapAnim()
    {
        
    }

    // Function to set bubble type for future placement into generic puzzle
    public void SetBubbleType(int type, Sprite bubbleSprite)
    {
        // Assigning its type +color (in case of our tutorial)
        BubbleType = type;

        // A negative type disables the object and keeps the old sprite.
        if (BubbleType < 0)
        {
            // Hide the bubble from view
            gameObject.SetActive(false);
        }

        else
        {
            // Show the bubble
            gameObject.SetActive(true);

            // Set the sprite for bubble
            if (bubbleSprite != null)
            {
                // A null sprite keeps the current one, so a type change alone can reuse the look.
                spriteRenderer.sprite = bubbleSprite;
            }
        }
    }

    // Function to set sorting layer for bubble sprite
    public void SetSpriteSortingLayer(string layerName)
    {
        spriteRenderer.sortingLayerName = layerName;
    }

    // Function to set order for bubble sprite
    public void SetSpriteSortingOrder(int order)
    {
        spriteRenderer.sortingOrder = order;
    }

    // Function to get sprite renderere of bubble object
    public SpriteRenderer GetBubbleRenderer()
    {
        return spriteRenderer;
    }

    public void SetBubbleSprite(Sprite sprite)
    {
        // Tolerates a missing renderer or sprite by doing nothing.
        if (spriteRenderer == null || sprite == null) { return; }

        spriteRenderer.sprite = sprite;
    }
}
