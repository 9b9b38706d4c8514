/*
 * Moves one fired bullet in a straight line and removes it once it leaves the vertical band
 * between its BulletSystem's two birth heights. When it touches a player that has at least one
 * role, it strips the first role, shakes the camera, spawns a hit effect and removes itself.
 */
using UnityEngine;

public class Bullet : MonoBehaviour
{
    private BulletSystem bulletSystem;
    private Rigidbody2D rb;
    private float minY;
    private float maxY;

    [SerializeField]
    private GameObject hitPlayerEffect;

    public void Init(BulletSystem bulletSystem, Vector2 dir, float speed, float size)
    {
        rb = GetComponent<Rigidbody2D>();
        this.bulletSystem = bulletSystem;
        // Pointing the local right axis along dir lets the velocity line reuse it, so the bullet
        // faces the way it moves.
        transform.right = dir;
        rb.velocity = transform.right * speed;
        transform.localScale = Vector3.one * size;

        minY = bulletSystem.GetMinY();
        maxY = bulletSystem.GetMaxY();
    }

    private void Update()
    {
        if (transform.position.y < minY || transform.position.y > maxY)
        {
            Destroy();
        }
    }

    /// <summary>
    /// Every exit path goes through here, so the bullet leaves BulletSystem's list, which the cap
    /// counts, before its object is destroyed.
    /// </summary>
    public void Destroy()
    {
        bulletSystem.RemoveBullet(this);
        Destroy(gameObject);
    }

    public void Hit()
    {
        Destroy();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        Rigidbody2D hitRigidbody = collision.attachedRigidbody;
        if (hitRigidbody != null)
        {
            var player = hitRigidbody.GetComponent<Player>();
            if (player != null)
            {
                // A player with no roles is not hurt, and the bullet keeps flying.
                if ((player.Roles != null) && (player.Roles.Count > 0))
                {
                    player.Roles[0].RemoveOwn();
                    HitPlayer();
                }
            }
        }
    }

    private void HitPlayer()
    {
        CameraShake.Instance.ShakeCamera();
        Instantiate(hitPlayerEffect, transform.position, Quaternion.identity);
        Destroy();
    }
}
