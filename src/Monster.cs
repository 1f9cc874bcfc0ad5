using UnityEngine;
using DG.Tweening;

/// <summary>
/// 关卡怪物: added to the monster model (prefabs/guai1/<model>) at run time. Its health is the
/// config's score (score_limit); everything the player scores while it stands hurts it, start
/// being what it had already taken when the game resumed. EliminateToAttack runs after each step:
/// the blood bar follows, and at zero the monster adds its boxNum to the monster count, drops its
/// chest (count opens), is removed and the next one is created.
/// </summary>
public class Monster : MonoBehaviour {

	private Logic.MonsterConfig _config;
	private int _scoreAtStart;
	private BloodBar _bloodBar;
	private bool _dead;

	public void InitMonster(Logic.MonsterConfig config, int start) {
		_config = config;
		_scoreAtStart = Logic.Instance._totalScore - start;
		Transform bar = transform.Find("bloodBar");
		if (bar != null) {
			_bloodBar = bar.GetComponent<BloodBar>();
		}
		PlayMonsterAnimation(MonsterAnimation.MA_STAND, true);
	}

	public bool CheckBoss() {
		return _config.isBoss;
	}

	private int GetDamage() {
		return Logic.Instance._totalScore - _scoreAtStart;
	}

	public void EliminateToAttack() {
		if (_dead) {
			return;
		}
		int damage = GetDamage();
		if (_bloodBar != null) {
			_bloodBar.updatePercent(Mathf.Clamp01(1f - (float)damage / _config.score));
		}
		if (damage >= _config.score) {
			Die();
		}
	}

	/// <summary>
	/// Clips "stand" and "aida" (hit) on the model's Animation.
	/// </summary>
	public void PlayMonsterAnimation(MonsterAnimation anim, bool loop) {
		Animation animation = GetComponent<Animation>();
		if (animation != null) {
			animation.Play(anim == MonsterAnimation.MA_AIDA ? "aida" : "stand");
		}
	}

	//被炮弹击中
	public void Attacked(Vector3 position) {
		if (_dead) {
			return;
		}
		PlayMonsterAnimation(MonsterAnimation.MA_AIDA, false);
		Animation animation = GetComponent<Animation>();
		if (animation != null) {
			animation.PlayQueued("stand");
		}
	}

	private void Die() {
		_dead = true;
		Logic logic = Logic.Instance;
		Debug.Log("monster " + _config.id + " killed, drops " + _config.count);
		Logic.MonsterConfig config = _config;
		Vector3 position = transform.localPosition;
		logic.RemoveMonster();
		gameObject.SetActive(false);
		Destroy(gameObject);
		logic.CreateMonster();
		// The chest drops once the step that killed the monster has been reported, so it is the
		// only chest check running.
		DOTween.Sequence().SetDelay(0f).OnComplete(() => {
			logic.AddMonsterBoxNum(config.boxNum, position);
			logic.CreateMonsterBox(config.boxModel, config.count);
		});
	}
}
