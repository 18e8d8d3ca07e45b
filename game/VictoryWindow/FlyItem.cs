using System;
using System.Collections;
using UnityEngine;

namespace VictoryWindow
{
    /// <summary>
    /// Flies a copy of an item (a star's coin reward) from where it stands to the target, such as
    /// the total money label, and says so when it arrives.
    /// </summary>
    public class FlyItem : MonoBehaviour
    {
        public event Action OnFinish;

        [SerializeField]
        private Transform target;
        [SerializeField]
        private float time = 0.8f;
        [SerializeField]
        private iTween.EaseType easeType = iTween.EaseType.easeInQuad;

        private GameObject item;

        /// <summary>
        /// Takes a copy of the item to fly; a copy still flying is dropped without finishing.
        /// </summary>
        public void SetItem(GameObject source)
        {
            if (item != null)
            {
                Destroy(item);
            }
            item = (GameObject)Instantiate(source);
            item.transform.parent = transform;
            item.SetActive(false);
        }

        /// <summary>
        /// Starts the copy at the given world position and moves it onto the target.
        /// </summary>
        public void Move(Vector3 from)
        {
            item.SetActive(true);
            item.transform.position = from;
            var args = new Hashtable();
            args["position"] = target.position;
            args["time"] = time;
            args["easetype"] = easeType;
            args["ignoretimescale"] = true;
            args["oncomplete"] = "MoveComplete";
            args["oncompletetarget"] = gameObject;
            iTween.MoveTo(item, args);
        }

        /// <summary>
        /// Forgets every finish handler, so that one arrival is not counted again by the next.
        /// </summary>
        public void DropFinish()
        {
            OnFinish = null;
        }

        private void MoveComplete()
        {
            if (item != null)
            {
                Destroy(item);
                item = null;
            }
            var handler = OnFinish;
            if (handler != null) handler();
        }
    }
}
