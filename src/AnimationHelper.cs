using UnityEngine;

/// <summary>
/// Each call looks up the Animator again, so the object must carry an Animator or the call throws.
/// </summary>
public class AnimationHelper : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void StartDeathAnim()
    {
        GetComponent<Animator>().SetBool("InitDeathAnim", true);
    }

    public void StartHitAnim()
    {
        GetComponent<Animator>().SetBool("PlayAnimation", true);
    }

    public void ResetAnim()
    {
        GetComponent<Animator>().SetBool("PlayAnimation", false);
    }
}
