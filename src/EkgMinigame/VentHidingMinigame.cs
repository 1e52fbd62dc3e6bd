/*
 * Connects the EKG components to the hiding-minigame base class. Initialize starts the wave
 * scroll, and move input goes to both the base handler and the heart. Each difficulty level copies
 * one entry of DifficultyLevels into the goal, feedback, wave and timing components. Automatic
 * gameplay disables player control and switches GoalManager to autoplay, where enter events steer
 * the heart.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace EkgMinigame
{
    public class VentHidingMinigame : MechanicHidingMinigame
    {
        [SerializeField]
        private DiscreteHeartMovement HeartMovement;

        [SerializeField]
        private GoalManager Goal;

        [SerializeField]
        private FeedbackEffects Feedback;


        [SerializeField]
        private WaveManager WaveControl;

        [SerializeField]
        private DifficultySettings[] DifficultyLevels;

        [SerializeField]
        private HidingGameTiming Timing;

        protected override void Initialize()
        {
            WaveControl.Begin();

            
        }

        public override bool OnMoveInput(InputAction.CallbackContext ctx)
        {
            // The base handler sees the input first, then the heart; the return value is whatever
            // DefaultInputConsumption holds.
            OnGameInput(ctx);
            HeartMovement.OnInput(ctx);
            return DefaultInputConsumption;
            
        }

        public override void OnApplicationFocus(bool hasFocus)
        {

        }

        /// <summary>
        /// Tuning for one difficulty; entries 0, 1 and 2 are read by levels 1, 2 and 3, so the
        /// array needs at least three entries for level 3.
        /// </summary>
        [System.Serializable]
        private struct DifficultySettings
        {
            public int MaxMistakes;
            public float MaxWaveSpeed;
            public float StartingWaveSpeed;
            public float flatWaveLengthFactor;
            public IntRange NumberIterationsRange;
        }


        protected override void DifficultyLevel1()
        {
            // The player fails on one mistake more than MaxMistakes, because of GoalManager's
            // strict comparison. Scroll starts at StartingWaveSpeed, and each counted mistake
            // raises it toward MaxWaveSpeed.
            Goal.maxMistakes = DifficultyLevels[0].MaxMistakes;
            Feedback.MaxSpeed = DifficultyLevels[0].MaxWaveSpeed;
            WaveControl.scrollSpeed = DifficultyLevels[0].StartingWaveSpeed;
            WaveControl.Spawner.SetFlatWidthFactor(DifficultyLevels[0].flatWaveLengthFactor);
            Timing.Iterations = DifficultyLevels[0].NumberIterationsRange;
        }

        protected override void DifficultyLevel2()
        {
            Goal.maxMistakes = DifficultyLevels[1].MaxMistakes;
            Feedback.MaxSpeed = DifficultyLevels[1].MaxWaveSpeed;
            WaveControl.scrollSpeed = DifficultyLevels[1].StartingWaveSpeed;
            WaveControl.Spawner.SetFlatWidthFactor(DifficultyLevels[1].flatWaveLengthFactor);
            Timing.Iterations = DifficultyLevels[1].NumberIterationsRange;
        }

        protected override void DifficultyLevel3()
        {
            Goal.maxMistakes = DifficultyLevels[2].MaxMistakes;
            Feedback.MaxSpeed = DifficultyLevels[2].MaxWaveSpeed;
            WaveControl.scrollSpeed = DifficultyLevels[2].StartingWaveSpeed;
            WaveControl.Spawner.SetFlatWidthFactor(DifficultyLevels[2].flatWaveLengthFactor);
            Timing.Iterations = DifficultyLevels[2].NumberIterationsRange;
        }

        protected override void EnableAutomaticGameplay()
        {
            // Both calls are needed: Deactivate ignores player input, and autoplay makes
            // GoalManager move the heart through AutoTweenTo, which the flag does not block.
            HeartMovement.Deactivate();
            Goal.SetAutoPlay();
        }
    }
}
