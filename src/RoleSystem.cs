/*
 * Creates the roles at start and finds free positions outside the home. InitRoles spawns
 * MaxRoleNum roles from a template, making the first one owned at the origin and the rest unowned.
 * GetNewPos supplies spots for roles and the introvert and tries to keep them minBetweenDistance
 * from every role. Candidate spots lie in two wedges above and below the home, at 1.2 to 1.4 home
 * radii by default. Update also lets the W and S keys own or release a role.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 宿主与嘉宾生成系统
/// </summary>
public class RoleSystem : MonoBehaviour {
    private Home home;
    [SerializeField]
    private int roleNum = 3;
    private List<Role> roles;
    [SerializeField]
    private Role roleTemplate;
    [Header("Role位置相关")]
    [SerializeField]
    private float maxAngle = 30;
    [SerializeField]
    private float minDistanceFactor = 1.2f;
    [SerializeField]
    private float maxDistanceFactor = 1.4f;
    [SerializeField]
    private float minBetweenDistance = 1.5f;
    private float homeRadius;
    private const int MaxAttemptGetPosNum = 100;
    public int MaxRoleNum {
        get {
            return roleNum;
        }
    }
    public List<Role> Roles {
        get {
            return roles;
        }
    }
    /// <summary>
    /// Example: a homeRadius of 2 gives a distance between 2.4 and 2.8.
    /// </summary>
    private float DistanceFactor {
        get {
            return homeRadius * Random.Range(minDistanceFactor, maxDistanceFactor);
        }
    }
    private void OnDestroy() {
        if (GameSystem.Instance != null) {
            GameSystem.Instance.GameWinEvent -= OnGameWin;
        }
    }
    public void Init(Home home) {
        this.home = home;
        // homeRadius must be set before InitRoles runs, because positions are computed from it.
        homeRadius = home.Radius;
        InitRoles();
        GameSystem.Instance.GameWinEvent += OnGameWin;
    }
    /// <summary>
    /// 创建角色
    /// </summary>
    private void InitRoles() {
        roles = new List<Role>();
        var rolePosList = CreateRolePos(roleNum - 1);
        for (int i = 0; i < roleNum; i++) {
            Role role = GameObject.Instantiate(roleTemplate, this.transform);
            Vector3 pos;
            bool isOwn;
            // The owned role is created first so that, when later roles call Player.RemoveRole
            // through RemoveOwn, the player already holds one role and the empty-list game over is
            // not triggered.
            if (i == 0) {
                pos = Vector3.zero;
                isOwn = true;
            } else {
                pos = rolePosList[i - 1];
                isOwn = false;
            }
            role.transform.position = pos;
            role.Init(this, isOwn);
            roles.Add(role);
        }
    }
    private List<Vector2> CreateRolePos(int num) {
        List<Vector2> posArray = new List<Vector2>();
        for (int i = 0; i < num; i++) {
            Vector2 pos = Vector2.zero;
            int curNum = 0;
            while (curNum < MaxAttemptGetPosNum) {
                // The first position is accepted without checks. Later ones get up to 100 tries to
                // stay minBetweenDistance from all earlier ones, and the last try is kept if none
                // passes.
                pos = CreatePos();
                if (posArray.Count < 1)
                    break;
                curNum++;
                bool isValid = true;
                for (int j = 0; j < posArray.Count; j++) {
                    if (Vector2.Distance(pos, posArray[j]) < minBetweenDistance)
                        isValid = false;
                }
                if (isValid)
                    break;
            }
            posArray.Add(pos);
        }
        return posArray;
    }
    private Vector2 CreatePos() {
        // Integer Range(0,101) yields 0 to 100, so up is picked for 50 of the 101 values. The
        // direction is then turned up to maxAngle either way. For example, up rotated 30 degrees
        // becomes (-0.5,0.87), which is about (-1.2,2.08) at distance 2.4.
        Vector3 dir = (Random.Range(0, 101) < 50) ? Vector3.up : Vector3.down;
        dir = Quaternion.AngleAxis(Random.Range(-maxAngle, maxAngle), Vector3.forward) * dir;
        dir *= DistanceFactor;
        return dir;
    }
    /// <summary>
    /// 获得新位置，并检查一下与其他嘉宾与宿主的距离最小不能小于多少
    /// </summary>
    public Vector2 GetNewPos() {
        Vector2 spawnPos = CreatePos();
        int curNum = 0;
        while (curNum < MaxAttemptGetPosNum) {
            spawnPos = CreatePos();
            curNum++;
            bool isValid = true;
            // Checks against every role, owned or not, including a role that is itself being
            // moved.
            for (int i = 0; i < roles.Count; i++) {
                if (Vector2.Distance(spawnPos, roles[i].transform.position) < minBetweenDistance)
                    isValid = false;
            }
            if (isValid)
                break;
        }
        return spawnPos;
    }
    private void OnGameWin() {
        foreach (var role in Roles)
            role.ShowSmile();
    }
    //------------------测试代码---------------///
    private void Update() {
        AddOrRemoveRole();
    }
    private void AddOrRemoveRole() {
        if (Input.GetKeyDown(KeyCode.W)) {
            AddRole();
        } else if (Input.GetKeyDown(KeyCode.S)) {
            RemoveRole();
        }
    }
    /// <summary>
    /// Owns the first unowned role in list order. RemoveRole below releases the first owned role,
    /// which can end the game if it was the last one.
    /// </summary>
    private void AddRole() {
        foreach (var role in roles) {
            if (!role.IsOwn) {
                role.SetOwn();
                break;
            }
        }
    }
    private void RemoveRole() {
        foreach (var role in roles) {
            if (role.IsOwn) {
                role.RemoveOwn();
                break;
            }
        }
    }
}
