using UnityEngine;

/// <summary>
/// Holds scene references only. Start and Update are empty, so this component does nothing by
/// itself.
/// </summary>
public class FOGRoom : MonoBehaviour {

    public Renderer lights;
    public Renderer Fake2DPlane;

    // Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}    
}
