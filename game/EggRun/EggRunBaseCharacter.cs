using UnityEngine;

namespace EggRun
{
    /// <summary>
    /// A runner of the Egg Run: while isMoving it runs along the parts (LevelGenerator lays them out
    /// along +x) at MoveSpeed in game time.
    /// </summary>
    public abstract class EggRunBaseCharacter : MonoBehaviour
    {
        /// <summary>
        /// Stands in for the runner when light probes are sampled; GameController keeps it at the
        /// runner's place in the current part's original position.
        /// </summary>
        [SerializeField]
        private Transform lightProbesAnchor;
        [SerializeField]
        protected Animator animator;

        [HideInInspector]
        public bool isMoving;

        public Transform LightProbesAnchor { get { return lightProbesAnchor; } }
        public float MoveSpeed { get; set; }
        /// <summary>
        /// Lanes open on the stretch the runner last entered, given by the part's detectors.
        /// </summary>
        public LineInfo LineInfo { get; set; }

        public virtual void Prepare()
        {
            isMoving = false;
        }

        public virtual void StartRun()
        {
            animator.SetTrigger("Run");
        }

        public virtual void Sleep()
        {
            animator.speed = 0;
        }

        public virtual void WakeUp()
        {
            animator.speed = 1;
        }

        protected virtual void Update()
        {
            if (!isMoving)
                return;

            transform.position += Vector3.right * MoveSpeed * GameTime.DeltaTime;
        }
    }
}
