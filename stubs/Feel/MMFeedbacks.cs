// Stand-in for the Feel asset (MoreMountains): MMFeedbacks, a set of feedbacks that plays on request. Its
// feedbacks only draw and shake, so playing shows nothing here.
using UnityEngine;

namespace MoreMountains.Feedbacks
{
    public class MMFeedbacks : MonoBehaviour
    {
        public void PlayFeedbacks() { }
    }
}
