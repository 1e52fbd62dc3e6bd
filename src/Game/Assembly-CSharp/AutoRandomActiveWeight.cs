/*
 * Activates one candidate GameObject, chosen at random in proportion to its weight, each time this
 * component is enabled, then fires OnRandomChosen. OnValidate turns the weights into running
 * totals in generatedWeights. OnEnable draws a number up to the last total and activates the first
 * candidate whose total reaches it.
 */
using UnityEngine;
using UnityEngine.Events;

public class AutoRandomActiveWeight : MonoBehaviour
{
    [System.Serializable]
    public struct GameObjectWithWeight
    {
        public GameObject item;
        public float weight;
    }

    [SerializeField]
    private UnityEvent OnRandomChosen;
    
    [SerializeField]
    private GameObjectWithWeight[] Candidates;

    [SerializeField]
    private float[] generatedWeights;

    private void OnEnable()
    {
        // With no generated totals, nothing is chosen and OnRandomChosen does not fire.
        if (generatedWeights == null || (generatedWeights != null && (generatedWeights.Length < 1)))
        {
            return;
        }

        // Example: weights 1 and 3 give totals 1 and 4. A draw of 2.5 passes index 0 and activates
        // index 1, so the odds are 1 in 4 and 3 in 4.
        var rnd = Random.Range(0f, generatedWeights[generatedWeights.Length-1]);
        for (int i = 0; i < generatedWeights.Length; i++)
        {
            if (rnd <= generatedWeights[i])
            {
                // Only the chosen item is activated; the other candidates are left as they are.
                Candidates[i].item.SetActive(true);
                
                break;
            }
        }
        OnRandomChosen?.Invoke();
    }

    private void OnValidate()
    {
        if (Candidates != null && Candidates.Length > 0)
        {
            // The totals are rebuilt only on editor validation, so changes to Candidates at
            // runtime do not reach them.
            generatedWeights = new float[Candidates.Length];
            for (int i = 0; i < generatedWeights.Length; i++)
            {
                generatedWeights[i] = i == 0 ? Candidates[i].weight : generatedWeights[i-1] + Candidates[i].weight;
            }
        }
    }
}
