/*
 * Runs an A*-driven soldier. Every second on the master client, IEnum_getClosestTarget picks the
 * nearest detected Destroyable. OnPathComplete is the hub: each finished path restarts either the
 * random-walk or the chase coroutine, depending on whether a live target exists at that moment.
 * When a walk ends, the soldier waits a second, then starts melee or ranged behaviour by weapon
 * type. Those behaviours request new paths, which return through OnPathComplete and close the
 * loop. Coroutines are started and stopped by string name, and the shared isStopMoving flag ends
 * walks and lets Update ease the soldier to a halt.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pathfinding;
using J;

public class SoldierAi : AI
{
    public Destroyable target;
    TpsAniControl ani;
    JCharacterMovement move;
    Seeker seeker;
    AstarPath aStarPath;
    Detector detector;
    JCharacter wm;
    Unit unit;
    PhotonView pView;
    Destroyable destroyable;
    /// <summary>
    /// Layers the line-of-sight ray can hit; the first hit must be the target's own transform for
    /// firing to start.
    /// </summary>
    public LayerMask detectionLayerMask;

    Vector3 lookPos;
    Vector3 moveInput;
    RaycastHit hit;
    /// <summary>
    /// Shared by all walk loops: setting it true ends the current walk, and while it is true Update
    /// eases moveInput to zero.
    /// </summary>
    bool isStopMoving;

    void Awake()
    {
        ani = GetComponentInChildren<TpsAniControl>();
        move = GetComponent<JCharacterMovement>();
        seeker = GetComponent<Seeker>();
        aStarPath = FindObjectOfType<AstarPath>();
        detector = GetComponentInChildren<Detector>();
        wm = GetComponent<JCharacter>();
        unit = GetComponent<Unit>();
        pView = GetComponent<PhotonView>();
        destroyable = GetComponent<Destroyable>();
    }

    void Start()
    {
        // Both loops run until the component is disabled.
        StartCoroutine("IEnum_getClosestTarget");
        StartCoroutine("IEnum_changeWeapon");

        //처음
        RandomPath p = RandomPath.Construct(transform.position, 100000, OnPathComplete);
        // Its completion enters OnPathComplete, which starts the first walk.
        AstarPath.StartPath(p);
    }

    /// <summary>
    /// A path with an error starts nothing; otherwise the live-target check made now picks the walk
    /// coroutine, stopping both walk types first so that only one runs.
    /// </summary>
    public void OnPathComplete(Path p)
    {
        if (!p.error)
        {
            // Unity's bool conversion is false for both null and destroyed objects.
            if (target == true && target.hp > 0)
            {
                StopCoroutine("IEnum_moveAlongPath");
                StopCoroutine("IEnum_moveOnRandomPath");
                StartCoroutine("IEnum_moveAlongPath", p);
            }
            else
            {
                StopCoroutine("IEnum_moveAlongPath");
                StopCoroutine("IEnum_moveOnRandomPath");
                StartCoroutine("IEnum_moveOnRandomPath", p);
            }
        }
    }

    IEnumerator IEnum_moveOnRandomPath(Path path)
    {
        isStopMoving = false;
        List<Vector3> corners = path.vectorPath;
        // On a random path the soldier looks toward the final corner, raised by 1 unit.
        Vector3 destination = corners.Last();
        for (int i = 0; i < corners.Count; ++i)
        {
            if (isStopMoving == true)
                break;

            if (target == true && target.hp > 0)
                break;

            // Corner 0 is the start point, so steering begins with corner 1.
            if (i > 0)
            {
                Vector3 targetPos = corners[i];
                // A fresh 1–5 unit arrival radius per corner varies how tightly corners are cut.
                float changeTargetPosDist = Random.Range(1f, 5f);
                while (isStopMoving == false)
                {
                    if (Vector3.Distance(transform.position, targetPos) < changeTargetPosDist)
                        break;

                    // Flattening y keeps steering horizontal; a Lerp factor of deltaTime*2 (about
                    // 0.033 at 60 fps) smooths turns.
                    moveInput = Vector3.Lerp(moveInput, Vector3.Scale(targetPos - transform.position, new Vector3(1,0,1)).normalized, Time.deltaTime * 2);

                    lookPos = Vector3.Lerp(lookPos, destination + Vector3.up, Time.deltaTime * 0.5f);
                    move.UpdateState(moveInput, lookPos);

                    yield return null;
                }
            }
        }

        // Marks the walk as finished, so Update starts decelerating.
        isStopMoving = true;

        if (target == true && target.hp > 0)
        {
            yield return new WaitForSeconds(1);

            // Melee also stops IEnum_rangeAttack, so the firing loop does not keep running beside
            // the knife attack.
            if (wm.currentWeapon.type == PortableWeapon.Type.Knife)
            {
                StopCoroutine("IEnum_meleeAttackMove");
                StopCoroutine("IEnum_rangeAttackMove");
                StopCoroutine("IEnum_rangeAttack");
                StartCoroutine("IEnum_meleeAttackMove");
            }
            else
            {
                StopCoroutine("IEnum_meleeAttackMove");
                StopCoroutine("IEnum_rangeAttackMove");
                // The ranged branch leaves IEnum_rangeAttack alone because IEnum_rangeAttackMove
                // restarts it.
                StartCoroutine("IEnum_rangeAttackMove");
            }
        }
        else
        {
            StopCoroutine("IEnum_meleeAttackMove");
            StopCoroutine("IEnum_rangeAttackMove");
            // Without a live target the soldier keeps wandering: a new random path returns through
            // OnPathComplete.
            RandomPath p = RandomPath.Construct(transform.position, 100000, OnPathComplete);
            AstarPath.StartPath(p);
        }
    }

#region AI 기능
    IEnumerator IEnum_moveAlongPath(Path path)
    {
        isStopMoving = false;
        List<Vector3> corners = path.vectorPath;
        // Here one arrival radius is chosen for the whole path.
        float changeTargetPosDist = Random.Range(1f, 5f);
        for (int i = 0; i < corners.Count; ++i)
        {
            if (isStopMoving == true)
                break;

            // Leaves as soon as the target is gone or dead.
            if (target == false || target.hp <= 0)
                break;

            if (i > 0)
            {
                Vector3 targetPos = corners[i];
                while (isStopMoving == false)
                {
                    if (Vector3.Distance(transform.position, targetPos) < changeTargetPosDist)
                        break;

                    moveInput = Vector3.Lerp(moveInput, Vector3.Scale(targetPos - transform.position, new Vector3(1,0,1)).normalized, Time.deltaTime * 2);

                    if (target == true && target.hp > 0)
                    {
                        // Aims at the target's body, 1 unit above its origin.
                        lookPos = Vector3.Lerp(lookPos, target.transform.position + Vector3.up, Time.deltaTime * 1);
                        move.UpdateState(moveInput, lookPos);
                    }
                    else
                    {
                        break;
                    }

                    yield return null;
                }
            }
        }
        isStopMoving = true;

        if (target == true && target.hp > 0)
        {
            yield return new WaitForSeconds(1);
            if (wm.currentWeapon.type == PortableWeapon.Type.Knife)
            {
                StopCoroutine("IEnum_meleeAttackMove");
                StopCoroutine("IEnum_rangeAttackMove");
                StopCoroutine("IEnum_rangeAttack");
                StartCoroutine("IEnum_meleeAttackMove");
            }
            else
            {
                StopCoroutine("IEnum_meleeAttackMove");
                StopCoroutine("IEnum_rangeAttackMove");
                StartCoroutine("IEnum_rangeAttackMove");
            }
        }
        else
        {
            StopCoroutine("IEnum_meleeAttackMove");
            StopCoroutine("IEnum_rangeAttackMove");
            //Random Path
            RandomPath p = RandomPath.Construct(transform.position, 100000, OnPathComplete);
            AstarPath.StartPath(p);
        }
    }

    /// <summary>
    /// Closer than 3 units it fires for 5 s, then stops; from 3 to 10 units it breaks out to
    /// request a path to the target; beyond 10 it steers straight at the target. The loop stops
    /// when this soldier dies.
    /// </summary>
    IEnumerator IEnum_meleeAttackMove()
    {
        while (destroyable.hp > 0)
        {
            if (target == true)
            {
                if (Vector3.Distance(transform.position, target.transform.position) < 3)
                {
                    wm.currentWeapon.StartFire();
                    yield return new WaitForSeconds(5);
                    wm.currentWeapon.StopFire();
                }
                else if (Vector3.Distance(transform.position, target.transform.position) < 10)
                {
                    break;
                }
                else
                {
                    wm.currentWeapon.StopFire();

                    moveInput = Vector3.Lerp(moveInput, Vector3.Scale(target.transform.position - transform.position, new Vector3(1, 0, 1)).normalized, Time.deltaTime * 2);

                    lookPos = Vector3.Lerp(lookPos, target.transform.position + Vector3.up, Time.deltaTime * 1f);
                    move.UpdateState(moveInput, lookPos);
                }
            }
            else
            {
                wm.currentWeapon.StopFire();
            }

            yield return null;
        }
        // Reached after a break or its own death. Only a break asks for a new path, whose result
        // goes back through OnPathComplete.
        if (destroyable.hp > 0) seeker.StartPath(transform.position, target.transform.position, OnPathComplete);
    }

    IEnumerator IEnum_rangeAttackMove()
    {
        // With no live target it falls back to wandering instead of attacking.
        if (target == false || target.hp <= 0)
        {
            RandomPath p = RandomPath.Construct(transform.position, 100000, OnPathComplete);
            AstarPath.StartPath(p);
            yield break;
        }

        StopCoroutine("IEnum_rangeAttack");
        // Firing runs in its own loop while this one keeps moving the soldier.
        StartCoroutine("IEnum_rangeAttack");

        // The soldier holds still until the first sidestep path arrives, because
        // IEnum_moveAlongPath clears the flag when it starts.
        isStopMoving = true;
        while (true)
        {
            // Picks a graph point up to 50 units to either side; clampedPosition lies on the
            // graph, so the path request has a reachable end.
            NNInfo near = aStarPath.GetNearest(transform.position + transform.right * Random.Range(-50f, 50f));
            // The result returns through OnPathComplete, which starts IEnum_moveAlongPath toward
            // that point.
            seeker.StartPath(transform.position, near.clampedPosition, OnPathComplete);
            yield return new WaitForSeconds(Random.Range(3f, 7f));
            // Ends the current sidestep walk; that walk then restarts this coroutine after its
            // one-second pause.
            isStopMoving = true;
            yield return new WaitForSeconds(Random.Range(0f, 3f));
        }

    }

    IEnumerator IEnum_rangeAttack()
    {
        // Checks every 0.1 s until this soldier dies, but only the master client aims and fires.
        while (destroyable.hp > 0)
        {
            if (PhotonNetwork.isMasterClient)
            {
                if (target == true)
                {
                    if (wm.currentWeapon == true && wm.currentWeapon.gameObject.activeSelf == true)
                    {
                        // The ray runs from the detector toward the target's body, up to 100
                        // units; if nothing is hit, the firing state stays as it was.
                        if (Physics.Raycast(detector.transform.position,
                            (target.transform.position + Vector3.up) - detector.transform.position,
                            out hit, 100, detectionLayerMask) == true)
                        {
                            if (hit.transform == target.transform)
                            {
                                wm.currentWeapon.StartFire();
                            }
                            else
                            {
                                wm.currentWeapon.StopFire();
                            }
                        }

                        // When the magazine is empty it goes through unit.weapons in order; each
                        // weapon with ammo, or with no spawned instance yet, is selected in turn,
                        // so the last one that qualifies stays equipped.
                        if (wm.currentWeapon.shotQuantity <= 0)
                        {
                            for (int i = 0; i < unit.weapons.Count; ++i)
                            {
                                Weapon weaponIns = unit.ins_weapons.Find(x => x.s.name == unit.weapons[i].s.name);
                                if (weaponIns == true)
                                {
                                    if (weaponIns.shotQuantity > 0)
                                    {
                                        wm.OnItemSelected(weaponIns.s.name);
                                    }
                                }
                                else
                                {
                                    wm.OnItemSelected(unit.weapons[i].s.name);
                                }
                            }
                            wm.currentWeapon.isReloading = false;
                            // Five seconds pass before the next check.
                            yield return new WaitForSeconds(5);
                        }
                    }
                }
                else
                {
                    wm.currentWeapon.StopFire();
                }
            }
            yield return new WaitForSeconds(0.1f);
        }

        // Stops fire once this soldier is dead.
        wm.currentWeapon.StopFire();
    }

    void Update()
    {
        // Active only between walks: it brakes smoothly and keeps facing the target.
        if (isStopMoving == true)
        {
            moveInput = Vector3.Lerp(moveInput, Vector3.zero, Time.deltaTime * 3);
            if (target == true)
                move.UpdateState(moveInput, target.transform.position + Vector3.up);
        }
    }

    IEnumerator IEnum_getClosestTarget()
    {
        // The closest transform found persists across passes, even after target is cleared, and is
        // the reference later detections are compared against.
        Transform closestOne = null;
        float dist1 = 0;
        float dist2 = 0;
        while (true)
        {
            // Only the master client chooses targets; on other clients this loop leaves target
            // unchanged.
            if (PhotonNetwork.isMasterClient)
            {
                if (detector.detectedObjs.Count > 0)
                {
                    for (int i = 0; i < detector.detectedObjs.Count; ++i)
                    {
                        if (closestOne == true)
                        {
                            if (closestOne == true)
                            {
                                dist1 = Vector3.Distance(closestOne.position, transform.position);
                            }
                            if (detector.detectedObjs[i] == true)
                            {
                                dist2 = Vector3.Distance(detector.detectedObjs[i].transform.position, transform.position);
                            }
                            // A candidate strictly closer than the current closest one replaces
                            // it; otherwise the current closest one remains the target.
                            if (dist1 > dist2)
                            {
                                if (detector.detectedObjs[i] == true)
                                {
                                    target = detector.detectedObjs[i].GetComponent<Destroyable>();
                                    closestOne = target.transform;
                                }
                            }
                            else if (closestOne == true)
                            {
                                target = closestOne.GetComponent<Destroyable>();
                            }
                        }
                        else
                        {
                            if (detector.detectedObjs[i] == true)
                            {
                                closestOne = detector.detectedObjs[i].transform;
                                target = closestOne.GetComponent<Destroyable>();
                            }
                        }
                    }
                }
                else
                {
                    // No detections clear the target, which sends the walk and attack loops back
                    // to wandering.
                    target = null;
                }
            }

            yield return new WaitForSeconds(1);
        }
    }

    IEnumerator IEnum_changeWeapon()
    {
        while (true)
        {
            // The integer Random.Range excludes 5, so indices 0–4 are used and wm.weapons must
            // hold at least five entries.
            string itemName = wm.weapons[Random.Range(0, 5)].s.name;
            wm.OnItemSelected(itemName);
            // A new weapon is picked every 30–100 seconds.
            yield return new WaitForSeconds(Random.Range(30f, 100f));
        }
    }

    void OnDisable()
    {
        // Stops every named loop, including walks and firing.
        StopAllCoroutines();
        // Stops any shot in progress so the weapon does not keep firing after the AI is disabled.
        wm.currentWeapon.StopFire();
    }
#endregion
}
