/*
 * Title screen: shows the welcome or winner message from the last match, then waits until the idle
 * animation is reached before StartAll or Space starts the level. Starting plays a sound and sets
 * the animator's StartLevel flag.
 */
using UnityEngine;

public class TitleController : MonoBehaviour
{
    private Animator animator;
    private bool canStartLevel;
    private bool isLevelStarted;

    public GameObject Player1WonMessage;
    public GameObject Player2WonMessage;
    public GameObject WelcomeMessage;

    // Start is called before the first frame update
    private void Start()
    {
        animator = GetComponent<Animator>();

        // Only these three outcomes exist, so exactly one message ends up shown.
        if (GameController.LastPlayerWon == LastPlayerWon.None)
        {
            WelcomeMessage.SetActive(true);
            Player1WonMessage.SetActive(false);
            Player2WonMessage.SetActive(false);
        }
        else if (GameController.LastPlayerWon == LastPlayerWon.Player1)
        {
            WelcomeMessage.SetActive(false);
            Player1WonMessage.SetActive(true);
            Player2WonMessage.SetActive(false);
        }
        else if (GameController.LastPlayerWon == LastPlayerWon.Player2)
        {
            WelcomeMessage.SetActive(false);
            Player1WonMessage.SetActive(false);
            Player2WonMessage.SetActive(true);
        }
    }

    // Update is called once per frame
    private void Update()
    {
        // Once the level starts, further input is ignored.
        if (isLevelStarted) return;

        // canStartLevel is never cleared, so one frame seen in the idle state is enough.
        if (AnimatorIsPlaying("Title scene - idle animation"))
            canStartLevel = true;

        if (canStartLevel)
        {
            // The level starts on release, not press.
            if (Input.GetButtonUp("StartAll") || Input.GetKeyUp(KeyCode.Space))
            {
                AudioController.Play(GameAudio.StartLevel);
                isLevelStarted = true;
                animator.SetBool("StartLevel", true);
            }
        }
    }

    private bool AnimatorIsPlaying()
    {
        // normalizedTime counts completed loops, so this is true only during a state's first pass;
        // a looping state reads false from its second loop on.
        return animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1;
    }

    private bool AnimatorIsPlaying(string stateName)
    {
        return AnimatorIsPlaying() && animator.GetCurrentAnimatorStateInfo(0).IsName(stateName);
    }
}
