/*
 * Plays the life-lost animation. The penguin sprite loops while it slides in, counts its displayed
 * lives down by one, then slides off and tells the parent HUDManager to close it. StartAnimation
 * queues two action sequences into a shared list, and Update advances that list every frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class LifePenguin : MonoBehaviour
{
    public MySpriteAnimation animator;
    public TMPro.TextMeshPro lifeCount;

    private List<BaseAction> actions = new List<BaseAction>();
    void Start()
    {

    }

    public void StartAnimation(int lives)
    {
        lifeCount.text = lives.ToString();
        animator.AddAnimationClip("play", "life", 4, 0.4f, true);
        animator.PlayAnimation("play", false);

        RootAnimation();

        ChangeLifeAnimation();
    }
    private void ChangeLifeAnimation()
    {
        // At 2.25 seconds the penguin has just arrived (1.65 + 0.6), so the number squashes flat,
        // decrements through ChangeLifeCount called by name, and grows back.
        DelayTime delay = new DelayTime(0.25f * 9.0f);

        ActionScaleTo scaleTo = new ActionScaleTo(lifeCount.gameObject, new Vector3(1, 0, 1),0.1f);
        ActionCallFunc callFunc = new ActionCallFunc(gameObject, "ChangeLifeCount");

        ActionScaleTo scaleTo2 = new ActionScaleTo(lifeCount.gameObject, new Vector3(1, 1, 1), 0.1f);
        ActionSequence sequence = new ActionSequence();
        sequence.AddAction(delay);
        sequence.AddAction(scaleTo);
        sequence.AddAction(callFunc);
        sequence.AddAction(scaleTo2);

        actions.Add(sequence);
    }

    private void RootAnimation()
    {
        DelayTime delay = new DelayTime(1.65f);

        ActionMoveTo moveTo = new ActionMoveTo(gameObject, new Vector3(0, 0, 1), 0.6f);
        EaseElasticOutAction easeOut = new EaseElasticOutAction(moveTo, 0.65f);


        DelayTime delay2 = new DelayTime(1.3f);


        // The exit target is 1.4 times the camera's half-height below the origin; with an
        // orthographic size of 5 it is y = -7.
        float target = -Camera.main.orthographicSize * 1.4f;
        ActionMoveTo moveTo2 = new ActionMoveTo(gameObject, new Vector3(0, target, 1), 0.24f);
        EaseSineInAction easeIn = new EaseSineInAction(moveTo2);

        ActionCallFunc callFunc = new ActionCallFunc(gameObject, "AnimationFinished");
        ActionSequence sequence = new ActionSequence();
        sequence.AddAction(delay);
        sequence.AddAction(easeOut);
        sequence.AddAction(delay2);
        sequence.AddAction(easeIn);
        sequence.AddAction(callFunc);

        actions.Add(sequence);

    }

    private void ChangeLifeCount()
    {
        // Relies on the label holding a whole number, as set in StartAnimation; int.Parse throws
        // otherwise.
        lifeCount.text = (int.Parse(lifeCount.text)-1).ToString();
    }

    public void AnimationFinished()
    {
        Debug.Log("Animation finished");
        transform.parent.GetComponent<HUDManager>().CloseLifeDecrease();

    }

    void Update()
    {
        BaseAction.UpdateActions(actions);
    }
}
