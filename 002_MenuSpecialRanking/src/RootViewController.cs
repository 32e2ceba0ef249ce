/*
 * Persistent singleton that fits the 640-wide UI to the device screen, drives the camera zoom, and
 * runs scene changes behind a fade. Awake keeps the first instance, measures the screen ratio and
 * sets up the cameras. Every later duplicate destroys itself after making the survivor re-scan the
 * cameras. Update runs a small state machine: ChangeScene stores a pending scene and fades out,
 * and IDLE waits for the hidden fade state before loading "MpEmpty", releasing resources and
 * loading the target. On the first low-memory check before "MpStage", OPEN, SHOW and CLOSE show a
 * warning popup before that load. Every frame it also reapplies the zoom and moves a light from
 * device tilt.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class RootViewController : SingletonMonoBehaviour<RootViewController>
{
    /// <summary>
    /// Compared in checkMemory against AndroidUtilManager's InfoAvailable(); falling below it sets
    /// the LOW_SPEC save flag.
    /// </summary>
    public readonly long	LowSpecMemory	= 200;	// in Mega Bytes

    /// <summary>
    /// When true, change_aspect lays out for the requested size instead of the real screen ratio,
    /// which always gives a full viewport rect.
    /// </summary>
    public static bool		LockAspect		= true;
    public static float		changeAspect	= 1f;
    /// <summary>
    /// Logical UI height, either 960 or 1136; it chooses orthographic sizes, UIRoot.manualHeight
    /// and ScreenScale.
    /// </summary>
    public static int		screenHeight	= 1136;
    public static int		screenWidth		= 640;

    /// <summary>
    /// Real pixel height divided by the logical height, recomputed by every calcZoom.
    /// </summary>
    public static float		ScreenScale		= 1f;
    public static bool		LockAspect2x3	= false;
    public static bool		aspect2x3		= false;
    /// <summary>
    /// Set by testAspect for height/width ratios from about 1.496 to 1.749; nothing here sets it
    /// back to false.
    /// </summary>
    public static bool		aspect5x8		= false;
    public static int		fh;
    public static int		fw;
    public static int		lx				= 0;
    public static float		br				= 1f;
    public static float		fr				= 1f;

    /// <summary>
    /// Rebuilt by getCamera from camera names; calcZoom and change_aspect write to them.
    /// </summary>
    private List<Camera> camList = new List<Camera>();
    private List<Camera> camListCalc = new List<Camera>();
    private List<Camera> camListNGUI = new List<Camera>();
    /// <summary>
    /// zoom_rate = 100 + zoom_rate_base * zoom_rate_f. For example, base 100 and f 0.5 give 150,
    /// which is an orthographic size of about 0.667.
    /// </summary>
    public float zoom_rate_event = 100f;
    public float zoom_rate_direct = 50f;
    public float zoom_rate_f = 0;
    private float zoom_rate_base = 100f;
    private int zoom_rate = 100;
    public Vector3 zoom_anc_event = new Vector3(0, 200, 0);
    [SerializeField][HideInInspector]
    public Vector3 zoom_anc = new Vector3(0, 200, 0);

	[SerializeField][HideInInspector]
	public Camera camRoot;

    private UIRoot uiRoot;

    /// <summary>
    /// INIT waits a few frames after Start, IDLE handles scene changes, and OPEN, SHOW and CLOSE
    /// show the low-memory popup.
    /// </summary>
    public enum UPDATE_SEQ : int {
        INIT,
        IDLE,
        OPEN,
        SHOW,
        CLOSE,
    }

    private void Awake()
    {
        // A copy that arrives with a newly loaded scene removes itself, and the surviving instance
        // re-collects that scene's cameras.
        if(this != RootViewController.Instance) {
            Destroy(this.gameObject);
            RootViewController.Instance.UpdateCamera();
            return;
        }
        DontDestroyOnLoad(this.gameObject);
        Application.targetFrameRate = 60;

        // Must run before UpdateCamera, because screenHeight picks the layout branch there.
        testAspect();

		// GameObject.Find returns null if no "RootViewCamera" exists, and GetComponent on that
		// null would throw.
		camRoot = GameObject.Find("RootViewCamera").GetComponent<Camera>();

        UpdateCamera();

        fadeAnim = transform.Find("Fade").gameObject.GetComponent<Animator>();
        // Hash of the fully faded-out state that Update compares against before loading a scene.
        fadeStateHide = Animator.StringToHash("Base Layer.fadeHide");
        sideMask = transform.Find("mask").gameObject;
        AxisLight = transform.Find("AxisLight").gameObject;
    }

    // カメラのパラメータをアップデートします
    public void UpdateCamera()
    {
        // The camera lists and uiRoot must be current before change_aspect writes to them.
        getCamera();

        // カメラ作成
        if(screenHeight == 960) {
            // A 2:3 screen still gets the 640x1136 layout; LockAspect2x3 later enables the side
            // mask.
            if (LockAspect) {
                change_aspect ( 640,1136);
                LockAspect2x3 = true;
            } else {
                change_aspect ( 640,960);
            }
        } else {
            change_aspect ( 640,1136);
        }
    }

    private void calcZoom()
    {
        // At zoom_rate 100, zoom is 1 and pos_x and pos_y are 0. With zoom 0.5, screenHeight 1136
        // and anchor y 200: TOP = -368, anc_y = -736 and pos_y = 184, so the anchor point stays
        // fixed on screen.
        zoom_rate = (int)(100f + zoom_rate_base * zoom_rate_f);
        float zoom = 100f / (float)zoom_rate;

        float TOP = (zoom_anc.y - screenHeight / 2);
        float anc_y = (zoom_anc.y - screenHeight / 2) / zoom;
        float pos_y = (TOP - anc_y) * zoom;

        // With anchor x 0 and zoom 0.5: LEFT = -320, anc_x = -640 and pos_x = -160. The x offset
        // is negated, unlike y.
        float LEFT = (zoom_anc.x - screenWidth / 2);
        float anc_x = (zoom_anc.x - screenWidth / 2) / zoom;
        float pos_x = -(LEFT - anc_x) * zoom;

        Camera camNGUI = null;
        Camera camCalc = null;
        // Unzoomed, NGUI cameras with children render at size 1 at the origin and childless ones
        // are disabled. Zoomed, the reverse applies: a camera with children is disabled but kept
        // as camCalc, and childless ones render scaled. The last match wins.
        foreach (Camera tmp in camListNGUI) {
            if (tmp != null) {
                bool bItem = (tmp.transform.childCount > 0)? true : false;
                if (zoom_rate == 100) {
                    tmp.orthographicSize = 1f;
                    tmp.transform.position = new Vector3(0, 0, 0);
                    if (bItem) {
                        tmp.enabled = true;
                        camCalc = camNGUI = tmp;
                    } else {
                        tmp.enabled = false;
                    }
                } else {
                    if (bItem) {
                        tmp.enabled = false;
                        camCalc = tmp;
                    } else {
                        tmp.orthographicSize = zoom;
                        tmp.transform.localPosition = new Vector3(pos_x, pos_y, 0);
                        tmp.enabled = true;
                        camNGUI = tmp;
                    }
                }
            }
        }

        // 座標計算用カメラの設定
        if (camNGUI != null) {
            // Plain cameras follow the rendering NGUI camera, and "Calc" cameras follow camCalc,
            // which stays unzoomed while zoomed.
            foreach (Camera tmp in camList) {
                if (tmp != null) {
                    tmp.orthographicSize  = camNGUI.orthographicSize;
                    tmp.transform.position = camNGUI.transform.position;
                }
            }
        }
        if (camCalc != null) {
            foreach (Camera tmp in camListCalc) {
                if (tmp != null) {
                    tmp.orthographicSize  = camCalc.orthographicSize;
                    tmp.transform.position = camCalc.transform.position;
                }
            }
        }
        ScreenScale = (float)Screen.height / (float)screenHeight;
    }

    // レンダリングに使うカメラ取得
    private void getCamera()
    {
        camList.Clear();
        camListNGUI.Clear();
        camListCalc.Clear();
        uiRoot = null;

        // Visits every active GameObject. "NGUI" is tested first, so a name containing both
        // substrings goes into the NGUI list.
        for (int i=0; i< FindObjectsOfType(typeof(GameObject)).Length; i++) {
            Camera cam = ((GameObject)FindObjectsOfType(typeof(GameObject))[i]).GetComponent<Camera>();

            if (cam != null) {
                if (cam.name.Contains("NGUI")) {
                    camListNGUI.Add(cam);
                } else if (cam.name.Contains("Calc")) {
                    camListCalc.Add(cam);
                } else {
                    camList.Add(cam);
                }
            }
        }
        GameObject rootObj = GameObject.Find("NGUIRoot");
        if (rootObj != null) {
            uiRoot = rootObj.GetComponent<UIRoot>();
        }
    }

    private void testAspect()
    {
        // Portrait height/width ratio. 1136/640 = 1.775 keeps 1136, while 960/640 = 1.5 drops to
        // 960.
        float newAspect = (float)Screen.height / (float)Screen.width;

        if (newAspect < 1.774f) {
            screenHeight = 960;
        } else {
            screenHeight = 1136;
        }

        // For 800x1280: d = 1420 and e ≈ 0.901, so fw = 710, fh = 1260, br ≈ 1.109, fr = 1 and lx
        // = -35.
        if (newAspect <= 1.7491304f && newAspect >= 1.49625f) {
            aspect5x8 = true;
            MenuUtil.SetClip();
            float a = 1.775f;
            float d = (float)Screen.width * a;
            float e = (float)Screen.height / d;
            fw = (int)((float)640 / e + 0.5f);
            fh = (int)((float)fw * a);
            br = (float)fw / 640f;
            fr = (float)fw / 710f;
            lx = -(fw - 640) / 2;
        }
    }

    private void change_aspect(int sc_width, int sc_height)
    {
        float newAspect = (float)sc_height / (float)sc_width;
        float screenAspect = (float)Screen.height / (float)Screen.width;

        // With LockAspect, both ratios are equal from here, so changeAspect is 1.
        if (LockAspect) {
            screenAspect = newAspect;
        }

        // Any ratio below 1.774 is treated as exactly 3:2.
        if (screenAspect < 1.774f) {
            screenAspect = (float)3f / (float)2f;
            screenHeight = 960;
            aspect2x3 = true;
        } else {
            screenHeight = 1136;
            aspect2x3 = false;
        }

        Rect rect;

        // Unlocked, a 1080x2160 screen with a 1.775 target gives changeAspect 0.8875 and bars top
        // and bottom. A real ratio under 1.774 becomes 1.5, giving 0.845 and bars at the sides.
        if (newAspect > screenAspect) {
            changeAspect = screenAspect / newAspect;
            rect = new Rect ( (1f - changeAspect) * 0.5f , 0.0f, changeAspect , 1.0f );
        } else {
            changeAspect = newAspect / screenAspect;
            rect = new Rect ( 0.0f , (1f - changeAspect) * 0.5f, 1.0f , changeAspect );
        }

        foreach (Camera tmp in camList) {
            if (tmp != null) {
                tmp.rect = rect;
                if (screenHeight == 960) {
                    // Half the logical height in units of 100 pixels.
                    tmp.orthographicSize = 4.8f;
                } else {
                    tmp.orthographicSize = 5.68f;
                }
            }
        }
        if (uiRoot != null) {
            uiRoot.manualHeight = screenHeight;
        }
    }

	void Start () {
        Screen.fullScreen = false;
        // The field starts at IDLE; Start switches it to INIT so the screen is measured again
        // after startup.
        updateSeq = UPDATE_SEQ.INIT;
    }

    private bool checkMemory()
    {
        // Returns false only once: when the flag is not yet set and memory is low. After the flag
        // is saved it always returns true.
        if( !SaveData.TestFlag( SaveData.SYSTEM_FLAG.LOW_SPEC ) && SingletonMonoBehaviour<AndroidUtilManager>.Instance.InfoAvailable() < LowSpecMemory ) {
            SaveData.SetFlag( SaveData.SYSTEM_FLAG.LOW_SPEC );
            return false;
        }
        return true;
    }

    void Update() {
        switch(updateSeq) {
            case UPDATE_SEQ.INIT:
                ++ updateCameraCount;
                // Re-measures on the third INIT frame, then settles in IDLE. The counter is never
                // reset.
                if(updateCameraCount > 2) {
                    testAspect();
                    UpdateCamera();
                    updateSeq = UPDATE_SEQ.IDLE;
                }
                break;

            case UPDATE_SEQ.IDLE:
                Changing = false;
                if (nextScene != null) {
                    Changing = true;
                    AnimatorStateInfo animState = fadeAnim.GetCurrentAnimatorStateInfo(0);
                    // Loads only after the fade has fully hidden the screen and ServerClient
                    // reports no busy UI.
                    if(animState.nameHash == fadeStateHide && !SingletonMonoBehaviour<ServerClient>.Instance.IsBusyUI()) {
                        SingletonMonoBehaviour<ServerClient>.Instance.PopupDestroy();
                        // Going through an empty scene first lets ReleaseAll and the collection
                        // run before the next scene loads.
                        Application.LoadLevel("MpEmpty");
                        GameResourceManager.Instance.ReleaseAll();
                        System.GC.Collect();

                        if (bCheckMemory) {
                            bCheckMemory = false;
                            // nextScene is kept, so CLOSE loads it after the popup.
                            if (checkMemory() == false) {
                                updateSeq = UPDATE_SEQ.OPEN;
                                // Returning here also skips calcZoom and the light update for this
                                // frame.
                                return;
                            }
                        }
                        Application.LoadLevel(nextScene);
                        // The new scene has its own cameras and UIRoot, so they are collected and
                        // sized again.
                        testAspect();
                        UpdateCamera();
                        PrevScene = CurrentScene;
                        CurrentScene = nextScene;
                        nextScene = null;
                        fadeAnim.SetBool("show", true);
                        ButtonObject.ButtonLockScene = false;
                        FlickButtonObject.ButtonLockScene = false;
                    }
                }
                break;

            case UPDATE_SEQ.OPEN:
                Changing = true;
                {
                    GameObject panel = GameObject.Find("Panel_Center_Center");
                    // Built under "Panel_Center_Center" on ServerClient's layer so it shows above
                    // the scene UI.
                    popup_warning = NGUITools.AddChild(panel, Resources.Load("menu/menu_common/common_popup") as GameObject);
                    MenuUtil.LabelText(popup_warning, "pos/txt", MessageData.Instance.Get("menu", "rvc_no_memory"), false);
                    MenuUtil.LabelText(popup_warning, "pos/title_txt", MessageData.Instance.Get("menu", "rvc_no_memory_title"), false);
                    MenuUtil.SetLayer(popup_warning, ServerClient.Instance.gameObject.layer);
                    MenuUtil.SetBool(popup_warning, null, "switch", true);
                }
                // Shown for 120 frames, about two seconds at the 60 fps target set in Awake.
                updateSeqCount = 120;
                updateSeq = UPDATE_SEQ.SHOW;
                return;

            case UPDATE_SEQ.SHOW:
                Changing = true;
                if(-- updateSeqCount <= 0) {
                    if(popup_warning != null) {
                        MenuUtil.SetBool(popup_warning, null, "switch", false);
                    }
                    // Ten more frames after "switch" is cleared before the popup is destroyed and
                    // the scene loads.
                    updateSeqCount = 10;
                    updateSeq = UPDATE_SEQ.CLOSE;
                }
                break;

            case UPDATE_SEQ.CLOSE:
                Changing = true;
                if(-- updateSeqCount <= 0) {
                    updateSeq = UPDATE_SEQ.IDLE;
                    if(popup_warning != null) {
                        Destroy(popup_warning);
                        popup_warning = null;
                    }
                    Application.LoadLevel(nextScene);
                    PrevScene = CurrentScene;
                    CurrentScene = nextScene;
                    nextScene = null;
                    fadeAnim.SetBool("show", true);
                    ButtonObject.ButtonLockScene = false;
                    FlickButtonObject.ButtonLockScene = false;
                }
                break;
        }

        // Runs every frame, so changes to zoom_rate_f or the anchor always reach the cameras.
        calcZoom();
        if (LockAspect) {
            // Bars show only when the tall layout is forced onto a 2:3 screen outside the 5:8
            // range.
            sideMask.SetActive(LockAspect2x3 && !aspect5x8);
        }

        // 手持ち用光源
        if (SaveData.TestFlag(SaveData.SYSTEM_FLAG.MUTE_BANK)){
            // With MUTE_BANK set, the light stays straight in front.
            AxisLight.transform.position = new Vector3(0f, 0f, -1f);
        } else {
            Vector3 vecAcceleration;
            if (axis_ang_debug) {
                vecAcceleration = Quaternion.Euler(axis_ang_x, axis_ang_y, 0) * new Vector3(0f, 0f, -1f);
            } else {
                vecAcceleration = Input.acceleration;
            }
            // Each frame's change in acceleration pushes the direction, then a 4% pull toward
            // (0,0,-1) and normalizing bring it back when the device is still.
            Vector3 vecAccelerationDiff = vecAcceleration - axis_acceleration_old;
            axis_acceleration_old = vecAcceleration;
            axis_ang_base += vecAccelerationDiff * axis_bias;
            axis_ang_base = Vector3.Lerp(axis_ang_base, new Vector3(0f, 0f, -1f), axis_lerp);
            axis_ang_base.Normalize();
            AxisLight.transform.position = axis_ang_base;
        }
    }

    public bool ChangeScene(string sceneName, bool bForce = false)
    {
        // Rejects a request while one is pending; bForce replaces the pending scene.
        if (bForce == false && nextScene != null) {
            return false;
        }
        // Only "MpStage" triggers the low-memory check.
        if (sceneName == "MpStage") {
            bCheckMemory = true;
        } else {
            bCheckMemory = false;
        }
        nextScene = sceneName;
        // Fading out and locking buttons; IDLE completes the change once the hidden state is
        // reached.
        fadeAnim.SetBool("show", false);
        ButtonObject.ButtonLockScene = true;
        FlickButtonObject.ButtonLockScene = true;
        return true;
    }

    public void ZoomEvent()
    {
        // These values take effect through calcZoom once zoom_rate_f changes.
        zoom_rate_base = zoom_rate_event;
        zoom_anc = zoom_anc_event;
        gameObject.GetComponent<Animator>().SetTrigger("start");
    }

    public void ZoomDirect(float px, float py, bool bEnable)
    {
        if (bEnable) {
            // Disabling only clears the animator bool; the last rate and anchor stay set.
            zoom_rate_base = zoom_rate_direct;
            zoom_anc = new Vector3(px, py, 0);
        }

        gameObject.GetComponent<Animator>().SetBool("direct", bEnable);
    }

    public void FadeIn()
    {
        fadeAnim.SetBool("show", true);
    }

    public void FadeOut()
    {
        fadeAnim.SetBool("show", false);
    }

    public void SetSaveSceneName(string _sceneName)
    {
        saveScene = _sceneName;
    }

    public string GetSaveSceneName()
    {
        return saveScene;
    }

    [HideInInspector]
    [SerializeField]
    public string CurrentScene = System.String.Empty;

    [SerializeField][HideInInspector]
    public string PrevScene = System.String.Empty;

    /// <summary>
    /// Overwritten with INIT in Start.
    /// </summary>
    private UPDATE_SEQ updateSeq = UPDATE_SEQ.IDLE;
    private GameObject sideMask;

	[SerializeField][HideInInspector]
	public bool Changing = false;

    private bool bCheckMemory = false;

    private string saveScene;
    private string nextScene;
    private Animator fadeAnim;
    private int fadeStateHide;
    private int updateCameraCount = 0;
    private int updateSeqCount;
    private GameObject popup_warning;

	[SerializeField][HideInInspector]
	public GameObject AxisLight;

    // test
    public bool axis_ang_debug = false;
    public float axis_ang_x = 0;
    public float axis_ang_y = 0;
    /// <summary>
    /// Smoothed light direction, kept unit length by Update.
    /// </summary>
    private Vector3 axis_ang_base = new Vector3(0f, 0f, -1f);
    private Vector3 axis_acceleration_old = new Vector3(0f, 0f, -1f);
    /// <summary>
    /// Scales each acceleration change; axis_lerp sets how fast the direction returns to straight
    /// ahead.
    /// </summary>
    private float axis_bias = 1f;
    private float axis_lerp = 0.04f;
}
