/*
 * Drives one auto-running player: each physics step sets horizontal velocity from the global move
 * speed, while Update reads this player's input for jumps, dashes and world switches. Normal is
 * the only state where jump and dash input apply. Swim is entered when the world becomes Cave,
 * with gravity off and up/down setting vertical speed. Stumble ignores input while speed follows a
 * curve until recovery. Spending a dimension charge changes the world through GameController,
 * which calls back OnWorldStateChanged to swap colliders and pose.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    private enum PlayerState
    {
        Normal,
        Swim,
        Stumble
    }

    [SerializeField]
    private PlayerState playerState;

    public GameObject uiPrefab;
    private PlayerUI ui;

    public Animator shockAnim;

    /// <summary>
    /// Starts at 3 whatever maxDimensionCharges is set to.
    /// </summary>
    private int dimensionCharges = 3;

    public int DimensionCharges
    {
        get { return dimensionCharges; }
        set
        {
            // Compared before clamping, so a pickup at the cap still triggers the boost: at 3 of
            // 3, setting 4 starts the boost and then clamps back to 3.
            if (value > dimensionCharges)
            {
                shockAnim.SetTrigger("PickupGet");
                // FixedUpdate counts this down and moves 25% faster while it stays positive, so
                // one second of boost.
                speedupTimer = 1f;
            }

            dimensionCharges = Mathf.Clamp(value, 0, maxDimensionCharges);

            // ui is created in Start, so charges must not change before Start has run.
            ui.UpdateUI();
        }
    }

    private float internalMoveSpeed = 1f;

    /// <summary>
    /// Setting it also sets the animator speed, so animation follows movement; the stumble branch
    /// in FixedUpdate puts the animator back to 1.
    /// </summary>
    private float InternalMoveSpeed
    {
        get { return internalMoveSpeed; }
        set
        {
            anim.speed = value;
            internalMoveSpeed = value;
        }
    }

    public int maxDimensionCharges = 3;

    public int playerNumber;

    [Space(5), Header("Movement"), Tooltip("curMoveSpeed is multiplied by this value")]
    public float speedMult = 5f;
    public float swimSpeedMult = 10f;
    public float initJumpForce = 1000f, interruptJumpForce = 200f;
    public float bounceForce = 3000f;
    public float dashDownForce = 1000f;

    [Header("Hotfixes")]
    public Transform graphics;
    public Transform rotObj;

    [SerializeField]
    private float groundDist = 1.5f;

    /// <summary>
    /// Seconds after leaving the ground during which a jump is still accepted.
    /// </summary>
    public float ghostJumpTime = 0.125f;
    public float maxSwimY;
    public LayerMask groundMask;
    /// <summary>
    /// Starts far in the past so no late jump is possible before the first grounding.
    /// </summary>
    private float lastGroundedTime = -100f;
    private bool canInterruptJump;

    [Space(5), Header("Stumbling")]
    [SerializeField, Tooltip("Time it takes to stumble")]
    private float stumbleTime = 1f;

    [SerializeField]
    private AnimationCurve stumbleCurve;

    [Space(5), Header("Colliders")]
    [SerializeField]
    private CircleCollider2D baseCollider;

    [SerializeField]
    private CapsuleCollider2D normalCollider, dashCollider, swimCollider;

    private bool isDashing, isGrounded;
    /// <summary>
    /// stumbleTimer runs from 0 to 1 over a stumble; speedupTimer holds the boost seconds left.
    /// </summary>
    private float stumbleTimer, speedupTimer;

    private Vector2 graphicsNormalPos, graphicsSwimPos;

    private SpriteRenderer sr;
    private Animator anim;
    private Rigidbody2D rb;

    [Space(5), Header("Button Debug")]
    public ButtonState upButton;

    public ButtonState downButton;
    /// <summary>
    /// Held flags from the last UpdateButtonStates call; they detect press and release edges and
    /// steer swimming in FixedUpdate.
    /// </summary>
    private bool upButtonHeld, downButtonHeld;

    private void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        sr = GetComponentInChildren<SpriteRenderer>();
        anim = GetComponentInChildren<Animator>();

        // Needs a scene object named Canvas; the spawned label then tracks this player on screen.
        ui = Instantiate(uiPrefab, GameObject.Find("Canvas").transform).GetComponent<PlayerUI>();
        ui.Setup(this);

        dashCollider.enabled = false;
        swimCollider.enabled = false;

        graphicsNormalPos = graphics.localPosition;
        // The swim pose sits 1.25 units above the normal one.
        graphicsSwimPos = graphicsNormalPos + Vector2.up * 1.25f;

        // Kept until OnDestroy unsubscribes, so world changes reach this player for its whole
        // life.
        GameController.WorldStateChanged += OnWorldStateChanged;

        anim.SetTrigger("StartLevel");

        // Detached so its rotation can be set freely; LateUpdate only reads its rotation and eases
        // graphics toward it.
        rotObj.SetParent(null);
    }

    private void OnDestroy()
    {
        GameController.WorldStateChanged -= OnWorldStateChanged;
    }

    private void Update()
    {
        //Grounded
        RaycastHit2D groundRay = Physics2D.Raycast(transform.position, -transform.up, groundDist, groundMask);
        // Grounded whenever the ray hits any collider in groundMask within groundDist.
        isGrounded = groundRay.transform != null;
        Debug.DrawRay(transform.position, -transform.up * groundDist, isGrounded ? Color.green : Color.red);

        anim.SetBool("IsGrounded", isGrounded);

        if (isGrounded)
            lastGroundedTime = Time.time;

        // A stumbling player still updates grounding, which the tackle recovery needs, but reads
        // no input at all.
        if (playerState == PlayerState.Stumble) return;

        UpdateButtonStates();

        if (playerState == PlayerState.Normal)
        {
            // Jump on the press edge of up or on A, while grounded or within ghostJumpTime: with
            // 0.125, leaving a ledge at 10.0 s and pressing at 10.1 s jumps, at 10.2 s does not.
            if ((upButton == ButtonState.Down && (isGrounded || Time.time - lastGroundedTime < ghostJumpTime))
            || (Input.GetButtonDown("A" + playerNumber) && (isGrounded || Time.time - lastGroundedTime < ghostJumpTime)))
            {
                // Vertical speed is zeroed first so a jump reaches the same height whether the
                // player was falling or not.
                rb.velocity = new Vector3(rb.velocity.x, 0);
                rb.AddForce(Vector2.up * initJumpForce);
                canInterruptJump = true;

                AudioController.Play(GameAudio.Jump);
            }

            // Releasing while still rising cuts the jump once: upward speed is replaced by the
            // smaller interruptJumpForce, giving a shorter hop.
            if (canInterruptJump && rb.velocity.y > 0 && (upButton == ButtonState.Up || Input.GetButtonUp("A" + playerNumber)))
            {
                canInterruptJump = false;
                rb.velocity = new Vector3(rb.velocity.x, 0);
                rb.AddForce(Vector2.up * interruptJumpForce);
            }

            // A dash starts only when none is running; in the air it also pushes the player down.
            if ((downButton == ButtonState.Down && !isDashing) || (Input.GetButtonDown("B" + playerNumber) && !isDashing))
            {
                isDashing = true;

                anim.SetBool("Dash", true);

                normalCollider.enabled = false;
                swimCollider.enabled = false;
                dashCollider.enabled = true;

                if (!isGrounded)
                    rb.AddForce(Vector2.down * dashDownForce);
            }
            else if (downButton == ButtonState.Up || Input.GetButtonUp("B" + playerNumber))
            {
                // Releasing ends the dash, levels both graphics and rotObj, and restores the
                // normal collider.
                isDashing = false;
                anim.SetBool("Dash", false);

                graphics.up = Vector2.up;
                rotObj.up = Vector2.up;

                normalCollider.enabled = true;
                swimCollider.enabled = false;
                dashCollider.enabled = false;
            }
        }

        // While dashing, rotObj aligns to the ground normal found one unit ahead, so the sprite
        // tilts with slopes.
        if (isDashing)
        {
            RaycastHit2D rotRay = Physics2D.Raycast(transform.position + transform.right, -transform.up, 5f, groundMask);
            Debug.DrawRay(transform.position + transform.right, -transform.up * 3f, Color.cyan);

            rotObj.up = rotRay.normal;
        }

        // RB and LB both spend a charge on a world change and differ only in the unlock argument
        // passed to GameController.
        if (Input.GetButtonDown("RB" + playerNumber) && DimensionCharges > 0)
        {
            shockAnim.SetTrigger("Shockwave");
            CameraShake2D.instance.InduceStress(2f);

            GameController.ChangeWorldState(unlock: false);
            // The setter clamps at zero and refreshes the UI.
            DimensionCharges--;
        }

        if (Input.GetButtonDown("LB" + playerNumber) && DimensionCharges > 0)
        {
            shockAnim.SetTrigger("Shockwave");
            CameraShake2D.instance.InduceStress(2f);

            GameController.ChangeWorldState();
            DimensionCharges--;
        }
    }

    private void FixedUpdate()
    {
        // Only a positive value matters, so running below zero is harmless.
        speedupTimer -= Time.fixedDeltaTime;

        float speedup = speedupTimer > 0 ? 1.25f : 1;

        float yVel = rb.velocity.y;

        // In Swim, down wins over up, and with neither held the player hovers at zero vertical
        // speed.
        if (playerState == PlayerState.Swim)
        {
            if (downButtonHeld)
                yVel = -InternalMoveSpeed * swimSpeedMult;
            else if (upButtonHeld)
                yVel = InternalMoveSpeed * swimSpeedMult;
            else
                yVel = 0f;
        }

        anim.SetFloat("Jump", -yVel);

        // Horizontal speed is overwritten every step: speed 1 times speedMult 5 gives 5, or 6.25
        // during the boost.
        rb.velocity = new Vector3(InternalMoveSpeed * speedMult * speedup, yVel);

        if (playerState == PlayerState.Stumble)
        {
            // Progress reaches 1 after stumbleTime seconds: with 0.5 it takes half a second, and
            // speed follows stumbleCurve over that progress.
            stumbleTimer += Time.deltaTime * (1 / stumbleTime);
            InternalMoveSpeed = stumbleCurve.Evaluate(stumbleTimer);
            anim.speed = 1f;

            // Recovery needs full progress; a tackle outside the cave also waits until the player
            // is grounded, while in the cave the player returns to Swim.
            if ((stumbleTimer >= 1f && (!anim.GetBool("Tackle") || GameController.worldState == WorldState.Cave))
                || (stumbleTimer >= 1f && anim.GetBool("Tackle") && isGrounded))
            {
                playerState = PlayerState.Normal;

                anim.SetBool("Stumble", false);
                anim.SetBool("Tackle", false);

                stumbleTimer = 0;

                if (GameController.worldState == WorldState.Cave)
                    playerState = PlayerState.Swim;
            }
        }
        else
        {
            // Outside a stumble the speed is reset here each step, after the velocity above has
            // already used it.
            InternalMoveSpeed = GameController.GlobalMoveSpeed;
        }
    }

    private void LateUpdate()
    {
        if (graphics.rotation != rotObj.rotation)
        {
            // Moves a fraction of 10 times the frame time toward rotObj each frame, so the tilt
            // eases in rather than snapping.
            graphics.rotation = Quaternion.Lerp(graphics.rotation, rotObj.rotation, Time.deltaTime * 10f);

            print(graphics.rotation.eulerAngles.z + " - " + rotObj.rotation.eulerAngles.z);
        }
    }

    private void OnCollisionEnter2D(Collision2D col)
    {
        // In the cave, hitting a Platform layer object counts as a tackle-style stumble.
        if (col.transform.gameObject.layer == LayerMask.NameToLayer("Platform") && GameController.worldState == WorldState.Cave)
        {
            Stumble(col.collider);

            anim.SetBool("Tackle", true);
            anim.SetTrigger("TackleTrigger");
        }

        // A collider with a bouncy material cancels vertical speed and launches the player up by
        // bounceForce.
        if (col.collider != null && col.collider.sharedMaterial != null && col.collider.sharedMaterial.bounciness > 0f)
        {
            rb.velocity = new Vector3(rb.velocity.x, 0);
            rb.AddForce(Vector2.up * bounceForce);
        }
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.transform.CompareTag("Player"))
        {
            // The other player receives the tackle with this player as attacker; Tackle decides
            // whether it lands.
            col.transform.GetComponent<PlayerController>().Tackle(this);
        }
    }

    public void SlowDown(float slowdownPercent)
    {
        // A value of 0.25 leaves 75% of the current speed.
        InternalMoveSpeed *= 1f - slowdownPercent;
    }

    public void Stumble(Collider2D obstacle)
    {
        // Ignored while already stumbling, so a second obstacle cannot restart the stumble.
        if (playerState == PlayerState.Stumble) return;

        CameraShake2D.instance.InduceStress(0.75f);

        anim.SetBool("Stumble", true);

        // All four colliders stop colliding with this obstacle, so the player passes through it
        // during and after the stumble.
        Physics2D.IgnoreCollision(baseCollider, obstacle);
        Physics2D.IgnoreCollision(normalCollider, obstacle);
        Physics2D.IgnoreCollision(dashCollider, obstacle);
        Physics2D.IgnoreCollision(swimCollider, obstacle);
        playerState = PlayerState.Stumble;

        AudioController.Play(GameAudio.Stumble);
    }

    public void Tackle(PlayerController attacker)
    {
        float attackerX = attacker.transform.position.x;
        // A tackle lands only from an attacker at a smaller x that is dashing, and not on a player
        // already tackled.
        bool attackerIsBehind = transform.position.x > attackerX;
        if (attackerIsBehind && attacker.isDashing
            && !anim.GetBool("Tackle"))
        {
            CameraShake2D.instance.InduceStress(2f);

            // The victim is thrown up, and its stumble lasts until it is grounded again after full
            // progress.
            rb.AddForce(Vector2.up * initJumpForce);

            anim.SetBool("Stumble", true);
            anim.SetBool("Tackle", true);
            anim.SetTrigger("TackleTrigger");

            playerState = PlayerState.Stumble;

            AudioController.Play(GameAudio.Tackle);
        }
    }

    private void OnWorldStateChanged(WorldState worldState)
    {
        // Each change first resets to the normal pose, so a switch away from the cave undoes the
        // swim setup, also for a player stumbling there, whose stumble goes on.
        graphics.localPosition = graphicsNormalPos;

        anim.SetBool("Swim", false);

        // Zero gravity also marks the swim setup, which covers a player stumbling in the cave.
        if (playerState == PlayerState.Swim || rb.gravityScale == 0f)
        {
            swimCollider.enabled = false;
            dashCollider.enabled = false;
            normalCollider.enabled = true;

            anim.SetBool("Swim", false);
            rb.gravityScale = 1f;
            if (playerState == PlayerState.Swim)
                playerState = PlayerState.Normal;
        }

        switch (worldState)
        {
            case WorldState.Cave:

                graphics.localPosition = graphicsSwimPos;

                swimCollider.enabled = true;
                dashCollider.enabled = false;
                normalCollider.enabled = false;
                rb.gravityScale = 0f;
                // Entering the cave sets Swim whatever the state, which ends a stumble.
                playerState = PlayerState.Swim;

                anim.SetBool("Swim", true);

                // A player above maxSwimY on entry is moved down to it.
                if (transform.position.y > maxSwimY)
                {
                    Vector2 actPos = transform.position;
                    actPos.y = maxSwimY;
                    transform.position = actPos;
                }
                break;

            default:
                break;
        }
    }

    private void UpdateButtonStates()
    {
        // Negated so its sign matches DPadY in the tests below.
        float dPadY = Input.GetAxis("DPadY" + playerNumber);
        float leftY = -Input.GetAxis("LeftAnalogY" + playerNumber);

        bool upBtn = Input.GetButton("KeyboardUp");
        bool downBtn = Input.GetButton("KeyboardDown");

        // Keyboard keys count only for player 0.
        if (playerNumber != 0)
        {
            upBtn = false;
            downBtn = false;
        }

        upButton = ButtonState.Normal;

        // Past 0.9 counts as pressed; a stick held for three frames then let go gives Down, Held,
        // Held, Up, then Normal.
        if (dPadY > 0.9f || leftY > 0.9f || upBtn)
        {
            if (!upButtonHeld)
            {
                upButtonHeld = true;
                upButton = ButtonState.Down;
            }
            else
            {
                upButtonHeld = true;
                upButton = ButtonState.Held;
            }
        }
        else if (upButtonHeld)
        {
            upButton = ButtonState.Up;
            upButtonHeld = false;
        }

        downButton = ButtonState.Normal;

        if (dPadY < -0.9f || leftY < -0.9f || downBtn)
        {
            if (!downButtonHeld)
            {
                downButtonHeld = true;
                downButton = ButtonState.Down;
            }
            else
            {
                downButtonHeld = true;
                downButton = ButtonState.Held;
            }
        }
        else if (downButtonHeld)
        {
            downButton = ButtonState.Up;
            downButtonHeld = false;
        }
    }
}
