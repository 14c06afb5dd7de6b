/*
 * Keeps one persistent instance that holds the configured active and passive power-ups, the list
 * of owned ones, and two slots for active power-ups. Slot choices are stored in UserPreferences by
 * power-up Id. Each read drops a stored Id that no longer names an owned active power-up.
 * ValidatePowerUp compares a power-up's IsOwned with ownedPowerUps and calls Acquire or Expire.
 * These update the list, refill empty slots through AutoAssignToSlots and raise the events the UI
 * listens to. Prices and durations are copied in from StoreManager each time its pricing updates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class PowerUpsManager: MonoBehaviour {

    public enum SlotPosition: int {
        Left = 0,
        Right = 1
    }

    const string PREF_POWER_UP_SLOT_LEFT = "power_up_slot_left_id";
    const string PREF_POWER_UP_SLOT_RIGHT = "power_up_slot_right_id";

    /// <summary>
    /// Set by the first Awake and cleared in OnDestroy only by that same instance.
    /// </summary>
    public static PowerUpsManager Instance;

    [Serializable]
    public class PowerUpEvent: UnityEvent<PowerUp> { }

    [Header("Power ups")]
    [SerializeField]
    private PowerUpActive[] activePowerUps;
    [SerializeField]
    private PowerUpPassive[] passivePowerUps;

    /// <summary>
    /// Mirrors IsOwned for the configured power-ups; ValidatePowerUp keeps it in step.
    /// </summary>
    private List<PowerUp> ownedPowerUps = new List<PowerUp>();

    [HideInInspector]
    public PowerUpEvent onAcquirePowerUp = new PowerUpEvent();
    [HideInInspector]
    public PowerUpEvent onExpirePowerUp = new PowerUpEvent();
    [HideInInspector]
    public PowerUpEvent onUpdatePowerUp = new PowerUpEvent();

    [HideInInspector]
    public UnityEvent onAcquireFirstPowerUp = new UnityEvent();
    [HideInInspector]
    public UnityEvent onExpireAllPowerUps = new UnityEvent();

    [HideInInspector]
    public UnityEvent onUpdateSlots = new UnityEvent();

    /// <summary>
    /// Each read goes to UserPreferences through GetSlotPowerUp. The setter returns early when the
    /// value already matches, so onUpdateSlots fires only on a real change; null deletes the key.
    /// </summary>
    public PowerUpActive LeftPowerUp {
        get {
            return GetSlotPowerUp(PREF_POWER_UP_SLOT_LEFT);
        } set {
            if (value == LeftPowerUp) {
                return;
            }
            if (value == null) {
                UserPreferences.DeleteString(PREF_POWER_UP_SLOT_LEFT);
            } else {
                UserPreferences.SetString(PREF_POWER_UP_SLOT_LEFT, value.Id);
            }
            onUpdateSlots.Invoke();
        }
    }

    public PowerUpActive RightPowerUp {
        get {
            return GetSlotPowerUp(PREF_POWER_UP_SLOT_RIGHT);
        } set {
            if (value == RightPowerUp) {
                return;
            }
            if (value == null) {
                UserPreferences.DeleteString(PREF_POWER_UP_SLOT_RIGHT);
            } else {
                UserPreferences.SetString(PREF_POWER_UP_SLOT_RIGHT, value.Id);
            }
            onUpdateSlots.Invoke();
        }
    }

    public PowerUpActive[] ActivePowerUps { get { return activePowerUps; } }
    public PowerUpPassive[] PassivePowerUps { get { return passivePowerUps; } }
    /// <summary>
    /// Filters on IsOwned and builds a new array on every access, as do the two Owned arrays below.
    /// </summary>
    public PowerUpPassive[] EnabledPassivePowerUps { get { return passivePowerUps.Where(x => x.IsOwned).ToArray(); } }

    /// <summary>
    /// Returns the list field itself, so changes made through it alter the manager's state.
    /// </summary>
    public List<PowerUp> OwnedPowerUps { get { return ownedPowerUps; } }
    public PowerUpActive[] OwnedActivePowerUps { get { return activePowerUps.Where(x => x.IsOwned).ToArray(); } }
    public PowerUpPassive[] OwnedPassivePowerUps { get { return passivePowerUps.Where(x => x.IsOwned).ToArray(); } }
    /// <summary>
    /// Passive power-ups come first in this array.
    /// </summary>
    public PowerUp[] AllPowerUps {
        get {
            List<PowerUp> list = new List<PowerUp>();
            list.AddRange(passivePowerUps);
            list.AddRange(activePowerUps);
            return list.ToArray();
        }
    }

    void Awake() {
        // A later duplicate destroys its own object and leaves the existing instance in place.
        if (Instance != null) {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);

        // Seeded from IsOwned without raising events; actives go before passives, which sets the
        // order AutoAssignToSlots sees.
        ownedPowerUps.AddRange(activePowerUps.Where(x => x.IsOwned).ToArray().Cast<PowerUp>());
        ownedPowerUps.AddRange(passivePowerUps.Where(x => x.IsOwned).ToArray().Cast<PowerUp>());
    }

    void Start() {
        InAppPurchaseManager.Instance.onSubscriptionUpdate += OnSubscriptionUpdate;
        // Applied once at start with the current state, then again on each change.
        OnSubscriptionUpdate(InAppPurchaseManager.Instance.IsSubscribed);

        StoreManager.Instance.onUpdatePricing.AddListener(UpdatePowerUpsPricing);
        UpdatePowerUpsPricing();
    }

    void OnSubscriptionUpdate(bool subscribed) {
        // When subscribed, an owned passive with Id remove_ads gets Expire called on it.
        var powerUp = GetPassive("remove_ads");
        if (subscribed && powerUp != null && powerUp.IsOwned) {
            powerUp.Expire();
        }
    }

    void UpdatePowerUpsPricing() {
        var store = StoreManager.Instance.PricingData;
        if (store == null) {
            return;
        }
        foreach (var powerUp in AllPowerUps) {
            // Matched on FullId against the store item key; a power-up with no entry gets null and
            // keeps its values.
            var price = store.powerUpPrices.FirstOrDefault(x => x.item.key == powerUp.FullId);
            UpdatePowerUpPrice(powerUp, price);
        }
    }
    void UpdatePowerUpPrice(PowerUp powerUp, StorePowerUpPriceData price) {
        if (powerUp == null || price == null) {
            return;
        }
        powerUp.price = price.price;
        // Store durations are in milliseconds. Example: 90000 becomes 90 s for an active power-up,
        // while for a passive one 1500 becomes 1.5 and is truncated to 1.
        float duration = price.duration / 1000f;
        var activePowerUp = powerUp as PowerUpActive;
        var passivePowerUp = powerUp as PowerUpPassive;
        if (activePowerUp != null) {
            activePowerUp.activeDuration = duration;
        } else if (passivePowerUp != null) {
            passivePowerUp.purchaseSeconds = (int)duration;
        }
    }

    public bool IsOnSlot(PowerUp powerUp) {
        return powerUp == LeftPowerUp || powerUp == RightPowerUp;
    }
    public bool OwnsPowerUp(string fullId) {
        return ownedPowerUps.Exists(x => x.FullId == fullId);
    }

    void AutoAssignToSlots() {
        // Candidates are owned active power-ups in neither slot, in ownedPowerUps order. Left is
        // filled first, then right with the next candidate. Example: owned actives A, B, C with A
        // on the left and right empty put B on the right. Each assignment raises onUpdateSlots.
        var others = ownedPowerUps.Where(x => x.Type == PowerUpType.Active && x != LeftPowerUp && x != RightPowerUp).ToList();
        if (others.Count == 0) {
            return;
        }
        if (LeftPowerUp == null) {
            LeftPowerUp = others[0] as PowerUpActive;
            others.RemoveAt(0);
        }
        if (RightPowerUp == null && others.Count != 0) {
            RightPowerUp = others[0] as PowerUpActive;
        }
    }

    public void ExpireAllPowerUps() {
        // The loop ends only if each Expire call leads to that power-up leaving ownedPowerUps, as
        // happens when Expire below is reached through ValidatePowerUp.
        while (ownedPowerUps.Count > 0) {
            ownedPowerUps[0].Expire();
        }
    }

    PowerUpActive GetSlotPowerUp(string playerPrefsKey) {
        // An Id that is unknown or belongs to a power-up no longer owned is deleted from
        // preferences and read as an empty slot.
        string powerUpId = UserPreferences.GetString(playerPrefsKey, null);
        if (string.IsNullOrEmpty(powerUpId)) {
            return null;
        }
        var powerUp = GetActive(powerUpId);
        if (powerUp == null || !powerUp.IsOwned) {
            UserPreferences.DeleteString(playerPrefsKey);
            return null;
        }
        return powerUp;
    }

    public PowerUpActive GetPowerUpAt(SlotPosition position) {
        if (position == SlotPosition.Left) {
            return LeftPowerUp;
        } else if (position == SlotPosition.Right) {
            return RightPowerUp;
        }
        return null;
    }
    /// <summary>
    /// Positions other than Left and Right are ignored.
    /// </summary>
    public void SetPowerUpAt(SlotPosition position, PowerUpActive powerUp) {
        if (position == SlotPosition.Left) {
            LeftPowerUp = powerUp;
        }
        if (position == SlotPosition.Right) {
            RightPowerUp = powerUp;
        }
    }

    // Acquire and Expire

    public void ValidatePowerUp(PowerUp powerUp, bool triggerUpdateIfNeeded = false) {
        // Adds a newly owned power-up or removes one no longer owned. When asked and nothing
        // changed, it reports an update for an owned one. A power-up that is neither owned nor
        // listed is left alone.
        if (powerUp.IsOwned && !ownedPowerUps.Contains(powerUp)) {
            Acquire(powerUp);
        } else if (!powerUp.IsOwned && ownedPowerUps.Contains(powerUp)) {
            Expire(powerUp);
        } else if (triggerUpdateIfNeeded && ownedPowerUps.Contains(powerUp)) {
            DidUpdatePowerUp(powerUp);
        }
    }

    void DidUpdatePowerUp(PowerUp powerUp) {
        AutoAssignToSlots();
        if (onUpdatePowerUp != null) {
            onUpdatePowerUp.Invoke(powerUp);
        }
    }

    void Acquire(PowerUp powerUp) {
        ownedPowerUps.Add(powerUp);
        AutoAssignToSlots();
        if (onAcquirePowerUp != null) {
            onAcquirePowerUp.Invoke(powerUp);
        }
        // Fires when the list goes from empty to one entry.
        if (ownedPowerUps.Count == 1 && onAcquireFirstPowerUp != null) {
            onAcquireFirstPowerUp.Invoke();
        }

        if (powerUp.FullId == "passive_remove_ads") {
            AdsManager.Instance.HideBanner();
        }
    }
    void Expire(PowerUp powerUp) {
        // Slots are cleared before AutoAssignToSlots runs, so a freed slot can be refilled from
        // the remaining owned actives in the same call.
        ownedPowerUps.Remove(powerUp);
        if (RightPowerUp == powerUp) {
            RightPowerUp = null;
        }
        if (LeftPowerUp == powerUp) {
            LeftPowerUp = null;
        }
        AutoAssignToSlots();
        if (onExpirePowerUp != null) {
            onExpirePowerUp.Invoke(powerUp);
        }
        // Fires after the per-item event when the last owned power-up is removed.
        if (ownedPowerUps.Count == 0 && onExpireAllPowerUps != null) {
            onExpireAllPowerUps.Invoke();
        }
    }

    /// <summary>
    /// Searches actives before passives and returns null for an empty or unmatched FullId.
    /// </summary>
    public PowerUp GetPowerUp(string fullId) {
        if (string.IsNullOrEmpty(fullId)) {
            return null;
        }
        var active = activePowerUps.FirstOrDefault(x => x.FullId == fullId);
        if (active != null) {
            return active;
        }
        var passive = passivePowerUps.FirstOrDefault(x => x.FullId == fullId);
        if (passive != null) {
            return passive;
        }
        return null;
    }
    /// <summary>
    /// Slot lookups go through Id, not FullId.
    /// </summary>
    public PowerUpActive GetActive(string id) {
        if (string.IsNullOrEmpty(id)) {
            return null;
        }
        return ActivePowerUps.FirstOrDefault(x => x.Id == id);
    }
    public PowerUpPassive GetPassive(string id) {
        if (string.IsNullOrEmpty(id)) {
            return null;
        }
        return PassivePowerUps.FirstOrDefault(x => x.Id == id);
    }

	void OnDestroy() {
		if (StoreManager.Instance != null) {
			StoreManager.Instance.onUpdatePricing.RemoveListener(UpdatePowerUpsPricing);
		}
		if (InAppPurchaseManager.Instance != null) {
			InAppPurchaseManager.Instance.onSubscriptionUpdate -= OnSubscriptionUpdate;
		}
		// A destroyed duplicate must not clear the live instance.
		if (Instance == this) {
			Instance = null;
		}
	}

}
