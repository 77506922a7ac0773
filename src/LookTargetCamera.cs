using UnityEngine;

// Follows targetPosition from a point given by yAngle (around the vertical axis), a fixed pitch and distance.
public class LookTargetCamera : MonoBehaviour
{
    public Vector3 targetPosition;
    public float yAngle = 0f;
    public float distance = 12f;
    public float pitch = 45f;
    public float followSpeed = 5f;
    public bool IsBreakLimit;

    public void UpdateTargetPosImmediate(Vector3 pos)
    {
        targetPosition = pos;
        Follow(1f);
    }

    void LateUpdate()
    {
        Follow(IsBreakLimit ? 1f : Mathf.Clamp01(followSpeed * Time.deltaTime));
    }

    private void Follow(float t)
    {
        Quaternion rotation = Quaternion.Euler(pitch, yAngle, 0f);
        Vector3 wanted = targetPosition + rotation * new Vector3(0f, 0f, -distance);
        transform.position = Vector3.Lerp(transform.position, wanted, t);
        transform.rotation = rotation;
    }
}
