/*
 * A collectable key that bobs with a spinning, pulsing glow until collected. It then spins, rises
 * 2.5 units and shrinks over 1.2 seconds before deactivating. Collect sets the static session
 * flag, plays the effect and sound, and completes the key achievements. A key already collected in
 * the current level is drawn half transparent.
 */
using UnityEngine;

public class Key : Collectable
{
    public static bool Secured;
    public static bool SessionCollected = false;

    public Transform glow;
    public Transform key;

    private BaseAction action;
    private float yRotation;

    void Start()
    {
        // The init flag makes the start position and collect target get captured only once.
        if (!init)
        {
            init = true;
            mLife = 1.2f;
            originalPosition = transform.localPosition;
            collectTo = originalPosition + new Vector3(0, 2.5f, 0);

            ActionMoveTo moveTo = new ActionMoveTo(gameObject, collectTo, 1.2f);
            action = new EaseSineOutAction(moveTo);

            // Check if already collected.
            if (LevelManager.IsKeyCollected(LevelManager.currentLevel))
            {
                key.GetComponent<tk2dSprite>().color = new Color(1,1,1,0.5f);
            }
        }
    }

    void Update()
    {
        mEffect += DeltaTime.time;
        glow.localRotation = Quaternion.Euler(new Vector3(0, 0, mEffect * 90));

        // The glow scale swings between 0.75 and 1.25.
        float scale = (1 + Mathf.Sin(mEffect * Mathf.PI) * 0.25f);
        glow.localScale = new Vector3(scale, scale, scale);

        key.localRotation = Quaternion.Euler(new Vector3(0, yRotation, Mathf.Sin(mEffect * 2) * 20));

        if (mCollected)
        {
            mLife -= DeltaTime.time;
            yRotation += DeltaTime.time * 600;
            action.Tick(DeltaTime.time);

            if (mLife < 0)
            {
                transform.parent = null;
                gameObject.SetActive(false);
            }

            transform.localPosition = Vector3.Lerp(transform.localPosition, collectTo, DeltaTime.time * 5);

            // The scale follows the sine of the remaining life fraction: full size at 1.2, about
            // 0.71 at 0.6, and zero at 0.
            float s = Mathf.Sin(mLife / 1.2f * (Mathf.PI / 2));
            transform.localScale = new Vector3(s, s, s);
        }
        else
        {
            // While uncollected, the key bobs 0.133 units around its start height.
            transform.localPosition = new Vector3(originalPosition.x, originalPosition.y + Mathf.Sin(mEffect * 3f) * 0.133f, originalPosition.z);
        }
    }

    public override void Collect(Transform playerTransform)
    {
        mCollected = true;
        ParticleManager.Sparkle.KeyEffect(transform.position);
        SoundManager.Ptr().KeySound();

        SessionCollected = true;

        AchievementManager.Ptr().GetAchievement("FIRST_KEY").Complete(true);

        // Achievement check for keys in special levels
        if(LevelManager.currentLevel > 700)
            AchievementManager.Ptr().GetAchievement("FIRST_KEY_SPECIAL").Complete(true);
    }
}
