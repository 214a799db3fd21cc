using System;
using UnityEngine;
using FMODUnity;

/// <summary>
/// Representation of a doorway with physical boundaries, an occlusion source, and a far radius,
/// to determine how to blend between two ambiences
/// </summary>
public class AmbienceTransitionTrigger : MonoBehaviour
{
	// the string name of the float unity audio parameter value controlling ambience mix
	[ParamRef]
	public string parameter;
	
	public float maxValue;
	public float minValue;

	// the size of the doorway plane
	[Header("Doorway")]
	public Vector2 doorwaySize;

	// the distance from the doorway plane the the occlusion source effect is located (should probably be behind the door)
	[Header("Occlusion")]
	[Min(0)] public float occlusionSourceDistance;

	// the distance from the feathered end of the doorway plane the mix reaches 0 (has no occlusion)
	[Min(0)] public float occlusionFadeDistance;
	
	// the distance surrounding the doorway plane that matters when blending the mix between rooms
	[Min(0)] public float occlusionFeathering;

	private Vector3 previousPosition;
	private Quaternion previousRotation;
	private Vector2 previousDoorwaySize;
	private float previousOcclusionSourceDistance;
	private float previousOcclusionFadeDistance;
	private float previousOcclusionFeathering;
	private bool playerInBounds;

	private Transform cam;
	private Vector3 occlusionSourcePosition;
	private Vector3 topLeftFeathered;
	private Vector3 topRightFeathered;
	private Vector3 bottomLeftFeathered;
	private Vector3 bottomRightFeathered;
	private Vector3 topLeftInner;
	private Vector3 topRightInner;
	private Vector3 bottomLeftInner;
	private Vector3 bottomRightInner;
	private Vector3 topLeftDirectionInner;
	private Vector3 topRightDirectionInner;
	private Vector3 bottomLeftDirectionInner;
	private Vector3 bottomRightDirectionInner;
	private Vector3 topLeftEndFadeFeathered;
	private Vector3 topRightEndFadeFeathered;
	private Vector3 bottomLeftEndFadeFeathered;
	private Vector3 bottomRightEndFadeFeathered;
	private Vector3 topLeftEndFadeInner;
	private Vector3 topRightEndFadeInner;
	private Vector3 bottomLeftEndFadeInner;
	private Vector3 bottomRightEndFadeInner;

	private BoxCollider boxCollider;

	public string CollisionTag = "MainCamera";

	private void Update()
	{
		// UpdateValues returns false while the camera is outside the trigger collider, so the
		// parameter keeps whatever value it had when the camera left.
		if (UpdateValues())
		{
			var mixValue = maxValue;
			var camToDoorway = cam.position - transform.position;

			// we only care about values in the trigger area
			if (WithinFeatherBounds(cam.position) && Vector3.Dot(transform.forward, camToDoorway) > 0)
			{
				var planeIntersection = Vector3.zero;
				var featheredPlaneIntersection = Vector3.zero;
				var widthIntersection = Vector3.zero;
				var widthIntersectionFeathered = Vector3.zero;

				// find where the camera's position + forward direction line intersects with the doorway plane and the feathered plane
				LineLineIntersection(out planeIntersection, topLeftEndFadeInner, topLeftEndFadeInner - topRightEndFadeInner, Camera.main.transform.position, -transform.forward);
				LineLineIntersection(out featheredPlaneIntersection, topLeftEndFadeFeathered, topLeftEndFadeFeathered - topRightEndFadeFeathered, Camera.main.transform.position, -transform.forward);
				
				// find where the camera's position + width direction line intersects with the doorway plane and the feathered plane
				if (Vector3.Dot(transform.right, camToDoorway) < 0)
				{
					LineLineIntersection(out widthIntersection, topLeftFeathered, topLeftFeathered - topLeftEndFadeFeathered, Camera.main.transform.position, -transform.right);
					LineLineIntersection(out widthIntersectionFeathered, topLeftInner, topLeftEndFadeInner - topLeftInner, Camera.main.transform.position, -transform.right);
				}
				else
				{
					LineLineIntersection(out widthIntersection, topRightFeathered, topRightFeathered - topRightEndFadeFeathered, Camera.main.transform.position, -transform.right);
					LineLineIntersection(out widthIntersectionFeathered, topRightInner, topRightEndFadeInner - topRightInner, Camera.main.transform.position, transform.right);
				}
				
				// LineLineIntersection flattens everything to y = 0, so the camera height is
				// restored before measuring distances.
				featheredPlaneIntersection.y = cam.position.y;
				planeIntersection.y = cam.position.y;
				var doorwayDistance = (planeIntersection - featheredPlaneIntersection).magnitude;
				var cameraToDoorway = (cam.position - featheredPlaneIntersection).magnitude;
				var cameraToDepth = (cam.position - planeIntersection).magnitude;

				var doorwayMiddlePoint = transform.position;
				var doorwayEndMiddle = bottomLeftEndFadeFeathered + (bottomRightEndFadeFeathered - bottomLeftEndFadeFeathered) / 2;
				doorwayMiddlePoint.y = doorwayEndMiddle.y;
				var endDistance = Vector3.Distance(doorwayMiddlePoint, doorwayEndMiddle);

				// Fraction of the way from the doorway middle to the far fade end; e.g. 3 units
				// out of an end distance of 6 gives 0.5 before any edge attenuation.
				mixValue = cameraToDoorway / endDistance;

				if (cameraToDoorway < doorwayDistance)
				{
					// set the mix based on how close the camera position is to the doorway plane
					var direct = cameraToDoorway / doorwayDistance;
					mixValue *= direct;

					// if the camera position is past the doorway plane the doorway feather, set the mix value to 0
					if (cameraToDepth > doorwayDistance)
					{
						mixValue = 0f;
					}
				}

				widthIntersection.y = Camera.main.transform.position.y;
				widthIntersectionFeathered.y = Camera.main.transform.position.y;
				// Same scaling as the depth case but across the width: near a side edge the mix is
				// reduced by how far into the side feather the camera is.
				var depthCenter = (widthIntersectionFeathered - widthIntersection).magnitude;
				var depthCamera = (widthIntersection - cam.position).magnitude;
				var cameraCenter = (widthIntersectionFeathered - cam.position).magnitude;
				if (depthCamera < depthCenter)
				{
					var direct = depthCamera / depthCenter;
					mixValue *= direct;

					if (cameraCenter > depthCenter)
					{
						mixValue = 0f;
					}
				}

				// check fo weird values coming in
				if (minValue > maxValue)
				{
					Debug.LogError("Minimum Value cannot be above Max Value");
					return;
				}

				// reference our min-ax mix value
				mixValue = minValue + (mixValue * (maxValue - minValue));
				
				// respect volume
				mixValue *= AudioManager.Volume;

				RuntimeManager.StudioSystem.setParameterByName(parameter, mixValue);
			}
		}
	}

	/// <summary>
	/// Determine if we're inside the room
	/// </summary>
	private bool WithinFeatherBounds(Vector3 position)
	{
		return InsidePlane(position, topLeftEndFadeFeathered, topRightEndFadeFeathered, bottomLeftEndFadeFeathered)
		       && InsidePlane(position, topLeftFeathered, topLeftEndFadeFeathered, bottomLeftFeathered)
		       && InsidePlane(position, topRightEndFadeFeathered, topRightFeathered, bottomRightEndFadeFeathered)
		       && InsidePlane(position, topLeftFeathered, topRightFeathered, topLeftEndFadeFeathered)
		       && InsidePlane(position, bottomLeftEndFadeFeathered, bottomRightEndFadeFeathered, bottomLeftFeathered);
	}

	/// <summary>
	/// Tells us if a position is within the plane defined by the input
	/// </summary>
	private bool InsidePlane(Vector3 position, Vector3 pointA, Vector3 pointB, Vector3 pointC)
	{
		// The test point is the midpoint of B and C, which lies on the plane, so the sign of the
		// dot product gives the side; winding order of A, B, C decides which side counts as
		// inside.
		var center = pointB + ((pointC - pointB) / 2f);
		var plane = new Plane(pointA, pointB, pointC);
		var normal = plane.normal;
		var diff = position - center;
		var dot = Vector3.Dot(normal, diff);

		return dot > 0;
	}

	/// <summary>
	/// Set all the local values that need to be set depending on change from editor or code
	/// </summary>
	/// <param name="checkIfPlayerInBounds"> only update if the player is in our trigger collider region [should be false for the editor]</param>
	/// <returns>confirmation something has changed</returns>
	private bool UpdateValues(bool checkIfPlayerInBounds = true)
	{
		if (checkIfPlayerInBounds && playerInBounds == false)
		{
			return false;
		}

		if (ChangesDetected() == false)
		{
			return true;
		}

		// Assigned here as well as in ChangesDetected so the camera is set on the first pass
		// whichever change triggered it.
		cam = Camera.main.transform;

		occlusionSourcePosition = transform.position +
		                   (transform.rotation * (Vector3.back * occlusionSourceDistance));

		// Feathered corners extend the doorway by half the feathering on each side; e.g. width 2
		// and feathering 1 puts the corners 1.5 left and right of centre.
		topLeftFeathered = transform.position +
		                   (transform.rotation * (Vector3.left * ((doorwaySize.x + occlusionFeathering) / 2f) +
		                                          Vector3.up * ((doorwaySize.y + occlusionFeathering) / 2f)));
		topRightFeathered = transform.position +
		                    (transform.rotation * (Vector3.right * ((doorwaySize.x + occlusionFeathering) / 2f) +
		                                           Vector3.up * ((doorwaySize.y + occlusionFeathering) / 2f)));
		bottomLeftFeathered = transform.position +
		                      (transform.rotation * (Vector3.left * ((doorwaySize.x + occlusionFeathering) / 2f) +
		                                             Vector3.down * ((doorwaySize.y + occlusionFeathering) / 2f)));
		bottomRightFeathered = transform.position +
		                       (transform.rotation * (Vector3.right * ((doorwaySize.x + occlusionFeathering) / 2f) +
		                                              Vector3.down * ((doorwaySize.y + occlusionFeathering) / 2f)));

		topLeftInner = transform.position +
		               (transform.rotation * (Vector3.left * (doorwaySize.x / 2f) +
		                                      Vector3.up * (doorwaySize.y / 2f)));
		topRightInner = transform.position +
		                (transform.rotation * (Vector3.right * (doorwaySize.x / 2f) +
		                                       Vector3.up * (doorwaySize.y / 2f)));
		bottomLeftInner = transform.position +
		                  (transform.rotation * (Vector3.left * (doorwaySize.x / 2f) +
		                                         Vector3.down * (doorwaySize.y / 2f)));
		bottomRightInner = transform.position +
		                   (transform.rotation * (Vector3.right * (doorwaySize.x / 2f) +
		                                          Vector3.down * (doorwaySize.y / 2f)));

		// Corners are pushed outward along rays from the occlusion source, so a source set further
		// back gives a narrower flare.
		topLeftDirectionInner = (topLeftInner - occlusionSourcePosition).normalized;
		topRightDirectionInner = (topRightInner - occlusionSourcePosition).normalized;
		bottomLeftDirectionInner = (bottomLeftInner - occlusionSourcePosition).normalized;
		bottomRightDirectionInner = (bottomRightInner - occlusionSourcePosition).normalized;

		topLeftEndFadeInner = topLeftInner + (topLeftDirectionInner * occlusionFadeDistance);
		topRightEndFadeInner = topRightInner + (topRightDirectionInner * occlusionFadeDistance);
		bottomLeftEndFadeInner = bottomLeftInner + (bottomLeftDirectionInner * occlusionFadeDistance);
		bottomRightEndFadeInner = bottomRightInner + (bottomRightDirectionInner * occlusionFadeDistance);

		// The extra half feathering keeps the feathered fade end the same distance beyond the
		// feathered plane as the feathering around it.
		topLeftEndFadeFeathered = topLeftFeathered +
		                          (topLeftDirectionInner * (occlusionFadeDistance + (occlusionFeathering / 2f)));
		topRightEndFadeFeathered = topRightFeathered +
		                           (topRightDirectionInner * (occlusionFadeDistance + (occlusionFeathering / 2f)));
		bottomLeftEndFadeFeathered = bottomLeftFeathered +
		                             (bottomLeftDirectionInner *
		                              (occlusionFadeDistance + (occlusionFeathering / 2f)));
		bottomRightEndFadeFeathered = bottomRightFeathered +
		                              (bottomRightDirectionInner *
		                               (occlusionFadeDistance + (occlusionFeathering / 2f)));

		// Rebuilt whenever the geometry changes so the trigger volume follows the editor values.
		SetupCollider();

		return true;
	}

	private void SetupCollider()
	{
		// Add box collider to center of the doorway plane - the length of the feather
		if (boxCollider == false)
		{
			boxCollider = GetComponent<BoxCollider>();
			if (boxCollider == false)
			{
				boxCollider = gameObject.AddComponent<BoxCollider>();
				boxCollider.isTrigger = true;
			}
		}

		var transformPos = transform.position;
		transformPos.y = 0f;
		var doorwayCenter = bottomLeftEndFadeFeathered + (bottomRightEndFadeFeathered - bottomLeftEndFadeFeathered) / 2;
		doorwayCenter.y = 0f;

		var colliderLength = Vector3.Distance(transformPos, doorwayCenter);

		var colliderWidth = Vector3.Distance(bottomRightEndFadeFeathered, bottomLeftEndFadeFeathered);
		var colliderHeight = Vector3.Distance(bottomLeftEndFadeFeathered, topLeftEndFadeFeathered);

		// Two units of padding on every axis so the camera enters the trigger slightly before
		// reaching the feathered volume.
		boxCollider.size = new Vector3(colliderWidth, colliderHeight, colliderLength) + Vector3.one * 2;

		// transform collider sizes to world space in the local space of the doorway plane (x is right, y is up, and z is distance direction)
		boxCollider.center = new Vector3(0, 0, boxCollider.size.z / 2f);
	}

	/// <summary>
	/// check if something changed in the editor values
	/// </summary>
	private bool ChangesDetected()
	{
		var changesDetected = false;
		// Camera.main can change between scenes; a new camera forces the cached geometry to be
		// rebuilt.
		if (cam != Camera.main.transform)
		{
			cam = Camera.main.transform;
			changesDetected = true;
		}

		if (transform.position != previousPosition)
		{
			previousPosition = transform.position;
			changesDetected = true;
		}

		if (transform.rotation != previousRotation)
		{
			previousRotation = transform.rotation;
			changesDetected = true;
		}

		if (doorwaySize != previousDoorwaySize)
		{
			previousDoorwaySize = doorwaySize;
			changesDetected = true;
		}

		if (occlusionSourceDistance != previousOcclusionSourceDistance)
		{
			previousOcclusionSourceDistance = occlusionSourceDistance;
			changesDetected = true;
		}

		if (previousOcclusionFadeDistance != occlusionFadeDistance)
		{
			previousOcclusionFadeDistance = occlusionFadeDistance;
			changesDetected = true;
		}

		if (previousOcclusionFeathering != occlusionFeathering)
		{
			previousOcclusionFeathering = occlusionFeathering;
			changesDetected = true;
		}

		return changesDetected;
	}

	/// <summary>
	/// Setup the trigger's gizmos
	/// </summary>
	private void OnDrawGizmosSelected()
	{
		// False so gizmos update in the editor without a camera in the trigger; this also adds or
		// resizes the collider while selected.
		UpdateValues(false);
		
		DrawShape();
		if (occlusionFeathering > 0f)
		{
			DrawFeathering();
		}
	}

	/// <summary>
	/// Draw helper gizmos for a plane
	/// </summary>
	private void DrawGizmoPlaneCenter(Vector3 position, Vector3 pointA, Vector3 pointB, Vector3 pointC, Color gizmoColor)
	{
		var center = pointB + ((pointC - pointB) / 2f);
		var plane = new Plane(pointA, pointB, pointC);
		var normal = plane.normal;
		var diff = position - center;
		var dot = Vector3.Dot(normal, diff);

		Gizmos.color = gizmoColor;
		Gizmos.DrawSphere(pointA, 0.2f);

		Gizmos.color = gizmoColor + (Color.white * 0.1f);
		Gizmos.DrawSphere(pointB, 0.2f);

		Gizmos.color = gizmoColor + (Color.white * 0.2f);
		Gizmos.DrawSphere(pointC, 0.2f);

		Gizmos.color = dot > 0 ? Color.green : gizmoColor;
		Gizmos.DrawSphere(center, 1f);

		Gizmos.color = Color.white;
	}

	/// <summary>
	/// Helper function used in calculations
	/// </summary>
	public static bool LineLineIntersection(out Vector3 intersection, Vector3 linePoint1,
		Vector3 lineVec1, Vector3 linePoint2, Vector3 lineVec2)
	{
		linePoint1.y = 0;
		lineVec1.y = 0; 
		linePoint2.y = 0;
		lineVec2.y = 0;
		
		var linePoint2LinePoint1 = linePoint2 - linePoint1;
		var lineVec1CrossLineVec2 = Vector3.Cross(lineVec1, lineVec2);
		var linePoint2LinePoint1CrossLineVec2 = Vector3.Cross(linePoint2LinePoint1, lineVec2);

		// The first test requires the lines to be coplanar, the second rejects parallel lines,
		// both within a 0.0001 tolerance.
		if (Mathf.Abs(Vector3.Dot(linePoint2LinePoint1, lineVec1CrossLineVec2)) < 0.0001f && lineVec1CrossLineVec2.sqrMagnitude > 0.0001f)
		{
			float s = Vector3.Dot(linePoint2LinePoint1CrossLineVec2, lineVec1CrossLineVec2) / lineVec1CrossLineVec2.sqrMagnitude;
			intersection = linePoint1 + (lineVec1 * s);
			return true;
		}
		else
		{
			intersection = Vector3.zero;
			return false;
		}
	}

	/// <summary>
	/// Draw the doorway plane
	/// </summary>
	private void DrawShape()
	{
		Gizmos.DrawLine(topLeftInner, topRightInner);
		Gizmos.DrawLine(topRightInner, bottomRightInner);
		Gizmos.DrawLine(bottomRightInner, bottomLeftInner);
		Gizmos.DrawLine(bottomLeftInner, topLeftInner);

		Gizmos.DrawLine(topLeftInner, topLeftEndFadeInner);
		Gizmos.DrawLine(topRightInner, topRightEndFadeInner);
		Gizmos.DrawLine(bottomLeftInner, bottomLeftEndFadeInner);
		Gizmos.DrawLine(bottomRightInner, bottomRightEndFadeInner);

		Gizmos.DrawLine(topLeftEndFadeInner, topRightEndFadeInner);
		Gizmos.DrawLine(topRightEndFadeInner, bottomRightEndFadeInner);
		Gizmos.DrawLine(bottomRightEndFadeInner, bottomLeftEndFadeInner);
		Gizmos.DrawLine(bottomLeftEndFadeInner, topLeftEndFadeInner);
	}

	/// <summary>
	/// draw the doorway plane posn by the feathering value (how far the mix direct value goes past the doorway plane)
	/// </summary>
	private void DrawFeathering()
	{
		Gizmos.color = Color.grey;
		Gizmos.DrawLine(topLeftFeathered, topRightFeathered);
		Gizmos.DrawLine(topRightFeathered, bottomRightFeathered);
		Gizmos.DrawLine(bottomRightFeathered, bottomLeftFeathered);
		Gizmos.DrawLine(bottomLeftFeathered, topLeftFeathered);

		Gizmos.DrawLine(topLeftFeathered, topLeftEndFadeFeathered);
		Gizmos.DrawLine(topRightFeathered, topRightEndFadeFeathered);
		Gizmos.DrawLine(bottomLeftFeathered, bottomLeftEndFadeFeathered);
		Gizmos.DrawLine(bottomRightFeathered, bottomRightEndFadeFeathered);

		Gizmos.DrawLine(topLeftEndFadeFeathered, topRightEndFadeFeathered);
		Gizmos.DrawLine(topRightEndFadeFeathered, bottomRightEndFadeFeathered);
		Gizmos.DrawLine(bottomRightEndFadeFeathered, bottomLeftEndFadeFeathered);
		Gizmos.DrawLine(bottomLeftEndFadeFeathered, topLeftEndFadeFeathered);

		Gizmos.color = Color.white;
	}

	/// <summary>
	/// Set the player in our bounds (plane and trigger region)
	/// </summary>
	private void OnTriggerEnter(Collider other)
	{
		// An empty tag accepts any collider; otherwise the collider or its attached rigidbody must
		// carry the tag.
		if (string.IsNullOrEmpty(this.CollisionTag) || other.CompareTag(this.CollisionTag) ||
		    other.attachedRigidbody &&
		    other.attachedRigidbody.CompareTag(this.CollisionTag))
		{
			playerInBounds = true;
		}
	}

	/// <summary>
	/// Clear the player in our bounds (plane and trigger region)
	/// </summary>
	private void OnTriggerExit(Collider other)
	{
		if (string.IsNullOrEmpty(this.CollisionTag) || other.CompareTag(this.CollisionTag) ||
		    other.attachedRigidbody &&
		    other.attachedRigidbody.CompareTag(this.CollisionTag))
		{
			playerInBounds = false;
		}
	}
}
