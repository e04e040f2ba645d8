/*
 * Animates a floating goal: while grounded it bobs, its balloon sways, and three ropes are
 * stretched and turned each frame so they keep reaching their anchors. Start is guarded by the
 * inherited init flag and records the rest positions and rope lengths that Update depends on.
 * OnHit starts the finish sequence once. After StartFly switches the state, Update instead drifts
 * the goal with a velocity that speeds up upward and towards goalDirection.
 */
using UnityEngine;

public class Goal : StaticCollider
{
    public Transform balloon;
    public Transform leftRope;
    public Transform leftRopeTo;
    public Transform midRope;
    public Transform midRopeTo;
    public Transform rightRope;
    public Transform rightRopeTo;

    public Transform basketPosition;

    public tk2dSprite basketBack1;
    public tk2dSprite basketBack2;
    public tk2dSprite basketFront;

    /// <summary>
    /// Static, so all goals share it; each goal that initialises overwrites it with its own
    /// balloon's collection.
    /// </summary>
    public static tk2dSpriteCollectionData sharedCollection = null;

    // Use this for initialization
    void Start()
    {
        if (!init)
        {
            init = true;

            sharedCollection = balloon.GetComponent<tk2dSprite>().Collection;

            animate = true;
            originalPosition = transform.localPosition;

            balloonPosition = balloon.localPosition;

            // Rest length of each rope: the distance from the rope's local position to its anchor,
            // with the anchor converted into the goal's local space. Update divides the current
            // length by this value.
            leftOriginalDistance = (transform.worldToLocalMatrix.MultiplyPoint(leftRopeTo.position) - leftRope.localPosition).magnitude;
            midOriginalDistance = (transform.worldToLocalMatrix.MultiplyPoint(midRopeTo.position) - midRope.localPosition).magnitude;
            rightOriginalDistance = (transform.worldToLocalMatrix.MultiplyPoint(rightRopeTo.position) - rightRope.localPosition).magnitude;

            float width = 4f;
            float height = 7f;

            // A 4 by 7 rectangle centred on the goal's start position; a goal at (10, 2) spans x 8
            // to 12 and y -1.5 to 5.5.
            mRect = new Rect(transform.position.x - width * 0.5f, transform.position.y - height * 0.5f, width, height);
        }
    }

    public Vector3 GetBasketPosition(bool world)
    {
        if (world)
            return basketPosition.position;

        return basketPosition.localPosition;
    }

    public override void OnHit(Player player)
    {
        // Only the first hit triggers the jump and the sounds; later hits do nothing.
        if (!finish)
        {
            finish = true;

            player.JumpToGoal(this);


            SoundManager.Ptr().StopMusic();
            SoundManager.Ptr().GoalSound();
        }
    }

    private float leftOriginalDistance;
    private float midOriginalDistance;
    private float rightOriginalDistance;

    private Vector3 balloonPosition;
    private Vector3 originalPosition;


    private Vector3 mVelocity = Vector3.zero;

    private float mEffect;

    private bool animate = false;

    public int goalDirection = 1;

    public float rotateAmount = 4f;

    // Update is called once per frame
    void Update()
    {
        if (animate)
        {
            if (mState == GoalState.GROUND)
            {
                // Body and balloon bob by 0.06 units with a period of about 1.57 s. The balloon
                // also sways up to rotateAmount degrees, about every 4.2 s.
                mEffect += DeltaTime.time;

                transform.localPosition = new Vector3(originalPosition.x, originalPosition.y + Mathf.Sin(mEffect * 4) * 0.06f, originalPosition.z);
                balloon.localRotation = Quaternion.Euler(new Vector3(0, 0, Mathf.Sin(mEffect * 1.5f) * rotateAmount));
                balloon.localPosition = new Vector3(balloonPosition.x, balloonPosition.y + Mathf.Sin(mEffect * 4) * 0.06f, balloonPosition.z);

                // Scale is current length over rest length, and the angle turns the rope's local
                // up axis towards the anchor. A push of (0, 2) gives 0 degrees and (-1, 0) gives
                // 90; a rest length of 2 with a current length of 2.2 scales by 1.1.
                Vector3 push = transform.worldToLocalMatrix.MultiplyPoint(leftRopeTo.position) - leftRope.localPosition;
                float dist = push.magnitude;
                float angle = Mathf.Atan2(-push.x, push.y) * Mathf.Rad2Deg;

                float scale = dist / leftOriginalDistance;
                leftRope.transform.localScale = new Vector3(scale, scale, scale);
                leftRope.localRotation = Quaternion.Euler(new Vector3(0, 0, angle));


                push = transform.worldToLocalMatrix.MultiplyPoint(midRopeTo.position) - midRope.localPosition;
                dist = push.magnitude;
                angle = Mathf.Atan2(-push.x, push.y) * Mathf.Rad2Deg;

                scale = dist / midOriginalDistance;
                midRope.transform.localScale = new Vector3(scale, scale, scale);
                midRope.localRotation = Quaternion.Euler(new Vector3(0, 0, angle));


                push = transform.worldToLocalMatrix.MultiplyPoint(rightRopeTo.position) - rightRope.localPosition;
                dist = push.magnitude;
                angle = Mathf.Atan2(-push.x, push.y) * Mathf.Rad2Deg;

                scale = dist / rightOriginalDistance;
                rightRope.transform.localScale = new Vector3(scale, scale, scale);
                rightRope.localRotation = Quaternion.Euler(new Vector3(0, 0, angle));
            }
            else
            {
                // Starting from (0, -2.5) the goal first dips, then starts rising after about 0.83
                // s (2.5 / 3).
                transform.localPosition += mVelocity * DeltaTime.time;

                mVelocity.x += DeltaTime.time * 3f * goalDirection;
                mVelocity.y += DeltaTime.time * 3f;
            }
        }
    }

    GoalState mState = GoalState.GROUND;

    bool finish = false;

    private void StartFly()
    {
        // Repeated calls neither reset the velocity nor play the sparkle again.
        if (mState != GoalState.FLY)
        {
            mState = GoalState.FLY;

            mVelocity = new Vector3(0, -2.5f, 0f);
            ParticleManager.Sparkle.GoalEffect(basketPosition.position);
        }
    }

}
