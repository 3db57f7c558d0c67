/*
 * Holds a creature's tunable stats. Awake starts currentHp at hp, copies mass onto the rigidbody
 * and scales expPoint by level.
 */
using UnityEngine;

public class BasicStat : MonoBehaviour 
{
	public string objName;

	public float mass;
	public float hp;
	[HideInInspector] public float currentHp;
	public float stamina;
	public float speed;
	public float dex;
	public float attackPower;

	public int level = 1;
	public float minDepth;
	public float maxDepth;
	public float expPoint;
	[HideInInspector] public float currentGameScore;

	void Awake()
	{
		currentHp = hp;
		rigidbody.mass = mass;

		// Exp grows with level to the 0.6 power: level 4 multiplies it by about 2.30, so 10
		// becomes about 23.
		expPoint = expPoint * Mathf.Pow(level, 0.6f); 
	}

	void Start () 
	{

	}

}
