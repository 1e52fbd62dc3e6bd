/*
 * After each enable, waits delayTillBinary seconds, writes repairedMachinesCount to the animator's
 * Entry integer, then disables itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ArcadeRepairCounter : MonoBehaviour
{
    Animator animator;
    [SerializeField] float delayTillBinary;
    int repairedMachinesCount;

    void OnEnable()
    {
        animator = GetComponent<Animator>();
        StartCoroutine(BinaryTime());

    }


    public void UpdateRepairedMachinesCount(int count)
    {
        repairedMachinesCount = count;
        // Re-enabling a disabled counter reruns OnEnable and schedules another delayed write; a
        // write still pending reads the new count anyway.
        enabled = true;

    }


    IEnumerator BinaryTime()
    {

        yield return new WaitForSeconds(delayTillBinary);
        animator.SetInteger("Entry", repairedMachinesCount);
        enabled = false;
       
    }
 
    
}
