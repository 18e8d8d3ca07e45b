using UnityEngine;
using System.Collections;

namespace EggRun
{
    /// <summary>
    /// Opens the run with a glide from the review point to its own place, then, while IsFollow,
    /// keeps its offset from the target; its height follows the ground of the current part rather
    /// than the egg's jumps.
    /// </summary>
    public class RunEggCameraController : MonoBehaviour
    {
        public Transform targetObject;

        [SerializeField]
        private Vector3 followOffset = new Vector3(-8f, 4f, 0f);
        [SerializeField]
        private float groundSmoothTime = 0.5f;
        [SerializeField]
        private Transform reviewPoint;
        [SerializeField]
        private float reviewTime = 2f;

        public bool IsFollow { get; set; }

        private float groundHeight;
        private float heightVelocity;

        public void SetGround(Vector3 groundPosition)
        {
            groundHeight = groundPosition.y;
        }

        public void StartFirsReview()
        {
            StartCoroutine(FirstReview());
        }

        /// <summary>
        /// Ends early once the camera starts following.
        /// </summary>
        private IEnumerator FirstReview()
        {
            Vector3 endPosition = transform.position;
            Quaternion endRotation = transform.rotation;
            Vector3 startPosition = reviewPoint.position;
            Quaternion startRotation = reviewPoint.rotation;

            for (float time = 0; time < reviewTime && !IsFollow; time += Time.deltaTime)
            {
                float part = time / reviewTime;
                transform.position = Vector3.Lerp(startPosition, endPosition, part);
                transform.rotation = Quaternion.Slerp(startRotation, endRotation, part);
                yield return null;
            }

            transform.rotation = endRotation;
            if (!IsFollow)
            {
                transform.position = endPosition;
            }
        }

        private void LateUpdate()
        {
            if (!IsFollow || targetObject == null)
                return;

            Vector3 position = targetObject.position + followOffset;
            position.y = Mathf.SmoothDamp(transform.position.y, groundHeight + followOffset.y, ref heightVelocity, groundSmoothTime);
            transform.position = position;
        }
    }
}
