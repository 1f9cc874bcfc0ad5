using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// One cell of the triple-game board, added to a block prefab at run time. Its cell follows
/// blockID (x * 10 + y, Logic.CalculateBlockID), and its moves are DOTween tweens on the
/// transform in the board's local space (Logic.CalculatePositonWithPos).
/// </summary>
public class Block : MonoBehaviour {

	private int _blockID;
	private GameObject _meshModel;
	private GameObject _selectedEffect;
	private GameObject _newbieEffect;
	private GameObject _specialEffect;
	private Tween _action;
	private bool _eliminating;
	private List<Vector2> _colorPosList = new List<Vector2>();
	private List<float> _colorDelayList = new List<float>();

	/// <summary>
	/// Setting the id moves the block's cell to (id / 10, id % 10) and renames the object
	/// Block_<id>, the name the input code parses. Rows above the board (new blocks waiting to
	/// drop) decode to a neighbouring column, but the id arithmetic stays the same.
	/// </summary>
	public int blockID {
		get {
			return _blockID;
		}
		set {
			_blockID = value;
			pos = new Vector2(value / 10, value % 10);
			gameObject.name = "Block_" + value;
		}
	}

	public Vector2 pos { get; private set; }

	public BlockType blockType { get; set; }

	public SpecialBlockType specialType { get; set; }

	/// <summary>
	/// Hits left on flowers and rainbows; saved with the board as the two lowest digits.
	/// </summary>
	public int Health { get; set; }

	/// <summary>
	/// The visible model: the child "model" of the prefab, or a new empty child when the prefab
	/// has none.
	/// </summary>
	public GameObject MeshModel {
		get {
			if (_meshModel == null) {
				_meshModel = GetChild("model");
			}
			return _meshModel;
		}
	}

	//交换到当前格子
	public void Move(Vector2 from) {
		transform.localPosition = Logic.Instance.CalculatePositonWithPos(from);
		StartAction(transform.DOLocalMove(Logic.Instance.CalculatePositonWithPos(pos), Logic.Instance.SwapTime));
	}

	//移到目标格子再回来
	public void MoveAndBack(Vector2 target) {
		Sequence seq = DOTween.Sequence();
		seq.Append(transform.DOLocalMove(Logic.Instance.CalculatePositonWithPos(target), Logic.Instance.SwapTime));
		seq.Append(transform.DOLocalMove(Logic.Instance.CalculatePositonWithPos(pos), Logic.Instance.SwapTime));
		StartAction(seq);
	}

	/// <summary>
	/// Falls to the current cell. The fall takes sqrt(rows / DropAcceleration) seconds after the
	/// stagger delay, the time StartDrop waits for.
	/// </summary>
	public void Drop(int rows, float delay) {
		float time = Mathf.Sqrt((float)rows / Logic.Instance.DropAcceleration);
		StartAction(transform.DOLocalMove(Logic.Instance.CalculatePositonWithPos(pos), time).SetDelay(delay));
	}

	//重置棋盘时移到新格子
	public void UpsetPos(Vector2 targetPos, float time) {
		StartAction(transform.DOLocalMove(Logic.Instance.CalculatePositonWithPos(targetPos), time));
	}

	/// <summary>
	/// The block is hit after delay, shrinks, and leaves the board once both its own clear and
	/// the line sweep (crossDelay) are over; a colour block also waits for its beams. It then
	/// frees its cell and is destroyed. Returns that time. With hasEffect the block jumps as it
	/// goes (stamina multiplier above 1).
	/// </summary>
	public float StartEliminate(float delay, EliminateType type, float crossDelay, bool hasEffect) {
		if (_eliminating) {
			return 0;
		}
		float time = type == EliminateType.ET_CROSS ? Logic.Instance.EliminateTimeCross : Logic.Instance.EliminateTime;
		float gone = Mathf.Max(delay, crossDelay);
		for (int i = 0; i < _colorPosList.Count; i++) {
			FireColorBeam(_colorPosList[i], _colorDelayList[i]);
			gone = Mathf.Max(gone, _colorDelayList[i] + time);
		}
		_colorPosList.Clear();
		_colorDelayList.Clear();
		gone += time;

		Sequence seq = DOTween.Sequence();
		seq.AppendInterval(delay);
		seq.AppendCallback(() => {
			PlayBlockAnimation(BlockAnimation.BA_DEAD);
			FireBullet();
		});
		if (hasEffect) {
			seq.Append(transform.DOLocalJump(Logic.Instance.CalculatePositonWithPos(pos), Logic.Instance.BlockWidth, 1, time));
			seq.Insert(delay, transform.DOScale(Vector3.zero, time));
		}
		else {
			seq.Append(transform.DOScale(Vector3.zero, time));
		}
		seq.AppendInterval(gone - delay - time);
		seq.AppendCallback(() => {
			if (Logic.Instance.GetBlockWithPos(pos) == this) {
				Logic.Instance.SetData(this, 0);
			}
			DestroySelf();
		});
		StartAction(seq);
		_eliminating = true;
		return gone;
	}

	public bool IsDoingAction() {
		return _action != null;
	}

	/// <summary>
	/// Plays the clip named after the animation (BA_LANDING → "landing") on the block's
	/// Animation, when the prefab has one.
	/// </summary>
	public void PlayBlockAnimation(BlockAnimation anim, bool loop = false) {
		Animation animation = GetComponent<Animation>();
		if (animation != null) {
			animation.Play(anim.ToString().Substring(3).ToLower());
		}
	}

	public void PlaySelectedEffect() {
		if (_selectedEffect == null) {
			_selectedEffect = GetChild("selected");
		}
		_selectedEffect.SetActive(true);
	}

	public void StopSelectedEffect() {
		if (_selectedEffect != null) {
			_selectedEffect.SetActive(false);
		}
	}

	//新手引导提示
	public void PlayNewbieEffect() {
		if (_newbieEffect == null) {
			_newbieEffect = GetChild("newbie");
		}
		_newbieEffect.SetActive(true);
	}

	public void StopNewbieEffect() {
		if (_newbieEffect != null) {
			_newbieEffect.SetActive(false);
		}
	}

	/// <summary>
	/// Shows the mark of a special kind (child "special_<type>") after delay; SBT_NORMAL hides
	/// it. playEffect pops the mark in.
	/// </summary>
	public void SetSpecialBlockEffect(SpecialBlockType type, float delay, bool playEffect) {
		if (type == SpecialBlockType.SBT_NORMAL) {
			if (_specialEffect != null) {
				_specialEffect.SetActive(false);
			}
			return;
		}
		if (_specialEffect == null) {
			_specialEffect = GetChild("special");
		}
		GameObject effect = _specialEffect;
		effect.name = "special_" + type;
		effect.SetActive(delay <= 0 && !playEffect);
		if (effect.activeSelf) {
			return;
		}
		DOTween.Sequence().SetDelay(delay).SetTarget(effect.transform).OnComplete(() => {
			if (effect == null) {
				return;
			}
			effect.SetActive(true);
			if (playEffect) {
				effect.transform.localScale = Vector3.zero;
				effect.transform.DOScale(Vector3.one, Logic.Instance.EliminateTime);
			}
		});
	}

	/// <summary>
	/// A target of this colour block's beam, fired delay seconds after the block starts clearing.
	/// </summary>
	public void AddColorEliminatePosList(Vector2 pos, float delay = 0) {
		_colorPosList.Add(pos);
		_colorDelayList.Add(delay);
	}

	public void DestroySelf() {
		transform.DOKill();
		_action = null;
		Destroy(gameObject);
	}

	/// <summary>
	/// A newer move replaces the running one, which is completed first so the block is where it
	/// should be.
	/// </summary>
	private void StartAction(Tween tween) {
		if (_eliminating) {
			tween.Kill();
			return;
		}
		if (_action != null) {
			Tween old = _action;
			_action = null;
			old.Kill(true);
		}
		_action = tween;
		tween.OnComplete(() => {
			if (_action == tween) {
				_action = null;
			}
		});
	}

	//飞向目标的光束
	private void FireColorBeam(Vector2 target, float delay) {
		Transform board = transform.parent;
		Vector3 from = transform.localPosition;
		DOTween.Sequence().SetDelay(delay).OnComplete(() => {
			GameObject beam = new GameObject("colorBeam");
			beam.transform.SetParent(board);
			beam.transform.localPosition = from;
			beam.transform.DOLocalMove(Logic.Instance.CalculatePositonWithPos(target), Logic.Instance.EliminateTime).OnComplete(() => {
				Destroy(beam);
			});
		});
	}

	//消除时向怪物发射炮弹
	private void FireBullet() {
		Logic logic = Logic.Instance;
		GameObject target = null;
		if (logic.GameType == GameType.GT_STAGE && logic.GetMonster() != null) {
			target = logic.GetMonster().gameObject;
		}
		else if (logic.GameType == GameType.GT_PVP && logic.GetMonsterPVP() != null) {
			target = logic.GetMonsterPVP();
		}
		if (target == null) {
			return;
		}
		GameObject shell = new GameObject("shell");
		shell.AddComponent<EliminateBullet>().Init(transform.localPosition, Quaternion.Euler(0, 0, 0), Vector3.one, transform.parent, target.transform.position, 0);
		// EliminateBullet flies at 1.5 units a second and leaves the shell behind.
		float flight = Vector3.Distance(shell.transform.position, target.transform.position) / 1.5f + 0.5f;
		DOTween.Sequence().SetDelay(flight).OnComplete(() => {
			Destroy(shell);
		});
	}

	private GameObject GetChild(string name) {
		Transform child = transform.Find(name);
		if (child != null) {
			return child.gameObject;
		}
		GameObject obj = new GameObject(name);
		obj.transform.SetParent(transform);
		obj.transform.localPosition = Vector3.zero;
		return obj;
	}
}
