// Unity engine stand-in: Camera, Screen, Ray, RaycastHit, Physics (no colliders: hits nothing), LayerMask.
namespace UnityEngine;

public sealed class Camera : Behaviour
{
    public float fieldOfView = 60f;
    public float nearClipPlane = 0.3f;
    public float orthographicSize = 5f;
    public bool orthographic;

    // the Unity 4 name
    public bool isOrthoGraphic => orthographic;

    public float aspect => (float)Screen.width / Screen.height;

    public int pixelWidth => Screen.width;
    public int pixelHeight => Screen.height;

    public static Camera main
    {
        get
        {
            foreach (var c in Engine.components)
            {
                var cam = c as Camera;
                if (cam != null && !cam.destroyed && cam.isEnabled && cam.go.activeInHierarchy && cam.go.tag == "MainCamera")
                    return cam;
            }
            return null;
        }
    }

    // half height of the view at distance z
    float HalfHeight(float z) => orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z;

    // z is the distance along the camera's forward: negative behind the camera
    public Vector3 WorldToViewportPoint(Vector3 position)
    {
        Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
        float h = HalfHeight(l.z);
        return new Vector3(l.x / (h * aspect) * 0.5f + 0.5f, l.y / h * 0.5f + 0.5f, l.z);
    }

    public Vector3 ViewportToWorldPoint(Vector3 position)
    {
        float h = HalfHeight(position.z);
        var l = new Vector3((position.x - 0.5f) * 2f * h * aspect, (position.y - 0.5f) * 2f * h, position.z);
        return transform.position + transform.rotation * l;
    }

    public Vector3 ScreenToViewportPoint(Vector3 position) => new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z);

    public Ray ScreenPointToRay(Vector3 position)
    {
        Vector3 v = ScreenToViewportPoint(position);
        v.z = nearClipPlane;
        Vector3 origin = ViewportToWorldPoint(v);
        return new Ray(origin, orthographic ? transform.forward : origin - transform.position);
    }
}

public static class Screen
{
    /// <summary>
    /// Any value can be assigned to these fields here, and they start at 1920 by 1080, while
    /// Unity's Screen.width and Screen.height are read-only and report the real window size.
    /// </summary>
    public static int width = 1920;
    public static int height = 1080;
}

public struct Ray
{
    public Ray(Vector3 origin, Vector3 direction)
    {
        this.origin = origin;
        this.direction = direction.normalized;
    }

    public Vector3 origin { get; }
    public Vector3 direction { get; }
}

public struct RaycastHit
{
    public Transform transform { get; }
    public Vector3 point { get; }
}

public static class Physics
{
    /// <summary>
    /// This always reports no hit and leaves hitInfo empty, whatever the ray, distance or mask,
    /// unlike Unity, which tests the ray against the scene's colliders.
    /// </summary>
    public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = -5)
    {
        hitInfo = new RaycastHit();
        return false;
    }
}

public struct LayerMask
{
    static readonly string[] names = { "Default", null, null, null, null, "UI", null, null, "Floor", "GameUnit" };

    public static int NameToLayer(string layerName) => layerName == null ? -1 : System.Array.IndexOf(names, layerName);

    public static string LayerToName(int layer) => layer >= 0 && layer < names.Length ? names[layer] ?? "" : "";
}
