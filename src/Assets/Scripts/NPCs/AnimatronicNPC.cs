/*
 * Abstract AdventureNPC base that adds a serialized NavMeshAgent, which subclasses use directly
 * and others read through a getter.
 */
using System.ComponentModel.Design;
using LazyMagic.LazyClasses;
using UnityEngine;
using UnityEngine.AI;

public abstract class AnimatronicNPC : AdventureNPC
{
    [Tooltip("A component that helps navigate through nav mesh.")]
    [SerializeField]
    protected NavMeshAgent navigationAgent;
    public NavMeshAgent NavigationAgent => navigationAgent;
}
