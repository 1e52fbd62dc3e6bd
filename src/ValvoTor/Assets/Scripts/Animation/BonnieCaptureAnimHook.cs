/*
 * Drives a capture sequence between two custom animators. Once the capture animation reaches a set
 * frame, Spring Bonnie switches to a struggle loop and Oswald plays his trapped animation in
 * reverse. SetPositionCapture moves Oswald beside Spring Bonnie before or during this.
 */
using UnityEngine;

public class BonnieCaptureAnimHook : MonoBehaviour
{
    [SerializeField] CustomAnimator SpringBonnieAnimator;
    [SerializeField] CustomAnimator OswaldAnimator;

    [SerializeField] Transform SpringBonnie;
    [SerializeField] Transform Oswald;
    [SerializeField] string oswald_trapped_anim;
    [SerializeField] string bonnie_capture_anim;
    // Start is called before the first frame update
    void Start()
    {
        // The callback is registered once at Start for frame 8 of the capture animation.
        SpringBonnieAnimator.OnFrameExtend(bonnie_capture_anim, 8, () =>
        {
            SpringBonnieAnimator.SetAction("default_struggleloop");
            SpringBonnieAnimator.IsPlaying = true;
            SpringBonnieAnimator.PlayInReverse = false;

            OswaldAnimator.SetAction(oswald_trapped_anim);
            OswaldAnimator.IsPlaying = true;
            OswaldAnimator.PlayInReverse = true;

        });
    }

    public void SetPositionCapture()
    {
        // Keeps Oswald on the side he was already on, 0.32 units from Spring Bonnie. Only x
        // changes. If Spring Bonnie is at x 5 and Oswald at 3, Oswald moves to 4.68.
        if (SpringBonnie.position.x > Oswald.position.x){
            Oswald.position = new Vector3(SpringBonnie.position.x - 0.32f, Oswald.position.y, Oswald.position.z);
        }
        else{
            Oswald.position = new Vector3(SpringBonnie.position.x + 0.32f, Oswald.position.y, Oswald.position.z);
        }
    }

}
