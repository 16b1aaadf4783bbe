/*
 * Tab label showing either its active or its inactive object, never both at once.
 */
using UnityEngine;

public class TabText : MonoBehaviour {
	[SerializeField] private GameObject activeObject;
	[SerializeField] private GameObject inactiveObject;

	public void SetActive(bool state) {
		activeObject.SetActive(state);
		inactiveObject.SetActive(!state);
	}
}
