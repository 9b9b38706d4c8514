/*
 * Holds the roles the player owns and arranges them. One role sits at the player's centre, while
 * two or more sit evenly on a ring under rotateTrans, which spins each frame. AddRole and
 * RemoveRole keep the list and the layout in step, show a tip when the list is full, and end the
 * game when it empties. Move is called by the input component and moves the rigidbody while
 * clamping it to a circle around the world origin.
 */
using System.Collections.Generic;
using UnityEngine;

public class Player : MonoBehaviour {
    private List<Role> roles;
    public List<Role> Roles {
        get {
            return roles;
        }
    }
    [SerializeField]
    private float roleToCenterDistance = 0.5f;
    /// <summary>
    /// (度/s)
    /// </summary>
    [SerializeField]
    private float rotateSpeed = 20;
    [SerializeField]
    private Transform rotateTrans;
    [SerializeField]
    private float oneRoleMaxMoveDistance = 1.8f;
    [SerializeField]
    private float maxMoveDistance = 1.5f;
    private new Rigidbody2D rigidbody;
    public void Init() {
        roles = new List<Role>();
        rigidbody = GetComponent<Rigidbody2D>();
    }

    public void AddRole(Role role) {
        if (!roles.Contains(role))
            roles.Add(role);
        SetRolesPos();
        if (Roles.Count == GameSystem.Instance.RoleSystem.MaxRoleNum) {
            // The tip is delayed by one second through Invoke, which finds ShowGetIntrovertTips by
            // its name string.
            Invoke("ShowGetIntrovertTips", 1);
        }
    }
    private void ShowGetIntrovertTips() {
        TipsSystem.Instance.ShowTips("外面好像还有人，<size=120><color=yellow>把门打开</color></size>吧。");
    }
    public void RemoveRole(Role role) {
        if (roles.Contains(role)) {
            roles.Remove(role);
            // Reparenting to the player's parent takes the role out of the spinning ring, so it no
            // longer follows the player.
            role.transform.parent = this.transform.parent;
        }
        if (roles.Count == 0) {
            GameSystem.Instance.GameOver();
        } else {
            SetRolesPos();
        }
    }
    private void SetRolesPos() {
        int roleNum = roles.Count;
        if (roleNum < 1)
            return;
        else if (roleNum == 1) {
            // A single role is parented to the player itself, not to rotateTrans, so it does not
            // orbit.
            roles[0].transform.parent = this.transform;
            roles[0].transform.localPosition = Vector3.zero;
        } else {
            var posArray = CreateAllPos(roleNum);
            for (int i = 0; i < roleNum; i++) {
                roles[i].transform.parent = rotateTrans;
                roles[i].transform.localPosition = posArray[i];
            }
        }
    }
    private void Update() {
        if (roles != null && roles.Count > 1) {
            rotateTrans.Rotate(Vector3.forward * rotateSpeed * Time.deltaTime);
            foreach (var role in roles) {
                //使得宿主与嘉宾头上不自转
                role.transform.rotation = Quaternion.identity;
            }
        }
    }
    /// <summary>
    /// 创建所有宿主或者嘉宾的位置(相对于游戏物体)
    /// </summary>
    private Vector2[] CreateAllPos(int num) {
        Vector2[] posArray = new Vector2[num];
        // Example: three roles at distance 0.5 get angles of 0, 120 and 240 degrees, which give
        // (0.5,0), (-0.25,0.43) and (-0.25,-0.43).
        float eachAngle = 360f / num;
        Vector3 firstPos = Vector3.right * roleToCenterDistance;
        for (int i = 0; i < num; i++) {
            posArray[i] = Quaternion.AngleAxis(eachAngle * i, Vector3.forward) * firstPos;
        }
        return posArray;
    }
    public void Move(Vector2 offset) {
        Vector2 nextPos = rigidbody.position + offset;
        float maxDistance = this.maxMoveDistance;
        // A lone role gets the larger limit, 1.8 instead of 1.5 by default.
        if (roles.Count == 1) {
            maxDistance = this.oneRoleMaxMoveDistance;
        }
        // The clamp uses a circle centred on the world origin, not on the start position. With
        // three roles, a step to (2,0) becomes (1.5,0).
        if (Vector2.Distance(nextPos, Vector2.zero) > maxDistance) {
            nextPos = nextPos.normalized * maxDistance;
        }
        rigidbody.MovePosition(nextPos);
    }
}
