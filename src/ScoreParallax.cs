/*
 * Builds a looping three-layer scrolling backdrop around the orthographic camera on this
 * GameObject, sized and placed from the camera's half-extents. Start caches those half-extents. It
 * then instantiates a background prefab chosen by the current theme, whose ParallaxHelper supplies
 * two transforms per layer. Each pair is scaled to cover the view and set side by side. Every
 * frame the layers drift left at different speeds. A tile that goes more than one screen width to
 * either side of the camera jumps two widths, to the far side of its partner, so the pair keeps
 * covering the view.
 */
using UnityEngine;

public class ScoreParallax : MonoBehaviour
{
    /// <summary>
    /// Three distinct z values, one per layer, so the background, parallax and cloud pairs never
    /// share a depth.
    /// </summary>
    const float backgroundDepth = 40;
    const float parallaxDepth = 35;
    const float cloudDepth = 30;
    Transform bg1Transform;
    Transform bg2Transform;
    Transform p1Transform;
    Transform p2Transform;
    Transform c1Transform;
    Transform c2Transform;

    /// <summary>
    /// Half-width and half-height of the camera view in world units; one screen width is therefore
    /// cameraSize.x * 2.
    /// </summary>
    Vector3 cameraSize;

    /// <summary>
    /// Set to this instance in Start so other code can reach it without a reference.
    /// </summary>
    public static ScoreParallax shared = null;

    // Use this for initialization
    void Start()
    {
        shared = this;

        // Needs a Camera on the same GameObject; for example orthographicSize 5 and aspect 1.6
        // give cameraSize (8, 5, 0).
        cameraSize = new Vector3(GetComponent<Camera>().orthographicSize * GetComponent<Camera>().aspect,
            GetComponent<Camera>().orthographicSize, 0);

        // CreateBackground reads cameraSize when sizing and placing tiles, so it must come after
        // the line above.
        CreateBackground();
    }

    void CreateBackground()
    {
        // Load background
        GameObject bgPrefab = Resources.Load<GameObject>("Prefabs/Theme" + LevelManager.currentTheme + "BG");
        // The path is built from LevelManager.currentTheme, so every theme needs a prefab under
        // Prefabs with a ParallaxHelper on its root and all six transforms assigned.
        GameObject bgGameObject = Object.Instantiate(bgPrefab) as GameObject;
        ParallaxHelper helper = bgGameObject.GetComponent<ParallaxHelper>();

        bg1Transform = helper.bg1;
        bg2Transform = helper.bg2;
        p1Transform = helper.p1;
        p2Transform = helper.p2;
        c1Transform = helper.c1;
        c2Transform = helper.c2;

        // Sizing comes before placement because ResetBackgroundPosition puts the second tile one
        // screen width along, which only meets the first tile edge to edge once both are a screen
        // wide.
        ResizeBackground();
        ResetBackgroundPosition();
    }

    void ResizeBackground()
    {
        tk2dSprite bg1Sprite = bg1Transform.gameObject.GetComponent<tk2dSprite>();
        tk2dSprite bg2Sprite = bg2Transform.gameObject.GetComponent<tk2dSprite>();
        tk2dSprite p1Sprite = p1Transform.gameObject.GetComponent<tk2dSprite>();
        tk2dSprite p2Sprite = p2Transform.gameObject.GetComponent<tk2dSprite>();
        tk2dSprite c1Sprite = c1Transform.gameObject.GetComponent<tk2dSprite>();
        tk2dSprite c2Sprite = c2Transform.gameObject.GetComponent<tk2dSprite>();

        // Each pair is scaled from its first sprite's untrimmed bounds only, so both sprites of a
        // pair need the same base size for the tiles to match.
        Bounds tempBds = bg1Sprite.GetUntrimmedBounds();

        // Each new scale is target half-extent divided by current half-extent, times the existing
        // scale: with cameraSize.x 8, extents.x 4 and scale.x 1, the new scale.x is 8 × 1.001 / 4
        // × 1 = 2.002. Height uses the unwidened cameraSize.y.
        Vector3 cameraSize2 = cameraSize;
        // The 0.1% extra width makes neighbouring tiles overlap slightly, so no seam opens between
        // them.
        cameraSize2.x *= 1.001f;

        // Resize bg1 and 2 Scale
        bg1Sprite.scale = new Vector3(cameraSize2.x / tempBds.extents.x * bg1Sprite.scale.x, cameraSize.y / tempBds.extents.y * bg1Sprite.scale.y, bg1Sprite.scale.z);
        bg2Sprite.scale = new Vector3(cameraSize2.x / tempBds.extents.x * bg2Sprite.scale.x, cameraSize.y / tempBds.extents.y * bg2Sprite.scale.y, bg2Sprite.scale.z);

        // Resize p1 and 2 Scale
        tempBds = p1Sprite.GetUntrimmedBounds();
        p1Sprite.scale = new Vector3(cameraSize2.x / tempBds.extents.x * p1Sprite.scale.x, cameraSize.y / tempBds.extents.y * p1Sprite.scale.y, p1Sprite.scale.z);
        p2Sprite.scale = new Vector3(cameraSize2.x / tempBds.extents.x * p2Sprite.scale.x, cameraSize.y / tempBds.extents.y * p2Sprite.scale.y, p2Sprite.scale.z);

        // Resize c1 and 2 Scale
        tempBds = c1Sprite.GetUntrimmedBounds();
        c1Sprite.scale = new Vector3(cameraSize2.x / tempBds.extents.x * c1Sprite.scale.x, cameraSize.y / tempBds.extents.y * c1Sprite.scale.y, c1Sprite.scale.z);
        c2Sprite.scale = new Vector3(cameraSize2.x / tempBds.extents.x * c2Sprite.scale.x, cameraSize.y / tempBds.extents.y * c2Sprite.scale.y, c2Sprite.scale.z);
    }

    void ResetBackgroundPosition()
    {
        // The first tile of each pair starts at the camera's x and y. The second starts one screen
        // width (2 × cameraSize.x) to its right.
        bg1Transform.localPosition = transform.localPosition + new Vector3(0, 0, backgroundDepth);
        bg2Transform.localPosition = transform.localPosition + new Vector3(cameraSize.x * 2, 0, backgroundDepth);

        p1Transform.localPosition = transform.localPosition + new Vector3(0, 0, parallaxDepth);
        p2Transform.localPosition = transform.localPosition + new Vector3(cameraSize.x * 2, 0, parallaxDepth);

        c1Transform.localPosition = transform.localPosition + new Vector3(0, 0, cloudDepth);
        c2Transform.localPosition = transform.localPosition + new Vector3(cameraSize.x * 2, 0, cloudDepth);
    }

    void Update()
    {
        UpdateBackground();
    }

    void UpdateBackground()
    {
        Vector3 cameraPos = transform.localPosition;
        // Base leftward step for this frame. The layers use 0.3, 0.4 and 0.5 of it, so the clouds
        // move fastest and the background slowest.
        Vector3 moveVector = Vector3.right * -2 * DeltaTime.time;

        float singleWidth = cameraSize.x * 2;
        float doubleWidth = singleWidth * 2;
        // A tile wraps once its x passes one screen width left or right of the camera. Shifting it
        // by two widths puts it just past its partner. Example: cameraSize.x 8 gives singleWidth
        // 16 and doubleWidth 32. With the camera at x 0, a tile that drifts to -16.1 moves to
        // 15.9, one width right of its partner near -0.1.
        float resetLeft = cameraPos.x - singleWidth;
        float resetRight = cameraPos.x + singleWidth;

        // Only the background pair follows the camera's y; the parallax and cloud layers keep
        // their own y.
        bg1Transform.localPosition = new Vector3(bg1Transform.localPosition.x + moveVector.x * 0.3f, cameraPos.y, backgroundDepth);
        bg2Transform.localPosition = new Vector3(bg2Transform.localPosition.x + moveVector.x * 0.3f, cameraPos.y, backgroundDepth);

        p1Transform.localPosition = new Vector3(p1Transform.localPosition.x + moveVector.x * 0.4f, p1Transform.localPosition.y, parallaxDepth);
        p2Transform.localPosition = new Vector3(p2Transform.localPosition.x + moveVector.x * 0.4f, p2Transform.localPosition.y, parallaxDepth);

        c1Transform.localPosition = new Vector3(c1Transform.localPosition.x + moveVector.x * 0.5f, c1Transform.localPosition.y, cloudDepth);
        c2Transform.localPosition = new Vector3(c2Transform.localPosition.x + moveVector.x * 0.5f, c2Transform.localPosition.y, cloudDepth);

        // The left checks handle the normal leftward drift. The right checks catch a tile more
        // than a width right of the camera, as when the camera's x drops. Each tile can wrap at
        // most once per frame.
        if (bg1Transform.localPosition.x < resetLeft)
        {
            bg1Transform.localPosition = new Vector3(bg1Transform.localPosition.x + doubleWidth, cameraPos.y, backgroundDepth);
        }
        if (bg1Transform.localPosition.x > resetRight)
        {
            bg1Transform.localPosition = new Vector3(bg1Transform.localPosition.x - doubleWidth, cameraPos.y, backgroundDepth);
        }
        if (bg2Transform.localPosition.x < resetLeft)
        {
            bg2Transform.localPosition = new Vector3(bg2Transform.localPosition.x + doubleWidth, cameraPos.y, backgroundDepth);
        }
        if (bg2Transform.localPosition.x > resetRight)
        {
            bg2Transform.localPosition = new Vector3(bg2Transform.localPosition.x - doubleWidth, cameraPos.y, backgroundDepth);
        }

        if (p1Transform.localPosition.x < resetLeft)
        {
            p1Transform.localPosition = new Vector3(p1Transform.localPosition.x + doubleWidth, p1Transform.localPosition.y, parallaxDepth);
        }
        if (p1Transform.localPosition.x > resetRight)
        {
            p1Transform.localPosition = new Vector3(p1Transform.localPosition.x - doubleWidth, p1Transform.localPosition.y, parallaxDepth);
        }
        if (p2Transform.localPosition.x < resetLeft)
        {
            p2Transform.localPosition = new Vector3(p2Transform.localPosition.x + doubleWidth, p2Transform.localPosition.y, parallaxDepth);
        }
        if (p2Transform.localPosition.x > resetRight)
        {
            p2Transform.localPosition = new Vector3(p2Transform.localPosition.x - doubleWidth, p2Transform.localPosition.y, parallaxDepth);
        }

        if (c1Transform.localPosition.x < resetLeft)
        {
            c1Transform.localPosition = new Vector3(c1Transform.localPosition.x + doubleWidth, c1Transform.localPosition.y, cloudDepth);
        }
        if (c1Transform.localPosition.x > resetRight)
        {
            c1Transform.localPosition = new Vector3(c1Transform.localPosition.x - doubleWidth, c1Transform.localPosition.y, cloudDepth);
        }
        if (c2Transform.localPosition.x < resetLeft)
        {
            c2Transform.localPosition = new Vector3(c2Transform.localPosition.x + doubleWidth, c2Transform.localPosition.y, cloudDepth);
        }
        if (c2Transform.localPosition.x > resetRight)
        {
            c2Transform.localPosition = new Vector3(c2Transform.localPosition.x - doubleWidth, c2Transform.localPosition.y, cloudDepth);
        }
    }
}
