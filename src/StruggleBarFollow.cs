/*
 * Keeps the struggle bar UI over the trapped player. Each LateUpdate converts the target's world
 * position plus the offset to screen coordinates.
 */
using UnityEngine;

public class StruggleBarFollow : MonoBehaviour
{
    public Transform target;
    public Vector3 offset = new Vector3(0, 2.5f, 0);
    public Camera mainCamera;

    void Start()
    {
        if (mainCamera == null)
            mainCamera = Camera.main;
    }

    void LateUpdate()
    {
        if(!PlayerMovement.isStruggle)
        {
            // Outside a struggle the bar is parked far off screen instead of being deactivated.
            transform.position = new Vector3(-9999, 9999, 0);
            return;
        }

        if (target != null)
        {
            Vector3 screenPos = mainCamera.WorldToScreenPoint(target.position + offset);
            transform.position = screenPos;
        }
    }
}
