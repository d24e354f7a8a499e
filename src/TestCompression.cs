using UnityEngine;

/// <summary>
/// Empty component. Adding it to an object has no effect.
/// </summary>
public class TestCompression : MonoBehaviour
{
    
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
