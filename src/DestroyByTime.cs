/*
 * Destroys its game object lifeTime seconds after the component starts.
 */
using UnityEngine;

public class DestroyByTime : MonoBehaviour
{
    public float lifeTime;

    void Start()
    {
        Destroy(gameObject, lifeTime);
    }
}
