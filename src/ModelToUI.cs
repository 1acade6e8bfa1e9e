/*
 * Keeps a UI element over a world object. It finds two scene objects by name, then each frame
 * places itself at the first one's screen position through the cue controller's camera, and tilts
 * by the negative of the second one's Y rotation.
 */
using UnityEngine;

public class ModelToUI : MonoBehaviour
{
    public string positionObj;
    protected Transform positionT;
    public string rotationObj;
    protected Transform rotationT;

    private void OnEnable()
    {
        Bind();
    }

    private void Update()
    {
        Project();
    }

    public void Bind()
    {
        try
        {
            // If either Find fails, its transform access throws and the catch leaves that field
            // unset. Project then retries.
            positionT = GameObject.Find(positionObj).transform;
            rotationT = GameObject.Find(rotationObj).transform;
        }
        catch
        {
        }
    }

    public void Project()
    {
        if (!InGameScreen.cueController)
            return;
        // Binding is retried each frame until both objects exist; until then the element stays
        // where it is.
        if (positionT==null || rotationT== null)
        {
            Bind();
            if (positionT == null || rotationT == null)
                return;
        }
        gameObject.transform.position = InGameScreen.cueController.currentCamera.WorldToScreenPoint(positionT.position);
        gameObject.transform.rotation = Quaternion.Euler(new Vector3(0,0,-rotationT.rotation.eulerAngles.y));
    }
}
