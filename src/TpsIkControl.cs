/*
 * An empty component: it adds no behaviour to the object it sits on.
 */
using UnityEngine;

public class TpsIkControl : MonoBehaviour
{
}
