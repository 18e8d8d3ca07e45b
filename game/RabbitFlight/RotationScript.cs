using UnityEngine;



namespace RabbitFlight
{
	public class RotationScript : MonoBehaviour {
		[SerializeField] bool isRandomSpeed; // дает рандомную скорость в пределах Config.Instance.MinRotationOfObjectSpeed .. Config.Instance.MaxRotationOfObjectSpeed
		[SerializeField] Vector3 _direction = Vector3.up; // в какую сторону крутится объект
		public float rotationSpeed; // скорость вращения объекта

		void Start () 
		{
			// The speed is chosen once at start, so later changes to the Config values do not
			// reach this object.
			if (isRandomSpeed)
				rotationSpeed = Random.Range (Config.Instance.MinRotationOfObjectSpeed, Config.Instance.MaxRotationOfObjectSpeed);
			else
				rotationSpeed = Config.Instance.RotationOfObjectSpeed;
		}

		void Update () 
		{
			// Turns by rotationSpeed degrees every frame around _direction, scaled by
			// GameTime.TimeScale and not by frame time.
			transform.Rotate(_direction * rotationSpeed * GameTime.TimeScale);   
		}
	}
}
