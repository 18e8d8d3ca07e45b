/*
 * Holds an inspector-edited list of tier menu entries, each pairing a texture with a title.
 */
using System;
using UnityEngine;

using System.Collections.Generic;

public class TierMenuDatabase : MonoBehaviour {
    
    [Serializable]
    public class TierMenuInfo {
        public Texture texture;
        public string title;
    }
    
    public List<TierMenuInfo> tiers;
}
