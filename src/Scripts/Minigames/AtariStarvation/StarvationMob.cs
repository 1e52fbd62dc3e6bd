/*
 * Chases the starvation player with a NavMeshAgent while CanMove is set, using the same speed
 * setting as the player. Its two proximity triggers are aimed at the player on Start. MobIsInRange
 * and MobsIsOutOfRange raise and lower StarvationMain's mob counter, which speeds up food drain,
 * so each entry call needs a matching exit call to keep the count right.
 */
using UnityEngine;
using UnityEngine.AI;

public class StarvationMob : MonoBehaviour
{
    Transform TargetToFollow;
    [SerializeField] TargetProximityTrigger FollowTrigger;
    [SerializeField] TargetProximityTrigger LaughTrigger;

    bool CanMove;
    [SerializeField] NavMeshAgent Agent;


    public void SetCanMove(bool flag)
    {
        CanMove = flag;
    }

    public void MobIsInRange()
    {
        StarvationMain nom = SingletonMB<BaseMinigame>.Instance as StarvationMain;
        if (nom != null)
        {
            nom.SetMobsInRange(nom.ActiveMobsWithinRange + 1);
        }
    }

    public void MobsIsOutOfRange()
    {
        StarvationMain nom = SingletonMB<BaseMinigame>.Instance as StarvationMain;
        if (nom != null)
        {
            nom.SetMobsInRange(nom.ActiveMobsWithinRange - 1);
        }
    }

    public void Start()
    {
        StarvationMain nom = SingletonMB<BaseMinigame>.Instance as StarvationMain;
        if (nom != null)
        {
            TargetToFollow = nom.GetGreyGirlObject.transform;
        }


        Agent.speed = SingletonSO<AtariStarvationSettingScriptable>.Instance.CharacterMoveSpeed;

        LaughTrigger.SetTarget(TargetToFollow);
        FollowTrigger.SetTarget(TargetToFollow);

    }


    public void Update()
    {
        if (CanMove)
        {


            // The destination is reset every frame so the path follows the player's current
            // position.
            Agent.SetDestination(TargetToFollow.position);
        }
    }

}
