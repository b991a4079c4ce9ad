/*
 * Controls the player character in a stage: horizontal running, a ground jump and one air jump,
 * spike knockback, and trap captures that hand control to the struggle mini-game. Static fields
 * hold the pause state and the tutorial flags that SaveManager writes and restores. Pause and
 * Resume also freeze game time through Time.timeScale. Update, the collision triggers and
 * ExitStruggle all call GetStandingItem, which turns HP, debuff and struggle state into the
 * portrait passed to TextPlayer.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D), typeof(SpriteRenderer))]
public class PlayerMovement : MonoBehaviour
{
    /// <summary>
    /// Update checks this flag itself because Update and input keep running even when timeScale is
    /// zero.
    /// </summary>
    private static bool pause = false;
    public static bool isPause { get => pause; }
    /// <summary>
    /// Set by StageDoor when a stage is entered; it selects the debuff portrait name.
    /// </summary>
    public static int currentStage = 1;

    [Header("move setting")]
    [SerializeField] private float moveSpeed = 5f;      
    [SerializeField] private float jumpForce = 10f;       
    [SerializeField] private float groundCheckRadius = 0.2f;

    [Header("spike setting")]
    [SerializeField] private float knockBackDuration = 0.5f;
    [SerializeField] private float knockBackForceX = 10f;
    [SerializeField] private float knockBackForceY = 10f;

    /// <summary>
    /// Assigned in Start, so GetInstance returns null until a player has started.
    /// </summary>
    private static PlayerMovement instance;

    [Header("ground check")]
    [SerializeField] private Transform groundCheck;           
    [SerializeField] private LayerMask groundLayer;

    [SerializeField] private HeartManager heartManager;

    private Rigidbody2D rb;
    private SpriteRenderer spriteRenderer;
    private bool isGrounded;
    /// <summary>
    /// Allows one jump in the air and is reset whenever the ground check succeeds.
    /// </summary>
    private bool canDoubleJump = true;       

    private Animator animator;


    public static bool isStruggle = false;
    /// <summary>
    /// Seconds of knockback left. While this is positive, player input is skipped so that it
    /// doesn't overwrite the knockback velocity.
    /// </summary>
    private float knockBacking;

    [Header("se")]
    [SerializeField] private AudioClip jumpSE;
    [SerializeField] private AudioClip inTrapS1SE;
    [SerializeField] private AudioClip struggleSuccessSE;

    private bool invincible = false;
    private Color originalColor;

    /// <summary>
    /// Seconds of debuff left; it counts down in Update only while the player is not trapped.
    /// </summary>
    private float debuffTime;

    public static void Pause()
    {
        pause = true;
        Time.timeScale = 0f;
    }
    public static void Resume()
    {
        pause = false;
        Time.timeScale = 1f;
    }

    public static bool isLearnedStruggle = false;
    public static bool isLearnedStruggleWin = false;
    public static bool isLearnedStruggleLose = false;

    public static PlayerMovement GetInstance()
    {
        return instance;
    }

    void Start()
    {
        instance = this;
        rb = GetComponent<Rigidbody2D>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        animator = GetComponent<Animator>();
        originalColor = spriteRenderer.color;
        ResetStatus();
    }

    void Update()
    {
        if (pause)
        {
            return;
        }

        // The portrait toggle is read before the struggle check, so it still works while the
        // player is trapped.
        if(Input.GetKeyDown(KeyCode.X))
        {
            TextPlayer.ToggleStanding(GetStandingItem());
        }

        // While trapped, movement, jumping and the debuff timer all stop. StruggleController ends
        // the struggle through ExitStruggle.
        if (isStruggle)
        {
            return;
        }

        if (debuffTime > 0)
        {
            debuffTime -= Time.deltaTime;
            if (debuffTime <= 0)
            {
                ExitDebuff();
            }
        }

        if (knockBacking > 0)
        {
            knockBacking -= Time.deltaTime;
            return;
        }

        isGrounded = Physics2D.OverlapCircle(groundCheck.position, groundCheckRadius, groundLayer);

        if (isGrounded)
        {
            canDoubleJump = true;
        }

        float moveInput = Input.GetAxis("Horizontal");
        rb.velocity = new Vector2(moveInput * moveSpeed, rb.velocity.y);

        // Positive input sets flipX, and the spike knockback direction below is derived from this
        // flag.
        if (moveInput > 0)
        {
            spriteRenderer.flipX = true;
        }
        else if (moveInput < 0)
        {
            spriteRenderer.flipX = false;
        }

        if (Input.GetButtonDown("Jump"))
        {
            // A grounded jump leaves the air jump available; only the jump made in the air spends
            // it.
            if (isGrounded)
            {
                rb.velocity = new Vector2(rb.velocity.x, jumpForce);
                AudioController.Instance.PlayAudio("se", jumpSE, false);
            }
            else if (canDoubleJump)
            {
                AudioController.Instance.PlayAudio("se", jumpSE, false);
                rb.velocity = new Vector2(rb.velocity.x, jumpForce);
                canDoubleJump = false;
            }
        }

        animator.SetBool("isGrounded", isGrounded);
        animator.SetFloat("moveSpeed", Mathf.Abs(rb.velocity.x));
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (invincible)
        {
            return;
        }

        // The invincibility check above also blocks new traps and spikes, and an active struggle
        // blocks a second trap.
        if (other.CompareTag("Trap") && !isStruggle)
        {
            Vector2 v = rb.velocity;
            v.x = 0;
            rb.velocity = v;

            isStruggle = true;

            // StartStruggle resets the bar to its midpoint.
            StruggleController.GetInstance().StartStruggle(); 
            
            AudioController.Instance.PlayAudio("se", inTrapS1SE, false);
            animator.SetBool("isTrap1", true);
            // Destroying the trap keeps it from catching the player again after an escape.
            Destroy(other.gameObject);

            if (!isLearnedStruggle)
            {
                // The tutorial coroutine pauses the game and writes the auto save when its lines
                // finish.
                StartCoroutine(FirstStruggleText(135, 138));
                isLearnedStruggle = true;
            }

            TextPlayer.UpdateStanding(GetStandingItem());
        }

        if (other.CompareTag("Spike"))
        {
            knockBacking = knockBackDuration;
            // Knockback pushes against the facing direction. Moving right sets flipX to true, so
            // dir is -1, and with the default forces the velocity becomes (-10, 10).
            float dir = (spriteRenderer.flipX) ? -1 : 1;
            Vector2 knock = new Vector2(dir * knockBackForceX, knockBackForceY);
            rb.velocity = knock;

            heartManager.UpdateHeart();
            TextPlayer.UpdateStanding(GetStandingItem());
            EnterInvincible();
        }
    }

    /// <summary>
    /// Waits 0.25 s of scaled time before pausing. The text player's end callback then resumes the
    /// game and writes the auto save.
    /// </summary>
    IEnumerator FirstStruggleText(int start, int end)
    {
        yield return new WaitForSeconds(0.25f);
        Pause();
        TextPlayer.StartPlay(start, end, () =>
        {
            Resume();
            SaveManager.SaveDataBySlot();
        });
    }

    public void ResetStatus()
    {
        heartManager.UpdateHeart(3);
        isStruggle = false;
        TextPlayer.UpdateStanding(GetStandingItem());
    }

    /// <summary>
    /// Uses exact zero comparisons, so any leftover velocity counts as moving.
    /// </summary>
    public bool isIdle()
    {
        return rb.velocity.x == 0 && rb.velocity.y == 0 && !isStruggle;
    }

    /// <summary>
    /// The blink and the Invoke both run on scaled time, so they stall together while the game is
    /// paused.
    /// </summary>
    private void EnterInvincible()
    {
        float time = 2.5f;
        invincible = true;
        StartCoroutine(Blink(time, 0.1f));
        Invoke(nameof(EndInvincible), time);
    }

    void EndInvincible()
    {
        invincible = false;
    }

    /// <summary>
    /// Alternates between full and half alpha every interval until the duration passes. For
    /// example, 2.5 s at 0.1 s gives about 25 toggles. It then restores the starting color.
    /// </summary>
    public IEnumerator Blink(float duration, float interval = 0.1f)
    {
        float endTime = Time.time + duration;
        bool visible = true;

        while (Time.time < endTime)
        {
            spriteRenderer.color = visible ? originalColor : new Color(originalColor.r, originalColor.g, originalColor.b, 0.5f);
            visible = !visible;
            yield return new WaitForSeconds(interval);
        }

        spriteRenderer.color = originalColor;
    }

    /// <summary>
    /// Called by StruggleController when the bar empties (lose) or fills (win). Each outcome plays
    /// its tutorial only once.
    /// </summary>
    public void ExitStruggle(bool isWin = false)
    {
        if (!isWin)
        {
            EnterDebuff();
            EnterInvincible();

            if (!isLearnedStruggleLose)
            {
                StartCoroutine(FirstStruggleText(141, 144));
                isLearnedStruggleLose = true;
            }
        }
        else
        {
            AudioController.Instance.PlayAudio("se", struggleSuccessSE, false);

            if (!isLearnedStruggleWin)
            {
                StartCoroutine(FirstStruggleText(139, 140));
                isLearnedStruggleWin = true;
            }
        }

        isStruggle = false;
        animator.SetBool("isTrap1", false);

        TextPlayer.UpdateStanding(GetStandingItem());
    }

    /// <summary>
    /// Costs a heart and sets the slower values for five seconds. ExitDebuff sets 6 and 11, so
    /// after the first debuff ends the player runs and jumps above the field initialisers of 5 and
    /// 10.
    /// </summary>
    private void EnterDebuff()
    {
        heartManager.UpdateHeart();
        heartManager.SetHeartDebuff(true);
        debuffTime = 5f;
        moveSpeed = 5;
        jumpForce = 10;
    }

    private void ExitDebuff()
    {
        heartManager.SetHeartDebuff(false);
        moveSpeed = 6;
        jumpForce = 11;
        TextPlayer.UpdateStanding(GetStandingItem());
    }

    /// <summary>
    /// HP is clamped to 1..3 and inverted: 3 HP gives body1, 2 gives body2, and 1 or less gives
    /// body3. A debuff or a struggle switches the face to blink2 and adds a debuff layer named
    /// after currentStage.
    /// </summary>
    private TextListItem GetStandingItem()
    {
        var hp = Mathf.Clamp(heartManager.HP, 1, 3);
        var bodyN = 4 - hp;
        string body = $"body{bodyN}";

        if (debuffTime > 0 || isStruggle)
        {
            return new TextListItem() { body = body, face = "blink2", debuff = $"debuff{currentStage}" };
        }
        else
        {
            return new TextListItem() { body = body, face = hp == 3 ? "blink1" : "blink2" };
        }
    }

    /// <summary>
    /// Draws the ground check circle in the editor only.
    /// </summary>
    void OnDrawGizmos()
    {
        if (groundCheck != null)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(groundCheck.position, groundCheckRadius);
        }
    }
}
