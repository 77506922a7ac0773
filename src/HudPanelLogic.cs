/*
 * Keeps a UI panel over a world-space HudTarget and shows floating chat bubbles on it. Init
 * registers the panel with a HudPanelRoot, whose per-frame Update calls OnUpdateVisibility. That
 * method projects the target through the game camera, moves the panel through UpdatePosition while
 * it is visible, and sets it active only when it is visible and not hidden. Destroy unregisters
 * from the root before destroying the object, and hide is set from outside.
 */
using UnityEngine;

public class HudPanelLogic : MonoBehaviour {
    [HideInInspector]
    public HudTarget hudTarget;
    [HideInInspector]
    public Camera uiCamera;
    [HideInInspector]
    public Camera gameCamera;
    [HideInInspector]
    public bool hide;
    [HideInInspector]
    public bool disableIfInvisible = true;

    public bool staySideIfInvisible;
    public float uiHeight;
    public float uiWidth;
    public int chatWidth;
    public int chatBgWidth;
    public int chatBgHeight;
    public GameObject objChatLabel;
    public GameObject objChatTween;
    public UISprite spriteChat;
    public UIMultiLabel chatLabel;
    public GameObject emotionSprite;//表情文本预制体

    private HudPanelRoot curHudRoot;
    private Transform transformChatLabel;

    void OnDestroy()
    {
        curHudRoot = null;
    }

    /// <summary>
    /// A missing root destroys the panel at once. Otherwise the chat label is cleared, AddHudPanel
    /// parents the panel under the root, the cameras fall back to UIUtility lookups, and the panel
    /// is placed once right away.
    /// </summary>
    public void Init(HudPanelRoot hudRoot, HudTarget hudTarget, Camera gameCamera = null, Camera uiCamera = null) {
        if (hudRoot == null) {
            Destroy();
            return;
        }

        if (objChatLabel != null && chatLabel != null) {
            chatLabel.text = string.Empty;
            transformChatLabel = objChatLabel.transform;
        }

        this.curHudRoot = hudRoot;
        hudRoot.AddHudPanel(this);
        this.hudTarget = hudTarget;
        this.gameCamera = gameCamera != null ? gameCamera : UIUtility.FindGameCamera();
        this.uiCamera = uiCamera != null ? uiCamera : UIUtility.GetCamera();
        UpdatePosition();
    }

    public void Destroy() {
        if (curHudRoot != null) {
            curHudRoot.RemoveHudPanel(this);
        }
        GameObject.Destroy(gameObject);
    }

    public void AddFloatingChat(string text) {
        if (!gameObject.activeSelf) {
            return;
        }

        // Needs the chat label, its object and the emotion prefab; transformChatLabel was cached
        // by Init under the same two label checks.
        if (objChatLabel != null && chatLabel != null && !string.IsNullOrEmpty(text) && emotionSprite != null) {
            Vector2 realSize = Vector3.zero;

            // Fixes the width at chatWidth and lets the height grow, so long text wraps onto more
            // lines.
            chatLabel.overflowMethod = UILabel.Overflow.ResizeHeight;
            chatLabel.width = chatWidth;
            chatLabel.text = ChatHideTemplateData.ReplaceHideWords(text);

            chatLabel.ShowEmotionLabel(emotionSprite, chatWidth, false);

            realSize = chatLabel.RealSize;

            realSize.x = chatLabel.RealSize.x;
            realSize.y = chatLabel.RealSize.y;
            // The bubble background is the label's measured size plus fixed padding. Example: a
            // 200 by 40 label with chatBgWidth 30 and chatBgHeight 20 gives a 230 by 60 sprite.
            spriteChat.width = (int)(realSize.x + chatBgWidth);
            spriteChat.height = (int)(realSize.y + chatBgHeight);

            // Shifts the label left by half its width and up by its height.
            transformChatLabel.localPosition = new Vector3(-realSize.x / 2f, realSize.y, 0f);
            LuaHelp.PlayAllGroupTween(objChatTween);
        }
    }

    public void AddFloatingText(string text, int styleIndex) {
        if (HudFloatingText.Instance != null) {
            HudFloatingText.Instance.AddFloatingText(gameObject, text, styleIndex);
        }
    }

    public void OnUpdateVisibility() {
        // Side-pinned panels keep their current active state and position here.
        if (staySideIfInvisible) {
            return;
        }

        if (gameCamera == null) {
            gameCamera = UIUtility.FindGameCamera();
            if (gameCamera == null) {
                return;
            }
        }

        if (hudTarget == null) {
            return;
        }

        Vector3 vp = gameCamera.WorldToViewportPoint(hudTarget.GetHudWorldPosition());

        // Perspective cameras need the target in front of them. With disableIfInvisible set, the
        // target must also lie strictly inside the viewport, so a target exactly on an edge counts
        // as hidden.
        bool visibility = (gameCamera.isOrthoGraphic || vp.z > 0f)
                          && (!disableIfInvisible
                              || (vp.x > 0f && vp.x < 1f && vp.y > 0f && vp.y < 1f));
        // Position is refreshed only while visible, so a hidden panel keeps its last place.
        if (visibility) {
           UpdatePosition();
        }
        if (gameObject != null) {
            gameObject.SetActive(visibility && !hide);
        }
    }

    public virtual void Update() {
    }

    public void UpdatePosition() {
        if (gameCamera == null) {
            gameCamera = UIUtility.FindGameCamera();
            if (gameCamera == null) {
                return;
            }
        }

        if (hudTarget == null) {
            return;
        }

        Vector3 vp = gameCamera.WorldToViewportPoint(hudTarget.GetHudWorldPosition());

        // calculate viewport position.
        if (vp.z < 0f) {
            // if z < 0, vp.x and vp.y is reversed. 
            vp.x = 1f - vp.x;
            vp.y = 1f - vp.y;
        }
        
        if (staySideIfInvisible) {
            if (vp.x > 1f || vp.x < 0f || vp.y > 1f || vp.y < 0f) {
                Vector2 point;
                if (UIUtility.GetViewportSidePoint(new Vector2(vp.x,vp.y),out point)) {
                    // Pushes a point lying exactly on a viewport edge inward by half the panel
                    // size in viewport units, taking the reference height as 9/16 of
                    // DEV_SCREEN_WIDTH. Example: uiWidth equal to a fifth of DEV_SCREEN_WIDTH
                    // gives padding.x 0.1.
                    Vector2 padding = new Vector2(uiWidth / UIUtility.DEV_SCREEN_WIDTH / 2f, uiHeight / (UIUtility.DEV_SCREEN_WIDTH * 9 / 16) / 2f);
                    if (point.x == 0f) {
                        point.x += padding.x;
                    } else if (point.x == 1f) {
                        point.x -= padding.x;
                    }
                    if (point.y == 0f) {
                        point.y += padding.y;
                    } else if (point.y == 1f) {
                        point.y -= padding.y;
                    }
                    vp.x = point.x;
                    vp.y = point.y;
                }
            }
        }
        // set z to NGUI root distance.
        vp.z = -uiCamera.transform.localPosition.z;
        // apply world position.
        transform.position = uiCamera.ViewportToWorldPoint(vp);
        Vector3 pos = transform.localPosition;
        // Local x and y are floored to whole units.
        pos.x = Mathf.FloorToInt(pos.x);
        pos.y = Mathf.FloorToInt(pos.y);
        transform.localPosition = pos;
    }
}
