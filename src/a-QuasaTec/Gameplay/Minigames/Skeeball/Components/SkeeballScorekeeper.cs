/*
 * Keeps one scoreboard per player. Each turn's points, taken from the static OnTurnEnd event, go
 * to whichever player currentPlayerIndex selects. SwitchTurns cycles that index, and getScore
 * returns 0 for an index with no scoreboard.
 */
using UnityEngine;
using UnityEngine.Events;

public class SkeeballScorekeeper : MonoBehaviour
{
    [SerializeField] private Scoreboard[] Players;
    [SerializeField] private int currentPlayerIndex;
    public UnityEvent OnScoreAdded;

    public Scoreboard[] GetPlayers => Players;

    [System.Serializable]
    public class Scoreboard
    {
        public string name;
        public int score;
        public ArcadeScoreScript ScoreDisplay;
        public ScoreBlinker Blinker;

        public void add(int additional)
        {
            score += additional;

            ScoreDisplay.SetValue(score);

            Blinker.Blink();
        }
    }

    private void Awake()
    {
        SkeeballMinigameRevised.OnTurnEnd += ListenScoreChange;
    }

    private void OnDestroy()
    {
        SkeeballMinigameRevised.OnTurnEnd -= ListenScoreChange;
    }

    public void SwitchTurns()
    {
        // With two players the index runs 0, 1, 0, 1.
        currentPlayerIndex = (currentPlayerIndex + 1) % Players.Length;
    }

    private void ListenScoreChange(int s)
    {
        Players[currentPlayerIndex].add(s);

        OnScoreAdded?.Invoke();
    }

    public int getScore(int player = 0)
    {
        if (Players.Length <= player) return 0;

        return Players[player].score;
    }
}
