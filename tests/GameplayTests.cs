using System;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Plays the scenes that the start builds, and checks the rules that play rests on.
/// </summary>
public class GameplayTests : GameTest
{
    [Theory]
    [InlineData("Space")]
    [InlineData("StartAll")]
    public void TitleWelcomesAndStartsTheLevelOnRelease(string button)
    {
        // While the button is still down, the welcome text appears and the players list stays
        // empty; only the release below starts the level.
        Type("wait 1", "show", "press " + button, "wait 1");
        Assert.Contains("Title: Welcome", output.ToString());
        Assert.Empty(Program.Players);

        Type("release " + button, "wait 1");
        Assert.Contains("Sound: StartLevel", output.ToString());
        Assert.Equal(2, Program.Players.Length);
    }

    [Fact]
    public void PlayersRunRightAtTheGlobalSpeed()
    {
        PlayerController[] players = StartLevel();
        float start = players[1].transform.position.x;
        // After 50 frames, each body's x velocity must equal the global speed times its own
        // multiplier, and P2 must have moved 5 units, checked to two decimal places.
        Type("wait 50");

        Assert.All(players, player => Assert.Equal(GameController.GlobalMoveSpeed * player.speedMult, Body(player).velocity.x));
        Assert.Equal(start + 5f, players[1].transform.position.x, 2);
    }

    [Theory]
    [InlineData(0, "A1", 1, 2f)]
    [InlineData(1, "KeyboardUp", 1, 2f)]
    [InlineData(0, "A1", 60, -1.77f)]
    public void JumpRisesAndOnlyAnEarlyReleaseCutsIt(int index, string button, int framesHeld, float speedAfterRelease)
    {
        PlayerController player = StartLevel()[index];
        // One frame after the press, the upward velocity is expected to be exactly 10.
        Type("press " + button, "wait 1");
        Assert.Equal(10f, Body(player).velocity.y, 3);
        Assert.Contains("Sound: Jump", output.ToString());

        // Waiting framesHeld - 1 more frames keeps the button down for framesHeld frames in all.
        // With one frame the release leaves 2 upward, while after 60 frames the expected value is
        // negative rather than the cut value.
        Type("wait " + (framesHeld - 1), "release " + button, "wait 1");
        Assert.Equal(speedAfterRelease, Body(player).velocity.y, 2);
    }

    [Theory]
    [InlineData(0, true)]
    [InlineData(6, false)]
    public void JumpIsAllowedJustAfterLeavingTheGround(int framesInAir, bool jumps)
    {
        PlayerController player = StartLevel()[1];
        // The first jump is held for 3 frames, then framesInAir + 1 frames pass before the second
        // press; with 0 extra frames that press must still give an upward speed above 9, and with
        // 6 it must not.
        Type("press KeyboardUp", "wait 3", "release KeyboardUp", "wait " + (1 + framesInAir), "press KeyboardUp", "wait 1", "release KeyboardUp");

        Assert.False(Anim(player).GetBool("IsGrounded"));
        Assert.Equal(jumps, Body(player).velocity.y > 9f);
    }

    [Fact]
    public void DashTakesItsColliderAndPushesDownInTheAir()
    {
        PlayerController player = StartLevel()[0];
        CapsuleCollider2D[] capsules = player.GetComponentsInChildren<CapsuleCollider2D>();
        // A1 jumps first and 10 frames pass, so the B1 dash starts in the air, where a downward
        // velocity is expected; the order from GetComponentsInChildren decides which capsule
        // counts as the dash one.
        Type("press A1", "wait 10", "press B1", "wait 1");

        Assert.True(Anim(player).GetBool("Dash"));
        Assert.True(capsules[1].enabled && !capsules[0].enabled);
        Assert.True(Body(player).velocity.y < 0f);

        Type("release B1", "release A1", "wait 1");
        Assert.False(Anim(player).GetBool("Dash"));
        Assert.True(capsules[0].enabled && !capsules[1].enabled);
    }

    [Theory]
    [InlineData("LB1")]
    [InlineData("RB1")]
    public void BumperSpendsAChargeToSwitchTheWorldUntilNoneIsLeft(string bumper)
    {
        PlayerController player = StartLevel()[0];
        // Tap presses, waits a frame, releases and waits again, so the bumper has acted by the
        // time it returns; the first use must leave 2 charges.
        Tap(bumper);
        Assert.NotEqual(WorldState.Normal, GameController.worldState);
        Assert.Equal(2, player.DimensionCharges);
        Assert.True(player.shockAnim.GetBool("Shockwave"));
        Assert.NotEqual(0f, Camera.main.transform.position.x);

        // Two more taps spend the last charges, and the world recorded after them must survive a
        // fourth tap made with no charge left.
        Tap(bumper);
        Tap(bumper);
        WorldState world = GameController.worldState;
        Tap(bumper);
        Assert.Equal(0, player.DimensionCharges);
        Assert.Equal(world, GameController.worldState);
    }

    [Fact]
    public void CaveTurnsGravityOffAndPlayersSwimBelowMaxSwimY()
    {
        PlayerController player = StartLevel()[1];
        // Up is held for 30 frames before the switch, and the assertion expects the switch itself
        // to put the player exactly at maxSwimY.
        Type("press KeyboardUp", "wait 30");
        ToCave();

        Assert.Equal(player.maxSwimY, player.transform.position.y);
        Assert.Equal(0f, Body(player).gravityScale);
        Type("wait 1");
        Assert.Equal(10f, Body(player).velocity.y);
        // Five frames after release the vertical speed must be back at zero, which cannot come
        // from gravity while gravityScale is 0.
        Type("release KeyboardUp", "wait 5");
        Assert.Equal(0f, Body(player).velocity.y);

        GameController.ChangeWorldState();
        Assert.False(Anim(player).GetBool("Swim"));
        Assert.Equal(1f, Body(player).gravityScale);
    }

    [Fact]
    public void PlatformHitInTheCaveStumblesThenSwimsAgain()
    {
        PlayerController player = StartLevel()[1];
        ToCave();
        // A two-frame down dash in the cave is expected to set both Stumble and Tackle and play
        // the stumble sound.
        Type("press KeyboardDown", "wait 2", "release KeyboardDown");

        Assert.True(Anim(player).GetBool("Stumble") && Anim(player).GetBool("Tackle"));
        Assert.Contains("Sound: Stumble", output.ToString());

        // After 60 frames the stumble must be over, and an up press swims again at 10.
        Type("wait 60", "press KeyboardUp", "wait 2", "release KeyboardUp");
        Assert.False(Anim(player).GetBool("Stumble"));
        Assert.Equal(10f, Body(player).velocity.y);
    }

    [Fact]
    public void LeavingTheCaveMidStumbleRestoresGravity()
    {
        PlayerController player = StartLevel()[1];
        ToCave();
        Type("press KeyboardDown", "wait 2", "release KeyboardDown");
        // The world is switched out of the cave while Stumble is still set, and gravityScale must
        // return to 1 anyway.
        GameController.ChangeWorldState();

        Assert.True(Anim(player).GetBool("Stumble"));
        Assert.Equal(1f, Body(player).gravityScale);
    }

    [Fact]
    public void StumbleAndSlowDownSlowThePlayerForAWhile()
    {
        PlayerController player = StartLevel()[0];
        // SlowDown(0.5f) halves the x speed, so 5 becomes 2.5 one frame later; the rock is a fresh
        // object with a box collider passed straight to Stumble.
        player.SlowDown(0.5f);
        Type("wait 1");
        Assert.Equal(2.5f, Body(player).velocity.x);

        player.Stumble(new GameObject("Rock").AddComponent<BoxCollider2D>());
        Type("wait 2");
        Assert.True(Anim(player).GetBool("Stumble"));
        // During the stumble the x speed must lie between 1 and 1.5, and after 60 more frames both
        // effects must be gone with the speed back at 5.
        Assert.InRange(Body(player).velocity.x, 1f, 1.5f);

        Type("wait 60");
        Assert.False(Anim(player).GetBool("Stumble"));
        Assert.Equal(5f, Body(player).velocity.x);
    }

    [Theory]
    [InlineData("KeyboardDown", true)]
    [InlineData("B1", false)]
    public void OnlyADashFromBehindTacklesThePlayerAhead(string dash, bool tackled)
    {
        PlayerController[] players = StartLevel();
        // KeyboardDown is players[1]'s dash and B1 is players[0]'s own, so only the first case may
        // tackle players[0]; players[1] must never be tackled.
        Tap(dash);

        Assert.Equal(tackled, Anim(players[0]).GetBool("Tackle") && Anim(players[0]).GetBool("Stumble"));
        Assert.Equal(tackled, output.ToString().Contains("Sound: Tackle"));
        Assert.False(Anim(players[1]).GetBool("Tackle"));
    }

    [Fact]
    public void BouncyPlatformLaunchesThePlayer()
    {
        PlayerController player = StartLevel()[0];
        Transform pad = Spawned("Bouncy").transform;
        // Only x is changed, so the pad keeps its spawned height under the player; one frame later
        // the launch speed must be 30.
        pad.position = new Vector3(player.transform.position.x, pad.position.y);
        Type("wait 1");

        Assert.Equal(30f, Body(player).velocity.y, 3);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void PickupGivesACappedChargeAndASecondOfSpeed(bool spendFirst)
    {
        PlayerController player = StartLevel()[0];
        // Spending a charge first shows that the pickup brings the count to 3 from 2, and also
        // leaves it at 3 when it is already full.
        if (spendFirst)
            Tap("RB1");
        GameObject pickup = Spawned("Pickup");
        // Renaming the picked object makes the later Find check refer to this object, not to a
        // newly generated Pickup.
        pickup.name = "Taken";
        pickup.transform.position = player.transform.position;
        Type("wait 2");

        Assert.Equal(3, player.DimensionCharges);
        Assert.Contains("Sound: ChargePickUp", output.ToString());
        Assert.Null(GameObject.Find("Taken"));
        // The speed must rise from the base 5 to 6.25, and 50 frames later it must be back at 5.
        Assert.Equal(6.25f, Body(player).velocity.x);
        Type("wait 50");
        Assert.Equal(5f, Body(player).velocity.x);
    }

    [Theory]
    [InlineData(false, "P2")]
    [InlineData(true, "P1")]
    public void PlayerUIShowsLabelAndChargesAndFollowsItsPlayer(bool singlePlayer, string keyboardLabel)
    {
        // This is set before StartLevel so the level is built for the chosen mode; the keyboard
        // player is labelled P1 in single-player and P2 otherwise.
        GameController.IsSinglePlayer = singlePlayer;
        PlayerController[] players = StartLevel();
        Tap("LB1");
        Type("show");

        Assert.Matches("P1: .* charges 2 icons 2", output.ToString());
        Assert.Matches(keyboardLabel + ": .* charges 3 icons 3", output.ToString());
        // The second Canvas child is expected to sit at players[1]'s x, measured relative to the
        // camera.
        Transform ui = GameObject.Find("Canvas").transform.GetChild(1);
        Assert.Equal(players[1].transform.position.x - Camera.main.transform.position.x, ui.position.x, 3);
    }

    [Fact]
    public void MatchEndsWithTheLeaderAndTheTitleShowsTheWinner()
    {
        StartLevel();
        Tap("LB1");
        // After one LB1 tap the test waits 400 frames and expects P1 to win, the world to be back
        // at Normal and the title to name the winner.
        Type("wait 400", "show");

        Assert.Equal(LastPlayerWon.Player1, GameController.LastPlayerWon);
        Assert.Equal(WorldState.Normal, GameController.worldState);
        Assert.Contains("Sound: PlayerDeath", output.ToString());
        Assert.Contains("Title: Player 1 won", output.ToString());
    }

    [Theory]
    [InlineData(-40f, 0f, LastPlayerWon.Player2)]
    [InlineData(0f, -40f, LastPlayerWon.Player1)]
    [InlineData(40f, 0f, LastPlayerWon.Player1)]
    [InlineData(0f, 40f, LastPlayerWon.Player2)]
    [InlineData(-40f, 40f, LastPlayerWon.Player2)]
    public void LoseDistanceBehindLosesAndAheadWinsOnce(float x1, float x2, LastPlayerWon winner)
    {
        PlayerController[] players = StartLevel();
        // Both players are placed at height -6.5 and 40 units apart on x; in every case the one
        // further right wins, and a single frame must report exactly one death.
        players[0].transform.position = new Vector3(x1, -6.5f);
        players[1].transform.position = new Vector3(x2, -6.5f);
        Type("wait 1");

        Assert.Equal(winner, GameController.LastPlayerWon);
        Assert.Single(Regex.Matches(output.ToString(), "PlayerDeath"));
    }

    [Fact]
    public void PartsAreLaidEndToEndAndOnlyTheNewestAreKept()
    {
        StartLevel();
        for (int i = 0; i < 10; i++)
            Program.Generator.Generate();
        Type("wait 1");

        // Ten parts of 20 units after an end of 30 give 230. Ground must remain at 15 and from 100
        // to 225, but not at 80 and not past the end at 235.
        Assert.Equal(30f + 10 * 20f, Program.Generator.WorldEndPoint);
        Assert.NotNull(Ground(15f));
        Assert.Null(Ground(80f));
        Assert.NotNull(Ground(100f));
        Assert.NotNull(Ground(225f));
        Assert.Null(Ground(235f));
    }

    private static Transform Ground(float x)
    {
        // A 20-unit downward ray from height 0 is limited to the Platform layer; the stub returns
        // the nearest box, with a null transform when nothing is hit.
        return Physics2D.Raycast(new Vector2(x, 0f), Vector2.down, 20f, 1 << LayerMask.NameToLayer("Platform")).transform;
    }

    [Fact]
    public void SpawnRandomizerPlacesWithinRangesAndPinsInTheCave()
    {
        StartLevel();
        // A fresh pickup is expected at a height between -6 and -3 with an x scale between 1 and
        // 2; in the cave its height is pinned at 13.22, and leaving the cave puts it back in
        // range.
        Transform pickup = Spawned("Pickup").transform;
        Assert.InRange(pickup.position.y, -6f, -3f);
        Assert.InRange(pickup.localScale.x, 1f, 2f);

        ToCave();
        Assert.Equal(13.22f, pickup.position.y, 3);
        GameController.ChangeWorldState();
        Assert.InRange(pickup.position.y, -6f, -3f);
    }

    [Theory]
    [InlineData(GameAudio.Tackle, "Sound: Tackle")]
    [InlineData((GameAudio)0, "")]
    public void PlayAudioEffectPlaysTheChosenClipOnly(GameAudio effect, string line)
    {
        Type("wait 1");
        PlayAudioEffect sound = new GameObject("Effect").AddComponent<PlayAudioEffect>();
        sound.Effect = effect;
        // Clearing the captured output drops what setup printed, so only Play's line is compared,
        // trimmed of its newline; (GameAudio)0 must print nothing.
        output.GetStringBuilder().Clear();
        sound.Play();

        Assert.Equal(line, output.ToString().Trim());
    }

    [Fact]
    public void StressShakesTheCameraWithinItsCapAndItSettles()
    {
        StartLevel();
        Transform camera = Camera.main.transform;
        // A stress of 5 must move the camera, but by at most 0.5 on x, and 60 frames later both
        // axes must be back at 0.
        CameraShake2D.instance.InduceStress(5f);
        Type("wait 1");
        Assert.NotEqual(0f, camera.position.x);
        Assert.InRange(Math.Abs(camera.position.x), 0f, 0.5f);

        Type("wait 60");
        Assert.Equal(0f, camera.position.x);
        Assert.Equal(0f, camera.position.y);
    }

    [Fact]
    public void ChangeWorldStateNeverRepeatsAndOnlyUnlockReachesTheCave()
    {
        WorldState told = WorldState.Normal;
        Action<WorldState> listener = world => told = world;
        // WorldStateChanged is reached through the type, so it outlives this test instance; that
        // is why the listener is removed at the end.
        GameController.WorldStateChanged += listener;
        bool reachedCave = false;
        for (int i = 0; i < 200; i++)
        {
            WorldState before = GameController.worldState;
            // Unlock is passed on every even step. Each call must change the state, report it to
            // the listener and reach the cave only when unlocked, and the cave must be reached at
            // least once in 200 steps.
            bool unlock = i % 2 == 0;
            GameController.ChangeWorldState(unlock);

            Assert.NotEqual(before, GameController.worldState);
            Assert.Equal(GameController.worldState, told);
            Assert.True(unlock || GameController.worldState != WorldState.Cave);
            reachedCave |= GameController.worldState == WorldState.Cave;
        }
        GameController.WorldStateChanged -= listener;
        Assert.True(reachedCave);
    }
}
