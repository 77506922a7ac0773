/*
 * Exercises the HUD panel that a unit's HudTarget loads. Run waits for the panel and then moves
 * the unit through the input's positions, first normally and then with staySideIfInvisible,
 * positioning the panel itself. It also toggles mounting and the HudTarget, feeds chat lines and
 * floating texts, and destroys a second unit before its panel loads. Each change is followed by
 * Engine.Step, so the game's updates run before State prints the target's viewport point against
 * the panel's local position and visibility.
 */
using System.Linq;
using LitJson;
using UnityEngine;

public class HudScene
{
    public Camera gameCamera;
    public Camera uiCamera;
    public HudPanelRoot root;
    public Warrior unit;
    public HudTarget target;

    /// <summary>
    /// This is null until the target's panel has loaded.
    /// </summary>
    public HudPanelLogic panel
    {
        get { return target.hudPanel; }
    }
}

// HUD panels over units: a unit's HudTarget loads its "gameunit_hud" panel under the HudPanelRoot of the
// UI root, and the panel follows the unit as the game camera sees it.
public static class HudJob
{
    public static HudScene Setup(JsonData input)
    {
        var s = new HudScene();
        s.gameCamera = Host.MainCamera(Host.Vec(input["gameCamera"]));
        s.root = Host.UIRoot();
        // This is the orthographic camera that Host.UIRoot creates under the UI root.
        s.uiCamera = s.root.GetComponentInChildren<Camera>();
        s.unit = NewUnit("Hero", Host.Vec(input["unit"]));
        s.target = s.unit.GetComponent<HudTarget>();
        return s;
    }

    public static Warrior NewUnit(string name, Vector3 position)
    {
        var go = Host.Unit(name, position);
        go.AddComponent<HudTarget>();
        return go.AddComponent<Warrior>();
    }

    // Frames until the unit's panel has loaded; how many.
    public static int LoadPanel(HudScene s)
    {
        // Waits at most 10 frames. The result is the count RunUntil reports.
        return Engine.RunUntil(() => s.panel != null, 10);
    }

    /// <summary>
    /// One step follows the move so the panel can reposition before it is read.
    /// </summary>
    public static void Move(HudScene s, Vector3 position)
    {
        s.unit.transform.position = position;
        Engine.Step();
    }

    public static void Run(string file)
    {
        Host.NewScene();
        JsonData input = Host.Read(file);
        HudScene s = Setup(input);
        int frames = LoadPanel(s);
        HudPanelLogic p = s.panel;
        Host.Print("panel " + p.name + " loaded after " + frames + " frames, under " + p.transform.parent.name
            + " on layer " + LayerMask.LayerToName(p.gameObject.layer) + ", cameras " + p.gameCamera.name + " / " + p.uiCamera.name);
        Host.Print("  " + State(s));

        Host.Print("-- moves");
        // Each move is a pair of a label and an [x, y, z] position.
        foreach (JsonData move in input["moves"])
        {
            Move(s, Host.Vec(move[1]));
            Host.Print("  " + ((string)move[0]).PadRight(20) + State(s));
        }

        Host.Print("-- staySideIfInvisible, half size " + p.uiWidth / 2 + " x " + p.uiHeight / 2);
        p.staySideIfInvisible = true;
        foreach (JsonData move in input["moves"])
        {
            Move(s, Host.Vec(move[1]));
            // OnUpdateVisibility skips edge-sticking panels and HudPanelLogic.Update is empty: the owner repositions them.
            p.UpdatePosition();
            Host.Print("  " + ((string)move[0]).PadRight(20) + State(s));
        }
        // The flag is reset so that the later sections see the panel's default behaviour.
        p.staySideIfInvisible = false;

        Host.Print("-- mount");
        Move(s, Host.Vec(input["mountAt"]));
        Host.Print("  on foot             " + State(s));
        // The mounted state lasts one frame, and the status is reset after printing.
        s.unit.mountStatus = GameUnit.MountStatus.Mounted;
        Engine.Step();
        Host.Print("  mounted             " + State(s));
        s.unit.mountStatus = GameUnit.MountStatus.None;

        Host.Print("-- HudTarget");
        // The target is disabled for one frame and enabled for one frame, each followed by a
        // print.
        s.target.enabled = false;
        Engine.Step();
        Host.Print("  disabled            " + State(s));
        s.target.enabled = true;
        Engine.Step();
        Host.Print("  enabled             " + State(s));

        Host.Print("-- chat (width " + p.chatWidth + ", padding " + p.chatBgWidth + " x " + p.chatBgHeight + ")");
        foreach (JsonData line in input["chat"])
        {
            Host.Print("  \"" + line + "\": " + Chat(p, (string)line));
        }

        Host.Print("-- floating texts");
        foreach (JsonData text in input["floating"])
        {
            // Each entry is a text and an integer style index; the entries are read back from
            // HudFloatingText's list.
            p.AddFloatingText((string)text[0], (int)text[1]);
        }
        foreach (FloatingTextEntry e in HudFloatingText.Instance.texts)
        {
            Host.Print("  " + e.target + " style " + e.styleIndex + ": " + e.text);
        }

        Host.Print("-- a second unit destroyed before its panel has loaded");
        Warrior second = NewUnit("Minion", Host.Vec(input["secondUnit"]));
        Engine.Step();
        Host.Print("  Minion started, its panel pending: " + (second.GetComponent<HudTarget>().hudPanel == null));
        // Object.Destroy is deferred, so three frames run before the remaining HudPanelLogic
        // components are counted, each named by its target.
        Object.Destroy(second.gameObject);
        Engine.Run(3);
        var left = Object.FindObjectsOfType<HudPanelLogic>();
        Host.Print("  panels left: " + left.Length + " (for " + string.Join(", ", left.Select(h => h.hudTarget.name)) + ")");
    }

    // The bubble after a chat line, or what stayed when the line was ignored.
    public static string Chat(HudPanelLogic p, string line)
    {
        // LuaHelp.tweenPlays counts tween plays. If it is unchanged after AddFloatingChat, no
        // tween played and the line counts as ignored.
        int plays = LuaHelp.tweenPlays;
        p.AddFloatingChat(line);
        string bubble = "bubble " + p.spriteChat.width + " x " + p.spriteChat.height;
        if (LuaHelp.tweenPlays == plays)
        {
            return "ignored, " + bubble + " as before";
        }
        Vector2 size = p.chatLabel.RealSize;
        Vector3 at = p.chatLabel.transform.localPosition;
        return "shows \"" + p.chatLabel.text + "\" " + size.x + " x " + size.y + ", " + bubble + ", label at (" + at.x + ", " + at.y + ")";
    }

    public static string State(HudScene s)
    {
        HudPanelLogic p = s.panel;
        if (p == null)
        {
            return "no panel";
        }
        // Viewport x and y run from 0 to 1 across the game camera's view, and z is the distance in
        // front of it; a negative z is behind the camera.
        Vector3 vp = s.gameCamera.WorldToViewportPoint(s.target.GetHudWorldPosition());
        Vector3 at = p.transform.localPosition;
        return string.Format("viewport ({0:0.00}, {1:0.00}, z {2:0.0}) -> panel ({3}, {4}) {5}", vp.x, vp.y, vp.z, at.x, at.y,
            p.gameObject.activeSelf ? "shown" : "hidden");
    }
}
