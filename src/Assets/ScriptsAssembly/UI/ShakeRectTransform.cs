/*
 * Each frame moves this RectTransform and every one in Others to a shared random point within
 * radius times intensity around offset.
 */
using UnityEngine;

public class ShakeRectTransform : ShakeScript
{
    [SerializeField]
    private RectTransform[] Others = new RectTransform[0];
    protected override void Update()
    {
        var pos = (Random.insideUnitCircle * radius * intensity ) + (Vector2)offset;

        this.GetRectTransform().anchoredPosition = pos;

        foreach (var trans in Others)
        {
            trans.anchoredPosition = pos;
        }

        // With a positive decay, intensity falls linearly to zero at decay units per second.
        if (decay > 0)
            intensity = Mathf.MoveTowards(intensity, 0, decay * Time.deltaTime);
    }
}
