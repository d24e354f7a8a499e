// Stand-in for the CurvedUI renderer effect: the canvas settings it keeps, no bending, and raycasts
// against the canvas's flat plane.
using UnityEngine;

namespace CurvedUI
{
    public class CurvedUISettings : MonoBehaviour
    {
        [SerializeField] private int angle = 90;
        [SerializeField] private bool blocksRaycasts = true;

        /// <summary>
        /// The curvature angle in degrees; kept only, since nothing is bent here.
        /// </summary>
        public int Angle
        {
            get { return angle; }
            set { angle = value; }
        }

        public bool BlocksRaycasts
        {
            get { return blocksRaycasts; }
            set { blocksRaycasts = value; }
        }

        /// <summary>
        /// Would add the bending effect to the canvas's children; this stand-in bends nothing.
        /// </summary>
        public void AddEffectToChildren()
        {
        }

        /// <summary>
        /// Meets the ray with the canvas's flat plane (through transform.position, facing
        /// transform.forward). On a hit at or in front of the ray's origin, gives the hit point's
        /// local x and y and returns true; a ray parallel to the plane or pointing away from it
        /// gives false and a zero position.
        /// </summary>
        public bool RaycastToCanvasSpace(Ray ray, out Vector2 o_positionOnCanvas)
        {
            o_positionOnCanvas = new Vector2(0f, 0f);
            Vector3 normal = transform.forward;
            float facing = Vector3.Dot(normal, ray.direction);
            if (Mathf.Abs(facing) < 1e-6f)
            {
                return false;
            }
            float distance = Vector3.Dot(transform.position - ray.origin, normal) / facing;
            if (distance < 0f)
            {
                return false;
            }
            Vector3 local = transform.InverseTransformPoint(ray.origin + ray.direction * distance);
            o_positionOnCanvas = new Vector2(local.x, local.y);
            return true;
        }
    }
}
