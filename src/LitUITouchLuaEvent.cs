using UnityEngine;

// Touch input of a UI item. OnPress/OnDrag are NGUI's message names; the host calls them.
// The observers are called with this component as the event.
public class LitUITouchLuaEvent : MonoBehaviour
{
    public enum CardDragMode
    {
        Normal,
        Parallel2Card,
    }

    public CardDragMode _cardDragMode;
    public LitUIMessage touchMessageOb = new LitUIMessage();
    public LitUIMessage dragMesssageOb = new LitUIMessage();
    public bool isTouching;
    public Vector3 lastDragingOffset;

    // A copy made by Instantiate gets observers of its own instead of sharing the original's.
    void Awake()
    {
        touchMessageOb = new LitUIMessage();
        dragMesssageOb = new LitUIMessage();
    }

    public void OnPress(bool pressed)
    {
        isTouching = pressed;
        if (pressed)
        {
            lastDragingOffset = Vector3.zero;
        }
        touchMessageOb.Notify(this);
    }

    public void OnDrag(Vector2 delta)
    {
        lastDragingOffset = delta;
        dragMesssageOb.Notify(this);
    }
}
