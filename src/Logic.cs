/*
 * Runs a 9-row by 8-column match-three board as a Unity component, together with the monster,
 * chest, stamina, score and PVP state around it. Awake wires Lua messages from CallLuaUtil to
 * handler methods, and Start reads the Lua player and config tables, then starts a stage or PVP
 * TripleGame; that TripleGame holds the live board, which GetBlockWithPos reads and SetData
 * writes. InputFrame turns a press and a drag into one swap on the current TripleGame.
 * EliminateEnd or Drop's final callback then closes the step: it reports to Lua, attacks with the
 * monster, spends stamina and checks for a board with no moves. The matching and chain code builds
 * EliminateList and SpecialBlockList objects and times each removal with tween delays, while cells
 * placed in a queue go off in a later pass. Chests wait by index in _boxQueue and _boxes and are
 * opened one at a time: each is moved to the centre, its opening is requested from Lua, and it is
 * removed when no openings remain.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using LuaInterface;
using LuaFramework;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using ixteria;

/// <summary>
/// One instance per scene is expected. Awake stores itself in _instance, and the nested
/// EliminateList.Add reads that field, so no list can be filled before Awake has run.
/// </summary>
public class Logic : MonoBehaviour {

    private bool _printLog = true;

    /// <summary>
    /// Board height. y runs from 1 at the bottom row up to 9, and the matrix is indexed [y-1, x-1].
    /// </summary>
    private const int _rowMax = 9;
    /// <summary>
    /// Board width. x runs from 1 to 8, so with 9 rows there are 72 cells, which is the length
    /// RecoverBoard(List) requires.
    /// </summary>
    private const int _columnMax = 8;

    /// <summary>
    /// The three help constants drive CheckHelpStep and CheckHelpStatus. A step scoring 2500 or
    /// less counts toward the limit of 10, a higher step resets the count, and GetHelpPercent hands
    /// out the 50.
    /// </summary>
    private const int _helpMax = 10;
    private const int _helpScore = 2500;
    private const int _helpPercent = 50;

    private const int _colorBlockCreateRate = 0;

    /// <summary>
    /// Blocks keyed by CalculateBlockID. SetData keeps this in step with the matrix below whenever
    /// a block is placed, moved or emptied.
    /// </summary>
    private Dictionary<int, Block> _blocksSheet = new Dictionary<int, Block>();
    /// <summary>
    /// Cell types read by the matching, dropping and dead-board code. Reads that may fall off the
    /// board go through GetTypeInMatrixWithPos, which returns BT_BLOCK_INVALID instead of indexing.
    /// </summary>
    private BlockType[,] _blockTypeMatrix = new BlockType[_rowMax, _columnMax];
    /// <summary>
    /// Encoded cells in row order from the bottom row. value / 10000 gives the block type and value
    /// % 10000 / 100 the special type, so 20300 yields type 2 and special 3.
    /// </summary>
    private List<int> _recoverBoard = new List<int>();
    private Dictionary<int, int> _propsInQueue = new Dictionary<int, int>();

    /// <summary>
    /// Grid spacing in local units. CalculatePositonWithPos scales cell (3, 7) to (0.3999, 0.9331,
    /// 0).
    /// </summary>
    private float _blockWidth = 0.1333f;
    private string _blockNameFMT = "Block_";
    private string _boxNameFMT = "xiang-";
    private string _flowerNameFMT = "Flower-";

    /// <summary>
    /// Drag length in screen pixels that InputFrame needs before a press becomes a swap. It is not
    /// needed when the press landed on a neighbour of the selected block.
    /// </summary>
    private float _moveDistanceValue = 20;
    /// <summary>
    /// Swap animation time. A rejected swap unlocks input after twice this (0.4 s), once both
    /// blocks have moved there and back.
    /// </summary>
    private float _swapTime = 0.2f;
    /// <summary>
    /// StartDrop estimates a column's fall as sqrt(rows / 64) seconds, so two rows take about 0.177
    /// s.
    /// </summary>
    private float _dropAcceleration = 64;
    /// <summary>
    /// Stagger between successive blocks of one column, so they land one after another instead of
    /// together.
    /// </summary>
    private float _dropInterval = 0.01f;
    private float _upsetTime = 1f;
    private float _eliminateTime = .2f;
    /// <summary>
    /// Bomb hits start 0.8 times this (0.4 s) after the bomb's own delay. The all-board sweep also
    /// returns this per ring.
    /// </summary>
    private float _eliminateTimeBoom = .5f;
    /// <summary>
    /// Per-cell step of a line blast: the n-th cell out from the source starts n × 0.13 s later.
    /// </summary>
    private float _eliminateTimeCross = .13f;
    /// <summary>
    /// General pause, added after the longest removal before the drop. It is also the unit for
    /// colour-chain delays: 20 of them (2 s) pass before queued cross blocks go off.
    /// </summary>
    private float _crossInterval = 0.1f;

    //=========================================================================
    // 进度  
    //=========================================================================
    private int _maxIndexInQueue;

    //=========================================================================
    // 怪物  
    //=========================================================================
    private List<int> _monsterSeeds = new List<int>();
    /// <summary>
    /// Monster IDs chosen by CreateMonster and not yet reported. RequestBornMonster sends them and
    /// clears the list.
    /// </summary>
    private List<int> _bornMID = new List<int>();
    /// <summary>
    /// Monster configs keyed by id, loaded by LoadConfig from the Lua GetMonsterConfig table.
    /// </summary>
    private Dictionary<int, MonsterConfig> _monsterConfig = new Dictionary<int, MonsterConfig>();
    private int _loadSeedsType;
    private UnityEngine.GameObject _pvpMonster;
    /// <summary>
    /// The stage monster. It is kept between games and reactivated by CreateMonster instead of
    /// being rebuilt, until RemoveMonster clears it.
    /// </summary>
    private Monster _monster;
    /// <summary>
    /// Read from player info on each restart. While it is true, CreateMonster uses the first_boss
    /// window and probability instead of the config's.
    /// </summary>
    private bool _firstBoss = false;
    private int _firstBossProb;
    private int _firstBossMin;
    private int _firstBossMax;
    /// <summary>
    /// Start value passed to the next monster's InitMonster. It is then reset to 0, so it applies
    /// to one monster only.
    /// </summary>
    private int _monsterStart;
    /// <summary>
    /// Chosen monster config ID. 0 means none is chosen yet, which makes CreateMonster roll a new
    /// one.
    /// </summary>
    private int _monsterID;
    /// <summary>
    /// Base ID for the current region and island. GetMonsterConfigID adds 1 or 2 to it to pick a
    /// monster type.
    /// </summary>
    private int _preMonsterID;
    /// <summary>
    /// Sum of stamina rates spent on moves against monsters that are not bosses. CreateMonster
    /// compares it with the refresh window.
    /// </summary>
    private int _staminaUsed;
    /// <summary>
    /// True from RequestBornMonster until ResponseBornMonster arrives.
    /// </summary>
    private bool _isRequestBoxList;

    //=========================================================================
    // 宝箱 
    //=========================================================================
    private List<int> _boxQueue = new List<int>();
    /// <summary>
    /// Box id mapped to its score, from GetBoxConfig. refreshNextBoxScore reads the first entry.
    /// </summary>
    private Dictionary<int, int> _boxConfig = new Dictionary<int, int>();
    /// <summary>
    /// Chests by index. MonsterBox.count holds how many openings are left.
    /// </summary>
    private Dictionary<int, MonsterBox> _boxes = new Dictionary<int, MonsterBox>();
    private List<MonsterBox> _boxList = new List<MonsterBox>();
    /// <summary>
    /// Event markers on screen, filled from the front of _boxEventQueue by AddBoxEventList.
    /// </summary>
    private List<BoxEvent> _boxEventList = new List<BoxEvent>();
    /// <summary>
    /// Event groups waiting to be shown. AddBoxEventList consumes them from the front.
    /// </summary>
    private List<BoxEventList> _boxEventQueue = new List<BoxEventList>();
    private List<int> _monsterBoxQueue = new List<int>();

    //=========================================================================
    // 新手引导 
    //=========================================================================
    private int _newbieIndex = 0;
    private Dictionary<int, NewbieConfig> _newbieConfig = new Dictionary<int, NewbieConfig>();
    /// <summary>
    /// Created once in InitialData. Most of the input, scoring and step code asks it whether a
    /// tutorial is running.
    /// </summary>
    private NewbieGuide _newbieGuide;

    //=========================================================================
    // 棋盘交互UI
    //=========================================================================
    private List<GameObject> _movetipsList = new List<GameObject>();

    //=========================================================================
    // 当前游戏数据
    //=========================================================================
    private TripleGame _curGame;
    /// <summary>
    /// Each mode keeps its own TripleGame, so returning to stage mode reuses the board
    /// StartStageGame first started. _curGame points at whichever one is active.
    /// </summary>
    private TripleGame _normalGame;
    private TripleGame _PVPGame;

    //=========================================================================
    // 交互
    //=========================================================================
    private int _selectedBoxID;
    private int _curBlockIndex;
    /// <summary>
    /// Set when a swap is handed to TripleGame. It is cleared when the step finishes, by
    /// EliminateEnd, Drop's last callback or the revert tween, and InputFrame ignores all input
    /// while it is set.
    /// </summary>
    private bool _forbiddenInput;
    public bool _pvpEnd;
    /// <summary>
    /// Lock set from Lua through ForbidTripleGame. It works independently of _forbiddenInput.
    /// </summary>
    private bool _luaNotifyInput = false;
    /// <summary>
    /// Set when a press lands orthogonally next to the selected block. The next drag frame then
    /// swaps without reaching _moveDistanceValue, so tapping the neighbour swaps toward it.
    /// </summary>
    private bool _clickOther;
    /// <summary>
    /// Screen position of the press that selected the current block. Drag direction is measured
    /// from this point.
    /// </summary>
    private Vector2 _clickDownPos;
    /// <summary>
    /// Set when a press misses or hits something that is not a board block, so the following drag
    /// frames do nothing.
    /// </summary>
    private bool _clickInvalid;
    /// <summary>
    /// The block waiting for a direction. OperateBlock clears it after each swap.
    /// </summary>
    private Block _selectedBlock;
    private bool _rainbowShow;
    private bool _hasRainbowInBoard = false;
    private UnityEngine.Transform _rainbowBg;
    private UnityEngine.Transform _rainbowEffect;

    //=========================================================================
    // 消除
    //=========================================================================
    public EliminateQueue _eliminateQueue = new EliminateQueue();
    /// <summary>
    /// Missiles earned this step. While it is non-zero, EliminateEnd only starts the launch effect
    /// and waits for MissileEnd.
    /// </summary>
    private int _missileCount;
    /// <summary>
    /// Number of removal passes in the current chain. Each pass scores with GetComboRatio of the
    /// value before it is incremented.
    /// </summary>
    private int _combo;
    private int _baseScore = 100;
    private int _baseGold = 100;
    /// <summary>
    /// Score gathered during one move. It is sent with RequestGameStep and reset when the step
    /// ends.
    /// </summary>
    private int _scorePerStep;
    private int _goldPerStep;
    public int _totalScore = 0;
    private int _totalScorePVP = 0;
    /// <summary>
    /// Cap on _scorePerStep applied by AddEliminateScore, taken from config game_score_max.
    /// </summary>
    private int _scoreMaxStep;
    /// <summary>
    /// Copy of the player's Lua stamina. ChangeStamina and InputFrame re-read it from _playerInfo.
    /// </summary>
    private int _curStamina;

    private float _totemRatio = 1f;
    private int _flowerScore = 50;

    private float _rainbowRatio = 2f;
    private float _rainbowTime = 20f;

    private float _rainbowBegin = 1.0f;

    /// <summary>
    /// Health given to flower and rainbow blocks when CreateInitialBlocks builds a board.
    /// </summary>
    private int _flowerHealth = 1;
    private int _rainbowHealth = 1;

    //=========================================================================
    // 宝箱 
    //=========================================================================
    private int _boxIndex = 1;
    /// <summary>
    /// Reset to 1 together with _boxIndex when the last queued chest is removed.
    /// </summary>
    private int _openBoxIndex = 1;
    private int _curBoxIndex;
    /// <summary>
    /// Score shown for the next chest, set from _boxConfig by refreshNextBoxScore.
    /// </summary>
    public int nextBoxScore = 1;

    //=========================================================================
    // 体力 
    //=========================================================================
    private Stamina _stamina = new Stamina();

    //=========================================================================
    // 道具 
    //=========================================================================
    private int _resetPropsInQueueType;

    private List<PVPUser> _pvpUserList = new List<PVPUser>();

    //=========================================================================
    // 游戏UI
    //=========================================================================
    private Camera _myCamera;
    /// <summary>
    /// The Lua player table from wrap.registry. It is read live, so values Lua changes (stamina,
    /// saved board, chests) appear on the next read.
    /// </summary>
    private LuaTable _playerInfo;
    private LuaManager _luaMgr;
    /// <summary>
    /// Target of the delayed move-tip show. DOTween.Kill on it cancels a pending ShowMoveTips.
    /// </summary>
    public Transform _effectLayer;
    public Transform _effectLayerTop;
    private TripleGameUI _ui;
    private Transform _uiEffectLayer;
    private Transform _scoreBar;
    private GameObject _tripleGameBackground;    
    private Transform _tripleGameBackgroundParent;
    private GameObject _tripleGame;
    private TripleGameUI _tripleGameUIScript;
    private Transform _tripleGameBg;
    private bool _waitForGame;
    private Plot _plotIntance;
    private bool _enableToTouchScreen = false;  //if all boxes, cash king are effed, touch on screen is enabled.
    private GameObject _curBoxToRemove; //由于某原因不会被删除的Box会被存储于此
    private bool _boxIsMovingToCenter = false; // 范围内容是否停止移动的bool值
    public GameObject blackBg;  //背景黑幕
    private bool _blackBgShow;  //黑幕是否处于显示中
    private bool bIsOpeningBox = false; //返回宝箱的协议请求状态

    public AudioSource _audioSource;

    /// <summary>
    /// Singleton accessor, assigned only in Awake.
    /// </summary>
    public static Logic Instance {
        get {
            return _instance;
        }
    }

    private static Logic _instance = null;

    //--------------------------------------------------------------
    // for debug
    //--------------------------------------------------------------
    Text testScoreText = null;
    private static Dictionary<string, int> ix;
    Text testScoreTextPreStep = null;

    /// <summary>
    /// Registers the Lua-to-C# handlers, asks Lua for the monster state and finds the triple UI.
    /// The handlers read _ui when they fire, not when they are registered, so they rely on the
    /// lookup at the end of Awake having succeeded by then.
    /// </summary>
    private void Awake() {

        _instance = this;

        // The board camera is the parent's Camera component. Block picking and the point
        // conversions all go through it.
        _myCamera = ((Camera)transform.parent.GetComponent ("Camera"));

        //----------------------------------------------
        // 注册游戏消息回调，当前游戏结束时响应lua物体的回调
        //---------------------------------------------- 
        CallLuaUtil.GetInstance().ResponseOpenBox = (LuaTable arg) => {
            ResponseOpenBox(arg);
        };

        // Lets Lua lock board input separately from the swap lock, through SetForbidTripleGame.
        CallLuaUtil.GetInstance().ForbidTripleGame = (LuaTable arg) => {
            SetForbidTripleGame(arg);
        };

        CallLuaUtil.GetInstance().TripleGameShake = (LuaTable arg) => {
            Shake();
        };

        CallLuaUtil.GetInstance().ResponseGameSeeds = (LuaTable arg) => {
            ResponseGameSeeds(arg);
        };

        CallLuaUtil.GetInstance().ResponseQueryMonster = (LuaTable arg) => {
            ResponseQueryMonster(arg);
        };

        CallLuaUtil.GetInstance().ResponseBornMonster = (LuaTable arg) => {
            ResponseBornMonster(arg);
        };


        // These tutorial handlers use _newbieGuide, which is created by InitialData in Start, so
        // they must not fire before Start has run.
        CallLuaUtil.GetInstance().RefreshNewbieStatus = (LuaTable arg) => {
            _newbieGuide.CheckGuide();
        };

        CallLuaUtil.GetInstance().PlayGuide = (LuaTable arg) => {
            if(_newbieGuide.CheckGuide()){
                _newbieGuide.PlayGuide();
            }
        };
        CallLuaUtil.GetInstance().ShowMask = (LuaTable arg) => {
            _ui.ShowBlackBG(true);
        };

        // Changes only the mode flag. The board used is decided when StartGame next runs.
        CallLuaUtil.GetInstance().SetGameType = (LuaTable arg) => {
            SetGameType(Convert.ToInt32(arg["type"]));
        };

        // The boolean tells AddPVPUsers whether this is the local player, whose score seeds
        // _totalScorePVP.
        CallLuaUtil.GetInstance().AddSelfUserPVP = (LuaTable arg) => {
            AddPVPUsers(arg["data"] as LuaTable, true);
        };

        CallLuaUtil.GetInstance().AddEnemyUserPVP = (LuaTable arg) => {
            AddPVPUsers(arg["data"] as LuaTable, false);
        };

        CallLuaUtil.GetInstance().AddMonsterPVP = (LuaTable arg) => {
            AddPVPMonster(arg["data"] as LuaTable);
        };

        // Lua reports the other side's PVP score here.
        CallLuaUtil.GetInstance().ResponsePVPStep = (LuaTable arg) => {
            _ui.SetPVPMonsterScore(false, Convert.ToInt32(arg["score"]));
        };

        CallLuaUtil.GetInstance().PVPend = (LuaTable arg) => {
            if(Convert.ToBoolean(arg["isWin"])){
                _ui.PlayPVPEndEffect(true, Convert.ToInt32(arg["count"]));
            }
            else{
                _ui.PlayPVPEndEffect(false, 0);
            }
        };

        // The reply comes through ResponseQueryMonster. It supplies the seeds, stamina used and
        // monster ID that CreateMonster needs.
        CallLuaUtil.GetInstance().RequestQueryMonster();

        _ui = GameObject.Find("Canvas/TripleUI/TripleUI(Clone)").GetComponent<TripleGameUI>();
	}

    /// <summary>
    /// The order matters. InitialData loads the player info and config that StartGame reads, and
    /// refreshNextBoxScore needs the box config that LoadConfig fills.
    /// </summary>
    private void Start() {
        _uiEffectLayer = _ui.transform.FindChild("Effect");
        _effectLayerTop = GameObject.FindGameObjectWithTag("UICamera").transform;
        // isTripleGameVisible and HideGame act on this tagged object.
        _tripleGame = GameObject.FindGameObjectWithTag("tripGame");

        _tripleGameBackgroundParent = _tripleGame.transform.FindChild("Background");
        _ui.AdjustUI();
        InitialData();
        StartGame (_gameType);

        refreshNextBoxScore ();
        
        _plotIntance = Plot.Instance;
        _plotIntance.Init();

        // Optional debug text fields that show the total score and the last step's score.
        var textScoreGameObj = GameObject.Find ("Canvas/TripleUI/TripleUI(Clone)/testscore");
        testScoreTextPreStep = GameObject.Find ("Canvas/TripleUI/TripleUI(Clone)/testscorePreStep").GetComponent<Text> ();
        if (null != textScoreGameObj){
            testScoreText = textScoreGameObj.GetComponent<Text>();
        }
    }

    /// <summary>
    /// Takes the first pair that _boxConfig enumerates and stops. With no config, nextBoxScore
    /// keeps its current value.
    /// </summary>
    public void refreshNextBoxScore(){
        foreach (var box in _boxConfig)
        {
            nextBoxScore = box.Value;
            break;
        }
    }

    //将三消游戏的坐标转换成UI的坐标
    public Vector3 TripleGamePointToUIPoint(Vector3 position){
        // Projects a board world point to the screen with the board camera. It then replaces z
        // with the UI root's anchored z, so the canvas camera's unproject lands on the canvas
        // plane at that depth.
        Canvas uiRoot = GameObject.FindGameObjectWithTag ("UIRoot").GetComponent<Canvas> ();
        Camera uiCam = GameObject.FindGameObjectWithTag ("UIRoot").GetComponent<Canvas> ().worldCamera;

        var screenPoint = _myCamera.WorldToScreenPoint (position);  
        screenPoint.z = uiRoot.GetComponent<RectTransform> ().anchoredPosition3D.z;  
        var worldPosition = uiCam.ScreenToWorldPoint (screenPoint); 
        return worldPosition;
    }

    //将UI的坐标转换为3d游戏的坐标
    public Vector3 UIPointToTripleGamePoint(Vector3 position){
        // Reverse mapping. The UI camera's screen z becomes the depth for the board camera's
        // ScreenToWorldPoint.
        Camera uiCam = GameObject.FindGameObjectWithTag ("UIRoot").GetComponent<Canvas> ().worldCamera; 
        var screenPoint = uiCam.WorldToScreenPoint (position);
        return _myCamera.ScreenToWorldPoint(screenPoint);
    }

    public Vector3 UIPointToTripleGamePointTop(Vector3 position){

        // Maps through viewport coordinates instead, using the board camera found by scene path
        // and the UI camera found by tag. The viewport z carries over as the depth.
        Camera gameCam = GameObject.Find ("HomeSpace/TripleGame(Clone)").GetComponent<Camera> ();  
        Camera uiCam = GameObject.FindGameObjectWithTag ("UICamera").GetComponent<Camera> ();
        return gameCam.ViewportToWorldPoint (uiCam.WorldToViewportPoint (position));
    }

    //查询三消是否正在显示
    public bool isTripleGameVisible(){
        // Checks activeSelf, so an active object under an inactive parent still counts as visible.
        if (!_tripleGame){
            return false;
        }
        
        if (_tripleGame.gameObject.activeSelf == false){
            return false;
        }
        
        return true;
    }

    public TripleGameUI getUI(){
        return _ui;        
    }

    public float BlockWidth {
        get {
            return _blockWidth;
        }
    }
    public float SwapTime {
        get {
            return _swapTime;
        }
    }
    public float DropAcceleration {
        get {
            return _dropAcceleration;
        }
    }
    public float UpsetTime {
        get {
            return _upsetTime;
        }
    }
    public float EliminateTime {
        get {
            return _eliminateTime;
        }
    }
    public bool ForbiddenInput {
        get {
            return _forbiddenInput;
        }
    }
    public bool LuaNotifyInput {
        get {
            return _luaNotifyInput;
        }
    }
    public bool enableToTouch {
        get {
            return _enableToTouchScreen;
        }
    }

    public float EliminateTimeCross {
        get {
            return _eliminateTimeCross;
        }
    }

    public GameType GameType {
        get {
            return _gameType;
        }
    }

    /// <summary>
    /// Mode read by InputFrame, OperateBlock, AddScore and EliminateEnd, and set from Lua through
    /// SetGameType.
    /// </summary>
    private GameType _gameType = GameType.GT_STAGE;
    /// <summary>
    /// Exclusive upper bound for the colour of blocks spawned in StartDrop. The setter clamps the
    /// value into 4..BT_BLOCK_INVALID, so setting 2 stores 4.
    /// </summary>
    public int TypeRange{
        get{
            return _typeRange;
        }
        set{
            if(value < 4){
                Debug.Log("typeRange value is dangerous, should not be less than 4");
                value = 4;
            }
            else if(value > (int)BlockType.BT_BLOCK_INVALID){
                Debug.Log("typeRange value is dangerous, should not be more than BlockType.BT_BLOCK_INVALID");
                value = (int)BlockType.BT_BLOCK_INVALID;
            }

            _typeRange = value;
        }
    }
    /// <summary>
    /// With 7, new blocks draw from BT_BLOCK_RED up to, but not including, type value 7, because
    /// the integer Random.Range excludes its maximum.
    /// </summary>
    private int _typeRange = 7;

    public float RainbowBegin {
        get {
            return _rainbowBegin;
        }
    }

    public float RainbowTime {
        get {
            return _rainbowTime;
        }
    }

    public int RowMax {
        get {
            return _rowMax;
        }
    }
    public int ColumnMax {
        get {
            return _columnMax;
        }
    }

    /// <summary>
    /// Rolls a fresh type matrix with no ready lines, then replaces every existing block object
    /// with one built from it, bottom row first. Flower and rainbow blocks get their configured
    /// health.
    /// </summary>
    private void CreateInitialBlocks() {
        CreateBlockMatrix ();
        foreach (KeyValuePair<int, Block> kvp in _blocksSheet){
            Destroy( kvp.Value.gameObject);
        }

        _blocksSheet.Clear ();
        for (int y = 1; y <= _rowMax; y++) {
            for (int x = 1; x <= _columnMax; x++) {
                BlockType blockType = GetTypeInMatrixWithPos (x, y);
                Block block = CreateBlock (new Vector2 (x, y), blockType);
                SetBlockSheet (block.blockID, block);

                if (blockType == BlockType.BT_BLOCK_FLOWER) {
                    block.Health = _flowerHealth;
                }
                else if(blockType == BlockType.BT_BLOCK_RAINBOW){
                    block.Health = _rainbowHealth;
                }
            }
        }

        PrintBlockTypeMatrix("新棋盘");
    }

    /// <summary>
    /// Fills the matrix bottom row first, left to right. When a draw completes a line of three with
    /// the two cells to its left or below, it is redrawn excluding the types of its left and lower
    /// neighbours, so no line can end there. A result with no legal move is thrown away and the
    /// whole matrix is rolled again until one has a move.
    /// </summary>
    private void CreateBlockMatrix() {
        for (int y = 1; y <= _rowMax; y++) {
            for (int x = 1; x <= _columnMax; x++) {
                _curBlockIndex++;
                // Passing BT_BLOCK_INVALID for both sides excludes nothing, since the draw never
                // yields that value.
                BlockType blockType = BlockTypeRandom (BlockType.BT_BLOCK_INVALID, BlockType.BT_BLOCK_INVALID);
                SetBlockTypeMatrix (new Vector2 (x, y), blockType);
                if (!CheckCreateRule (x, y)) {
                    BlockType newType = BlockTypeRandom (GetTypeInMatrixWithPos (x - 1, y), GetTypeInMatrixWithPos (x, y - 1));
                    SetBlockTypeMatrix (new Vector2 (x, y), newType);
                }
            }
        }

        if (IsDeadMatrix ()) {
            CreateBlockMatrix ();
        }
    }

    /// <summary>
    /// Destroys every block object, empties the sheet and sets every matrix cell back to the enum's
    /// default value.
    /// </summary>
    private void CleanBlockMatrix() {

        foreach(KeyValuePair<int, Block> block in _blocksSheet){
            Destroy(block.Value.gameObject);
        }
      
        _blocksSheet.Clear();

        Array.Clear(_blockTypeMatrix, 0, _blockTypeMatrix.Length);
    }
    
    /// <summary>
    /// Rebuilds the board from _recoverBoard. The entry index is (y-1) × 8 + (x-1), so index 9 is
    /// cell (2, 2). Blocks are left inactive so a reveal effect can show them, and a rainbow
    /// anywhere sets _hasRainbowInBoard.
    /// </summary>
    private void RecoverBoard() {
        int index = 0;

        for (int y = 1; y <= _rowMax; y++) {
            for (int x = 1; x <= _columnMax; x++) {
                // The last two digits are not read, so 30512 gives type 3 and special 5.
                BlockType blockType =  (BlockType)(_recoverBoard[index] / 10000);
                SpecialBlockType speType = (SpecialBlockType)(_recoverBoard[index] % 10000 / 100) ;

                SetBlockTypeMatrix (new Vector2 (x, y), blockType);
                Block block = CreateBlock (new Vector2 (x, y), blockType, speType);
                SetBlockSheet (block.blockID, block);
                block.gameObject.SetActive (false);
                index++;
                
                if(blockType == BlockType.BT_BLOCK_RAINBOW){
                    _hasRainbowInBoard = true;
                }
            }
        }

        PrintBlockTypeMatrix ("恢复棋盘");
    }


    /// <summary>
    /// Public version for a supplied layout. It returns untouched if fewer than 72 values are given
    /// and ignores any past 72; otherwise it clears the old board first and leaves the new blocks
    /// active.
    /// </summary>
    public void RecoverBoard(List<int> board){
        if(board.Count < _rowMax * _columnMax){
            return;
        }

        CleanBlockMatrix();

        int index = 0;

        for (int y = 1; y <= _rowMax; y++) {
            for (int x = 1; x <= _columnMax; x++) {
                BlockType blockType =  (BlockType)(board[index] / 10000);
                SpecialBlockType speType = (SpecialBlockType)(board[index] % 10000 / 100) ;
                
                SetBlockTypeMatrix (new Vector2 (x, y), blockType);
                Block block = CreateBlock (new Vector2 (x, y), blockType, speType);
                SetBlockSheet (block.blockID, block);
                index++;
            }
        }
        
        PrintBlockTypeMatrix ("设置新手引导棋盘");
    }

    /// <summary>
    /// Draws from BT_BLOCK_RED up to, excluding, BT_BLOCK_INVALID, and redraws by recursion while
    /// the result equals either excluded type. For example, with red on the left and blue below,
    /// only the other colours can come out.
    /// </summary>
    private BlockType BlockTypeRandom(BlockType leftType, BlockType belowType) {
        BlockType blockType = (BlockType)(UnityEngine.Random.Range ((int)BlockType.BT_BLOCK_RED, (int)BlockType.BT_BLOCK_INVALID));
        if (leftType == blockType || belowType == blockType) {
            blockType = BlockTypeRandom (leftType, belowType);
        }
        return blockType;
    }

    /// <summary>
    /// Returns false when (x, y) completes a run of three with the two cells to its left or the two
    /// below. Off-board cells read as BT_BLOCK_INVALID, which no drawn type equals, so cells near
    /// the left or bottom edge pass.
    /// </summary>
    private bool CheckCreateRule(int x, int y) {
        if (GetTypeInMatrixWithPos (x, y) == GetTypeInMatrixWithPos (x - 1, y) &&
            GetTypeInMatrixWithPos (x, y) == GetTypeInMatrixWithPos (x - 2, y)) {
            return false;
        } else if (GetTypeInMatrixWithPos (x, y) == GetTypeInMatrixWithPos (x, y - 1) &&
            GetTypeInMatrixWithPos (x, y) == GetTypeInMatrixWithPos (x, y - 2)) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Builds the object, attaches Block, and sets its ID from the position before its type and
    /// special effect. With a positive delay the mesh stays hidden and the normal animation starts
    /// when the delay ends. That tween targets the block's transform, so killing tweens on it
    /// cancels the reveal.
    /// </summary>
    private Block CreateBlock(Vector2 pos, BlockType blockType, SpecialBlockType specialType = SpecialBlockType.SBT_NORMAL, float delayTimeToShow = 0) {
        GameObject blockPrefab = CreateBlockPrefab (blockType, pos);
        var block = blockPrefab.AddComponent<Block>();
        
        int blockID = CalculateBlockID (pos);
        block.blockID = blockID;
        block.blockType = blockType;
        block.specialType = specialType;
        block.SetSpecialBlockEffect (specialType, 0f, false);

        if(delayTimeToShow > 0){
            block.MeshModel.SetActive(false);
            DOTween.Sequence().SetDelay(delayTimeToShow).SetTarget(block.transform).OnComplete(() => {
                block.MeshModel.SetActive(true);
                block.PlayBlockAnimation(BlockAnimation.BA_NORMAL);
            });
        }
        else{
            block.PlayBlockAnimation(BlockAnimation.BA_NORMAL);
        }
        
        return block;
    }

    /// <summary>
    /// Maps a type to its prefab: both cross types share one prefab, and any unlisted type gets the
    /// black block. The object is parented to Logic, placed by CalculatePositonWithPos, turned to
    /// the camera's rotation and scaled to 0.66.
    /// </summary>
    private GameObject CreateBlockPrefab(BlockType blockType, Vector2 pos) {
        GameObject blockObject;
        string prefabPath = string.Empty;
        switch (blockType) {
        case BlockType.BT_BLOCK_BLUE:
            prefabPath = "prefabs/triple_game/BlockBlue";
            break;
        case BlockType.BT_BLOCK_GREEN:
            prefabPath = "prefabs/triple_game/BlockGreen";
            break;
        case BlockType.BT_BLOCK_LIGHTBLUE:
            prefabPath = "prefabs/triple_game/BlockLightBlue";
            break;
        case BlockType.BT_BLOCK_PURPLE:
            prefabPath = "prefabs/triple_game/BlockPurple";
            break;
        case BlockType.BT_BLOCK_RED:
            prefabPath = "prefabs/triple_game/BlockRed";
            break;
        case BlockType.BT_BLOCK_YELLOW:
            prefabPath = "prefabs/triple_game/BlockYellow";
            break;
        case BlockType.BT_BLOCK_CROSS_H:
            prefabPath = "prefabs/triple_game/BlockCross";
            break;
        case BlockType.BT_BLOCK_CROSS_V:
            prefabPath = "prefabs/triple_game/BlockCross";
            break;
        case BlockType.BT_BLOCK_COLOR:
            prefabPath = "prefabs/triple_game/BlockRainbow";
            break;
        case BlockType.BT_BLOCK_BOOM:
            prefabPath = "prefabs/triple_game/BlockBoom";
            break;
        case BlockType.BT_BLOCK_FLOWER:
            prefabPath = "prefabs/triple_game/flower";
            break;
        case BlockType.BT_BLOCK_RAINBOW:
            prefabPath = "prefabs/triple_game/rainbow";
            break;
        default:
            prefabPath = "prefabs/triple_game/BlockBlack";
            break;
        }

        blockObject = Instantiate (Resources.Load (prefabPath)) as GameObject;
        blockObject.transform.SetParent (transform);
        blockObject.transform.localPosition = CalculatePositonWithPos (pos);
        blockObject.transform.rotation = _myCamera.transform.rotation;
        blockObject.transform.localScale = new Vector3(0.66f,0.66f,0.66f);

        return blockObject;
    }

    /// <summary>
    /// Replaces the hint frames. It first kills any pending delayed show on _effectLayer so an
    /// older hint cannot appear late, destroys the old frames, then creates a hidden frame under
    /// each listed block that exists. Frames show at once when delay is 0, otherwise after the
    /// delay.
    /// </summary>
    public void SetMoveTips(List<Vector2> posList, float delay) {
        DOTween.Kill (_effectLayer);
        if (_movetipsList.Count > 0) {
            RemoveMoveTips ();
        }

        for (int i = 0; i < posList.Count; i++) {
            var block = GetBlockWithPos (posList [i]);
            if (block == null) {
                continue;
            }
            var obj = Instantiate (Resources.Load ("effects/kuang/kuang-prefab")) as GameObject;
            // Parented to the block, so the frame moves with the block and is destroyed with it.
            obj.transform.parent = block.transform;
            obj.transform.localScale = new Vector3 (0.25f, 0.25f, 0.25f);
            obj.transform.localPosition = new Vector3 (0f, 0.083f, 0.1f);
            obj.transform.localEulerAngles = new Vector3 (0f, 0f, 0f);
            obj.SetActive (false);
            _movetipsList.Add (obj);
        }

        if (delay == 0) {
            ShowMoveTips ();
        }
        else {
            DOTween.Sequence ().SetDelay (delay).SetTarget (_effectLayer).OnComplete (() => {
                ShowMoveTips ();
            });
        }

    }

    /// <summary>
    /// Frames destroyed along with their block compare equal to null and are skipped.
    /// </summary>
    private void ShowMoveTips() {
        foreach (var tip in _movetipsList) {            
            if(tip == null){
                continue;
            }
            tip.SetActive (true);
        }
    }

    /// <summary>
    /// Destroys and forgets every frame. Eliminate runs this first in every pass, and SetMoveTips
    /// runs it before building new hints.
    /// </summary>
    private void RemoveMoveTips() {
        foreach (var tip in _movetipsList) {
            if(tip == null){
                continue;
            }
            tip.SetActive (false);
            Destroy (tip);
        }
        _movetipsList.Clear ();
    }

    /// <summary>
    /// Starts an endless loop on Logic's transform: every 8 s the block and its neighbour in dir
    /// each pulse to 1.2 scale and back, three times at 0.3 s per pulse. Killing the transform's
    /// tweens first keeps only one loop alive, but it also stops anything else targeted there, such
    /// as Shake's punch. The loop kills itself once the block is gone.
    /// </summary>
    private void MoveTips(Block block, string dir) {
        DOTween.Kill (transform);
        Sequence round = DOTween.Sequence ();
        round.SetLoops (-1);
        round.SetTarget (transform);
        round.AppendInterval (8f);
        round.AppendCallback (() => {
            if(block == null){
                DOTween.Kill(transform);
                return;
            }

            Sequence bounce = DOTween.Sequence ();
            bounce.SetTarget (block.transform);
            bounce.Append (block.transform.DOScale (new Vector3 (1.2f, 1.2f, 1f), _swapTime));
            bounce.Append (block.transform.DOScale (new Vector3 (1, 1, 1), _crossInterval));
            bounce.SetLoops (3);

            var otherBlock = GetBlockWithPos (GetNeighborPos (block.pos, dir));
            if (otherBlock != null) {
                Sequence bounceOther = DOTween.Sequence ();
                bounceOther.SetTarget (otherBlock.transform);
                bounceOther.Append (otherBlock.transform.DOScale (new Vector3 (1.2f, 1.2f, 1f), _swapTime));
                bounceOther.Append (otherBlock.transform.DOScale (new Vector3 (1, 1, 1), _crossInterval));
                bounceOther.SetLoops (3);
            }
        });
    }

    /// <summary>
    /// Runs only when every cell holds an idle block, and shuffles a board that has no legal move.
    /// Otherwise it tries the found move by swapping the two blocks' IDs, reads the run that forms
    /// at block.pos, then restores the IDs. That run plus the block becomes the hint shown after 8
    /// s outside the tutorial. Last, it rescans all 72 cells and clears any line already present.
    /// </summary>
    private void CheckDeadMatrix() {
        if (!IsAllBlocksStopAction ()) {
            return;
        }
        
        Vector2 outCanMovePos;
        string outDir = string.Empty;
        
        if (IsDeadMatrix (out outCanMovePos, out outDir)) {
            UpsetBlocksPos ();
        }
        else {
            List<Vector2> list = new List<Vector2> ();
            Block block = GetBlockWithPos (outCanMovePos);
            Block neighbor = GetBlockWithPos (GetNeighborPos (outCanMovePos, outDir));
            //交换前查看宏观消除情况，存储宏观可行的交换位置
            int blockID = block.blockID;
            int neighborID = neighbor.blockID;
            SetData (block, neighborID);
            SetData (neighbor, blockID);
            FindEliminateList (block.pos, ref list);
            SetData (block, blockID);
            SetData (neighbor, neighborID);

            // Two or more partners mean a real line of three, so only then is the moving block
            // added to the hint.
            if (list.Count > 1) {
                list.Add (block.pos);
            }

            if (!_newbieGuide.CheckGuideStatus ()) {
                SetMoveTips (list, 8f);
            }
            
            EliminateList eliminateList = new EliminateList ();
            SpecialBlockList specialList = new SpecialBlockList ();
            
            EliminateList initialList = new EliminateList ();
            foreach (var item in GetAllBlocksPos()) {
                initialList.Add (item);
            }
            
            // GetEliminateList returns 0 here, so the clear is scheduled with no wait.
            float delayTime = GetEliminateList (initialList, ref eliminateList, ref specialList);
            if (eliminateList.Count () != 0) {
                DOTween.Sequence ().SetDelay (delayTime).OnComplete (() => {
                    Eliminate (eliminateList, specialList);
                });
            }
        }
    }

    /// <summary>
    /// Discards the found move and reports only whether none exists.
    /// </summary>
    private bool IsDeadMatrix() {
        Vector2 outCanMovePos;
        string outDir = string.Empty;
        
        if (IsDeadMatrix (out outCanMovePos, out outDir)) {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Scans bottom row first and stops at the first cell with a legal move, returning that cell
    /// and its direction. When no move is found it logs the board.
    /// </summary>
    private bool IsDeadMatrix(out Vector2 canMovePos, out string dir) {
        
        dir = string.Empty;
        canMovePos = Vector2.zero;
        
        for (int y = 1; y <= _rowMax; y++) {
            for (int x = 1; x <= _columnMax; x++) {
                var movePos = new Vector2 (x, y);
                if (IsPosCanMove (movePos, out dir)) {
                    canMovePos = movePos;
                    return false;
                }
            }
        }
        
        PrintBlockTypeMatrix ("死图");
        return true;
    }

    /// <summary>
    /// Tests whether moving the block at pos one cell would complete a line of three. Directions
    /// are tried in the order right, left, below, above, and the first match sets dir. Types
    /// ordered after BT_BLOCK_COLOR never move, and a colour block only needs an on-board
    /// neighbour.
    /// </summary>
    private bool IsPosCanMove(Vector2 pos, out string dir) {
        dir = string.Empty;
        int x = (int)pos.x;
        int y = (int)pos.y;
        
        var tmpBlockType = GetTypeInMatrixWithPos (pos);

        if (tmpBlockType > BlockType.BT_BLOCK_COLOR) {
            return false;
        }        
        
        
        //右侧
        if (GetTypeInMatrixWithPos (x + 1, y - 1) == tmpBlockType && GetTypeInMatrixWithPos (x + 1, y + 1) == tmpBlockType || 
            GetTypeInMatrixWithPos (x + 2, y) == tmpBlockType && GetTypeInMatrixWithPos (x + 3, y) == tmpBlockType || 
            GetTypeInMatrixWithPos (x + 1, y - 1) == tmpBlockType && GetTypeInMatrixWithPos (x + 1, y - 2) == tmpBlockType ||
            GetTypeInMatrixWithPos (x + 1, y + 1) == tmpBlockType && GetTypeInMatrixWithPos (x + 1, y + 2) == tmpBlockType || 
            (IsPosInMatrix(x + 1, y) && tmpBlockType == BlockType.BT_BLOCK_COLOR)) {
            // Example: a red at (3, 4) with reds at (4, 3) and (4, 5) matches the first pattern,
            // since moving right puts it between them. The other patterns cover a row continuing
            // at (5, 4) and (6, 4), or two cells below or above the target cell.
            dir = "right";
        }
        //左侧
        else if (GetTypeInMatrixWithPos (x - 1, y - 1) == tmpBlockType && GetTypeInMatrixWithPos (x - 1, y + 1) == tmpBlockType ||
                 GetTypeInMatrixWithPos (x - 2, y) == tmpBlockType && GetTypeInMatrixWithPos (x - 3, y) == tmpBlockType ||
                 GetTypeInMatrixWithPos (x - 1, y - 1) == tmpBlockType && GetTypeInMatrixWithPos (x - 1, y - 2) == tmpBlockType ||
                 GetTypeInMatrixWithPos (x - 1, y + 1) == tmpBlockType && GetTypeInMatrixWithPos (x - 1, y + 2) == tmpBlockType ||
                 (IsPosInMatrix(x - 1, y) && tmpBlockType == BlockType.BT_BLOCK_COLOR)) {
            dir = "left";
        }
        //下侧
        else if (GetTypeInMatrixWithPos (x + 1, y - 1) == tmpBlockType && GetTypeInMatrixWithPos (x - 1, y - 1) == tmpBlockType ||
                 GetTypeInMatrixWithPos (x, y - 2) == tmpBlockType && GetTypeInMatrixWithPos (x, y - 3) == tmpBlockType ||
                 GetTypeInMatrixWithPos (x - 1, y - 1) == tmpBlockType && GetTypeInMatrixWithPos (x - 2, y - 1) == tmpBlockType ||
                 GetTypeInMatrixWithPos (x + 1, y - 1) == tmpBlockType && GetTypeInMatrixWithPos (x + 2, y - 1) == tmpBlockType ||
                 (IsPosInMatrix(x, y - 1) && tmpBlockType == BlockType.BT_BLOCK_COLOR)) {
            // Moving down targets (x, y-1). The block would sit between (x-1, y-1) and (x+1, y-1),
            // extend (x, y-2) and (x, y-3), or extend a row to either side.
            dir = "below";
        }
        //上侧
        else if (GetTypeInMatrixWithPos (x + 1, y + 1) == tmpBlockType && GetTypeInMatrixWithPos (x - 1, y + 1) == tmpBlockType ||
                 GetTypeInMatrixWithPos (x, y + 2) == tmpBlockType && GetTypeInMatrixWithPos (x, y + 3) == tmpBlockType ||
                 GetTypeInMatrixWithPos (x - 1, y + 1) == tmpBlockType && GetTypeInMatrixWithPos (x - 2, y + 1) == tmpBlockType ||
                 GetTypeInMatrixWithPos (x + 1, y + 1) == tmpBlockType && GetTypeInMatrixWithPos (x + 2, y + 1) == tmpBlockType ||
                 (IsPosInMatrix(x, y + 1) && tmpBlockType == BlockType.BT_BLOCK_COLOR)) {
            dir = "above";
        }

        if (dir == string.Empty) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Deals every block to a random cell, drawing one block without replacement for each of the 72
    /// cells, so the sheet must hold one block per cell. SetData gives each block its new ID.
    /// Because every block lands on exactly one cell and every cell gets one block, the sheet and
    /// matrix end up consistent. After the 1 s animation CheckDeadMatrix runs, and it may shuffle
    /// again.
    /// </summary>
    private void UpsetBlocksPos() {
        List<Block> blockList = new List<Block> ();
        foreach (KeyValuePair<int, Block> kvp in _blocksSheet) {
            blockList.Add (kvp.Value);
        }

        for (int y = 1; y <= _rowMax; y++) {
            for (int x = 1; x <= _columnMax; x++) {
                int randomIndex = UnityEngine.Random.Range (0, blockList.Count);
                var randomBlock = blockList [randomIndex];
                blockList.RemoveAt (randomIndex);

                int newBlockID = CalculateBlockID (x, y);
                
                SetData (randomBlock, newBlockID);

                randomBlock.UpsetPos (randomBlock.pos, _upsetTime);
            }
        }
        PrintBlockTypeMatrix ("重置");
        DOTween.Sequence ().SetDelay (_upsetTime).OnComplete (() => {
            CheckDeadMatrix ();
        });
    }

    private void Update() {
        InputFrame();
    }

    /// <summary>
    /// Turns a press and a drag into one swap direction. Stamina is re-read from Lua when it
    /// reaches 0 in stage mode, so refills made there are picked up. Any of the PVP-end, swap,
    /// chest-move or Lua locks skips the rest of the frame.
    /// </summary>
    private void InputFrame() {
        if(_curStamina<=0 && _gameType == GameType.GT_STAGE)
        {
            _curStamina = Convert.ToInt32(_playerInfo["stamina"]);
            _ui.RefreshStamina();
        }

        if (_pvpEnd) {
            return;
        }

        if (_forbiddenInput) {
            return;
        }

        if(_boxIsMovingToCenter){
            return;
        }

        if(_luaNotifyInput == true){
            return;
        }

        if (Input.GetMouseButtonDown (0)) {
            Ray screenRay = _myCamera.ScreenPointToRay(Input.mousePosition);
            RaycastHit raycastHit;
            // A press that hits nothing marks the click invalid. A press made while a chest is
            // selected, or one that lands on a chest, is ignored entirely.
            if(Physics.Raycast(screenRay, out raycastHit)){
                //添加点击BOX操作
                if (_selectedBoxID != 0 || raycastHit.transform.gameObject.name.Contains(_boxNameFMT)){
                        return;
                }

                var block = raycastHit.transform.gameObject.GetComponent<Block>();
                //如果是guide相关,则点击的mask,忽略
                if (!(block.name.Contains(_blockNameFMT))){
                    _clickInvalid = true;
                    return;
                }
                else{
                    _clickInvalid = false;
                }

                if (block != _selectedBlock) {
                    var newSelectedBlock = raycastHit.transform.gameObject.GetComponent<Block> ();
                    if (_selectedBlock != null) {
                        _selectedBlock.GetComponent<Block>().StopSelectedEffect();
                        _selectedBlock.PlayBlockAnimation (BlockAnimation.BA_NORMAL);
                    }
                    // A new block is selected when nothing is selected yet, or when it is more
                    // than one cell away or diagonal. An orthogonal neighbour of the selected
                    // block sets _clickOther instead and keeps the old selection, so the swap goes
                    // toward the tapped block.
                    if (_selectedBlock == null || 
                        (_selectedBlock != null && 
                         (Mathf.Abs ((int)newSelectedBlock.pos.x - (int)_selectedBlock.pos.x) > 1 || 
                          Mathf.Abs ((int)newSelectedBlock.pos.y - (int)_selectedBlock.pos.y) > 1 || 
                          Mathf.Abs ((int)newSelectedBlock.pos.x - (int)_selectedBlock.pos.x) == 1 &&
                          Mathf.Abs ((int)newSelectedBlock.pos.y - (int)_selectedBlock.pos.y) == 1
                         )
                        )
                    ) {
                        if (_newbieGuide.CheckGuideStatus ()) {
                            // The number after the name prefix is parsed, so Block_37 gives 37. In
                            // the one-step tutorial only the block the guide names can be
                            // selected, while the move-block tutorial allows any block.
                            var blockIndex = System.Convert.ToInt32 (block.name.Replace (_blockNameFMT, string.Empty));
                            if (_newbieGuide.CheckGuideType (NewbieType.NT_ONESTEP) && _newbieGuide.CheckBlockIndex (blockIndex)) {
                                _selectedBlock = newSelectedBlock;
                                _clickDownPos = Input.mousePosition;
                                _selectedBlock.PlaySelectedEffect ();
                            }
                            else if (_newbieGuide.CheckGuideType (NewbieType.NT_MOVEBLOCK)) {
                                _selectedBlock = newSelectedBlock;
                                _clickDownPos = Input.mousePosition;
                                _selectedBlock.PlaySelectedEffect ();
                            }
                        } else {
                            _selectedBlock = newSelectedBlock;
                            _clickDownPos = Input.mousePosition;
                            _selectedBlock.PlaySelectedEffect ();
                        }
                    } else {
                        _clickOther = true;
                    }
                }
                if (_selectedBlock != null) {
                    _selectedBlock.PlayBlockAnimation (BlockAnimation.BA_CLICK);
                }
            }
            else{
                _clickInvalid = true;
            }
        }

        // Direction is the larger axis of the offset from the press point, and ties go vertical.
        // For example, an offset of (25, -8) passes 20 on x, so the swap goes right.
        if (Input.GetMouseButton (0) && !_clickInvalid && _selectedBoxID == 0) {
            var diffX = Input.mousePosition.x - _clickDownPos.x;
            var diffY = Input.mousePosition.y - _clickDownPos.y;
            if (Mathf.Abs (diffX) > Mathf.Abs (diffY) && (Mathf.Abs (diffX) > _moveDistanceValue || _clickOther)) {
                if (diffX > 0) {
                    OperateBlock ("right");
                } else {
                    OperateBlock ("left");
                }
            } else if (Mathf.Abs (diffX) <= Mathf.Abs (diffY) && (Mathf.Abs (diffY) > _moveDistanceValue || _clickOther)) {
                if (diffY > 0) {
                    OperateBlock ("above");
                } else {
                    OperateBlock ("below");
                }
            }
        }

        if (Input.GetMouseButtonUp(0)) {
            _clickOther = false;
        }
    }

    /// <summary>
    /// Hands the selected block and its neighbour in dir to the current TripleGame. In stage mode
    /// stamina must be above 0 unless a tutorial runs, and in the one-step tutorial the neighbour
    /// must be the guided block. An off-board neighbour does nothing. After a swap, the selection
    /// is cleared and input stays locked until the step ends.
    /// </summary>
    private void OperateBlock(string dir) {
        if (_gameType == GameType.GT_STAGE) {
            if (_curStamina <= 0 && !_newbieGuide.CheckGuideStatus()) 
            {
                _ui.PopTipsStaminaOver();
                return;
            }

            if (_selectedBlock == null) {
                return;
            }

            var neighborBlock = _curGame.GetBlockWithPos(GetNeighborPos(_selectedBlock.pos, dir));
            if (neighborBlock == null) {
                return;
            }

            if (_newbieGuide.CheckGuideStatus() && _newbieGuide.CheckGuideType (NewbieType.NT_ONESTEP)) {
                if (!_newbieGuide.CheckBlockIndex (neighborBlock.blockID)) {
                    return;
                }
                
                neighborBlock.StopNewbieEffect();
                _selectedBlock.StopNewbieEffect();

                _ui.RefreshGuideMask (false);
            }
            _curGame.Swap (_selectedBlock, neighborBlock);
            
            // play idle anim after block swap
            if (_selectedBlock.blockType > BlockType.BT_EMPTY && _selectedBlock.blockType < BlockType.BT_BLOCK_INVALID) {
                _selectedBlock.PlayBlockAnimation(BlockAnimation.BA_NORMAL, true);
            }

            _selectedBlock = null;
            _clickOther = false;
            _forbiddenInput = true;
        } else if(_gameType == GameType.GT_PVP){ //如果是pvp，不需要新手引导
            if (_selectedBlock == null) {
                return;
            }

            var neighborBlock = _curGame.GetBlockWithPos(GetNeighborPos(_selectedBlock.pos, dir));
            if (neighborBlock == null) {
                return;
            }

            _curGame.Swap (_selectedBlock, neighborBlock);
            
            // play idle anim after block swap
            if (_selectedBlock.blockType > BlockType.BT_EMPTY && _selectedBlock.blockType < BlockType.BT_BLOCK_INVALID) {
                _selectedBlock.PlayBlockAnimation(BlockAnimation.BA_NORMAL, true);
            }
            
            _selectedBlock = null;
            _clickOther = false;
            _forbiddenInput = true;
        }

    }

    public void SetForbiddenInput(bool isForbidden) {
        _forbiddenInput = isForbidden;
    }

    /// <summary>
    /// Adds the current stamina rate to _staminaUsed. This happens only in stage mode, with a
    /// monster present that is not a boss.
    /// </summary>
    public void AddStaminaUsed(){
        if (_monster != null && !_monster.CheckBoss() && _gameType == GameType.GT_STAGE) {
            
            _staminaUsed += _stamina.GetStaminaRate(_curStamina);
        }
    }

    /// <summary>
    /// Commits the swap in the data first, then picks the outcome. Two specials go to
    /// GetSpecialComboList. If either block is a colour block, the other block's colour is cleared.
    /// Otherwise both cells are checked for lines. If nothing would be cleared and nothing is
    /// queued, or stamina is gone, the IDs are restored and the blocks animate there and back.
    /// </summary>
    private void Swap(Block block1, Block block2) {
        var block1Pos = block1.pos;
        var block2Pos = block2.pos;

        var block1ID = block1.blockID;
        var block2ID = block2.blockID;
        SetData (block1, block2ID);
        SetData (block2, block1ID);

        PrintBlockTypeMatrix ("移动");

        List <Vector2> swappedPosList = new List<Vector2> ();
        swappedPosList.Add (block1.pos);
        swappedPosList.Add (block2.pos);

        SpecialBlockList specialList = new SpecialBlockList ();
        EliminateList eliminateList = new EliminateList ();
        float delayTime = 0;

        if (block1.specialType > SpecialBlockType.SBT_NORMAL && block2.specialType > SpecialBlockType.SBT_NORMAL) {
            GetSpecialComboList (block1.pos, block2.pos, ref eliminateList, ref specialList);
        } else if (block1.specialType == SpecialBlockType.SBT_COLOR) {
            // The partner block supplies the colour. FindSpecialList only records a special that
            // the partner's own lines would earn.
            EliminatePos colorPos = new EliminatePos (block1.pos);
            List<Vector2> ignoreList = new List<Vector2> ();
            FindSpecialList (block2.pos, ref specialList, ref ignoreList);
            GetSpecialEliminateList (colorPos, ref eliminateList, ref specialList, block2);
        } else if (block2.specialType == SpecialBlockType.SBT_COLOR) {
            EliminatePos colorPos = new EliminatePos (block2.pos);
            List<Vector2> ignoreList = new List<Vector2> ();
            FindSpecialList (block1.pos, ref specialList, ref ignoreList);
            GetSpecialEliminateList (colorPos, ref eliminateList, ref specialList, block1);
        } else {
            EliminateList initialList = new EliminateList ();
            foreach (var item in swappedPosList) {
                initialList.Add (item);
            }
            delayTime = GetEliminateList (initialList, ref eliminateList, ref specialList);
        }



        if (eliminateList.Count () == 0 && _eliminateQueue.Count() == 0) {
            SetData (block1, block1ID);
            SetData (block2, block2ID);

            PrintBlockTypeMatrix ("还原");

            block1.MoveAndBack (block2Pos);
            block2.MoveAndBack (block1Pos);
            DOTween.Sequence ().SetDelay (_swapTime).OnComplete (() => {
                block1.PlayBlockAnimation (BlockAnimation.BA_NORMAL, true);
            });
            DOTween.Sequence ().SetDelay (_swapTime * 2).OnComplete (() => {
                _forbiddenInput = false;
            });
            return;
        }
        else{
            // Stamina is checked only after something was found to clear, so a swap at 0 stamina
            // reverts the same way as a failed one. A committed swap against a non-boss monster
            // also adds the stamina rate to _staminaUsed.
            if(_curStamina > 0){
                block1.Move(block1Pos);
                block2.Move(block2Pos);

                if(_monster != null && !_monster.CheckBoss()){
                    _staminaUsed += _stamina.GetStaminaRate(_curStamina);
                }

                DoSwap(eliminateList, specialList, delayTime);
            }
            else if(_curStamina <= 0){
                SetData (block1, block1ID);
                SetData (block2, block2ID);

                PrintBlockTypeMatrix ("还原");

                block1.MoveAndBack(block2Pos);
                block2.MoveAndBack(block1Pos);
                DOTween.Sequence().SetDelay (_swapTime).OnComplete (() => {
                    block1.PlayBlockAnimation (BlockAnimation.BA_NORMAL, true);
                });
                DOTween.Sequence ().SetDelay (_swapTime * 2).OnComplete (() => {
                    _forbiddenInput = false;
                });
                return;
            }
        }
    }

    /// <summary>
    /// Waits for the 0.2 s swap animation plus any extra delay before the first removal pass.
    /// </summary>
    private void DoSwap(EliminateList eliminateList, SpecialBlockList specialList, float delayTime = 0) {
        delayTime += _swapTime;

        DOTween.Sequence ().SetDelay (delayTime).OnComplete (() => {
            Eliminate (eliminateList, specialList);
        });
    }

    /// <summary>
    /// Runs after the removal delay. For each special recorded this pass whose cell is now empty,
    /// it creates and registers a block of the recorded type and special, and leaves cells that are
    /// still occupied alone. Second-stage bombs are queued so the next Eliminate pass sets them
    /// off.
    /// </summary>
    private void CreateSpecialBlock(SpecialBlockList specialList) {
        foreach (var item in specialList.list) {
            Block block = GetBlockWithPos (item.pos);
            if (block != null) {
            } else {
                Block newBlock = CreateBlock (item.pos, item.blockType, item.specialType);

                if (newBlock.specialType == SpecialBlockType.SBT_BOOM_SECOND_3 || newBlock.specialType == SpecialBlockType.SBT_BOOM_SECOND_5) {
                    _eliminateQueue.Add (newBlock.pos);
                }

                SetData (newBlock, newBlock.blockID);

                PlayCreateSpecialBlockMusic (newBlock.specialType);
            }
        }
    }
    
    /// <summary>
    /// Only the listed special types have a creation sound. Any other value plays nothing.
    /// </summary>
    public void PlayCreateSpecialBlockMusic(SpecialBlockType specialType) {
        
        switch (specialType) {
        case SpecialBlockType.SBT_BOOM_FIRST_3:
            TTSoundManager.PlaySoundEffect("audios/tt_boom5");
            break;
        case SpecialBlockType.SBT_CROSS_H:
        case SpecialBlockType.SBT_CROSS_V:
            TTSoundManager.PlaySoundEffect("audios/tt_boom4");
            break;
        case SpecialBlockType.SBT_COLOR:
            TTSoundManager.PlaySoundEffect("audios/tt_boom6");
            break;
        default:
            break;
        }
    }

    public int GetStaminaRate(){
        return _stamina.GetStaminaRate (_curStamina);
    }

    /// <summary>
    /// Each call scores 100 × combo ratio × stamina rate, doubled for colour clears, and clipped so
    /// _scorePerStep does not pass _scoreMaxStep. For example, combo 2 (ratio 1.5), rate 2 and a
    /// colour clear give 150, then 300, then 600; with 9800 already earned and a cap of 10000, only
    /// 200 is added. The total gets the score with rate 1 because the rate is already in it, and
    /// nothing during a tutorial.
    /// </summary>
    public void AddEliminateScore(int combo, EliminateType type) {
        var score = (int)(_baseScore * GetComboRatio (combo));

        score *= _stamina.GetStaminaRate(_curStamina);

        if (type == EliminateType.ET_COLOR) {
            score *= 2;
        } 

        if (_scorePerStep + score > _scoreMaxStep) {
            score = _scoreMaxStep - _scorePerStep;
        }

        _scorePerStep += score;

        if (!_newbieGuide.CheckGuideStatus()) {
            AddScore (score, 1);
        }
    }

    /// <summary>
    /// Each call adds a missile. The step then stays open until MissileEnd runs.
    /// </summary>
    public void StartMissile() {
        _missileCount++;
        _ui.ShowMissileChargeEffect();
    }

    /// <summary>
    /// Adds a flat 5000 to the current mode's total (rate 1) and to the step score. It then clears
    /// the missile count and closes the step, reporting that a missile was used.
    /// </summary>
    public void MissileEnd() {
        Shake ();
        _ui.ResetMissileEffect ();
        _missileCount = 0;
        AddScore (5000, 1);
        _scorePerStep += 5000;
        EliminateEnd (true);
    }

    /// <summary>
    /// Closes a move. With missiles pending it only starts their launch and leaves the rest to
    /// MissileEnd. In stage mode a tutorial replaces the step score with its fixed value. PVP
    /// reports its own step. When no chest is selected, a board with no moves is shuffled, or
    /// otherwise a hint starts.
    /// </summary>
    public void EliminateEnd(bool hasMissile) {
        if (_missileCount > 0) {
            _ui.ShowMissileLaunchEffect ();              
        }
        else {            
            if (_gameType == GameType.GT_STAGE) {
                if (_newbieGuide.CheckGuideStatus ()) {
                    _scorePerStep = _newbieGuide.GetGuideScoreByStep();
                    if (_newbieGuide.CheckGuideType (NewbieType.NT_ONESTEP)) {
                        _newbieGuide.NextStep ();
                    }                    
                    AddScore (_scorePerStep, 1);
                }

                // Only inside this branch does the monster attack, the step go to Lua (which also
                // spends stamina), births get reported, input unlock and the step score reset. A
                // stage step therefore needs a monster for input to be released here.
                if (_monster != null) {
                    _monster.EliminateToAttack ();
                    RequestGameStep (hasMissile);
                    RequestBornMonster ();
                    _forbiddenInput = false;
                    _scorePerStep = 0;
                }
            } else if (_gameType == GameType.GT_PVP) {
                _ui.SetPVPMonsterScore(true, _totalScorePVP);
                RequestPVPStep();
                _forbiddenInput = false;
                _scorePerStep = 0;
            }

            if(_selectedBoxID == 0){
                Vector2 outCanMovePos = Vector2.zero;
                EliminateDirection outDir = EliminateDirection.ED_NODIRECTION;
                if (_curGame.CheckDeadMatrix (ref outCanMovePos, ref outDir)) {
                    _curGame.UpsetBlocksPos ();
                }
                else{
                    if(!_newbieGuide.CheckGuideStatus())
                        _curGame.StartMoveTips(outCanMovePos, outDir);
                }
            }
            
        }
    }

    /// <summary>
    /// _helpCount counts low-scoring steps in a row. _helpType is the block type chosen for help,
    /// and a good step resets it to BT_EMPTY.
    /// </summary>
    int _helpCount = 0;
    BlockType _helpType = BlockType.BT_EMPTY;

    /// <summary>
    /// A step over 2500 resets the streak and the help type, and any other step extends it. For
    /// example, ten steps of 2000 in a row make CheckHelpStatus return true.
    /// </summary>
    public void CheckHelpStep(int score)
    {
        if(score > _helpScore)
        {
            _helpType = BlockType.BT_EMPTY;
            _helpCount = 0;
        }
        else
        {
            _helpCount++;
        }
    }

    /// <summary>
    /// Stays true from the tenth low step in a row until a step scores over 2500.
    /// </summary>
    public bool CheckHelpStatus()
    {
        if(_helpCount >= _helpMax)
        {
            return true;
        }

        return false;
    }

    public int GetHelpPercent()
    {
        return _helpPercent;
    }

    public void SetHelpBlock(BlockType type)
    {
        _helpType = type;
    }

    public BlockType GetHelpType()
    {
        return _helpType;
    }

    public NewbieGuide GetNewbieGuide(){
        return _newbieGuide;
    }

    /// <summary>
    /// One pass of the chain. With nothing listed and nothing queued the chain is over; if every
    /// block is idle, the combo tip shows _combo - 1 and the count resets. Otherwise each listed
    /// block starts its removal and is scored, the combo count rises, and after the longest
    /// animation plus 0.1 s the specials are created and the columns drop.
    /// </summary>
    private void Eliminate(EliminateList eliminateList, SpecialBlockList specialList = null) {
        RemoveMoveTips();
        if (eliminateList.Count () == 0 && _eliminateQueue.Count() == 0) {
            // eliminate over 
            if (IsAllBlocksStopAction ()) {
                Debug.Log ("Combo+" + (_combo - 1));
                // Example: a swap line followed by two cascades runs three non-empty passes, so
                // _combo reaches 3 and the tip shows 2.
                _ui.CheckComboTips (_combo - 1);
                _combo = 0;
            }

            return;
        }

        // Queued cells, such as second-stage bombs or cross blocks from a colour combo, keep their
        // own delay and type. With isCheck false, GetEliminateList sets each one's special off
        // instead of looking for lines. The queue is cleared before the recursive call, so that
        // call takes the scoring branch.
        if (_eliminateQueue.Count () != 0) {
            EliminateList mergedList = new EliminateList ();
            SpecialBlockList mergedSpecialList = new SpecialBlockList ();
            EliminateList queuedList = new EliminateList ();

            foreach (var item in _eliminateQueue.list) {
                queuedList.Add (item.pos, item.delay, item.type);
            }

            mergedList.Add (eliminateList);
            mergedSpecialList.Add (specialList);

            GetEliminateList (queuedList, ref mergedList, ref mergedSpecialList, false);
            _eliminateQueue.Clear ();
            Eliminate (mergedList, mergedSpecialList);
        }
        else{

            float delayTime = 0;
            foreach(var eliPos in eliminateList.list){
                Block block = GetBlockWithPos(eliPos.pos);
                if(block == null){
                    continue;
                }

                bool hasEffect = false;
                // Removal effects are shown only when the stamina rate is above 1.
                if(_stamina.GetStaminaRate(_curStamina) > 1){
                    hasEffect = true;
                }

                float delay = block.StartEliminate(eliPos.delay, eliPos.type, eliPos.crossDelay, hasEffect);

                // Uses _combo before this pass increments it, so the first pass scores at ratio 1.
                // Three plain blocks add 300 to the step, and the total gets that times the
                // stamina rate.
                int score = (int)(_baseScore * GetComboRatio(_combo));
                if(eliPos.type == EliminateType.ET_COLOR){
                    score *= 2;
                }
                _scorePerStep += score;
                if(!_newbieGuide.CheckGuideStatus()){
                    AddScore(score, _stamina.GetStaminaRate(_curStamina));
                }
                
                if(delayTime < delay)
                    delayTime = delay;
            }
            PrintBlockTypeMatrix("消除");
            _combo++;

            DOTween.Sequence().SetDelay(delayTime + _crossInterval).OnComplete(() => {
                if (specialList != null) {
                    CreateSpecialBlock(specialList);
                }
                Drop(eliminateList);
            });
        }
    }

    /// <summary>
    /// Refills each column that lost a block and waits for the slowest one. It then checks every
    /// moved or new cell for lines and starts the next pass. When that finds nothing, every block
    /// is idle and nothing is queued, the step ends here: tutorial scoring, monster attack, birth
    /// report, a dead-board check when no chest is selected, input unlock and the per-step counters
    /// reset.
    /// </summary>
    private void Drop(EliminateList eliminateList) {

        List <int> columnList = new List <int> ();
        foreach (var eliPos in eliminateList.list) {
            int x = (int)eliPos.pos.x;

            //横坐标不重复
            if (!columnList.Contains (x)) {
                columnList.Add (x);
            }
        }
        //横坐标每个影响到的元素进行dorp
        EliminateList dropCheckList = new EliminateList();
        float delayTime = 0;

        // Shared across columns, so tutorial-chosen spawn types are used up in order over the
        // whole refill.
        int blockNum = 1;

        foreach (var item in columnList) {
            float delay = StartDrop(item, ref dropCheckList, ref blockNum);
            if (delayTime < delay) {
                delayTime = delay;
            }
        }
        PrintBlockTypeMatrix ("下落和填充");
        
        DOTween.Sequence ().SetDelay (delayTime).OnComplete (() => {
            SpecialBlockList specialList = new SpecialBlockList ();
            EliminateList list = new EliminateList ();
            float offset = GetEliminateList (dropCheckList, ref list, ref specialList);
            Eliminate (list, specialList);
            if (list.Count () == 0 && IsAllBlocksStopAction() && _eliminateQueue.Count() == 0) {
                DOTween.Sequence ().SetDelay (offset).OnComplete (() => {
                    Debug.Log("get step score: " + _scorePerStep);
                    Debug.Log("get step gold: " + _goldPerStep);
                    Debug.Log("get total score: " + _totalScore);

                    if (_newbieGuide.CheckGuideStatus ()) {
                        _scorePerStep = _newbieGuide.GetGuideScoreByStep();
                        if (_newbieGuide.CheckGuideType (NewbieType.NT_ONESTEP)) {
                            _newbieGuide.NextStep ();
                        }
                        AddScore (_scorePerStep, _stamina.GetStaminaRate(_curStamina));
                        if (_monster != null) {
                            _monster.EliminateToAttack ();
                        }
                    }
                    if (_monster != null) {
                        _monster.EliminateToAttack ();
                    }
                    RequestBornMonster ();
                    if(_selectedBoxID == 0){
                        CheckDeadMatrix ();
                    }
                    _forbiddenInput = false;
                    _scorePerStep = 0;
                    _goldPerStep = 0;
                });
            }
        });
    }

    /// <summary>
    /// Walks the column from the bottom, and each block falls by the number of empty cells below
    /// it. Lower blocks move first and their old cells are written as empty before the next block
    /// counts, so each count equals the cells cleared beneath that block. dropTimes starts at 9 and
    /// loses one per block present, leaving the number of new blocks needed. Returns the fall time
    /// plus the stagger.
    /// </summary>
    private float StartDrop(int x, ref EliminateList dropCheckList, ref int blockNum) {
        int dropTimes = _rowMax;

        int dropped = 0;
        for (int y = 1; y <= _rowMax; y++) {
            Block block = GetBlockWithPos (x, y);
            if (block == null) {
                continue;
            }
            int dropCount = GetDropCountWithPos (block.pos);
            if (dropCount > 0) {
                // A queued block keeps its queue entry, moved to its new cell, so it still goes
                // off after falling.
                bool isQueued = _eliminateQueue.CheckListContains(block.pos);

                Vector2 oldPos = block.pos;
                // ID 0 empties the old cell in the matrix and sheet before the block is registered
                // dropCount rows lower.
                SetData(block, 0);
                int newID = CalculateBlockID(block.pos.x, block.pos.y - dropCount);
                SetData(block, newID);

                if(isQueued){
                    _eliminateQueue.SetChangedPos(oldPos, block.pos);
                }

                block.Drop(dropCount, dropped* _dropInterval);

                dropped++;
                dropCheckList.Add(block.pos);
            }
            dropTimes--;
        }

        //依次补充上去f1 f2 f3 （f3先下落
        for (int y = 1; y <= dropTimes; y++) {
            // New blocks start above the board at rows 10, 11 and so on, and each falls dropTimes
            // rows. For example, two cleared cells spawn blocks at rows 10 and 11, which land at
            // rows 8 and 9.
            var spawnPos = new Vector2 (x, _rowMax + y);
            // The colour is drawn from BT_BLOCK_RED up to _typeRange, exclusive. The one-step
            // tutorial may replace it with its next scripted type.
            BlockType type = (BlockType)UnityEngine.Random.Range ((int)BlockType.BT_BLOCK_RED, _typeRange);
            

            //如果处于新手引导的0步中第1次消除，并且是放鱼的那次消除
            if(_newbieGuide.CheckGuideStatus() && _newbieGuide.CheckGuideType(NewbieType.NT_ONESTEP)){
                var guideType = _newbieGuide.GetNewBlockType(blockNum);
                if (guideType > BlockType.BT_EMPTY && guideType < BlockType.BT_BLOCK_INVALID){
                    type = guideType;
                    blockNum+=1;
                }
            }

            var block = CreateBlock (spawnPos, type).GetComponent<Block>();

            var newBlockID = CalculateBlockID(block.pos.x, block.pos.y - dropTimes);

            SetData (block, newBlockID);
            block.Drop (dropTimes, dropped * _dropInterval);
            dropped++;
            dropCheckList.Add (block.pos);
        }
        // Example: dropTimes 2 with 5 blocks moved gives sqrt(2/64) + 4 × 0.01, about 0.217 s.
        float delayTime = Mathf.Sqrt (dropTimes / _dropAcceleration) + (dropped - 1) * _dropInterval;
        return delayTime;
    }

    /// <summary>
    /// Resolves a swap of two special blocks, and returns at once if either block is missing or
    /// plain. Each pairing rewrites both blocks' special types and collects cells. Specials caught
    /// among the hits then go off in turn. Bomb with bomb, bomb with colour, and colour with colour
    /// each also add a missile.
    /// </summary>
    private void GetSpecialComboList(Vector2 first, Vector2 second, ref EliminateList eliminateList, ref SpecialBlockList specialList) {
        var firstBlock = GetBlockWithPos (first);
        var secondBlock = GetBlockWithPos (second);

        if (firstBlock == null || secondBlock == null || firstBlock.specialType == SpecialBlockType.SBT_NORMAL || secondBlock.specialType == SpecialBlockType.SBT_NORMAL) {
            return;
        }

        var firstEliPos = new EliminatePos (first);
        var secondEliPos = new EliminatePos (second);

        List <Vector2> ignorePosList = new List <Vector2> ();
        EliminateList hitList = new EliminateList ();

        // Two line blasts: the first block becomes SBT_CROSS and clears its whole row and column.
        // The second block is adjacent, so it lies inside that cross.
        if (firstBlock.specialType >= SpecialBlockType.SBT_CROSS_H && firstBlock.specialType <= SpecialBlockType.SBT_CROSS_V &&
            secondBlock.specialType >= SpecialBlockType.SBT_CROSS_H && secondBlock.specialType <= SpecialBlockType.SBT_CROSS_V) {
            // 横竖加强

            ignorePosList.Add (firstEliPos.pos);

            firstBlock.specialType = SpecialBlockType.SBT_CROSS;
            secondBlock.specialType = SpecialBlockType.SBT_NORMAL;
            SetData (secondBlock, secondBlock.blockID);


            GetEliminateListByHori (firstEliPos, eliminateList, ref hitList, ignorePosList);
            GetEliminateListByVer (firstEliPos, eliminateList, ref hitList, ignorePosList);
            eliminateList.Add (firstEliPos.pos);
        } else if (firstBlock.specialType == SpecialBlockType.SBT_BOOM_FIRST_3 && (secondBlock.specialType == SpecialBlockType.SBT_CROSS_V || secondBlock.specialType == SpecialBlockType.SBT_CROSS_H) ||
            (firstBlock.specialType == SpecialBlockType.SBT_CROSS_V || firstBlock.specialType == SpecialBlockType.SBT_CROSS_H) && secondBlock.specialType == SpecialBlockType.SBT_BOOM_FIRST_3) {
            //横竖 和 中心 (十字除外)

            EliminateList hoList = new EliminateList ();
            // Bomb with line: this clears the rows through (x, y-1) and (x, y+1), the columns
            // through (x-1, y) and (x+1, y), and the first block's own row and column. The result
            // is a band three cells wide in both directions around the first block.
            for (int i = 0; i < 3; i++) {
                Vector2 neighborPos = new Vector2 ((int)first.x, (int)first.y + i - 1);
                if (IsPosInMatrix (neighborPos) && !ignorePosList.Contains (neighborPos) && neighborPos != first) {
                    hoList.Add (neighborPos);
                }
            }
            EliminateList veList = new EliminateList ();
            for (int i = 0; i < 3; i++) {
                Vector2 neighborPos = new Vector2 ((int)first.x + i - 1, (int)first.y);
                if (IsPosInMatrix (neighborPos) && !ignorePosList.Contains (neighborPos) && neighborPos != first) {
                    veList.Add (neighborPos);
                }
            }

            for (int i = 0; i < hoList.Count (); i++) {
                GetEliminateListByHori (hoList.list [i], eliminateList, ref hitList, ignorePosList);
            }

            for (int i = 0; i < veList.Count (); i++) {
                GetEliminateListByVer (veList.list [i], eliminateList, ref hitList, ignorePosList);
            }

            GetEliminateListByHori (firstEliPos, eliminateList, ref hitList, ignorePosList);
            GetEliminateListByVer (firstEliPos, eliminateList, ref hitList, ignorePosList);

            firstBlock.specialType = SpecialBlockType.SBT_CROSS_T;
            SetData (firstBlock, firstBlock.blockID);
            secondBlock.specialType = SpecialBlockType.SBT_NORMAL;
            SetData (secondBlock, secondBlock.blockID);

            eliminateList.Add (first);
            eliminateList.Add (second);
        } else if (firstBlock.specialType == SpecialBlockType.SBT_BOOM_FIRST_3 && secondBlock.specialType == SpecialBlockType.SBT_BOOM_FIRST_3) {
            //大范围爆炸, 所有消除
            ignorePosList.Add (first);
            ignorePosList.Add (second);

            // Two bombs clear a 5×5 area around each one. GetEliminateListByBoom also records a
            // second-stage 5×5 bomb at each of their cells, so both go off again after the drop.
            GetEliminateListByBoom (firstEliPos, eliminateList, ref hitList, ref specialList, SpecialBlockType.SBT_BOOM_FIRST_5, ignorePosList);
            GetEliminateListByBoom (secondEliPos, eliminateList, ref hitList, ref specialList, SpecialBlockType.SBT_BOOM_FIRST_5, ignorePosList);

            firstBlock.specialType = SpecialBlockType.SBT_BOOM_FIRST_5;
            SetData (firstBlock, firstBlock.blockID);
            secondBlock.specialType = SpecialBlockType.SBT_BOOM_FIRST_5;
            SetData (secondBlock, secondBlock.blockID);

            eliminateList.Add (first);
            eliminateList.Add (second);
            _missileCount++;
        } else if (firstBlock.specialType == SpecialBlockType.SBT_BOOM_FIRST_3 && secondBlock.specialType == SpecialBlockType.SBT_COLOR ||
            secondBlock.specialType == SpecialBlockType.SBT_BOOM_FIRST_3 && firstBlock.specialType == SpecialBlockType.SBT_COLOR) {
            //小范围爆炸 合成 同色爆炸
            if (firstBlock.blockType != BlockType.BT_BLOCK_COLOR) {
                // The block that is not the colour type supplies the colour. Every block of that
                // colour becomes a bomb and explodes, one after another, starting from the colour
                // block.
                eliminateList.Add (second);
                GetColorEliminateWithBoom (second, firstBlock, ref hitList, ref specialList);
                secondBlock.specialType = SpecialBlockType.SBT_NORMAL;
                SetData (secondBlock, secondBlock.blockID);
            } else {
                eliminateList.Add (first);
                GetColorEliminateWithBoom (first, secondBlock, ref hitList, ref specialList);
                firstBlock.specialType = SpecialBlockType.SBT_NORMAL;
                SetData (firstBlock, firstBlock.blockID);
            }
            _missileCount++;
        } else if ((firstBlock.specialType == SpecialBlockType.SBT_CROSS_V || firstBlock.specialType == SpecialBlockType.SBT_CROSS_H) && secondBlock.specialType == SpecialBlockType.SBT_COLOR ||
            (secondBlock.specialType == SpecialBlockType.SBT_CROSS_V || secondBlock.specialType == SpecialBlockType.SBT_CROSS_H)  && firstBlock.specialType == SpecialBlockType.SBT_COLOR) {
            //单向爆炸 合成 同色爆炸


            if (firstBlock.blockType != BlockType.BT_BLOCK_COLOR) {
                // Every block of the partner's colour becomes a random line blast and is queued,
                // so it goes off about 2 s later in a queued pass. Only the colour block is listed
                // now.
                GetColorEliminateWithCross (second, firstBlock);
                secondBlock.specialType = SpecialBlockType.SBT_NORMAL;
                SetData (secondBlock, secondBlock.blockID);
                eliminateList.Add (second);
            } else {
                GetColorEliminateWithCross (first, secondBlock);
                firstBlock.specialType = SpecialBlockType.SBT_NORMAL;
                SetData (firstBlock, firstBlock.blockID);
                eliminateList.Add (first);
            }
        } else if (firstBlock.specialType == SpecialBlockType.SBT_COLOR && secondBlock.specialType == SpecialBlockType.SBT_COLOR) {

            // Two colour blocks: the second is emptied, and everything else on the board is listed
            // in rings spreading out from the first.
            eliminateList.Add (first);
            eliminateList.Add (second);

            List<Vector2> ignoreList = new List<Vector2> ();
            ignoreList.Add (first);
            ignoreList.Add (second);

            secondBlock.specialType = SpecialBlockType.SBT_NORMAL;
            secondBlock.blockType = BlockType.BT_EMPTY;
            SetData (secondBlock, secondBlock.blockID);

            GetEliminateListByAll (first, ref eliminateList, ignoreList);
            firstBlock.specialType = SpecialBlockType.SBT_NORMAL;
            SetData (firstBlock, firstBlock.blockID);

            _missileCount++;
        }

        // Hits are merged, and any specials among them go off too. Nested calls skip cells already
        // listed, so each one adds only new cells.
        eliminateList.Add (hitList);

        foreach (var item in hitList.specialList) {
            Block block = GetBlockWithPos (item.pos);
            if (block == null) {
            } else {
                if (block.specialType > SpecialBlockType.SBT_NORMAL) {
                    GetSpecialEliminateList (item, ref eliminateList, ref specialList);
                }
            }
        }
    }

    /// <summary>
    /// Sets off one special block. Small bombs of either stage clear 3×3 and large ones 5×5;
    /// SBT_CROSS_H clears the row, SBT_CROSS_V the column, and a colour block every block of
    /// color's type (a random colour when color is null). The block itself is listed with the
    /// trigger's delay, and specials among the new hits chain the same way. Hits skip cells already
    /// in eliminateList, so the recursion ends once no new cells turn up.
    /// </summary>
    private void GetSpecialEliminateList(EliminatePos specialPos, ref EliminateList eliminateList, ref SpecialBlockList specialList, Block color = null) {
        Block block = GetBlockWithPos (specialPos.pos);
        if (block == null) {
            return;
        }

        EliminateList hitList = new EliminateList ();
        if (block.specialType == SpecialBlockType.SBT_BOOM_FIRST_3 || block.specialType == SpecialBlockType.SBT_BOOM_SECOND_3) {
            GetEliminateListByBoom (specialPos, eliminateList, ref hitList, ref specialList);
            eliminateList.Add (specialPos.pos, specialPos.delay);
        } else if (block.specialType == SpecialBlockType.SBT_BOOM_FIRST_5 || block.specialType == SpecialBlockType.SBT_BOOM_SECOND_5) {
            GetEliminateListByBoom (specialPos, eliminateList, ref hitList, ref specialList, SpecialBlockType.SBT_BOOM_FIRST_5);
            eliminateList.Add (specialPos.pos, specialPos.delay);
        } else if (block.specialType == SpecialBlockType.SBT_CROSS_H) {
            GetEliminateListByHori (specialPos, eliminateList, ref hitList);
            eliminateList.Add (specialPos.pos, specialPos.delay);
        } else if (block.specialType == SpecialBlockType.SBT_CROSS_V) {
            GetEliminateListByVer (specialPos, eliminateList, ref hitList);
            eliminateList.Add (specialPos.pos, specialPos.delay);
        } else if (block.specialType == SpecialBlockType.SBT_COLOR) {
            GetEliminateListByColor (specialPos, eliminateList, ref hitList, color);
            eliminateList.Add (specialPos.pos, specialPos.delay);
        }

        eliminateList.Add (hitList);
        foreach (var item in hitList.specialList) {
            Block speBlock = GetBlockWithPos (item.pos);
            if (speBlock == null) {
            } else {
                if (speBlock.specialType > SpecialBlockType.SBT_NORMAL) {
                    GetSpecialEliminateList (item, ref eliminateList, ref specialList);
                }
            }
        }
    }

    /// <summary>
    /// Lists every block in the row to the right of the source, then to the left, skipping the
    /// source and any cell already listed or queued. The n-th cell out starts at 0.13n, plus the
    /// source delay, plus 0.3 s. ignorePosList keeps cells out of the list but still advances the
    /// spacing.
    /// </summary>
    private void GetEliminateListByHori(EliminatePos horiPos, EliminateList oldList, ref EliminateList eliminateList, List<Vector2> ignorePosList = null) {
        Block block = GetBlockWithPos (horiPos.pos);
        if (block == null) {
            return;
        }

        float maxDelay = 0;

        int index = 0;
        for (int x = (int)horiPos.pos.x + 1; x <= _columnMax; x++) {
            Vector2 newPos = new Vector2 (x, horiPos.pos.y);
            Block newBlock = GetBlockWithPos (newPos);
            if (newBlock != null && newBlock != block && !oldList.CheckListContains (newPos) && !_eliminateQueue.CheckListContains (newPos)) {
                // maxDelay tracks the latest start without the 0.3 s offset. index counts every
                // cell stepped over, so skipped cells still widen the spacing.
                if (maxDelay < _eliminateTimeCross * index + horiPos.delay) {
                    maxDelay = _eliminateTimeCross * index + horiPos.delay;
                }
                if (ignorePosList == null) {
                    eliminateList.Add (newPos, _eliminateTimeCross * index + horiPos.delay + _eliminateTime * 1.5f, EliminateType.ET_CROSS);
                }
                else{
                    if (!ignorePosList.Contains (newPos)) {
                        eliminateList.Add (newPos, _eliminateTimeCross * index + horiPos.delay + _eliminateTime * 1.5f, EliminateType.ET_CROSS);
                    }
                }
            }
            index++;
        }

        index = 0;
        for (int x = (int)horiPos.pos.x - 1; x >= 1; x--) {
            Vector2 newPos = new Vector2 (x, horiPos.pos.y);
            Block newBlock = GetBlockWithPos (newPos);
            if (newBlock != null && newBlock != block && !oldList.CheckListContains (newPos) && !_eliminateQueue.CheckListContains (newPos)) {
                if (maxDelay < _eliminateTimeCross * index + horiPos.delay) {
                    maxDelay = _eliminateTimeCross * index + horiPos.delay;
                }
                if (ignorePosList == null) {
                    eliminateList.Add (newPos, _eliminateTimeCross * index + horiPos.delay + _eliminateTime * 1.5f, EliminateType.ET_CROSS);
                }
                else{
                    if (!ignorePosList.Contains (newPos)) {
                        eliminateList.Add (newPos, _eliminateTimeCross * index + horiPos.delay + _eliminateTime * 1.5f, EliminateType.ET_CROSS);
                    }
                }
            }
            index++;
        }
        // Afterwards every entry in the output list, earlier ones included, has its crossDelay
        // raised to maxDelay. For example, from column 4 with delay 0 the farthest cell to the
        // right is column 8 at index 3, so maxDelay is 0.39.
        foreach (var item in eliminateList.list) {
            if (item.crossDelay < maxDelay) {
                item.crossDelay = maxDelay;
            }
        }
    }

    /// <summary>
    /// Column version of GetEliminateListByHori: upward from the source, then downward, with the
    /// same timing and crossDelay rule.
    /// </summary>
    private void GetEliminateListByVer(EliminatePos verPos, EliminateList oldList, ref EliminateList eliminateList, List<Vector2> ignorePosList = null) {
        Block block = GetBlockWithPos (verPos.pos);
        if (block == null) {
            return;
        }

        float maxDelay = 0;
        
        int index = 0;
        for (int y = (int)verPos.pos.y + 1; y <= _rowMax; y++) {
            Vector2 newPos = new Vector2 (verPos.pos.x, y);
            Block newBlock = GetBlockWithPos (newPos);
            if (newBlock != null && newBlock != block && !oldList.CheckListContains (newPos) && !_eliminateQueue.CheckListContains (newPos)) {
                if (maxDelay < _eliminateTimeCross * index + verPos.delay) {
                    maxDelay = _eliminateTimeCross * index + verPos.delay;
                }
                if (ignorePosList == null) {
                    eliminateList.Add (newPos, _eliminateTimeCross * index + verPos.delay + _eliminateTime * 1.5f, EliminateType.ET_CROSS);
                }
                else{
                    if (!ignorePosList.Contains (newPos)) {
                        eliminateList.Add (newPos, _eliminateTimeCross * index + verPos.delay + _eliminateTime * 1.5f, EliminateType.ET_CROSS);
                    }
                }
            }
            index++;
        }
        
        index = 0;
        for (int y = (int)verPos.pos.y - 1; y >= 1; y--) {
            Vector2 newPos = new Vector2 (verPos.pos.x, y);
            Block newBlock = GetBlockWithPos (newPos);
            if (newBlock != null && newBlock != block && !oldList.CheckListContains (newPos) && !_eliminateQueue.CheckListContains (newPos)) {
                if (maxDelay < _eliminateTimeCross * index + verPos.delay) {
                    maxDelay = _eliminateTimeCross * index + verPos.delay;
                }
                if (ignorePosList == null) {
                    eliminateList.Add (newPos, _eliminateTimeCross * index + verPos.delay + _eliminateTime * 1.5f, EliminateType.ET_CROSS);
                }
                else{
                    if (!ignorePosList.Contains (newPos)) {
                        eliminateList.Add (newPos, _eliminateTimeCross * index + verPos.delay + _eliminateTime * 1.5f, EliminateType.ET_CROSS);
                    }
                }
            }
            index++;
        }

        foreach (var item in eliminateList.list) {
            if (item.crossDelay < maxDelay) {
                item.crossDelay = maxDelay;
            }
        }
    }

    /// <summary>
    /// Lists the square around the source: 3 wide for small bombs and 5 wide for large ones. It
    /// leaves out the source, off-board cells and cells already listed or queued, and each hit
    /// starts 0.4 s after the source. A first-stage bomb then records a second-stage bomb of its
    /// colour at its own cell in specialList, updating an existing entry there, so it returns after
    /// the drop. A second-stage bomb records nothing, which ends its chain.
    /// </summary>
    private void GetEliminateListByBoom(EliminatePos boomPos, EliminateList oldList, ref EliminateList eliminateList, 
                                        ref SpecialBlockList specialList, SpecialBlockType boomType = SpecialBlockType.SBT_BOOM_FIRST_3, List<Vector2> ignorePosList = null) {
        int boomNum = 3;
        Block block = GetBlockWithPos (boomPos.pos);
        if (block == null) {
            return;
        }
        if (boomType == SpecialBlockType.SBT_BOOM_FIRST_3 || boomType == SpecialBlockType.SBT_BOOM_SECOND_3) {
            boomNum = 3;
        } else if (boomType == SpecialBlockType.SBT_BOOM_FIRST_5 || boomType == SpecialBlockType.SBT_BOOM_SECOND_5) {
            boomNum = 5;
        }
        // Example: boomNum 5 becomes 4, so both offsets run from -2 to 2.
        boomNum -= 1;
        for (int x = -(boomNum / 2); x <= boomNum / 2; x++) {
            for (int y = -(boomNum / 2); y <= boomNum / 2; y++) {
                Vector2 newPos = new Vector2 (boomPos.pos.x + x, boomPos.pos.y + y);
                if (IsPosInMatrix (newPos)) {
                    Block newBlock = GetBlockWithPos (newPos);
                    if (newBlock != null && newBlock != block && !oldList.CheckListContains (newPos) && !_eliminateQueue.CheckListContains (newPos)) {
                        if (ignorePosList == null) {
                            eliminateList.Add (newPos, _eliminateTimeBoom * 0.8f + boomPos.delay, EliminateType.ET_BOOM);
                        }
                        else{
                            if (!ignorePosList.Contains (newPos)) {
                                eliminateList.Add (newPos, _eliminateTimeBoom * 0.8f + boomPos.delay, EliminateType.ET_BOOM);
                            }
                        }
                    }
                }
            }
        }

        if (block.specialType == SpecialBlockType.SBT_BOOM_SECOND_3 || block.specialType == SpecialBlockType.SBT_BOOM_SECOND_5) {
            return;
        }
        
        bool hasPos = false;
        foreach (var item in specialList.list) {
            if (item.pos == boomPos.pos) {
                item.blockType = block.blockType;
                if (boomType == SpecialBlockType.SBT_BOOM_FIRST_3) {
                    item.specialType = SpecialBlockType.SBT_BOOM_SECOND_3;
                }else if (boomType == SpecialBlockType.SBT_BOOM_FIRST_5) {
                    item.specialType = SpecialBlockType.SBT_BOOM_SECOND_5;
                }
                hasPos = true;
            }
        }

        if (!hasPos) {
            if (boomType == SpecialBlockType.SBT_BOOM_FIRST_3) {
                specialList.Add (boomPos.pos, block.blockType, SpecialBlockType.SBT_BOOM_SECOND_3);
            }else if (boomType == SpecialBlockType.SBT_BOOM_FIRST_5) {
                specialList.Add (boomPos.pos, block.blockType, SpecialBlockType.SBT_BOOM_SECOND_5);
            }
        }
    }

    /// <summary>
    /// Turns every block of the partner's colour into a line blast. Plain ones get a random type
    /// from SBT_CROSS_H to SBT_CROSS_V inclusive, shown after 0.6 s, and blocks already special
    /// keep theirs. The n-th such block, in row order from the bottom, is queued at 2.0 + 0.1n s,
    /// and the colour block's beam to it starts at 1.3 + 0.1n s; the third block gets 2.2 s and 1.5
    /// s.
    /// </summary>
    private void GetColorEliminateWithCross(Vector2 pos, Block color) {
        Block block = GetBlockWithPos (pos);
        if (block == null) {
            return;
        }

        BlockType type;
        if (color == null) {
            type = (BlockType)UnityEngine.Random.Range ((int)BlockType.BT_BLOCK_RED, (int)BlockType.BT_BLOCK_INVALID);
        } else {
            type = color.blockType;
        }

        int index = 0;
        for (int y = 1; y <= _rowMax; y++) {
            for (int x = 1; x <= _columnMax; x++) {
                Vector2 newPos = new Vector2 (x, y);
                Block newBlock = GetBlockWithPos (newPos);
                if (newBlock != null && newBlock.blockType == type) {
                    if (newBlock.specialType == SpecialBlockType.SBT_NORMAL) {
                        SpecialBlockType cross = (SpecialBlockType)UnityEngine.Random.Range ((int)SpecialBlockType.SBT_CROSS_H, (int)SpecialBlockType.SBT_CROSS_V + 1);
                        newBlock.specialType = cross;
                        newBlock.SetSpecialBlockEffect (cross, _crossInterval * 6, true);
                    }
                    SetData (newBlock, newBlock.blockID);
                    _eliminateQueue.Add (newBlock.pos, _crossInterval * index + _crossInterval * 20, EliminateType.ET_COLOR);
                    block.AddColorEliminatePosList(newBlock.pos, _crossInterval * index + _crossInterval * 13);
                    index++;
                }
            }
        }
    }

    /// <summary>
    /// Like GetColorEliminateWithCross, but each matching block becomes a small bomb and is
    /// expanded now instead of queued. Its 3×3 area and the block itself are listed with its own
    /// start of 2.0 + 0.1n s. Blocks already listed by an earlier bomb are skipped, so they do not
    /// become bombs themselves.
    /// </summary>
    private void GetColorEliminateWithBoom(Vector2 pos, Block color, ref EliminateList eliminateList, ref SpecialBlockList specialList) {
        Block block = GetBlockWithPos (pos);
        if (block == null) {
            return;
        }
        
        BlockType type;
        if (color == null) {
            type = (BlockType)UnityEngine.Random.Range ((int)BlockType.BT_BLOCK_RED, (int)BlockType.BT_BLOCK_INVALID);
        } else {
            type = color.blockType;
        }
        
        int index = 0;
        for (int y = 1; y <= _rowMax; y++) {
            for (int x = 1; x <= _columnMax; x++) {
                Vector2 newPos = new Vector2 (x, y);
                Block newBlock = GetBlockWithPos (newPos);
                if (newBlock != null && newBlock.blockType == type && !eliminateList.CheckListContains (newPos)) {
                    if (newBlock.specialType == SpecialBlockType.SBT_NORMAL) {
                        newBlock.specialType = SpecialBlockType.SBT_BOOM_FIRST_3;
                        newBlock.SetSpecialBlockEffect(SpecialBlockType.SBT_BOOM_FIRST_3, _crossInterval * 6, true);
                        SetData (newBlock, newBlock.blockID);
                    }

                    var newBoomPos = new EliminatePos(newPos, _crossInterval * index + _crossInterval * 20, EliminateType.ET_BOOM);

                    GetEliminateListByBoom (newBoomPos, eliminateList, ref eliminateList, ref specialList, SpecialBlockType.SBT_BOOM_FIRST_3);
                    eliminateList.Add (newBoomPos.pos, newBoomPos.delay, newBoomPos.type);
                    block.AddColorEliminatePosList(newBlock.pos, _crossInterval * index + _crossInterval * 13);
                    index++;
                }
            }
        }
    }

    /// <summary>
    /// Lists every block except pos and those in ignoreList, in square rings around pos with i from
    /// 1 to 8, which reaches every cell from anywhere on the 8×9 board. Each ring rescans its whole
    /// square, but EliminateList.Add keeps the first entry, so a cell keeps the delay of its
    /// nearest ring: 1.0 + 0.35(i-1), or 1.35 s two cells away. The returned value grows 0.5 s per
    /// ring after the first, reaching 3.5 s.
    /// </summary>
    private float GetEliminateListByAll(Vector2 pos, ref EliminateList eliminateList, List <Vector2> ignoreList) {
        float delayTime = 0;
        Block block = GetBlockWithPos (pos);
        if(block == null){
            return delayTime;
        }

        int index = 0;
        for (int i = 1; i < _rowMax || i < _columnMax; i++) {
            for (int x = (int)pos.x - i; x <= (int)pos.x + i; x++) {
                for (int y = (int)pos.y - i; y <= (int)pos.y + i; y++) {
                    Vector2 newPos = new Vector2 (x, y);
                    if (IsPosInMatrix (newPos)) {
                        Block newBlock = GetBlockWithPos (newPos);
                        if (newBlock != null) {
                            if (!ignoreList.Contains (newPos) && newPos != pos) {
                                eliminateList.Add (newPos, 0.35f * index + 1.0f, EliminateType.ET_COLOR);
                            }
                        }
                    }
                }
            }
            if (delayTime < _eliminateTimeBoom * index) {
                delayTime = _eliminateTimeBoom * index;
            }
            index++;
        }
        return delayTime;
    }

    /// <summary>
    /// Lists every block of the chosen colour that is not already listed, queued or ignored, in row
    /// order from the bottom. The n-th one starts at 1.3 + 0.1n s after the colour block's delay,
    /// and its beam at 0.6 + 0.1n s. n counts only the blocks actually listed.
    /// </summary>
    private void GetEliminateListByColor(EliminatePos colorPos, EliminateList oldList, ref EliminateList eliminateList, Block color, List<Vector2> ignorePosList = null) {
        Block block = GetBlockWithPos (colorPos.pos);
        if (block == null) {
            return;
        }

        BlockType type;
        if (color == null) {
            type = (BlockType)UnityEngine.Random.Range ((int)BlockType.BT_BLOCK_RED, (int)BlockType.BT_BLOCK_INVALID);
        } else {
            type = color.blockType;
        }

        int index = 0;
        for (int y = 1; y <= _rowMax; y++) {
            for (int x = 1; x <= _columnMax; x++) {
                Vector2 newPos = new Vector2 (x, y);
                Block newBlock = GetBlockWithPos (newPos);
                if (newBlock != null && newBlock.blockType == type && !oldList.CheckListContains (newPos) && !_eliminateQueue.CheckListContains(newPos)) {
                    if (ignorePosList == null) {
                        eliminateList.Add (newPos, 1.3f + _crossInterval * index + colorPos.delay, EliminateType.ET_COLOR);
                        block.AddColorEliminatePosList(newPos, colorPos.delay + _crossInterval * index + 0.6f);
                        index++;
                    }
                    else{
                        if (!ignorePosList.Contains (newPos)) {
                            eliminateList.Add (newPos, 1.3f + _crossInterval * index + colorPos.delay, EliminateType.ET_COLOR);
                            block.AddColorEliminatePosList(newPos, colorPos.delay + _crossInterval * index + 0.6f);
                            index++;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// With isCheck, looks for lines through each checked cell, sets off the specials inside those
    /// lines and merges the lines. Without it, each cell's special is set off directly, which is
    /// how queued cells are handled. Special blocks earned by the lines are then de-duplicated:
    /// colour candidates are taken first, then bomb, then line, and a candidate whose run shares a
    /// cell with an earlier accepted run is removed from specialBlockList. The returned delay stays
    /// 0.
    /// </summary>
    private float GetEliminateList(EliminateList checkPosList, ref EliminateList eliminateList, ref SpecialBlockList specialBlockList, bool isCheck = true) {
        List<SpecialBlockWithBlocks> dropSpeblockList = new List<SpecialBlockWithBlocks> ();
        float delayTime = 0;
        foreach (var pos in checkPosList.list) {
            Vector2 checkPos = pos.pos;

            EliminateList checkList = new EliminateList ();
            Block block = GetBlockWithPos (checkPos);
            if (block == null) {
                continue;
            }
            if (isCheck && FindEliminateList (checkPos, ref checkList, ref specialBlockList, ref dropSpeblockList)) {
                foreach (var eliPos in checkList.specialList) {
                    Block specialBlock = GetBlockWithPos (eliPos.pos);
                    if (specialBlock == null) {
                        continue;
                    } else {
                        // A special already listed by an earlier blast is not set off twice.
                        if(!eliminateList.CheckListContains(eliPos.pos))
                            GetSpecialEliminateList (eliPos, ref eliminateList, ref specialBlockList);
                    }
                }
                eliminateList.Add (checkList);

            } else if (!isCheck) {
                GetSpecialEliminateList (pos, ref eliminateList, ref specialBlockList);
            }
        }
        List<Vector2> list = new List<Vector2> ();
        List <SpecialBlockWithBlocks> spelRoundBlocksColor = new List<SpecialBlockWithBlocks> ();
        List <SpecialBlockWithBlocks> spelRoundBlocksBoom = new List<SpecialBlockWithBlocks> ();
        List <SpecialBlockWithBlocks> spelRoundBlocksCross = new List<SpecialBlockWithBlocks> ();
        foreach (var item in dropSpeblockList) {
            if (item.specialPos.specialType == SpecialBlockType.SBT_COLOR) {
                spelRoundBlocksColor.Add (item);
            } else if (item.specialPos.specialType == SpecialBlockType.SBT_BOOM_FIRST_3) {
                spelRoundBlocksBoom.Add (item);
            } else if (item.specialPos.specialType == SpecialBlockType.SBT_CROSS_H || item.specialPos.specialType == SpecialBlockType.SBT_CROSS_V ) {
                spelRoundBlocksCross.Add (item);
            }
        }
        // Example: an L of five found from both swapped cells can yield a bomb and a line
        // candidate over the same blocks. The bomb, taken first, claims the cells, so the line
        // candidate is removed.
        foreach (var item in spelRoundBlocksColor) {
            if(item.CheckBlocksContains(list) && specialBlockList.CheckListContains(item.specialPos.pos)){
                specialBlockList.DeletePos(item.specialPos.pos);
            }
            else{
                list.AddRange(item.GetAllPosBlocks());
            }
        }
        foreach (var item in spelRoundBlocksBoom) {
            if(item.CheckBlocksContains(list) && specialBlockList.CheckListContains(item.specialPos.pos)){
                specialBlockList.DeletePos(item.specialPos.pos);
            }
            else{
                list.AddRange(item.GetAllPosBlocks());
            }
        }
        foreach (var item in spelRoundBlocksCross) {
            if(item.CheckBlocksContains(list) && specialBlockList.CheckListContains(item.specialPos.pos)){
                specialBlockList.DeletePos(item.specialPos.pos);
            }
            else{
                list.AddRange(item.GetAllPosBlocks());
            }
        }
        return delayTime;
    }

    private List <Vector2> GetAllBlocksPos() {
        List<Vector2> list = new List<Vector2> ();
        for (int y = 1; y <= _rowMax; y++) {
            for (int x = 1; x <= _columnMax; x++) {
                list.Add (new Vector2 (x, y));
            }
        }
        return list;
    }

    /// <summary>
    /// Returns false when any cell has no block, so it also reports false while a refill is
    /// incomplete.
    /// </summary>
    private bool IsAllBlocksStopAction() {
        List<Vector2> list = GetAllBlocksPos ();
        foreach (var item in list) {
            Block block = GetBlockWithPos (item);
            if (block == null || block.IsDoingAction ()) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Counts the empty cells anywhere below pos in its column, not just the ones directly under
    /// it, since all of them are refilled from above. For example, empty cells at rows 1 and 3 give
    /// a block at row 5 a count of 2.
    /// </summary>
    private int GetDropCountWithPos(Vector2 pos) {
        int count = 0;
        for (int i = (int)pos.y - 1; i > 0; i--) {
            BlockType type = GetTypeInMatrixWithPos (pos.x, i);
            if (type == BlockType.BT_EMPTY) {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Collects the same-type neighbours that would form a line with the block at pos, without pos
    /// itself. Left and right are taken together when they number two or more, and likewise up and
    /// down. For example, a red at (4, 5) with reds at (2, 5) and (3, 5) yields those two cells.
    /// </summary>
    private void FindEliminateList(Vector2 pos, ref List<Vector2> list) {
        Block block = GetBlockWithPos (pos);
        if (block == null) {
            return;
        }

        EliminateList leftList = new EliminateList ();
        FindSameTypeByDir(EliminateDirection.ED_LEFT, block.blockType, GetNeighborPos(pos, EliminateDirection.ED_LEFT), ref leftList);
        EliminateList rightList = new EliminateList ();
        FindSameTypeByDir(EliminateDirection.ED_RIGHT, block.blockType, GetNeighborPos(pos, EliminateDirection.ED_RIGHT), ref rightList);
        
        EliminateList upList = new EliminateList ();
        FindSameTypeByDir(EliminateDirection.ED_UP, block.blockType, GetNeighborPos(pos, EliminateDirection.ED_UP), ref upList);
        EliminateList downList = new EliminateList ();
        FindSameTypeByDir(EliminateDirection.ED_DOWN, block.blockType, GetNeighborPos(pos, EliminateDirection.ED_DOWN), ref downList);


        if (leftList.Count () + rightList.Count () > 1) {
            foreach (var item in leftList.list) {
                list.Add (item.pos);
            }
            foreach (var item in rightList.list) {
                list.Add (item.pos);
            }
        }
        if (upList.Count () + downList.Count () > 1) {
            foreach (var item in upList.list) {
                list.Add (item.pos);
            }
            foreach (var item in downList.list) {
                list.Add (item.pos);
            }
        }
    }

    /// <summary>
    /// Decides which special, if any, the run through pos earns, records it at pos, and adds the
    /// run's cells to ignoreList so they are not judged again. Four or more partners in a row or
    /// column give a colour block, and two or more on both axes give a bomb of pos's colour.
    /// Otherwise three horizontal partners give SBT_CROSS_V and three vertical give SBT_CROSS_H.
    /// For example, two reds on each side make five in a row, so pos gets a colour block.
    /// </summary>
    private void FindSpecialList(Vector2 pos, ref SpecialBlockList specialList, ref List<Vector2> ignoreList) {
        if (ignoreList.Contains (pos)) {
            return;
        }
        Block block = GetBlockWithPos (pos);
        if (block == null) {
            return;
        }
        EliminateList leftList = new EliminateList ();
        FindSameTypeByDir(EliminateDirection.ED_LEFT, block.blockType, GetNeighborPos(pos, EliminateDirection.ED_LEFT), ref leftList);
        EliminateList rightList = new EliminateList ();
        FindSameTypeByDir(EliminateDirection.ED_RIGHT, block.blockType, GetNeighborPos(pos, EliminateDirection.ED_RIGHT), ref rightList);
        
        EliminateList upList = new EliminateList ();
        FindSameTypeByDir(EliminateDirection.ED_UP, block.blockType, GetNeighborPos(pos, EliminateDirection.ED_UP), ref upList);
        EliminateList downList = new EliminateList ();
        FindSameTypeByDir(EliminateDirection.ED_DOWN, block.blockType, GetNeighborPos(pos, EliminateDirection.ED_DOWN), ref downList);

        if (!specialList.CheckListContains(pos) && leftList.Count () + rightList.Count () > 3) {
            specialList.Add (pos, BlockType.BT_BLOCK_COLOR, SpecialBlockType.SBT_COLOR);
            ignoreList.AddRange (leftList.GetAllPosByList ());
            ignoreList.AddRange (rightList.GetAllPosByList ());
        } else if (!specialList.CheckListContains(pos) && upList.Count () + downList.Count () > 3) {
            specialList.Add (pos, BlockType.BT_BLOCK_COLOR, SpecialBlockType.SBT_COLOR);
            ignoreList.AddRange (upList.GetAllPosByList ());
            ignoreList.AddRange (downList.GetAllPosByList ());
        } else if (!specialList.CheckListContains(pos) && leftList.Count () + rightList.Count () > 1 && upList.Count () + downList.Count () > 1) {
            specialList.Add (pos, block.blockType, SpecialBlockType.SBT_BOOM_FIRST_3);
            ignoreList.AddRange (leftList.GetAllPosByList ());
            ignoreList.AddRange (rightList.GetAllPosByList ());
            ignoreList.AddRange (upList.GetAllPosByList ());
            ignoreList.AddRange (downList.GetAllPosByList ());
        } else if (!specialList.CheckListContains(pos) && leftList.Count () + rightList.Count () > 2) {
            specialList.Add (pos, block.blockType, SpecialBlockType.SBT_CROSS_V);
            ignoreList.AddRange (leftList.GetAllPosByList ());
            ignoreList.AddRange (rightList.GetAllPosByList ());
        } else if (!specialList.CheckListContains(pos) && upList.Count () + downList.Count () > 2) {
            specialList.Add (pos, block.blockType, SpecialBlockType.SBT_CROSS_H);
            ignoreList.AddRange (upList.GetAllPosByList ());
            ignoreList.AddRange (downList.GetAllPosByList ());
        }
    }

    /// <summary>
    /// Uses the same special rules as FindSpecialList, and also records each candidate with its run
    /// in speList for GetEliminateList's overlap check. Axes with two or more partners go into
    /// eliminate. When any were added, pos itself joins with delay 0 and the method returns true.
    /// </summary>
    private bool FindEliminateList(Vector2 pos, ref EliminateList eliminate, ref SpecialBlockList specialList, ref List<SpecialBlockWithBlocks> speList) {
        Block block = GetBlockWithPos (pos);
        if (block == null) {
            return false;
        }

        EliminateList leftList = new EliminateList ();
        FindSameTypeByDir(EliminateDirection.ED_LEFT, block.blockType, GetNeighborPos(pos, EliminateDirection.ED_LEFT), ref leftList);
        EliminateList rightList = new EliminateList ();
        FindSameTypeByDir(EliminateDirection.ED_RIGHT, block.blockType, GetNeighborPos(pos, EliminateDirection.ED_RIGHT), ref rightList);
        
        EliminateList upList = new EliminateList ();
        FindSameTypeByDir(EliminateDirection.ED_UP, block.blockType, GetNeighborPos(pos, EliminateDirection.ED_UP), ref upList);
        EliminateList downList = new EliminateList ();
        FindSameTypeByDir(EliminateDirection.ED_DOWN, block.blockType, GetNeighborPos(pos, EliminateDirection.ED_DOWN), ref downList);

        if (!specialList.CheckListContains(pos) && leftList.Count () + rightList.Count () > 3) {
            specialList.Add (pos, BlockType.BT_BLOCK_COLOR, SpecialBlockType.SBT_COLOR);
            List <Vector2> blockList = new List <Vector2> ();
            blockList.AddRange (leftList.GetAllPosByList ());
            blockList.AddRange (rightList.GetAllPosByList ());
            speList.Add (new SpecialBlockWithBlocks (pos, BlockType.BT_BLOCK_COLOR, SpecialBlockType.SBT_COLOR, blockList));
        } else if (!specialList.CheckListContains(pos) && upList.Count () + downList.Count () > 3) {
            specialList.Add (pos, BlockType.BT_BLOCK_COLOR, SpecialBlockType.SBT_COLOR);
            List <Vector2> blockList = new List <Vector2> ();
            blockList.AddRange (upList.GetAllPosByList ());
            blockList.AddRange (downList.GetAllPosByList ());
            speList.Add (new SpecialBlockWithBlocks (pos, BlockType.BT_BLOCK_COLOR, SpecialBlockType.SBT_COLOR, blockList));
        } else if (!specialList.CheckListContains(pos) && leftList.Count () + rightList.Count () > 1 && upList.Count () + downList.Count () > 1) {
            specialList.Add (pos, block.blockType, SpecialBlockType.SBT_BOOM_FIRST_3);
            List <Vector2> blockList = new List <Vector2> ();
            blockList.AddRange (leftList.GetAllPosByList ());
            blockList.AddRange (rightList.GetAllPosByList ());
            blockList.AddRange (upList.GetAllPosByList ());
            blockList.AddRange (downList.GetAllPosByList ());
            speList.Add (new SpecialBlockWithBlocks (pos, block.blockType, SpecialBlockType.SBT_BOOM_FIRST_3, blockList));
        } else if (!specialList.CheckListContains(pos) && leftList.Count () + rightList.Count () > 2) {
            specialList.Add (pos, block.blockType, SpecialBlockType.SBT_CROSS_V);
            List <Vector2> blockList = new List <Vector2> ();
            blockList.AddRange (leftList.GetAllPosByList ());
            blockList.AddRange (rightList.GetAllPosByList ());
            speList.Add (new SpecialBlockWithBlocks (pos, block.blockType, SpecialBlockType.SBT_CROSS_V, blockList));
        } else if (!specialList.CheckListContains(pos) && upList.Count () + downList.Count () > 2) {
            specialList.Add (pos, block.blockType, SpecialBlockType.SBT_CROSS_H);
            List <Vector2> blockList = new List <Vector2> ();
            blockList.AddRange (upList.GetAllPosByList ());
            blockList.AddRange (downList.GetAllPosByList ());
            speList.Add (new SpecialBlockWithBlocks (pos, block.blockType, SpecialBlockType.SBT_CROSS_H, blockList));
        }
        if (leftList.Count () + rightList.Count () > 1) {
            eliminate.Add (leftList);
            eliminate.Add (rightList);
        }
        if (upList.Count () + downList.Count () > 1) {
            eliminate.Add (upList);
            eliminate.Add (downList);
        }
        // Partners only enter in groups of two or more, so more than one entry means a line of at
        // least three.
        if (eliminate.Count () > 1) {
            eliminate.Add (pos, 0, EliminateType.ET_NORMAL);
            return true;
        }
        return false;
    }


    /// <summary>
    /// Walks from pos in dir while each cell holds a block whose matrix type equals type, and stops
    /// at the first cell that does not. Colour blocks never match, and second-stage bombs stop the
    /// walk, so neither takes part in lines.
    /// </summary>
    private void FindSameTypeByDir(EliminateDirection dir, BlockType type, Vector2 pos, ref EliminateList list) {
        if (list.CheckListContains (pos)) {
            return;
        }
        Block block = GetBlockWithPos (pos);
        if (block == null) {
            return;
        }
        if (type == GetTypeInMatrixWithPos (pos) && type != BlockType.BT_BLOCK_COLOR && block.specialType != SpecialBlockType.SBT_BOOM_SECOND_3 && block.specialType != SpecialBlockType.SBT_BOOM_SECOND_5) {
            list.Add (pos);
            FindSameTypeByDir (dir, type, GetNeighborPos (pos, dir), ref list);
        }
    }

    /// <summary>
    /// Single write path for placing a block. It mirrors the change into the current TripleGame,
    /// then into Logic's matrix and sheet. ID 0 marks the block's current cell empty and its sheet
    /// key null without changing block.blockID. Any other ID is assigned first, and the cell at
    /// block.pos then takes the block's type.
    /// </summary>
    public void SetData(Block block, int id) {
        _curGame.SetData (block, id);
        if (block == null) {
            Debug.LogError ("SetData block is null");
            return;
        }
        if (id == 0) {
            SetBlockTypeMatrix (block.pos, BlockType.BT_EMPTY);
            SetBlockSheet (block.blockID, null);
        } else {
            block.blockID = id;
            SetBlockTypeMatrix (block.pos, block.blockType);
            SetBlockSheet (block.blockID, block);
        }
    }

    /// <summary>
    /// An unknown direction string returns (0, 0), a cell outside the 1-based board.
    /// </summary>
    public Vector2 GetNeighborPos(Vector2 pos, string dir) {
        Vector2 neighborPos = Vector2.zero;
        switch (dir) {
        case "left":
            neighborPos = new Vector2 (pos.x - 1, pos.y);
            break;
        case "right":
            neighborPos = new Vector2 (pos.x + 1, pos.y);
            break;
        case "above":
            neighborPos = new Vector2 (pos.x, pos.y + 1);
            break;
        case "below":
            neighborPos = new Vector2 (pos.x, pos.y - 1);
            break;
        default:
            break;
        }
        return neighborPos;
    }

    /// <summary>
    /// ED_NODIRECTION, like any value not listed, also gives (0, 0).
    /// </summary>
    public Vector2 GetNeighborPos(Vector2 pos, EliminateDirection dir) {
        Vector2 neighborPos = Vector2.zero;
        switch (dir) {
        case EliminateDirection.ED_LEFT:
            neighborPos = new Vector2 (pos.x - 1, pos.y);
            break;
        case EliminateDirection.ED_RIGHT:
            neighborPos = new Vector2 (pos.x + 1, pos.y);
            break;
        case EliminateDirection.ED_UP:
            neighborPos = new Vector2 (pos.x, pos.y + 1);
            break;
        case EliminateDirection.ED_DOWN:
            neighborPos = new Vector2 (pos.x, pos.y - 1);
            break;
        default:
            break;
        }
        return neighborPos;
    }

    public Block GetBlockWithPos(float x, float y) {
        return GetBlockWithPos ((int)x, (int)y);
    }

    public Block GetBlockWithPos(Vector2 pos) {
        return GetBlockWithPos ((int)pos.x, (int)pos.y);
    }

    /// <summary>
    /// Every block lookup reads the current TripleGame, not _blocksSheet.
    /// </summary>
    public Block GetBlockWithPos(int x, int y) {
        return _curGame.GetBlockWithPos (x, y);
    }

    /// <summary>
    /// Float coordinates are cut toward zero, so (2.9, 1) reads cell (2, 1).
    /// </summary>
    private BlockType GetTypeInMatrixWithPos(float x, float y) {
        return GetTypeInMatrixWithPos ((int)x, (int)y);
    }
    
    private BlockType GetTypeInMatrixWithPos(Vector2 pos) {
        return GetTypeInMatrixWithPos ((int)pos.x, (int)pos.y);
    }
    
    /// <summary>
    /// Converts the 1-based (x, y) to [y-1, x-1]. Off-board cells read as BT_BLOCK_INVALID instead
    /// of throwing.
    /// </summary>
    private BlockType GetTypeInMatrixWithPos(int x, int y) {
        if (!IsPosInMatrix (x, y)) {
            return BlockType.BT_BLOCK_INVALID;
        }
        return _blockTypeMatrix [y - 1, x - 1];
    }

    public bool IsPosInMatrix(Vector2 pos) {
        return IsPosInMatrix ((int)pos.x, (int)pos.y);
    }
    /// <summary>
    /// Valid cells have x from 1 to 8 and y from 1 to 9.
    /// </summary>
    public bool IsPosInMatrix(int x, int y) {
        if (y < 1 || y > _rowMax || x < 1 || x > _columnMax) {
            return false;
        }
        return true;
    }

    public int CalculateBlockID(Vector2 pos) {
        return CalculateBlockID ((int)pos.x, (int)pos.y);
    }

    public int CalculateBlockID(float x, float y) {
        return CalculateBlockID ((int)x, (int)y);
    }

    /// <summary>
    /// Block IDs pack the column into the tens digit and the row into the units digit. For example,
    /// (3, 7) gives 37. The board runs 1..8 by 1..9, so IDs run from 11 to 89 with no collisions.
    /// Every lookup keyed by ID, including _blocksSheet, depends on this
    /// formula.
    /// </summary>
    public int CalculateBlockID(int x, int y) {
        return x * 10 + y;
    }

    /// <summary>
    /// Example: (3, 7) gives (0.3999, 0.9331, 0) with a width of 0.1333.
    /// </summary>
    public Vector3 CalculatePositonWithPos(Vector2 pos){
        return new Vector3 ((int)pos.x * _blockWidth, (int)pos.y * _blockWidth, 0);
    }

    /// <summary>
    /// Passing null stores an empty slot rather than removing the key.
    /// An ID below 11 can only come from a position off the board, so
    /// it is logged as an error but still written.
    /// </summary>
    public void SetBlockSheet(int id, Block block) {
        _blocksSheet [id] = block;
        if (id < 11) {
            Debug.LogError ("blocks sheet set error: ID is" + id);
        }
    }

    /// <summary>
    /// No bounds check here: a position outside 1..8 by 1..9 throws IndexOutOfRangeException.
    /// </summary>
    public void SetBlockTypeMatrix(Vector2 pos, BlockType blockType) {
        int row = (int)pos.y - 1;
        int column = (int)pos.x - 1;
        _blockTypeMatrix [row, column] = blockType;
    }


    /// <summary>
    /// Prints the top row first. The + between the two casts adds the type and special values
    /// before the string is appended, so each cell shows their sum. The padding narrows when the
    /// type value is above 10, to keep the columns lined up.
    /// </summary>
    public void PrintBlockTypeMatrix(string matrixInfo = "") {
        matrixInfo += "\n";
        for (int y = _rowMax - 1; y >= 0; y--) {
            for (int x = 0; x < _columnMax; x++) {
                SpecialBlockType speType = SpecialBlockType.SBT_NORMAL;
                // The board is the current game's (_curGame): Logic's own matrix and sheet are not
                // kept up to date by TripleGame.
                Block block = GetBlockWithPos (x + 1, y + 1);
                BlockType type = block != null ? block.blockType : BlockType.BT_EMPTY;
                if(block != null){
                    speType = block.specialType;
                }
                if((int)type > 10){
                    matrixInfo += (int)type + (int)speType + "   ";
                }
                else{
                    matrixInfo += (int)type + (int)speType + "     ";
                }
            }
            matrixInfo += "\n";
        }
        Debug.Log (matrixInfo);
    }

    /// <summary>
    /// Combo 0 or 1 gives ratio 1, 2 or 3 gives 1.5, 4 or 5 gives 2, and 6, any larger value or any
    /// other value gives 3.
    /// </summary>
    private float GetComboRatio(int combo) {
        float ratio = 1f;
        switch (combo) {
        case 0:
            ratio = 1f;
            break;
        case 1:
            ratio = 1f;
            break;
        case 2:
            ratio = 1.5f;
            break;
        case 3:
            ratio = 1.5f;
            break;
        case 4:
            ratio = 2f;
            break;
        case 5:
            ratio = 2f;
            break;
        case 6:
            ratio = 3f;
            break;
        default:
            ratio = 3f;
            break;
        }
        return ratio;
    }


    /// <summary>
    /// Creates the tutorial guide only once, then reads the Lua player table. Total score and
    /// stamina are copied from it, and LoadConfig pulls the tables the game needs. It must run
    /// before StartGame, which reads _playerInfo.
    /// </summary>
    private void InitialData() {
        if (_newbieGuide == null) {
            _newbieGuide = new NewbieGuide ();
        }
        
        _luaMgr = AppFacade.Instance.GetManager<LuaManager> ("LuaManager");

        _newbieGuide.Init ();

        LuaTable gameData = _luaMgr.CallFunction("require", "wrap.registry")[0] as LuaTable;
        _playerInfo = gameData["player"] as LuaTable;
        _totalScore = System.Convert.ToInt32(_playerInfo["game_score"]);
        _curStamina = System.Convert.ToInt32(_playerInfo["stamina"]);
        
        _ui.SetMonsterNum(Convert.ToInt32(_playerInfo["monster_score"]));

        LoadConfig ();
    }
    
    /// <summary>
    /// Lua arrays are 1-based, so each loop runs from 1 to Length. Box and monster ids go in with
    /// Dictionary.Add, which throws ArgumentException on a repeated id.
    /// </summary>
    private void LoadConfig() {
        LuaTable gameENV = _luaMgr.CallFunction("require", "tmpl.etc")[0] as LuaTable;     
        _scoreMaxStep = System.Convert.ToInt32 (gameENV ["game_score_max"]);        
        LuaTable first = gameENV["first_boss"] as LuaTable;
        _firstBossProb = Convert.ToInt32(first["prob"]);
        // refresh is a two-element array: [1] is the minimum and [2] the maximum stamina used.
        LuaTable refreshFirst = first["refresh"] as LuaTable;
        _firstBossMin = Convert.ToInt32(refreshFirst[1]);
        _firstBossMax = Convert.ToInt32(refreshFirst[2]);

        LuaTable langConfig = _luaMgr.CallFunction("require", "util.lang")[0] as LuaTable;
        LuaTable staminaConfig = _luaMgr.CallFunction("require", "tmpl.double")[0] as LuaTable;
        for(int i = 1; i <= staminaConfig.Length; i++){
            LuaTable temp = staminaConfig[i] as LuaTable;
            // Each stamina tier has a stamina range, a multiplier and a tip text looked up by its
            // lang_name key.
            string tip = Convert.ToString(langConfig[Convert.ToString(temp["lang_name"])]);
            _stamina.AddConfig(Convert.ToInt32(temp["stamina_min"]), Convert.ToInt32(temp["stamina_max"]), Convert.ToInt32(temp["times"]), tip);
        }

        LuaTable triple = _luaMgr.CallFunction("require", "triple.init")[0] as LuaTable;
        LuaTable boxConfig =  (triple["GetBoxConfig"] as LuaFunction).Call()[0] as LuaTable;
        for(int i = 1; i <= boxConfig.Length; i++){
            LuaTable temp = boxConfig[i] as LuaTable;
            _boxConfig.Add(Convert.ToInt32(temp["id"]), Convert.ToInt32(temp["score"]));
        }
        LuaTable monsterConfig = (triple["GetMonsterConfig"] as LuaFunction).Call()[0] as LuaTable;
        for (int i = 1; i <= monsterConfig.Length; i++) {
            LuaTable monster = monsterConfig [i] as LuaTable;
            int cfgID = Convert.ToInt32(monster["id"]);
            string boxModel = Convert.ToString(monster["box_model"]);
            string model = Convert.ToString(monster["model"]);
            int cfgScore = Convert.ToInt32 (monster ["score"]);
            int scorePerBox = Convert.ToInt32 (monster ["score_limit"]);
            int count = Convert.ToInt32 (monster ["box_count"]);
            int prob = Convert.ToInt32 (monster["prob"]);
            int ttl = Convert.ToInt32 (monster ["ttl"]);

            int cfgMin = 0;
            int cfgMax = 0;
            // A monster without a refresh pair keeps 0 and 0, which MonsterConfig treats as not a
            // boss.
            if (monster ["refresh"] != null) {
                LuaTable limitTable = monster ["refresh"] as LuaTable;
                cfgMin = Convert.ToInt32 (limitTable [1]);
                cfgMax = Convert.ToInt32 (limitTable [2]);
            }
            var config = new MonsterConfig (cfgID, boxModel, model, cfgScore, scorePerBox, count, cfgMax, cfgMin, prob, ttl);
            _monsterConfig.Add (cfgID, config);
        }
        _newbieGuide.LoadConfig ();
    }

    private void RequestPVPStep(){
        CallLuaUtil.GetInstance().RequestPVPStep(_scorePerStep);
    }

    /// <summary>
    /// Reports the board, step score, gold and missile flag to Lua, and updates the low-score
    /// streak. It then spends stamina equal to the current rate, so a double rate costs 2.
    /// </summary>
    public void RequestGameStep(bool hasMissile) {
        var score = _scorePerStep;
        CallLuaUtil.GetInstance().RequestGameStep (_curGame.GetBoard(), score, _goldPerStep, hasMissile);

        CheckHelpStep(score);

        if (testScoreTextPreStep != null) {
            testScoreTextPreStep.text = _scorePerStep.ToString ();
        }

        ChangeStamina (-1 * _stamina.GetStaminaRate(_curStamina));
    }


    /// <summary>
    /// True when the current stamina tier multiplies by more than 1, the same test Eliminate uses
    /// to choose removal effects.
    /// </summary>
    public bool CheckStaminaEffect(){
        int rate = _stamina.GetStaminaRate (_curStamina);
        if (rate > 1) {
            return true;
        }
        return false;
    }

    public string GetStaminaContent(){
        string content = _stamina.GetStaminaContent(_curStamina);
        if (content != null) { 
            return content;
        }
        return null;
    }

    /// <summary>
    /// Lua owns the stamina value: addStamina changes the player table, the UI refreshes and
    /// _curStamina is re-read. A rate change therefore applies from the next move.
    /// </summary>
    public void ChangeStamina(int num) {
        LuaTable playerInfoUi = _luaMgr.CallFunction("require", "ui.playerInfoUi")[0] as LuaTable;
        LuaFunction addStamina = playerInfoUi["addStamina"] as LuaFunction;
        addStamina.Call (num);
        _ui.RefreshStamina();
        _curStamina = Convert.ToInt32 (_playerInfo ["stamina"]);
    }

    public void ChangeGold(int num) {
        LuaTable playerInfoUi = _luaMgr.CallFunction("require", "ui.playerInfoUi")[0] as LuaTable;
        LuaFunction addGold = playerInfoUi["addGold"] as LuaFunction;
        addGold.Call (num);
        _ui.RefreshGold();
    }

    public void ChangeDiamond(int num) {
        LuaTable playerInfoUi = _luaMgr.CallFunction("require", "ui.playerInfoUi")[0] as LuaTable;
        LuaFunction addDiamond = playerInfoUi["addDiamond"] as LuaFunction;
        addDiamond.Call (num);
    }


    /// <summary>
    /// Dropping both the reference and the ID makes the next CreateMonster roll a fresh monster.
    /// </summary>
    public void RemoveMonster(){
        _monster = null;
        _monsterID = 0;
    }

    public void RemovePVPMonster(){
        if(_pvpMonster != null){
            _pvpMonster.SetActive(false);
            Destroy(_pvpMonster);
        }
    }

    /// <summary>
    /// Also clears the first-boss flag, both here and in the Lua player table, so the first-boss
    /// window applies only once.
    /// </summary>
    public void ResetStaminaUsed() {
        _staminaUsed = 0;
        if (_firstBoss) {
            _firstBoss = false;
            _playerInfo ["first_boss"] = false;
        }
    }

    public Monster GetMonster(){
        return _monster;
    }

    public GameObject GetMonsterPVP(){
        return _pvpMonster;
    }

    /// <summary>
    /// Reactivates an existing monster, or else picks an ID if none is set and spawns it. The pick
    /// reads the first seed, so at least one seed must be present. Below the refresh minimum type 1
    /// is chosen; between minimum and maximum a seed no greater than the probability picks type 2,
    /// and that seed is used up; at or above the maximum type 2 is certain. Choosing type 2 resets
    /// the stamina counter. For example, window 20-50, probability 30, 35 used and seed 25 give
    /// type 2.
    /// </summary>
    public void CreateMonster(bool isFirst = false) {

        if (_monster != null) {
            _monster.gameObject.SetActive (true);
            _monster.PlayMonsterAnimation (MonsterAnimation.MA_STAND, false);
            return;
        }

        MonsterConfig monster = null;

        if (_monsterID == 0) {
            int seed = _monsterSeeds [0];
            // The type-2 config supplies the window, so without a type-2 config no monster is
            // made.
            int id = GetMonsterConfigID (_preMonsterID, 2);
            if (!_monsterConfig.ContainsKey (id)) {
                return;
            }
            monster = _monsterConfig [id];
            int limitMin, limitMax;
            int limitProb = 0;
            if (_firstBoss) {
                limitMin = _firstBossMin;
                limitMax = _firstBossMax;
                limitProb = _firstBossProb;
            } else {
                limitMin = monster.limitMin;
                limitMax = monster.limitMax;
                limitProb = monster.prob;
            }
            if (_staminaUsed < limitMin) {
                _monsterID = GetMonsterConfigID (_preMonsterID, 1);
            } else if (_staminaUsed < limitMax) {
                if (seed > limitProb) {
                    _monsterID = GetMonsterConfigID (_preMonsterID, 1);
                } else {
                    _monsterID = GetMonsterConfigID (_preMonsterID, 2);
                    ResetStaminaUsed ();
                }
                _monsterSeeds.RemoveAt (0);
            } else {
                _monsterID = GetMonsterConfigID (_preMonsterID, 2);
                ResetStaminaUsed ();
            }
            _bornMID.Add (_monsterID);
        }
        monster = _monsterConfig [_monsterID];

        GameObject monsterModel = Instantiate (Resources.Load ("prefabs/guai1/" + monster.model)) as GameObject;
        _monster = monsterModel.AddComponent<Monster> ();
        _monster.transform.SetParent (this.transform);
        _monster.InitMonster (monster, _monsterStart);
        // The start value applies to this monster only.
        if (_monsterStart != 0) {
            _monsterStart = 0;
        }
        _monster.EliminateToAttack ();

        if (isFirst) {
            RequestBornMonster ();
        }
    }

    /// <summary>
    /// Sends the IDs born since the last report, clears them, and checks for chests 1.5 s later. It
    /// does nothing when there are no new IDs.
    /// </summary>
    public void RequestBornMonster() {
        if (_bornMID.Count <= 0) {
            return;
        }

        _isRequestBoxList = true;

        CallLuaUtil.GetInstance().RequestBornMonster(_bornMID);

        _bornMID.Clear ();

        CheckMonsterBox (1.5f);
    }

    /// <summary>
    /// Plays count fly effects 0.3 s apart, starting from position. Each one bumps the UI monster
    /// counter when its path ends and then destroys itself.
    /// </summary>
    public void AddMonsterBoxNum(int count, Vector3 position)
    {
        for (int i = 0; i < count; i++) {            

            DOTween.Sequence ().SetDelay (i * 0.3f).OnComplete (() => {
                GameObject effectGo = Instantiate (Resources.Load ("effects/box-ui/zid-ui")) as GameObject;
                effectGo.transform.localEulerAngles = new Vector3 (0, 0, 0);
                effectGo.transform.localPosition = new Vector3 (0, 0, 0);

                var zidGo = effectGo.transform.FindChild("zid-ui").gameObject;
                zidGo.transform.localPosition = position;
                
                var eff = zidGo.transform.GetComponent<iTweenPathAnimation>();
                eff.Run(new TweenCallback(()=>{
                        _ui.AddMonsterNum();
                        Destroy (effectGo);
                    }));    
            });
        }
    }
    
    /// <summary>
    /// Creates a chest from the box3 prefab at the spawn point with an X scale of 0, so it stays
    /// flat until the move-to-centre animation scales it up. It then asks CheckMonsterBox to bring
    /// a chest in 0.1 s later if none is selected.
    /// </summary>
    public void CreateMonsterBox(string model, int count) {
        
        // Box IDs count up from _boxIndex, which restarts at 1 once the queue is empty. They match
        // the key in _boxes and the number in the model name, which the input code uses to
        // recognise chest clicks.
        AddBoxQueue (_boxIndex);
        GameObject boxModel = Instantiate (Resources.Load ("prefabs/box/box3")) as GameObject;
        boxModel.transform.SetParent (this.transform);
        boxModel.transform.GetComponent<Animation> ().Play ("normal");
        boxModel.transform.localPosition = new Vector3 (0.611f, 1.447f, 0);
        boxModel.transform.localScale = new Vector3 (0, 0.1f, 0.1f);
        boxModel.transform.name = _boxNameFMT + _boxIndex.ToString ();

        MonsterBox box = new MonsterBox (boxModel, _boxIndex.ToString (), count, BoxType.BT_MONSTER);
        _boxes.Add (_boxIndex++, box);

        CheckMonsterBox (_crossInterval);
    }
    
    /// <summary>
    /// Normal chests use the model name as their prefab, and monster chests use box1. The chest
    /// widens to 0.1 over 0.4 s, then hops to a waiting slot by its queue position: the n-th chest,
    /// counted from 0 and capped at 9, goes to offsetX[n], so the third lands at x 0.981.
    /// </summary>
    public void CreateBox(string model, int count, BoxType type) {
        TTSoundManager.PlaySoundEffect ("audios/tt_get_box");
		
        AddBoxQueue (_boxIndex);
        GameObject boxModel = null;
        if (type == BoxType.BT_MONSTER)
            boxModel = Instantiate (Resources.Load ("prefabs/box/box1")) as GameObject;
        else if (type == BoxType.BT_NORMAL)
            boxModel = Instantiate (Resources.Load ("prefabs/box/" + model)) as GameObject;
        boxModel.transform.SetParent (this.transform);
        boxModel.transform.GetComponent<Animation> ().Play ("down");
        boxModel.transform.localPosition = new Vector3 (0.611f, 1.447f, 0);
        boxModel.transform.localScale = new Vector3 (0, 0.1f, 0.1f);
        boxModel.transform.name = _boxNameFMT + _boxIndex.ToString ();
        
        MonsterBox box = new MonsterBox (boxModel, _boxIndex.ToString (), count, type);
        _boxes.Add (_boxIndex++, box);

        float[] offsetX = {0.836f, 0.35f, 0.981f, 0.205f, 1.126f, 0.059f, 0.059f, 0.059f, 0.059f, 0.059f};
        Vector3 old = new Vector3 (0.611f, 1.447f, 0);
        int num = _boxQueue.Count-1>9 ? 9: _boxQueue.Count-1;
        var mySequences = DOTween.Sequence();
        mySequences.Append(boxModel.transform.DOScaleX(0.1f,0.4f)) ;
        mySequences.Append(boxModel.transform.DOLocalJump(new Vector3(offsetX[num],old.y,old.z),  0.3f,       1,    0.4f, false)                  );
        mySequences.AppendCallback(() =>{
            boxModel.transform.GetComponent<Animation>().Play("landing");
        });
    }

    /// <summary>
    /// Acts only when the state changes. Showing snaps the material to transparent and fades it in
    /// over 0.4 s; hiding fades it out and deactivates it when done.
    /// </summary>
    private void ShowBlackBG(bool isShow){
        if (!_blackBgShow && isShow) {
            _blackBgShow = isShow;
            blackBg.SetActive (isShow);
            blackBg.GetComponent<MeshRenderer>().material.DOKill();
            blackBg.GetComponent<MeshRenderer>().material.DOFade(0, 0);
            blackBg.GetComponent<MeshRenderer>().material.DOFade(1, 0.4f);
        }
        else if (_blackBgShow && !isShow) {
            _blackBgShow = isShow;
            blackBg.GetComponent<MeshRenderer>().material.DOFade(0, 0.4f).OnComplete(() => {
                blackBg.SetActive (isShow);
            });
        }
    }

    public bool CheckMonsterBoxOpen(){
        if (_selectedBoxID != 0 ) {
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// Drives the chest sequence. A selected chest with openings left is opened again under the
    /// mask. Otherwise the first queued chest moves to the centre after delay, and with no chests
    /// the mask is hidden.
    /// </summary>
    public void CheckMonsterBox(float delay = 2) {

        if (_selectedBoxID != 0 && _boxes.ContainsKey (_selectedBoxID) && _boxes [_selectedBoxID].count != 0) {
            _ui.ShowBlackBG(true);
            OpenBox ();
        } else if (_boxQueue.Count > 0) {
            MoveBoxToCenter (_boxQueue [0], delay);
        } else {
            _ui.ShowBlackBG(false);
        }
    }

    /// <summary>
    /// Requires a pending group. Its events become normal-type markers under Logic, and the group
    /// is then removed.
    /// </summary>
    private void AddBoxEventList() {
        BoxEventList list = _boxEventQueue [0];
        for(int i = 0; i < list.eventList.Count; i++){
            BoxEvent evt = new BoxEvent (list.eventList[i].EventID, this.transform, BoxType.BT_NORMAL, list.eventList[i].Value);
            _boxEventList.Add (evt);
        }
        _boxEventQueue.RemoveAt (0);
    }
    
    /// <summary>
    /// Places the markers in a row, 0.25 apart, starting at x 0.25.
    /// </summary>
    private void ShowBoxEventList() {
        for (int i = 0; i < _boxEventList.Count; i++) {
            BoxEvent evt = _boxEventList[i];
            evt.obj.SetActive (true);
            evt.obj.transform.localPosition = new Vector3 (0.25f*i+0.25f, 1.5f, -0.7f);
        }
    }
    
    /// <summary>
    /// After the delay the marker flies to (1, 1, -0.7) in 1 s. A chest opening of boxType is then
    /// requested and the entry at index is removed; an index past the end is ignored.
    /// </summary>
    private void StartBoxEvent(int index, float delay, BoxType boxType) {
        _boxEventList [index].obj.transform.DOLocalMove (new Vector3 (1, 1, -0.7f), 1).SetDelay (delay).OnComplete (() => {
            CallLuaUtil.GetInstance().RequestOpenBox((int)boxType);
            RemoveBoxEvent (index);
        });
    }
    
    private void RemoveBoxEvent(int index) {
        if (_boxEventList.Count <= index) {
            return;
        }
        _boxEventList [index].OnRemove ();
        _boxEventList.RemoveAt (index);
    }

    /// <summary>
    /// Handles only one chest at a time. The selection is set immediately even when the animation
    /// waits, so later checks in the same frame already see a chest selected and keep input and
    /// dead-board checks off.
    /// </summary>
    private void MoveBoxToCenter(int id, float time = 0) {
        if (_selectedBoxID != 0) {
            return;
        }
        _boxIsMovingToCenter = true;
        _selectedBoxID = id;
        _boxes [id].model.SetActive (true);
        if (time == 0) {
            PlayBoxAnimation(id, BoxAnimation.BA_MOVETOCENTER);
        }
        else {
            DOTween.Sequence ().SetDelay (time).OnComplete (() => {
                PlayBoxAnimation(id, BoxAnimation.BA_MOVETOCENTER);
            });
        }
    }

    private void checkExistBoxToOpen(){
        
    }

    /// <summary>
    /// Needs the selected chest to still be in the queue. Input locks, and after 0.5 s the request
    /// goes out if openings remain; ResponseOpenBox continues from there.
    /// </summary>
    public void OpenBox() {
        if (_boxQueue.Count == 0 || !_boxQueue.Contains (_selectedBoxID)) {
            return;
        }
        _forbiddenInput = true;
        bIsOpeningBox = true;

        //增加延迟500MS方便用户可以看到COMBO的提示
        DOTween.Sequence ().SetDelay (0.5f).OnComplete (() => {
            if (_boxes[_selectedBoxID].count > 0){
                CallLuaUtil.GetInstance().RequestOpenBox ((int)_boxes [_selectedBoxID].type);
            }
        });
    }

    /// <summary>
    /// Stage totals apply the rate and PVP ignores it. Other modes add nothing.
    /// </summary>
    public void AddScore(int score, int rate) {
        if (_gameType == GameType.GT_STAGE) {
            _totalScore += score * rate;
        }
        else if(_gameType == GameType.GT_PVP){
            _totalScorePVP += score;
        }
    }

    private void AddBoxQueue(int boxIndex) {
        _boxQueue.Add(boxIndex);
    }




    /// <summary>
    /// Waits 0.5 s, shrinks the object to zero over 0.2 s and destroys it.
    /// </summary>
    private void FadeBoxAndDestroy(GameObject obj){

        if (obj != null) {

            var mySequence = DOTween.Sequence();
            mySequence.AppendInterval(0.5f);
            mySequence.Append(obj.transform.DOScale(new Vector3(0f, 0f, 0f), 0.2f));
            mySequence.AppendCallback(()=>{
                Destroy(obj);
            });
        }
    }
    

    
    /// <summary>
    /// Fades out the chest that ResponseOpenBox marked as emptied, but only while the board is
    /// visible.
    /// </summary>
    public void removeChest() {
        if(!isTripleGameVisible()){
            return;
        }

        if (_curBoxToRemove != null) {
            FadeBoxAndDestroy(_curBoxToRemove);
            _curBoxToRemove = null;
        }
    }

    public void SetComboTips(int combo) {
        _ui.CheckComboTips (combo);
    }

    /// <summary>
    /// Ends a chest's event, and does nothing while the board is hidden. With true, the next chest
    /// is checked after 0.5 s; if none was selected, the board is checked for moves, and the
    /// tutorial advances a step. With false, the board and its UI are hidden. Input unlocks in both
    /// cases.
    /// </summary>
    public void chestEventOver(bool bCheckNextChest) {
        if(!isTripleGameVisible()){
            return;
        }

        if(bCheckNextChest){
            CheckMonsterBox (0.5f);
            if (_selectedBoxID == 0) {
                Vector2 outCanMovePos = Vector2.zero;
                EliminateDirection outDir = EliminateDirection.ED_NODIRECTION;
                if (_curGame.CheckDeadMatrix (ref outCanMovePos, ref outDir)) {
                    _curGame.UpsetBlocksPos ();
                }
                else{
                    if(!_newbieGuide.CheckGuideStatus())
                        _curGame.StartMoveTips(outCanMovePos, outDir);
                }
            }
            
            if(_newbieGuide.CheckGuideStatus()){
                _newbieGuide.NextStep();
            }
        }
        else{
            HideGame();
            _ui.ShowTripleGameUI(false, true);
        }

        //为了相应点击效果
        _forbiddenInput = false;
    }

    /// <summary>
    /// Clears the queued prop type and asks Lua for the game props.
    /// </summary>
    private void ResetBoard() {
        _resetPropsInQueueType = 0;
        CallLuaUtil.GetInstance().RequestGameProp();
    }

    public void ResetScore() {
        _totalScore = 0;
    }

    /// <summary>
    /// This can arrive before Start, so the Lua manager is fetched on demand. It logs through the
    /// Lua core.log module, then stores the lock that InputFrame checks.
    /// </summary>
    private void SetForbidTripleGame(LuaTable msg){
        if (_luaMgr == null) {
            _luaMgr = AppFacade.Instance.GetManager<LuaManager>("LuaManager"); 
        }
        
        LuaTable log = _luaMgr.CallFunction("require", "core.log")[0] as LuaTable;
        LuaFunction debug = log["debug"] as LuaFunction;
        debug.Call("Set Forbid TripleGame = " + Convert.ToBoolean(msg["isForbid"]));
        _luaNotifyInput = Convert.ToBoolean(msg["isForbid"]);
    }

    /// <summary>
    /// Plays the open clip followed by opened, and uses up one opening. An emptied chest is removed
    /// from the queue and the table, its model is kept for removeChest, and the selection is
    /// cleared. An empty queue also resets the chest indexes to 1. The reply then goes to the Lua
    /// chest handler. For example, a chest with 2 openings stays selected after the first reply, so
    /// CheckMonsterBox opens it again.
    /// </summary>
    private void ResponseOpenBox(LuaTable msg) {

        PlayBoxAnimation (_selectedBoxID, BoxAnimation.BA_OPEN, true);
        bIsOpeningBox = false;
        _boxes[_selectedBoxID].count -= 1;
        if (_boxes [_selectedBoxID].count == 0) {
            _curBoxToRemove = _boxes[_selectedBoxID].model;
            _boxes.Remove (_selectedBoxID);
            _boxQueue.Remove (_selectedBoxID);
            _selectedBoxID = 0;
        }
        if (_boxQueue.Count == 0) {
            _boxes.Clear ();
            _boxIndex = 1;
            _openBoxIndex = 1;
        }
        
        LuaTable chestEvent = _luaMgr.CallFunction("require", "chest.ChestEvent")[0] as LuaTable; 
        (chestEvent["ResponseOpenBox"] as LuaFunction).Call(msg, false);
    }

    /// <summary>
    /// Loads the monster state: stamina used, the current monster ID (0 when absent, so
    /// CreateMonster picks one), the one-time start value, and the seeds, appended in Lua order.
    /// </summary>
    private void ResponseQueryMonster(LuaTable msg) {

        LuaTable seeds = msg["seeds"] as LuaTable;
        _staminaUsed = Convert.ToInt32 (msg ["used"]);
        if (msg ["mid"] == null) {
            _monsterID = 0;
        } else {
            _monsterID = Convert.ToInt32 (msg ["mid"]);
        }
        if (msg ["start"] != null) {
            _monsterStart = Convert.ToInt32(msg["start"]);
        }
        else{
            _monsterStart = 0;
        }
        for (int i = 1; i <= seeds.Length; i++) {
            _monsterSeeds.Add (Convert.ToInt32 (seeds [i]));
        }
    }

    /// <summary>
    /// Appends any new seeds and ends the pending birth request.
    /// </summary>
    private void ResponseBornMonster(LuaTable msg) {

        if (msg ["seeds"] != null) {
            LuaTable seeds = msg ["seeds"] as LuaTable;
            for (int i = 1; i <= seeds.Length; i++) {
                _monsterSeeds.Add (Convert.ToInt32 (seeds [i]));
            }
        }

        _isRequestBoxList = false;
    }

    private void ResponseGameSeeds(LuaTable msg) {
        LuaTable seeds = msg ["seeds"] as LuaTable;
        for (int i = 1; i <= seeds.Length; i++) {
            _monsterSeeds.Add (Convert.ToInt32 (seeds [i]));
        }
    }

    /// <summary>
    /// Hides the board and flags that a game must be shown again. It also stops the tweens on
    /// Logic's transform, such as the hint loop, and drops the background.
    /// </summary>
    public void HideGame(){
        _tripleGame.SetActive(false);
        _curGame.HideGame();
        _waitForGame = true;
        DOTween.Kill (transform);
        DestroyBackground();
    }

    /// <summary>
    /// Re-enters the stage board. The tutorial starts if due, per-game data resets, blocks are
    /// revealed, and the chest check is timed to end with the reveal. After the reveal input
    /// unlocks, the tutorial plays, and with no chest selected the board is checked for moves.
    /// </summary>
    private void ShowGame(){

        _forbiddenInput = true;
        
        if(_newbieGuide.CheckGuide()){
            _newbieGuide.StartGuide();
        }
        
        InitialDataRestart();
        float delayTime = _normalGame.ShowGameEffect();
        
        _ui.ShowTripleGameUI (true, true);

        CheckMonsterBox (delayTime);
        
        if (null == _curBoxToRemove) {
            checkExistBoxToOpen ();
        }

        DOTween.Sequence ().SetDelay (delayTime).OnComplete (() => {
            _forbiddenInput = false;
            _ui.RefreshCashKing();
            if (_newbieGuide.CheckGuideStatus()) {
                _newbieGuide.PlayGuide ();
            }
            if (_selectedBoxID == 0) {
                Vector2 outCanMovePos = Vector2.zero;
                EliminateDirection outDir = EliminateDirection.ED_NODIRECTION;
                if (_normalGame.CheckDeadMatrix (ref outCanMovePos, ref outDir)) {
                    _normalGame.UpsetBlocksPos ();
                }
                else{
                    if(!_newbieGuide.CheckGuideStatus())
                        _normalGame.StartMoveTips(outCanMovePos, outDir);
                }
            }
            
        });
    }

    /// <summary>
    /// Hides every block and reveals them column by column, top rows first, with delay (x-1) × 0.1
    /// + (9-y) × 0.05. The last cell, (8, 1), appears at 1.1 s, and 0.5 s is added for its landing,
    /// giving 1.6. Every cell must hold a block.
    /// </summary>
    private float ShowGameEffect() {
        float maxDelay = 0;
        for (int y = _rowMax; y >= 1; y--) {
            for (int x = 1; x <= _columnMax; x++) {
                var block = GetBlockWithPos(x, y);
                block.gameObject.SetActive(false);
                float delay = (x - 1) * _crossInterval + (_rowMax - y) * 0.05f;

                if(maxDelay < delay)
                    maxDelay = delay;

                DOTween.Sequence ().SetDelay (delay).OnComplete (() => {
                    block.gameObject.SetActive (true);
                    block.PlayBlockAnimation (BlockAnimation.BA_LANDING);
                    block.PlayBlockAnimation (BlockAnimation.BA_NORMAL, true);

                });
            }
        }
        return maxDelay + 0.5f;
    }

    //PVP functions
    private void AddPVPUsers(LuaTable msg, bool isSelf){
        // For the local player, the reported score becomes the running PVP total.
        int teamid = System.Convert.ToInt32(msg ["tid"]);
        int uid = System.Convert.ToInt32(msg ["uid"]);
        int score = System.Convert.ToInt32(msg ["score"]);
        string username = System.Convert.ToString(msg["name"]);
        string usericon = System.Convert.ToString(msg["icon"]);
        
        _ui.AddPVPUser(uid, username, usericon, score, isSelf, msg);
        
        if(isSelf){
            _totalScorePVP = score;
        }
    }
    
    /// <summary>
    /// Sets the PVP target's health and expiry in the UI and spawns its model at the spawn point
    /// with its own health bar hidden. The stage monster is hidden, not destroyed.
    /// </summary>
    private void AddPVPMonster(LuaTable msg){
        int maxScore = System.Convert.ToInt32(msg["blood"]);
        int expiry = System.Convert.ToInt32(msg["expiry"]);

        _ui.AddPVPMonster(maxScore, expiry);

        _pvpMonster = Instantiate(Resources.Load("prefabs/guai1/boss2")) as GameObject;
        _pvpMonster.AddComponent<MonsterPVP>();
        _pvpMonster.transform.SetParent (this.transform);
        _pvpMonster.transform.localPosition = new Vector3(0.611f, 1.447f, 0);
        _pvpMonster.transform.GetComponent<Animation>().Play("stand");
        _pvpMonster.transform.FindChild("bloodBar").GetComponent<BloodBar>().gameObject.SetActive(false);

        if(_monster != null){
            _monster.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Only stores the mode. Start's StartGame call reads it.
    /// </summary>
    private void SetGameType(int type){
        _gameType = (GameType)type;
    }

    /// <summary>
    /// Any mode other than PVP starts the stage game.
    /// </summary>
    private void StartGame(GameType type){
        switch (type) {
        case GameType.GT_STAGE:
            StartStageGame();
            break;
        case GameType.GT_PVP:
            StartPVPGame();
            break;
        default:
            StartStageGame();
            break;
        }
    }

    /// <summary>
    /// Reuses or creates the PVP board, makes it current and starts it from an empty seed list. The
    /// background loads only if none is present. After the reveal, the board is checked for moves
    /// when no chest is selected; the input lock is left as it is.
    /// </summary>
    private void StartPVPGame(){
        if (_PVPGame == null) {
            _PVPGame = new TripleGame (_rowMax, _columnMax);
        }
        _curGame = _PVPGame;
        LoadBackground (Convert.ToInt32 (_playerInfo ["region"]));
        List<int> emptyBoard = new List<int> ();
        _PVPGame.StartGame (emptyBoard, this.transform);

        float delayTime = _PVPGame.ShowGameEffect ();

        _ui.ShowGameType(_gameType);
        _ui.ShowTripleGameUI (true, false);
        _ui.PlayPVPStartEffect();

        DOTween.Sequence ().SetDelay (delayTime).OnComplete (() => {
            if (_selectedBoxID == 0) {
                
                Vector2 outCanMovePos = Vector2.zero;
                EliminateDirection outDir = EliminateDirection.ED_NODIRECTION;
                
                if (_PVPGame.CheckDeadMatrix (ref outCanMovePos, ref outDir)) {                    
                    _PVPGame.UpsetBlocksPos ();
                }
                else{
                    if(!_newbieGuide.CheckGuideStatus())
                        _PVPGame.StartMoveTips(outCanMovePos, outDir);
                }
            }
        });
    }

    /// <summary>
    /// Reuses the stage board; the saved board, tutorial and chests load only the first time it
    /// starts. Input stays locked during the reveal, and also after it if a chest got selected,
    /// leaving the chest sequence to unlock it.
    /// </summary>
    private void StartStageGame(){
        if (_normalGame == null) {
            _normalGame = new TripleGame (_rowMax, _columnMax);
        }
        _curGame = _normalGame;

        if(!_normalGame.CheckBoardStart()){

            LuaTable gameBoard = _playerInfo ["game_board"] as LuaTable;

            List<int> seeds = new List<int>();
            for (int i = 1; i <= gameBoard.Length; i++) {
                seeds.Add (Convert.ToInt32 (gameBoard [i]));
            }
            
            // A running tutorial then replaces the board with its own.
            _normalGame.StartGame(seeds, this.transform);
            if(_newbieGuide.CheckGuide ()){
                _newbieGuide.StartGuide();
            }
            
            
            LoadMonsterBoxes(_playerInfo["monster_box"] as LuaTable);
			
            LoadCurBoxes(_playerInfo["game_boxes"] as LuaTable);
        }

        _forbiddenInput = true;
        float delayTime = _normalGame.ShowGameEffect();
        
        InitialDataRestart();
        CheckMonsterBox (delayTime);
        _ui.ShowGameType(_gameType);
        _ui.ShowTripleGameUI (true, true);
        
        DOTween.Sequence ().SetDelay (delayTime).OnComplete (() => {
            if(_newbieGuide.CheckGuideStatus())
                _newbieGuide.PlayGuide();

            _ui.RefreshCashKing();

            if (_selectedBoxID == 0) {
                _forbiddenInput = false;

                Vector2 outCanMovePos = Vector2.zero;
                EliminateDirection outDir = EliminateDirection.ED_NODIRECTION;
                if (_normalGame.CheckDeadMatrix (ref outCanMovePos, ref outDir)) {
                    _normalGame.UpsetBlocksPos ();
                }else{
                    if(!_newbieGuide.CheckGuideStatus())
                        _normalGame.StartMoveTips (outCanMovePos, outDir);
                }
            }
        });
    }

    /// <summary>
    /// Another way to start: it loads chests on every call and lets a running tutorial supply the
    /// board instead of the saved one. After the reveal it also enables screen touches when no
    /// chest is waiting.
    /// </summary>
    private void StartGame() {

        LuaTable gameBoard = _playerInfo ["game_board"] as LuaTable;
        
        List<int> seeds = new List<int>();
        for(int i = 1; i <= gameBoard.Length; i++){
            seeds.Add(Convert.ToInt32(gameBoard[i]));
        }

        if(_newbieGuide.CheckGuide ()){
            _newbieGuide.StartGuide();
        }
        else{
            _normalGame.StartGame(seeds, this.transform);
        }

        float delayTime = _normalGame.ShowGameEffect();
        
        LoadMonsterBoxes(_playerInfo["monster_box"] as LuaTable);
        LoadCurBoxes(_playerInfo["game_boxes"] as LuaTable);


        InitialDataRestart();
        CheckMonsterBox (delayTime);
        
        _ui.ShowTripleGameUI (true, true);
        
        DOTween.Sequence ().SetDelay (delayTime).OnComplete (() => {
            if(_newbieGuide.CheckGuideStatus()){
                _newbieGuide.PlayGuide();
            }
            _ui.RefreshCashKing();
            if (_selectedBoxID == 0) {
                Vector2 outCanMovePos = Vector2.zero;
                EliminateDirection outDir = EliminateDirection.ED_NODIRECTION;
                if (_normalGame.CheckDeadMatrix (ref outCanMovePos, ref outDir)) {
                    _normalGame.UpsetBlocksPos ();
                }
                else{
                    if(!_newbieGuide.CheckGuideStatus()){
                        _normalGame.StartMoveTips(outCanMovePos, outDir);
                    }
                }
            }
            if (_boxQueue.Count == 0){
                _enableToTouchScreen = true;
            }
        });
    }

    /// <summary>
    /// Example: a base of 600320 plus type 2 gives 600322.
    /// </summary>
    public int GetMonsterConfigID(int preID, int monsterType) {
        return preID + monsterType;
    }

    /// <summary>
    /// Example: region 3, island 2, type 0 gives 600000 + 300 + 20 = 600320.
    /// </summary>
    public int GetMonsterConfigID(int region, int island, int monsterType) {
        return 600000 + region * 100 + island * 10 + monsterType;
    }
    
    /// <summary>
    /// Example: region 3, island 2 gives 70032.
    /// </summary>
    public int GetMonsterBoxConfigID(int region, int island) {
        return 70000 + region * 10 + island;
    }

    private void LoadMonsterBoxes(LuaTable boxes){
        // Without an events array nothing is created. An open monster chest gets one opening per
        // event.
        LuaTable events = boxes["events"] as LuaTable;
        if(events == null)
        {
            return;
        }

        if(Convert.ToBoolean(boxes["open"])){
            CreateBox(null, events.Length, BoxType.BT_MONSTER);
        }
    }

    private void LoadCurBoxes(LuaTable boxes){
        // Each saved chest takes its prefab from the box_model of its mid's monster template, and
        // gets one opening per event.
        LuaTable monsters = _luaMgr.CallFunction("require", "tmpl.monster")[0] as LuaTable;
        for(int i = 1; i <= boxes.Length; i++){
            LuaTable box = boxes[i] as LuaTable;
            LuaTable events = box["events"] as LuaTable;
            int monsterID = Convert.ToInt32(box["mid"]);
            string boxModel = Convert.ToString((monsters[monsterID] as LuaTable)["box_model"]);
            CreateBox(boxModel, events.Length, BoxType.BT_NORMAL);
        }
    }

    /// <summary>
    /// Loads bj plus the region number only when no background exists, so showing another region
    /// needs DestroyBackground first.
    /// </summary>
    private void LoadBackground(int region) {
        if (_tripleGameBackground == null) {
            _tripleGameBackground = Instantiate (Resources.Load ("prefabs/ditu/bj" + region)) as GameObject;
            _tripleGameBackground.transform.parent = _tripleGameBackgroundParent;
            _tripleGameBackground.transform.localPosition = new Vector3 (0.0f, -0.138f,0.0f);
        }
    }

    private void DestroyBackground() {
        if (_tripleGameBackground != null) {
            Destroy (_tripleGameBackground);
            _tripleGameBackground = null;
        }

    }

    /// <summary>
    /// Per-game reset shared by the start paths. It reads the first-boss flag, resets the UI,
    /// clears hints and selection, and loads the background. It then sets the monster base ID from
    /// region and island, spawns or reactivates the monster, reporting any newly chosen ID, and
    /// resets the chest animations.
    /// </summary>
    private void InitialDataRestart() {

        _firstBoss = Convert.ToBoolean (_playerInfo ["first_boss"]);

        _ui.InitDataOnRestart ();
        _normalGame.RemoveMoveTips ();

        if (_selectedBlock != null) {
            _selectedBlock.StopSelectedEffect();
            _selectedBlock = null;
        }

        int region = Convert.ToInt32(_playerInfo["region"]);
        LoadBackground (region);

         _preMonsterID = GetMonsterConfigID (region, Convert.ToInt32 (_playerInfo ["island"]), 0);
        CreateMonster (true);

        ResetBoxAnimation ();

    }

    /// <summary>
    /// id must be a key in _boxes; otherwise the indexer throws KeyNotFoundException.
    /// </summary>
    private void OpenBoxAnimation(int id) {
        _selectedBoxID = id;
        Debug.Log ("id = " + id);
        Debug.Log ("count = " + _boxes.Count);
        Debug.Log ("_boxes[id] = " + _boxes [id]);
        _boxes [id].model.SetActive (true);
        PlayBoxAnimation (id, BoxAnimation.BA_MOVETOCENTER);
    }

    /// <summary>
    /// A 0.1 upward punch over 0.3 s with 20 vibrations, targeted at Logic's transform.
    /// </summary>
    public void Shake() {
        transform.DOPunchPosition (new Vector3 (0f, 0.1f, 0f), 0.3f, 20);
    }

    private void ResetBoxAnimation() {
        foreach (KeyValuePair<int, MonsterBox> kvp in _boxes) {
            PlayBoxAnimation(kvp.Key, BoxAnimation.BA_NORMAL);
        }
    }

    /// <summary>
    /// Ignores unknown IDs. Move-to-centre also moves the chest: the mask goes on, the whole model
    /// moves to layer 12 and drops from above to y 0.896 over 0.3 s at scale 0.3, then plays
    /// landing. 0.55 s later the moving flag clears, the move-block tutorial advances and OpenBox
    /// runs. Every case then clears the chest's effects and plays its clip, and in queue mode open
    /// is followed by opened.
    /// </summary>
    private void PlayBoxAnimation(int id, BoxAnimation animation, bool isQueue = false) {

        if (!_boxes.ContainsKey (id)) {
            return;
        }
        
        string clip = string.Empty;
        switch (animation) {
        case BoxAnimation.BA_CLICK_O:
            clip = "click-o";
            break;
        case BoxAnimation.BA_NORMAL:
            clip = "normal";
            break;
        case BoxAnimation.BA_MOVETOCENTER:
            clip = "normal";
            
            
            _ui.ShowBlackBG(true);
            
            foreach(Transform trans in _boxes [id].model.GetComponentsInChildren<Transform>()){
                trans.gameObject.layer = 12;
            }
            
            _boxes[id].model.transform.GetComponent<Animation>().Play("down");
            _boxes [id].model.transform.localPosition = new Vector3 (0.57f, 2.278f, -0.581f);
            TTSoundManager.PlaySoundEffect("audios/tt_open_box");
            Sequence mySequence2 = DOTween.Sequence ();
            mySequence2.Insert (0f, _boxes [id].model.transform.DOLocalMoveY (0.896f, 0.3f, false));
            mySequence2.Insert (0f, _boxes [id].model.transform.DOScale (new Vector3 (0.3f, 0.3f, 0.3f), 0f));
            mySequence2.AppendCallback(()=>{
                _boxes [id].model.transform.GetComponent<Animation>().Play("landing");
                Sequence mySequence3 = DOTween.Sequence();
                mySequence3.AppendInterval(0.55f);
                mySequence3.AppendCallback(()=>{
                    _boxIsMovingToCenter = false;

                    if (_newbieGuide.CheckGuideType(NewbieType.NT_MOVEBLOCK)) {
                        _newbieGuide.NextStep();
                    }

                    OpenBox();
                });
            });
            break;
        case BoxAnimation.BA_OPEN:
            clip = "open";
            break;
        case BoxAnimation.BA_OPENED:
            clip = "opened";
            break;
        case BoxAnimation.BA_CLICK:
            clip = "stand";
            break;
        case BoxAnimation.BA_STAND:
            clip = "stand";
            break;
        case BoxAnimation.BA_REMOVE:
            clip = "remove";
            break;
        default:
            break;
        }

        _boxes [id].model.transform.GetComponent<AnimationContrller> ().removeAllEffect ();
        if (isQueue) {
            _boxes [id].model.transform.GetComponent<Animation> ().Play (clip);
            if (clip == "open") {
                _boxes [id].model.transform.GetComponent<Animation> ().PlayQueued ("opened");
            }
        } else {
            _boxes [id].model.transform.GetComponent<Animation> ().Play (clip);
        }
    }

    /// <summary>
    /// Holds one PVP participant. The fields are set only by the constructor.
    /// </summary>
    public class PVPUser{
        public PVPUser(int teamid, int userid, string username, string usericon, int userscore){
            teamID = teamid;
            uid = userid;
            name = username;
            icon = usericon;
            score = userscore;
        }
        
        private int teamID;
        private int uid;
        private string name;
        private string icon;
        private int score;
    }

    public class BoxEventData {
        public BoxEventData(BoxEventID eventID, int value = 0) {
            _eventID = eventID;
            _value = value;
        }
        public BoxEventID EventID {
            get {
                return _eventID;
            }
        }
        public int Value {
            get {
                return _value;
            }
        }
        private BoxEventID _eventID;
        private int _value;
    }
    
    /// <summary>
    /// Remove ignores an index past the end.
    /// </summary>
    public class BoxEventList {
        public List <BoxEventData> eventList = new List <BoxEventData>();
        
        public BoxEventList() {
        }
        
        public void Add(BoxEventID eventID, int value = 0) {
            BoxEventData data = new BoxEventData (eventID, value);
            eventList.Add (data);
        }
        
        public void Remove(int index) {
            if (eventList.Count > index) {
                eventList.RemoveAt(index);
            }
        }
    }
    
    /// <summary>
    /// Every event ID uses the same prefab. The object starts hidden under parent at (0, 1, -0.5)
    /// with scale 0.3 until ShowBoxEventList places it. Euler(Vector3.one) gives a one-degree turn
    /// on each axis.
    /// </summary>
    public class BoxEvent {
        public BoxEvent(BoxEventID eventID, Transform parent, BoxType boxType, int value = 0) {
            this.eventID = eventID;
            this.value = value;
            this.boxType = boxType;
            SetGameObject (eventID, parent);
        }
        public void OnRemove() {
            if (obj == null) {
                return;
            }
            Destroy (obj);
        }
        
        private void SetGameObject(BoxEventID eventID, Transform parent) {
            string prefabPath;
            switch (eventID) {
            case BoxEventID.BE_ATTACK:
                prefabPath = "prefabs/triple_game/BoxEvent";
                break;
            case BoxEventID.BE_STEAL:
                prefabPath = "prefabs/triple_game/BoxEvent";
                break;
            case BoxEventID.BE_GOLD:
                prefabPath = "prefabs/triple_game/BoxEvent";
                break;
            case BoxEventID.BE_SHIELD:
                prefabPath = "prefabs/triple_game/BoxEvent";
                break;
            case BoxEventID.BE_STAMINA:
                prefabPath = "prefabs/triple_game/BoxEvent";
                break;
            default:
                prefabPath = "prefabs/triple_game/BoxEvent";
                break;
            }
            obj = Instantiate(Resources.Load(prefabPath)) as GameObject;
            obj.transform.parent = parent;
            obj.transform.localPosition = new Vector3 (0, 1, -0.5f);
            obj.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
            obj.transform.localRotation =  Quaternion.Euler (Vector3.one);
            obj.SetActive(false);
        }
        public BoxEventID eventID;
        public int value;
        public GameObject obj;
        
        public BoxType boxType = BoxType.BT_NORMAL;
    }
    
    /// <summary>
    /// count is the number of openings left. ResponseOpenBox removes the chest when it reaches 0.
    /// </summary>
    public class MonsterBox {
        public MonsterBox(GameObject obj, string name, int count, BoxType type){
            this.model = obj;
            this.name = name;
            this.count = count;
            this.type = type;
        }
        public GameObject model;
        public string name;
        public int count;
        public BoxType type;
    }
    
    /// <summary>
    /// Stores the score_limit value in score and the score value in boxNum. A monster is a boss
    /// when either refresh limit is non-zero; otherwise both limits stay 0.
    /// </summary>
    public class MonsterConfig {
        public MonsterConfig(int id, string boxModel, string model, int score, int scoreLimit, int count,  int limitMax, int limitMin, int prob, int ttl) {
            this.id = id;
            this.boxModel = boxModel;
            this.model = model;
            this.score = scoreLimit;
            this.boxNum = score;
            this.count = count;
            if (limitMax == 0 && limitMin == 0) {
                this.isBoss = false;
            }
            else { 
                this.isBoss = true;
                this.limitMax = limitMax;
                this.limitMin = limitMin;
            }
            this.prob = prob;
            this.ttl = ttl;
        }
        public int id;
        public string boxModel;
        public string model;
        public int score;
        public int boxNum;
        public int count;
        public bool isBoss;
        public int limitMax;
        public int limitMin;
        public int prob;
        public int ttl;
    };


   

    /// <summary>
    /// Cells waiting to go off in a later Eliminate pass, each with its own delay and type. There
    /// is one entry per position.
    /// </summary>
    public class EliminateQueue{
        
        public List<EliminatePos> list = new List<EliminatePos>();

        public EliminateQueue(){

        }

        public bool CheckListContains(Vector2 pos) {
            foreach (var item in list) {
                if (item.pos == pos) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Moves an entry to newPos only when oldPos is queued and newPos is not, so two entries
        /// never share a cell.
        /// </summary>
        public void SetChangedPos(Vector2 oldPos, Vector2 newPos){
            if(!CheckListContains(oldPos))
                return;

            if(CheckListContains(newPos))
                return;

            foreach(var item in list){
                if(item.pos == oldPos){
                    item.ChangePos(newPos);
                }
            }
        }

        public void Add(Vector2 pos, float delay = 0, EliminateType type = EliminateType.ET_NORMAL) {
            if (CheckListContains (pos)) {
                return;
            }

            var eliPos = new EliminatePos(pos, delay, type);
            list.Add (eliPos);
        }
        public int Count() {
            return list.Count;
        }
        public void Clear() {
            list.Clear ();
        }
    }

    public class SpecialPos {
        public SpecialPos(){
        }
        public BlockType blockType {get; set;}
        public SpecialBlockType specialType {get; set;}
        public Vector2 pos {get; set;}
    };

    /// <summary>
    /// A special-block candidate together with the cells of the run that earned it.
    /// GetEliminateList uses it to drop candidates whose runs overlap.
    /// </summary>
    public class SpecialBlockWithBlocks {
        public SpecialBlockWithBlocks(Vector2 pos, BlockType type, SpecialBlockType speType, List<Vector2> blockList) {
            specialPos.blockType = type;
            specialPos.pos = pos;
            specialPos.specialType = speType;
            foreach (var item in blockList) {
                EliminatePos newPos = new EliminatePos (item);
                blocks.Add (newPos);
            }
        }
        public List <EliminatePos> blocks = new List<EliminatePos> ();
        public SpecialPos specialPos = new SpecialPos ();
        public bool CheckBlocksContains(List <Vector2> blockList) {
            foreach (var item in blocks) {
                if (blockList.Contains (item.pos)) {
                    return true;
                }
            }
            return false;
        }
        public List <Vector2> GetAllPosBlocks() {
            List <Vector2> list = new List<Vector2>();
            foreach (var item in blocks) {
                list.Add (item.pos);
            }
            return list;
        }
    };
    /// <summary>
    /// Holds at most one entry per position: Add keeps the first, and merging skips positions
    /// already present.
    /// </summary>
    public class SpecialBlockList {
        public List <SpecialPos> list = new List<SpecialPos> ();
        public SpecialBlockList() {
        
        }
        public void Add (Vector2 pos, BlockType blockType, SpecialBlockType specialType) {
            foreach (var item in list) {
                if (item.pos == pos) {
                    return;
                }
            }
            SpecialPos specialPos = new SpecialPos ();
            specialPos.blockType = blockType;
            specialPos.pos = pos;
            specialPos.specialType = specialType;
            list.Add (specialPos);
        }
        public void Add(SpecialBlockList other){
            foreach (var item in other.list) {
                if(!CheckListContains(item.pos)){
                    Add (item.pos, item.blockType, item.specialType);
                }
            }
        }
        /// <summary>
        /// Removes the first entry at pos. The break is needed because List.Remove inside foreach
        /// makes the next step throw InvalidOperationException.
        /// </summary>
        public void DeletePos(Vector2 pos){
            if (CheckListContains (pos)) {
                foreach (var item in list) {
                    if (item.pos == pos){
                        list.Remove (item);
                        break;
                    }
                }
            }
        }
        public bool CheckListContains(Vector2 pos) {
            foreach (var item in list) {
                if (item.pos == pos) {
                    return true;
                }
            }
            return false;
        }
    };

    /// <summary>
    /// crossDelay is the shared start of a line blast, raised by GetEliminateListByHori and
    /// GetEliminateListByVer.
    /// </summary>
    public class EliminatePos {
        public EliminatePos(Vector2 pos, float delay = 0, EliminateType type = EliminateType.ET_NORMAL, float crossDelay = 0) {
            this.pos = pos;
            this.delay = delay;
            this.type = type;
            this.crossDelay = crossDelay;
        }
        public Vector2 pos {get; set;}
        public float delay {get; set;}
        public EliminateType type {get; set;}
        public float crossDelay {get; set;}

        public void ChangePos(Vector2 pos){
            this.pos = pos;
        }
    };

    /// <summary>
    /// Cells to clear in one pass. specialList holds the subset whose blocks are special, which the
    /// callers set off.
    /// </summary>
    public class EliminateList{
        public List <EliminatePos> list = new List <EliminatePos> ();
        public List <EliminatePos> specialList = new List <EliminatePos> ();
        public EliminateList() {

        }
        public bool CheckListContains(Vector2 pos) {
            foreach (var item in list) {
                if (item.pos == pos) {
                    return true;
                }
            }
            return false;
        }
        public bool CheckListContains(EliminateList other) {
            foreach (var item in other.list) {
                if (CheckListContains (item.pos)) {
                    return true;
                }
            }
            return false;
        }
        public bool CheckSpecialContains(Vector2 pos) {
            foreach (var item in specialList) {
                if (item.pos == pos) {
                    return true;
                }
            }
            return false;
        }
        public bool CheckSpecialContains(EliminateList other) {
            foreach (var item in other.specialList) {
                if (CheckSpecialContains (item.pos)) {
                    return true;
                }
            }
            return false;
        }
        public int Count() {
            return list.Count;
        }
        /// <summary>
        /// Looks the block up through the singleton. Positions with no block are dropped silently,
        /// and a repeated position keeps its first delay and type.
        /// </summary>
        public void Add(Vector2 pos, float delay = 0, EliminateType type = EliminateType.ET_NORMAL, float crossDelay = 0) {
            var block = _instance.GetBlockWithPos (pos);
            if(block == null){
                return;
            }
            if (!CheckListContains(pos)) {
                var eliPos = new EliminatePos(pos, delay, type, crossDelay);
                list.Add (eliPos);
            }
            if (block.specialType > SpecialBlockType.SBT_NORMAL && !CheckSpecialContains (pos)) {
                var eliPos = new EliminatePos(pos, delay, type, crossDelay);
                specialList.Add (eliPos);
            }
        }
        /// <summary>
        /// Merges by reference: the same EliminatePos objects end up in both lists, so a later
        /// crossDelay change shows in each.
        /// </summary>
        public void Add(EliminateList other) {
            foreach (var item in other.list) {
                if (!CheckListContains (item.pos)) {
                    list.Add (item);
                }
            }
            foreach (var item in other.specialList) {
                if (!CheckSpecialContains (item.pos)) {
                    specialList.Add (item);
                }   
            }
        }
        public List <Vector2> GetAllPosByList() {
            List <Vector2> posList = new List <Vector2> ();
            foreach (var item in list) {
                posList.Add (item.pos);
            }
            return posList;
        }
    };

    public class NewbieConfig{
        public NewbieConfig(){
        }
        
        public int id                   {get; set;}
        public List <int> board         {get; set;}
        public Vector2 startBlock       {get; set;}
        public Vector2 stopBlock        {get; set;}
        public int startIndex           {get; set;}
        public int stopIndex            {get; set;}
        public int guide                {get; set;}
        public int score                {get; set;}
        public NewbieType type          {get; set;}
        public int boxID                {get; set;}


    };

}
