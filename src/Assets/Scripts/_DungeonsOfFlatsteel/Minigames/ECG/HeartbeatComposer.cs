/*
 * Spawns hearts on a fixed interval once StartComposing has been called. Each frame, Update runs
 * the interval timer. When Run returns false, it passes UnityEngine.Random.value to the NoxLibrary
 * Random extension to pick among the HeartFactories whose GameObject is active, asks that one to
 * spawn a heart, and resets the timer.
 */
using System.Linq;
using NoxLibrary;
using UnityEngine;
using UnityEngine.Events;

 public class HeartbeatComposer : MonoBehaviour
 {
    public enum Composition
	{
		Single,
		SnareSpiralShort,
		SnareSpiralLong,
		SnareAlternateShort,
		SnareAlternateLong,
		AllSingle,
		StrummingShort,
		StrummingLong
	}

    public LazyMagic.LazyClasses.Timer ComposeInterval = new LazyMagic.LazyClasses.Timer(0.8f);

    public HeartGenerator[] HeartFactories;
    public bool IsComposing;
    [SerializeField] private float SpeedScale = 1f;


    public Composition CurrentTargetComposition;

   public void StartComposing()
   {
        IsComposing=true;
   }

   public float GetSpeedScale()
   {
       return SpeedScale;
   }

   public void SetSpeedScale(float scale)
   {
       SpeedScale = scale;
   }

   // Start is called before the first frame update
   void Start()
   {
       ComposeInterval.SetSpeed(1);
   }

   // Update is called once per frame
   void Update()
   {
       if(IsComposing && !ComposeInterval.Run())
       {
           // When HeartFactories is unassigned, the null-conditional chain does nothing and only
           // the timer reset below runs.
           HeartFactories?.Where(heart=>heart.gameObject.activeSelf)?.Random(UnityEngine.Random.value)?.SpawnHeart();
           ComposeInterval.Reset();
       }
   }
}
