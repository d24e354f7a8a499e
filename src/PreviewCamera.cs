using UnityEngine;

public class PreviewCamera : MonoBehaviour
{
    Vector3 initialPos;
    Vector3 initialRot;

    // Start is called before the first frame update
    void Start()
    {
        initialPos = transform.localPosition;
        initialRot = this.transform.localRotation.eulerAngles;
    }

    // Update is called once per frame
    void Update()
    {
        // The pose is rebuilt from the initial values every frame, so offsets never accumulate.
        // CurvatureAngle must not be zero.
        transform.localPosition = initialPos + new Vector3(0, Variables.Instance.Height / 2f,
               - (Variables.Instance.Distance / 3f)
               - Variables.Instance.Height / 4f + 90f / Variables.Instance.CurvatureAngle);
        transform.localRotation = Quaternion.Euler(initialRot + new Vector3(Variables.Instance.Height * 4f, 0f, 0f));
    }

    private void FixedUpdate()
    {
    }
}
