/*
 * Each time it is enabled, activates a random choice of GameObjects, then raises OnRandomDone once
 * every candidate is inactive again. useWeight decides whether candidates come from the plain list
 * or the weighted list, and OnValidate moves entries between the two lists when that flag changes.
 * resetAllToInactive deactivates everything before picking, isUnique swaps the single active
 * object for another one, and otherwise the picks are added to the objects already active.
 */
using NoxLibrary;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class RandomActive : MonoBehaviour
{
    [Serializable]
    private struct WeightedItem
    {
        public GameObject gameObject;
        public float weight;

        public WeightedItem(GameObject gameObject)
        {
            this.gameObject = gameObject;
            weight = 1;
        }
    }

    /// <summary>
    /// Number of picks made per enable; a value below 1 still gives one pick.
    /// </summary>
    [SerializeField]
    private int AmountToRandomize = 1;
    [SerializeField]
    private bool useWeight;
    [SerializeField]
    private GameObject[] ListOfGameObjects;
    [SerializeField]
    private WeightedItem[] ListOfWeightedGameObjects;
    [SerializeField]
    private UnityEvent OnRandomStarted;
    [SerializeField]
    private UnityEvent OnRandomDone;

    [SerializeField]
    private bool resetAllToInactive = false;

    [SerializeField]
    private bool isUnique = false;

    void OnEnable()
    {
        // If the list for the current mode is missing or empty, enabling does nothing and neither
        // event is raised.
        if (!useWeight)
        {
            if (ListOfGameObjects == null || ListOfGameObjects.Length < 1)
            {
                return;
            }
        }

        if (useWeight)
        {
            if (ListOfWeightedGameObjects == null || ListOfWeightedGameObjects.Length < 1)
            {
                return;
            }
        }

        // targets holds every candidate, not only the picked ones, and the completion check
        // watches all of them.
        List<GameObject> targets = new();

        if (useWeight)
        {
            targets = new List<GameObject>(ListOfWeightedGameObjects.Select(item => item.gameObject).ToArray());
        }
        else
        {
            targets = new List<GameObject>(ListOfGameObjects);
        }

        if (resetAllToInactive)
        {
            if (useWeight)
            {
                foreach (var item in ListOfWeightedGameObjects)
                {
                    item.gameObject.SetActive(false);
                }

                List<WeightedItem> list = new(ListOfWeightedGameObjects);
                // Weighted draw without replacement. Each pass builds running totals of the
                // remaining weights, draws a number in that range, takes the first entry whose
                // total reaches it, and removes that entry. Example: weights 1, 2, 1 give totals
                // 1, 3, 4; a draw of 2.5 picks the second entry, and the next pass uses totals 1,
                // 2.
                for (int i = 0; i < Mathf.Max(AmountToRandomize, 1); i++)
                {
                    float[] weightBalance = new float[list.Count];
                    for (int j = 0; j < weightBalance.Length; j++)
                    {
                        if (j < 1)
                        {
                            weightBalance[j] = list[j].weight;
                        }
                        else
                        {
                            weightBalance[j] = list[j].weight + weightBalance[j - 1];
                        }
                    }

                    float rng = UnityEngine.Random.Range(0f, weightBalance[weightBalance.Length - 1]);
                    for (int j = 0; j < weightBalance.Length; j++)
                    {
                        // Because the test is <=, a zero-weight entry placed after another entry
                        // is never chosen, and a zero-weight entry at the front is chosen only on
                        // a draw of exactly 0.
                        if (rng <= weightBalance[j])
                        {
                            list[j].gameObject?.SetActive(true);
                            list.RemoveAt(j);
                            break;
                        }
                    }
                }
            }
            else
            {
                foreach (var item in ListOfGameObjects)
                {
                    item.SetActive(false);
                }

                // Each pass chooses only among objects that are still inactive, so no object is
                // picked twice in one enable.
                for (int i = 0; i < Mathf.Max(AmountToRandomize, 1); i++)
                {
                    ListOfGameObjects.Where(go => !go.activeSelf).Random(UnityEngine.Random.value)?.SetActive(true);
                }
            }
            
        }
        else if (isUnique)
        {
            // This mode expects at most one active object, because SingleOrDefault throws if more
            // than one is active. That object is turned off, and the replacement is drawn from the
            // other objects.
            var target = ListOfGameObjects.Where(go => go.activeSelf).SingleOrDefault();

            target?.SetActive(false);

            if (target)
            {
                ListOfGameObjects.Where(go => go != target).Random(UnityEngine.Random.value)?.SetActive(true);
            }
            else
            {
                ListOfGameObjects.Where(go => !go.activeSelf).Random(UnityEngine.Random.value)?.SetActive(true);
            }
        }
        else
        {
            if (useWeight)
            {
                // Same weighted draw as above, but objects that are already active stay on.
                List<WeightedItem> list = new(ListOfWeightedGameObjects);
                for (int i = 0; i < Mathf.Max(AmountToRandomize, 1); i++)
                {
                    float[] weightBalance = new float[list.Count];
                    for (int j = 0; j < weightBalance.Length; j++)
                    {
                        if (j < 1)
                        {
                            weightBalance[j] = list[j].weight;
                        }
                        else
                        {
                            weightBalance[j] = list[j].weight + weightBalance[j - 1];
                        }
                    }

                    float rng = UnityEngine.Random.Range(0f, weightBalance[weightBalance.Length - 1]);
                    for (int j = 0; j < weightBalance.Length; j++)
                    {
                        if (rng <= weightBalance[j])
                        {
                            list[j].gameObject?.SetActive(true);
                            list.RemoveAt(j);
                            break;
                        }
                    }
                }
            }
            else
            {
                // Already active objects are not candidates, so they stay on and do not count as
                // picks.
                for (int i = 0; i < Mathf.Max(AmountToRandomize, 1); i++)
                {
                    ListOfGameObjects.Where(go => !go.activeSelf).Random(UnityEngine.Random.value)?.SetActive(true);
                }
            }
        }
        

        
        OnRandomStarted?.Invoke();

        // The callback runs once no candidate is active, whether or not it was picked.
        this.InvokeDelayed(new WaitUntil(() => AllInactive(targets.ToArray())), () =>
        {
            OnRandomDone?.Invoke();
        });
    }

    /// <summary>
    /// Null or destroyed entries are skipped, so an empty array or an array of only destroyed
    /// objects counts as all inactive.
    /// </summary>
    private bool AllInactive(GameObject[] objs)
    {
        foreach(var obj in objs)
        {
            if (obj)
            {
                if (obj.activeSelf) return false;
            }
        }
            
        return true;
    }

    /// <summary>
    /// Keeps only one of the two lists filled. Turning useWeight on converts the plain objects into
    /// entries with weight 1 and clears the plain list; turning it off copies the objects back and
    /// drops their weights.
    /// </summary>
    private void OnValidate()
    {
        if (useWeight)
        {
            if (ListOfGameObjects != null && ListOfGameObjects.Length > 0)
            {
                ListOfWeightedGameObjects = new WeightedItem[ListOfGameObjects.Length];
                for (int i = 0; i < ListOfWeightedGameObjects.Length; i++)
                {
                    ListOfWeightedGameObjects[i] = new WeightedItem(ListOfGameObjects[i]);
                }
                ListOfGameObjects = null;
            }
        }
        else
        {
            if (ListOfWeightedGameObjects != null && ListOfWeightedGameObjects.Length > 0)
            {
                ListOfGameObjects = new GameObject[ListOfWeightedGameObjects.Length];
                for (int i = 0; i < ListOfGameObjects.Length; i++)
                {
                    ListOfGameObjects[i] = ListOfWeightedGameObjects[i].gameObject;
                }
                ListOfWeightedGameObjects = null;
            }
        }
    }
}
