/*
 * Runs an immediate-mode UI: each frame, callers invoke static draw and widget methods that append
 * meshes to one shared CommandBuffer, and the same calls hit-test the cursor and return button or
 * slider results right away. Update clears the buffer, samples mouse and gamepad input, and moves
 * a gamepad cursor among the snap points that widgets registered since the previous Update.
 * OnPreRender sets the default projection, draws the soft cursor and a full-screen material pass,
 * attaches the buffer to the camera, and lifts any input lock. Positions are in a UI space 1080
 * units tall with y growing downward. Drawing shares static matrices, property blocks and mode
 * flags (clip rect, colorize, additive, full alpha) that callers switch on and off around their
 * draws.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Sprites;
using UnityEngine.Events;
using I2.Loc;
using System.Collections.Generic;
using System;
using TMPro;

/// <summary>
/// Only the component that wins checkIsInstance runs Start, Update and OnPreRender. The static draw
/// methods read materials, fonts and sprites through instance, so they need a live instance to
/// work.
/// </summary>
public class FUI : MonoBehaviour {
    /// <summary>
    /// Set by checkIsInstance. It is replaced when the held component's GameObject is no longer
    /// active in the hierarchy.
    /// </summary>
    private static FUI instance = null;

    /// <summary>
    /// These are bit flags combined with |, so one result can be HOVER|DOWN|PRESSED. Tests mask
    /// with &amp; and compare against zero. IDLE is zero, so it can only be checked by equality.
    /// </summary>
    public enum ButtonState {
        IDLE = 0b0,
        HOVER = 0b1,
        DOWN = 0b10,
        PRESSED = 0b100,
        RELEASED = 0b1000,
        SHORTCUT = 0b10000
    }

    /// <summary>
    /// Because UI y grows downward, ABOVE puts the tooltip at a smaller y than its target (sign -1
    /// in drawToolTip) and BELOW at a larger y.
    /// </summary>
    public enum ToolTipLocation {
        ABOVE,
        BELOW
    }

    [System.Serializable]
    public class BoxMargin {
        public float top;
        public float bottom;
        public float left;
        public float right;
    }

    /// <summary>
    /// UI space is 1080 units tall. Its width is 1920 only in fixed-ratio mode; otherwise it
    /// follows the screen aspect (see width). For example, a 2560x1080 screen gives a 2560-unit
    /// width.
    /// </summary>
    public const float REFERENCE_WIDTH = 1920;
    public const float REFERENCE_HEIGHT = 1080;

    /// <summary>
    /// Every draw this frame appends here. Update clears it, and OnPreRender adds it to the camera
    /// at CameraEvent.BeforeImageEffects.
    /// </summary>
    private static CommandBuffer commandBuffer;

    /// <summary>
    /// A unit quad centred on the origin, built once in Start. Each draw stretches it to size with
    /// a matrix.
    /// </summary>
    private static Mesh quadMesh;
    /// <summary>
    /// A nine-cell quad with four vertices per cell. Its UVs encode grid lines, so one mesh serves
    /// every nine-slice draw.
    /// </summary>
    private static Mesh sliceMesh;

    /// <summary>
    /// Maps UI units to clip space. setProjection writes only m00, m11, m03 and m13, so the rest
    /// stays identity.
    /// </summary>
    private static Matrix4x4 projection = Matrix4x4.identity;
    private static bool fixedRatio = false;
    /// <summary>
    /// Scratch matrices shared by every draw method. Each draw overwrites the entries it uses and
    /// then composes offset * rotation * scale, so no value is meant to carry over from one draw to
    /// the next.
    /// </summary>
    private static Matrix4x4 scale = Matrix4x4.identity;
    private static Matrix4x4 offset = Matrix4x4.identity;
    private static Matrix4x4 rotation = Matrix4x4.identity;

    /// <summary>
    /// There is one block per mesh kind: quads, nine-slices, sliders and text. Clip-rect and
    /// colorize settings must be written into each relevant block, as setClipRect, clearClipRect
    /// and beginColorize do.
    /// </summary>
    private static MaterialPropertyBlock properties;
    private static MaterialPropertyBlock sliceProperties;
    private static MaterialPropertyBlock sliderProperties;
    private static MaterialPropertyBlock textProperties;

    /// <summary>
    /// Inverse of the scale and the scroll passed to setProjection. setLocalCursorPos uses them to
    /// map screen pixels to UI units, and addSnapPoint uses them to map UI units back to pixels.
    /// </summary>
    private static Vector3 inputOffset;
    private static Vector3 inputScale;

    /// <summary>
    /// clipRect holds the clip-space corners that shaders read. screenClipRect stays in UI units
    /// for hit tests, with a different component order: x = left, y = right, z = top, w = bottom.
    /// </summary>
    private static Vector4 clipRect;
    private static Vector4 screenClipRect;
    private static bool usingClipRect;

    public enum CursorInputType {
        MOUSE,
        GAMEPAD
    }
    /// <summary>
    /// Cached per frame: getCursorInputType recomputes it only when Time.frameCount differs from
    /// lastCursorInputFrame.
    /// </summary>
    private static CursorInputType cursorInputType = CursorInputType.MOUSE;
    private static int lastCursorInputFrame = -1;

    /// <summary>
    /// Picks the rule Update uses to choose the next snap point when the stick moves. NONE is -1,
    /// so CONE is 0.
    /// </summary>
    public enum GamepadCursorMode {
        NONE = -1,
        CONE,
        GRID,
        STARMAP,
        PAUSE_MENU
    }
    /// <summary>
    /// Reset to CONE at the start of each Update. The page manager can override it, and a showing
    /// pause menu overrides both.
    /// </summary>
    public static GamepadCursorMode gamepadCursorMode = GamepadCursorMode.NONE;

    /// <summary>
    /// In GRID mode, distance off the stick's axis is multiplied by this weight. With 200000, a
    /// point one unit off-axis costs as much as one 200000 units along the axis, so points in line
    /// with the cursor win.
    /// </summary>
    public static float gridCursorAxisBias = 200000f;
    private static Vector3 lastMousePosition = Vector3.zero;

    /// <summary>
    /// pos is in screen pixels with y flipped so 0 is the top row, because Update stores
    /// Screen.height - mousePosition.y - 1.
    /// </summary>
    public struct CursorState {
        public Vector2 pos;
        public bool down;
        public bool pressed;
        public bool released;
    }
    public static CursorState currentCursorState;
    /// <summary>
    /// The previous frame's state. getButtonState compares hover against it to fire hover and
    /// unhover sounds once per transition.
    /// </summary>
    public static CursorState lastCursorState;
    /// <summary>
    /// Snapshot taken on the frame the button went down. Buttons, input boxes and mouse sliders
    /// hit-test it so that only a press that began on a control can activate it.
    /// </summary>
    private static CursorState pressedCursorState;
    /// <summary>
    /// Set by getButtonState whenever a widget is hovered. Update reads it to decide whether to
    /// snap the gamepad cursor, and OnPreRender reads it for the soft-cursor colour. It is cleared
    /// at the end of Update.
    /// </summary>
    private static bool cursorOverSomething = false;
    /// <summary>
    /// Stick hold-to-repeat state. A fresh push moves once. The begin cooldown then drains from 1
    /// to 0 over 0.25 s, after which repeats come once per 0.125 s.
    /// </summary>
    private static bool cursorIsPegged = false;
    private static float cursorPegBeginCooldown = 0;
    private static float cursorPegRepeatCooldown = 0;
    private static float cursorPegBeginX = 0;
    private static float cursorPegBeginY = 0;
    /// <summary>
    /// Screen-pixel centres of snap-target widgets. Entries are reused across frames, and only the
    /// first snapPointsInUse are valid. Update consumes them and resets the count.
    /// </summary>
    private static List<Vector2> snapPoints = new List<Vector2>();
    private static int snapPointsInUse = 0;
    /// <summary>
    /// Set to -1 or +1 by Update in PAUSE_MENU mode when a horizontal stick step finds no target.
    /// drawSlider consumes it in gamepad mode to step the hovered slider. It is reset to 0 at the
    /// start of each Update.
    /// </summary>
    private static int sliderInput = 0;

    #region Materials and Textures

    /// <summary>
    /// Draw methods pick among these by the additive, fullAlpha and colorizing flags, or take one
    /// explicitly through drawMaterial.
    /// </summary>
    public Material defaultMaterial;
    public Material colorizeMaterial;
    public Material fullAlphaMaterial;
    public Material additiveMaterial;
    public Material default9SliceMaterial;
    public Material colorize9SliceMaterial;
    public Material additive9SliceMaterial;
    public Material defaultSliderMaterial;
    public Material colorizeSliderMaterial;
    public Material gutterMaterial;
    public Material progressBarMaterial;
    public Material darkenMaterial;
    public Material cutoutMaterial;
    public Material uncutoutMaterial;
    public Material comicPreprocess;
    /// <summary>
    /// A plain texture that drawColor tints. drawMaterial also uses it when no texture is given.
    /// </summary>
    public Texture plainTexture;

    #endregion

    #region Fonts

    [Header("Button")]
    public Sprite buttonSprite;
    public TextMeshPro buttonLabelFont;
    public TextMeshPro buttonLabelLargeFont;
    public float buttonHeight;
    public float minButtonWidth;
    public Vector2 buttonDrop;
    /// <summary>
    /// Used as a Lerp factor between -0.5 and 0.5 of buttonDrop. Mathf.Lerp clamps the factor to
    /// 0..1, so 0 leaves a pressed face where it rests and 1 moves it fully onto the shadow.
    /// </summary>
    public float buttonDepress;
    public Color defaultButtonColor;
    public float toggledButtonBrightness;
    public Color disabledButtonColor;

    /// <summary>
    /// Event names posted to AkSoundEngine. An empty string means no sound, because getButtonState
    /// checks Length before posting.
    /// </summary>
    public string defaultButtonHoverSound;
    public string defaultButtonUnhoverSound;
    public string defaultButtonPressSound;
    public string defaultButtonInactiveHoverSound;
    public string defaultButtonInactiveUnhoverSound;
    public string defaultButtonInactivePressSound;

    /// <summary>
    /// Scales prompt icon width and height inside drawButton and getButtonWidth. drawInputBox draws
    /// prompts at their texture size.
    /// </summary>
    public float controllerShortcutIconScale = 0.5f;
    public float buttonLabelMarginLeft;
    public float buttonLabelMarginRight;
    public float buttonMarginShortcutToLabel = 7f;
    /// <summary>
    /// Distance the prompt icon overlaps the button face. It is added to the label's left margin
    /// and subtracted from the total width.
    /// </summary>
    public float buttonShortcutOverlap = 10f;
    public float buttonLabelY;
    public float buttonSubLabelY;

    [Header("Key Input")]
    public Sprite keyInputSprite;
    public TextMeshPro keyInputFont;
    public float keyInputHeight;

    [Header("Slider")]
    public Sprite sliderSprite;
    public Sprite sliderBar;
    public float sliderBarInset;
    public TextMeshPro sliderLabelFont;
    public TextMeshPro sliderValueFont;
    public float sliderHeight;
    public Vector2 sliderDrop;
    public float sliderDepress;
    public Color defaultSliderColor;
    public Color backgroundSliderColor;
    public Color disabledSliderColor;

    public string defaultSliderHoverSound;
    public string defaultSliderUnhoverSound;
    public string defaultSliderInteractSound;
    public string defaultSliderInactiveHoverSound;
    public string defaultSliderInactiveUnhoverSound;
    public string defaultSliderInactiveInteractSound;

    public float sliderShadowBrightness = 0.1f;
    public float sliderLabelMargin;
    public float sliderLabelY;
    public float sliderValueY;

    [Header("Event Text")]
    public TextMeshPro eventTextFont;
    /// <summary>
    /// Fraction of an event text's life, at its end, over which it fades out.
    /// </summary>
    public float eventTextFadePeriod = 0.25f;
    /// <summary>
    /// UI units the event text rises per unit of age.
    /// </summary>
    public float eventTextSpeed = 10;

    [Header("Tooltip")]
    public TextMeshPro tooltipFont;
    public Vector2 tooltipMargin;
    public Vector2 tooltipPadding;
    public float tooltipTextDrop = 1f;

    [Header("Audio")]
    public string positiveTraitAudio;
    public string negativeTraitAudio;

    [Header("Misc")]
    public ControllerPrompts controllerPromptsPrefab;
    /// <summary>
    /// Rewired player 0, fetched in Start and fetched again in getCursorInputType when the player
    /// reports no last-active controller.
    /// </summary>
    public static Rewired.Player rewiredPlayer;

    /// <summary>
    /// When set, every rendered string also gets a translucent white box over its layout area.
    /// </summary>
    public bool debugTextBoxes = false;

    #endregion

    /// <summary>
    /// Output slot of setLocalCursorPos. Each isUnderCursor call overwrites it, so read it right
    /// after the call that set it.
    /// </summary>
    public static Vector2 localCursorPos = Vector2.zero;

    /// <summary>
    /// Cleared at the end of every OnPreRender, so a lock holds only until the current frame
    /// renders and must be set again each frame.
    /// </summary>
    private static bool inputLocked = false;
    /// <summary>
    /// When false, getButtonState reports IDLE for everything while the pause menu is showing.
    /// </summary>
    private static bool inputWhilePaused = false;

    /// <summary>
    /// Gives each tooltip drawn this frame its own text-builder key. It is reset in Update, so
    /// tooltips drawn in the same order each frame reuse the same builders.
    /// </summary>
    private int tooltipIndex = 0;

    /// <summary>
    /// Cloned TextMeshPro objects keyed by caller-chosen reference strings. Entries are only ever
    /// added, so each distinct reference keeps its own text object for the component's lifetime.
    /// </summary>
    private Dictionary<string, TextMeshPro> textBuilders = new Dictionary<string, TextMeshPro>();

    /// <summary>
    /// Last values given to setClipRect. resumeClipRect restores them, and clearClipRect leaves
    /// them alone so a pause and resume round-trip works.
    /// </summary>
    private static float lastClipRectX = 0;
    private static float lastClipRectY = 0;
    private static float lastClipRectWidth = 0;
    private static float lastClipRectHeight = 0;

    /// <summary>
    /// While true, quad, nine-slice and slider draws use the colorize materials, and colorize()
    /// recolours on the CPU. Pausing keeps the stored colours.
    /// </summary>
    private static bool colorizing = false;
    private static Color colorizeHighlight;
    private static Color colorizeShadow;

    /// <summary>
    /// Material selection flags. In drawTexture additive beats fullAlpha, which beats colorizing.
    /// draw9Slice ignores fullAlpha.
    /// </summary>
    private static bool fullAlpha = false;
    private static bool additive = false;

    #region Initialization

    /// <summary>
    /// Only the winning instance rebuilds the shared static state. Any other copy leaves it
    /// untouched.
    /// </summary>
    void Start() {
        if (checkIsInstance()) {
            commandBuffer = new CommandBuffer();

            quadMesh = buildQuad(1, 1);
            sliceMesh = buildSliceMesh();
            projection = Matrix4x4.identity;
            scale = Matrix4x4.identity;
            offset = Matrix4x4.identity;
            rotation = Matrix4x4.identity;
            properties = new MaterialPropertyBlock();
            sliceProperties = new MaterialPropertyBlock();
            sliderProperties = new MaterialPropertyBlock();
            textProperties = new MaterialPropertyBlock();
            inputOffset = Vector3.zero;
            inputScale = Vector3.one;
            clipRect = Vector4.zero;
            screenClipRect = Vector4.zero;
            usingClipRect = false;
            pressedCursorState = new CursorState();
            currentCursorState = new CursorState();
            lastCursorState = new CursorState();

            rewiredPlayer = Rewired.ReInput.players.GetPlayer(0);
        }
    }

    /// <summary>
    /// Claims the singleton if none is held or the held one's GameObject is inactive in the
    /// hierarchy. It returns false for any other copy, which then does nothing in Start, Update or
    /// OnPreRender.
    /// </summary>
    private bool checkIsInstance() {
        if (instance == null) {
            instance = this;
            return true;
        }
        if (instance == this) {
            return true;
        }
        if (!instance.gameObject.activeInHierarchy) {
            instance = this;
            return true;
        }
        return false;
    }

    public static FUI getInstance() {
        return instance;
    }

    /// <summary>
    /// Vertices go bottom-left, top-left, bottom-right, top-right, and the two triangles are 0-1-2
    /// and 3-2-1. Draws scale y by -height, which flips v = 0 to the larger UI y (lower on screen),
    /// so textures appear upright in the y-down space.
    /// </summary>
    static Mesh buildQuad(float width, float height) {
        Mesh mesh = new Mesh();

        Vector3[] vertices = new Vector3[4];
        float halfHeight = height * 0.5f;
        float halfWidth = width * 0.5f;
        vertices[0] = new Vector3(-halfWidth, -halfHeight, 0);
        vertices[1] = new Vector3(-halfWidth, halfHeight, 0);
        vertices[2] = new Vector3(halfWidth, -halfHeight, 0);
        vertices[3] = new Vector3(halfWidth, halfHeight, 0);

        Vector2[] uvs = new Vector2[vertices.Length];
        uvs[0] = new Vector2(0, 0);
        uvs[1] = new Vector2(0, 1);
        uvs[2] = new Vector2(1, 0);
        uvs[3] = new Vector2(1, 1);

        int[] triangles = new int[6] { 0, 1, 2, 3, 2, 1 };

        Vector3[] normals = new Vector3[vertices.Length];
        for (int n = 0; n < normals.Length; n++) {
            normals[n] = Vector3.forward;
        }

        mesh.vertices = vertices;
        mesh.uv = uvs;
        mesh.triangles = triangles;
        mesh.normals = normals;
        return mesh;
    }

    static Mesh buildSliceMesh() {
        Mesh mesh = new Mesh();

        Vector3[] vertices = new Vector3[36];
        Vector2[] uvs = new Vector2[vertices.Length];

        int i = 0;
        for (int a = 0; a < 3; a++) {
            for (int b = 0; b < 3; b++) {
                for (int j = 0; j < 4; j++) {
                    // j / 2 steps along x and j % 2 along y. This yields the same corner order as
                    // buildQuad, so each cell can reuse its triangle pattern offset by s.
                    int x = a + j / 2;
                    int y = b + j % 2;
                    vertices[i] = new Vector3(x <= 1 ? -0.5f : 0.5f, y <= 1 ? -0.5f : 0.5f, 0);
                    uvs[i] = new Vector2((x <= 1 ? 0 : 1) + (x > 0 && x < 3 ? 2 : 0), (y <= 1 ? 0 : 1) + (y > 0 && y < 3 ? 2 : 0));
                    i++;
                }
            }
        }

        int[] triangles = new int[6 * 9];
        int s = 0;
        int t = 0;
        for (int a = 0; a < 3; a++) {
            for (int b = 0; b < 3; b++) {
                triangles[t] = s;
                triangles[t + 1] = s + 1;
                triangles[t + 2] = s + 2;
                triangles[t + 3] = s + 3;
                triangles[t + 4] = s + 2;
                triangles[t + 5] = s + 1;
                s += 4;
                t += 6;
            }
        }

        Vector3[] normals = new Vector3[vertices.Length];
        for (int n = 0; n < normals.Length; n++) {
            normals[n] = Vector3.forward;
        }

        mesh.vertices = vertices;
        mesh.uv = uvs;
        mesh.triangles = triangles;
        mesh.normals = normals;
        return mesh;
    }

    #endregion

    #region Update

    /// <summary>
    /// Answers once per frame. The result is GAMEPAD only when Rewired's last active controller is
    /// a joystick or a custom controller; anything else, including the keyboard or no player,
    /// counts as MOUSE.
    /// </summary>
    public static CursorInputType getCursorInputType() {
        if (Time.frameCount != lastCursorInputFrame) {
            cursorInputType = CursorInputType.MOUSE;
            if (rewiredPlayer != null) {
                Rewired.Controller controller = rewiredPlayer.controllers.GetLastActiveController();
                if(controller == null) {
                    // Rewired's active controller gets lost sometimes for no particular reason.
                    rewiredPlayer = Rewired.ReInput.players.GetPlayer(0);
                    controller = rewiredPlayer.controllers.GetLastActiveController();
                }
                if (controller != null) {
                    if (controller.type == Rewired.ControllerType.Joystick || controller.type == Rewired.ControllerType.Custom) {
                        cursorInputType = CursorInputType.GAMEPAD;
                    }
                }
            }
            lastCursorInputFrame = Time.frameCount;
        }
        return cursorInputType;
    }

    /// <summary>
    /// Per-frame input step. It runs before the widgets of this frame draw, so it works with the
    /// snap points and hover flag they left in the previous frame.
    /// </summary>
    void Update() {
        if (checkIsInstance()) {
            // OnPreRender adds the buffer each frame, so the previous attachment must be removed
            // first or the camera would run the buffer several times.
            GetComponent<Camera>().RemoveAllCommandBuffers();
            commandBuffer.Clear();
            commandBuffer.SetViewMatrix(Matrix4x4.identity);

            // Clears any clip rect left open by the previous frame so it cannot leak into this
            // frame's draws.
            clearClipRect();

            // Copy last frame's state before overwriting, so hover enter and leave can be
            // detected.
            lastCursorState = currentCursorState;
            currentCursorState.pressed = cursorPressed;
            currentCursorState.released = cursorReleased;
            currentCursorState.down = cursorDown;
            if (currentCursorState.pressed) {
                pressedCursorState = currentCursorState;
            }
            sliderInput = 0;

            tooltipIndex = 0;

            // Precedence, lowest to highest: CONE by default, the page manager's choice, then
            // PAUSE_MENU whenever the pause menu is showing.
            gamepadCursorMode = GamepadCursorMode.CONE;

            PageManager pageManager = PageManager.master;
            if (pageManager != null) {
                gamepadCursorMode = pageManager.getGamepadCursorMode();
            }
            if (PauseMenu.hasInstance && PauseMenu.instance.isShowing()) {
                gamepadCursorMode = GamepadCursorMode.PAUSE_MENU;
            }

            // A moving mouse takes over the cursor. The stick is read only when the mouse is still
            // and the game has not locked the cursor.
            if (Input.mousePresent && Input.mousePosition != lastMousePosition) {
                lastMousePosition = Input.mousePosition;
                currentCursorState.pos.x = lastMousePosition.x;
                currentCursorState.pos.y = Screen.height - lastMousePosition.y - 1;
            } else if (!vp_Utility.LockCursor) {
                float x = vp_Input.GetAxisRaw("Horizontal Menu");
                float y = -vp_Input.GetAxisRaw("Vertical Menu");
                // Dead zone of radius 0.4. Beyond it the stick is normalised to a unit direction,
                // so only its angle matters from here on.
                float rsq = x * x + y * y;
                bool cursorMoved = false;
                if (rsq > 0.4f * 0.4f) {
                    float r = 1.0f / Mathf.Sqrt(rsq);
                    x *= r;
                    y *= r;

                    // First push past the dead zone moves at once and arms the 0.25 s begin delay.
                    if (!cursorIsPegged) {
                        cursorIsPegged = true;
                        cursorMoved = true;
                        cursorPegBeginCooldown = 1;
                        cursorPegBeginX = x;
                        cursorPegBeginY = y;
                    } else {
                        bool newDirection = false;
                        // In GRID and PAUSE_MENU, swinging the stick to the other dominant axis
                        // with more than 0.8 deflection counts as a fresh push. It moves
                        // immediately instead of waiting out the delay.
                        if (gamepadCursorMode == GamepadCursorMode.GRID || gamepadCursorMode == GamepadCursorMode.PAUSE_MENU) {
                            if ((Mathf.Abs(x) > Mathf.Abs(y) != Mathf.Abs(cursorPegBeginX) > Mathf.Abs(cursorPegBeginY)) && Mathf.Max(Mathf.Abs(x), Mathf.Abs(y)) > 0.8f) {
                                newDirection = true;
                            }
                        }
                        if (newDirection) {
                            cursorMoved = true;
                            cursorPegBeginCooldown = 1;
                            cursorPegBeginX = x;
                            cursorPegBeginY = y;
                        } else if (cursorPegBeginCooldown > 0) {
                            // Drains 1 per 0.25 s of unscaled time. At 60 fps that is about 0.067
                            // per frame, so the first repeat comes after roughly 15 frames.
                            cursorPegBeginCooldown = Mathf.Max(cursorPegBeginCooldown - Time.unscaledDeltaTime / 0.25f, 0);
                            if (cursorPegBeginCooldown <= 0) {
                                cursorPegRepeatCooldown = 1;
                                cursorMoved = true;
                            }
                        } else {
                            // Mathf.Max stops the value at 0, so the loop adds 1 just once and the
                            // cursor steps at most once per frame, even after a long frame.
                            cursorPegRepeatCooldown = Mathf.Max(cursorPegRepeatCooldown - Time.unscaledDeltaTime / 0.125f, 0);
                            while (cursorPegRepeatCooldown <= 0) {
                                cursorPegRepeatCooldown++;
                                cursorMoved = true;
                            }
                        }
                    }
                } else {
                    cursorIsPegged = false;
                }

                if (cursorMoved) {
                    // STARMAP skips snapping entirely and forwards the raw direction to the star
                    // map.
                    if (gamepadCursorMode != GamepadCursorMode.STARMAP) {
                        bool relevant = false;
                        float bestDist = 0;
                        float cx = 0;
                        float cy = 0;
                        Vector2 bestPos = Vector2.zero;

                        bool backup = false;

                        // Every mode keeps one best candidate: relevant marks a proper hit, and
                        // bestDist holds its score. CONE also keeps a weaker backup.
                        for (int i = 0; i < snapPointsInUse; i++) {
                            Vector2 pos = snapPoints[i];
                            switch (gamepadCursorMode) {
                                // Prefers the nearest point within the cone dot > 0.9 (about 26°
                                // either side of the stick). Only if none exists does it fall back
                                // to the nearest point with dot > 0.1 (about 84°). A point exactly
                                // at the cursor yields NaN from the zero-length normalise, which
                                // fails both tests, so it is skipped.
                                case GamepadCursorMode.CONE:
                                    rsq = Mathf.Pow(currentCursorState.pos.x - pos.x, 2) + Mathf.Pow(currentCursorState.pos.y - pos.y, 2);
                                    if (!relevant || bestDist > rsq) {
                                        cx = pos.x - currentCursorState.pos.x;
                                        cy = pos.y - currentCursorState.pos.y;
                                        float r = 1.0f / Mathf.Sqrt(cx * cx + cy * cy);
                                        cx *= r;
                                        cy *= r;
                                        float dot = x * cx + y * cy;
                                        if (dot > 0.9f) {
                                            bestDist = rsq;
                                            bestPos = pos;
                                            relevant = true;
                                        } else if (!relevant && dot > 0.1f) {
                                            if (!backup || bestDist > rsq) {
                                                bestDist = rsq;
                                                bestPos = pos;
                                                backup = true;
                                            }
                                        }
                                    }
                                    break;
                                // Snaps the stick to its dominant axis. Points strictly ahead on
                                // that axis are then scored by a weighted Manhattan distance.
                                // Example: stick right at (100,100); (300,100) costs 200, while
                                // (150,110) costs 50 + 10×200000, so (300,100) wins.
                                case GamepadCursorMode.GRID:
                                    float xf = 1;
                                    float yf = 1;
                                    if (Mathf.Abs(x) >= Mathf.Abs(y)) {
                                        // x and y are rewritten to ±1 or 0 inside the loop. Later
                                        // iterations repeat the same result, and the PAUSE_MENU
                                        // slider fallback reads this snapped x after the loop.
                                        x = Mathf.Sign(x);
                                        y = 0;
                                        yf = gridCursorAxisBias;
                                    } else {
                                        x = 0;
                                        y = Mathf.Sign(y);
                                        xf = gridCursorAxisBias;
                                    }
                                    rsq = Mathf.Abs(currentCursorState.pos.x - pos.x) * xf + Mathf.Abs(currentCursorState.pos.y - pos.y) * yf;
                                    if (!relevant || bestDist > rsq) {
                                        cx = pos.x - currentCursorState.pos.x;
                                        cy = pos.y - currentCursorState.pos.y;
                                        if (x * cx + y * cy > 0) {
                                            bestDist = rsq;
                                            bestPos = pos;
                                            relevant = true;
                                        }
                                    }
                                    break;
                                // Horizontal moves only consider points on exactly the same row
                                // and take the nearest one ahead. Vertical moves take the nearest
                                // row ahead, and on a tie in distance they prefer a point in the
                                // cursor's own column.
                                case GamepadCursorMode.PAUSE_MENU:
                                    if (Mathf.Abs(x) >= Mathf.Abs(y)) {
                                        x = Mathf.Sign(x);
                                        y = 0;
                                        if (currentCursorState.pos.y == pos.y) {
                                            cx = pos.x - currentCursorState.pos.x;
                                            rsq = Mathf.Abs(cx);
                                            if (!relevant || bestDist > rsq) {
                                                if (cx * x > 0) {
                                                    bestDist = rsq;
                                                    bestPos = pos;
                                                    relevant = true;
                                                }
                                            }
                                        }
                                    } else {
                                        x = 0;
                                        y = Mathf.Sign(y);
                                        cy = pos.y - currentCursorState.pos.y;
                                        rsq = Mathf.Abs(cy);
                                        if (!relevant || bestDist > rsq || (bestDist == rsq && pos.x == currentCursorState.pos.x)) {
                                            if (cy * y > 0) {
                                                bestDist = rsq;
                                                bestPos = pos;
                                                relevant = true;
                                            }
                                        }
                                    }
                                    break;

                            }
                        }

                        // Clamped to the screen so a snap point outside the window cannot push the
                        // cursor off it.
                        if (relevant || backup) {
                            currentCursorState.pos.x = Mathf.Clamp(bestPos.x, 0, Screen.width);
                            currentCursorState.pos.y = Mathf.Clamp(bestPos.y, 0, Screen.height);
                        } else if (gamepadCursorMode == GamepadCursorMode.PAUSE_MENU && x != 0) {
                            sliderInput = x < 0 ? -1 : 1;
                        }
                    } else {
                        StarMap starMap = StarMap.getInstance();
                        if (starMap != null) {
                            starMap.onGamepadMotion(x, y);
                        }
                    }
                }
            }

            // With a gamepad in GRID or PAUSE_MENU, a cursor that hovered nothing last frame jumps
            // to the nearest snap point by straight-line distance. The cursor therefore cannot
            // rest over empty space.
            if (gamepadCursorMode == GamepadCursorMode.GRID || gamepadCursorMode == GamepadCursorMode.PAUSE_MENU) {
                if (!cursorOverSomething) {
                    if (getCursorInputType() == CursorInputType.GAMEPAD) {
                        Vector2 bestPos = Vector2.zero;
                        bool relevant = false;
                        float bestDist = 0;
                        for (int i = 0; i < snapPointsInUse; i++) {
                            Vector2 pos = snapPoints[i];
                            float rsq = (currentCursorState.pos - pos).sqrMagnitude;
                            if (!relevant || rsq < bestDist) {
                                bestPos = pos;
                                bestDist = rsq;
                                relevant = true;
                            }
                        }
                        if (relevant) {
                            currentCursorState.pos = bestPos;
                        }
                    }
                }
            }

            // Per-frame collections are emptied here. Widget calls made after this repopulate them
            // before the next Update reads them.
            cursorOverSomething = false;
            snapPointsInUse = 0;
        }
    }

    /// <summary>
    /// Render step for the winning instance. It pushes global shader values, lets the dialogs draw,
    /// applies the default projection, adds the cursor and the full-screen pass, and finally hands
    /// the buffer to the camera.
    /// </summary>
    void OnPreRender() {
        if (checkIsInstance()) {
            Shader.SetGlobalFloat("_Gamma", Options.instance.gammaRenderValue);
            if (DemoRestartDialog.hasInstance) {
                DemoRestartDialog.instance.draw();
            }
            if (PauseMenu.hasInstance) {
                PauseMenu.instance.draw();
            } else {
                Shader.SetGlobalFloat("_GutterBrightness", Options.instance.gutterBrightnessRenderValue);
            }
            Shader.SetGlobalFloat("_FloorShine", CampaignMode.hasModifier(CampaignMode.Modifier.Key.PERMANENTLY_SLIPPERY_PLAYER) ? 1 : 0);

            // Resets the projection to the plain UI mapping with no zoom or scroll before the
            // cursor and full-screen pass are recorded.
            setProjection();

            bool showSystemCursor = false;
            if (!vp_Utility.LockCursor) {
                if (getCursorInputType() == CursorInputType.GAMEPAD) {
                    if (ConsoleCommands.showSoftCursor) {
                        Color cursorColor = Color.red;
                        if (cursorOverSomething) {
                            cursorColor = currentCursorState.down ? Color.green : Color.yellow;
                        }
                        // Converts the cursor from pixels to UI units with the same factor as
                        // width, REFERENCE_HEIGHT / Screen.height. Example: on 2560x1440 the
                        // factor is 0.75, so pixel (1280,720) draws at (960,540).
                        drawColor(cursorColor, currentCursorState.pos.x * REFERENCE_HEIGHT / Screen.height, currentCursorState.pos.y * REFERENCE_HEIGHT / Screen.height, 10, 10);
                    }
                } else {
                    showSystemCursor = true;
                }
            }
            // Writes Cursor.visible only on a change. The system cursor shows only for mouse input
            // when the cursor is not locked.
            if (Cursor.visible != showSystemCursor) {
                Cursor.visible = showSystemCursor;
            }

            // Covers the whole UI area, centred at half width and half height. It is recorded
            // after everything drawn so far.
            drawMaterial(comicPreprocess, width * 0.5f, height * 0.5f, Color.white, width, height);
            GetComponent<Camera>().AddCommandBuffer(CameraEvent.BeforeImageEffects, commandBuffer);
            // The input lock ends here every frame, after all of this frame's widgets have been
            // hit-tested.
            setInputLock(false);
        }
    }

    private static Vector2 tempVec2 = Vector2.zero;

    /// <summary>
    /// Inverse of the projection's zoom and scroll. Example: a 1920-wide UI with xScale 2
    /// (inputScale.x 0.5) and no scroll maps pixel 1440 to (0.75 - 0.5) × 0.5 × 1920 + 960 = 1200,
    /// which the projection maps back to pixel 1440.
    /// </summary>
    public static void setLocalCursorPos (Vector2 worldCursorPos) {
        localCursorPos.x = (((worldCursorPos.x / Screen.width) - 0.5f) * inputScale.x) * width + width * 0.5f + inputOffset.x;
        localCursorPos.y = (((worldCursorPos.y / Screen.height) - 0.5f) * inputScale.y) * height + height * 0.5f + inputOffset.y;
    }

    /// <summary>
    /// True only on the frame the left mouse button or the Accept1 action goes down.
    /// </summary>
    public static bool cursorPressed {
        get {
            return (Input.GetMouseButtonDown(0) || vp_Input.GetButtonDown("Accept1"));
        }
    }

    /// <summary>
    /// True only on the frame either one comes up.
    /// </summary>
    public static bool cursorReleased {
        get {
            return (Input.GetMouseButtonUp(0) || vp_Input.GetButtonUp("Accept1"));
        }
    }

    /// <summary>
    /// True on every frame either one is held.
    /// </summary>
    public static bool cursorDown {
        get {
            return (Input.GetMouseButton(0) || vp_Input.GetButton("Accept1"));
        }
    }

    /// <summary>
    /// Hit-tests a rectangle in UI units (top &lt; bottom, since y grows down) and returns flags
    /// for this frame. It also plays hover, unhover and press sounds, and may register the
    /// rectangle's centre as a gamepad snap point. It returns IDLE while input is locked or the
    /// pause menu shows, unless inputWhilePaused is set.
    /// </summary>
    public static ButtonState getButtonState(float left, float right, float top, float bottom, string hoverSound = "", string unhoverSound = "", string pressSound = "", bool isSnapTarget = false, string shortcutInput = null) {
        if (!inputWhilePaused && PauseMenu.hasInstance && PauseMenu.instance.isShowing()) {
            return ButtonState.IDLE;
        }
        if (inputLocked) {
            return ButtonState.IDLE;
        }
        bool hover = false;
        bool lastHover = false;
        // With a gamepad and a shortcut action, the button answers only to that action and returns
        // early with SHORTCUT set. If the action is untouched this frame, hover stays false and
        // the cursor is ignored for this button.
        if (shortcutInput != null && getCursorInputType() == CursorInputType.GAMEPAD) {
            ButtonState state = ButtonState.IDLE;
            if (vp_Input.GetButtonDown(shortcutInput)) {
                if (pressSound.Length > 0) {
                    AkSoundEngine.PostEvent(pressSound, instance.gameObject);
                }
                state |= ButtonState.PRESSED;
                state |= ButtonState.DOWN;
                state |= ButtonState.HOVER;
                state |= ButtonState.SHORTCUT;
                return state;
            }
            if (vp_Input.GetButton(shortcutInput)) {
                state |= ButtonState.DOWN;
                state |= ButtonState.HOVER;
                state |= ButtonState.SHORTCUT;
                return state;
            }
            if (vp_Input.GetButtonUp(shortcutInput)) {
                state |= ButtonState.RELEASED;
                state |= ButtonState.HOVER;
                state |= ButtonState.SHORTCUT;
                return state;
            }
        } else {
            // The current and previous hover are both tested with the current clip rect and
            // projection, so a change in either can also fire the enter or leave sounds.
            hover = isUnderCursor(left, right, top, bottom, currentCursorState);
            lastHover = isUnderCursor(left, right, top, bottom, lastCursorState);
        }

        ButtonState returnState = ButtonState.IDLE;
        if (hover) {
            returnState |= ButtonState.HOVER;
            if (currentCursorState.down) {
                returnState |= ButtonState.DOWN;
            }
            if (currentCursorState.pressed) {
                returnState |= ButtonState.PRESSED;
            }
            if (currentCursorState.released) {
                returnState |= ButtonState.RELEASED;
            }
            // Tells Update and OnPreRender that the cursor rests on a widget.
            cursorOverSomething = true;
        }

        if (hover && !lastHover && hoverSound.Length > 0) {
            AkSoundEngine.PostEvent(hoverSound, instance.gameObject);
        }

        if (lastHover && !hover && unhoverSound.Length > 0) {
            AkSoundEngine.PostEvent(unhoverSound, instance.gameObject);
        }

        if ((returnState & ButtonState.PRESSED) > 0 && pressSound.Length > 0) {
            AkSoundEngine.PostEvent(pressSound, instance.gameObject);
        }

        // A hovered widget is not registered, so the gamepad cursor moves away from the control it
        // is on. Under a clip rect, a widget whose centre is outside the rect is left out, so
        // scrolled-away items cannot be reached.
        if (isSnapTarget && !hover) {
            bool hide = false;
            if (usingClipRect) {
                tempVec2.x = (left + right) * 0.5f;
                tempVec2.y = (top + bottom) * 0.5f;
                if (tempVec2.x < screenClipRect.x || tempVec2.x > screenClipRect.y || tempVec2.y < screenClipRect.z || tempVec2.y > screenClipRect.w) {
                    hide = true;
                }
            }

            if (!hide) {
                addSnapPoint((left + right) * 0.5f, (top + bottom) * 0.5f);
            }
        }

        return returnState;
    }

    /// <summary>
    /// Grows the list only when more points are needed than ever before, reusing old entries
    /// otherwise. It converts UI units to pixels as the inverse of setLocalCursorPos. Example: UI x
    /// 1200 with inputScale.x 0.5 and width 1920 gives ((1200 - 960) / 960 + 0.5) × 1920 = 1440.
    /// </summary>
    private static void addSnapPoint (float x, float y) {
        snapPointsInUse++;
        while (snapPoints.Count < snapPointsInUse) {
            snapPoints.Add(new Vector2());
        }
        Vector2 tempVec2 = snapPoints[snapPointsInUse - 1];
        tempVec2.x = (((x - inputOffset.x - width * 0.5f) / (inputScale.x * width)) + 0.5f) * Screen.width;
        tempVec2.y = (((y - inputOffset.y - height * 0.5f) / (inputScale.y * height)) + 0.5f) * Screen.height;
        snapPoints[snapPointsInUse - 1] = tempVec2;
    }

    /// <summary>
    /// Edges are inclusive. It fails whenever the window lacks focus (except on consoles), input is
    /// locked, or the point falls outside an active clip rect. As a side effect it leaves the
    /// mapped point in localCursorPos.
    /// </summary>
    public static bool isUnderCursor(float left, float right, float top, float bottom, CursorState cursorState) {
        if (!Application.isFocused && !Application.isConsolePlatform) {
            return false;
        }
        if (inputLocked) {
            return false;
        }
        setLocalCursorPos(cursorState.pos);
        if (usingClipRect) {
            if (localCursorPos.x < screenClipRect.x || localCursorPos.x > screenClipRect.y || localCursorPos.y < screenClipRect.z || localCursorPos.y > screenClipRect.w) {
                return false;
            }
        }
        return !(localCursorPos.x < left || localCursorPos.x > right || localCursorPos.y < top || localCursorPos.y > bottom);
    }

    #endregion

    #region Rendering

    /// <summary>
    /// Sets zoom and scroll for the draws that follow. The render mapping is clip x = xScale × (2(x
    /// - xScroll) / width - 1) and clip y = yScale × (1 - 2(y - yScroll) / height), so zoom is
    /// about UI point xScroll + width/2. With inputOnly set, only the cursor mapping changes. A
    /// clip rect set afterwards uses this projection, so call this first.
    /// </summary>
    public static void setProjection(float xScale = 1, float yScale = 1, float xScroll = 0, float yScroll = 0, bool inputOnly = false, bool fixedRatio = false) {
        inputScale.x = 1.0f / xScale;
        inputScale.y = 1.0f / yScale;
        inputOffset = new Vector3(xScroll, yScroll, 0.0f);
        // The parameter hides the static field of the same name, so the class name is needed to
        // store it.
        FUI.fixedRatio = fixedRatio;

        if (!inputOnly) {
            projection.m00 = (2.0f / width) * xScale;
            projection.m11 = (-2.0f / height) * yScale;
            projection.m03 = -xScale * (1.0f + (2 * xScroll) / width);
            projection.m13 = yScale * (1.0f + (2 * yScroll) / height);

            commandBuffer.SetProjectionMatrix(projection);
        }
    }

    /// <summary>
    /// Example: 1280x1024 gives 1280 × 1080 / 1024 = 1350 units. In fixed-ratio mode it is 1920
    /// whatever the screen, so other aspects stretch.
    /// </summary>
    public static float width {
        get { return fixedRatio ? REFERENCE_WIDTH : (Screen.width * REFERENCE_HEIGHT / Screen.height); }
    }

    public static float height {
        get { return REFERENCE_HEIGHT; }
    }

    public static float gutter {
        get { return 10; }
    }

    /// <summary>
    /// A cheap cull in clip space that ignores clip rects. It treats the item as a square with
    /// half-size (width + height) / 2. That is never less than half the diagonal sqrt(w² + h²) / 2,
    /// so any rotation of the box stays covered.
    /// </summary>
    public static bool onScreen(float x, float y, float width, float height) {
        float extent = (width + height)*0.5f;
        float y1 = (y + extent) * projection.m11 + projection.m13;
        float y2 = (y - extent) * projection.m11 + projection.m13;
        float x1 = (x + extent) * projection.m00 + projection.m03;
        float x2 = (x - extent) * projection.m00 + projection.m03;
        return (Mathf.Max(y1,y2) >= -1 && Mathf.Min(y1,y2) <= 1 && Mathf.Max(x1,x2) >= -1 && Mathf.Min(x1,x2) <= 1);
    }

    public static void setInputLock(bool locked) {
        inputLocked = locked;
    }
    
    public static bool getInputLock() {
        return inputLocked;
    }

    public static void setInputWhilePaused(bool allow) {
        inputWhilePaused = allow;
    }

    public static bool getInputWhilePaused() {
        return inputWhilePaused;
    }

    /// <summary>
    /// These overloads default to white, no rotation and the texture's own pixel size.
    /// </summary>
    public static void drawTexture(Texture texture, float x, float y) {
        drawTexture(texture, x, y, Color.white);
    }

    public static void drawTexture(Texture texture, float x, float y, Color color) {
        drawTexture(texture, x, y, color, 0.0f);
    }

    public static void drawTexture(Texture texture, float x, float y, Color color, float width, float height) {
        drawTexture(texture, x, y, color, width, height, 0.0f);
    }

    public static void drawTexture(Texture texture, float x, float y, Color color, float angle) {
        drawTexture(texture, x, y, color, texture.width, texture.height, angle);
    }

    /// <summary>
    /// (x, y) is the centre in UI units and angle is in radians. The quad is scaled to size with y
    /// flipped, rotated, then moved to the centre. The material is chosen by additive, then
    /// fullAlpha, then colorizing, otherwise default.
    /// </summary>
    public static void drawTexture(Texture texture, float x, float y, Color color, float width, float height, float angle) {
        if (!onScreen(x, y, width, height)) {
            return;
        }
        scale.m00 = width;
        scale.m11 = -height;

        if (angle != 0.0f) {
            var s = Mathf.Sin(angle);
            var c = Mathf.Cos(angle);
            rotation.m00 = c;
            rotation.m01 = s;
            rotation.m10 = -s;
            rotation.m11 = c;
        } else {
            rotation.m00 = 1.0f;
            rotation.m01 = 0.0f;
            rotation.m10 = 0.0f;
            rotation.m11 = 1.0f;
        }

        offset.m03 = x;
        offset.m13 = y;

        properties.SetColor("_Color", color);
        properties.SetTexture("_MainTex", texture);

        commandBuffer.DrawMesh(quadMesh, offset * rotation * scale, additive ? instance.additiveMaterial : (fullAlpha ? instance.fullAlphaMaterial : (colorizing ? instance.colorizeMaterial : instance.defaultMaterial)), 0, -1, properties);
    }

    /// <summary>
    /// Picks the colorize or default slider material. The additive and fullAlpha flags do not apply
    /// here.
    /// </summary>
    public static void drawSlider(Sprite sprite, float x, float y, float left, float right, Color color, float width, float height, float angle = 0.0f) {
        drawSlider(colorizing ? instance.colorizeSliderMaterial : instance.defaultSliderMaterial, sprite, x, y, left, right, color, width, height, angle);
    }

    /// <summary>
    /// Same transform as drawTexture, but skips zero sizes, since the border maths below divides by
    /// width and height.
    /// </summary>
    public static void drawSlider(Material material, Sprite sprite, float x, float y, float left, float right, Color color, float width, float height, float angle = 0.0f) {
        if (!onScreen(x, y, width, height)) {
            return;
        }
        if (width == 0 || height == 0) {
            return;
        }
        scale.m00 = width;
        scale.m11 = -height;
        if (angle != 0.0f) {
            var s = Mathf.Sin(angle);
            var c = Mathf.Cos(angle);
            rotation.m00 = c;
            rotation.m01 = s;
            rotation.m10 = -s;
            rotation.m11 = c;
        } else {
            rotation.m00 = 1.0f;
            rotation.m01 = 0.0f;
            rotation.m10 = 0.0f;
            rotation.m11 = 1.0f;
        }
        offset.m03 = x;
        offset.m13 = y;

        Vector4 uvs = DataUtility.GetInnerUV(sprite);
        // wMod is texture pixels per drawn unit.
        float wMod = sprite.texture.width / width;
        float hMod = sprite.texture.height / height;

        sliderProperties.SetColor("_Color", color);
        sliderProperties.SetTexture("_MainTex", sprite.texture);
        sliderProperties.SetVector("_InnerUVs", uvs);
        // Simplified, the inner left edge is -0.5 + uvs.x × wMod and the inner right edge is 0.5 -
        // (1 - uvs.z) × wMod, so borders keep their pixel size at any scale. Example: a 64-px
        // texture with inner UVs 0.25..0.75 drawn 256 wide gives ±0.4375, which is 16 units in
        // from each side.
        sliderProperties.SetVector("_InnerPos", new Vector4(-0.5f * (1 - wMod) + (uvs.x - 0.5f) * wMod, -0.5f * (1 - hMod) + (uvs.y - 0.5f) * hMod, 0.5f * (1 - wMod) + (uvs.z - 0.5f) * wMod, 0.5f * (1 - hMod) + (uvs.w - 0.5f) * hMod));

        sliderProperties.SetFloat("_Left", left);
        sliderProperties.SetFloat("_Right", right);

        commandBuffer.DrawMesh(sliceMesh, offset * rotation * scale, material, 0, -1, sliderProperties);
    }

    /// <summary>
    /// Picks the additive, colorize or default nine-slice material in that order. fullAlpha does
    /// not apply.
    /// </summary>
    public static void draw9Slice(Sprite sprite, float x, float y, Color color, float width, float height, float angle = 0.0f) {
        draw9Slice(additive ? instance.additive9SliceMaterial : (colorizing ? instance.colorize9SliceMaterial : instance.default9SliceMaterial), sprite, x, y, color, width, height, angle);
    }

    /// <summary>
    /// Same maths as the explicit-material drawSlider, using the nine-slice property block and no
    /// _Left/_Right values.
    /// </summary>
    public static void draw9Slice(Material material, Sprite sprite, float x, float y, Color color, float width, float height, float angle = 0.0f) {
        if (!onScreen(x, y, width, height)) {
            return;
        }
        if (width == 0 || height == 0) {
            return;
        }
        scale.m00 = width;
        scale.m11 = -height;
        if (angle != 0.0f) {
            var s = Mathf.Sin(angle);
            var c = Mathf.Cos(angle);
            rotation.m00 = c;
            rotation.m01 = s;
            rotation.m10 = -s;
            rotation.m11 = c;
        } else {
            rotation.m00 = 1.0f;
            rotation.m01 = 0.0f;
            rotation.m10 = 0.0f;
            rotation.m11 = 1.0f;
        }
        offset.m03 = x;
        offset.m13 = y;

        Vector4 uvs = DataUtility.GetInnerUV(sprite);
        float wMod = sprite.texture.width / width;
        float hMod = sprite.texture.height / height;

        sliceProperties.SetColor("_Color", color);
        sliceProperties.SetTexture("_MainTex", sprite.texture);
        sliceProperties.SetVector("_InnerUVs", uvs);
        sliceProperties.SetVector("_InnerPos", new Vector4(-0.5f * (1 - wMod) + (uvs.x - 0.5f) * wMod, -0.5f * (1 - hMod) + (uvs.y - 0.5f) * hMod, 0.5f * (1 - wMod) + (uvs.z - 0.5f) * wMod, 0.5f * (1 - hMod) + (uvs.w - 0.5f) * hMod));

        commandBuffer.DrawMesh(sliceMesh, offset * rotation * scale, material, 0, -1, sliceProperties);
    }

    public static void drawColor(Color color, Rect rect) {
        drawColor(color, rect.x, rect.y, rect.width, rect.height);
    }

    /// <summary>
    /// A solid rectangle: the plain texture tinted by color. It goes through drawTexture, so the
    /// additive, full-alpha and colorize flags apply.
    /// </summary>
    public static void drawColor(Color color, float x, float y, float width, float height) {
        drawTexture(instance.plainTexture, x, y, color, width, height);
    }

    public static void drawColor(Color color, float x, float y, float width, float height, float angle) {
        drawTexture(instance.plainTexture, x, y, color, width, height, angle);
    }

    public static void drawMaterial(Material material, float x, float y, Color color, float width, float height, Texture texture = null) {
        drawMaterial(material, x, y, color, width, height, 0.0f, texture);
    }

    /// <summary>
    /// A quad drawn with a caller-supplied material. It shares the quad property block, so the
    /// current clip rect and colorize colours still reach the shader.
    /// </summary>
    public static void drawMaterial(Material material, float x, float y, Color color, float width, float height, float angle, Texture texture = null) {
        if (!onScreen(x, y, width, height)) {
            return;
        }
        scale.m00 = width;
        scale.m11 = -height;

        if (angle != 0.0f) {
            var s = Mathf.Sin(angle);
            var c = Mathf.Cos(angle);
            rotation.m00 = c;
            rotation.m01 = s;
            rotation.m10 = -s;
            rotation.m11 = c;
        } else {
            rotation.m00 = 1.0f;
            rotation.m01 = 0.0f;
            rotation.m10 = 0.0f;
            rotation.m11 = 1.0f;
        }

        offset.m03 = x;
        offset.m13 = y;

        properties.SetColor("_Color", color);
        properties.SetTexture("_MainTex", texture == null ? instance.plainTexture : texture);

        commandBuffer.DrawMesh(quadMesh, offset * rotation * scale, material, 0, -1, properties);
    }

    public static void drawGutter(float x, float y, float width, float height) {
        drawMaterial(instance.gutterMaterial, x, y, Color.white, width, height);
    }

    /// <summary>
    /// Progress reaches progressBarMaterial through the colour's alpha, squeezed into the span
    /// inside the padding. Example: a texture 200 wide with padding 10 gives factor 0.9, so
    /// progress 0 → 0.05, 0.5 → 0.5 and 1 → 0.95.
    /// </summary>
    public static void drawProgressBar(Texture texture, float x, float y, Color color, float padding, float progress) {
        color.a = (progress - 0.5f) * ((texture.width - padding - padding) / texture.width) + 0.5f;
        drawMaterial(instance.progressBarMaterial, x, y, color, texture.width, texture.height, texture);
    }

    /// <summary>
    /// Must match drawButton's width rule. It also lays out under the same reference key, so it
    /// shares that button's text builder. Example: minimum 200, label 100, margins 20 + 20, and a
    /// 64-px prompt at 0.5 scale with overlap 10 gives max(200, 140) + 32 - 10 = 222.
    /// </summary>
    public static float getButtonWidth(string label, string shortcutInput = null, bool prelocalised = false, bool bigbutton = false) {
        string referenceLabel;
        if (bigbutton) {
            referenceLabel = "big-button-label-" + label;
        } else {
            referenceLabel = "button-label-" + label;
        }
        if (!prelocalised) {
            label = label == null ? string.Empty : ScriptLocalization.Get(label);
        }
        float labelWidth;
        if (bigbutton) {
            labelWidth = stringSize(instance.buttonLabelLargeFont, label, referenceLabel).x;
        } else {
            labelWidth = stringSize(instance.buttonLabelFont, label, referenceLabel).x;
        }

        Texture promptTexture = null;
        float promptWidth = 0;
        float labelMarginLeft = instance.buttonLabelMarginLeft;
        float promptOffset = 0;
        if (usingControllerPrompts() && shortcutInput != null) {
            promptTexture = instance.controllerPromptsPrefab.getPromptTexture(shortcutInput);
            if (promptTexture != null) {
                promptWidth = promptTexture.width * instance.controllerShortcutIconScale;
                labelMarginLeft = instance.buttonMarginShortcutToLabel + instance.buttonShortcutOverlap;
                promptOffset = instance.buttonShortcutOverlap;
            }
        }
        return Mathf.Max(instance.minButtonWidth, labelWidth + labelMarginLeft + instance.buttonLabelMarginRight) + promptWidth - promptOffset;
    }

    /// <summary>
    /// Draws a button and returns true on the frame a release lands on it, provided the press began
    /// on it. An active clip rect is paused for the whole call, so the button is neither clipped
    /// nor hidden from the gamepad. It is restored before returning.
    /// </summary>
    public static bool drawButton(string label, string subLabel, float x, float y, float xAnchor, float yAnchor, Color? color = null, bool enabled = true, string hoverSound = null, string unhoverSound = null, string pressSound = null, string tooltip = null, string shortcutInput = null, bool prelocalised = false, float fixWidth = -1, bool toggled = false, bool bigbutton = false) {
        bool renderingClipRect = false;
        if (usingClipRect) {
            pauseClipRect();
            renderingClipRect = true;
        }

        if (inputLocked) {
            enabled = false;
        }
        color = color == null ? instance.defaultButtonColor : color;
        if (hoverSound == null) {
            hoverSound = enabled ? instance.defaultButtonHoverSound : instance.defaultButtonInactiveHoverSound;
        }
        if (unhoverSound == null) {
            unhoverSound = enabled ? instance.defaultButtonUnhoverSound : instance.defaultButtonInactiveUnhoverSound;
        }
        if (pressSound == null) {
            pressSound = enabled ? instance.defaultButtonPressSound : instance.defaultButtonInactivePressSound;
        }

        // The builder key comes from the raw, unlocalised label, so one button keeps the same text
        // object when the language changes.
        string referenceLabel;
        if (bigbutton) {
            referenceLabel = "big-button-label-" + label;
        } else {
            referenceLabel = "button-label-" + label;
        }
        if (!prelocalised) {
            label = label == null ? string.Empty : ScriptLocalization.Get(label);
        }
        float labelWidth;
        if (bigbutton) {
            labelWidth = stringSize(instance.buttonLabelLargeFont, label, referenceLabel).x;
        } else {
            labelWidth = stringSize(instance.buttonLabelFont, label, referenceLabel).x;
        }

        Texture promptTexture = null;
        float promptWidth = 0;
        float labelMarginLeft = instance.buttonLabelMarginLeft;
        float promptOffset = 0;
        if (usingControllerPrompts() && shortcutInput != null) {
            promptTexture = instance.controllerPromptsPrefab.getPromptTexture(shortcutInput);
            if (promptTexture != null) {
                promptWidth = promptTexture.width * instance.controllerShortcutIconScale;
                labelMarginLeft = instance.buttonMarginShortcutToLabel + instance.buttonShortcutOverlap;
                promptOffset = instance.buttonShortcutOverlap;
            }
        }

        // A fixWidth of 0 or more replaces the computed width, which otherwise equals
        // getButtonWidth.
        float buttonWidth = fixWidth >=0 ? fixWidth : Mathf.Max(instance.minButtonWidth, labelWidth + labelMarginLeft + instance.buttonLabelMarginRight) + promptWidth - promptOffset;
        float buttonHeight = instance.buttonHeight;
        if (bigbutton) {
            // Big buttons are 1.25 times taller, for example 60 → 75.
            buttonHeight = instance.buttonHeight * 1.25f;
        }            
        // The anchors place the point (x, y) within the button. For example, xAnchor 0 puts x at
        // the left edge, 0.5 at the centre and 1 at the right edge.
        Rect buttonBounds = new Rect(x - xAnchor * buttonWidth, y - yAnchor * buttonHeight, buttonWidth, buttonHeight);
        Rect drawBounds;
        if (promptWidth == 0) {
            drawBounds = buttonBounds;
        } else {
            // With a prompt, the visible face starts promptWidth - overlap to the right, so the
            // icon sits at the left and overlaps the face by buttonShortcutOverlap. The hit area
            // remains the full buttonBounds.
            float markedShortcutWarp = promptWidth - instance.buttonShortcutOverlap;
            drawBounds = new Rect(x - xAnchor * buttonWidth + markedShortcutWarp, y - yAnchor * buttonHeight, buttonWidth - markedShortcutWarp, buttonHeight);
        }

        // Only enabled, untoggled buttons without a shortcut become snap targets.
        ButtonState state = getButtonState(buttonBounds.xMin, buttonBounds.xMax, buttonBounds.yMin, buttonBounds.yMax, hoverSound, unhoverSound, pressSound, shortcutInput == null && enabled && !toggled, shortcutInput);
        // A disabled button acts IDLE for visuals and clicks. The tooltip later reads the raw
        // state, so disabled buttons still show their tooltips.
        ButtonState realState = enabled ? state : ButtonState.IDLE;
        bool isDown = false;
        // A press must have started inside the button; dragging onto it with the button held does
        // not count. A shortcut press is taken as down.
        if ((realState & ButtonState.SHORTCUT) == 0) {
            isDown = isUnderCursor(buttonBounds.xMin, buttonBounds.xMax, buttonBounds.yMin, buttonBounds.yMax, pressedCursorState);
        } else {
            isDown = true;
        }
        if (!isDown) {
            realState &= ~(ButtonState.DOWN | ButtonState.PRESSED | ButtonState.RELEASED);
        }

        // The black shadow sits half a drop forward and the face half a drop back. Example with
        // buttonDrop (0,8) and depress 1: shadow at +4, face resting at -4, hovered at -8, pressed
        // at +4 over the shadow.
        Vector2 drop = instance.buttonDrop * +0.5f;
        draw9Slice(instance.buttonSprite, drawBounds.center.x + drop.x, drawBounds.center.y + drop.y, Color.black, drawBounds.width - instance.buttonDrop.x, drawBounds.height - instance.buttonDrop.y);

        Color realColor = color.Value;
        drop = instance.buttonDrop * -0.5f;

        if (enabled) {
            // A toggled button stays sunk and darkened to toggledButtonBrightness times its HSV
            // value, and it ignores hover.
            if (toggled) {
                drop = instance.buttonDrop * Mathf.Lerp(-0.5f, 0.5f, instance.buttonDepress);
                float h;
                float s;
                float v;
                Color.RGBToHSV(color.Value, out h, out s, out v);
                realColor = Color.HSVToRGB(h, s, v * instance.toggledButtonBrightness);
            } else {
                if ((realState & ButtonState.HOVER) != 0 || (realState & ButtonState.DOWN) != 0) {
                    drop = instance.buttonDrop * -1f;
                    if (cursorInputType == CursorInputType.MOUSE) {
                        realColor += Color.white * 0.25f;
                    } else {
                        realColor += Color.white * 0.5f;
                    }
                }
                if ((realState & ButtonState.DOWN) != 0 || (realState & ButtonState.RELEASED) != 0) {
                    drop = instance.buttonDrop * Mathf.Lerp(-0.5f, 0.5f, instance.buttonDepress);
                }
            }
        } else {
            drop = instance.buttonDrop * Mathf.Lerp(-0.5f, 0.5f, instance.buttonDepress);
            realColor = instance.disabledButtonColor;
        }

        draw9Slice(instance.buttonSprite, drawBounds.center.x + drop.x, drawBounds.center.y + drop.y, realColor, drawBounds.width - instance.buttonDrop.x, drawBounds.height - instance.buttonDrop.y);
        if (bigbutton) {
            drawString(instance.buttonLabelLargeFont, label, referenceLabel, drawBounds.center.x + drop.x + labelMarginLeft, drawBounds.center.y + drop.y + instance.buttonLabelY, drawBounds.width, drawBounds.height);
        } else {
            drawString(instance.buttonLabelFont, label, referenceLabel, drawBounds.center.x + drop.x + labelMarginLeft, drawBounds.center.y + drop.y + instance.buttonLabelY, drawBounds.width, drawBounds.height);
        }

        // We have to pause colorizing for the prompt icon:
        bool currentlyColorizing = colorizing;
        if (currentlyColorizing) {
            pauseColorize();
        }
        if (promptTexture != null) {
            drawTexture(promptTexture, buttonBounds.center.x - buttonBounds.width * 0.5f + promptWidth * 0.5f + drop.x, buttonBounds.center.y + drop.y, enabled ? Color.white : Color.black, promptTexture.width * instance.controllerShortcutIconScale, promptTexture.height * instance.controllerShortcutIconScale);
        }
        if (currentlyColorizing) {
            resumeColorize();
        }

        // Flips the tooltip below only when the button's centre is within half a button height of
        // the top of the UI, for example y < 30 for a 60-unit button.
        if (tooltip != null) {
            if ((state & ButtonState.HOVER) > 0) {
                drawToolTip(tooltip, drawBounds.center.x + drop.x, drawBounds.center.y + drop.y, drawBounds.width - instance.buttonDrop.x, drawBounds.height - instance.buttonDrop.y, drawBounds.center.y < buttonHeight * 0.5f ? ToolTipLocation.BELOW : ToolTipLocation.ABOVE);
            }
        }

        bool click = false;
        if ((realState & ButtonState.RELEASED) != 0) {
            click = isDown;
        }

        if (renderingClipRect) {
            resumeClipRect();
        }

        return click;
    }

    /// <summary>
    /// Prompt icons appear only when the console setting allows them and the current input is a
    /// gamepad.
    /// </summary>
    public static bool usingControllerPrompts() {
        return ConsoleCommands.allowPrompts && getCursorInputType() == CursorInputType.GAMEPAD;
    }

    /// <summary>
    /// Sets dirty when the returned index differs from initialValue, and leaves it unchanged
    /// otherwise.
    /// </summary>
    public static int drawSlider(int initialValue, string label, string[] values, float x, float y, float width, ref bool dirty, float thumbWidth = -1, Color? color = null, bool enabled = true, string hoverSound = null, string unhoverSound = null, string interactSound = null, string tooltip = null, bool prelocalised = false) {
        int value = drawSlider(initialValue, label, values, x, y, width, thumbWidth, color, enabled, hoverSound, unhoverSound, interactSound, tooltip, prelocalised);
        dirty |= value != initialValue;
        return value;
    }

    /// <summary>
    /// Draws a slider over discrete choices and returns the chosen index. values must be non-empty,
    /// because values[value] is read unconditionally. The value strings are shown as given, without
    /// localisation.
    /// </summary>
    public static int drawSlider(int initialValue, string label, string[] values, float x, float y, float width, float thumbWidth = -1, Color? color = null, bool enabled = true, string hoverSound = null, string unhoverSound = null, string interactSound = null, string tooltip = null, bool prelocalised = false) {
        if (inputLocked) {
            enabled = false;
        }
        // The thumb defaults to one equal share of the width. The loop then widens it to the
        // widest value measured as a button, so it is at least minButtonWidth.
        if (thumbWidth <= 0) {
            thumbWidth = width * 1.0f / values.Length;
        }
        // Find the max thumbWidth to regulate by:
        foreach (string entry in values) {
            thumbWidth = Mathf.Max(thumbWidth, getButtonWidth(entry, null, true));
        }

        color = color == null ? instance.defaultSliderColor : color;
        if (hoverSound == null) {
            hoverSound = enabled ? instance.defaultSliderHoverSound : instance.defaultSliderInactiveHoverSound;
        }
        if (unhoverSound == null) {
            unhoverSound = enabled ? instance.defaultSliderUnhoverSound : instance.defaultSliderInactiveUnhoverSound;
        }
        if (interactSound == null) {
            interactSound = enabled ? instance.defaultSliderInteractSound : instance.defaultSliderInactiveInteractSound;
        }

        // Separate builder keys for the label and the current value, both based on the raw label.
        string referenceLabel = "slider-label-" + label;
        string referenceValue = "slider-value-" + label;
        if (!prelocalised) {
            label = label == null ? string.Empty : ScriptLocalization.Get(label);
        }

        float height = instance.sliderHeight;
        // Passes an empty press sound, since the slider plays its own interact sound below. It is
        // a snap target whenever enabled.
        ButtonState state = getButtonState(x - width * 0.5f, x + width * 0.5f, y - height * 0.5f, y + height * 0.5f, hoverSound, unhoverSound, string.Empty, enabled);
        ButtonState realState = enabled ? state : ButtonState.IDLE;

        int value = initialValue;
        bool isDown = false;
        if (enabled) {
            if (getCursorInputType() == CursorInputType.MOUSE) {
                // With a mouse, the value follows the cursor while a press that started on the
                // slider is held. Example: x 500, width 400, thumb 100, 5 values; cursor at 450
                // gives floor((450 - 350) / 300 × 5) = 1, and cursor at 650 gives 5, clamped to 4.
                isDown = currentCursorState.down && isUnderCursor(x - width * 0.5f, x + width * 0.5f, y - height * 0.5f, y + height * 0.5f, pressedCursorState);
                if (!isDown) {
                    realState &= ~(ButtonState.DOWN | ButtonState.PRESSED | ButtonState.RELEASED);
                }
                if (isDown) {
                    setLocalCursorPos(currentCursorState.pos);
                    value = Mathf.Clamp(Mathf.FloorToInt(((localCursorPos.x - (x - width * 0.5f + thumbWidth * 0.5f)) / (width - thumbWidth)) * values.Length), 0, values.Length - 1);
                }
            } else {
                // With a gamepad, the hovered slider steps by Update's sliderInput and is clamped
                // to the valid range.
                if ((realState & ButtonState.HOVER) > 0 && sliderInput != 0) {
                    value = Mathf.Clamp(initialValue + sliderInput, 0, values.Length - 1);
                }
            }
            // Plays the interact sound on a press or on any frame the value differs from
            // initialValue.
            if ((realState & ButtonState.PRESSED) != 0 || value != initialValue) {
                if (interactSound != null) {
                    if (interactSound.Length > 0) {
                        AkSoundEngine.PostEvent(interactSound, instance.gameObject);
                    }
                }
            }
        }

        string actual = values[value];

        // DRAW:
        Vector2 drop = instance.sliderDrop * 0.5f;

        Color barColor = color.Value;
        Color backColor = color.Value;

        drop = instance.sliderDrop * -0.5f;

        if (enabled) {
            // True when the caller passed no colour or exactly the default colour. Any other
            // colour gets a background at 20% of its HSV value.
            if (color == instance.defaultSliderColor) {
                backColor = instance.backgroundSliderColor;
            } else {
                float h;
                float s;
                float v;
                Color.RGBToHSV(color.Value, out h, out s, out v);
                backColor = Color.HSVToRGB(h, s, v * 0.2f);
            }
            if ((realState & ButtonState.HOVER) != 0 || isDown) {
                drop = instance.sliderDrop * -1f;
                if (getCursorInputType() == CursorInputType.MOUSE) {
                    barColor += Color.white * 0.25f;
                } else {
                    barColor += Color.white * 0.5f;
                    // Gamepad hover also pulls the background one-eighth of the way toward the bar
                    // colour.
                    backColor = Color.Lerp(backColor, color.Value, 0.125f);
                }
            }
            if (isDown || (realState & ButtonState.RELEASED) != 0) {
                drop = instance.sliderDrop * Mathf.Lerp(-0.5f, 0.5f, instance.sliderDepress);
            }
        } else {
            drop = instance.sliderDrop * Mathf.Lerp(-0.5f, 0.5f, instance.sliderDepress);
            barColor = instance.disabledSliderColor;
            backColor = instance.disabledSliderColor;
        }

        float barWidth = width - instance.sliderBarInset * 2f;
        // The full-length bar is drawn first in the background colour.
        draw9Slice(instance.sliderBar, x + (instance.sliderDrop * -0.5f).x, y + (instance.sliderDrop * -0.5f).y, backColor, barWidth, instance.sliderBar.rect.height, 0f);

        // With a single value the thumb stays centred on x.
        float value01 = values.Length > 1 ? (float) value / (values.Length - 1) : 1;
        float thumbX = x;
        if (values.Length > 1) {
            thumbX = x - width * 0.5f + 0.5f * thumbWidth + value01 * (width - thumbWidth);
        }

        // The same bar is redrawn in the bar colour, clipped to the span on the thumb's left, so
        // the fill tracks the value. Clearing afterwards drops any clip rect that was active.
        float barClipWidth = thumbX - (x - barWidth * 0.5f);
        setClipRect(x + (instance.sliderDrop * -0.5f).x - width * 0.5f + barClipWidth * 0.5f, y + (instance.sliderDrop * -0.5f).y, barClipWidth, instance.sliderBar.rect.height);
        draw9Slice(instance.sliderBar, x + (instance.sliderDrop * -0.5f).x, y + (instance.sliderDrop * -0.5f).y, barColor, barWidth, instance.sliderBar.rect.height, 0f);
        clearClipRect();

        draw9Slice(instance.sliderSprite, thumbX + drop.x, y + drop.y, barColor, thumbWidth, instance.sliderSprite.rect.height);
        // The label box is a full UI width wide and ends sliderLabelMargin left of the slider.
        drawString(instance.sliderLabelFont, label, referenceLabel, x - width * 0.5f - instance.sliderLabelMargin - FUI.width * 0.5f, y + instance.sliderLabelY, FUI.width, height);
        drawString(instance.sliderValueFont, actual, referenceValue, thumbX + drop.x, y + drop.y + instance.sliderValueY, FUI.width, height);

        if (tooltip != null) {
            if ((state & ButtonState.HOVER) > 0) {
                // Unlike buttons, the slider picks the tooltip side by which half of the UI it
                // sits in.
                drawToolTip(tooltip, x, y, width - instance.sliderDrop.x, height - instance.sliderDrop.y, y < FUI.height * 0.5f ? ToolTipLocation.BELOW : ToolTipLocation.ABOVE);
            }
        }

        return value;
    }

    /// <summary>
    /// alpha here is the text's life progress, clamped to 0..1, and nothing is drawn at 1. The text
    /// rises eventTextSpeed units per unit of age. During the last eventTextFadePeriod of its life
    /// the opacity falls off squared. Example with period 0.25: progress 0.875 gives 1 - 0.125 /
    /// 0.25 = 0.5, squared to 0.25.
    /// </summary>
    public static void drawEventText(string text, string reference, float x, float y, float age, float alpha) {
        alpha = Mathf.Clamp01(alpha);
        if (alpha >= 1) {
            return;
        }
        y -= height * 0.5f + instance.eventTextSpeed * age;
        float realAlpha = 1;
        if (alpha + instance.eventTextFadePeriod > 1 && instance.eventTextFadePeriod > 0) {
            realAlpha = 1f - (alpha - (1f - instance.eventTextFadePeriod)) / instance.eventTextFadePeriod;
            realAlpha *= realAlpha;

        }
        drawString(instance.eventTextFont, text, reference, x, y, width, height, new Color(1, 1, 1, realAlpha));
    }

    /// <summary>
    /// Black at the given alpha, drawn with darkenMaterial over the rectangle.
    /// </summary>
    public static void darken(float x, float y, float width, float height, float alpha) {
        Color color = Color.black;
        color.a = alpha;
        drawMaterial(instance.darkenMaterial, x, y, color, width, height);
    }

    public static void cutout(float x, float y, float width, float height) {
        drawMaterial(instance.cutoutMaterial, x, y, Color.white, width, height);
    }

    public static void uncutout(float x, float y, float width, float height) {
        drawMaterial(instance.uncutoutMaterial, x, y, Color.white, width, height);
    }

    /// <summary>
    /// Draws a white box with a 2-unit black border, plus a 45° square acting as an arrow at the
    /// target's edge. The box is clamped to stay on screen. Each call takes the next per-frame
    /// builder key, so draw tooltips in a steady order.
    /// </summary>
    public static void drawToolTip(string tip, float targetX, float targetY, float targetWidth, float targetHeight, ToolTipLocation location, bool alreadyLocalised = false) {
        string reference = "tooltip-" + instance.tooltipIndex;
        instance.tooltipIndex++;

        if (!alreadyLocalised) {
            tip = ScriptLocalization.Get(tip);
        }

        Vector2 textDimensions = stringSize(instance.tooltipFont, tip, reference);
        float x = targetX;
        int sign = location == ToolTipLocation.ABOVE ? -1 : 1;
        // Offsets the centre by half the target, half the text, the margin and the padding, toward
        // the chosen side.
        float y = targetY + (targetHeight * 0.5f + textDimensions.y * 0.5f + instance.tooltipMargin.y + instance.tooltipPadding.y) * sign;
        Vector2 size = textDimensions + instance.tooltipMargin * 2f + instance.tooltipPadding * 2f;
        // Clamps the centre so the full size, including margins, stays inside the UI.
        x = Mathf.Max(x, size.x * 0.5f);
        x = Mathf.Min(x, width - size.x * 0.5f);
        y = Mathf.Max(y, size.y * 0.5f);
        y = Mathf.Min(y, height - size.y * 0.5f);
        // The black shapes are 4 units larger and drawn first, so a 2-unit outline shows around
        // the white shapes.
        drawColor(Color.black, targetX, targetY + sign * (targetHeight * 0.5f + instance.tooltipMargin.y), instance.tooltipMargin.y + 4f, instance.tooltipMargin.y + 4f, 45f * Mathf.Deg2Rad);
        drawColor(Color.black, x, y, textDimensions.x + instance.tooltipPadding.x * 2f + 4, textDimensions.y + instance.tooltipPadding.y * 2f + 4f);
        drawColor(Color.white, targetX, targetY + sign * (targetHeight * 0.5f + instance.tooltipMargin.y), instance.tooltipMargin.y, instance.tooltipMargin.y, 45f * Mathf.Deg2Rad);
        drawColor(Color.white, x, y, textDimensions.x + instance.tooltipPadding.x * 2f, textDimensions.y + instance.tooltipPadding.y * 2f);
        drawString(instance.tooltipFont, tip, reference, x, y + instance.tooltipTextDrop, textDimensions.x + instance.tooltipPadding.x * 2f, textDimensions.y + instance.tooltipPadding.y * 2f);
    }

    #region Text

    /// <summary>
    /// rect.x and rect.y are passed on unchanged, so they are the text box's centre, not its
    /// corner.
    /// </summary>
    public static void drawString(TextMeshPro font, string text, string reference, Rect rect, Color? color = null, TextAlignmentOptions? alignment = null, float? pointSize = null, float? angle = null, float relativeScale = 1f, bool doRender = true) {
        drawString(font, text, reference, rect.x, rect.y, rect.width, rect.height, color, alignment, pointSize, angle, relativeScale, doRender);
    }

    /// <summary>
    /// Lays out text in a cached builder, then draws it centred at (x, y). On first use of a
    /// reference the font prefab is cloned as a hidden child with its renderer off; later calls
    /// with that reference ignore the font argument. Alignment and point size are stored only when
    /// given, so they persist on the builder. Pass doRender false to update layout without drawing.
    /// </summary>
    public static void drawString(TextMeshPro font, string text, string reference, float x, float y, float width, float height, Color? color = null, TextAlignmentOptions? alignment = null, float? pointSize = null, float? angle = null, float relativeScale = 1f, bool doRender = true) {
        TextMeshPro builder;
        if (instance.textBuilders.ContainsKey(reference)) {
            builder = instance.textBuilders[reference];
        } else {
            builder = Instantiate(font, instance.transform);
            builder.hideFlags = HideFlags.HideInHierarchy;
            instance.textBuilders[reference] = builder;
            builder.isOrthographic = true;
            builder.GetComponent<MeshRenderer>().enabled = false;
        }
        // Reparses only when the text changes.
        if (builder.text != text) {
            builder.text = text;
            builder.ParseInputText();
        }
        if (alignment != null) {
            builder.alignment = alignment.Value;
        }
        if (pointSize != null) {
            builder.fontSize = pointSize.Value;
        }
        TextContainer container = builder.GetComponent<TextContainer>();
        container.size = new Vector2(width, height);

        if (doRender) {
            if (!onScreen(x, y, width, height)) {
                return;
            }

            // The text mesh is already in UI units, so only relativeScale applies, with y flipped
            // as for quads.
            scale.m00 = relativeScale;
            scale.m11 = -relativeScale;
            
            if (angle != null && angle != 0.0f) {
                var s = Mathf.Sin(angle.Value);
                var c = Mathf.Cos(angle.Value);
                rotation.m00 = c;
                rotation.m01 = s;
                rotation.m10 = -s;
                rotation.m11 = c;
            } else {
                rotation.m00 = 1.0f;
                rotation.m01 = 0.0f;
                rotation.m10 = 0.0f;
                rotation.m11 = 1.0f;
            }

            offset.m03 = x;
            offset.m13 = y;

            textProperties.SetFloat(ShaderUtilities.ID_ScaleX, relativeScale);
            textProperties.SetFloat(ShaderUtilities.ID_ScaleY, relativeScale);
            // Defaults to the builder's own face colour when no colour is given.
            textProperties.SetColor(ShaderUtilities.ID_FaceColor, color == null ? (Color)builder.faceColor : color.Value);

            // Main Subtexture:
            commandBuffer.DrawMesh(builder.mesh, offset * rotation * scale, builder.fontSharedMaterial, 0, -1, textProperties);

            // Additional font or sprite meshes are drawn with the same transform and properties.
            // Indices 0..15 are visited, and disabled or empty entries are skipped.
            TMP_SubMesh[] subs = builder.subMeshes;
            for (int i = 0; i < 16; i++) {
                TMP_SubMesh sub = subs[i];
                if (sub != null && sub.enabled) {
                    commandBuffer.DrawMesh(sub.mesh, offset * rotation * scale, sub.sharedMaterial, 0, -1, textProperties);
                }
            }
        }

        // Debug overlay showing the layout box, drawn only for rendered text.
        if (instance.debugTextBoxes && doRender) {
            drawColor(new Color(1, 1, 1, 0.1f), x, y, width, height);
        }
    }

    public static Vector2 stringSize(TextMeshPro font, string text, string reference, float width = -1, float height = -1, TextAlignmentOptions? alignment = null, float? pointSize = null, float? angle = null, float relativeScale = 1f) {
        // A non-rendering layout pass forces the text builder to update immediately, so its preferred size is current.
        width = width <= 0 ? FUI.width * 0.5f : width;
        // A width or height of 0 or less means half of the UI width or height. The result is the
        // builder's preferred size for the text under this reference.
        height = height <= 0 ? FUI.height * 0.5f : height;
        drawString(font, text, reference, width * 0.5f, height * 0.5f, width, height, null, alignment, pointSize, angle, relativeScale, false);
        return instance.textBuilders[reference].GetPreferredValues();
    }

    /// <summary>
    /// Returns the preferred height of whatever text the reference last laid out, or 0 if the
    /// reference was never used.
    /// </summary>
    public static float stringHeight(string reference) {
        if (instance.textBuilders.ContainsKey(reference)) {
            TextMeshPro builder = instance.textBuilders[reference];
            return builder.GetPreferredValues().y;
        }
        return 0;
    }

    /// <summary>
    /// Returns the preferred width of whatever text the reference last laid out, or 0 if the
    /// reference was never used.
    /// </summary>
    public static float stringWidth(string reference) {
        if (instance.textBuilders.ContainsKey(reference)) {
            TextMeshPro builder = instance.textBuilders[reference];
            return builder.GetPreferredValues().x;
        }
        return 0;
    }

    #endregion

    /// <summary>
    /// Takes a centre and size in UI units. It keeps the rect for hit tests, projects it to clip
    /// space for quads, nine-slices and sliders, and converts it to bottom-up screen pixels for
    /// text, undoing zoom and scroll. It uses the current projection, so set the projection first.
    /// </summary>
    public static void setClipRect(float x, float y, float width, float height) {
        lastClipRectX = x;
        lastClipRectY = y;
        lastClipRectWidth = width;
        lastClipRectHeight = height;

        usingClipRect = true;

        float nonWarpedScreenWidth = FUI.width;
        float nonWarpedScreenHeight = FUI.height;
        float nonWarpedScreenHalfWidth = nonWarpedScreenWidth * 0.5f;
        float nonWarpedScreenHalfHeight = nonWarpedScreenHeight * 0.5f;
        screenClipRect.x = x - width * 0.5f;
        screenClipRect.y = x + width * 0.5f;
        screenClipRect.z = y - height * 0.5f;
        screenClipRect.w = y + height * 0.5f;

        // Example on a 1920x1080 screen with the default projection: a rect centred at (960,540)
        // sized 200x100 gets a left edge of 860 × 2/1920 - 1 ≈ -0.104.
        clipRect.x = (x - width  * 0.5f) * projection.m00 + projection.m03;
        clipRect.y = -((y - height * 0.5f) * projection.m11 + projection.m13);
        clipRect.z = (x + width  * 0.5f) * projection.m00 + projection.m03;
        clipRect.w = -((y + height * 0.5f) * projection.m11 + projection.m13);
        properties.SetFloat("_UseClipRect", 1);
        properties.SetVector("_ClipRect", clipRect);
        sliceProperties.SetFloat("_UseClipRect", 1);
        sliceProperties.SetVector("_ClipRect", clipRect);
        sliderProperties.SetFloat("_UseClipRect", 1);
        sliderProperties.SetVector("_ClipRect", clipRect);

        textProperties.SetFloat("_UseFUIClipRect", 1);
        // Removes inputOffset and inputScale from the centre and size, then scales to pixels with
        // y measured from the bottom, as (xmin, ymin, xmax, ymax).
        x = (x - inputOffset.x - nonWarpedScreenHalfWidth) / inputScale.x + nonWarpedScreenHalfWidth;
        y = (y - inputOffset.y - nonWarpedScreenHalfHeight) / inputScale.y + nonWarpedScreenHalfHeight;
        width /= inputScale.x;
        height /= inputScale.y;
        textProperties.SetVector("_ClipRect", new Vector4((x - width * 0.5f) * Screen.width / nonWarpedScreenWidth, Screen.height - (y + height * 0.5f) * Screen.height / nonWarpedScreenHeight, (x + width * 0.5f) * Screen.width / nonWarpedScreenWidth, Screen.height - (y - height * 0.5f) * Screen.height / nonWarpedScreenHeight));
    }

    /// <summary>
    /// Turns clipping off in all three blocks. For text it also sets a rect many screens wide, so
    /// the text shader is not clipped.
    /// </summary>
    public static void clearClipRect() {
        usingClipRect = false;
        properties.SetFloat("_UseClipRect", 0);
        sliceProperties.SetFloat("_UseClipRect", 0);
        sliderProperties.SetFloat("_UseClipRect", 0);

        textProperties.SetVector("_ClipRect", new Vector4(-width * 10, -width * 10, width * 20, width * 20));
        textProperties.SetFloat("_UseFUIClipRect", 0);
    }

    /// <summary>
    /// The stored rect survives, so resumeClipRect can restore it.
    /// </summary>
    public static void pauseClipRect() {
        clearClipRect();
    }

    public static void resumeClipRect() {
        setClipRect(lastClipRectX, lastClipRectY, lastClipRectWidth, lastClipRectHeight);
    }

    /// <summary>
    /// Stores the colours and writes them into the quad, nine-slice and slider blocks. Text does
    /// not get them.
    /// </summary>
    public static void beginColorize (Color highlight, Color shadow) {
        colorizing = true;
        colorizeHighlight = highlight;
        colorizeShadow = shadow;
        properties.SetColor("_ColorizeHighlight", highlight);
        properties.SetColor("_ColorizeShadow", shadow);
        sliceProperties.SetColor("_ColorizeHighlight", highlight);
        sliceProperties.SetColor("_ColorizeShadow", shadow);
        sliderProperties.SetColor("_ColorizeHighlight", highlight);
        sliderProperties.SetColor("_ColorizeShadow", shadow);
    }

    /// <summary>
    /// Changes only the flag, so resumeColorize brings back the same colours.
    /// </summary>
    public static void pauseColorize() {
        colorizing = false;
    }

    public static void resumeColorize() {
        colorizing = true;
    }

    public static void endColorize() {
        colorizing = false;
    }

    /// <summary>
    /// CPU colour remap. It keeps the colour's HSL lightness, picks a target between the shadow and
    /// highlight colours by that lightness, then spreads the channels by the target's hue and the
    /// product of both saturations. Example with shadow black and highlight blue: (0.6,0.4,0.4) has
    /// lightness 0.5 and saturation 0.2, the target is (0,0,0.5) with saturation 1, and the result
    /// is (0.3,0.3,0.7). A grey input stays grey, and non-black results have alpha 1.
    /// </summary>
    public static Color colorize(Color color) {
        if (!colorizing) {
            return color;
        }
        // First, let's find what this color is in HSL form:
        float top = Mathf.Max(color.r, color.g, color.b);
        float bottom = Mathf.Min(color.r, color.g, color.b);
        float luminosity = (bottom + top) * 0.5f;
        if (luminosity == 0) {
            // Short circuit for black.
            return color;
        }
        float sat = luminosity < 1 ? (top - bottom) / (luminosity <= 0.5 ? top + bottom : 2f - top - bottom) : 0f;

        // calculate the HSL of our target color:
        Color target = Color.Lerp(colorizeShadow, colorizeHighlight, luminosity);
        float colTop = Mathf.Max(target.r, target.g, target.b);
        float colBottom = Mathf.Min(target.r, target.g, target.b);
        float colLuminosity = (colBottom + colTop) * 0.5f;
        float colSat = colLuminosity < 1 ? (colTop - colBottom) / (colLuminosity <= 0.5 ? colTop + colBottom : 2f - colTop - colBottom) : 0f;

        // amplify the saturation of our original color and add it to our new one's
        float dif = sat * colSat * 2f;
        float desiredLuminosity = luminosity <= 0.5 ? luminosity * (1 + dif) : luminosity + dif - luminosity * dif;
        float temp1 = 2f * luminosity - desiredLuminosity;
        // Each channel is placed between temp1 and desiredLuminosity by where the target channel
        // sits in the target's range. A grey target (range 0) places every channel at temp1.
        float colRange = colTop - colBottom;
        float invColRange = colRange > 0 ? 1f / colRange : 0f;
        float r = Mathf.Lerp(temp1, desiredLuminosity, (target.r - colBottom) * invColRange);
        float g = Mathf.Lerp(temp1, desiredLuminosity, (target.g - colBottom) * invColRange);
        float b = Mathf.Lerp(temp1, desiredLuminosity, (target.b - colBottom) * invColRange);
        return new Color(r, g, b);
    }

    /// <summary>
    /// While on, drawTexture uses fullAlphaMaterial unless additive is also on.
    /// </summary>
    public static void beginFullAlpha() {
        fullAlpha = true;
    }

    public static void endFullAlpha() {
        fullAlpha = false;
    }

    /// <summary>
    /// While on, drawTexture and draw9Slice use the additive materials.
    /// </summary>
    public static void beginAdditive() {
        additive = true;
    }

    public static void endAdditive() {
        additive = false;
    }

    #endregion

    #region Input Box

    /// <summary>
    /// Uses the same flow as drawButton with the key-input sprite, font and height. The prompt icon
    /// is unscaled and its width is added inside the box, and the label shifts right by it. It is a
    /// snap target whenever enabled, even with a shortcut. acceptingInput darkens the box without
    /// sinking it.
    /// </summary>
    public static bool drawInputBox(string label, string subLabel, float x, float y, float xAnchor, float yAnchor, Color? color = null, bool enabled = true, string hoverSound = null, string unhoverSound = null, string pressSound = null, string tooltip = null, string shortcutInput = null, bool prelocalised = false, float fixWidth = -1, bool acceptingInput = false) {
        bool renderingClipRect = false;
        if (usingClipRect) {
            pauseClipRect();
            renderingClipRect = true;
        }

        if (inputLocked) {
            enabled = false;
        }
        color = color == null ? instance.defaultButtonColor : color;
        if (hoverSound == null) {
            hoverSound = enabled ? instance.defaultButtonHoverSound : instance.defaultButtonInactiveHoverSound;
        }
        if (unhoverSound == null) {
            unhoverSound = enabled ? instance.defaultButtonUnhoverSound : instance.defaultButtonInactiveUnhoverSound;
        }
        if (pressSound == null) {
            pressSound = enabled ? instance.defaultButtonPressSound : instance.defaultButtonInactivePressSound;
        }

        string referenceLabel = "button-label-" + label;
        if (!prelocalised) {
            label = label == null ? string.Empty : ScriptLocalization.Get(label);
        }
        float labelWidth = stringSize(instance.keyInputFont, label, referenceLabel).x;

        Texture promptTexture = null;
        float promptWidth = 0;
        if (usingControllerPrompts() && shortcutInput != null) {
            promptTexture = instance.controllerPromptsPrefab.getPromptTexture(shortcutInput);
            if (promptTexture != null) {
                promptWidth = promptTexture.width;
            }
        }

        float buttonWidth = fixWidth >= 0 ? fixWidth : Mathf.Max(instance.minButtonWidth, labelWidth + instance.buttonLabelMarginLeft + instance.buttonLabelMarginRight + promptWidth);
        float buttonHeight = instance.keyInputHeight;
        Rect buttonBounds = new Rect(x - xAnchor * buttonWidth, y - yAnchor * buttonHeight, buttonWidth, buttonHeight);
        
        ButtonState state = getButtonState(buttonBounds.xMin, buttonBounds.xMax, buttonBounds.yMin, buttonBounds.yMax, hoverSound, unhoverSound, pressSound, enabled, shortcutInput);
        ButtonState realState = enabled ? state : ButtonState.IDLE;
        bool isDown = false;
        if ((realState & ButtonState.SHORTCUT) == 0) {
            isDown = isUnderCursor(buttonBounds.xMin, buttonBounds.xMax, buttonBounds.yMin, buttonBounds.yMax, pressedCursorState);
        } else {
            isDown = true;
        }
        if (!isDown) {
            realState &= ~(ButtonState.DOWN | ButtonState.PRESSED | ButtonState.RELEASED);
        }

        Vector2 drop = instance.buttonDrop * +0.5f;
        draw9Slice(instance.keyInputSprite, buttonBounds.center.x + drop.x, buttonBounds.center.y + drop.y, Color.black, buttonBounds.width - instance.buttonDrop.x, buttonBounds.height - instance.buttonDrop.y);

        Color realColor = color.Value;
        drop = instance.buttonDrop * -0.5f;

        if (enabled) {
            if (acceptingInput) {
                float h;
                float s;
                float v;
                Color.RGBToHSV(color.Value, out h, out s, out v);
                realColor = Color.HSVToRGB(h, s, v * instance.toggledButtonBrightness);
            } else {
                if ((realState & ButtonState.HOVER) != 0 || (realState & ButtonState.DOWN) != 0) {
                    drop = instance.buttonDrop * -1f;
                    if (getCursorInputType() == CursorInputType.MOUSE) {
                        realColor += Color.white * 0.25f;
                    } else {
                        realColor += Color.white * 0.5f;
                    }
                }
                if ((realState & ButtonState.DOWN) != 0 || (realState & ButtonState.RELEASED) != 0) {
                    drop = instance.buttonDrop * Mathf.Lerp(-0.5f, 0.5f, instance.buttonDepress);
                }
            }
        } else {
            drop = instance.buttonDrop * Mathf.Lerp(-0.5f, 0.5f, instance.buttonDepress);
            realColor = instance.disabledButtonColor;
        }

        draw9Slice(instance.keyInputSprite, buttonBounds.center.x + drop.x, buttonBounds.center.y + drop.y, realColor, buttonBounds.width - instance.buttonDrop.x, buttonBounds.height - instance.buttonDrop.y);
        // The label box is a fixed 24 units tall and keeps buttonLabelMarginLeft clear on each
        // side.
        drawString(instance.keyInputFont, label, referenceLabel, buttonBounds.center.x + drop.x + promptWidth, buttonBounds.center.y + drop.y + instance.buttonLabelY, buttonBounds.width - instance.buttonLabelMarginLeft * 2, 24);

        // We have to pause colorizing for the prompt icon:
        bool currentlyColorizing = colorizing;
        if (currentlyColorizing) {
            pauseColorize();
        }
        if (promptTexture != null) {
            drawTexture(promptTexture, buttonBounds.center.x - buttonBounds.width * 0.5f + promptWidth * 0.5f + drop.x, buttonBounds.center.y + drop.y, enabled ? Color.white : Color.black, promptTexture.width, promptTexture.height);
        }
        if (currentlyColorizing) {
            resumeColorize();
        }

        if (tooltip != null) {
            if ((state & ButtonState.HOVER) > 0) {
                drawToolTip(tooltip, buttonBounds.center.x + drop.x, buttonBounds.center.y + drop.y, buttonBounds.width - instance.buttonDrop.x, buttonBounds.height - instance.buttonDrop.y, buttonBounds.center.y < buttonHeight * 0.5f ? ToolTipLocation.BELOW : ToolTipLocation.ABOVE);
            }
        }

        bool click = false;
        if ((realState & ButtonState.RELEASED) != 0) {
            click = isDown;
        }

        if (renderingClipRect) {
            resumeClipRect();
        }

        return click;
    }

    #endregion

    #region Misc

    /// <summary>
    /// Plays the trait's sound, where the two special tags take precedence over alignment and
    /// traits that are neither positive nor negative stay silent. During a mission it also forwards
    /// the trait to the player's event handler.
    /// </summary>
    public void onCharacterTrait(CharacterTrait trait, bool playAudio = true) {
        if (playAudio) {
            if (trait.tag == CharacterTrait.Tag.SLEEPY) {
                AkSoundEngine.PostEvent("Play_Player_ZZZ", gameObject);
            } else if (trait.tag == CharacterTrait.Tag.LARGE_APPETITE) {
                AkSoundEngine.PostEvent("Play_Glutton", gameObject);
            } else {
                if (trait.alignment == CharacterTrait.Alignment.POSITIVE) {
                    AkSoundEngine.PostEvent(positiveTraitAudio, gameObject);
                } else if (trait.alignment == CharacterTrait.Alignment.NEGATIVE) {
                    AkSoundEngine.PostEvent(negativeTraitAudio, gameObject);
                }
            }
        }
        if (Campaign.instance != null && Campaign.instance.inMission) {
            PlayerPersistence.instance.GetComponent<FL_FPPlayerEventHandler>().CharacterTrait.Send(trait);
        }
    }

    #endregion

}
