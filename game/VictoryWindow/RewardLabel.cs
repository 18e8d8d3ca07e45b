/*
 * Exposes the serialized reward TextMesh through a read-only Label property.
 */
using UnityEngine;

namespace VictoryWindow{
	public class RewardLabel : MonoBehaviour {
		
		[SerializeField]
		private TextMesh labelReward;
		
		public TextMesh Label { get { return labelReward; } }
		
	}
}
