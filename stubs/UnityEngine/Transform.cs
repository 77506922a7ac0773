// Unity engine stand-in: Transform (parent/children, local and world pose).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

public class Transform : Component, IEnumerable
{
    internal Transform parentT;
    internal List<Transform> children = new List<Transform>();

    public Vector3 localPosition { get; set; }
    public Quaternion localRotation { get; set; } = Quaternion.identity;
    public Vector3 localScale { get; set; } = Vector3.one;

    public Vector3 position
    {
        get { return parentT == null ? localPosition : parentT.TransformPoint(localPosition); }
        set { localPosition = parentT == null ? value : parentT.InverseTransformPoint(value); }
    }

    public Quaternion rotation
    {
        get { return parentT == null ? localRotation : parentT.rotation * localRotation; }
        set { localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
    }

    /// <summary>
    /// lossyScale multiplies the local scales axis by axis and ignores every rotation up the chain,
    /// unlike Unity, where a rotated parent with uneven scale mixes the axes.
    /// </summary>
    public Vector3 lossyScale => parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale);

    public Vector3 localEulerAngles
    {
        get { return localRotation.eulerAngles; }
        set { localRotation = Quaternion.Euler(value); }
    }

    public Vector3 forward => rotation * Vector3.forward;

    public Vector3 right => rotation * Vector3.right;

    public Transform parent => parentT;

    public int childCount => children.Count;

    public Transform GetChild(int index) => children[index];

    public void SetParent(Transform p, bool worldPositionStays)
    {
        if (p == parentT)
            return;
        Vector3 wp = position, ws = lossyScale;
        Quaternion wr = rotation;
        gameObject.ChangeActive(() =>
        {
            if (parentT != null)
                parentT.children.Remove(this);
            parentT = p;
            if (p != null)
                p.children.Add(this);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                localScale = p == null ? ws : Div(ws, p.lossyScale);
            }
        });
    }

    // a path of child names separated by '/'
    public Transform Find(string name)
    {
        Transform t = this;
        foreach (var part in name.Split('/'))
        {
            Transform next = null;
            foreach (var c in t.children)
                if (c.name == part)
                {
                    next = c;
                    break;
                }
            if (next == null)
                return null;
            t = next;
        }
        return t;
    }

    /// <summary>
    /// TransformPoint uses that product, so a rotated child under an unevenly scaled parent gets a
    /// different point than in Unity, which applies each parent's full matrix in turn.
    /// </summary>
    public Vector3 TransformPoint(Vector3 p) => rotation * Vector3.Scale(lossyScale, p) + position;

    public Vector3 InverseTransformPoint(Vector3 p) => Div(Quaternion.Inverse(rotation) * (p - position), lossyScale);

    public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

    static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
}
