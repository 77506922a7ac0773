/*
 * Forwards drag gestures from a touch component on the same object to the nearest BowScrollView
 * above it, and can pass only gestures whose first movement runs in an allowed direction. Start
 * binds to the scroll view and to one touch component. OnItemTouch opens a gesture on press and
 * asks the scroll view to snap on release. OnItemDrag decides once per gesture whether drags pass,
 * then feeds each offset to ScrollItem.
 */
using System;
using UnityEngine;

public class BowDragScrollView : MonoBehaviour
{
    public BowScrollView scrollView;

    public bool normalDisable = false;

    public bool horizontal4DragOnly = false;

    public bool vertical4DragOnly = false;

    public Func<Vector3, bool> FuncSetDragEnableByDirect = null;

    private Vector3 lastDragDirection = Vector3.zero;

    private LitUITouchLuaEvent touchLuaEvent;

    private LitUITouchEvent touchEvent;

    private bool _enableDrag = true;

    private bool __checkFlag = false;

    /// <summary>
    /// Copies only the direction callback onto the given instance and returns that same instance;
    /// its flags and scroll view reference are left as they are.
    /// </summary>
    public BowDragScrollView OnClone(BowDragScrollView newer)
    {
        newer.FuncSetDragEnableByDirect = FuncSetDragEnableByDirect;
        return newer;
    }

    void Start()
    {
        // Without a BowScrollView among the parents, or without either touch component below, the
        // component disables itself, and both handlers then return at once.
        if ((scrollView = NGUITools.FindInParents<BowScrollView>(transform)) == null)
        {
            this.enabled = false;
            return;
        }

        if ((touchLuaEvent = GetComponent<LitUITouchLuaEvent>()) != null)
        {
            touchLuaEvent._cardDragMode = LitUITouchLuaEvent.CardDragMode.Parallel2Card;
            touchLuaEvent.touchMessageOb.Regist(this, "OnItemTouch");
            touchLuaEvent.dragMesssageOb.Regist(this, "OnItemDrag");
        }
        else if ((touchEvent = GetComponent<LitUITouchEvent>()) != null)
        {
            touchEvent._cardDragMode = LitUITouchEvent.CardDragMode.Parallel2Card;
            touchEvent.touchMessage.Regist(this, "OnItemTouch");
            touchEvent.dragMesssage.Regist(this, "OnItemDrag");
        }
        else
        {
            this.enabled = false;
            return;
        }
    }

    private void OnItemTouch(LitUITouchLuaEvent e)
    {
        if (!this.enabled)
            return;


        // On press, re-arms the direction check so the first non-zero drag of the new gesture
        // decides. On release, snaps only if some drag has been forwarded, since lastDragDirection
        // is only ever set and never cleared here.
        if (!e.isTouching)
        {
            if (lastDragDirection.sqrMagnitude != 0f)
                scrollView.Stretch();
        }
        else
        {
            _enableDrag = true;
            __checkFlag = true;
        }
    }

    private void OnItemDrag(LitUITouchLuaEvent e)
    {
        if (!this.enabled || e.lastDragingOffset.sqrMagnitude == 0f)
            return;


        if (__checkFlag)
        {
            // The callback takes priority over both flags. Example with horizontal4DragOnly: a
            // first offset of (3, 1) lets the gesture through, while (1, 3) or an exact tie (2, 2)
            // blocks it until the next press.
            if (FuncSetDragEnableByDirect != null)
            {
                _enableDrag = FuncSetDragEnableByDirect(e.lastDragingOffset);
                __checkFlag = false;
            }
            else if (horizontal4DragOnly)
            {
                _enableDrag = Mathf.Abs(e.lastDragingOffset.x) > Mathf.Abs(e.lastDragingOffset.y);
                __checkFlag = false;
            }
            else if (vertical4DragOnly)
            {
                _enableDrag = Mathf.Abs(e.lastDragingOffset.y) > Mathf.Abs(e.lastDragingOffset.x);
                __checkFlag = false;
            }
            else
            {
                __checkFlag = true;

                //防止进图bug未重置
                _enableDrag = true;
            }

        }

        if (!_enableDrag)
            return;


        lastDragDirection = e.lastDragingOffset;
        // Passes the raw offset as a drag, so the scroll view damps it at an exhausted end and
        // cancels any snap still running.
        scrollView.ScrollItem(e.lastDragingOffset, true, true);


    }
}
