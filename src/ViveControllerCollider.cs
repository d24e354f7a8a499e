using System.Collections.Generic;
using UnityEngine;
using Valve.VR;
using Valve.VR.Extras;

/// <summary>
/// Sweeps a small sphere along the controller's path since the last frame. A fast swing then still
/// hits a key it would skip over between two frame positions.
/// </summary>
public class ViveControllerCollider : MonoBehaviour
{
    [SerializeField] Rigidbody rb;
    [SerializeField] Collider coll;
    Vector3 oldPos;
    Transform tr;
    HashSet<PianoNote> lastTouched = new HashSet<PianoNote>();

    void Start()
    {
        tr = coll.transform;
        oldPos = tr.position;
    }

    void Update()
    {
        var newPos = tr.position;

        float distance = Vector3.Distance(oldPos, newPos);
        Vector3 direction = newPos - oldPos;

        // A controller that has not moved also returns here. oldPos still advances, so the next
        // sweep starts from the current position.
        if (direction.y >= 0)
        {
            // No touch detection when moving up
            oldPos = newPos;
            return;
        }

        int layerMask = 1 << 0; // Default
        // Uses a sphere of radius 0.012 on the Default layer only, and includes trigger colliders.
        RaycastHit[] result = Physics.SphereCastAll(oldPos, .012f, direction, distance, layerMask, QueryTriggerInteraction.Collide);
        HashSet<PianoNote> touched = new HashSet<PianoNote>();

        foreach (var hit in result)
        {
            // Skips the controller's own collider, matched by object name.
            if (hit.collider.gameObject.name == coll.name)
                continue;

            PianoNote touching = hit.collider.gameObject.GetComponentInParent<PianoNote>();
            if (touching != null)
            {
                // Each key fires once per continuous contact: lastTouched holds the keys of the
                // last downward sweep, so a sweep that finds no key empties it.
                if (touched.Add(touching) && !lastTouched.Contains(touching))
                {
                    touching.OnControllerHit(coll);
                }
            }
        }
        lastTouched = touched;

        oldPos = newPos;
    }
}
