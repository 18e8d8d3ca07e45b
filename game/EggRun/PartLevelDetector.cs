/*
 * Trigger inside a level part that, when a ball-layer object enters, copies its lane range to the
 * owning part and to the entering character. The range is the serialized default unless generation
 * assigned another one, and ObjectPool resets it to the default each time the part is reused.
 */
using UnityEngine;

namespace EggRun
{
    public class PartLevelDetector : MonoBehaviour
    {
        [SerializeField]
        private LevelPart parent;

        public LineInfo LineInfo
        {
            get {
                // A detector never assigned falls back to the default, so the getter returns null
                // only if the default itself is null.
                if (lineInfoAfterGeneration == null) {
                    lineInfoAfterGeneration = lineInfoDefault;
                }
                return lineInfoAfterGeneration;
            }
            set {
                lineInfoAfterGeneration = value;
            }
        }
        
        [SerializeField]
        private LineInfo lineInfoDefault;
        private LineInfo lineInfoAfterGeneration;

        public void SetDefaultLineInfo()
        {
            // Shares the default object rather than copying it.
            lineInfoAfterGeneration = lineInfoDefault;
        }

        private void OnTriggerEnter(Collider colliderInfo) 
        {
            if (parent == null)
                return;
            
            if (LayerManager.IsBall(colliderInfo.gameObject)) 
            {
                parent.LineInfo = LineInfo;

                EggRunBaseCharacter character = colliderInfo.gameObject.GetComponent<EggRunBaseCharacter>();
                if (character == null) 
                    return;
                
                character.LineInfo = LineInfo;
            }
        }
    }
}
