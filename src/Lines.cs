/*
 * Builds and maintains a chain of Line segments parented to this object, plus quad pieces that
 * fill each joint between consecutive segments. init places a first STICKED segment; startNewLine
 * then appends an ACTIVE segment pivoting on the current one's left or right rotate point,
 * moveActive steers it, and stickActiveLine freezes it and builds the joint pieces. currentLine
 * and prevLine track the two newest segments, and addStaticLine, removeLastLine,
 * replaceCurrentLine and handleLineLost edit the chain directly. checkRemove drops the oldest
 * segment once it falls below the camera's bottom edge.
 */
using UnityEngine;
using System.Collections.Generic;

public class Lines : MonoBehaviour
{
	/// <summary>
	/// Ordered oldest first, so index 0 is what checkRemove trims and the last entry is normally
	/// currentLine.
	/// </summary>
	protected List<Line> lines;
	/// <summary>
	/// Each joint built by makeTriangle adds exactly three objects here (road piece, then left and
	/// right pavement), which removeLastLine relies on when it pops three.
	/// </summary>
	protected List<GameObject> triangles;

	protected Line currentLine;
	protected Line prevLine;

	public GameObject linePrefab;
	public GameObject trianglePrefab;
	public GameObject payvmentPrefab;

	protected Environment environment;

	protected Transform topLeft;
	protected Transform bottomRight;
	/// <summary>
	/// Distance in world units below the camera's bottom edge that a line's trackEnd must pass
	/// before it is removed.
	/// </summary>
	protected float removeDelta = 3f;
	public bool removingLineActive = true;

	/// <summary>
	/// Must run before the other methods, since it creates both lists and reads the camera bounds
	/// that checkRemove uses.
	/// </summary>
	public void init(Vector3 pos, float len, Environment env)
	{
		lines = new List<Line> ();
		triangles = new List <GameObject>();

		environment = env;

		Line line = getNewLine (pos, len, 0);
		line.setRotation (180);
		// After the 180 degree flip, the segment is shifted so its nextSpawnPosition lands exactly
		// on pos; e.g. a spawn point 2 units above pos moves the whole line down 2.
		Vector3 differ = line.nextSpawnPosition.position - pos;
		line.transform.position -= differ;
		lines.Add (line);

		currentLine = line;
		prevLine = line;
		currentLine.setState (LineState.STICKED);

		topLeft = GameEngine.getInstance().followCamera.topLeft;
		bottomRight = GameEngine.getInstance().followCamera.bottomRight;
	}

	public void addStaticLine (Vector3 posDest)
	{
		addStaticLine (currentLine.trackEnd.position, posDest);
	}

	public void addStaticLine (Vector3 pos, Vector3 posDest)
	{
		float len = Vector3.Distance (posDest, pos);
		// Vector3.Angle is unsigned (0 to 180), so the turn direction is decided separately below
		// by comparing each vector's angle to Vector3.right.
		float angle = Vector3.Angle(currentLine.getVector(), posDest - pos);
		Debug.Log ("Has angle: " + angle);
		// The new segment starts with the current segment's z rotation and is then turned by the
		// signed angle about the matching corner.
		Line line = getNewLine (pos, len, currentLine.gameObject.transform.eulerAngles.z);
		float destAngle = Vector3.Angle(Vector3.right, posDest - pos);
		float curAngle = Vector3.Angle(Vector3.right, currentLine.getVector());
		bool isLeft = destAngle > curAngle;
		if (!isLeft) {
			angle = -angle;
		}
		line.rotateAround (angle, isLeft? currentLine.leftRotate.position: currentLine.rightRotate.position);

		lines.Add (line);
		prevLine = currentLine;
		currentLine = line;
	// Marked STICKED right away so the joint pieces can be built now rather than through
	// stickActiveLine.
	currentLine.setState(LineState.STICKED);
		makeTriangle (prevLine, currentLine);
	}

	public void removeLastLine()
	{
		// Needs at least two lines, because the new last entry becomes currentLine; prevLine is
		// left unchanged.
		Line line = lines[lines.Count - 1];
		lines.Remove (line);
		line.clear ();
		Destroy(line.gameObject);

		// Only a stuck line had joint pieces made, and they are assumed to be the newest three in
		// triangles.
		if (line.isSticked ()) {
			//makeTriangle made three pieces for it
			for (int i = 0; i < 3; i++) {
				GameObject triangle = triangles[triangles.Count - 1];
				triangles.Remove(triangle);
				Destroy(triangle);
			}
		}

		currentLine = lines [lines.Count - 1];
	}

	public void replaceCurrentLine (Vector3 pos, float len)
	{
		Line line = getNewLine (pos, len, 0);
		line.setRotation (180);
		// The replacement takes the same list index, so the chain order is kept; currentLine must
		// be in the list.
		lines[lines.IndexOf (currentLine)] = line;
		// With a single segment both fields point at it, so prevLine is moved too before the old
		// object is destroyed.
		if (prevLine == currentLine) {
			prevLine = line;
		}
		currentLine.clear ();
		Destroy (currentLine.gameObject);
		currentLine = line;
	}

	public int getLinesNumber ()
	{
		return lines.Count;
	}

	public Line getNextLine (Line line)
	{
		int index = lines.IndexOf (line);
		// Returns null for the last line; a line not in the list gives index -1, so the first line
		// is returned.
		if (index < lines.Count - 1) {
			return lines [index + 1];
		}
		return null;
	}

	public Line getCurrentLine ()
	{
		return currentLine;
	}

	public void startNewLine (float nextDistance, bool left)
	{
		Vector3 rotatePosition = currentLine.leftRotate.position;
		if (!left) {
			rotatePosition = currentLine.rightRotate.position;
		}
		Line line = getNewLine (rotatePosition, nextDistance, currentLine.gameObject.transform.eulerAngles.z);

		// The new segment is moved by the gap between its trackEnd and the rotate point on the
		// side opposite the pivot, and then rotate(180) flips it.
		Vector3 differ = line.trackEnd.position - line.rightRotate.position;
		if (!left) {
			differ = line.trackEnd.position - line.leftRotate.position;
		}
		line.gameObject.transform.position += differ;
		line.rotate (180);

		lines.Add (line);
		prevLine = currentLine;
		currentLine = line;
		currentLine.setState (LineState.ACTIVE);
		currentLine.setEnvironment (environment);

		// At most one old segment is removed per new segment.
		checkRemove();
	}

	public Line handleLineLost(Line line)
	{
		// Only takes the line out of the list; the object is not destroyed here.
		lines.Remove (line);
		currentLine = null;
		// Returns null once the list is empty; with one line left, prevLine and currentLine point
		// to the same segment.
		if (lines.Count > 0) {
			currentLine = lines[lines.Count - 1];
		}
		if (lines.Count > 1) {
			prevLine = lines[lines.Count - 2];
		} else {
			prevLine = currentLine;
		}
		return currentLine;
	}

	public void clear()
	{
		// The null checks let clear run before init has created the lists.
		if (lines != null) {
			for (int i=0; i<lines.Count; i++) {
				lines[i].clear();
				Destroy(lines[i].gameObject);
			}
			lines.Clear();
		}
		if (triangles != null) {
			for (int i=0; i<triangles.Count; i++) {
				Destroy(triangles[i]);
			}
			triangles.Clear();
		}
	}

	public bool hasActiveLine()
	{
		return currentLine.isActive ();
	}

	public bool canCreateLine()
	{
		return currentLine.isSticked ();
	}

	protected Line getLastLine ()
	{
		return lines [lines.Count - 1];
	}

	public void moveActive(bool left, float currentSpeed)
	{
		this.currentLine.handleTouch(left, currentSpeed, this.prevLine);
	}

	public void stickActiveLine()
	{
		currentLine.setState (LineState.STICKED);
		makeTriangle (prevLine, currentLine);
		currentLine.createSplat ();
	}

	/// <summary>
	/// Builds three quads: the road piece spanning prev's rotate points and current's bottom
	/// corners, then the left and right pavement strips; every corner is offset by a width vector
	/// taken from prevLine.
	/// </summary>
	protected void makeTriangle (Line prevLine, Line currentLine)
	{
		Vector3 leftBottomCur = currentLine.getLeftBottom ();
		Vector3 rightBottomCur = currentLine.getRightBottom ();
		float leftAngle = Vector3.Distance (prevLine.leftRotate.position, leftBottomCur);
		float rightAngle = Vector3.Distance (prevLine.rightRotate.position, rightBottomCur);
		Vector3 zQuad = prevLine.getWidth ();
		createTriangle (trianglePrefab, prevLine.leftRotate.position - zQuad, prevLine.rightRotate.position - zQuad,
		                rightBottomCur - zQuad, leftBottomCur - zQuad, transform);
		zQuad = prevLine.getPayvmentWidth();
		createTriangle (payvmentPrefab, prevLine.leftRotate.position - zQuad, prevLine.leftPavmentTop.position - zQuad,
		                currentLine.leftPavmentBottom.position - zQuad, leftBottomCur - zQuad, transform);
		createTriangle (payvmentPrefab, prevLine.rightPavmentTop.position - zQuad, prevLine.rightRotate.position - zQuad,
		                rightBottomCur - zQuad, currentLine.rightPavmentBottom.position - zQuad, transform);
	}

	public Line getPrevLine ()
	{
		return prevLine;
	}

	/// <summary>
	/// The object is spawned at the origin, gets its four corners through Triangle.init, is
	/// parented to par and is recorded in triangles so removeLastLine and clear can destroy it.
	/// </summary>
	protected void createTriangle (GameObject prefab, Vector3 v1, Vector3 v2, Vector3 v3, Vector3 v4, Transform par)
	{
		GameObject triangle = (GameObject)Instantiate (prefab, Vector3.zero, Quaternion.identity);
		Triangle tr = triangle.GetComponent<Triangle> ();
		tr.init (v1, v2, v3, v4);
		triangle.transform.parent = par;
		triangles.Add (triangle);
	}

	protected Line getNewLine(Vector3 pos, float len, float zang)
	{
		// Spawned at pos with the given z angle; setBorderAngle receives the same angle, and the
		// line is parented to this object.
		GameObject lineObj = (GameObject)Instantiate (linePrefab, pos, Quaternion.Euler (0, 0, zang));
		Line line = lineObj.GetComponent<Line> ();
		line.setLength (len);
		line.setBorderAngle (zang);
		line.gameObject.transform.parent = transform;
		return line;
	}

	public void setRemovingLinesActive(bool active)
	{
		removingLineActive = active;
	}

	protected void checkRemove()
	{
		if (lines != null && lines.Count > 0 && removingLineActive) {
			// Compares against the camera's bottom edge minus removeDelta, e.g. bottom at y=10
			// removes the first line once its trackEnd is below 7.
			if (lines[0].trackEnd.position.y < bottomRight.position.y - removeDelta) {
				lines[0].clear();
				Destroy(lines[0].gameObject);
				lines.RemoveAt(0);
			}
		}
	}

	// Use this for initialization
	void Start ()
	{
	
	}

	// Update is called once per frame
	void Update ()
	{
	
	}
}
