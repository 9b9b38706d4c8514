/*
 * Represents one character that is either owned by the player or unowned. An owned role is shown
 * larger and joins the player's ring, while an unowned one is shown smaller at a free spot
 * outside. SetOwn and RemoveOwn switch between these states and update Player's list. RemoveOwn
 * also raises RemoveOwnEvent, which IntrovertSystem uses to hide the introvert.
 */
using UnityEngine;

public class Role : MonoBehaviour {
    private RoleSystem roleSystem;
    [Header("外观相关")]
    [SerializeField]
    private Transform appearanceTrans;
    [SerializeField]
    private float ownSize = 0.6f;
    [SerializeField]
    private float notOwnSize = 0.4f;
    [SerializeField]
    private SpriteRenderer spriteRenderer;
    [SerializeField]
    private Sprite ownSprite;
    [SerializeField]
    private Sprite notownSprite;
    [SerializeField]
    private Sprite maxValueSprite;
    [SerializeField]
    private GameObject showInOutsideGo;
    public bool IsOwn { get; private set; }
    /// <summary>
    /// 移除拥有
    /// </summary>
    public event System.Action<Role> RemoveOwnEvent;
    public void Init(RoleSystem roleSystem, bool isOwn) {
        this.roleSystem = roleSystem;
        if (isOwn) {
            SetOwn();
        } else {
            RemoveOwn();
        }
    }
    public void SetOwn() {
        IsOwn = true;
        SetAppearance(ownSize, ownSprite);
        GameSystem.Instance.Player.AddRole(this);
    }
    public void RemoveOwn() {
        IsOwn = false;
        SetAppearance(notOwnSize, notownSprite);
        // Removing the player's last owned role makes Player call GameOver.
        GameSystem.Instance.Player.RemoveRole(this);
        // The position is set before the effect is spawned, so the effect appears at the role's
        // new spot.
        this.transform.position = roleSystem.GetNewPos();
        RemoveOwnEvent?.Invoke(this);
        GameObject.Instantiate(showInOutsideGo, this.transform.position, Quaternion.identity);
    }
    private void SetAppearance(float scale, Sprite sprite) {
        appearanceTrans.localScale = Vector3.one * scale;
        spriteRenderer.sprite = sprite;
    }
    public void EnterMaxValueState() {
        ShowSmile();
    }
    public void ShowSmile() {
        spriteRenderer.sprite = maxValueSprite;
    }
    public void EnterNonMaxValueState() {
        // Always returns to the owned sprite, whatever sprite was shown before.
        spriteRenderer.sprite = ownSprite;
    }
}
