/*
 * On start, writes the total of unlocked feathers from Persistence into the medals TextMesh using
 * invariant digits.
 */
using UnityEngine;
using System.Globalization;

public class TotalMedals : MonoBehaviour
{
	public TextMesh medals;
	
	void Start()
	{
		medals.text = Persistence.GetTotalUnlockedFeathers().ToString( CultureInfo.InvariantCulture );
	}
}
