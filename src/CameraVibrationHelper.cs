using UnityEngine;

public static class CameraVibrationHelper
{
    public static void Vibrate(Camera camera, string vibrateName, bool a = false, bool b = false)
    {
        Debug.Log("[vibrate] " + vibrateName);
        if (camera != null)
            camera.gameObject.AddComponent<CameraShake>();
    }
}

// Offsets the camera for a few frames. The offset is put on in LateUpdate and taken off in the next
// Update, so whatever moves the camera in between works on the unshaken position.
internal class CameraShake : MonoBehaviour
{
    public int framesLeft = 6;
    public float amplitude = 0.2f;
    private Vector3 applied;

    void Update()
    {
        transform.position -= applied;
        applied = Vector3.zero;
        if (framesLeft <= 0)
            Destroy(this);
    }

    void LateUpdate()
    {
        if (framesLeft <= 0)
            return;
        float sign = framesLeft % 2 == 0 ? 1f : -1f;
        applied = new Vector3(sign * amplitude, sign * amplitude * 0.5f, 0f) * framesLeft / 6f;
        transform.position += applied;
        framesLeft--;
    }
}
