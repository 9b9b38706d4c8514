/*
 * Spawns bullets on the top or bottom edge of a band set by two marker transforms and aims them at
 * the player or the origin. Firing happens on a repeating timer once StartAutoFire is called, and
 * also each time the heart raises PlayerHitHeartEvent. Init must run first, because it creates the
 * list and subscribes to both events. Each Bullet reports its own removal through RemoveBullet,
 * which keeps the live count accurate, and a win stops the timer and destroys every live bullet.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BulletSystem : MonoBehaviour
{
    private Player player;
    private IEnumerator fireBulletCoroutine;
    private List<Bullet> bullets;

    [SerializeField]
    private Transform minBirthPosTrans;
    [SerializeField]
    private Transform maxBirthPosTrans;
    [SerializeField]
    private Bullet bulletTemplate;

    /// <summary>
    /// Upper bound on bullets alive at once; a volley that would exceed it spawns fewer bullets.
    /// </summary>
    private const int MaxBulletNum = 6;
    [SerializeField]
    private float minFireInterval = 3.0f;
    [SerializeField]
    private float maxFireInternval = 6.0f;
    private float FireInterval
    {
        get
        {
            return Random.Range(minFireInterval, maxFireInternval);
        }
    }
    [SerializeField]
    private int minFireNum = 1;
    [SerializeField]
    private int maxFireNum = 3;
    private int FireNum
    {
        get
        {
            // The integer Random.Range excludes its upper bound, hence the +1: with the defaults 1
            // and 3 the count is 1, 2 or 3.
            return Random.Range(minFireNum, maxFireNum + 1);
        }
    }
    [SerializeField]
    private float minBulletSpeed = 10.0f;
    [SerializeField]
    private float maxBulletSpeed = 30.0f;
    private float BulletSpeed
    {
        get
        {
            return Random.Range(minBulletSpeed, maxBulletSpeed);
        }
    }
    [SerializeField]
    private float minBulletSize = 0.5f;
    [SerializeField]
    private float maxBulletSize = 1.3f;
    private float BulletSize
    {
        get
        {
            return Random.Range(minBulletSize, maxBulletSize);
        }
    }

    private Heart heart;

    private void OnDestroy()
    {
        if (heart != null)
        {
            heart.PlayerHitHeartEvent -= Fire;
        }
        if (GameSystem.Instance != null)
        {
            GameSystem.Instance.GameWinEvent -= OnGameWin;
        }
    }

    public void Init(Player player, Heart heart)
    {
        this.player = player;
        bullets = new List<Bullet>();
        this.heart = heart;
        heart.PlayerHitHeartEvent += Fire;
        GameSystem.Instance.GameWinEvent += OnGameWin;
    }

    private void Fire()
    {
        FireBullets();
    }

    public void StartAutoFire()
    {
        // Stored so StopAutoFire can stop this coroutine.
        fireBulletCoroutine = FireBulletCoroutine();
        StartCoroutine(fireBulletCoroutine);
    }

    public void StopAutoFire()
    {
        if (fireBulletCoroutine != null)
        {
            StopCoroutine(fireBulletCoroutine);
            fireBulletCoroutine = null;
        }
    }

    private IEnumerator FireBulletCoroutine()
    {
        while (true)
        {
            // The wait is drawn again on each loop, so with the defaults each volley comes 3 to 6
            // seconds after the previous one.
            yield return new WaitForSeconds(FireInterval);

            FireBullets();
        }
    }

    private void FireBullets()
    {
        int num = FireNum;
        for (int i = 0; i < num; ++i)
        {
            // The check sits inside the loop because the list grows as each bullet is added: with
            // 5 alive and a volley of 3, only one is spawned.
            if (bullets.Count < MaxBulletNum)
            {
                Vector2 birthPos = GetBulletBirthPos();
                float speed = BulletSpeed;
                float size = BulletSize;
                Vector2 dir = (GetBulletTarget() - birthPos).normalized;

                Bullet bullet = Instantiate(bulletTemplate, transform);
                bullet.transform.position = birthPos;
                bullet.Init(this, dir, speed, size);
                bullets.Add(bullet);
            }
        }
    }

    private Vector2 GetBulletBirthPos()
    {
        Vector2 result = Vector2.zero;

        // x is uniform between the two markers, while y is exactly one marker's height, so bullets
        // start on the edges of the band that Bullet uses to expire them.
        result.x = Random.Range(minBirthPosTrans.position.x, maxBirthPosTrans.position.x);

        if (Random.Range(0, 101) < 50)
        {
            result.y = minBirthPosTrans.position.y;
        }
        else
        {
            result.y = maxBirthPosTrans.position.y;
        }

        return result;
    }

    private Vector2 GetBulletTarget()
    {
        Vector2 target = Vector2.zero;

        // 50 of the 101 integer outcomes aim at the player's position; the rest aim at the world
        // origin.
        if (Random.Range(0, 101) < 50)
        {
            target = player.transform.position;
        }

        return target;
    }

    public void RemoveBullet(Bullet bullet)
    {
        if (bullets.Contains(bullet))
        {
            bullets.Remove(bullet);
        }
    }

    public float GetMinY()
    {
        return minBirthPosTrans.position.y;
    }

    public float GetMaxY()
    {
        return maxBirthPosTrans.position.y;
    }

    private void OnGameWin()
    {
        StopAutoFire();

        // Walks backwards because each Bullet.Destroy removes its own entry from this list.
        for (int i = bullets.Count - 1; i >= 0; --i)
        {
            bullets[i].Destroy();
        }
    }
}
