using UnityEngine;
using Random = UnityEngine.Random;

// keeping all exchange rates. if i need to change them i only need to replace the ones that exist rather than changing the entire file.
public class TicketGiver : MonoBehaviour
{
    [Header("Interactions")]
    public GameObject winTicket;
    public GameObject winNoTicket;
    public GameObject lose;
    public GameObject cancel;

    [Header("All or Nothing")]
    public ConsistentTicketAmount SaveThemTickets;
    public ConsistentTicketAmount HatGameTickets;
    public ConsistentTicketAmount SlideyPuzzleTickets;

    [Header("Points Based")]
    public GameObject PointsWinGameObject;
    public AutoInteraction Interact;
    public ProportionalExchangeRate AsteroidsExchange;
    public ProportionalExchangeRate GalagaExchange;
    public ProportionalExchangeRate FroggerExchange;
    public ProportionalExchangeRate HeftinTickets;
    public PredefinedExhangeRate SkeeballExchange;
    public int fallbackTicketAmount = 5;
    public float fallbackExchangeRate = 0.3f;

    [System.Serializable]
    public class ConsistentTicketAmount
    {
        public string ArcadeSceneName;
        public int amount;
    }


    /// <summary>
    /// Turns a score into tickets. The minimumIfPoints floor applies only when points are non-zero,
    /// and maximum caps the result.
    /// </summary>
    public abstract class ExchangeRate
    {
        public string ArcadeSceneName;
        public int minimumIfPoints = 1;
        public int maximum = 13;

        public abstract int evaluate(int points);
    }

    [System.Serializable]
    public class ProportionalExchangeRate : ExchangeRate
    {
        public float pointToTicketRatio = 0.2f;

        public override int evaluate(int points)
        {
            // The cast truncates. With ratio 0.2: 47 points give 9, 3 points give 0 and are raised
            // to 1, and 100 points give 20 and are capped at 13.
            int evaluatedPoints = (int)(points * pointToTicketRatio);
            if (evaluatedPoints < minimumIfPoints && points != 0)
            {
                evaluatedPoints = minimumIfPoints;
            }
            if (evaluatedPoints > maximum)
            {
                evaluatedPoints = maximum;
            }

            return evaluatedPoints;
        }
    }
    /// <summary>
    /// Thresholds must be sorted by ascending minimumScore. Each one covers [its minimumScore, the
    /// next one's). With {0→1, 50→3, 100→5}, 75 points give 3 and 150 give 5.
    /// </summary>
    [System.Serializable]
    public class PredefinedExhangeRate : ExchangeRate
    {
        [System.Serializable]
        public struct Cutoff
        {
            public int minimumScore;
            public int tickets;
        }
        public Cutoff[] Thresholds;
        public override int evaluate(int points)
        {
            int evaluatedTickets = minimumIfPoints;

            // The last element is handled before the band test, so Thresholds[i + 1] is always in
            // range. An empty array gives minimumIfPoints.
            for (int i = 0; i < Thresholds.Length; i++)
            {
                // if its last element 
                if (i == Thresholds.Length - 1)
                {
                    // if score provided is greater than or equal to this last threshold, increase rewards.
                    if (points >= Thresholds[i].minimumScore)
                    {
                        evaluatedTickets = Thresholds[i].tickets;
                        break;
                    }
                    else
                    {
                        evaluatedTickets = minimumIfPoints;
                        break;
                    }
                }

                // if points are equal to, or greater to
                if (points >= Thresholds[i].minimumScore
                    // and if points are less than next
                    && points < Thresholds[i + 1].minimumScore)
                {
                    evaluatedTickets = Thresholds[i].tickets;
                    break;
                }
            }

            if (evaluatedTickets < minimumIfPoints && points != 0)
            {
                evaluatedTickets = minimumIfPoints;
            }

            if (evaluatedTickets > maximum)
            {
                evaluatedTickets = maximum;
            }
            return evaluatedTickets;
        }
    }
    public void Start()
    {
        checkIfGameWon();
    }

    /// <summary>
    /// Does nothing unless a minigame has been played and then exited. Otherwise it branches on how
    /// that game is scored.
    /// </summary>
    private void checkIfGameWon()
    {
        if (!BaseMinigame.getHasPlayed())
        {
            return;
        }
        
        if(!BaseMinigame.hasExitedArcadeGame())
        {
            return;
        }

        else if(BaseMinigame.RecentScoreType == BaseMinigame.ScorePurpose.AllOrNothing)
        {
            AllOrNothingGame();
        }
        else
        {
            PointsGame();
        }
    }

    private void AllOrNothingGame()
    {
        // if they did not win
        if(!BaseMinigame.getHasWon())
        {
            // if they just exited with no deciison
            if (BaseMinigame.getWasCanceled())
            {
                cancel.SetActive(true);
            }
            // if they failed
            else
            {
                lose.SetActive(true);
            }
            return;
        }

        //win
        ConsistentTicketAmount[] exchanges = { SaveThemTickets, HatGameTickets, SlideyPuzzleTickets };
        // Used when no entry's ArcadeSceneName matches the recent minigame. The first match wins.
        int ticketAmount = fallbackTicketAmount;
        foreach (ConsistentTicketAmount rate in exchanges)
        {
            if (BaseMinigame.GetRecentMinigameName == rate.ArcadeSceneName)
            {
                ticketAmount = rate.amount;
                break;
            }

        }
    
        // update interacteable with the number of tickets depending on minigame
        setTicketInteraction(ticketAmount);

        // enable win game object with ticket dispenser.
        winTicket.SetActive(true);
    }


    private void PointsGame()
    {
        // Zero points never pay out; they count as cancelled or lost.
        int points = BaseMinigame.getPoints();

        // check if player quit or if they need to have scored points, to earn a ticket
        if (points == 0)
        {
            // if they just exited with no deciison
            if (BaseMinigame.getWasCanceled())
            {
                cancel.SetActive(true);
            }
            // if they failed
            else
            {
                lose.SetActive(true);
            }
            return;
        }

        // evaluate the score
        int earnedTickets = (int)((points) * fallbackExchangeRate);
        if (earnedTickets < 1) { earnedTickets = 1; }

        ExchangeRate[] exchanges = { AsteroidsExchange, GalagaExchange, FroggerExchange, HeftinTickets, SkeeballExchange};
        foreach(ExchangeRate rate in exchanges)
        {
            if(BaseMinigame.GetRecentMinigameName == rate.ArcadeSceneName)
            {
                earnedTickets = rate.evaluate(points);
                break;
            }

        }

        // update interacteable with the number of tickets depending on minigame
        setTicketInteraction(earnedTickets);

        // enable win game object with ticket dispenser.
        PointsWinGameObject.SetActive(true);
    }

    /// <summary>
    /// Sets the same amount on every reward of every interaction.
    /// </summary>
    public void setTicketInteraction(int ticketNum)
    {
        foreach (Interaction interaction in Interact.Interactions)
        {
            foreach (Interaction.Reward reward in interaction.Rewards)
            {
                reward.Amount = ticketNum;
            }
        }
    }
}
