/*
 * Plays the kill sequence: the web line bends, thins, tilts and drops, while a separate dying
 * spider sprite is flung away to the left. Begin shows the dying sprite and starts both coroutines
 * at once, so they run side by side; both of them reset and advance the one timeCounter field.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SpiderDeathAnimation : MonoBehaviour
{
    [SerializeField] private LineRenderer Line;
    [SerializeField] private GameObject DyingSpider;
    [SerializeField] private GameObject LivingSpider;
    [SerializeField] private float webDuration = 0.3f;
    [SerializeField] private float spiderDuration = 0.6f;
    [SerializeField] private float SpiderFlingSeconds = 1f;
    [SerializeField] private float SpiderTargetX = 100f;
    [SerializeField] private float WebMaxWidth = 0.007f;

    [SerializeField] private float webFallDistance = 10f;

    [SerializeField] private FloatRange SpiderTargetY = new FloatRange(0, 50);

    /// <summary>
    /// These are the web's vertices. The collapse keeps each y and lerps each x from 0 toward these
    /// values, so the web bends from a straight vertical line into this curve.
    /// </summary>
    [SerializeField] private Vector3[] KillPoints = new Vector3[]
    {
        new Vector3(0, 0, 0),
        new Vector3(-0.12f, 0.88f, 0),
        new Vector3(-0.21f, 1.22f, 0),
        new Vector3(-0.46f, 1.82f, 0),
        new Vector3(-0.73f, 2.31f, 0),
        new Vector3(-0.90f, 2.50f, 0),
        new Vector3(-1.02f, 2.57f, 0),
        new Vector3(-1.14f, 2.61f, 0),
    };

    [SerializeField] private float startingRotation = 180;
    [SerializeField] private float endingRotation = 166;

    Vector3[] TempPoints;
    float timeCounter = 0;

    public void Begin()
    {
        DyingSpider.SetActive(true);

        StartCoroutine(DestoryWeb());
        StartCoroutine(FlingSpider());
    }

    private IEnumerator DestoryWeb()
    {
        TempPoints = new Vector3[KillPoints.Length];

        timeCounter = 0;

        float step = 0;
        // Start and target heights are captured once, so the drop is a straight lerp over
        // webFallDistance rather than building on the position written each frame.
        float webStartHeight = Line.transform.position.y;

        float webTargetHeight = Line.transform.position.y - webFallDistance;


        while (step < 1)
        {
            timeCounter += Time.deltaTime;

            step = Mathf.Clamp01(timeCounter / webDuration);

            for (int i = 0; i < TempPoints.Length; i++)
            {
                TempPoints[i] = new Vector3(Mathf.Lerp(0, KillPoints[i].x, step), KillPoints[i].y, 0);
            }

            Line.SetPositions(TempPoints);
            // Width tapers from WebMaxWidth to zero, so the web disappears as it finishes falling.
            Line.startWidth = Mathf.Lerp(WebMaxWidth, 0, step);
            Line.endWidth = Mathf.Lerp(WebMaxWidth, 0, step);

            // With the defaults, the tilt goes from 180 to 166 degrees around z.
            Line.transform.localRotation = Quaternion.Euler(0, 0, Mathf.Lerp(startingRotation, endingRotation, step));
            Line.transform.position = new Vector3(Line.transform.position.x, Mathf.Lerp(webStartHeight, webTargetHeight, step), Line.transform.position.z);

            yield return null;
        }
    }

    private IEnumerator FlingSpider()
    {
        // The target is the live spider's position moved left by SpiderTargetX and up by a random
        // amount in SpiderTargetY. Example: from (2, 1) with a roll of 20, the sprite heads to
        // (-98, 21).
        Vector3 target = new Vector3(-SpiderTargetX, UnityEngine.Random.Range(SpiderTargetY.Min, SpiderTargetY.Max), 0) + LivingSpider.transform.localPosition;
        Vector3 startingPosition = LivingSpider.transform.localPosition;

        timeCounter = 0;

        float step = 0;

        while (step < 1)
        {
            timeCounter += Time.deltaTime;

            step = Mathf.Clamp01(timeCounter / spiderDuration);

            // Only x and y are lerped; the dying sprite keeps its own z.
            DyingSpider.transform.localPosition = new Vector3(Mathf.Lerp(startingPosition.x, target.x, step),
                                                              Mathf.Lerp(startingPosition.y, target.y, step), 
                                                              DyingSpider.transform.localPosition.z);

            yield return null;
        }
    }


    
}
