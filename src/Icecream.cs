/*
 * Collectable ice cream that floats and wobbles in place until collected. Collect parents it to
 * the player, adds its value to the static session counters, updates the HUD label through
 * UpdateIcecreamLabel, and increases save progress and achievements. Update then moves it towards
 * the player, plays its sparkle and sound once, and shrinks it. When its life runs out, it returns
 * to its original parent and deactivates. Reset restores it for reuse.
 */
using UnityEngine;
public class Icecream : Collectable
{

    public static int icecream1Count = 0;
    public static int icecream2Count = 0;
    /// <summary>
    /// Sum of collected values this session, kept at 0 or above; ResetIcecreams clears it along
    /// with the other counters.
    /// </summary>
    public static int SessionIcecreams = 0;
    public static int SessionIcecreamsAtLastCheckpoint = 0;

    public Transform originalParent;


    public tk2dSprite sprite;

    public static event System.Action<int> UpdateIcecreamLabel;

    private float originalScale = 0;


    public int value = 0;

    public static void ResetIcecreams()
    {
        icecream1Count = 0;
        icecream2Count = 0;
        SessionIcecreams = 0;
        SessionIcecreamsAtLastCheckpoint = 0;
    }

    public static void UpdateUILabel()
    {
        if (UpdateIcecreamLabel != null)
        {
            UpdateIcecreamLabel(SessionIcecreams);
        }
    }


    private BaseAction action;

    private Transform thisTransform;

    void Awake()
    {
        thisTransform = transform;
    }

    void Start()
    {
        if (!init)
        {
            originalScale = thisTransform.localScale.x;
            init = true;
            originalPosition = thisTransform.localPosition;
            // A random whole-number phase from 0 to 9 keeps ice creams from bobbing in step.
            mEffect = UnityEngine.Random.Range(0, 10);
            this.collectTo = new Vector3(0f, 0.498f, 0f);

            // Moves to collectTo over 0.35 s with a sine ease; Update ticks this action itself
            // after collection.
            ActionMoveTo move = new ActionMoveTo(this.gameObject, this.collectTo, 0.35f);
            this.action = new EaseSineOutAction(move);
        }
    }

    public void Reset()
    {
        this.thisTransform = this.transform;

        this.mShowParticles = true;
        this.mLife = this.originalLife;
        this.mCollected = false;

        thisTransform.localScale = new Vector3(1, 1, 1);
        thisTransform.localPosition = originalPosition;

        this.sprite.scale = new Vector3(1.2f, 1.2f, 1.2f);

        
        this.thisTransform.localRotation = Quaternion.identity;

        this.collectTo = new Vector3(0f, 0.498f, 0f);

        ActionMoveTo move = new ActionMoveTo(this.gameObject, this.collectTo, 0.35f);
        this.action = new EaseSineOutAction(move);
    }

    // Update is called once per frame
    void Update()
    {
        mEffect += DeltaTime.time;
        // Wobbles up to 20 degrees with a period of about 3.1 s. While not collected, it also bobs
        // by 8/60 (about 0.13) units.
        thisTransform.localRotation = Quaternion.Euler(new Vector3(0, 0, Mathf.Sin(mEffect * 2f) * 20));


        if (mCollected)
        {
            mLife -= DeltaTime.time;

            this.action.Tick(DeltaTime.time);

            // Sparkle and sound play once, as soon as 15% of the life has passed; a value other
            // than 1, 2 or 3 gets neither. Example: a life of 1 s triggers them after 0.15 s.
            if (this.mLife < this.originalLife * 0.85f && this.mShowParticles)
            {
                this.mShowParticles = false;

                if (this.value == 1)
                {
                    ParticleManager.Sparkle.SmallEffect(this.transform.position);
                    SoundManager.Ptr().Icecream1Sound();
                }
                else if (this.value == 2)
                {
                    ParticleManager.Sparkle.MediumEffect(this.transform.position);
                    SoundManager.Ptr().Icecream2Sound();
                }
                else if (this.value == 3)
                {
                    ParticleManager.Sparkle.BigEffect(this.transform.position);   
                    SoundManager.Ptr().Icecream3Sound();
                }

            
            }


            if (mLife < 0f)
            {
                this.thisTransform.parent = this.originalParent;
                this.thisTransform.localPosition = this.originalPosition;
                this.gameObject.SetActive(false);
            }

            // Full size until mLife falls below 0.35, then shrinks linearly down to a floor of
            // 10%; an mLife of 0.175 gives half of originalScale.
            float scale = Mathf.Clamp(mLife / 0.35f, 0.1f, 1) * originalScale;
            this.sprite.scale = new Vector3(scale, scale, scale);
        }
        else
        {
            thisTransform.localPosition = originalPosition + new Vector3(0f, Mathf.Sin(mEffect * 3f) * 8f / 60f, 0f);
        }
    }

    public override void Collect(Transform playerTransform)
    {
        this.mCollected = true;
        this.thisTransform.parent = playerTransform;

        // Only values 1 and 2 have pickup counters, while SessionIcecreams adds the value itself.
        // A negative total is clamped to 0.
        if (this.value == 1)
        {
            icecream1Count++;
        }
        else if (this.value == 2)
        {
            icecream2Count++;
        }

        SessionIcecreams += value;

        if (SessionIcecreams < 0)
        {
            SessionIcecreams = 0;
        }

        CloudPlayerPrefs.Ptr().IncreaseSaveProgress();

        UpdateUILabel();

        // Each pickup adds 1 to these achievements, whatever its value.
        AchievementManager.Ptr().GetAchievement("COLLECT_ICECREAMS1").IncreaseValue(1);
        AchievementManager.Ptr().GetAchievement("COLLECT_ICECREAMS2").IncreaseValue(1);
        AchievementManager.Ptr().GetAchievement("COLLECT_ICECREAMS3").IncreaseValue(1);
    }
}
