/*
 * Keeps a reusable set of instances of one prefab. The set is filled in Start with inactive
 * copies.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectPooler : MonoBehaviour
{
	public GameObject objectPrefab;
	public int poolSize = 20;   
	public bool shouldGrow = true;

	List<GameObject> pooledObjects;

	void Start()
	{
		pooledObjects = new List<GameObject>();
		for (int i = 0; i < poolSize; i++)
		{
			GameObject go = Instantiate(objectPrefab);
			go.SetActive(false);           
			pooledObjects.Add(go);
		}
	}

	/// <summary>
	/// Returns the first inactive object without activating it. The caller must activate it, or the
	/// same object is handed out again. When all are active, it grows by one if allowed, otherwise
	/// returns null.
	/// </summary>
	public GameObject GetObject()
	{
		for (int i = 0; i < pooledObjects.Count; i++)
		{
			if (!pooledObjects[i].activeInHierarchy)
			{
				return pooledObjects[i];
			}
		}

		if (shouldGrow)
		{
			GameObject go = Instantiate(objectPrefab);
			go.SetActive(false);
			pooledObjects.Add(go);
			return go;
		}

		return null;
	}
}
