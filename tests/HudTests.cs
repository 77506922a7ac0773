/*
 * Loads a HUD panel for a unit through HudJob and checks how it is placed, hidden and sized.
 * HudJob.Move shifts the unit and updates the panel, and Engine.Step lets the panel react to
 * changes in its flags or target. Positions are read as the panel's local position under the root.
 */
using UnityEngine;
using Xunit;

public class HudTests
{
    static HudScene Loaded()
    {
        Host.NewScene();
        HudScene s = HudJob.Setup(Host.Read("hud.json"));
        HudJob.LoadPanel(s);
        return s;
    }

    /// <summary>
    /// Drops the z part so positions compare as 2D points.
    /// </summary>
    static Vector2 At(HudScene s)
    {
        return s.panel.transform.localPosition;
    }

    [Fact]
    public void PanelLoadsUnderTheRootAndFollowsTheUnit()
    {
        HudScene s = Loaded();
        Assert.NotNull(s.panel);
        Assert.Same(s.root.transform, s.panel.transform.parent);
        Assert.Equal(LayerMask.NameToLayer("UI"), s.panel.gameObject.layer);
        Assert.Equal(new Vector2(0, -47), At(s));
        HudJob.Move(s, new Vector3(4, 1, 0));
        Assert.Equal(new Vector2(374, 46), At(s));
        Assert.True(s.panel.gameObject.activeSelf);
    }

    [Fact]
    public void PanelHidesBehindTheCameraOutOfBoundsAndWhileTheTargetIsDisabled()
    {
        HudScene s = Loaded();
        GameObject panel = s.panel.gameObject;
        // A z of -20 puts the unit behind the camera and an x of 30 takes it out of bounds. Either
        // one hides the panel while disableIfInvisible is set.
        HudJob.Move(s, new Vector3(1, 0, -20));
        Assert.False(panel.activeSelf);
        HudJob.Move(s, new Vector3(30, 2, 0));
        Assert.False(panel.activeSelf);
        s.panel.disableIfInvisible = false;
        Engine.Step();
        Assert.True(panel.activeSelf);
        HudJob.Move(s, new Vector3(1, 0, -20));
        Assert.False(panel.activeSelf);

        HudJob.Move(s, Vector3.zero);
        // Disabling the target hides the panel on the next step, even at the origin. Enabling it
        // brings the panel back.
        s.target.enabled = false;
        Engine.Step();
        Assert.False(panel.activeSelf);
        s.target.enabled = true;
        Engine.Step();
        Assert.True(panel.activeSelf);
    }

    [Fact]
    public void StaySidePanelIsKeptInsideTheBorderByHalfItsSize()
    {
        HudScene s = Loaded();
        HudPanelLogic p = s.panel;
        p.staySideIfInvisible = true;
        HudJob.Move(s, new Vector3(30, 2, 0));
        // Out of bounds, a stay-side panel is clamped to the right border less half its width: 960
        // - 80 = 880. With uiHeight 100, the top clamp is 540 - 50 = 490.
        p.UpdatePosition();
        Assert.Equal(960 - 160 / 2, At(s).x);
        Assert.True(p.gameObject.activeSelf);
        p.uiHeight = 100;
        HudJob.Move(s, new Vector3(0, 20, 0));
        p.UpdatePosition();
        Assert.Equal(new Vector2(0, 540 - 100 / 2), At(s));
    }

    [Fact]
    public void ChatBubbleIsTheWrappedTextPlusPaddingAndIgnoresWhatItCannotShow()
    {
        HudScene s = Loaded();
        HudPanelLogic p = s.panel;
        p.AddFloatingChat("Hello there, what a good fight!");
        // The bubble is the label size plus 30 by 20 of padding, so a 200 x 40 label gives 230 x
        // 60. The shorter masked line that follows gives a bubble 210 wide.
        Assert.Equal(new Vector2(200, 40), p.chatLabel.RealSize);
        Assert.Equal(new Vector2(230, 60), new Vector2(p.spriteChat.width, p.spriteChat.height));
        p.AddFloatingChat("you cheat, DAMN it");
        Assert.Equal("you *****, **** it", p.chatLabel.text);
        Assert.Equal(210, p.spriteChat.width);

        // An empty text, a null emotion prefab and a hidden panel each leave the last bubble
        // unchanged, as the final asserts show.
        p.AddFloatingChat("");
        p.emotionSprite = null;
        p.AddFloatingChat("no emotion prefab");
        p.emotionSprite = p.gameObject;
        p.gameObject.SetActive(false);
        p.AddFloatingChat("panel hidden");
        Assert.Equal("you *****, **** it", p.chatLabel.text);
        Assert.Equal(new Vector2(210, 40), new Vector2(p.spriteChat.width, p.spriteChat.height));
    }
}
