using UnityEngine;

/// <summary>
/// Reapplies the stored local transform each frame, overriding any change made to it since.
/// </summary>
public class ForcePosition : MonoBehaviour
{
    public Vector3 localPosition;
    public Vector3 localEulerAngles;
    public Vector3 localScale = Vector3.one;

    // Update is called once per frame
    void Update()
    {
        transform.localPosition = localPosition;
        transform.localEulerAngles = localEulerAngles;
        transform.localScale = localScale;
    }
}
