/*
 * On start, the object stays active unless HideOnNonWeb is set.
 */
using UnityEngine;
using System.Collections;

public class OnWeb : MonoBehaviour {
	
	public bool ShowOnWeb = true;
	public bool ShiftOnWeb = true;
	public bool HideOnNonWeb = false;
	public float vShift = 0;
	
	IEnumerator Start ()
	{
		gameObject.SetActive (!HideOnNonWeb);
		yield break;
	}
	
	void Update ()
	{
	}
}
