/*
 * Drives a quest marker's animation: a quest's progress, main-story flag and tracked state form an
 * IconType key, which is looked up in a serialized dictionary to find the animator action to play.
 */
using System;
using UnityEngine;

public class QuestMark : IconMark
{
    [Serializable]
    public class IconAnimationDictionary : SerializableDictionary<IconType, string>
    {
        
    }
    
    [Serializable]
    public struct IconType : IEquatable<IconType>
    {
        public QuestState QuestState;
        public bool IsMainQuest;
        public bool IsActiveQuest;
        public IconType(QuestState questState, bool isMainQuest, bool isActiveQuest)
        {
            QuestState = questState;
            IsMainQuest = isMainQuest;
            IsActiveQuest = isActiveQuest;
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiply-and-add chain overflow and wrap instead of throwing; it
            // combines the same three fields Equals compares, so equal keys hash alike.
            unchecked
            {
                int hashCode = -523133320;
                hashCode = (hashCode * -1521134295) + QuestState.GetHashCode();
                hashCode = (hashCode * -1521134295) + IsMainQuest.GetHashCode();
                hashCode = (hashCode * -1521134295) + IsActiveQuest.GetHashCode();
                return hashCode;
            }
        }

        public override bool Equals(object obj)
        {
            return obj is IconType type && Equals(type);
        }

        public bool Equals(IconType other)
        {
            return QuestState == other.QuestState &&
                   IsMainQuest == other.IsMainQuest &&
                   IsActiveQuest == other.IsActiveQuest;
        }

        public static bool operator ==(IconType left, IconType right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(IconType left, IconType right)
        {
            return !(left == right);
        }
    }

    public enum QuestState { New, Ongoing, Complete }
    
    [SerializeField] protected IconAnimationDictionary iconAnimationDictionary;

    protected IconType _currentIconType;
    public IconType CurrentIconType
    {
        get => _currentIconType;
        set
        {
            _currentIconType = value;
            // A warning is logged when there is no animator, no dictionary or no entry for the
            // key. The action is only set when it differs from the current one, so repeated
            // updates do not restart it.
            if (customAnimator && !ReferenceEquals(iconAnimationDictionary, null)
                               && iconAnimationDictionary.TryGetValue(value, out string state))
            {
                if (state != customAnimator.Action)
                {
                    customAnimator.SetAction(state);
                }
            }
            else
            {
                Log.Warning($"{nameof(InteractionIcon)} failed to update sprite on object {name} for icon type {value}.");
            }
        }
    }

    public void UpdateIcon(Quest quest)
    {
        // Complete is chosen from the last step on: with StepCount 4, step 3 or more is Complete,
        // step 1 or 2 is Ongoing and step 0 is New. The icon counts as active when this quest is
        // the tracked one.
        CurrentIconType = new IconType(quest.CurrentStep >= quest.StepCount - 1 ? QuestState.Complete
                                      : (quest.IsAccepted ? QuestState.Ongoing : QuestState.New),
                                      quest.IsMain, QuestManager.TrackingQuest == quest);
    }
}
