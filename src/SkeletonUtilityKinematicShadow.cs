/*
 * Clones this object into a shadow that keeps its physics, then strips joints, rigidbodies and
 * colliders from the original and pairs each shadow bone with the original bone that has the same
 * boneName. Each FixedUpdate moves the shadow root's Rigidbody to this transform, then copies
 * every paired shadow bone's local pose onto the original. Start must run first, because it
 * creates shadowRoot and shadowTable.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkeletonUtilityKinematicShadow : MonoBehaviour
{
	public Transform parent;        //For instantiate table
	private Dictionary<Transform, Transform> shadowTable;

	private GameObject shadowRoot;

	public bool hideShadow = true;

	void Start()
	{
		// Cloning happens before anything is stripped, so the clone keeps the joints, rigidbodies
		// and colliders that are destroyed on this object below.
		shadowRoot = (GameObject)GameObject.Instantiate(this.gameObject);
		if (hideShadow) shadowRoot.hideFlags = HideFlags.HideInHierarchy;

		//Parent shadow table for instance table
		if (parent == null) {
			shadowRoot.transform.parent = transform.root;
		} else {
			shadowRoot.transform.parent = parent;
		}

		shadowTable = new Dictionary<Transform, Transform>();

		Destroy(shadowRoot.GetComponent<SkeletonUtilityKinematicShadow>());

		//Reset position
		shadowRoot.transform.position = transform.position;
		shadowRoot.transform.rotation = transform.rotation;
		Vector3 k = transform.TransformPoint(Vector3.right);
		// dist is the world length of one local unit, for example 2 under a scale of 2; since the
		// shadow root is reset to scale 1, the joint anchors are multiplied by it.
		float dist = Vector3.Distance(transform.position, k);
		shadowRoot.transform.localScale = Vector3.one;

		//Account for the scale of the transform
		Joint[] shadowJoints = shadowRoot.GetComponentsInChildren<Joint>();
		foreach (Joint joint in shadowJoints) {
			joint.connectedAnchor *= dist;
		}

		//Destroy all joints
		Joint[] joints = this.GetComponentsInChildren<Joint>();
		foreach (Joint joint in joints) {
			Destroy(joint);
		}

		Rigidbody[] rbs = this.GetComponentsInChildren<Rigidbody>();
		foreach (Rigidbody r in rbs) {
			Destroy(r);
		}

		Collider[] cs = this.GetComponentsInChildren<Collider>();
		foreach (Collider c in cs) {
			Destroy(c);
		}

		//Fill shadow joint table
		SkeletonUtilityBone[] shadowBones = shadowRoot.GetComponentsInChildren<SkeletonUtilityBone>();
		SkeletonUtilityBone[] bones = this.GetComponentsInChildren<SkeletonUtilityBone>();

		foreach (SkeletonUtilityBone b in bones) {
			if (b.gameObject == this.gameObject) {
				continue;
			}

			foreach (SkeletonUtilityBone s in shadowBones) {
				// Only shadow bones with a Rigidbody are paired, and the first one with a matching
				// boneName is used.
				if (s.GetComponent<Rigidbody>() == null) {
					continue;
				}
				if (s.boneName == b.boneName) {
					shadowTable.Add(s.transform, b.transform);
					break;
				}
			}
		}

		//Destroy shadow bone components
		foreach (SkeletonUtilityBone s in shadowBones) {
			Destroy(s);
		}
	}

	void FixedUpdate()
	{
		//Move root
		shadowRoot.GetComponent<Rigidbody>().MovePosition(transform.position);
		shadowRoot.GetComponent<Rigidbody>().MoveRotation(transform.rotation);

		//Move bones
		foreach (KeyValuePair<Transform, Transform> item in shadowTable) {
			item.Value.localPosition = item.Key.localPosition;
			item.Value.localRotation = item.Key.localRotation;
		}
	}
}
