/*
 * Drives the single introvert character: it is hidden, placed outside, or placed at home, and
 * while at home it flies toward the heart at normal or boosted speed. IntrovertSystem calls Init
 * first, which stores the heart and subscribes to its show and hide events so that movement pauses
 * and resumes with the heart. Trigger contacts are routed by what was hit: the player either hides
 * it or moves it outside, the heart is told it was hit, and bullets give a five second speed
 * boost, but only at home. Energy reaching or leaving max arrives through OnEnergyEnterMax and
 * OnEnergyExitMax, which swap sprites and stop or restart auto fire.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Introvert : MonoBehaviour {
    private IntrovertSystem introvertSystem;
    private Heart heart;
    /// <summary>
    /// 是否在家里
    /// </summary>
    public bool IsInHome { get; private set; }
    /// <summary>
    /// 是否进入极速状态
    /// </summary>
    public bool IsInRapidState { get; private set; }
    [SerializeField] private float outsideSize = 0.4f;
    [SerializeField] private float inHomeSize = 0.6f;
    [SerializeField] private float normalSpeed = 1f;
    [SerializeField] private float rapidSpeed = 3f;
    /// <summary>
    /// StartMove reads this when a movement begins, so IsInRapidState must already hold the right
    /// value before StartMove runs.
    /// </summary>
    private float MoveSpeed {
        get {
            return IsInRapidState == false ? normalSpeed : rapidSpeed;
        }
    }
    private new Rigidbody2D rigidbody;
    [SerializeField]
    private GameObject appearanceGo;
    [SerializeField]
    private SpriteRenderer spriteRenderer;
    [SerializeField]
    private Sprite outsideSprite;
    [SerializeField]
    private Sprite inHomeSprite;
    [SerializeField]
    private Sprite maxValueSprite;
    /// <summary>
    /// Seconds left of the boost. Each bullet hit resets it to RapidStateTime, so the boost lasts
    /// five seconds after the latest hit, not the first.
    /// </summary>
    private float rapidStateTimer;
    private const float RapidStateTime = 5f;
    /// <summary>
    /// Non-null only while a boost countdown runs. EnterRapidState and ExitRapidState use it to
    /// start at most one countdown and to stop it.
    /// </summary>
    private IEnumerator rapidStateCoroutine;

    [SerializeField] private GameObject showInOutsideGo;
    public event System.Action HitHeartEvent;
    /// <summary>
    /// 内向者回家
    /// </summary>
    public event System.Action EnterHomeEvent;
    /// <summary>
    /// 内向者离开
    /// </summary>
    public event System.Action HideEvent;
    /// <summary>
    /// 内向者在外面显示
    /// </summary>
    public event System.Action ShowInOutsideEvent;
    private void OnDestroy() {
        if (heart != null) {
            heart.HeartHideEvent -= OnHeartHide;
            heart.HeartShowEvent -= OnHeartShow;
        }
    }
    /// <summary>
    /// Must run before any trigger or heart event arrives, since those handlers read
    /// introvertSystem, heart and rigidbody.
    /// </summary>
    public void Init(IntrovertSystem introvertSystem, Heart heart) {
        this.introvertSystem = introvertSystem;
        this.heart = heart;
        rigidbody = GetComponent<Rigidbody2D>();
        heart.HeartHideEvent += OnHeartHide;
        heart.HeartShowEvent += OnHeartShow;
    }
    public void HideIntrovert() {
        appearanceGo.SetActive(false);
        StopMove();
        IsInHome = false;
        // IsInHome is cleared before HideEvent fires, so handlers such as the energy reset see the
        // introvert as away.
        HideEvent?.Invoke();
    }
    /// <summary>
    /// 回到家，并恢复家里的样子
    /// </summary>
    public void EnterHome(Vector2 pos) {
        this.transform.position = pos;
        spriteRenderer.sprite = inHomeSprite;
        appearanceGo.transform.localScale = Vector3.one * inHomeSize;
        IsInHome = true;
        // ExitRapidState runs before StartMove so that MoveSpeed reads the normal speed. A boost
        // left from an earlier home visit does not carry into this one.
        ExitRapidState();
        // If the heart is inactive, the introvert waits here, and OnHeartShow can start it later.
        if (heart.IsActive)
            StartMove();
        EnterHomeEvent?.Invoke();
    }
    public void ShowInOutside(Vector2 pos) {
        this.transform.position = pos;
        spriteRenderer.sprite = outsideSprite;
        appearanceGo.transform.localScale = Vector3.one * outsideSize;
        appearanceGo.SetActive(true);
        StopMove();
        // IsInHome is false before ShowInOutsideEvent, so a handler that restores the sprite by
        // IsInHome, such as OnEnergyExitMax, picks the outside sprite.
        IsInHome = false;
        ShowInOutsideEvent?.Invoke();
        GameObject.Instantiate(showInOutsideGo, this.transform.position, Quaternion.identity);
    }
    private void OnTriggerEnter2D(Collider2D collision) {
        // Contacts are ignored while the system is inactive, which is after HideIntrovert and
        // before ShowInOutside; EnterHome leaves the flag as it is.
        if (!introvertSystem.IsActive) return;
        Rigidbody2D hitRigidbody = collision.attachedRigidbody;
        if (hitRigidbody != null) {
            Player player = hitRigidbody.GetComponent<Player>();
            if (player != null) {
                int roleNum = player.Roles.Count;
                // Example: with MaxRoleNum 3, touching the introvert with two roles hides it,
                // while touching it with three moves it outside through ShowInOutside.
                if (roleNum < GameSystem.Instance.RoleSystem.MaxRoleNum) {
                    introvertSystem.HideIntrovert();
                } else {
                    //打开门
                    introvertSystem.ShowInOutside();
                }
                //无论如何，停掉自动射击
                GameSystem.Instance.BulletSystem.StopAutoFire();
            } else {
                Heart hitHeart = hitRigidbody.GetComponent<Heart>();
                if (hitHeart != null) {
                    hitHeart.IntrovertHit();
                    HitHeartEvent?.Invoke();
                } else {
                    Bullet bullet = hitRigidbody.GetComponent<Bullet>();
                    // Bullets count only while at home. Outside, they pass through without Hit
                    // being called.
                    if (bullet != null && IsInHome) {
                        bullet.Hit();
                        EnterRapidState();
                    }
                }
            }
        }
    }
    private void OnHeartHide() {
        if (this.IsInHome) {
            StopMove();
        }
    }
    private void OnHeartShow() {
        if (this.IsInHome) {
            //如果能量不满，则内向者移动
            if (!GameSystem.Instance.IntrovertEnergy.IsMax) {
                StartMove();
            }
        }
    }
    private void StartMove() {
        // Velocity is set once, toward the heart's position at this moment, and is not steered
        // afterwards. Example: with the heart at (3,4) from the introvert and normal speed 1, the
        // velocity is (0.6,0.8).
        Vector2 moveDirection = (heart.transform.position - this.transform.position).normalized;
        rigidbody.velocity = moveDirection * MoveSpeed;
    }
    private void ChangeMoveSpeed(float speed) {
        // Keeps the current direction and changes only the magnitude. A stopped body stays
        // stopped, since a zero vector normalizes to zero.
        rigidbody.velocity = rigidbody.velocity.normalized * speed;
    }
    private void StopMove() {
        rigidbody.velocity = Vector2.zero;
    }
    private void EnterRapidState() {
        rapidStateTimer = RapidStateTime;
        // A second hit during a boost only refreshes the timer. The coroutine and the speed change
        // happen only on the first hit.
        if (rapidStateCoroutine == null) {
            rapidStateCoroutine = RapidStateCoroutine();
            StartCoroutine(rapidStateCoroutine);
            ChangeMoveSpeed(rapidSpeed);
        }
        IsInRapidState = true;
    }
    private void ExitRapidState() {
        if (rapidStateCoroutine != null) {
            StopCoroutine(rapidStateCoroutine);
            rapidStateCoroutine = null;
            ChangeMoveSpeed(normalSpeed);
        }
        IsInRapidState = false;
    }
    /// <summary>
    /// 计算内向者获得极速状态的时间
    /// </summary>
    private IEnumerator RapidStateCoroutine() {
        while (rapidStateTimer > 0) {
            // Counts down by frame time. At 60 frames per second, a 5 second boost takes about 300
            // frames.
            rapidStateTimer -= Time.deltaTime;
            yield return null;
        }
        ExitRapidState();
    }
    public void OnEnergyEnterMax() {
        // IntrovertEnergy subscribes this handler. At full energy, the introvert halts and auto
        // fire stops.
        spriteRenderer.sprite = maxValueSprite;
        StopMove();
        GameSystem.Instance.BulletSystem.StopAutoFire();
    }
    public void OnEnergyExitMax() {
        // Restores the sprite that matches where the introvert is now, then resumes auto fire.
        spriteRenderer.sprite = IsInHome == true ? inHomeSprite : outsideSprite;
        GameSystem.Instance.BulletSystem.StartAutoFire();
    }
}
