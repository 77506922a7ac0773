/*
 * Marks a world object that carries a HUD panel and supplies the point that panel tracks. Start
 * resolves the avatar transform and game unit and may create the default panel. Each
 * CreateHudPanel call drops the current panel or cancels a pending load before asking for a new
 * one. Enabling or disabling the component shows or hides the panel.
 */
using UnityEngine;

public class HudTarget : MonoBehaviour {
    public string defaultHudPanelName = "gameunit_hud";
    public Vector3 offset = new Vector3(0f, 1.5f, 0f);
    public bool autoCreateHudPanel = true;
    public Component hudPanelParam;

    private HudPanelLogic _hudPanel;
    public Transform avatarTransform;
    public GameUnit gameunit;
    
    private AsyncLoadResult lastResult;
    
    [NoToLua]
    public HudPanelLogic hudPanel {
        get { return _hudPanel; }
    }

    public GameObject hudObj {
        get { return hudPanel == null ? null : hudPanel.gameObject; }
    }

    void Start()
    {        
        if (avatarTransform == null) {
            // Falls back first to a child named "Avatar" found recursively, then to this object,
            // so avatarTransform is set after Start.
            avatarTransform = transform.FindRecursively("Avatar");
        }
        if (avatarTransform == null) {
            avatarTransform = transform;
        }
        if (gameunit == null) {
            gameunit = GetComponent<GameUnit>();
        }
        if (autoCreateHudPanel) {
            CreateHudPanel();
        }        
    }

    /// <summary>
    /// Screen handle 3 is used when none is given.
    /// </summary>
    public void CreateHudPanel(int screenHandle = 3, Camera gameCamera = null, Camera uiCamera = null) {
        CreateHudPanel(defaultHudPanelName, screenHandle, gameCamera, uiCamera);
    }

    public void CreateHudPanel(string hudPanelName, int screenHandle=3, Camera gameCamera = null, Camera uiCamera = null) {
        // Only one panel or pending load is kept: an existing panel is destroyed, otherwise an
        // unfinished load is cancelled.
        if (_hudPanel != null) {
            _hudPanel.Destroy();
            _hudPanel = null;
        } else if(lastResult!=null) {
            lastResult.CancelLoading();
            lastResult = null;
        }

        lastResult = UIUtility.CreateHudPanel(hudPanelName, screenHandle, this, (hudPanel) => {
            _hudPanel = hudPanel;
            // A panel that arrives while this component is disabled starts hidden.
            _hudPanel.hide = !enabled;
        }, gameCamera, uiCamera);
    }

    public void CreateHudPanel(string hudPanelName, System.Action<HudPanelLogic> onCreated) {
        if (_hudPanel != null) {
            _hudPanel.Destroy();
            _hudPanel = null;
        } else if (lastResult != null) {
            lastResult.CancelLoading();
            lastResult = null;
        }

        lastResult= UIUtility.CreateHudPanel(hudPanelName, 3, this, (hudPanel) => {
            _hudPanel = hudPanel;
            _hudPanel.hide = !enabled;
            if (onCreated != null) {
                onCreated(hudPanel);
            }
        }, null, null);
    }

    /// <summary>
    /// Cancels a pending load and destroys a finished panel, so neither outlives the target.
    /// </summary>
    void OnDestroy() {
        if (lastResult != null) {
            lastResult.CancelLoading();
            lastResult = null;
        }
        if (_hudPanel != null) {
            _hudPanel.Destroy();
            _hudPanel = null;
        }
    }

    void OnEnable() {
        if (_hudPanel != null) {
            // The panel applies hide on its next visibility check.
            _hudPanel.hide = false;
        }
    }

    void OnDisable() {
        if (_hudPanel != null) {
            _hudPanel.hide = true;
        }
    }

    public Vector3 GetHudWorldPosition() {
        if (gameunit != null && gameunit.mountStatus == GameUnit.MountStatus.Mounted) {
            // A mounted unit uses half the offset. Example: the default (0, 1.5, 0) puts the point
            // 1.5 above the avatar, or 0.75 when mounted.
            return avatarTransform.position + offset*0.5f;
        } else {
            return avatarTransform.position + offset;
        }
    }
}
