/*
 * Animates a collectable power-up and its pickup. Before collection it bobs in place, its glow
 * spins and pulses, and the icon wobbles. Collect parents it to the player and activates its
 * PowerupType on Player.shared. After that, Update counts mLife down, plays one particle burst and
 * sound at 60 percent of originalLife, shrinks it toward collectTo, and deactivates it once mLife
 * drops below zero.
 */
using System;
using UnityEngine;

public class Powerup : Collectable
{
    // visual children
    public Transform glow;
    public Transform powup;

    private float optTimer = 0f;
    private bool resetOptTimer = false;

    public PowerupType type;

    protected new void Start()
    {
        if (!init)
        {
            init = true;
            // A random start offset spreads the throttled updates of many power-ups across frames.
            optTimer = UnityEngine.Random.Range(0f, 0.04f);
            originalPosition = transform.localPosition;
            // Local target used after Collect parents the object to the player.
            collectTo = new Vector3(0f, 0.498f, 0f);
        }
    }

    void Update()
    {
        mEffect += DeltaTime.time;
        optTimer += DeltaTime.time;

        // The glow turns 90 degrees per unit of mEffect.
        glow.localRotation = Quaternion.Euler(new Vector3(0f, 0f, mEffect * 90f));
        // The pulse runs at most every 0.04 seconds and only while the frame's shared sprite
        // update budget has room.
        if (optTimer >= 0.04f && DeltaTime.spriteUpdateCount < DeltaTime.maxParticleUpdateCount)
        {
            resetOptTimer = true;
            // Scale swings between 0.75 and 1.25 with a period of 2 in mEffect.
            float scale = 1f + Mathf.Sin(mEffect * Mathf.PI) * 0.25f;
            glow.localScale = new Vector3(scale, scale, scale);
        }

        powup.localRotation = Quaternion.Euler(new Vector3(0f, 0f, Mathf.Sin(mEffect * 2f) * 20f));

        if(mCollected)
        {
            mLife -= DeltaTime.time;

            // hide after remove at 60%
            if (mLife < (originalLife * 0.6f) && mShowParticles == true)
            {
                mShowParticles = false;
                if (type == PowerupType.DOUBLEJUMP)
                {
                    ParticleManager.Sparkle.MediumEffect(transform.position);
                }
                else
                {
                    ParticleManager.Sparkle.PowerupEffect(transform.position);
                }
                SoundManager.Ptr().Icecream3Sound();
            }

            // destroy
            if (mLife < 0f)
            {
                transform.parent = null;
                gameObject.SetActive(false);
            }

            transform.localPosition = MyMath.Vector3LerpFast(transform.localPosition, collectTo, DeltaTime.time * 5f);
            resetOptTimer = true;
            // Shrinks with remaining life: mLife 0.35 gives sin(pi/2) = 1, and mLife 0 gives 0.
            float scale = Mathf.Sin((mLife / 0.35f) * Mathf.PI * 0.5f);
            transform.localScale = new Vector3(scale, scale, scale);
        }
        else
        {
            // Bobs up to 0.133 units above and below its start position.
            transform.localPosition = new Vector3(originalPosition.x, originalPosition.y + (Mathf.Sin(mEffect * 3f) * 0.133f), originalPosition.z);
        }

        // Each frame that did a throttled update counts once against the shared budget and
        // restarts the timer.
        if (resetOptTimer)
        {
            DeltaTime.spriteUpdateCount++;
            resetOptTimer = false;
            optTimer = 0f;
        }
    }
    
    public override void Collect(Transform playerTransform)
    {
        mCollected = true;
        // Parenting makes collectTo relative to the player, so the power-up follows the player
        // while shrinking.
        transform.parent = playerTransform;
        Player.shared.ActivatePowerup(type);
        
    }
}
