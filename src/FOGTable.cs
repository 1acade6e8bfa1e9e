/*
 * Holds the scene references for one pool table (ball spawn points, centre, move-cube positions,
 * ball parent, per-aspect size/Z pairs) and can reskin its wall and felt renderers with a pair of
 * materials.
 */
using UnityEngine;

public class FOGTable : MonoBehaviour {

    public Transform mainBallPoint;
    public Transform firstBallPoint;
    public Transform tutorialBallPoint;
    public Transform centrePoint;
    public Transform moveCubeStart;
    public Transform moveCubeRestOfTime;
    public Transform ballsParent;
    public GameObject movePlaneStart;
    public MeshRenderer[] walls;
    public MeshRenderer[] felt;

    public string tableID = string.Empty;

    public Vector2 _16x9SizeAndZ;
    public Vector2 _3x2SizeAndZ;
    public Vector2 _4x3SizeAndZ;
    public Vector2 WebVersionSizeAndZ;

    /// <summary>
    /// Every renderer in walls gets trimM and every renderer in felt gets feltM; assigning
    /// .material gives each renderer its own material instance.
    /// </summary>
    public void Skin(Material feltM, Material trimM) {
        foreach (var wall in walls) {
            wall.material = trimM;
        }

        foreach (var f in felt) {
            f.material = feltM;
        }
    }	
    


	// Use this for initialization
	void Start () {		
	}	
	
	// Update is called once per frame
	void Update () {
	}    
    
}
