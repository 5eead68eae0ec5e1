// Plain stand-in of Meshinator (a mesh-deformation script not on this machine): only the members that
// CarModel calls. CarModel never turns its deform flag on, and nothing is rendered here, so Impact
// leaves the mesh as it is.
using UnityEngine;

public class Meshinator : MonoBehaviour
{
	public enum ImpactShapes { FlatImpact, SphericalImpact }
	public enum ImpactTypes { Compression, Fracture }

	public float m_MaxForcePerImpact;
	public float m_ForceMultiplier;
	public float m_ForceResistance;
	public ImpactShapes m_ImpactShape;
	public ImpactTypes m_ImpactType;

	public void Impact(Vector3 point, Vector3 force, ImpactShapes impactShape, ImpactTypes impactType) { }
}
