/*
 * Points this transform at a lead point on the first object the detector holds, each fixed step
 * until that object is destroyed or StopLookAt is called.
 */
using System.Collections;
using System.Collections.Generic;
using J;
using FullInspector;
using UnityEngine;

namespace Wos
{
	public class AI_aim : BaseBehavior
	{

    public Detector detector;

    Rigidbody rootRigid;

    #region public

    public void StartLookAt()  {

      rootRigid = GetComponentInParent<Rigidbody>();


      // Stopping first keeps only one aiming loop running.
      StopCoroutine("IEnum_lookAt");
      StartCoroutine("IEnum_lookAt");
    }


    public void StopLookAt()  {

      StopCoroutine("IEnum_lookAt");
    }

    #endregion



    IEnumerator IEnum_lookAt() {

      Transform target = detector.detectedObjs[0].transform;
      Rigidbody rigid = target.GetComponentInParent<Rigidbody>();


      while(target)  {

        // Lead is relative velocity times distance times 0.0012: 50 units/s at 1000 units gives 60
        // units.
        transform.forward = (target.position +
          (rigid.velocity -  rootRigid.velocity) * Vector3.Distance(transform.position, target.position) * 0.0012f
          - transform.position);

        yield return new WaitForFixedUpdate();
      }


    }




	}
}
