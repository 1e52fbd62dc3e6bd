/*
 * Supplies Bonnie's patrol brain with a fixed set of room names to exclude, covering past, night
 * and outside rooms, through the base class's override.
 */
using ZALRIVAN.AI;
using System.Collections.Generic;
using UnityEngine;

public class BonniePatrolBrain : AnimatronicPatrolBrain
{
	/// <summary>
	/// As an iterator, the names are produced afresh each time the sequence is enumerated.
	/// </summary>
	protected override IEnumerable<string> GetExcludedRooms()
	{
		yield return "Ballpit Past";
		yield return "Party Room Past";
		yield return "Basement Past";
		yield return "Killer Room Past";
		yield return "Hallway 2 Past";
		yield return "Oswald's Room Night";
		yield return "Basement Night";
		yield return "Attic Night";
		yield return "Outside Night";
		yield return "Backyard Night";
		yield return "Outside";
	}
}
