/*
 * Opens the door when a body carrying a full PlayerEnergy touches it, and spends that energy; the
 * home stops rotating while the door is open. Halfway through the opening time it acts on whatever
 * stands outside. While the player has room for more roles it recruits a Role; otherwise it
 * reveals the introvert, lets it in, or wins once the introvert's energy is full. The stored
 * coroutine serves as a busy flag, so only one opening runs at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Door : MonoBehaviour
{
    private IEnumerator openDoorCoroutine;
    private Home home;
    private Player player;
    private RoleSystem roleSystem;

    [SerializeField]
    private float openDoorDuration = 2.0f;
    [SerializeField]
    private LayerMask roleLayer = 0;
    [SerializeField]
    private Animator anim;
    [SerializeField]
    private GameObject openEffectGo;

    private void Start()
    {
        openDoorCoroutine = null;
        home = GameSystem.Instance.Home;
        player = GameSystem.Instance.Player;
        roleSystem = GameSystem.Instance.RoleSystem;
    }

    private void Update()
    {
        
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        Rigidbody2D hitRigidbody = collision.attachedRigidbody;
        if (hitRigidbody != null)
        {
            var energy = hitRigidbody.GetComponent<PlayerEnergy>();
            if (energy != null)
            {
                // With less than full energy, only a tip is shown and nothing is spent.
                if (energy.IsMax)
                {
                    if (openDoorCoroutine == null)
                    {
                        OpenDoor();
                        // The energy is reset only when an opening actually starts, so touching
                        // the door again while it is open keeps the energy.
                        energy.ResetValue();
                    }
                }
                else
                {
                    TipsSystem.Instance.ShowTips("<size=120><color=yellow>心</color></size>的数量还不够，无法开启<size=120><color=yellow>心门</color></size>！");
                }
            }
        }
    }

    private void OpenDoor()
    {
        openDoorCoroutine = OpenDoorCoroutine();
        StartCoroutine(openDoorCoroutine);
    }

    private IEnumerator OpenDoorCoroutine()
    {
        home.StopRotate();

        anim.SetBool("IsOpen", true);
        openEffectGo.SetActive(true);
        // The duration is split into two halves around the check: with the default 2 seconds, the
        // check runs 1 second after opening and the door closes 1 second later.
        yield return new WaitForSeconds(openDoorDuration / 2.0f);

        if (player.Roles.Count < roleSystem.MaxRoleNum)
        {
            // Casts a unit box from the door outward, along the direction from the origin to the
            // door, up to 3 units, hitting only roleLayer.
            RaycastHit2D castInfo = Physics2D.BoxCast(transform.position, Vector2.one, 0.0f, transform.position.normalized, 3.0f, roleLayer);
            if (castInfo.collider != null) 
            {
                // The Role component is looked up on the parent of the hit collider's object.
                Role role = castInfo.collider.transform.parent.GetComponent<Role>();
                if (role != null)
                {
                    role.SetOwn();
                }
                else
                {
                    TipsSystem.Instance.ShowTips("门外好像没有人……");
                }
            }
            else
            {
                TipsSystem.Instance.ShowTips("门外好像没有人……");
            }
        }
        else
        {
            var introvertSystem = GameSystem.Instance.IntrovertSystem;
            // The first opening with a full party only reveals the introvert; later openings
            // either win or let it in.
            if (!introvertSystem.IsActive)
            {
                introvertSystem.ShowInOutside();
                TipsSystem.Instance.ShowTips("外面好像有个<size=120><color=yellow>害羞的家伙</color></size>。");
            }
            else
            {
                if (GameSystem.Instance.IntrovertEnergy.IsMax)
                {
                    GameSystem.Instance.GameWin();
                }
                else
                {
                    RaycastHit2D castInfo = Physics2D.BoxCast(transform.position, Vector2.one, 0.0f, transform.position.normalized, 3.0f, roleLayer);
                    if (castInfo.collider != null)
                    {
                        Introvert introvert = castInfo.collider.transform.parent.GetComponent<Introvert>();
                        if (introvert != null)
                        {
                            introvertSystem.EnterHome();
                        }
                    }
                }
            }
        }

        yield return new WaitForSeconds(openDoorDuration / 2.0f);

        anim.SetBool("IsOpen", false);
        openEffectGo.SetActive(false);

        home.StartRotate();

        StopCoroutine(openDoorCoroutine);
        openDoorCoroutine = null;
    }
}
