using J;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FullInspector;

// A better name is lookAt
public class Ai_turret : MonoBehaviour {

	// command
	Transform target;

	public Transform rootRotateY;
	public Transform rootRoteteX;

	Detector detector;

	

	// Store the target's rigid. The speed is needed for computing the firing direction
	Rigidbody targetRigid;

	// Change the emphasis level of the prediction to fire
	[Range(0, 1)]
	public float predictRatio = 0.5f;

	void Awake()	{
		detector = GetComponentInChildren<Detector>();
	}

	#region public

	public void StartLookAt() {
		// Locks onto the first detected object, so detectedObjs must not be empty.
		target = detector.detectedObjs[0].transform;
		targetRigid = target.GetComponentInParent<Rigidbody>();

		StartCoroutine("IEnum_update");
	}

	public void StopLookAt() {
		StopCoroutine("IEnum_update");
		target = null;
	}

	#endregion


  IEnumerator IEnum_update()  {

		while(target)	{

			// Lead uses the target's own velocity times distance times 0.0008 times predictRatio.
			// At 1000 units, 50 units/s and ratio 0.5, that is 20 units.
			Vector3 targetPos = target.position + targetRigid.velocity * Vector3.Distance(target.position, transform.position) * 0.0008f * predictRatio;

			// The Y pivot only yaws: the aim point is moved to its height. The X pivot then aims
			// fully at the point.
			rootRotateY.rotation = Quaternion.LookRotation(new Vector3(targetPos.x, rootRotateY.position.y, targetPos.z) - rootRotateY.position);
			rootRoteteX.rotation = Quaternion.LookRotation(targetPos - rootRoteteX.position);



			yield return new WaitForFixedUpdate();
		}

  }

}
