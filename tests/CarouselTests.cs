/*
 * Drives the carousel scene from carousel.json with simulated presses and drags and checks where
 * each entry sits on the arc, in degrees. Arc writes the items as dataIndex@angle from left to
 * right, so one string pins both which entries are shown and how far they have turned. Items start
 * 22.5 degrees apart, and one drag frame of -0.3 on luaTouch turns them 13.5 degrees.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static CarouselJob;

public class CarouselTests
{
    const string Start = "0@0 1@-22.5 2@-45 3@-67.5 4@-90";

    static CarouselScene Scene()
    {
        Host.NewScene();
        return CarouselJob.Setup(Host.Read("carousel.json"));
    }

    // Data index by rounded angle, left to right.
    static string Arc(CarouselScene s)
    {
        return string.Join(" ", s.view.GetLstItems().OrderByDescending(Angle).Select(it => it.dataIndex + "@" + Angle(it).ToString("0.#")));
    }

    [Fact]
    public void ItemsLieOnTheArcScaledAndLayeredAndADragTurnsThem()
    {
        CarouselScene s = Scene();
        Assert.Equal(Start, Arc(s));
        Assert.Equal(1f, Item(s, 0).transform.localScale.x);
        Assert.Equal(0.5f, Item(s, 1).transform.localScale.x);
        Assert.Equal(3200, Item(s, 0).GetComponentInChildren<UISprite>().depth);
        Assert.Equal(3001, Item(s, 1).GetComponentInChildren<UILabel>().depth);
        s.luaTouch.OnPress(true);
        Drag(s.luaTouch, -0.3f, 0f, 1);
        Assert.Equal("0@13.5 1@-9 2@-31.5 3@-54 4@-76.5", Arc(s));
        Assert.True(Item(s, 1).transform.localScale.x > Item(s, 0).transform.localScale.x);
        s.plainTouch.OnPress(true);
        Drag(s.plainTouch, 0.3f, 0f, 1);
        Assert.Equal(Start, Arc(s));
        Assert.False(s.noView.enabled);
        Assert.False(s.noTouch.enabled);
    }

    [Fact]
    public void ItemsLeavingOneEndComeBackAtTheOtherWithTheNextOrPreviousEntryAndTheEndsAreDamped()
    {
        CarouselScene s = Scene();
        s.luaTouch.OnPress(true);
        Drag(s.luaTouch, -0.3f, 0f, 5);
        // Five frames add 67.5 degrees: entry 0 has left at the left end, and entry 5 has come in
        // at -45.
        Assert.Equal("1@45 2@22.5 3@0 4@-22.5 5@-45", Arc(s));
        Drag(s.luaTouch, -0.3f, 0f, 6);
        Assert.Equal("3@81 4@58.5 5@36 6@13.5 7@-9", Arc(s));
        Drag(s.luaTouch, -0.3f, 0f, 1);
        // Entry 7 is the last one shown, so this frame moves only 5 degrees instead of 13.5.
        Assert.Equal("3@86 4@63.5 5@41 6@18.5 7@-4", Arc(s));
        Drag(s.luaTouch, 0.3f, 0f, 6);
        Assert.Equal("1@50 2@27.5 3@5 4@-17.5 5@-40", Arc(s));
        Drag(s.luaTouch, 0.3f, 0f, 4);
        Assert.Equal("0@18.5 1@-4 2@-26.5 3@-49 4@-71.5", Arc(s));
        Drag(s.luaTouch, 0.3f, 0f, 1);
        // The first-entry end is damped as well: 18.5 drops to 9.7, only 8.8 degrees for a full
        // frame.
        Assert.Equal("0@9.7 1@-12.8 2@-35.3 3@-57.8 4@-80.3", Arc(s));
    }

    [Fact]
    public void AFastDragTurnsLessThanOneSlotAFrameEitherWay()
    {
        CarouselScene s = Scene();
        s.luaTouch.OnPress(true);
        Drag(s.luaTouch, -0.3f, 0f, 8);
        Drag(s.luaTouch, 1.2f, 0f, 3);
        Assert.Equal("1@24.8 2@2.3 3@-20.2 4@-42.8 5@-65.3", Arc(s));
    }

    [Fact]
    public void ReleaseSnapsTheNearestItemToTheCentreOverTenFrames()
    {
        CarouselScene s = Scene();
        s.luaTouch.OnPress(true);
        Drag(s.luaTouch, -0.3f, 0f, 3);
        s.luaTouch.OnPress(false);
        // After three frames entry 2 sits at -4.5, nearest the centre; it must still be off 0
        // after nine frames and on it after the tenth.
        Engine.Run(9);
        Assert.NotEqual(0f, Angle(Item(s, 2)), 1);
        Engine.Step();
        Assert.Equal(0f, Angle(Item(s, 2)), 3);
        Assert.True(s.view.IsCenterItem(Item(s, 2)));
        // StretchToTarget centres entry 4 over the same ten frames.
        s.view.StretchToTarget(Item(s, 4));
        Engine.Run(10);
        Assert.Equal("2@45 3@22.5 4@0 5@-22.5 6@-45", Arc(s));
    }

    [Fact]
    public void DirectionFiltersDecideEachGestureOnItsFirstDrag()
    {
        CarouselScene s = Scene();
        s.luaDrag.horizontal4DragOnly = true;
        s.luaTouch.OnPress(true);
        // With horizontal4DragOnly set, the first move of a press decides: a vertical first move
        // blocks the whole gesture, so the horizontal frame after it does nothing.
        Drag(s.luaTouch, 0f, 0.3f, 1);
        Drag(s.luaTouch, -0.3f, 0f, 1);
        Assert.Equal(Start, Arc(s));
        s.luaTouch.OnPress(true);
        Drag(s.luaTouch, 0.05f, 0.4f, 1);
        Drag(s.luaTouch, -0.3f, 0f, 1);
        Assert.Equal(Start, Arc(s));
        s.luaTouch.OnPress(true);
        // A first move that is mostly sideways passes, and only its x part turns the arc: 13.5
        // degrees, as for (-0.3, 0).
        Drag(s.luaTouch, -0.3f, 0.1f, 1);
        Assert.Equal("0@13.5 1@-9 2@-31.5 3@-54 4@-76.5", Arc(s));

        // The function gets the first move of each press; (0.2, 0.3) fails it, so the arc stays at
        // 13.5 until the next OnPress(true) starts a new gesture.
        s.luaDrag.FuncSetDragEnableByDirect = d => Mathf.Abs(d.x) > Mathf.Abs(d.y);
        s.luaTouch.OnPress(true);
        Drag(s.luaTouch, 0.2f, 0.3f, 1);
        Drag(s.luaTouch, 0.3f, 0f, 1);
        Assert.Equal("0@13.5 1@-9 2@-31.5 3@-54 4@-76.5", Arc(s));
        s.luaTouch.OnPress(true);
        Drag(s.luaTouch, 0.3f, 0f, 1);
        Assert.Equal(Start, Arc(s));
    }
}
