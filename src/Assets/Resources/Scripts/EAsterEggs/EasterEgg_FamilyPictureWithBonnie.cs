/*
 * Counts clicks; from the third on, moves this object to layer 0 and holds the count at 3.
 */
using UnityEngine;

public  class EasterEgg_FamilyPictureWithBonnie : MonoBehaviour
{
    int hits;

    public void OnClick()
    {
        hits += 1;

        if(hits>= 3)
        {
            hits = 3;
            gameObject.layer = 0;

        }
    }


}
