using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using LuaInterface;
using LuaFramework;

/// <summary>
/// 三消界面: the TripleUI panel over the board. Its parts are children found by name (Text on
/// the labels); a missing child is created on first use, so a blank panel works:
/// score, stamina, staminaRate, gold, monsterNum (stage); pvpSelf, pvpEnemy, pvpBoss (PVP);
/// gameType, combo, staminaTip, missile, blackBG, guideMask, pvpStart, pvpResult (shown when
/// needed). Stamina and gold are read from the Lua player table (wrap.registry).
/// </summary>
public class TripleGameUI : MonoBehaviour {

	private static readonly string[] _stageParts = { "score", "stamina", "staminaRate", "gold", "monsterNum" };
	private static readonly string[] _pvpParts = { "pvpSelf", "pvpEnemy", "pvpBoss" };
	private static readonly string[] _popParts = { "gameType", "combo", "staminaTip", "missile", "blackBG", "guideMask", "pvpStart", "pvpResult" };

	private int _monsterNum;
	private bool _missileLaunched;
	private string _selfName = string.Empty;
	private string _enemyName = string.Empty;
	private int _selfScore;
	private int _enemyScore;
	private int _pvpBlood;
	private int _pvpExpiry;

	void Update() {
		if (Logic.Instance != null && Logic.Instance.GameType == GameType.GT_STAGE) {
			SetText("score", Logic.Instance._totalScore.ToString());
		}
	}

	//初始状态: 提示都隐藏
	public void AdjustUI() {
		foreach (string part in _popParts) {
			GetPart(part).SetActive(false);
		}
		RefreshStamina();
		RefreshGold();
		SetMonsterNum(_monsterNum);
	}

	public void InitDataOnRestart() {
		ResetMissileEffect();
		GetPart("combo").SetActive(false);
		GetPart("staminaTip").SetActive(false);
		RefreshStamina();
		RefreshGold();
	}

	public void ShowTripleGameUI(bool show, bool isStage) {
		foreach (string part in _stageParts) {
			GetPart(part).SetActive(show && isStage);
		}
		foreach (string part in _pvpParts) {
			GetPart(part).SetActive(show && !isStage);
		}
	}

	public void ShowGameType(GameType type) {
		SetText("gameType", type == GameType.GT_PVP ? "PVP" : "STAGE");
		GetPart("gameType").SetActive(true);
	}

	public void SetMonsterNum(int num) {
		_monsterNum = num;
		SetText("monsterNum", num.ToString());
	}

	public void AddMonsterNum() {
		SetMonsterNum(_monsterNum + 1);
	}

	public void RefreshStamina() {
		LuaTable player = GetPlayer();
		if (player != null) {
			SetText("stamina", Convert.ToInt32(player["stamina"]).ToString());
		}
		string content = Logic.Instance != null ? Logic.Instance.GetStaminaContent() : null;
		SetText("staminaRate", content ?? string.Empty);
	}

	public void RefreshGold() {
		LuaTable player = GetPlayer();
		if (player != null) {
			SetText("gold", Convert.ToInt32(player["gold"]).ToString());
		}
	}

	//金币和体力一起刷新
	public void RefreshCashKing() {
		RefreshGold();
		RefreshStamina();
	}

	/// <summary>
	/// combo is the number of cascades after the first clear; none shows nothing.
	/// </summary>
	public void CheckComboTips(int combo) {
		if (combo > 0) {
			Pop("combo", "Combo x" + combo, 1f);
		}
	}

	public void PopTipsStaminaOver() {
		Pop("staminaTip", "Not enough stamina", 2f);
	}

	public void RefreshGuideMask(bool show) {
		GetPart("guideMask").SetActive(show);
	}

	public void ShowBlackBG(bool show) {
		GetPart("blackBG").SetActive(show);
	}

	public void ShowMissileChargeEffect() {
		SetText("missile", "missile ready");
		GetPart("missile").SetActive(true);
	}

	/// <summary>
	/// Launches the charged missile once; BoomBullet ends the step through Logic.MissileEnd, which
	/// resets the charge.
	/// </summary>
	public void ShowMissileLaunchEffect() {
		if (_missileLaunched) {
			return;
		}
		_missileLaunched = true;
		SetText("missile", "missile launched");
		GetPart("missile").SetActive(true);
		BoomBullet.GetInstance().AddBoom();
	}

	public void ResetMissileEffect() {
		_missileLaunched = false;
		GetPart("missile").SetActive(false);
	}

	public void AddPVPUser(int uid, string name, string icon, int score, bool isSelf, LuaTable msg) {
		if (isSelf) {
			_selfName = name;
		}
		else {
			_enemyName = name;
		}
		SetPVPMonsterScore(isSelf, score);
	}

	public void AddPVPMonster(int maxScore, int expiry) {
		_pvpBlood = maxScore;
		_pvpExpiry = expiry;
		SetPVPMonsterScore(true, _selfScore);
	}

	/// <summary>
	/// Each side's score is the damage it has done to the shared boss; the boss's bar shows the
	/// blood both have left it.
	/// </summary>
	public void SetPVPMonsterScore(bool isSelf, int score) {
		if (isSelf) {
			_selfScore = score;
			SetText("pvpSelf", _selfName + " " + score);
		}
		else {
			_enemyScore = score;
			SetText("pvpEnemy", _enemyName + " " + score);
		}
		if (_pvpBlood <= 0) {
			return;
		}
		float left = Mathf.Clamp01(1f - (float)(_selfScore + _enemyScore) / _pvpBlood);
		SetText("pvpBoss", Mathf.RoundToInt(left * 100) + "% " + _pvpExpiry);
		GameObject boss = Logic.Instance.GetMonsterPVP();
		if (boss != null && boss.GetComponent<MonsterPVP>() != null) {
			boss.GetComponent<MonsterPVP>().SetBlood(left);
		}
	}

	public void PlayPVPStartEffect() {
		Pop("pvpStart", "PVP START", 1.5f);
	}

	//PVP结束: 棋盘不再接受输入
	public void PlayPVPEndEffect(bool isWin, int count) {
		string result = isWin ? "WIN x" + count : "LOSE";
		SetText("pvpResult", result);
		GetPart("pvpResult").SetActive(true);
		Logic.Instance._pvpEnd = true;
		Debug.Log("PVP end: " + result);
	}

	private void Pop(string part, string text, float time) {
		GameObject obj = GetPart(part);
		SetText(part, text);
		obj.SetActive(true);
		DOTween.Kill(obj.transform);
		DOTween.Sequence().SetDelay(time).SetTarget(obj.transform).OnComplete(() => {
			obj.SetActive(false);
		});
	}

	private LuaTable GetPlayer() {
		LuaManager luaMgr = AppFacade.Instance.GetManager<LuaManager>("LuaManager");
		object[] registry = luaMgr != null ? luaMgr.CallFunction("require", "wrap.registry") : null;
		return registry != null ? (registry[0] as LuaTable)["player"] as LuaTable : null;
	}

	private void SetText(string part, string text) {
		GameObject obj = GetPart(part);
		Text label = obj.GetComponent<Text>();
		if (label == null) {
			label = obj.AddComponent<Text>();
		}
		label.text = text;
	}

	private GameObject GetPart(string name) {
		Transform child = transform.Find(name);
		if (child != null) {
			return child.gameObject;
		}
		GameObject obj = new GameObject(name);
		obj.transform.SetParent(transform);
		return obj;
	}
}
