using UnityEngine;

public static class LuaHelp
{
    public static int tweenPlays;

    // No tween library here: a replay re-activates the group and sends "PlayForward" to each object in it.
    public static void PlayAllGroupTween(GameObject go)
    {
        if (go == null)
            return;
        Replay(go.transform);
        tweenPlays++;
    }

    private static void Replay(Transform t)
    {
        t.gameObject.SetActive(true);
        t.gameObject.SendMessage("PlayForward", SendMessageOptions.DontRequireReceiver);
        for (int i = 0; i < t.childCount; i++)
            Replay(t.GetChild(i));
    }
}
