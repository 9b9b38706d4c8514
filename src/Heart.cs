/*
 * Places a heart pickup around the origin, on the side opposite the player. Whenever it is hit, it
 * hides for a random interval and is then placed again. A player touching it raises
 * PlayerHitHeartEvent, and IntrovertHit raises IntrovertHitHeartEvent. Both go through Rebirth,
 * which announces the hide and later the show through their own events. While the introvert is in
 * the home, placement retries to keep a minimum distance from it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Heart : MonoBehaviour
{
    private Player player;

    [SerializeField]
    private float maxDistance = 1.5f;
    [SerializeField]
    private float minRebirthInterval = 1.0f;
    [SerializeField]
    private float maxRebirthInterval = 2.0f;
    [SerializeField]
    private float minDistanceToIntrovert = 1.5f;
    private float RebirthInterval
    {
        get
        {
            return Random.Range(minRebirthInterval, maxRebirthInterval);
        }
    }

    [SerializeField]
    private GameObject appearanceGo;

    public event System.Action PlayerHitHeartEvent;
    public event System.Action IntrovertHitHeartEvent;

    /// <summary>
    /// False from a hit until the respawn, and touches are ignored during that time.
    /// </summary>
    public bool IsActive { get; private set; }

    public event System.Action HeartHideEvent;
    public event System.Action HeartShowEvent;

    /// <summary>
    /// Cap on placement retries, so SetPos cannot loop forever when no spot is far enough from the
    /// introvert.
    /// </summary>
    private const int MaxAttemptGetPosNum = 1000;

    private void OnDestroy()
    {
        if (GameSystem.Instance != null)
        {
            GameSystem.Instance.GameWinEvent -= OnGameWin;
        }
    }

    public void Init(Player player)
    {
        this.player = player;
        IsActive = true;
        if (HeartShowEvent != null)
        {
            HeartShowEvent();
        }
        SetPos();

        GameSystem.Instance.GameWinEvent += OnGameWin;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (!IsActive)
        {
            return;
        }

        Rigidbody2D hitRigidbody = collision.attachedRigidbody;
        if (hitRigidbody != null)
        {
            if (hitRigidbody.CompareTag("Player"))
            {
                // The event fires before Hit, so listeners still see the heart as active.
                if (PlayerHitHeartEvent != null)
                {
                    PlayerHitHeartEvent();
                }
                Hit();
            }
        }
    }

    public void IntrovertHit()
    {
        Hit();

        if (IntrovertHitHeartEvent != null)
        {
            IntrovertHitHeartEvent();
        }
    }

    public void Hit()
    {
        Rebirth();
    }

    private void SetPos()
    {
        Vector2 pos = GetPosWhenIntrovertNotInHome();

        var introvert = GameSystem.Instance.IntrovertSystem;
        // This is null during GameSystem.Awake's call to Init, because IntrovertSystem is assigned
        // after Heart, so the first placement skips the distance check.
        if (introvert != null)
        {
            if (introvert.IsInHome)
            {
                int times = 0;
                Vector2 introvertPos = introvert.Pos;
                while (times < MaxAttemptGetPosNum)
                {
                    pos = GetPosWhenIntrovertNotInHome();
                    ++times;
                    float distance = Vector2.Distance(pos, introvertPos);
                    if (distance >= minDistanceToIntrovert)
                    {
                        break;
                    }
                }

                // If no try succeeds, the last candidate is used anyway and a message is logged.
                if (times >= MaxAttemptGetPosNum)
                {
                    Debug.Log("Heart与Introvert距离过近，因为计算位置的次数已超过尝试次数。");
                }
            }
        }

        transform.position = pos;
    }

    private Vector2 GetPosWhenIntrovertNotInHome()
    {
        Vector2 pos = Vector2.zero;
        // A player at the origin gives no direction to place the heart away from, so a random spot
        // around the origin is used instead.
        if (Vector3.Distance(player.transform.position, Vector3.zero) < 0.1f)
        {
            pos = CreatePos(maxDistance * 0.5f);
        }
        else
        {
            // Example with maxDistance 1.5: a player at (2, 0) gives (-1, 0). This is turned by an
            // integer angle from -60 to 59 degrees, then scaled to a length between 0.75 and 1.5.
            pos = (player.transform.position.normalized * (-1.0f));
            pos = Quaternion.AngleAxis(Random.Range(-60, 60), Vector3.forward) * pos;
            pos *= Random.Range(maxDistance * 0.5f, maxDistance);
        }
        return pos;
    }

    public Vector2 CreatePos(float minDistance = 0.0f, float minAngle = 0.0f, float maxAngle = 360.0f)
    {
        // Rotates the unit x axis about z by a random angle in [minAngle, maxAngle] and scales it
        // by a random length in [minDistance, maxDistance].
        return Quaternion.AngleAxis(Random.Range(minAngle, maxAngle), Vector3.forward) * Vector3.right * Random.Range(minDistance, maxDistance);
    }

    private void Rebirth()
    {
        IsActive = false;
        appearanceGo.SetActive(false);
        StartCoroutine(RebirthCoroutine());

        HeartHideEvent?.Invoke();
    }

    private IEnumerator RebirthCoroutine()
    {
        yield return new WaitForSeconds(RebirthInterval);
        IsActive = true;
        appearanceGo.SetActive(true);
        SetPos();

        HeartShowEvent?.Invoke();
    }

    private void OnGameWin()
    {
        if (IsActive)
        {
            Hit();
        }
        enabled = false;
    }
}
