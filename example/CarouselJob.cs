/*
 * Builds an arc carousel under a clipping panel from a JSON file, replays the file's steps on it
 * and prints each item's state after each step. Setup makes the scene: a scroll view with one
 * template item, the entries as the items' shared data source, and touch and drag components on
 * the first two items. It also adds two drag components, one with no scroll view above it and one
 * with no touch component. Run calls Setup and then Do once per step; Do and Drag print through
 * Items, which orders the items by Angle. Run ends by printing the centre item and whether each
 * drag component is still enabled.
 */
using System.Linq;
using LitJson;
using UnityEngine;

public class CarouselScene
{
    public BowScrollView view;
    public LitUITouchLuaEvent luaTouch;
    public LitUITouchEvent plainTouch;
    public BowDragScrollView luaDrag, plainDrag, noView, noTouch;
}

// The arc carousel: a BowScrollView under a clipping UIPanel shows the file's entries on its items;
// touch events on two items drive it through their BowDragScrollView.
public static class CarouselJob
{
    public static CarouselScene Setup(JsonData input)
    {
        var s = new CarouselScene();
        GameObject root = Host.UIRoot().gameObject;
        var panel = Child("Panel", root).AddComponent<UIPanel>();
        JsonData clip = input["clip"];
        // The four numbers of "clip" become the panel's clip region; Host.F takes them as int,
        // long or double JSON.
        panel.baseClipRegion = new Vector4(Host.F(clip[0]), Host.F(clip[1]), Host.F(clip[2]), Host.F(clip[3]));
        GameObject viewGo = Child("ScrollView", panel.gameObject);
        s.view = viewGo.AddComponent<BowScrollView>();
        s.view.itemCount = (int)input["itemCount"];
        s.view.isMoveFuncEnable = true;
        s.view.anchorItem = Child("Anchor", viewGo);
        s.view.anchorItem.transform.localPosition = Host.Vec(input["anchor"]);
        GameObject item = Child("Item", viewGo);
        s.view.firstItem = item.AddComponent<BowScrollViewItem>();
        s.view.firstItem.itemHeight = Host.F(input["itemHeight"]);
        Child("Card", item).AddComponent<UISprite>().depth = 0;
        Child("Name", item).AddComponent<UILabel>().depth = 1;
        // The list is static on BowScrollViewItem, so every item reads the same entries.
        BowScrollViewItem.dataSource = Host.Read<string[]>(input["entries"]).ToList();

        s.view.RefreshData();
        // Two of the cards take touches: one through the Lua touch component, one through the plain one.
        BowScrollViewItem[] items = s.view.GetLstItems();
        s.luaTouch = items[0].gameObject.AddComponent<LitUITouchLuaEvent>();
        s.luaDrag = items[0].gameObject.AddComponent<BowDragScrollView>();
        s.plainTouch = items[1].gameObject.AddComponent<LitUITouchEvent>();
        s.plainDrag = items[1].gameObject.AddComponent<BowDragScrollView>();
        GameObject loose = Child("Loose", root);
        loose.AddComponent<LitUITouchLuaEvent>();
        // noView and noTouch exist only for the enabled checks printed at the end of Run.
        s.noView = loose.AddComponent<BowDragScrollView>();
        s.noTouch = Child("Bare", viewGo).AddComponent<BowDragScrollView>();
        Engine.Step();
        return s;
    }

    static GameObject Child(string name, GameObject parent)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        // Copying the parent's layer keeps every child on the UI root's "UI" layer, which Host
        // sets.
        go.layer = parent.layer;
        return go;
    }

    // One step of the file: [verb, "lua" | "plain" | data index, args..., times or frames].
    static void Do(CarouselScene s, JsonData step)
    {
        string verb = (string)step[0];
        LitUITouchLuaEvent touch = step[1].ToString() == "plain" ? s.plainTouch : s.luaTouch;
        // The drag component is picked by which touch was chosen, so a step whose second element
        // is neither "plain" nor "lua" (stretchTo's data index) falls to the Lua pair.
        BowDragScrollView drag = touch == s.luaTouch ? s.luaDrag : s.plainDrag;
        // The label is the verb and its first argument, or for drag also x and y, e.g.
        // ["drag","lua",-30,0,3] gives "drag lua -30 0", padded to 19 characters so the columns
        // line up.
        string what = string.Join(" ", step.Cast<JsonData>().Take(verb == "drag" ? 4 : 2)).PadRight(19);
        // The last element counts drags for drag and frames for the other verbs; a two-element
        // step such as ["press","lua"] has none.
        int times = step.Count > 2 ? (int)step[step.Count - 1] : 0;
        if (verb == "drag")
        {
            Drag(touch, Host.F(step[2]), Host.F(step[3]), times, () => Host.Print(what + Items(s)));
            return;
        }
        if (verb == "horizontalOnly")
        {
            drag.horizontal4DragOnly = true;
        }
        else if (verb == "delegate")
        {
            // a custom filter: a gesture turns the view when its first drag is more across than up
            drag.FuncSetDragEnableByDirect = d => Mathf.Abs(d.x) > Mathf.Abs(d.y);
        }
        else if (verb == "stretchTo")
        {
            s.view.StretchToTarget(Item(s, (int)step[1]));
        }
        else
        {
            // Every other verb is a press change: only "press" presses, anything else releases.
            touch.OnPress(verb == "press");
        }
        Host.Print(what + Items(s));
        for (int i = 1; i <= times; i++)
        {
            Engine.Step();
            // Only the first frame and the last two are printed, e.g. times 5 prints frames 1, 4
            // and 5.
            if (i == 1 || i >= times - 1)
            {
                Host.Print(("  frame " + i).PadRight(19) + Items(s));
            }
        }
    }

    // Drags the given times, calling after (if given) after each drag.
    public static void Drag(LitUITouchLuaEvent touch, float x, float y, int times, System.Action after = null)
    {
        for (int i = 0; i < times; i++)
        {
            touch.OnDrag(new Vector2(x, y));
            after?.Invoke();
        }
    }

    // The item showing the entry of that data index.
    public static BowScrollViewItem Item(CarouselScene s, int dataIndex)
    {
        // First throws when no item currently shows that data index.
        return s.view.GetLstItems().First(it => it.dataIndex == dataIndex);
    }

    // The items left to right: data index, angle, scale, depth of the card; '-' for an item without data.
    public static string Items(CarouselScene s)
    {
        // Items are sorted by descending signed angle. The format prints the angle with its sign
        // and one decimal, "0.0" for zero.
        return string.Join(" | ", s.view.GetLstItems().OrderByDescending(it => Angle(it)).Select(it =>
            (it.gameObject.activeSelf ? "#" + it.dataIndex : "-") + string.Format(" {0:+0.0;-0.0;0.0} x{1:0.00} d{2}",
                Angle(it), it.transform.localScale.x, it.GetComponentInChildren<UISprite>(true).depth)));
    }

    public static float Angle(BowScrollViewItem item)
    {
        float z = item.transform.localEulerAngles.z;
        // localEulerAngles.z lies in [0, 360); values above 180 become negative, so 350 reads as
        // -10.
        return z > 180f ? z - 360f : z;
    }

    public static void Run(string file)
    {
        Host.NewScene();
        JsonData input = Host.Read(file);
        CarouselScene s = Setup(input);
        Host.Print(BowScrollViewItem.dataSource.Count + " entries on " + s.view.GetLstItems().Length + " items (itemCount " + s.view.itemCount + ")");
        Host.Print("RefreshData".PadRight(19) + Items(s));
        foreach (JsonData step in input["steps"])
        {
            Do(s, step);
        }
        Host.Print("centre item: " + string.Join(", ", s.view.GetLstItems().Where(s.view.IsCenterItem).Select(it => "#" + it.dataIndex + " " + it.text)));
        Host.Print("plain touch in mode " + s.plainTouch._cardDragMode + ", drag enabled " + s.plainDrag.enabled);
        Host.Print("BowDragScrollView with no BowScrollView above it enabled: " + s.noView.enabled);
        Host.Print("BowDragScrollView with no touch component enabled: " + s.noTouch.enabled);
    }
}
