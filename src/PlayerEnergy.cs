/*
 * Tracks the player's energy from 0 to 100, adding a random 10 to 29 by default each time the
 * player hits the heart. Reaching max also switches every currently owned role to its max sprite,
 * and leaving max switches them back. ResetValue is public so that other code can zero the energy.
 */
using UnityEngine;

public class PlayerEnergy : MonoBehaviour {
    private Player player;
    private Heart heart;
    public const int MinValue = 0;
    public const int MaxValue = 100;
    public int Value { get; private set; }
    /// <summary>
    /// 是否满能量
    /// </summary>
    public bool IsMax { get; private set; }
    [SerializeField]
    private int minAddValue = 10;
    [SerializeField]
    private int maxAddValue = 30;
    /// <summary>
    /// 每次扣除或者增加的数值
    /// </summary>
    private int AddedValue {
        get {
            return Random.Range(minAddValue, maxAddValue);
        }
    }
    public event System.Action<int> ValueChangedEvent;
    public event System.Action EnterMaxEvent;
    public event System.Action ExitMaxEvent;
    private void OnDestroy() {
        if (heart != null) {
            heart.PlayerHitHeartEvent -= AddValue;
        }
    }
    public void Init(Player player, Heart heart) {
        this.player = player;
        this.heart = heart;
        heart.PlayerHitHeartEvent += AddValue;
        // Player.Init must have run already, since crossing max reads player.Roles.
        ResetValue();
    }
    public void ResetValue() {
        SetValue(MinValue);
    }
    private void SetValue(int value) {
        Value = Mathf.Clamp(value, MinValue, MaxValue);
        if (Value == MaxValue) {
            if (!IsMax) {
                IsMax = true;
                EnterMaxEvent?.Invoke();
                // Only roles owned at this moment change. A role added while energy is at max
                // keeps its ordinary own sprite.
                foreach (var role in player.Roles) {
                    role.EnterMaxValueState();
                }
            }
        } else {
            if (IsMax) {
                IsMax = false;
                ExitMaxEvent?.Invoke();
                foreach (var role in player.Roles) {
                    role.EnterNonMaxValueState();
                }
            }
        }
        ValueChangedEvent?.Invoke(Value);
    }
    private void AddValue() {
        SetValue(Value + AddedValue);
    }
}
