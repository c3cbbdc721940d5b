/*
 * Keeps a pool of prefab copies, parented under this object and created hidden, where an inactive
 * copy counts as free. Awake registers the pool with the game manager and creates the list before
 * Start prewarms it. Callers take a free copy from GetPooledObject and activate it themselves, and
 * Reinit frees every copy by hiding it.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectsPool : MonoBehaviour
{
	public bool willGrow = true;

	public int PrewarmAmount;

	public GameObject objectPrefab;

	public List<GameObject> PooledObjects;

	private void Awake()
	{
		Singleton<GameManager>.Instance.VillageParticlesPool = this;
		PooledObjects = new List<GameObject>();
	}

	private void Start()
	{
		PreCreate();
	}

	private void OnDestroy()
	{
		if (Singleton<GameManager>.Instance != null)
		{
			Singleton<GameManager>.Instance.VillageParticlesPool = null;
		}
	}

	public void Reinit()
	{
		if (PooledObjects != null)
		{
			for (int i = 0; i < PooledObjects.Count; i++)
			{
				if (PooledObjects[i].activeSelf)
				{
					PooledObjects[i].SetActive(value: false);
				}
			}
		}
	}

	public void PreCreate()
	{
		for (int i = 0; i < PrewarmAmount; i++)
		{
			GameObject gameObject = CreateNewObject();
			if (gameObject.activeSelf)
			{
				gameObject.SetActive(value: false);
			}
		}
	}

	public GameObject GetPooledObject()
	{
		if (PooledObjects != null)
		{
			for (int i = 0; i < PooledObjects.Count; i++)
			{
				// Uses activeInHierarchy, so while this pool object is inactive every copy reads
				// as free.
				if (!PooledObjects[i].activeInHierarchy)
				{
					return PooledObjects[i];
				}
			}
			// With no free copy, a new hidden copy is added only when growth is allowed; otherwise
			// null is returned.
			if (willGrow)
			{
				return CreateNewObject();
			}
		}
		return null;
	}

	private GameObject CreateNewObject()
	{
		GameObject gameObject = Object.Instantiate(objectPrefab);
		gameObject.transform.SetParent(base.gameObject.transform, worldPositionStays: false);
		PooledObjects.Add(gameObject);
		if (gameObject.activeSelf)
		{
			gameObject.SetActive(value: false);
		}
		return gameObject;
	}
}
