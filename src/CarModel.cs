/*
 * Breaks a car model apart. Each listed part and the hull get a physics body and a random push and
 * spin, and the hull mesh can also be fractured. Everything is destroyed after three seconds.
 */
using UnityEngine;

public class CarModel : MonoBehaviour {

	public Transform parentTransform;

	public Transform[] toDestroyParts;
	protected bool deform = false;

	protected float wheelThrowForce = 250.0f;
	protected float hullThrowForce = 300.0f;

	protected float pointDiff = 0.5f;

	public void destroy()
	{
		for (int i = 0; i < toDestroyParts.Length; i++)
		{
			addRigidBody(toDestroyParts[i], wheelThrowForce);
		}
		// The hull goes last and takes the larger force with a random direction, not one pointing
		// away from the car.
		addRigidBody(parentTransform, hullThrowForce, true);

		Vector2 randDir = Random.insideUnitCircle;
		float forceReduce = 500.0f;
		Vector3 forceDir = new Vector3(randDir.x, randDir.y, 0.0f);
		// The planar direction gets a length between 500 and 1000, then its Z is replaced by a new
		// value in the same range. It is used only for the deform impact.
		forceDir *= forceReduce+Random.value * forceReduce;
		forceDir = new Vector3(forceDir.x, forceDir.y, forceReduce + Random.value * forceReduce);
		if (deform)
		{
			Meshinator mesh = parentTransform.gameObject.AddComponent<Meshinator>();
			mesh.m_MaxForcePerImpact = 70;
			mesh.m_ForceMultiplier = 30;
			mesh.m_ForceResistance = 3;
			mesh.m_ImpactShape = Meshinator.ImpactShapes.SphericalImpact;
			mesh.m_ImpactType = Meshinator.ImpactTypes.Fracture;
			mesh.Impact(parentTransform.position + new Vector3(0.0f, 0.0f, pointDiff), forceDir, Meshinator.ImpactShapes.FlatImpact, Meshinator.ImpactTypes.Fracture);
		}
		Destroy(this.gameObject, 3.0f);
			
		

	}

	protected void addRigidBody(Transform tr, float force, bool hull = false)
	{
		Collider c = tr.GetComponent<Collider>();
		c.enabled = true;
		// Layer 19 is fixed here; the project's layer setup decides what these pieces collide
		// with.
		tr.gameObject.layer = 19;
		// Moves the piece under the car's grandparent, so it no longer follows this transform;
		// this needs two ancestors to exist.
		tr.parent = this.transform.parent.parent;
		Destroy(tr.gameObject, 3.0f);
		Rigidbody rb = tr.gameObject.AddComponent<Rigidbody>();
		rb.isKinematic = false;
		rb.useGravity = true;



		rb.drag = 0.7f;
		rb.angularDrag = 0.1f;

		// Wheels and other parts fly outward from the car's centre. A part sitting exactly at the
		// centre normalizes to zero and gets only the Z push.
		Vector3 forceDir = tr.position - this.transform.position;
		if (hull)
		{
			Vector2 randDir = Random.insideUnitCircle;
			forceDir = new Vector3(randDir.x, randDir.y, 0.0f);
		}
		forceDir.Normalize();

		// With force 250, the planar push is 250 to 500, and Z is picked again from 250 to 500.
		forceDir *= (force + Random.value * force);
		forceDir = new Vector3(forceDir.x, forceDir.y, (force + Random.value * force));
		rb.AddForce(forceDir);

		rb.AddTorque(Random.insideUnitSphere * Random.value * force);

	}
}
