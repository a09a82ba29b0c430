/*
 * Each frame compares each assigned player's x with this object's x: falling more than
 * LoseDistance behind loses, and getting more than LoseDistance ahead wins. OnGameOver records the
 * winner, resets the world to Normal, plays the death sound and raises GameOver.
 */
using UnityEngine;
using UnityEngine.Events;

public class PlayerLoseController : MonoBehaviour
{
    public UnityEvent GameOver;
    public float LoseDistance = 36f;
    public Transform Player1;
    public Transform Player2;

    private void Start()
    {
    }

    private void Update()
    {
        float p1 = 0;
        float p2 = 0;

        if (Player1)
        {
            // Positive means the player is behind: with this object at 100 and player 1 at 60, 40
            // exceeds 36 and player 1 loses.
            p1 = transform.position.x - Player1.position.x;
        }
        if (Player2)
        {
            p2 = transform.position.x - Player2.position.x;
        }

        if (Player1 != null && p1 > LoseDistance)
        {
            print("Player 1 lost: " + p1);
            OnGameOver(LastPlayerWon.Player2);
        }
        else if (Player2 != null && p2 > LoseDistance)
        {
            print("Player 2 lost: " + p2);
            OnGameOver(LastPlayerWon.Player1);
        }

        #region Won

        // Win checks run in the same frame as the loss checks; OnGameOver disables this component,
        // so only the first call counts.
        if (Player1 != null && p1 < -LoseDistance)
        {
            print("Player 1 won: " + p1);
            OnGameOver(LastPlayerWon.Player1);
        }
        else if (Player2 != null && p2 < -LoseDistance)
        {
            print("Player 2 won: " + p2);
            OnGameOver(LastPlayerWon.Player2);
        }

        #endregion Won
    }

    private void OnGameOver(LastPlayerWon winner)
    {
        // The match ends once, though the scene may change some frames later.
        if (!enabled)
            return;
        enabled = false;

        GameController.LastPlayerWon = winner;
        GameController.worldState = WorldState.Normal;

        AudioController.Play(GameAudio.PlayerDeath);
        GameOver.Invoke();
    }
}
