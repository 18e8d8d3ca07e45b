/*
 * Predicts a ball path by stepping a simple physics model and stores it as TrajectorySection
 * segments, which DrawPrediction shows as debug lines. Each step of PredictTrajectory removes the
 * gravity and velocity parts that point into supporting surfaces, moves the ball, bounces it off
 * colliders swept along the move and applies friction from its supports. The step's distance is
 * then subtracted from the remaining length. GetNormalToPrimitiveColliderAtPos gives exact normals
 * for sphere and box colliders; other colliders fall back to the hit normal.
 */
using System.Collections.Generic;
using UnityEngine;

public class BallTrajectoryPredictor : MonoBehaviour
{
	protected List<TrajectorySection> predictedTrajectory = new List<TrajectorySection>();
	
	/// <summary>
	/// For each section it draws the segment in white and short lines at its end for the debug
	/// normals and bounce limits, plus a small red upward tick.
	/// </summary>
	protected void DrawPrediction()
	{
		Vector3 offset = Vector3.zero;

		foreach (TrajectorySection section in predictedTrajectory)
		{	
			var end = section.ray.GetPoint(section.length);

			DrawLine(offset, section.ray.origin, end, Color.white);
			
			DrawLine(offset, end, end + section.debugNormalOnEnd, Color.green);
			
			DrawLine(offset, end, end + section.debugOldNormalOnEnd, Color.blue);
			
			DrawLine(offset, end, end + section.debugBounceMinOnEnd, Color.black);
			DrawLine(offset, end, end + section.debugBounceMaxOnEnd, Color.grey);
			
			DrawLine(offset, end, end + Vector3.up * 0.01f, Color.red);
		}
	}
	
	/// <summary>
	/// velocity, length and iterations are used up in place, so the caller sees what is left; ray
	/// only gives the start point. Sections are appended to predictedTrajectory, which this method
	/// does not clear.
	/// </summary>
	protected void PredictTrajectory(float sphereSize, ref float length, float mass, PhysicMaterial ballMat, ref Ray ray, ref Vector3 velocity, float timestep, ref int iterations)
	{
		var pos = ray.origin;
		var specialEndObjectFound = false;
		var supportHits = SpherecastSupportingObjects(pos, sphereSize);
		var interactedObjectList = new List<GameObject>();
		while (iterations-- > 0 && !specialEndObjectFound && length > 0)
		{
			var forceGravity = Physics.gravity * mass * timestep;

			foreach (var hit in supportHits)
			{
				// On flat ground the normal points up and gravity down, so the whole gravity
				// impulse is removed and a resting ball does not sink.
				if (Vector3.Dot (hit.normal, forceGravity) < 0) //"Up" this direciton
					forceGravity -= Vector3.Project (forceGravity, hit.normal);
				if (Vector3.Dot (hit.normal, velocity) < 0)
					velocity = velocity - Vector3.Project (velocity, hit.normal);
			}

			velocity += forceGravity * 0.25f;
			
			var normalToObject = Vector3.zero;
			var sumOfNormals = Vector3.zero;
			var posNew = pos + velocity * timestep;
			
			// A swept hit counts only if its collider also overlaps the new position or the
			// trigger check below.
			var nearby = new List<Collider>(Physics.OverlapSphere (posNew, sphereSize));
			
			var ballVelocityRay = new Ray(pos, velocity);
			
			var hits = Physics.SphereCastAll(ballVelocityRay, sphereSize, velocity.magnitude * timestep, LayerManager.RealLayers);
			
			// This overlap at the end of the sweep also covers water layers, so triggers there are
			// passed to CheckSpecial.
			var nextWaterAndTrigger = new List<Collider>(Physics.OverlapSphere(ballVelocityRay.GetPoint(velocity.magnitude * timestep), sphereSize, LayerManager.RealLayersAndWater));

			foreach (var n in nextWaterAndTrigger)
			{
				if (n.isTrigger)
				{
					CheckSpecial(ref velocity, pos, ref specialEndObjectFound, interactedObjectList, ref posNew, n);
				}
			}
		
			// Find all colliders involved in motion
			foreach (var hit in hits)
			{
				if (!(nearby.Contains(hit.collider) || nextWaterAndTrigger.Contains(hit.collider)))
					continue;

				// Uses the exact sphere or box normal at the new position, and the cast's hit
				// normal when that is zero.
				normalToObject = GetNormalToPrimitiveColliderAtPos(hit.collider, posNew);
				if (normalToObject == Vector3.zero)
					normalToObject = hit.normal;

				// Removes the part of the normal that points into a support and normalizes the
				// rest, so touching a wall does not push the ball into the floor.
				foreach (var supportHit in supportHits)
				{
					if (Vector3.Dot (supportHit.normal, normalToObject) < 0)
					{
						normalToObject -= Vector3.Project (normalToObject, supportHit.normal);
						normalToObject = normalToObject.normalized;
					}
				}
				
				sumOfNormals += normalToObject;

				PhysicMaterial hitObjectMat = null;
				
				if (hit.collider != null)
				{
					hitObjectMat = hit.collider.sharedMaterial;
				}
				
				// Bounces only when the ball moves into the surface and its velocity is not close
				// to zero.
				if (Vector3.Dot(normalToObject, velocity) < 0 && 
					velocity.magnitude > 0.00001f)
				{
					PhysicsHelper.BounceDir(ref velocity, normalToObject, ballMat, hitObjectMat);
				}
			}
			
			// Friction
			var supportHits2 = SpherecastSupportingObjects(posNew, sphereSize);
			
			var commonSupports = new Dictionary<Collider, RaycastHit>();
			var allSupports = new Dictionary<Collider, RaycastHit>();
			// allSupports gets each collider from both positions once; a collider seen again goes
			// into commonSupports.
			AddAndCountTo(commonSupports, allSupports, supportHits);
			AddAndCountTo(commonSupports, allSupports, supportHits2);
			
			commonSupports.Clear();
			
			foreach (var hit in allSupports)
			{
				PhysicMaterial secondMaterial = hit.Key.sharedMaterial;
				if (secondMaterial != null)
				{
					var frictionPower = PhysicsHelper.CombineFriction(ballMat, secondMaterial);
					
					// Each support collider with a material scales velocity by
					// frictionPower^timestep; with 0.5 and a 0.02 s step that is about 0.986, and
					// several supports multiply together.
					velocity = velocity * Mathf.Pow(frictionPower, timestep);
				}
			}
			
			// Supports at the new position become the old supports for the next step.
			supportHits = supportHits2;
			
			// normalToObject is the normal of the last hit processed in this step, or zero when
			// nothing was hit.
			predictedTrajectory.Add(new TrajectorySection(pos, posNew, normalToObject, sumOfNormals, PathDot.PathDotState.Dot));
			
			length -= (pos-posNew).magnitude;

			pos = posNew;
		}
		
		// Marks the last section in the list as the arrow end.
		predictedTrajectory[predictedTrajectory.Count-1].specialObject = PathDot.PathDotState.Arrow;
	}
	
	void DrawLine(Vector3 offset, Vector3 start, Vector3 end, Color color)
	{
		Debug.DrawLine(offset + start, offset + end, color);
	}
	
	void CheckSpecial(ref Vector3 velocity, Vector3 pos, ref bool specialEndObjectFound, List<GameObject> interactedObjectList, ref Vector3 posNew, Collider possibleSpecialCollider)
	{
	}

	/// <summary>
	/// Sweeps a sphere along gravity from 4 minPenetrationForPenalty units above pos to 4 below, so
	/// surfaces touching or just under the ball count as support.
	/// </summary>
	protected static RaycastHit[] SpherecastSupportingObjects(Vector3 pos, float radius)
	{
		var gravityDir = Physics.gravity.normalized;
		return Physics.SphereCastAll(pos - gravityDir * Physics.minPenetrationForPenalty * 4, radius, gravityDir, Physics.minPenetrationForPenalty * 8f, LayerManager.RealLayers);
	}
	
	protected void AddAndCountTo(Dictionary<Collider, RaycastHit> commonSupports, Dictionary<Collider, RaycastHit> allSupports,  IEnumerable<RaycastHit> supportHits)
	{
		foreach (var supportHit in supportHits)
		{
			if (allSupports.ContainsKey(supportHit.collider))
			{
				commonSupports.Add(supportHit.collider, supportHit);
			}
			else
			{
				allSupports.Add(supportHit.collider, supportHit);
			}
		}
	}

	/// <summary>
	/// Returns a world-space outward normal for sphere and box colliders. It returns zero for null
	/// or other collider types, for pos at a sphere's centre and for pos inside a box.
	/// </summary>
	protected Vector3 GetNormalToPrimitiveColliderAtPos(Collider contact, Vector3 pos)
	{
		if (contact == null)
			return Vector3.zero;
	
		var localPos = contact.transform.InverseTransformPoint(pos);
		
		var normal = Vector3.zero;
		if (contact is SphereCollider)
		{
			var sphereCollider = contact as SphereCollider;
			normal = (localPos - sphereCollider.center).normalized;
		}
		if (contact is BoxCollider)
		{
			var boxCollider = contact as BoxCollider;
	   		var spherePos = localPos;
			var closePoint = Vector3.zero;
			
			var dimmensions = 0;
			for (int i = 0; i < 3; i++)
			{
				// Per axis, a coordinate inside the box's slab is kept and one outside is clamped
				// to the face. For centre 0 and size 2, local x 3 clamps to 1 and adds to the
				// normal.
				if (Mathf.Abs(spherePos[i] - boxCollider.center[i]) <= boxCollider.size[i] * 0.5f)
				{
					dimmensions++;
					closePoint[i] = spherePos[i];
				}
				else
				{
					closePoint[i] = Mathf.Clamp(spherePos[i], boxCollider.center[i] - boxCollider.size[i] * 0.5f, boxCollider.center[i] + boxCollider.size[i] * 0.5f);
				}
			}
			
			// When all three axes are inside, the point lies within the box and no normal is
			// given.
			if (dimmensions < 3)
			{
				normal = (spherePos - closePoint).normalized;
			}
		}

		if (normal != Vector3.zero)
		{
			return contact.transform.TransformDirection(normal);
		}
		else
		{
			return Vector3.zero;
		}
	}
}
