/*
 * Spring-loaded launcher: a body touching the pusher is snapped onto the pad and given a launch
 * velocity toward a randomly chosen point to the right. The pad then plays a push pose followed by
 * a spring bounce that dies away. OnHit filters contacts and calls AddForce at once. AddForce
 * computes the launch and starts PushCoroutine, which holds the pad for pushTime while isPushing
 * is set. While isPushing is false, FixedUpdate blends the pad between padPos and its rest pose
 * using forceModifier.value, and flips forceModifier.target to make the bounces. finalPoint, the
 * launch settings, GetParabolaVelocity and PlayPushSound come from the base class.
 */
using System.Collections;
using UnityEngine;
using RabbitFlight;

[RequireComponent(typeof(SphereCollider))]
public class PusherSimpleSkinnedRabbitFlight : PusherSimple
{
    public Rigidbody pad; //тарелочка на пружине, движется при пружинении.

    /// <summary>
    /// Rest pose of the pad in its parent's local space, captured once in Awake.
    /// </summary>
    private Vector3 padStartPos;
    private Quaternion padStartRot;
    /// <summary>
    /// Pose the pad springs from toward the rest pose: where a push left it, or the top of the next
    /// bounce.
    /// </summary>
    private Vector3 padPos;
    private Quaternion padRot;

    public float pushTime = 0.15f;
    public float bouncePercent = 0.3f;
    public float bounceMinLen = 0.1f;
    public float springSpeed = 4;
    private bool isPushing = false;

    /// <summary>
    /// A value of 0 places the pad at padPos and a value of 1 at the rest pose; target chooses
    /// which end it heads to.
    /// </summary>
    FloatSmooth forceModifier = new FloatSmooth(4);

    protected override void Awake()
    {
        base.Awake();

        // Each pusher picks its own throw distance along world right from the configured jumper
        // power range.
        finalPoint = Vector3.right * Random.Range(Config.Instance.MinJumperPower, Config.Instance.MaxJumperPower + 1);
        forceModifier.speed = springSpeed;

        // IgnoreCollision needs both colliders enabled, so any disabled one is reported and
        // switched on before the call.
        if (!pad.collider.enabled || !collider.enabled)
        {
            Debug.LogWarning("Both colliders need to be activated when calling IgnoreCollision" + System.Environment.NewLine +
                "Pad: " + pad.collider.gameObject.Hierarchy() + " is active: " + pad.collider.gameObject.activeInHierarchy + " enabled: " + pad.collider.enabled + System.Environment.NewLine +
                "Collider: " + collider.gameObject.Hierarchy() + " is active: " + collider.gameObject.activeInHierarchy + " enabled: " + collider.enabled + System.Environment.NewLine +
                "Enabling boths"
                );
            pad.collider.enabled = true;
            collider.enabled = true;
                
        }

        //body фазовое тело, которое не замечает коллайдер,
        //но вызывает OnCollision с ним
        //т.е. body от имени коллайдера вызывает OnCollisionXXX
        Physics.IgnoreCollision(pad.collider, this.collider); //трюк
        padStartPos = padPos = pad.transform.localPosition;
        padStartRot = padRot = pad.transform.localRotation;
    }

    protected override void OnHit(Collider other)
    {
        //0 - в объекте в спрингджоинте всегда есть соленоид, и он не должен пружинить
        if (other.name == "spring_joint")
            return;
        // - тоже ингноррится
        if (other == pad.collider)
            return;
        // The push moves the pad onto the body's launch position, so the pad must not collide with
        // that body.
        Physics.IgnoreCollision(other, pad.collider);
        if (other.attachedRigidbody != null)
        {
            // Unlike the delayed base push, the launch happens inside the same physics callback.
            AddForce(other.attachedRigidbody, other.attachedRigidbody.velocity);
        }
    }

    private void FixedUpdate()
    {
        float deltaTime = Time.fixedDeltaTime;
        forceModifier.Update(deltaTime);

        if (!isPushing)
        {
            var padParent = pad.transform.parent;

            // Poses are blended in parent space and then converted to world space, because
            // MovePosition and MoveRotation take world values.
            pad.MovePosition(padParent.TransformPoint(Vector3.Slerp(padPos, padStartPos, forceModifier.value)));
            pad.MoveRotation(padParent.rotation * Quaternion.Slerp(padRot, padStartRot, forceModifier.value));

            if (forceModifier.isFinishedNow)
            {
                // Each bounce is bouncePercent of the last displacement. Example: a push that
                // lifts the pad 1.0, with bouncePercent 0.3 and bounceMinLen 0.1, gives one bounce
                // of 0.3. The next one would be 0.09, which is below the minimum, so the pad
                // settles.
                float bounceDist = (padPos - padStartPos).magnitude * bouncePercent;
                if (bounceDist > bounceMinLen)
                {
                    //расчёт новой точки пружинения
                    if (forceModifier.target == 0)
                    {
                        forceModifier.target = 1;
                    }
                    else
                    {
                        forceModifier.target = 0;

                        //расчёт следующей точки пружинения
                        padPos = padStartPos + Vector3.up * bounceDist;
                        padRot = padStartRot;
                    }
                }
                else
                {
                    //остановка
                    if (forceModifier.target == 1)
                        padPos = padStartPos;
                    else
                        forceModifier.target = 1;
                }
            }
        }
    }

    protected override void AddForce(Rigidbody body, Vector3 startVelocity)
    {
        PlayPushSound();

        if (body == null)
        {
            return;
        }

        // The gap defaults to the vertical distance from pad to body; a SphereCollider's radius
        // replaces it when the body has one.
        float bodyDistance = Mathf.Abs(pad.transform.position.y - body.position.y);

        {
            var s = body.GetComponent<SphereCollider>();
            if(s != null)
            {
                bodyDistance = s.radius;
            }
        }

        // The body is placed bodyDistance away from the pad along the pad's up axis.
        Vector3 finalBodyPosition = pad.transform.position + pad.transform.TransformDirection(Vector3.up) * bodyDistance;
            
        //финальные координаты контейнера = конечные координаты активатора
        Vector3 gFinalPoint = base.transform.position + finalPoint;

        Vector3 finalForce;
        if (useParabola)
        {
            //параболический вектор равнодействующей силы
            finalForce = GetParabolaVelocity(finalBodyPosition, gFinalPoint, body.mass, body.drag, parabolaHeightPercent);
        }
        else
        {
            finalForce = (gFinalPoint - finalBodyPosition).normalized * pushVelocity;
        }

        // The blend restarts at padPos, but FixedUpdate leaves the pad alone until isPushing
        // clears.
        forceModifier.target = 0;
        forceModifier.value = 0;

        isPushing = true;
        StartCoroutine(PushCoroutine(body, finalForce, finalBodyPosition));
    }

    IEnumerator PushCoroutine(Rigidbody body, Vector3 velocity, Vector3 newPos)
    {
        if (body.isKinematic)
            yield return null;

        // The body is moved and given its velocity before the pad moves, so the throw starts from
        // the pad surface.
        body.position = newPos;
        body.velocity = velocity;

        // Example: pushTime 0.15 at a 0.02 step gives 8 physics steps; there are never fewer than
        // 2.
        int iterations = Mathf.Max(2, Mathf.CeilToInt(pushTime / Time.fixedDeltaTime));
        for(int i = 0; i < iterations; i++)
        {
            pad.MovePosition(newPos);
            // The pad turns to face the launch direction, using the parent's left axis as its up
            // hint, and then the fixed Euler offsets are applied.
            pad.MoveRotation(Quaternion.LookRotation(velocity, pad.transform.parent.TransformDirection( Vector3.left)) * Quaternion.Euler(90, 0, 0) * Quaternion.Euler(0, -90, 0));
        
            yield return new WaitForFixedUpdate();
        }

        // The pose the push reached becomes the spring start, and target 1 makes FixedUpdate swing
        // the pad back to rest.
        padPos = pad.transform.localPosition;
        padRot = pad.transform.localRotation;

        forceModifier.target = 1;
        isPushing = false;
    }
}
