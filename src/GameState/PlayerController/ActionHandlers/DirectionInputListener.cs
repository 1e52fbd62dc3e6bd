/*
 * While obj is inactive, watches Oswald's move input each frame and activates obj once the input
 * points in any configured entry direction and an AdventurePC instance exists.
 */
using UnityEngine;

public class DirectionInputListener : MonoBehaviour
{
    [SerializeField] AbsoluteDirectionEnum[] entryDirections;
    public GameObject obj;

    public AbsoluteDirectionEnum EntryDirection
    {
        get
        {
            // ORs all configured flags; an empty array leaves None, so no input ever matches.
            AbsoluteDirectionEnum direction = AbsoluteDirectionEnum.None;
            for (int i = 0; i < entryDirections.Length; i++)
            {
                direction |= entryDirections[i];
            }
            return direction;
        }
    }

    private void Update()
    {
        if (!obj.activeSelf)
        {
            if (SingletonMB<PlayerController>.Instance is OswaldController oswald)
            {
                // Zero input is skipped, so standing still never activates obj.
                if (oswald.MoveInput != default && AdventurePC.Instance)
                {
                    if (EntryConditionsMet(oswald.MoveInput.GetVector))
                    {
                        obj.SetActive(true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Any one matching axis is enough: with East and North set, input (-1, 0.5) matches through
    /// North.
    /// </summary>
    public virtual bool EntryConditionsMet(Vector2 direction)
    {
        AbsoluteDirectionEnum direction1 = EntryDirection;
        if (direction1.HasFlag(AbsoluteDirectionEnum.East) && direction.x > 0 ||
            direction1.HasFlag(AbsoluteDirectionEnum.West) && direction.x < 0 ||
            direction1.HasFlag(AbsoluteDirectionEnum.North) && direction.y > 0 ||
            direction1.HasFlag(AbsoluteDirectionEnum.South) && direction.y < 0)
        {
            return true;
        }
        return false;
    }
}
