// The non-Lua touch component. BowDragScrollView's handlers take a LitUITouchLuaEvent from it too,
// so it is one: it derives from LitUITouchLuaEvent and names the same observers.
public class LitUITouchEvent : LitUITouchLuaEvent
{
    public LitUIMessage touchMessage
    {
        get { return touchMessageOb; }
    }

    public LitUIMessage dragMesssage
    {
        get { return dragMesssageOb; }
    }
}
