/*
 * Animates a score bar toward a target score. Each frame currentScore moves toward targetScore,
 * either at a fixed speed or by easing, and UpdateUI turns it into bar state. Each full 1000
 * points lights one more star and picks the bar colour from barColors, and the remainder sets how
 * full the bar is.
 */
using UnityEngine;
using System.Collections.Generic;


public class HudPointMeter : MonoBehaviour
{
	public GameObject receiverWhenDone;
	
	
	// an entry for each 1000 points, the color of the bar and the starbar
	public List<Color> barColors;
	
	public GameObject starPrefab;
	
	public GameObject fill;
	
	public ParticleEmitter starPopEffectPrefab;
	
	public float speed = 5.0f;
	public bool linear = true;
	
	private float currentScore;
	private int targetScore;
	
	List<GameObject> stars = new List<GameObject>();
	
	int currentNumThousands;
	
	Material mat;
	
	void Awake()
	{
		starPrefab.gameObject.SetActive(false);
		stars.Add(starPrefab);
		
		// The prefab itself is the first star, and seven clones follow at x offsets of -1.2, -2.4
		// and so on along the meter's rotation, making eight stars.
		for ( int i = 1 ; i < 8 ; ++i ){
			Vector3 offset = new Vector3(i * -(1.2f), 0, 0);
			
			Vector3 position = starPrefab.transform.position + transform.rotation * offset;
			
			GameObject go = (GameObject)Instantiate(starPrefab, position, starPrefab.transform.rotation);
			go.transform.parent = transform;
			
			go.transform.localScale = starPrefab.transform.localScale;
			
			go.gameObject.SetActive(false);
			
			stars.Add(go);
		}
				
		mat = fill.renderer.material;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if ( targetScore != currentScore ) {
			
			if ( linear ) {
				float delta = targetScore - currentScore;
			 
				// Real delta time keeps the bar moving at the same rate when game time is slowed
				// or paused.
				float moveAmount = TimeManager.Instance.DeltaRealTime * speed;
				
				if ( delta > 0 ) {
					currentScore = Mathf.Min( targetScore, currentScore + moveAmount );
				} else {
					currentScore = Mathf.Max( targetScore, currentScore - moveAmount );
				}
				
				// Only the linear mode sends TargetReached to receiverWhenDone.
				if ( currentScore == targetScore ) {
					if ( receiverWhenDone != null ) {
						receiverWhenDone.SendMessage("TargetReached", gameObject);
					}
				}
				
			} else {
				currentScore += (targetScore - currentScore) * TimeManager.Instance.DeltaRealTime * speed;
			}
			
			UpdateUI();
		}
	}
	
	public void SetVisible(bool visible)
	{
		gameObject.SetActive(visible);
		
		if ( visible ) {
			UpdateUI();
		}
	}
	
	
	void PopStar(int num)
	{
		if ( num < stars.Count ){
			Vector3 pos = stars[num].transform.position;
			pos = pos + ( transform.rotation * new Vector3(0,0,1));
			
			Instantiate(starPopEffectPrefab, pos , Quaternion.identity );
		}
	}
	
	void SetFill(float f)
	{
		// The texture offset runs from 0.95 when the bar is empty to 0 when it is full, e.g. f =
		// 0.5 gives 0.475.
		float w = 1.0f - 0.05f;
		
		mat.SetTextureOffset("_MainTex", new Vector2(w - f * w, 0));
	}
	
	void UpdateUI()
	{
		// For example, a score of 2450 gives 2 thousands and 450 left over, so the bar is 45%
		// full; the count is clamped to the last colour.
		int numThousands = Mathf.Clamp( (int)currentScore / 1000 , 0, barColors.Count - 1 );
		
		int remains = (int)currentScore % 1000;
		
		SetFill( ( remains / 1000f ) );
		MathUtils.SetColor( fill, barColors[numThousands], MathUtils.ColorChangeType.Emissive);
		
		for ( int i = 0 ; i < stars.Count ; i++ ){
			// Stars stay hidden while the meter itself is inactive.
			stars[i].SetActive(( i < numThousands ) && gameObject.activeInHierarchy );
		}
		
		// When the count rises from 1 to 2, the effect spawns at star index 1, which is the star
		// that has just lit.
		if ( numThousands != currentNumThousands ) {
			PopStar( currentNumThousands );
		}
		
		currentNumThousands = numThousands;
	}
	
	public int Score {
		get { return targetScore; }
		set {
				targetScore = value;
		}
	}
	
	public void Reset (int points)
	{
		currentScore = points;
		targetScore = points;
		// Setting the count before UpdateUI means a reset inside the coloured range pops no star.
		currentNumThousands = (int) currentScore / 1000;
		UpdateUI();
	}
}
