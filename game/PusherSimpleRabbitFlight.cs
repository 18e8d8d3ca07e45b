/*
 * Launches any rigidbody that touches or enters this object toward a landing point, either along a
 * parabola or in a straight line at a fixed speed. A collision or trigger contact goes to OnHit.
 * OnHit starts a coroutine that waits addVelocityDelay seconds and then calls AddForce. AddForce
 * plays the push sound, resolves the landing point through TransformFinalPoint and overwrites the
 * body's velocity. OnHit, Awake and AddForce are virtual, so a subclass can change the contact
 * filter and the launch.
 */
using System.Collections;
using UnityEngine;

public class PusherSimpleRabbitFlight : MonoBehaviour
{
    /// <summary>
    /// Landing point, read as an offset from this object when isRelativeToPosition is set and as a
    /// world position otherwise.
    /// </summary>
    public Vector3 finalPoint = Vector3.left;
    public bool useParabola = true;
    public float parabolaHeightPercent = 0.5f;
    public float pushVelocity = 5f;
    public float addVelocityDelay = 0.1f;
    public bool isRelativeToRotation = false;
    public bool isRelativeToPosition = true;

    private AudioSource audioSourcePush;

    private void OnCollisionEnter(Collision collision)
    {
        OnHit(collision.collider);
    }

    private void OnTriggerEnter(Collider other)
    {
        OnHit(other);
    }

    protected virtual void Awake()
    {
        audioSourcePush = gameObject.GetOrAddComponent<AudioSource>();
        audioSourcePush.loop = false;
        audioSourcePush.playOnAwake = false;
    }

    private IEnumerator AddForceCoroutine(Rigidbody body, float time)
    {
        Vector3 speed = body.velocity;
        yield return new WaitForSeconds(time);

        AddForce(body, speed);
    }

    protected virtual void AddForce(Rigidbody body, Vector3 startVelocity)
    {
        PlayPushSound();

        // The body may have been destroyed during the delay; the sound still plays before this
        // check.
        if (body != null)
        {
            Vector3 gFinalPoint = TransformFinalPoint(finalPoint);
            Vector3 finalForce;

            if (useParabola)
                finalForce = GetParabolaVelocity(body.transform.position, gFinalPoint, body.mass, body.drag, parabolaHeightPercent);
            else
                finalForce = (gFinalPoint - body.transform.position).normalized * pushVelocity;
            // The velocity is replaced rather than added to, so the speed the body had on contact
            // does not change the throw.
            body.velocity = finalForce;
        }
    }

    protected void PlayPushSound()
    {
        if(audioSourcePush != null)
            audioSourcePush.PlayOneShot(audioSourcePush.clip, AudioListener.volume);
    }

    public Vector3 TransformFinalPoint(Vector3 finalPoint)
    {
        Vector3 point = finalPoint;
        // Example without rotation: this object at (2,0,0) and finalPoint (-1,0,0) give (1,0,0).
        // With isRelativeToRotation, TransformPoint also applies this object's rotation and scale.
        if (isRelativeToPosition)
        {
            if (isRelativeToRotation)
                point = transform.TransformPoint(point);
            else
                point = transform.position + point;
        }
        return point;
    }
    /// <summary>
    /// This is the exact inverse of TransformFinalPoint under the same flags, turning a world point
    /// back into the stored form.
    /// </summary>
    public Vector3 InverseTransformFinalPoint(Vector3 finalPoint)
    {
        Vector3 point = finalPoint;
        if (isRelativeToPosition)
        {
            if (isRelativeToRotation)
                point = transform.InverseTransformPoint(point);
            else
                point = -transform.position + point;
        }
        return point;
    }

    protected virtual void OnHit(Collider other)
    {
        // Every contact with a rigidbody starts its own coroutine, so repeated contacts push the
        // body again.
        if (other.attachedRigidbody != null)
        {
            StartCoroutine(AddForceCoroutine(other.attachedRigidbody, addVelocityDelay));
        }
    }
        
    /// <summary>
    /// Returns a launch velocity whose arc rises heightUp above start and then falls heightDown to
    /// finish. The horizontal gap is covered evenly over the rise time plus the fall time.
    /// Physics.gravity.y must be non-zero.
    /// </summary>
    protected static Vector3 GetParabolaVelocity(Vector3 start, Vector3 finish, float mass, float drag, float parabolaHeightPercent)
    {
        // определяем направление силы
        Vector3 delta = finish - start;
        //удаляем координату у - высоту
        Vector3 deltaXZ = delta;
        deltaXZ.y = 0;

        //высота параболы
        float minHeight = delta.magnitude * parabolaHeightPercent;
        float heightUp = minHeight;
        float heightDown = minHeight;

        // The apex sits minHeight above whichever end is higher, so the height difference is added
        // to the leg that climbs or to the leg that falls.
        if (start.y < finish.y)
        {
            heightUp += Mathf.Abs(finish.y - start.y);
        }
        else
        {
            heightDown += Mathf.Abs(finish.y - start.y);
        }

        // Each leg uses the free-fall time t = sqrt(2h/g).
        float t1 = Mathf.Sqrt(Mathf.Abs(heightUp * 2f / Physics.gravity.y));
        float t2 = Mathf.Sqrt(Mathf.Abs(heightDown * 2f / Physics.gravity.y));
        float t = t1 + t2;

        // ускорение
        var a = Mathf.Abs(Physics.gravity.y);
        // скорость вверх, с которой нужно запустить тело
        float velocityY = (heightUp * 2f + a * t1 * t1) / (t1 * 2f);

        return Vector3.up * velocityY + deltaXZ / t;
    }
}
