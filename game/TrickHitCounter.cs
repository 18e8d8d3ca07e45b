/*
 * Counts hits; Check is true only for the first one.
 */
using UnityEngine;

class TrickHitCounter : MonoBehaviour {
    public int hitsCount = 0;

    public bool Check() {
        ++hitsCount;
        return hitsCount == 1;
    }
}
