/*
 * Keeps a stack of ready-made copies of one prefab under this object. Start fills the stack with
 * poolSize copies. Remove pops a copy, records it as active and can show it. Add pushes a copy
 * back, drops it from the active list, can hide it and moves it far off. When the stack is empty,
 * Remove either makes a new copy or logs an error and returns null, depending on autoIncreaseSize.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Pool : MonoBehaviour {
	[Header("Prefab")]
	public GameObject prefab;
	
	[Header("Pool size")]
	public bool autoIncreaseSize;
	
	[Header("Auto enable/disable")]
	public bool autoEnable = true;
	public bool autoDisable = true;
	
	public int poolSize = 10;
	
	private Stack<GameObject> pool = new Stack<GameObject>();
	private List<GameObject> activeObjects = new List<GameObject>();
	
	void Start () {
		for (int i = 0; i < poolSize; i++) {
			InstantiateItem();
		}
	}

	void InstantiateItem() {
		var go = Instantiate(prefab);
		// The suffix comes from the stack size at creation; for example, with three copies already
		// pooled, the fourth is named after the prefab with "-4".
		go.name = prefab.name + '-' + (pool.Count + 1);
		go.transform.SetParent(transform);
		go.transform.localPosition = Vector3.forward;
		go.transform.localScale = Vector3.one;
		go.transform.localRotation = Quaternion.identity;

		var rt = go.transform as RectTransform;
		if (rt != null) {
			rt.anchoredPosition = Vector3.zero;
		}
		
		// New copies go through Add, so they start hidden and parked like returned ones.
		Add(go);
	}
	
	public void SetObjectActive(GameObject go, bool active) {
		// An object with a Canvas is hidden by turning off the Canvas rather than deactivating the
		// whole GameObject.
		var canvas = go.GetComponent<Canvas>();
		if (canvas != null) {
			canvas.enabled = active;
		} else {
			go.SetActive(active);
		}
	}
	
	public void Add(GameObject go) {
		if (autoDisable) {
			SetObjectActive(go, false);
		}
		
		// While pooled, the object is parked at a fixed local offset; Remove moves it back to the
		// local origin.
		go.transform.localPosition = new Vector3(0, 5000, 1500);
		
		// For an object that was never handed out, the list removal does nothing, so fresh copies
		// can pass through here.
		activeObjects.Remove(go);
		pool.Push(go);
	}

	public void Add(Component component) {
		Add(component.gameObject);
	}

	public GameObject Remove() {
		if (pool.Count == 0) {
			if (autoIncreaseSize) {
				InstantiateItem();
			} else {
				Debug.LogError("Trying to remove object from an empty pool.");
				return null;
			}
		}
		
		var go = pool.Pop();
		
		activeObjects.Add(go);
		
		go.transform.localPosition = Vector3.zero;
		
		if (autoEnable) {
			SetObjectActive(go, true);
		}
		
		return go;
	}
	
	public T Remove<T>() {
		var go = Remove();
		return go.GetComponent<T>();
	}

	public GameObject[] GetActives() {
		return activeObjects.ToArray();
	}
	
	public T[] GetActives<T>() 
		where T : Component {
		
		return activeObjects
				.Select(x => x.GetComponent<T>())
				.ToArray();
	}
}
