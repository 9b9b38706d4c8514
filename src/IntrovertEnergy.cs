/*
 * Tracks the introvert's energy from 0 to 100. Each heart hit by the introvert adds a random
 * amount, and the introvert entering home, hiding or showing outside resets it to zero. Init wires
 * these events and also subscribes the introvert's max handlers, so crossing into or out of full
 * energy changes its sprite and auto fire.
 */
using UnityEngine;

public class IntrovertEnergy : MonoBehaviour {
    private Introvert introvert;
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
            // Unity's integer Random.Range excludes the upper bound, so with the defaults each hit
            // adds 10 to 29.
            return Random.Range(minAddValue, maxAddValue);
        }
    }
    public event System.Action<int> ValueChangedEvent;
    public event System.Action EnterMaxEvent;
    public event System.Action ExitMaxEvent;
    private void OnDestroy() {
        if (introvert != null) {
            introvert.EnterHomeEvent -= ResetValue;
            introvert.HideEvent -= ResetValue;
            introvert.ShowInOutsideEvent -= ResetValue;
            EnterMaxEvent -= introvert.OnEnergyEnterMax;
            ExitMaxEvent -= introvert.OnEnergyExitMax;
        }
        if (heart != null) {
            heart.IntrovertHitHeartEvent -= AddValue;
        }
    }
    public void Init(Introvert introvert, Heart heart) {
        this.introvert = introvert;
        introvert.EnterHomeEvent += ResetValue;
        introvert.HideEvent += ResetValue;
        introvert.ShowInOutsideEvent += ResetValue;
        EnterMaxEvent += introvert.OnEnergyEnterMax;
        ExitMaxEvent += introvert.OnEnergyExitMax;
        this.heart = heart;
        heart.IntrovertHitHeartEvent += AddValue;
        ResetValue();
    }
    private void ResetValue() {
        SetValue(MinValue);
    }
    private void SetValue(int value) {
        // Example: Value 85 plus 20 is clamped to 100, IsMax turns true and EnterMaxEvent fires
        // once. Further hits stay at 100 without firing it again, but ValueChangedEvent still
        // fires on every call.
        Value = Mathf.Clamp(value, MinValue, MaxValue);
        if (Value == MaxValue) {
            if (!IsMax) {
                IsMax = true;
                EnterMaxEvent?.Invoke();
            }
        } else {
            if (IsMax) {
                IsMax = false;
                ExitMaxEvent?.Invoke();
            }
        }
        ValueChangedEvent?.Invoke(Value);
    }
    private void AddValue() {
        SetValue(Value + AddedValue);
    }
}
