/*
 * Lays a recycled set of slots on an arc around anchorItem and turns them about it, mapping
 * horizontal drags to rotation. InitItems measures the arc from the panel's clip region and clones
 * firstItem into itemCount + 1 slots, each perAngle apart. RefreshData assigns consecutive data
 * indexes. ScrollItem rotates every slot; a slot passing one end of the arc jumps to the other end
 * with the next data index, or the view is marked as stopped at that end when no data is left.
 * Stretch and StretchToTarget start a ten-frame snap that Update plays back through ScrollItem,
 * and every move also sets slot scale, position and depth from its angle.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BowScrollView : MonoBehaviour
{
    public int itemCount = 1;

    /// <summary>
    /// Kept in descending signed-angle order, so index 0 holds the slot with the lowest data index
    /// and the rest follow in data order.
    /// </summary>
    List<BowScrollViewItem> lstItems = new List<BowScrollViewItem>();

    public BowScrollViewItem firstItem;

    private Vector3 normalCornerCenter = Vector3.zero;

    public GameObject anchorItem;

    public int rotateSpeed = 45;

    public float scaleMin = 0.5f;

    public float scaleMax = 1.0f;

    #region ConstStruct

    /// <summary>
    /// Set in ScrollItem when a slot passes an end and UpdateUserData rejects the next index: TL
    /// for positive rotation, BR for negative. Both are cleared at the start of each ScrollItem
    /// call.
    /// </summary>
    bool isOutOfTL = false;
    bool isOutOfBR = false;
    private Vector3 stretchDirection = Vector3.zero;

    /// <summary>
    /// Remaining snap frames; Update consumes one per frame, and any ScrollItem call with resetFlag
    /// zeroes it.
    /// </summary>
    private int _flagStretch = 0;

    private float clipSize;

    private bool _isInited = false;

    private float perAngle;

    private float totalAngle;

    private float normalSize;

    private float len;

    private Vector3 anchorPos;

    private UIPanel _mPanel;

    #endregion

    /// <summary>
    /// When false, MoveFunc returns at once, so no slot rotates, scales or moves.
    /// </summary>
    public bool isMoveFuncEnable;//移动动画开关

    //是否触边（左右）

    public bool scrollAble
    {
        // True while the last scroll or refresh left the view stopped at an end; isScrollOut
        // returns the same value.
        get { return isOutOfBR || isOutOfTL; }
    }

    public bool isScrollOut
    {
        get {
            return isOutOfBR || isOutOfTL;
        }
    }

    public BowScrollViewItem[] GetLstItems()
    {
        return lstItems.ToArray();
    }

    public int firstDataIndex
    {
        get
        {
            return lstItems.Count == 0 ? 0 : lstItems[0].dataIndex;
        }
    }

    /// <summary>
    /// Slots are built without refreshing, so the refresh below uses the caller's start index.
    /// </summary>
    public void RefreshData(int dIndexFrom = 0)
    {
        if (!_isInited)
            InitItems(false);

        RefreshDataInternal(dIndexFrom);
    }

    public void StretchToTarget(BowScrollViewItem item)
    {
        // Unlike Stretch, this does not wait for a running snap; it restarts the countdown toward
        // the given item.
        _flagStretch = 10;

        stretchDirection = __ComputeStretchTo(item) / _flagStretch;
    }

    public void Stretch()
    {
        if (_flagStretch > 0)
            return;

        if (!_isInited)
            InitItems(true);

        _flagStretch = 10;
        // Splits the whole correction into ten equal steps. Example: the nearest active slot at 12
        // degrees gives a total of -12, so each frame turns by -1.2 degrees.
        stretchDirection = __ComputeStretch() / _flagStretch;
        // An already centred view gets no snap frames, which leaves Stretch free to start again.
        if (stretchDirection == Vector3.zero)
            _flagStretch = 0;

    }

    public void ScrollItem(Vector3 wsOffset, bool enableDrag = true, bool resetFlag = true)
    {
        if (lstItems.Count == 0 || !this.enabled)
            return;

        if (!_isInited)
            InitItems(true);

        if (wsOffset.x == 0f)
            return;

        wsOffset.y = 0;
        wsOffset.z = 0;

        if (enableDrag)
        {
            // Dragging further toward an end whose data ran out is damped by how far the nearest
            // slot already sits from the centre.
            if ((isOutOfTL && wsOffset.x < 0) || (isOutOfBR && wsOffset.x > 0))
            {
                // Maps that distance x in [0, T], with T half the arc, onto [0, T]. It uses a
                // parabola rising from 0 to 0.75T at x = T/3, then a line up to T at x = T, and T
                // beyond that. Example: T = 30 and x = 5 give 16.875, so the drag keeps 1 -
                // 16.875/30, about 44 percent; at x = T nothing is left.
                var dampedAngle = new Func<double, double> (x =>
                {
                    float total = totalAngle*0.5f;
                    double segm = total/3.0;
                    if (x <= segm)
                    {
                        return -27.0 / (4.0 * total) * (x - segm) * (x - segm) + 0.75 * total;
                    }
                    if (x <= total)
                    {
                        return total / 4.0 * (x - segm) / (2 * segm) + 0.75 * total;
                    }
                    return total;
                });
                
                double realX = dampedAngle(Mathf.Abs(__ComputeStretch().z));
                wsOffset = wsOffset - wsOffset*(float)(realX/(totalAngle/2));
            }
        }

        // Converts world distance to degrees and flips the sign, so dragging toward positive x
        // turns slots to negative angles. With rotateSpeed 45, a drag of 0.1 becomes -4.5 degrees.
        wsOffset.x = (wsOffset.x * -rotateSpeed);

        // Caps rotation per frame, either way, below one slot so an item cannot skip a recycle check.
        if (wsOffset.x > perAngle)
        {
            wsOffset.x = perAngle * 0.9f;
        }
        else if (wsOffset.x < -perAngle)
        {
            wsOffset.x = -perAngle * 0.9f;
        }

        // Drags pass true and so cancel a running snap; the snap steps from Update pass false so
        // they do not stop their own countdown.
        if (resetFlag)
            _flagStretch = 0;

        isOutOfBR = false;
        isOutOfTL = false;
        bool resort = false;

        for (int i = 0; i < lstItems.Count; i++)
        {
            Vector3 offsetTemp = new Vector3(0, 0, wsOffset.x);
            var item = lstItems[i];

            Vector3 tempVec = item.transform.localEulerAngles;

            // Once an earlier slot in this pass has hit the end in the current direction, the
            // remaining slots only move, with no recycle checks.
            if ((isOutOfTL && wsOffset.x > 0) || (isOutOfBR && wsOffset.x < 0))
            {
                MoveFunc(item, tempVec, offsetTemp);
                continue;
            }

            int dIndex = item.dataIndex;
            float size = totalAngle / 2f;
            // localEulerAngles.z lies in [0, 360); values above 180 become negative, so the arc's
            // ends are -size and +size.
            float temp = tempVec.z > 180f ? (tempVec.z-360) : tempVec.z;
            if (offsetTemp.z < 0)
            {
                if (temp < -size)
                {
                    // A slot past the negative end takes the index before the current first one
                    // and jumps by the arc plus one slot to the positive end. Example: totalAngle
                    // 60 and perAngle 12 move a slot at -31 degrees by 72, to 41 before this
                    // frame's turn is added.
                    if (item.UpdateUserData(lstItems[0].dataIndex - 1))
                    {
                        item.gameObject.SetActive(true);
                        offsetTemp.z += size * 2f + perAngle;
                        resort = true;
                    }
                    else
                    {
                        isOutOfBR = true;
                        // With no data left, the slot keeps its own index and stays visible only
                        // if that index still yields data.
                        item.gameObject.SetActive(item.UpdateUserData(dIndex));
                    }
                }
            }
            else if (offsetTemp.z > 0)
            {
                if (temp > size)
                {
                    // First index plus the slot count is the index just after the last slot, which
                    // moves to the negative end.
                    if (item.UpdateUserData(lstItems[0].dataIndex + lstItems.Count))
                    {
                        item.gameObject.SetActive(true);
                        offsetTemp.z -= (size * 2f + perAngle);
                        resort = true;
                    }
                    else
                    {
                        isOutOfTL = true;
                        item.gameObject.SetActive(item.UpdateUserData(dIndex));
                    }
                }
            }

            MoveFunc(item, tempVec, offsetTemp);
        }

        // Restores the descending-angle order that firstDataIndex and the recycle indexes above
        // rely on.
        if (resort)
            __ResortWithRotation();

        CalcItemDepth();
    }

    private void CalcItemDepth()
    {
        for (int i = 0; i < lstItems.Count; i++)
        {
            BowScrollViewItem item = lstItems[i];
            

            float temp = item.transform.localEulerAngles.z;
            if (temp > 180.0f)
            {
                temp -= 360.0f;
                
            }

            if (temp < 0.0f)
            {
                temp = -temp;
            }

            // Depth rises as a slot nears the centre, in steps of half a slot. Example: perAngle
            // 20 gives 36 steps; a slot at 15 degrees gets 35 and passes 3500 to AddDepthEx, while
            // the centred slot passes 3600.
            int totalIndex = Mathf.FloorToInt(360.0f/ (perAngle * 0.5f));
            int realIndex = totalIndex - Mathf.FloorToInt(temp / (perAngle * 0.5f));
            item.AddDepthEx(realIndex*100);
            
        }
    }

    private void MoveFunc(BowScrollViewItem item, Vector3 oldAngles, Vector3 delta)
    {
        if (!isMoveFuncEnable)
        {
            return;
        }

        item.transform.localEulerAngles = new Vector3(0, 0, oldAngles.z + delta.z);

        Vector3 axisVec = item.transform.localEulerAngles;
        if (axisVec.z > 180)
        {
            axisVec.z -= 360.0f;
        }

        if (oldAngles.z > 180)
        {
            oldAngles.z -= 360.0f;
        }

        
        // Scale falls linearly from scaleMax at the centre to scaleMin one slot away, then is
        // clamped. Example: scaleMax 1, scaleMin 0.5 and perAngle 20 give 0.75 at 10 degrees.
        float scale = scaleMax - Mathf.Abs(axisVec.z) / (perAngle * 0.5f) * 0.5f * (scaleMax - scaleMin);
        scale = Mathf.Clamp(scale, scaleMin, scaleMax);
       
        item.transform.localScale = new Vector3(scale, scale, 1.0f);
        // normalCornerCenter is zero, so this is the vector from the anchor to the local origin.
        // It is lowered by half the height a shrunken slot lost, then rotated about the anchor by
        // the new angle.
        Vector3 tPos = normalCornerCenter - anchorPos;

        tPos.y -= (1.0f - scale) * item.itemHeight * 0.5f;

        Vector3 calcPos = Quaternion.Euler(oldAngles + delta) * tPos + anchorPos;
        item.transform.localPosition = calcPos;
    }

    private void RefreshDataInternal(int dIndexFrom = 0, bool stretchIfLast = false)
    {
        if (lstItems.Count == 0 || !this.enabled)
            return;

        __RepositionItems();

        // Probes the index after dIndexFrom; if that has no data, slots are filled so the start
        // index lands on the last slot. Example: itemCount 5 (six slots) with no data at 21 shows
        // 15 to 20 for a start of 20, while a start below itemCount shows 0 to 5.
        if (!lstItems[0].UpdateUserData(dIndexFrom + 1))
        {
            for (int i = 0; i < lstItems.Count; i++)
            {
                lstItems[i].gameObject.SetActive(lstItems[i].UpdateUserData(dIndexFrom < itemCount ? i : dIndexFrom-itemCount + i));
                lstItems[i].UpdateShowIndex(i + 1);
            }

            // Marks the positive end as reached, so drags toward it are damped straight away.
            isOutOfTL = true;
            if (stretchIfLast)
                Stretch();
        }
        else
        {
            for (int i = 0; i < lstItems.Count; i++)
            {
                lstItems[i].gameObject.SetActive(lstItems[i].UpdateUserData(dIndexFrom + i));
                lstItems[i].UpdateShowIndex(i + 1);
            }
        }
    }

    public void VisitItems<T>(Action<T> visitor) where T:MonoBehaviour
    {
        foreach (var item in lstItems)
        {
            foreach (var sub in item.GetSubItem())
            {
                T t = sub.GetComponent<T>();
                if (t != null)
                    visitor(t);
            }
        }
    }

    private void InitItems(bool refresh)
    {
        if (_isInited)
            return;

        _isInited = true;
        anchorPos = anchorItem.transform.localPosition;
        // These are vectors from the anchor to the bottom-left and bottom-right corners of the
        // panel's base clip region. The angle between them is the whole arc, split evenly into
        // itemCount slots. Example: a 60 degree arc with itemCount 5 gives perAngle 12.
        Vector2 vRH = new Vector2(mPanel.transform.localPosition.x - mPanel.baseClipRegion.z * 0.5f - anchorPos.x, 
            mPanel.transform.localPosition.y - mPanel.baseClipRegion.w * 0.5f - anchorPos.y);
        Vector2 vRB = new Vector2(mPanel.transform.localPosition.x + mPanel.baseClipRegion.z * 0.5f - anchorPos.x,
            mPanel.transform.localPosition.y - mPanel.baseClipRegion.w * 0.5f - anchorPos.y);
        totalAngle = Vector2.Angle(vRH, vRB);
        perAngle = totalAngle / itemCount;

        if (lstItems.Count == 0)
            LoadItems(refresh);
    }

    private UIPanel mPanel
    {
        get
        {
            if (_mPanel == null)
                _mPanel = NGUITools.FindInParents<UIPanel>(this.gameObject);
            return _mPanel;
        }
    }

    private void Update()
    {
        if (_flagStretch > 0)
        {
            _flagStretch--;

            if (stretchDirection.z > perAngle)
                Debug.LogError("偏移值过大！");

            // Dividing by -rotateSpeed cancels ScrollItem's conversion, so each step turns by
            // exactly stretchDirection.z, without damping and without cancelling the countdown.
            ScrollItem(new Vector3(stretchDirection.z / -rotateSpeed, 0f, 0f), false, false);
        }
    }


    private void LoadItems(bool refresh)
    {
        // firstItem itself becomes slot 0, followed by itemCount clones, one more slot than the
        // arc divides into.
        lstItems.Add(firstItem);

        for (int i = 1; i < itemCount + 1; i++)
        {
            GameObject goTemp = GameObject.Instantiate(firstItem.gameObject);
            lstItems.Add(goTemp.GetComponent<BowScrollViewItem>());
            goTemp.transform.AttachTo(this.transform, true);
            goTemp.name = i.ToString();
        }

        for (int i = 0; i < lstItems.Count; i++)
        {
            lstItems[i].LoadSubItems();
        }

        normalCornerCenter = Vector3.zero;

        if (refresh)
            RefreshDataInternal();
    }

    private void __RepositionItems()
    {
        for (int i = 0; i < lstItems.Count; i++)
        {
            // Places slot i at -i * perAngle, so slot 0 is centred and the rest fan out toward the
            // negative end.
            MoveFunc(lstItems[i], Vector3.zero, new Vector3(0, 0, -i * perAngle));
        }

        CalcItemDepth();
    }

    private void __ResortWithRotation()
    {
        lstItems.Sort((l, r) =>
        {

            float lv = l.transform.localEulerAngles.z;
            float rv = r.transform.localEulerAngles.z;
            if (lv > 180f)
                lv -= 360f;
            if (rv > 180f)
                rv -= 360f;
            return (int)(rv - lv);
        });
    }

    private Vector3 __ComputeStretch()
    {
        float last = float.MaxValue;
        int lastIndex = -1;

        for (int i = 0; i < lstItems.Count; i++)
        {
            var t = lstItems[i];
            // Hidden slots are never snapped to; with none active the result is zero and no snap
            // starts.
            if (!t.gameObject.activeInHierarchy)
                continue;

            float tV = t.transform.localEulerAngles.z;
            if (tV > 180f)
                tV -= 360f;
            if (Mathf.Abs(tV) < last)
            {
                lastIndex = i;
                last = Mathf.Abs(tV);
            }
        }

        if (lastIndex < 0)
            return Vector3.zero;

        return __ComputeStretchTo(lstItems[lastIndex]);
    }

    private Vector3 __ComputeStretchTo(BowScrollViewItem item)
    {
        // Gives the signed turn in (-180, 180] that brings the item's angle to zero. Example: 10
        // degrees gives -10, 350 gives 10, and 0 gives 0.
        float v = 360 - item.transform.localEulerAngles.z;
        if (v > 180f)
            v = v - 360f;

        return new Vector3(0, 0, v);
    }

    private float CalcAngles(float angles)
    {
        if (angles > 180f)
        {
            angles -= 360f;
        }

        return angles;
    }

    public bool IsCenterItem(BowScrollViewItem item)
    {
        float temp = item.transform.localEulerAngles.z;
        if (temp > 180f)
        {
            temp -= 360f;
        }

        // An item counts as centred within half a slot either side of zero.
        return Mathf.Abs(temp) <= (perAngle * 0.5f);
    }
}
