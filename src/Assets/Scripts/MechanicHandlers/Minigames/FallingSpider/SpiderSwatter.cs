/*
 * Plays a flick on the swatter on the spider's side and moves that swatter to the spider's x at a
 * clamped height; a flick already playing blocks a new one.
 */
using UnityEngine;

public class SpiderSwatter : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private Animator LeftAnimator;
    [SerializeField] private Animator RightAnimator;

    float height;

    public void Swat(FallingSpider Spider)
    {
        Animator An = (Spider.IsLeft) ? LeftAnimator : RightAnimator;
        

        if (An.GetCurrentAnimatorStateInfo(0).IsName("Flick"))
            return;


        An.Play("Flick");

        height = Mathf.Clamp(Spider.Graphic.transform.position.y - 0.5f, -0.612f, 0.11f);

        An.gameObject.transform.position = new Vector3(Spider.Graphic.transform.position.x, height, An.gameObject.transform.position.z);
    }
}
