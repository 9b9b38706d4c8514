/*
 * Manages the introvert's lifecycle for the game. Init wires the introvert to the heart, starts it
 * hidden, and hides it again whenever any role stops being owned. ShowInOutside places it at a
 * free spot outside and EnterHome places it at a spot near the heart. Each transition also sets
 * auto fire and the IsActive flag that gates the introvert's contacts.
 */
using UnityEngine;

public class IntrovertSystem : MonoBehaviour {
    private RoleSystem roleSystem;
    private Player player;
    private BulletSystem bulletSystem;
    private Heart heart;
    [SerializeField]
    private Introvert introvert;
    public Introvert Introvert {
        get {
            return introvert;
        }
    }
    public bool IsActive { get; private set; }
    [SerializeField]
    private float minDistanceToPlayerAndHeart = 1.5f;
    private const int MaxAttemptGetInHomePosNum = 100;
    public bool IsInHome {
        get {
            return introvert.IsInHome;
        }
    }
    public Vector2 Pos {
        get {
            return introvert.transform.position;
        }
    }
    private void OnDestroy() {
        if (roleSystem != null) {
            foreach (var role in roleSystem.Roles) {
                role.RemoveOwnEvent -= OnRoleRemoveOwn;
            }
        }
    }
    public void Init(RoleSystem roleSystem, Player player, BulletSystem bulletSystem, Heart heart) {
        this.roleSystem = roleSystem;
        this.player = player;
        this.bulletSystem = bulletSystem;
        this.heart = heart;
        introvert.Init(this, heart);
        HideIntrovert();
        // Init needs RoleSystem to be initialised first, since it reads roleSystem.Roles. Roles
        // that lost ownership while RoleSystem was being built are not reported here.
        foreach (var role in roleSystem.Roles) {
            role.RemoveOwnEvent += OnRoleRemoveOwn;
        }
    }

    public void HideIntrovert() {
        introvert.HideIntrovert();
        IsActive = false;
        // StopAutoFire comes after introvert.HideIntrovert because hiding resets energy, and
        // leaving max energy restarts auto fire through OnEnergyExitMax. This last call decides
        // the final state.
        GameSystem.Instance.BulletSystem.StopAutoFire();
    }

    public void ShowInOutside() {
        introvert.ShowInOutside(roleSystem.GetNewPos());
        IsActive = true;
        GameSystem.Instance.BulletSystem.StopAutoFire();
    }

    private void OnRoleRemoveOwn(Role role) {
        HideIntrovert();
    }
    /// <summary>
    /// 进家
    /// </summary>
    public void EnterHome() {
        introvert.EnterHome(CreatePosInHome());
        GameSystem.Instance.BulletSystem.StartAutoFire();
        TipsSystem.Instance.ShowTips("他好像很害羞，\n我们<size=120><color=yellow>不要靠他太近</color></size>。");
    }
    private Vector2 CreatePosInHome() {
        Vector2 pos = Vector2.zero;
        Vector2 playerPos = player.transform.position;
        Vector2 heartPos = heart.transform.position;
        int curNum = 0;
        // Tries up to 100 candidates from the heart and takes the first one that is at least
        // minDistanceToPlayerAndHeart from both the player and the heart. If none passes, the
        // hundredth candidate is returned anyway.
        while (curNum < MaxAttemptGetInHomePosNum) {
            pos = heart.CreatePos(0, 0, 360);
            curNum++;
            if (Vector2.Distance(pos, playerPos) < minDistanceToPlayerAndHeart || Vector2.Distance(pos, heartPos) < minDistanceToPlayerAndHeart)
                continue;
            break;
        }
        return pos;
    }
}
