/*
 * Has no behaviour; its Start and Update are both empty.
 */
using UnityEngine;

public class FOGCue : MonoBehaviour {

	void Start () {

	}

	void Update () {

	}
}
