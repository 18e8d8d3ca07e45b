/*
 * Shows the saved money in a TextMesh and, when Persistence reports a change, eases the shown
 * number toward the new amount. The change handler is subscribed in Start and removed in
 * OnDestroy.
 */
using UnityEngine;
using System.Globalization;

// подсчитывает монетки
public class TotalMoney :MonoBehaviour
{
	private float current;
	private int targetMoney;
	private TextMesh moneyTextMesh;
	private bool running;
	
	public float speed = 10;
	
	void Start()
	{
		current = Persistence.GetMoney();
		targetMoney = Persistence.GetMoney();
		
		moneyTextMesh = GetComponent<TextMesh>();
		moneyTextMesh.text = targetMoney.ToString( CultureInfo.InvariantCulture );
		
		Persistence.OnChanged += PersistenceChanged;
	}
	
	void OnDestroy()
	{
		Persistence.OnChanged -= PersistenceChanged;
	}
	
	private void PersistenceChanged()
	{
		running = true;
		targetMoney = Persistence.GetMoney();
	}
	
	void Update()
	{
		if ( running ) {
			float delta = targetMoney - current;
			// Each frame closes a share of the gap, e.g. speed 10 and a 0.02-second frame close
			// 20% of it.
			current = current + delta * Time.deltaTime * speed;

			int ceiled = Mathf.RoundToInt(current);

			moneyTextMesh.text = ceiled.ToString( CultureInfo.InvariantCulture );
			
			// The animation stops once the rounded value reaches the target.
			if ( ceiled == targetMoney ) {
				running = false;
			}
		}
	}
}
