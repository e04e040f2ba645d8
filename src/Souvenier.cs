/*
 * A collectable that bobs in place with a spinning, pulsing glow until it is collected. After that
 * it rises, spins and shrinks over 1.2 seconds and then destroys itself. Its mType plus 140 forms
 * the achievement key. Start uses that key to dim an item that is already completed, and Collect
 * uses it to complete the achievement. The fields init, mLife, mEffect, mCollected,
 * originalPosition and collectTo come from Collectable.
 */
using UnityEngine;

public class Souvenier : Collectable {
    public static bool SessionCollected = false;

    public Transform glow;
    public Transform sprite;

    BaseAction action = null;
    float yRotation = 0.0f;

    public SouvenierType mType;

    // Use this for initialization
    void Start() {
        // The init guard keeps the setup from running twice.
        if (init == false){
            init = true;
            mLife = 1.2f;
            this.originalPosition = this.transform.localPosition;
            this.collectTo = originalPosition + new Vector3(0, 2.5f,0);
            ActionMoveTo moveTo = new ActionMoveTo(this.gameObject, collectTo, 1.2f);
            this.action = new EaseSineOutAction(moveTo);

            // For example, an mType with integer value 2 gives the key SOUVENIER_142.
            int achievementNumber = 140+(int)(mType);
            if (AchievementManager.Ptr().GetAchievement("SOUVENIER_" + achievementNumber.ToString()).IsCompleted()){
                // Half alpha marks an achievement that is already completed.
                sprite.GetComponent<tk2dSprite>().color = new Color(1,1,1, 0.5f);
            }
        }
    }

    // Update is called once per frame
    void Update() {
        mEffect += DeltaTime.time;

        glow.localRotation = Quaternion.Euler(new Vector3(0, 0, mEffect * 90));
        // The glow scale swings between 0.75 and 1.25, one full cycle every 2 seconds.
        float sr = 1+Mathf.Sin(mEffect*3.1415926f)*0.25f;
        glow.localScale = new Vector3(sr, sr, sr);

        sprite.localRotation = Quaternion.Euler(new Vector3(0, yRotation, Mathf.Sin(mEffect*2)*20));

        if (mCollected) {

            mLife -= DeltaTime.time;

            yRotation += DeltaTime.time * 600.0f;

            // Both the eased move action and the Lerp below pull the object toward collectTo.
            action.Tick(DeltaTime.time);

            // Destroy takes effect after this frame, so the rest of Update still runs.
            if (mLife < 0.0f) {
                GameObject.Destroy(this.gameObject);
            }

            //Lerp towards the collect spot
            this.transform.localPosition = Vector3.Lerp(this.transform.localPosition, collectTo, DeltaTime.time * 5.0f);

            //Scale down!
            float ss = Mathf.Sin(mLife / 1.2f * Mathf.PI * 0.5f);
            // ss = sin(mLife/1.2 × π/2): 1 when collected, about 0.71 halfway (mLife 0.6), and 0
            // at expiry.
            this.transform.localScale = new Vector3(ss,ss,ss);
        } else {

            // Bobs ±0.133 units around the original height.
            this.transform.localPosition = new Vector3(originalPosition.x, originalPosition.y + Mathf.Sin(mEffect * 3) * 0.133f, originalPosition.z);
        }
    }

    public override void Collect(Transform playerTransform) {
        mCollected = true;
        ParticleManager.Sparkle.KeyEffect(transform.position);
        SoundManager.Ptr().KeySound();

        int achievementNumber = 140 + (int)(mType);
        AchievementManager.Ptr().GetAchievement("SOUVENIER_" + achievementNumber.ToString()).Complete(true);
    }

}
