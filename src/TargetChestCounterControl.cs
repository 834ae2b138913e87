/*
 * Shows progress toward a chest as a row of bar objects. SetChestCounter lights the first value
 * bars, clamped to the bar count, and fires the fullPrize trigger once all are lit; enabling the
 * object resets the count to zero.
 */
using UnityEngine;

public class TargetChestCounterControl : MonoBehaviour {
	[SerializeField] Transform barsParent;
	Transform[] bars;
	Animator anim;

	void Awake() {
        //  children to array
		bars = new RectTransform[barsParent.childCount];
		anim = GetComponent<Animator>();
		for (int i = 0; i < barsParent.childCount; i++) {
			bars[i] = barsParent.GetChild(i);
		}
    }

	void OnEnable () {
		SetChestCounter(0);
	}

	public void SetChestCounter (int value) {
		// Example with 5 bars: a value of 7 clamps to 5, lights all five bars and fires fullPrize,
		// while 0 leaves every bar hidden.
		value = Mathf.Clamp(value, 0, bars.Length);
        //  disable all bars
		DisableEnableBars(bars.Length, false);
        //  and enable needed
        if (value > 0) {
			DisableEnableBars (value, true);
		}
		if (value == bars.Length) anim.SetTrigger ("fullPrize");
	}

	void DisableEnableBars(int count, bool enable) {
		for (int i = 0; i < count; i++) {
			bars [i].gameObject.SetActive (enable);
		}
	}

	public void SetShootAnim(int count) {
		anim.SetTrigger (count.ToString());
	}
}
