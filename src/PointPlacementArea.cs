using UnityEngine;

//an area for one decoration at its point, kept clear of the road
public class PointPlacementArea : PlacementArea {

	public override bool canPlaceDecoration(Vector3 fromv, Vector3 to, float wlen, Decoration decorPref, out Vector3 pos) {
		pos = transform.position;
		return getRoadDistance(fromv, to) > decorPref.getHalfWidth() + wlen;
	}

	public override bool isFarFrom(Decoration decorPref, Decoration otherD) {
		return Vector2.Distance(transform.position, otherD.transform.position) >= decorPref.getHalfWidth() + otherD.getHalfWidth();
	}

	//distance in the sea's plane from the area's point to the road from fromv to to
	protected float getRoadDistance(Vector3 fromv, Vector3 to) {
		Vector3 road = new Vector3(to.x - fromv.x, to.y - fromv.y, 0);
		Vector3 point = new Vector3(transform.position.x - fromv.x, transform.position.y - fromv.y, 0);
		float t = road.magnitude > 0 ? Mathf.Clamp01(Vector3.Dot(point, road) / Vector3.Dot(road, road)) : 0;
		return (point - road * t).magnitude;
	}
}
