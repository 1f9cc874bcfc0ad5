using UnityEngine;
using DG.Tweening;

/// <summary>
/// PVP的boss: added to prefabs/guai1/boss2 at run time. Its blood bar (child bloodBar, hidden
/// until the first damage) shows how much of the boss's blood both players' scores have taken.
/// </summary>
public class MonsterPVP : MonoBehaviour {

	private BloodBar _bloodBar;

	//被炮弹击中
	public void Attacked(Vector3 position) {
		transform.DOKill(true);
		transform.DOPunchPosition(new Vector3(0.02f, 0f, 0f), 0.2f, 10);
	}

	/// <summary>
	/// percent is the blood left, 1 = full.
	/// </summary>
	public void SetBlood(float percent) {
		if (_bloodBar == null) {
			Transform bar = transform.Find("bloodBar");
			if (bar == null) {
				return;
			}
			_bloodBar = bar.GetComponent<BloodBar>();
		}
		_bloodBar.gameObject.SetActive(true);
		_bloodBar.updatePercent(percent);
	}
}
