/*
 * Tells Chica's patrol brain which rooms to exclude, yielding each room name lazily from an
 * iterator.
 */
using System.Collections;
using System.Collections.Generic;

public class ChicaPatrolBrain : AnimatronicPatrolBrain
{
    protected override IEnumerable<string> GetExcludedRooms()
    {
        yield return "Ballpit Past";
        yield return "Party Room Past";
        yield return "Basement Past";
        yield return "Backstage Past";
        yield return "Killer Room Past";
        yield return "Hallway 2 Past";
    }
}
