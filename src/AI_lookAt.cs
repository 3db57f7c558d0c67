using J;
using UnityEngine;
using FullInspector;


/// <summary>
/// Looks to certain direction. Transform component serves as the control for the direction
/// </summary>
public class AI_lookAt : MonoBehaviour {

  public Transform target;

  // AV
  public Vector3 axis;

  void Start()  {

    // Places the control point 0.1 units ahead, so aiming starts along the current forward.
    target.position = transform.position + transform.forward * 0.1f;

  }

  void FixedUpdate()  {

      // LookRotation(axis) is applied in the facing frame. With axis (0,0,1), forward points
      // straight at the target.
      transform.rotation = Quaternion.LookRotation(target.position - transform.position) * Quaternion.LookRotation(axis);

  }



}
