/*
 * Declares an empty component with no fields, methods or behaviour.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using SimpleJSON;

public class rsstester : MonoBehaviour {

}
