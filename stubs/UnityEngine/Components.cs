// Unity engine stand-in: built-in components that hold the state code sets (no animation, navigation or collision runs), attributes, enums.
using System;

namespace UnityEngine;

public class Animator : Behaviour
{
    public string currentState;

    /// <summary>
    /// This only records stateName and ignores the duration and layer, while Unity's Animator
    /// blends into that state over the given time.
    /// </summary>
    public void CrossFade(string stateName, float transitionDuration, int layer = -1) => currentState = stateName;
}

public sealed class Animation : Behaviour
{
}

public class Collider : Component
{
}

public sealed class CharacterController : Collider
{
    public float radius = 0.5f;
}

public enum ObstacleAvoidanceType
{
    NoObstacleAvoidance = 0,
    MedQualityObstacleAvoidance = 2,
    HighQualityObstacleAvoidance = 4
}

public sealed class NavMeshAgent : Behaviour
{
    public int avoidancePriority = 50;
    public ObstacleAvoidanceType obstacleAvoidanceType = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
}

public sealed class NavMeshObstacle : Behaviour
{
    public bool carving;
}

public sealed class HideInInspector : Attribute
{
}

public sealed class SerializeField : Attribute
{
}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
public sealed class RequireComponent : Attribute
{
    public Type type;

    public RequireComponent(Type requiredComponent)
    {
        type = requiredComponent;
    }
}

public enum SendMessageOptions
{
    RequireReceiver = 0,
    DontRequireReceiver = 1
}

public enum KeyCode
{
    Backspace = 8,
    Escape = 27,
    Mouse0 = 323
}
