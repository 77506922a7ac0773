// Unity engine stand-in: built-in components that hold the state code sets (no animation, navigation or collision runs), attributes, enums.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public class Animator : Behaviour
{
    public float speed = 1f;
    public string currentState;
    public string lastTrigger;
    Dictionary<string, object> parameters = new Dictionary<string, object>();

    public void Play(string stateName, int layer = -1) => currentState = stateName;

    public void CrossFade(string stateName, float transitionDuration, int layer = -1) => currentState = stateName;

    public void SetTrigger(string name) => lastTrigger = name;

    public void SetBool(string name, bool value) => parameters[name] = value;
    public void SetFloat(string name, float value) => parameters[name] = value;
    public void SetInteger(string name, int value) => parameters[name] = value;
    public bool GetBool(string name) => Get(name, false);
    public float GetFloat(string name) => Get(name, 0f);
    public int GetInteger(string name) => Get(name, 0);

    T Get<T>(string name, T defaultValue)
    {
        object v;
        return parameters.TryGetValue(name, out v) && v is T ? (T)v : defaultValue;
    }
}

public sealed class Animation : Behaviour
{
    public string clipName;
    public bool isPlaying;

    public bool Play()
    {
        isPlaying = true;
        return true;
    }

    public bool Play(string animation)
    {
        clipName = animation;
        return Play();
    }

    public void CrossFade(string animation, float fadeLength = 0.3f) => Play(animation);

    public void Stop() => isPlaying = false;
}

public class Collider : Component
{
    public bool enabled = true;
}

public sealed class CharacterController : Collider
{
    public float radius = 0.5f;
    public float height = 2f;
    public Vector3 center;
}

public enum ObstacleAvoidanceType
{
    NoObstacleAvoidance = 0,
    LowQualityObstacleAvoidance = 1,
    MedQualityObstacleAvoidance = 2,
    GoodQualityObstacleAvoidance = 3,
    HighQualityObstacleAvoidance = 4
}

public sealed class NavMeshAgent : Behaviour
{
    public Vector3 destination;
    public float speed = 3.5f;
    public float stoppingDistance;
    public float radius = 0.5f;
    public bool isStopped;
    public int avoidancePriority = 50;
    public ObstacleAvoidanceType obstacleAvoidanceType = ObstacleAvoidanceType.HighQualityObstacleAvoidance;

    public bool SetDestination(Vector3 target)
    {
        destination = target;
        return true;
    }

    public void Stop() => isStopped = true;

    public void Resume() => isStopped = false;

    public bool Warp(Vector3 newPosition)
    {
        transform.position = newPosition;
        return true;
    }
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
    None = 0,
    Backspace = 8,
    Tab = 9,
    Return = 13,
    Escape = 27,
    Space = 32,
    Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
    A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
    Delete = 127,
    UpArrow = 273,
    DownArrow = 274,
    RightArrow = 275,
    LeftArrow = 276,
    F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
    RightShift = 303,
    LeftShift = 304,
    RightControl = 305,
    LeftControl = 306,
    RightAlt = 307,
    LeftAlt = 308,
    Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
}
