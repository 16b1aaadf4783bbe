using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class AdjustDragByResolution : MonoBehaviour {
    [Range(0,0.5f)]public float heightFrac;

    // Use this for initialization
    void Start () {
        // The drag threshold scales with screen height, so 0.05 on a 1920-pixel screen gives 96
        // pixels.
        GetComponent<EventSystem>().pixelDragThreshold = (int)(Screen.height * heightFrac);
    }

    // Update is called once per frame
    void Update () {
		
	}
}
