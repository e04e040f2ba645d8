/*
 * Animates a discarded power-up. For one second it fades out and then destroys itself, while it
 * rotates, falls under gravity and slides sideways. AddForce adds to its velocity; Update advances
 * both actions together and integrates the velocity.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PowerupRemove : MonoBehaviour
{
    private float gravity = -20f;
    private Vector3 velocity;
    private List<BaseAction> actions = new List<BaseAction>();

    void Start()
    {
        ActionSequence seq = new ActionSequence();
        // The sequence fades to 0 over 1 second, then destroys the object.
        seq.AddAction(new ActionFadeTo(gameObject, 0f, 1.0f));
        seq.AddAction(new ActionDestroy(gameObject));
        actions.Add(seq);

        // Runs in parallel with the fade. The int overload of Range gives a 70 to 99 degree turn,
        // signed by the player's direction.
        actions.Add(new ActionRotateBy(gameObject, Player.shared.GetDirection() * UnityEngine.Random.Range(70, 100), 1f));
    }

    public void AddForce(Vector3 force)
    {
        velocity += force;
    }

    void Update()
    {
        BaseAction.UpdateActions(actions);

        velocity.y += gravity * DeltaTime.time;

        const float slideAmount = 3f;
        float xDir = DeltaTime.time * slideAmount;
        // Once velocity.x is below this frame's step, it keeps dropping by 3 units per second, so
        // the object drifts ever further toward negative x.
        if (xDir > velocity.x)
        {
            velocity.x -= xDir;
        }
        transform.position += velocity * DeltaTime.time;
    }
}
