/*
 * Fades an actor's SpriteRenderer alpha to 0 over fadeDuration seconds in a coroutine, keeping its
 * RGB; actors without a SpriteRenderer are ignored.
 */
using System.Collections;
using UnityEngine;
public class FadeAnimationCommand : MonoBehaviour
{

    public float fadeDuration = 0.5f;

    public void FadeOut(GameObject Actor)
    {

        if (Actor.GetComponent<SpriteRenderer>() != null)
        {
            StartCoroutine(FadeToAlpha(Actor,0));
        }
    }
    IEnumerator FadeToAlpha(GameObject Actor, float targetAlpha)
    {
        float startAlpha = Actor.GetComponent<SpriteRenderer>().color.a;
        float startTime = Time.time;
        while (Time.time < startTime + fadeDuration)
        {
            // t runs from 0 toward 1 on elapsed game time: with fadeDuration 0.5, a quarter second
            // in gives t 0.5 and alpha halfway.
            float t = (Time.time - startTime) / fadeDuration;
            float alpha = Mathf.Lerp(startAlpha, targetAlpha, t);
            Actor.GetComponent<SpriteRenderer>().color = new Color(Actor.GetComponent<SpriteRenderer>().color.r, Actor.GetComponent<SpriteRenderer>().color.g, Actor.GetComponent<SpriteRenderer>().color.b, alpha);
            yield return null;
        }
        // The loop exits before t reaches 1, so the exact target is set here; a fadeDuration of 0
        // comes straight here.
        Actor.GetComponent<SpriteRenderer>().color = new Color(Actor.GetComponent<SpriteRenderer>().color.r, Actor.GetComponent<SpriteRenderer>().color.g, Actor.GetComponent<SpriteRenderer>().color.b, targetAlpha);
    }
}
