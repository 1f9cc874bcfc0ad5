/*
 * Runs a match-three board on a 1-based grid where x is the column and y the row, keeping two
 * views in step through SetData: _blocksSheet maps the ID x*10+y to a Block, and _blockTypeMatrix
 * holds each cell's type. Swap turns a player move into an EliminateList of cells to clear, with
 * per-cell delays, and a SpecialBlockList of blocks to spawn. Eliminate starts the removals, then
 * a DOTween callback runs CreateSpecialBlock and Drop, and Drop rechecks the moved blocks and
 * calls Eliminate again until a pass finds nothing. _eliminateQueue holds detonations deferred to
 * the next Eliminate pass.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class TripleGame
{
    /// <summary>
    /// Board height and width; valid cells run from 1 to these bounds inclusive, which
    /// IsPosInMatrix and every board loop use.
    /// </summary>
    private readonly int _rowMax;
    private readonly int _columnMax;
    /// <summary>
    /// Spacing between cell centres; CalculatePositonWithPos multiplies the integer cell
    /// coordinates by it, so cell (3,5) sits at local (0.3999, 0.6665, 0).
    /// </summary>
    private float _blockWidth = 0.1333f;
    /// <summary>
    /// Counts clearing passes in the current chain; scoring reads it before it is incremented, and
    /// it is reset to zero once a pass has nothing left to remove.
    /// </summary>
    private int _combo;
    private Transform _parent;
    /// <summary>
    /// Cell ID to block. An entry set to null by SetData(block, 0) marks an emptied cell, which
    /// StartDrop counts as a gap and IsAllBlocksStopAction treats as unsettled.
    /// </summary>
    private Dictionary<int, Block> _blocksSheet;
    /// <summary>
    /// Indexed [y-1, x-1]. BT_EMPTY marks a cleared cell; GetDropCountWithPos and the dead-board
    /// checks read types from here, not from the Block objects.
    /// </summary>
    private BlockType[,] _blockTypeMatrix;
    /// <summary>
    /// Hint frame objects created by SetMoveTips; RemoveMoveTips destroys them and empties the
    /// list.
    /// </summary>
    private List<GameObject> _movetipsList;
    /// <summary>
    /// Seconds the shuffle animation takes; UpsetBlocksPos waits this long before testing the new
    /// layout for a possible move.
    /// </summary>
    private float _upsetTime = 1f;
    /// <summary>
    /// Added before a successful swap starts its eliminations; a rejected swap gives input back
    /// after twice this, 0.4 s.
    /// </summary>
    private float _swapTime = 0.2f;
    /// <summary>
    /// Stagger between successive blocks starting to fall in one column, so the k-th block starts
    /// k*0.01 s after the first.
    /// </summary>
    private float _dropInterval = 0.01f;
    /// <summary>
    /// Divisor in StartDrop's time estimate sqrt(gap/64); a gap of two gives about 0.177 s.
    /// </summary>
    private float _dropAcceleration = 64f;
    /// <summary>
    /// Per-cell step of a row or column sweep: the n-th cell outward from the striped block is due
    /// 0.13*(n-1) s later than the first.
    /// </summary>
    private float _eliminateTimeCross = 0.13f;
    /// <summary>
    /// Extra delay for rainbow eliminations and the per-block stagger of colour combos, where the
    /// k-th matched block is offset by 0.1*k.
    /// </summary>
    private float _crossInterval = 0.1f;
    /// <summary>
    /// Positions whose detonation waits for the next Eliminate pass: second-stage bombs created by
    /// CreateSpecialBlock and blocks made striped by a rainbow-with-striped swap.
    /// </summary>
    private EliminateQueue _eliminateQueue = new EliminateQueue();

    /// <summary>
    /// Allocates empty structures only; StartGame must run before board queries, since
    /// GetBlockWithPos returns null for IDs missing from the sheet.
    /// </summary>
    public TripleGame(int rowMax, int columnMax)
    {
        _rowMax = rowMax;
        _columnMax = columnMax;
        _blocksSheet = new Dictionary<int, Block>();
        _blockTypeMatrix = new BlockType[rowMax, columnMax];
        _movetipsList = new List<GameObject>();
    }

    /// <summary>
    /// Judges only whether the sheet has entries, so null entries left by cleared cells still count
    /// as a started board.
    /// </summary>
    public bool CheckBoardStart()
    {
        if (_blocksSheet.Count > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Deactivates the block objects but keeps the sheet and type matrix, so CheckBoardStart still
    /// reports a board afterward.
    /// </summary>
    public void HideGame()
    {
        foreach (KeyValuePair<int, Block> pair in _blocksSheet)
        {
            if (pair.Value != null)
            {
                pair.Value.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// An empty saved list builds a fresh random board; any other list goes to RecoverBoard, which
    /// does nothing if the list is shorter than rowMax*columnMax. _parent is kept for blocks
    /// spawned later by drops and specials.
    /// </summary>
    public void StartGame(List<int> board, Transform parent)
    {
        _parent = parent;
        if (board.Count <= 0)
        {
            CreateInitialBlocks(parent);
        }
        else
        {
            RecoverBoard(board, parent);
        }
    }

    /// <summary>
    /// Reveals the board in a wave: each block is hidden, then shown with a landing animation after
    /// (column-1)*0.1 + (rowMax-row)*0.05 s, so column 1 of row rowMax starts at zero. The return
    /// value is the delay of the last block scheduled plus 0.5; on a full board with 7 columns and
    /// 9 rows that is 0.6+0.4 = 1.0, giving 1.5.
    /// </summary>
    public float ShowGameEffect()
    {
        float startTime = 0f;
        for (int i = _rowMax; i >= 1; i--)
        {
            for (int j = 1; j <= _columnMax; j++)
            {
                Block block = GetBlockWithPos(j, i);
                if (block == null)
                {
                    continue;
                }
                block.gameObject.SetActive(false);
                startTime = (j - 1) * 0.1f + (_rowMax - i) * 0.05f;
                Sequence seq = DOTween.Sequence();
                seq.SetDelay(startTime).OnComplete(() =>
                {
                    block.gameObject.SetActive(true);
                    block.PlayBlockAnimation(BlockAnimation.BA_LANDING);
                    block.PlayBlockAnimation(BlockAnimation.BA_NORMAL, true);
                });
            }
        }
        return startTime + 0.5f;
    }

    /// <summary>
    /// Returns true when no single swap can make a match; otherwise pos and dir receive the first
    /// movable cell found scanning rows from y=1 upward and columns left to right, ready for
    /// StartMoveTips.
    /// </summary>
    public bool CheckDeadMatrix(ref Vector2 pos, ref EliminateDirection dir)
    {
        if (IsDeadMatrix(ref pos, ref dir))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Builds a hint for the move CheckDeadMatrix found: the two IDs are exchanged in sheet and
    /// matrix, the match at the moved block's new cell is collected, and both IDs are put back,
    /// leaving the board as it was. A missing block at either cell would throw on the blockID read.
    /// The frames appear after 8 s unless RemoveMoveTips runs first.
    /// </summary>
    public void StartMoveTips(Vector2 pos, EliminateDirection dir)
    {
        List<Vector2> posList = new List<Vector2>();
        Block first = GetBlockWithPos(pos);
        Block second = GetBlockWithPos(GetNeighborPos(pos, dir));
        int firstID = first.blockID;
        int secondID = second.blockID;
        SetData(first, secondID);
        SetData(second, firstID);
        FindEliminateList(first.pos, ref posList);
        SetData(first, firstID);
        SetData(second, secondID);
        // A run found by the probe holds at least two cells; the moved block's own cell is then
        // added so it is framed along with them.
        if (posList.Count > 1)
        {
            posList.Add(first.pos);
        }
        SetMoveTips(posList, 8f);
    }

    /// <summary>
    /// Replaces any existing hint frames with one per listed cell that holds a block. Each frame is
    /// parented to its block at a fixed local offset, so it follows that block, and stays hidden
    /// until the delayed callback shows them all together.
    /// </summary>
    public void SetMoveTips(List<Vector2> posList, float delay)
    {
        RemoveMoveTips();
        for (int i = 0; i < posList.Count; i++)
        {
            Block block = GetBlockWithPos(posList[i]);
            if (block == null)
            {
                continue;
            }
            GameObject kuang = Object.Instantiate(Resources.Load("effects/kuang/kuang-prefab")) as GameObject;
            kuang.transform.parent = block.transform;
            kuang.transform.localScale = new Vector3(0.25f, 0.25f, 0.25f);
            kuang.transform.localPosition = new Vector3(0f, 0.083f, 0.1f);
            kuang.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
            kuang.SetActive(false);
            _movetipsList.Add(kuang);
        }
        Sequence seq = DOTween.Sequence();
        // Targeting Logic.Instance.transform is what lets RemoveMoveTips cancel a pending reveal
        // through DOKill on that transform.
        seq.SetTarget(Logic.Instance.transform).SetDelay(delay).OnComplete(() =>
        {
            for (int i = 0; i < _movetipsList.Count; i++)
            {
                GameObject go = _movetipsList[i];
                if (go == null)
                {
                    continue;
                }
                go.SetActive(true);
            }
        });
    }

    /// <summary>
    /// Destroys every hint frame and kills, without completing, all tweens targeted at
    /// Logic.Instance.transform; this cancels a pending reveal but also any other tween using that
    /// target. Each Eliminate pass calls it, so hints disappear once a move resolves.
    /// </summary>
    public void RemoveMoveTips()
    {
        for (int i = 0; i < _movetipsList.Count; i++)
        {
            GameObject go = _movetipsList[i];
            if (go == null)
            {
                continue;
            }
            go.SetActive(false);
            Object.Destroy(go);
        }
        _movetipsList.Clear();
        Logic.Instance.transform.DOKill(false);
    }

    /// <summary>
    /// Shuffles by giving each cell a block drawn at random, without replacement, from the blocks
    /// in the sheet, then retries after the animation if the layout still has no move. It expects a
    /// full, settled board: the sheet must hold exactly rowMax*columnMax live blocks, or the draw
    /// runs out or a null entry reaches UpsetPos.
    /// </summary>
    public void UpsetBlocksPos()
    {
        ixteria.TTSoundManager.PlaySoundEffect("audios/tt_refresh");
        List<Block> blocksList = new List<Block>();
        foreach (KeyValuePair<int, Block> pair in _blocksSheet)
        {
            blocksList.Add(pair.Value);
        }
        for (int i = 1; i <= _rowMax; i++)
        {
            for (int j = 1; j <= _columnMax; j++)
            {
                // Random.Range with int bounds excludes the upper bound, so the index stays inside
                // the shrinking list while it is non-empty.
                int index = Random.Range(0, blocksList.Count);
                Block block = blocksList[index];
                blocksList.RemoveAt(index);
                int blockID = CalculateBlockID(j, i);
                // Overwriting this cell's sheet entry while other blocks still carry old IDs works
                // out because the loop reassigns every cell once, so the sheet is consistent when
                // it ends.
                SetData(block, blockID);
                block.UpsetPos(block.pos, _upsetTime);
            }
        }
        Sequence seq = DOTween.Sequence();
        // A layout with no possible move triggers another full shuffle, repeating until one has a
        // move.
        seq.SetDelay(_upsetTime).OnComplete(() =>
        {
            if (IsDeadMatrix())
            {
                UpsetBlocksPos();
            }
        });
    }

    public Block GetBlockWithPos(float x, float y)
    {
        return GetBlockWithPos((int)x, (int)y);
    }

    public Block GetBlockWithPos(Vector2 pos)
    {
        return GetBlockWithPos((int)pos.x, (int)pos.y);
    }

    /// <summary>
    /// Lookup goes purely through the ID x*10+y, so the result depends only on that sum; an ID with
    /// no entry returns null, as does a cleared cell. The float and Vector2 forms truncate to int
    /// first.
    /// </summary>
    public Block GetBlockWithPos(int x, int y)
    {
        int id = CalculateBlockID(x, y);
        if (!_blocksSheet.ContainsKey(id))
        {
            return null;
        }
        return _blocksSheet[id];
    }

    /// <summary>
    /// Moves a block's record to a new cell, or with id 0 clears the cell it occupies. Clearing
    /// writes BT_EMPTY and a null sheet entry but leaves block.blockID unchanged, which is why
    /// StartDrop clears first and assigns the new ID afterward. With a non-zero id, the type is
    /// written at block.pos as read after blockID is assigned, and whatever the sheet held under id
    /// is overwritten.
    /// </summary>
    public void SetData(Block block, int id)
    {
        if (block == null)
        {
            Debug.LogError("SetData block is null");
            return;
        }
        if (id == 0)
        {
            SetBlockTypeMatrix(block.pos, BlockType.BT_EMPTY);
            SetBlockSheet(block.blockID, null);
            return;
        }
        block.blockID = id;
        SetBlockTypeMatrix(block.pos, block.blockType);
        SetBlockSheet(block.blockID, block);
    }

    /// <summary>
    /// Serialises row by row from y=1, x increasing within a row, the order RecoverBoard reads
    /// back. Each code is type*10000 + special*100 + health, so health and the special value must
    /// stay below 100 to round-trip. Every cell must hold a block, since both lookups are used
    /// without a null check.
    /// </summary>
    public List<int> GetBoard()
    {
        List<int> board = new List<int>();
        for (int i = 1; i <= _rowMax; i++)
        {
            for (int j = 1; j <= _columnMax; j++)
            {
                int cellCode = ((int)GetTypeInMatrixWithPos(j, i)) * 10000 + GetBlockWithPos(j, i).Health + (((int)GetBlockWithPos(j, i).specialType) * 100);
                board.Add(cellCode);
            }
        }
        return board;
    }

    /// <summary>
    /// Handles a player swap. Exchanging IDs first makes the sheet and matrix show the swapped
    /// board, so the searches see the move's result. Two specials combine through
    /// GetSpecialComboList; a rainbow with a plain block clears that block's colour plus any
    /// ordinary match the plain block makes; otherwise both cells are checked for ordinary matches.
    /// </summary>
    public void Swap(Block block1, Block block2)
    {
        // The original cells are captured before the IDs change; the move animations below use
        // them.
        Vector2 pos1 = block1.pos;
        Vector2 pos2 = block2.pos;
        int id1 = block1.blockID;
        int id2 = block2.blockID;
        SetData(block1, id2);
        SetData(block2, id1);
        SpecialBlockList specialList = new SpecialBlockList();
        EliminateList eliminateList = new EliminateList();
        float wait = 0f;
        if (block1.specialType > SpecialBlockType.SBT_NORMAL && block2.specialType > SpecialBlockType.SBT_NORMAL)
        {
            GetSpecialComboList(block1.pos, block2.pos, ref eliminateList, ref specialList);
        }
        else if (block1.specialType == SpecialBlockType.SBT_COLOR)
        {
            EliminatePos pos = new EliminatePos(block1.pos);
            List<SpecialBlockWithBlocks> listSpecial = new List<SpecialBlockWithBlocks>();
            FindEliminateList(block2.pos, ref eliminateList, ref specialList, ref listSpecial);
            // block2 is passed as the colour source, so the rainbow clears every block of block2's
            // type.
            GetSpecialEliminateList(pos, ref eliminateList, ref specialList, block2);
        }
        else if (block2.specialType == SpecialBlockType.SBT_COLOR)
        {
            EliminatePos pos = new EliminatePos(block2.pos);
            List<SpecialBlockWithBlocks> listSpecial = new List<SpecialBlockWithBlocks>();
            FindEliminateList(block1.pos, ref eliminateList, ref specialList, ref listSpecial);
            GetSpecialEliminateList(pos, ref eliminateList, ref specialList, block1);
        }
        else
        {
            EliminateList fakeList = new EliminateList();
            fakeList.Add(block1);
            fakeList.Add(block2);
            wait = GetEliminateList(fakeList, ref eliminateList, ref specialList, true);
        }
        // A swap also counts when nothing was listed but _eliminateQueue is non-empty, which is
        // how the rainbow-with-striped combo reports its queued blocks.
        if (eliminateList.Count() != 0 || _eliminateQueue.Count() != 0)
        {
            block1.Move(pos1);
            block2.Move(pos2);
            Logic.Instance.AddStaminaUsed();
            // Eliminations start after the swap animation plus the wait GetEliminateList returned.
            wait += _swapTime;
            Sequence seq = DOTween.Sequence();
            seq.SetDelay(wait).OnComplete(() =>
            {
                Eliminate(eliminateList, specialList);
            });
            return;
        }
        // No match: the IDs go back so sheet and matrix describe the board before the move, and
        // both blocks animate out and back.
        SetData(block1, id1);
        SetData(block2, id2);
        block1.MoveAndBack(pos2);
        block2.MoveAndBack(pos1);
        Sequence seq1 = DOTween.Sequence();
        seq1.SetDelay(_swapTime).OnComplete(() =>
        {
            block1.PlayBlockAnimation(BlockAnimation.BA_NORMAL, true);
        });
        Sequence seq2 = DOTween.Sequence();
        seq2.SetDelay(_swapTime * 2f).OnComplete(() =>
        {
            Logic.Instance.SetForbiddenInput(false);            
        });
    }

    /// <summary>
    /// One pass of a clearing chain. With nothing to clear and nothing queued, it reports the chain
    /// length as _combo - 1, because each clearing pass increments the counter, and resets it.
    /// Queued detonations are folded in first: each queued cell is expanded as a special trigger,
    /// merged with the current lists, and the method calls itself on the combined result.
    /// </summary>
    private void Eliminate(EliminateList eliminateList, SpecialBlockList specialList = null)
    {
        RemoveMoveTips();
        if (eliminateList.Count() == 0 && _eliminateQueue.Count() == 0)
        {
            Logic.Instance.SetComboTips(_combo - 1);
            _combo = 0;
            return;
        }
        if (_eliminateQueue.Count() != 0)
        {
            EliminateList newEliminate = new EliminateList();
            SpecialBlockList newSpecial = new SpecialBlockList();
            EliminateList queueList = new EliminateList();
            foreach (EliminatePos pos in _eliminateQueue.list)
            {
                Block block = GetBlockWithPos(pos.pos);
                // Queued entries keep their own delay and type, which become the start time of the
                // sweep each trigger causes; a queued cell with no block is dropped by
                // EliminateList.Add's null check.
                queueList.Add(block, pos.delay, pos.type);
            }

            newEliminate.Add(eliminateList);
            newSpecial.Add(specialList);
            GetEliminateList(queueList, ref newEliminate, ref newSpecial, false);
            // Clearing before the recursive call lets that call take the normal path instead of
            // folding the same queue again.
            _eliminateQueue.Clear();
            Eliminate(newEliminate, newSpecial);
            return;
        }
        float time = 0f;
        // Each listed block starts its removal with its delay, type and cross delay, and the pass
        // waits for the longest duration returned; cells whose block is already gone are skipped.
        foreach (EliminatePos pos in eliminateList.list)
        {
            Block block = GetBlockWithPos(pos.pos);
            if (block == null)
            {
                continue;
            }

            // Parabola removal is chosen from game state only: stage games with a stamina rate
            // above 1.
            bool parabola = false;
            if (Logic.Instance.GetStaminaRate() > 1 && Logic.Instance.GameType == GameType.GT_STAGE)
            {
                parabola = true;
            }
            float delay = block.StartEliminate(pos.delay, pos.type, pos.crossDelay, parabola);
            // Scoring uses the count before this pass increments it, so the first pass of a move
            // scores with 0.
            Logic.Instance.AddEliminateScore(_combo, pos.type);
            if (time < delay)
            {
                time = delay;
            }
        }
        _combo++;

        Sequence seq = DOTween.Sequence();
        // Specials are created before the drop so they occupy their cleared cells and are not
        // counted as gaps; this runs 0.1 s after the slowest removal.
        seq.SetDelay(time + 0.1f).OnComplete(() =>
        {
            if (specialList != null)
            {
                CreateSpecialBlock(specialList);
            }
            Drop(eliminateList);
        });
    }

    /// <summary>
    /// Refills the columns touched by eliminateList, then, after the longest column's drop time,
    /// checks every moved or new block for fresh matches and feeds the result into another
    /// Eliminate pass. When that check finds nothing, every block is idle and nothing is queued,
    /// Logic.Instance.EliminateEnd runs after the check's returned wait.
    /// </summary>
    private void Drop(EliminateList eliminateList)
    {
        List<int> columnList = new List<int>();
        foreach (EliminatePos pos in eliminateList.list)
        {
            int x = (int)pos.pos.x;
            if (columnList.Contains(x))
            {
                continue;
            }
            columnList.Add(x);
        }
        EliminateList dropCheckList = new EliminateList();
        float time = 0f;
        // Shared across all columns so the scripted newbie sequence continues from one column to
        // the next, starting at 1.
        int blockNum = 1;
        foreach (int x in columnList)
        {
            float dropTime = StartDrop(x, ref dropCheckList, ref blockNum);
            if (time < dropTime)
            {
                time = dropTime;
            }
        }
        Sequence seq = DOTween.Sequence();
        seq.SetDelay(time).OnComplete(() =>
        {
            SpecialBlockList specialList = new SpecialBlockList();
            EliminateList nextEliminateList = new EliminateList();
            float waitEli = GetEliminateList(dropCheckList, ref nextEliminateList, ref specialList);
            Eliminate(nextEliminateList, specialList);
            // Eliminate with empty lists has already ended the combo; this adds the end-of-move
            // signal only once the board is settled, and empty cells count as unsettled because
            // IsAllBlocksStopAction rejects null entries.
            if (nextEliminateList.Count() == 0 && IsAllBlocksStopAction() && _eliminateQueue.Count() == 0)
            {
                Sequence seq1 = DOTween.Sequence();
                seq1.SetDelay(waitEli).OnComplete(() =>
                {
                    Logic.Instance.EliminateEnd(false);
                });
            }
        });
    }

    /// <summary>
    /// Compacts one column and spawns its refills. Blocks are visited from y=1 upward; each falls
    /// by the number of BT_EMPTY cells below it, and moving a block empties its old cell for the
    /// blocks above. Example, 5 rows with cells 1 and 2 cleared: the block at 3 falls 2 to 1, the
    /// one at 4 falls 2 to 2, the one at 5 falls 2 to 3, and blank ends at 2. Cleared cells must be
    /// null in the sheet and BT_EMPTY in the matrix, as SetData(block, 0) leaves them.
    /// </summary>
    private float StartDrop(int x, ref EliminateList dropCheckList, ref int blockNum)
    {
        // Starts at the column height and loses one per present block, ending as the number of new
        // blocks needed.
        int blank = _rowMax;
        int delay = 0;
        for (int y = 1; y <= _rowMax; y++)
        {
            Block block = GetBlockWithPos(x, y);
            if (block == null)
            {
                continue;
            }
            int dropCount = GetDropCountWithPos(block.pos);
            if (dropCount > 0)
            {
                // If a queued bomb falls, its queue entry moves to the new cell so the deferred
                // detonation follows the block.
                bool hasAdd = _eliminateQueue.CheckListContains(block.pos);
                Vector2 pos = block.pos;
                // Clearing the old cell before assigning the new ID keeps the matrix from showing
                // the block in two cells.
                SetData(block, 0);
                int newID = CalculateBlockID(block.pos.x, block.pos.y - dropCount);
                SetData(block, newID);
                if (hasAdd)
                {
                    _eliminateQueue.SetChangedPos(pos, block.pos);
                }
                // delay counts blocks started in this column, moved and new alike, so starts are
                // staggered 0.01 s apart.
                block.Drop(dropCount, delay * _dropInterval);
                delay++;
                dropCheckList.Add(block);
            }
            blank--;
        }
        for (int i = 1; i <= blank; i++)
        {
            // New blocks are created above the board at rows rowMax+1 to rowMax+blank and given
            // IDs blank rows lower; with blank = 2 on a 5-row board, those made at y = 6 and 7
            // take cells 4 and 5.
            Vector2 pos = new Vector2(x, _rowMax + i);
            // Random.Range(1, 7) gives an int from 1 to 6, the range of random types used
            // throughout.
            BlockType type = (BlockType)Random.Range(1, 7);
            if (Logic.Instance.CheckHelpStatus())
            {
                //帮助
                BlockType helpType = Logic.Instance.GetHelpType();
                if (helpType == BlockType.BT_EMPTY)
                {
                    helpType = type;
                    Logic.Instance.SetHelpBlock(helpType);
                }
                // percent runs 1 to 100, so a help percent of 30 picks the help type on draws 1 to
                // 29. Otherwise otherType from 1 to 5 is shifted past the help type: with help
                // type 3, draws 1 and 2 stay while 3, 4, 5 become 4, 5, 6, so the other five types
                // are equally likely and the help type is excluded.
                int percent = Random.Range(1, 101);
                if (percent < Logic.Instance.GetHelpPercent())
                {
                    type = helpType;
                }
                else
                {
                    int otherType = Random.Range(1, 6);
                    if (otherType >= (int)helpType)
                    {
                        otherType++;
                    }
                    type = (BlockType)otherType;
                }
            }
            if (Logic.Instance.GetNewbieGuide().CheckGuideStatus() && Logic.Instance.GetNewbieGuide().CheckGuideType(NewbieType.NT_ONESTEP))
            {
                BlockType newbieType = Logic.Instance.GetNewbieGuide().GetNewBlockType(blockNum);
                // A scripted type is used only when it lies strictly between BT_EMPTY and
                // BT_BLOCK_CROSS_H in enum order, and only then does blockNum advance.
                if (newbieType > BlockType.BT_EMPTY && newbieType < BlockType.BT_BLOCK_CROSS_H)
                {
                    type = newbieType;
                    blockNum++;
                }
            }
            Block block = CreateBlock(pos, type, _parent).GetComponent<Block>();
            int newID = CalculateBlockID(block.pos.x, block.pos.y - blank);
            SetData(block, newID);
            block.Drop(blank, delay * _dropInterval);
            delay++;
            dropCheckList.Add(block);
        }
        // Duration estimate: sqrt(blank/64) for the refill fall plus the stagger of the last block
        // started. With blank = 2 and five blocks started, sqrt(0.03125) ≈ 0.177 plus 4*0.01 gives
        // about 0.217 s. A column where nothing moves yields -0.01, which Drop's maximum against 0
        // absorbs.
        float dropTime = Mathf.Sqrt(blank / _dropAcceleration) + (delay - 1) * _dropInterval;
        return dropTime;
    }

    /// <summary>
    /// Spawns recorded specials into their cleared cells; a cell that still holds a block is
    /// skipped and its pending special dropped. Second-stage bombs are also queued, so they
    /// detonate when Drop's recheck calls Eliminate.
    /// </summary>
    private void CreateSpecialBlock(SpecialBlockList specialList)
    {
        foreach (SpecialPos posSpecial in specialList.list)
        {
            Block block = GetBlockWithPos(posSpecial.pos);
            if (block != null)
            {
                continue;
            }
            Block newBlock = CreateBlock(posSpecial.pos, posSpecial.blockType, _parent, posSpecial.specialType);
            if (newBlock.specialType == SpecialBlockType.SBT_BOOM_SECOND_3 || newBlock.specialType == SpecialBlockType.SBT_BOOM_SECOND_5)
            {
                _eliminateQueue.Add(newBlock.pos);
            }
            // CreateBlock already set blockID from the cell; passing it back through SetData
            // writes the type matrix and sheet entry.
            SetData(newBlock, newBlock.blockID);
            Logic.Instance.PlayCreateSpecialBlockMusic(newBlock.specialType);
        }
    }

    /// <summary>
    /// Collects what a set of cells clears. With isCheck true each cell with a block is tested for
    /// a match; specials caught in the match are expanded through GetSpecialEliminateList unless
    /// already listed, and the match is merged. With isCheck false each cell is treated directly as
    /// a special trigger, the mode Eliminate uses for queued detonations.
    /// </summary>
    private float GetEliminateList(EliminateList checkPosList, ref EliminateList eliminateList, ref SpecialBlockList specialBlockList, bool isCheck = true)
    {
        List<SpecialBlockWithBlocks> speBlocksList = new List<SpecialBlockWithBlocks>();
        float time = 0f;
        foreach (EliminatePos pos in checkPosList.list)
        {
            Vector2 currentPos = pos.pos;
            EliminateList elim = new EliminateList();
            Block block = GetBlockWithPos(currentPos);
            if (block == null)
            {
                continue;
            }
            if (isCheck && FindEliminateList(currentPos, ref elim, ref specialBlockList, ref speBlocksList))
            {
                foreach (EliminatePos specialPos in elim.specialList)
                {
                    Block specialBlock = GetBlockWithPos(specialPos.pos);
                    if (specialBlock == null)
                    {
                        continue;
                    }
                    if (eliminateList.CheckListContains(specialPos.pos))
                    {
                        continue;
                    }
                    GetSpecialEliminateList(specialPos, ref eliminateList, ref specialBlockList);
                }
                eliminateList.Add(elim);
            }
            else if (!isCheck)
            {
                GetSpecialEliminateList(pos, ref eliminateList, ref specialBlockList);
            }
        }
        // Several checked cells can describe one run and each propose a special. Proposals are
        // settled in priority rainbow, bomb, striped: one whose source cells overlap cells claimed
        // by an earlier one is removed from specialBlockList, otherwise its cells are claimed.
        // Example: checking (2,1) and (3,1) of a row running x=2 to 5 proposes striped blocks at
        // both, with sources {3,4,5} and {2,4,5}; the second overlaps at 4 and 5 and is dropped.
        List<Vector2> delPosList = new List<Vector2>();
        List<SpecialBlockWithBlocks> colorSpeList = new List<SpecialBlockWithBlocks>();
        List<SpecialBlockWithBlocks> boomSpeList = new List<SpecialBlockWithBlocks>();
        List<SpecialBlockWithBlocks> crossSpeList = new List<SpecialBlockWithBlocks>();
        foreach (SpecialBlockWithBlocks block in speBlocksList)
        {
            if (block.specialPos.specialType == SpecialBlockType.SBT_COLOR)
            {
                colorSpeList.Add(block);
            }
            else if (block.specialPos.specialType == SpecialBlockType.SBT_BOOM_FIRST_3)
            {
                boomSpeList.Add(block);
            }
            else if (block.specialPos.specialType == SpecialBlockType.SBT_CROSS_H || block.specialPos.specialType == SpecialBlockType.SBT_CROSS_V)
            {
                crossSpeList.Add(block);
            }
        }
        foreach (SpecialBlockWithBlocks block in colorSpeList)
        {
            if (block.CheckBlocksContains(delPosList) && specialBlockList.CheckListContains(block.specialPos.pos))
            {
                specialBlockList.DeletePos(block.specialPos.pos);
            }
            else
            {
                delPosList.AddRange(block.GetAllPosBlocks());
            }
        }
        foreach (SpecialBlockWithBlocks block in boomSpeList)
        {
            if (block.CheckBlocksContains(delPosList) && specialBlockList.CheckListContains(block.specialPos.pos))
            {
                specialBlockList.DeletePos(block.specialPos.pos);
            }
            else
            {
                delPosList.AddRange(block.GetAllPosBlocks());
            }
        }
        foreach (SpecialBlockWithBlocks block in crossSpeList)
        {
            if (block.CheckBlocksContains(delPosList) && specialBlockList.CheckListContains(block.specialPos.pos))
            {
                specialBlockList.DeletePos(block.specialPos.pos);
            }
            else
            {
                delPosList.AddRange(block.GetAllPosBlocks());
            }
        }
        return time;
    }

    /// <summary>
    /// Resolves a swap of two specials, using both blocks at their post-swap cells. Each branch
    /// changes the special types it consumes and rewrites them through SetData, and puts its sweep
    /// results in checkList; afterwards checkList is merged and each special it hit is chained
    /// through GetSpecialEliminateList. A pair matching no branch, such as two second-stage bombs,
    /// lists nothing, so Swap rejects it unless the queue is non-empty.
    /// </summary>
    private void GetSpecialComboList(Vector2 first, Vector2 second, ref EliminateList eliminateList, ref SpecialBlockList specialList)
    {
        Block block1 = GetBlockWithPos(first);
        Block block2 = GetBlockWithPos(second);
        if (block1 == null || block2 == null || block1.specialType == SpecialBlockType.SBT_NORMAL || block2.specialType == SpecialBlockType.SBT_NORMAL)
        {
            return;
        }

        EliminatePos pos1 = new EliminatePos(first);
        EliminatePos pos2 = new EliminatePos(second);
        List<Vector2> ignorePosList = new List<Vector2>();
        EliminateList checkList = new EliminateList();
        if (block1.specialType >= SpecialBlockType.SBT_CROSS_H && block1.specialType <= SpecialBlockType.SBT_CROSS_V && block2.specialType >= SpecialBlockType.SBT_CROSS_H && block2.specialType <= SpecialBlockType.SBT_CROSS_V)
        {
            // Two striped blocks: block1 becomes a cross clearing its whole row and column, and
            // block2, reset to plain first, lies in one of those lines as a neighbour and is swept
            // without being chained.
            ignorePosList.Add(pos1.pos);
            block1.specialType = SpecialBlockType.SBT_CROSS;
            block2.specialType = SpecialBlockType.SBT_NORMAL;
            SetData(block2, block2.blockID);
            GetEliminateListByHori(pos1, eliminateList, ref checkList, ignorePosList);
            GetEliminateListByVer(pos1, eliminateList, ref checkList, ignorePosList);
            eliminateList.Add(block1);
        }
        else if ((block1.specialType == SpecialBlockType.SBT_BOOM_FIRST_3 && (block2.specialType == SpecialBlockType.SBT_CROSS_V || block2.specialType == SpecialBlockType.SBT_CROSS_H)) ||
            ((block1.specialType == SpecialBlockType.SBT_CROSS_V || block1.specialType == SpecialBlockType.SBT_CROSS_H) && block2.specialType == SpecialBlockType.SBT_BOOM_FIRST_3))
        {
            // Striped with bomb: rows through the cells above and below block1 and columns through
            // the cells left and right of it are swept, plus block1's own row and column, clearing
            // a band three cells wide each way. block1 becomes SBT_CROSS_T and block2 plain.
            EliminateList verList = new EliminateList();
            for (int i = 0; i < 3; i++)
            {
                Block block = GetBlockWithPos(first.x, first.y + i - 1);
                if (block != null && !ignorePosList.Contains(block.pos) && block != block1)
                {
                    verList.Add(block);
                }
            }
            EliminateList horList = new EliminateList();
            for (int i = 0; i < 3; i++)
            {
                Block block = GetBlockWithPos(first.x + i - 1, first.y);
                if (block != null && !ignorePosList.Contains(block.pos) && block != block1)
                {
                    horList.Add(block);
                }
            }
            for (int i = 0; i < verList.Count(); i++)
            {
                GetEliminateListByHori(verList.list[i], eliminateList, ref checkList, ignorePosList);
            }
            for (int i = 0; i < horList.Count(); i++)
            {
                GetEliminateListByVer(horList.list[i], eliminateList, ref checkList, ignorePosList);
            }
            GetEliminateListByHori(pos1, eliminateList, ref checkList, ignorePosList);
            GetEliminateListByVer(pos1, eliminateList, ref checkList, ignorePosList);
            block1.specialType = SpecialBlockType.SBT_CROSS_T;
            SetData(block1, block1.blockID);
            block2.specialType = SpecialBlockType.SBT_NORMAL;
            SetData(block2, block2.blockID);
            eliminateList.Add(block1);
            eliminateList.Add(block2);
        }
        else if (block1.specialType == SpecialBlockType.SBT_BOOM_FIRST_3 && block2.specialType == SpecialBlockType.SBT_BOOM_FIRST_3)
        {
            // Two bombs: each clears a 5x5 square, ignoring both bomb cells. Both are still
            // first-stage when swept, so each records a SBT_BOOM_SECOND_5 at its own cell for
            // CreateSpecialBlock.
            ignorePosList.Add(first);
            ignorePosList.Add(second);
            GetEliminateListByBoom(pos1, eliminateList, ref checkList, ref specialList, SpecialBlockType.SBT_BOOM_FIRST_5, ignorePosList);
            GetEliminateListByBoom(pos2, eliminateList, ref checkList, ref specialList, SpecialBlockType.SBT_BOOM_FIRST_5, ignorePosList);
            block1.specialType = SpecialBlockType.SBT_BOOM_FIRST_5;
            SetData(block1, block1.blockID);
            block2.specialType = SpecialBlockType.SBT_BOOM_FIRST_5;
            SetData(block2, block2.blockID);
            eliminateList.Add(block1);
            eliminateList.Add(block2);
            Logic.Instance.StartMissile();
        }
        else if ((block1.specialType == SpecialBlockType.SBT_BOOM_FIRST_3 && block2.specialType == SpecialBlockType.SBT_COLOR) ||
            (block2.specialType == SpecialBlockType.SBT_BOOM_FIRST_3 && block1.specialType == SpecialBlockType.SBT_COLOR))
        {
            // Bomb with rainbow: which block is the rainbow is decided by blockType. The rainbow
            // is listed, each block of the bomb's colour becomes a bomb and explodes in turn, and
            // the rainbow is reset to plain.
            if (block1.blockType != BlockType.BT_BLOCK_COLOR)
            {
                eliminateList.Add(block2);
                GetColorEliminateWithBoom(second, block1, ref checkList, ref specialList);
                block2.specialType = SpecialBlockType.SBT_NORMAL;
                SetData(block2, block2.blockID);
            }
            else
            {
                eliminateList.Add(block1);
                GetColorEliminateWithBoom(first, block2, ref checkList, ref specialList);
                block1.specialType = SpecialBlockType.SBT_NORMAL;
                SetData(block1, block1.blockID);
            }
            Logic.Instance.StartMissile();
        }
        else if (((block1.specialType == SpecialBlockType.SBT_CROSS_V || block1.specialType == SpecialBlockType.SBT_CROSS_H) && block2.specialType == SpecialBlockType.SBT_COLOR) ||
            ((block2.specialType == SpecialBlockType.SBT_CROSS_V || block2.specialType == SpecialBlockType.SBT_CROSS_H) && block1.specialType == SpecialBlockType.SBT_COLOR))
        {
            // Striped with rainbow: each block of the striped block's colour is made striped and
            // queued in _eliminateQueue rather than listed, so only the rainbow is listed here and
            // the rest are expanded when Eliminate folds the queue.
            if (block1.blockType != BlockType.BT_BLOCK_COLOR)
            {
                GetColorEliminateWithCross(second, block1);
                block2.specialType = SpecialBlockType.SBT_NORMAL;
                SetData(block2, block2.blockID);
                eliminateList.Add(block2);
            }
            else
            {
                GetColorEliminateWithCross(first, block2);
                block1.specialType = SpecialBlockType.SBT_NORMAL;
                SetData(block1, block1.blockID);
                eliminateList.Add(block1);
            }
        }
        else if (block1.specialType == SpecialBlockType.SBT_COLOR && block2.specialType == SpecialBlockType.SBT_COLOR)
        {
            // Two rainbows: block2's cell is rewritten as BT_EMPTY in the matrix, the other blocks
            // are listed in widening squares around block1, and block1 is reset to plain.
            eliminateList.Add(block1);
            eliminateList.Add(block2);
            block2.specialType = SpecialBlockType.SBT_NORMAL;
            block2.blockType = BlockType.BT_EMPTY;
            SetData(block2, block2.blockID);
            GetEliminateListByAll(first, ref eliminateList, ignorePosList);
            block1.specialType = SpecialBlockType.SBT_NORMAL;
            SetData(block1, block1.blockID);
            Logic.Instance.StartMissile();
        }
        eliminateList.Add(checkList);

        foreach (EliminatePos item in checkList.specialList)
        {
            Block block = GetBlockWithPos(item.pos);
            if (block == null)
            {
                continue;
            }
            if (block.specialType > SpecialBlockType.SBT_NORMAL)
            {
                GetSpecialEliminateList(item, ref eliminateList, ref specialList);
            }
        }
    }

    /// <summary>
    /// Expands one special trigger: the block at specialPos selects its sweep by current special
    /// type, the block itself is listed with the trigger's delay unless already listed, and each
    /// special hit is expanded the same way; a plain block just lists itself. Merging checkList
    /// before recursing, with every sweep skipping listed cells, keeps the chain from revisiting
    /// them. color gives the rainbow's target colour, or null for a random one.
    /// </summary>
    private void GetSpecialEliminateList(EliminatePos specialPos, ref EliminateList eliminateList, ref SpecialBlockList specialList, Block color = null)
    {
        Block block = GetBlockWithPos(specialPos.pos);
        if (block == null)
        {
            return;
        }
        EliminateList checkList = new EliminateList();
        if (block.specialType == SpecialBlockType.SBT_BOOM_FIRST_3 || block.specialType == SpecialBlockType.SBT_BOOM_SECOND_3)
        {
            GetEliminateListByBoom(specialPos, eliminateList, ref checkList, ref specialList);
        }
        else if (block.specialType == SpecialBlockType.SBT_BOOM_FIRST_5 || block.specialType == SpecialBlockType.SBT_BOOM_SECOND_5)
        {
            GetEliminateListByBoom(specialPos, eliminateList, ref checkList, ref specialList, SpecialBlockType.SBT_BOOM_FIRST_5);
        }
        else if (block.specialType == SpecialBlockType.SBT_CROSS_H)
        {
            GetEliminateListByHori(specialPos, eliminateList, ref checkList);
        }
        else if (block.specialType == SpecialBlockType.SBT_CROSS_V)
        {
            GetEliminateListByVer(specialPos, eliminateList, ref checkList);
        }
        else if (block.specialType == SpecialBlockType.SBT_COLOR)
        {
            GetEliminateListByColor(specialPos, eliminateList, ref checkList, color);
        }
        eliminateList.Add(block, specialPos.delay);
        eliminateList.Add(checkList);
        foreach (EliminatePos pos in checkList.specialList)
        {
            Block hitBlock = GetBlockWithPos(pos.pos);
            if (hitBlock == null)
            {
                continue;
            }
            if (hitBlock.specialType > SpecialBlockType.SBT_NORMAL)
            {
                GetSpecialEliminateList(pos, ref eliminateList, ref specialList);
            }
        }
    }

    /// <summary>
    /// Lists each block of one colour, taken from color or drawn from 1 to 6 when null, at 1.3 +
    /// 0.1 + the trigger's delay, so a trigger at 0 removes them at 1.4 s. Cells already listed,
    /// queued or ignored are skipped, and each listed cell is also registered on the rainbow block
    /// through AddColorEliminatePosList.
    /// </summary>
    private void GetEliminateListByColor(EliminatePos colorPos, EliminateList oldList, ref EliminateList eliminateList, Block color, List<Vector2> ignorePosList = null)
    {
        Block block = GetBlockWithPos(colorPos.pos);
        if (block == null)
        {
            return;
        }
        BlockType type;
        if (color == null)
        {
            type = (BlockType)Random.Range(1, 7);
        }
        else
        {
            type = color.blockType;
        }
        int delayTime = 0;
        for (int i = 1; i <= _rowMax; i++)
        {
            for (int j = 1; j <= _columnMax; j++)
            {
                Vector2 pos = new Vector2(j, i);
                Block currentBlock = GetBlockWithPos(pos);
                if (currentBlock != null && currentBlock.blockType == type && !oldList.CheckListContains(pos) && !_eliminateQueue.CheckListContains(pos))
                {
                    if (ignorePosList == null)
                    {
                        eliminateList.Add(currentBlock, 1.3f + _crossInterval + colorPos.delay, EliminateType.ET_COLOR);
                        block.AddColorEliminatePosList(pos);
                        delayTime++;
                    }
                    else if (!ignorePosList.Contains(pos))
                    {
                        eliminateList.Add(currentBlock, 1.3f + _crossInterval + colorPos.delay, EliminateType.ET_COLOR);
                        block.AddColorEliminatePosList(pos);
                        delayTime++;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Lists every block except pos and ignored cells in growing squares around pos; a cell keeps
    /// the delay of the first square that contains it, since EliminateList.Add ignores repeats.
    /// Chebyshev distance 1 gets 1.0 s, 2 gets 1.35 s, 3 gets 1.7 s. The radius reaches max(rowMax,
    /// columnMax) - 1, covering the board even from a corner. ignoreList must not be null.
    /// </summary>
    private float GetEliminateListByAll(Vector2 pos, ref EliminateList eliminateList, List<Vector2> ignoreList)
    {
        float max = 0f;
        Block block = GetBlockWithPos(pos);
        if (block == null)
        {
            return max;
        }
        int delay = 0;
        for (int i = 1; i < _rowMax || i < _columnMax; i++)
        {
            for (int x = (int)pos.x - i; x <= (int)pos.x + i; x++)
            {
                for (int y = (int)pos.y - i; y <= (int)pos.y + i; y++)
                {
                    Block blockCurrent = GetBlockWithPos(x, y);
                    if (blockCurrent != null)
                    {
                        if (ignoreList.Contains(blockCurrent.pos) || blockCurrent.pos == pos)
                        {
                            continue;
                        }
                        eliminateList.Add(blockCurrent, 0.35f * delay + 1f, EliminateType.ET_COLOR);
                    }
                }
            }
            if (max < 0.5f * delay)
            {
                max = 0.5f * delay;
            }
            delay++;
        }
        return max;
    }

    /// <summary>
    /// Makes each plain block of the target colour striped, horizontal or vertical at random from
    /// SBT_CROSS_H through SBT_CROSS_V, while existing specials keep their type. Each matching
    /// block is rewritten through SetData and queued with delay 2 + 0.1*k for the k-th found in row
    /// order, counting from 0, and registered on the rainbow at 0.6 + 0.1*k; nothing is listed
    /// directly.
    /// </summary>
    private void GetColorEliminateWithCross(Vector2 pos, Block color)
    {
        Block block = GetBlockWithPos(pos);
        if (block == null)
        {
            return;
        }
        BlockType type;
        if (color == null)
        {
            type = (BlockType)Random.Range(1, 7);
        }
        else
        {
            type = color.blockType;
        }
        int delayTime = 0;
        for (int i = 1; i <= _rowMax; i++)
        {
            for (int j = 1; j <= _columnMax; j++)
            {
                Vector2 posBlock = new Vector2(j, i);
                Block currentBlock = GetBlockWithPos(posBlock);
                if (currentBlock != null && currentBlock.blockType == type)
                {
                    if (currentBlock.specialType == SpecialBlockType.SBT_NORMAL)
                    {
                        SpecialBlockType crossType = (SpecialBlockType)Random.Range((int)SpecialBlockType.SBT_CROSS_H, (int)SpecialBlockType.SBT_CROSS_V + 1);
                        currentBlock.specialType = crossType;
                        currentBlock.SetSpecialBlockEffect(crossType, 0.6f, true);
                    }
                    SetData(currentBlock, currentBlock.blockID);
                    _eliminateQueue.Add(currentBlock.pos, _crossInterval * delayTime + 2, EliminateType.ET_COLOR);
                    block.AddColorEliminatePosList(currentBlock.pos, _crossInterval * delayTime + 0.6f);
                    delayTime++;
                }
            }
        }
    }

    /// <summary>
    /// Each unlisted block of the target colour becomes a first-stage bomb if plain, explodes its
    /// 3x3 square due at 2 + 0.1*k (neighbours 0.4 later, so k = 2 gives 2.2 and 2.6), and is
    /// listed itself. Passing eliminateList as both old and output list makes each explosion skip
    /// cells earlier ones claimed, and each explosion from a block not already second-stage records
    /// a second-stage bomb at its cell.
    /// </summary>
    private void GetColorEliminateWithBoom(Vector2 pos, Block color, ref EliminateList eliminateList, ref SpecialBlockList specialList)
    {
        Block block = GetBlockWithPos(pos);
        if (block == null)
        {
            return;
        }
        BlockType type;
        if (color == null)
        {
            type = (BlockType)Random.Range(1, 7);
        }
        else
        {
            type = color.blockType;
        }
        int delayTime = 0;
        for (int i = 1; i <= _rowMax; i++)
        {
            for (int j = 1; j <= _columnMax; j++)
            {
                Vector2 posBlock = new Vector2(j, i);
                Block currentBlock = GetBlockWithPos(posBlock);
                if (currentBlock != null && currentBlock.blockType == type && !eliminateList.CheckListContains(posBlock))
                {
                    if (currentBlock.specialType == SpecialBlockType.SBT_NORMAL)
                    {
                        currentBlock.specialType = SpecialBlockType.SBT_BOOM_FIRST_3;
                        currentBlock.SetSpecialBlockEffect(SpecialBlockType.SBT_BOOM_FIRST_3, 0.6f, true);
                        SetData(currentBlock, currentBlock.blockID);
                    }
                    EliminatePos currentPos = new EliminatePos(posBlock, _crossInterval * delayTime + 2, EliminateType.ET_BOOM);
                    GetEliminateListByBoom(currentPos, eliminateList, ref eliminateList, ref specialList);
                    eliminateList.Add(currentBlock, currentPos.delay, currentPos.type);
                    block.AddColorEliminatePosList(currentBlock.pos, _crossInterval * delayTime + 0.6f);
                    delayTime++;
                }
            }
        }
    }

    /// <summary>
    /// Sweeps the row right, then left, from the striped cell, listing blocks not already listed,
    /// queued or ignored. The n-th cell outward is due at 0.13*(n-1) + origin delay + 0.3, counting
    /// gaps too, so with origin delay 0 the third cell to the right is due at 0.56 s. maxTime, the
    /// latest such time without the 0.3, then raises crossDelay of each entry in the output list,
    /// not only this row's.
    /// </summary>
    private void GetEliminateListByHori(EliminatePos horiPos, EliminateList oldList, ref EliminateList eliminateList, List<Vector2> ignorePosList = null)
    {
        Block block = GetBlockWithPos(horiPos.pos);
        if (block == null)
        {
            return;
        }
        float maxTime = 0f;
        int sum = 0;
        for (int i = (int)horiPos.pos.x + 1; i <= _columnMax; i++)
        {
            Vector2 posCurrent = new Vector2(i, horiPos.pos.y);
            Block currentBlock = GetBlockWithPos(posCurrent);
            if (currentBlock != null && currentBlock != block && !oldList.CheckListContains(posCurrent) && !_eliminateQueue.CheckListContains(posCurrent))
            {
                maxTime = maxTime < _eliminateTimeCross * sum + horiPos.delay ? _eliminateTimeCross * sum + horiPos.delay : maxTime;
                if (ignorePosList == null)
                {
                    eliminateList.Add(currentBlock, _eliminateTimeCross * sum + horiPos.delay + 0.3f, EliminateType.ET_CROSS);
                }
                else if (!ignorePosList.Contains(posCurrent))
                {
                    eliminateList.Add(currentBlock, _eliminateTimeCross * sum + horiPos.delay + 0.3f, EliminateType.ET_CROSS);
                }
            }
            sum++;
        }
        sum = 0;
        for (int i = (int)horiPos.pos.x - 1; i >= 1; i--)
        {
            Vector2 posCurrent = new Vector2(i, horiPos.pos.y);
            Block currentBlock = GetBlockWithPos(posCurrent);
            if (currentBlock != null && currentBlock != block && !oldList.CheckListContains(posCurrent) && !_eliminateQueue.CheckListContains(posCurrent))
            {
                maxTime = maxTime < _eliminateTimeCross * sum + horiPos.delay ? _eliminateTimeCross * sum + horiPos.delay : maxTime;
                if (ignorePosList == null)
                {
                    eliminateList.Add(currentBlock, _eliminateTimeCross * sum + horiPos.delay + 0.3f, EliminateType.ET_CROSS);
                }
                else if (!ignorePosList.Contains(posCurrent))
                {
                    eliminateList.Add(currentBlock, _eliminateTimeCross * sum + horiPos.delay + 0.3f, EliminateType.ET_CROSS);
                }
            }
            sum++;
        }
        // Entries are shared EliminatePos objects, so raising crossDelay here also changes them in
        // any list they were merged into.
        foreach (EliminatePos item in eliminateList.list)
        {
            if (item.crossDelay < maxTime)
            {
                item.crossDelay = maxTime;
            }
        }
    }

    /// <summary>
    /// Column counterpart of GetEliminateListByHori, going up then down with the same timing: the
    /// third cell above a trigger at delay 0 is due at 0.56 s.
    /// </summary>
    private void GetEliminateListByVer(EliminatePos verPos, EliminateList oldList, ref EliminateList eliminateList, List<Vector2> ignorePosList = null)
    {
        Block block = GetBlockWithPos(verPos.pos);
        if (block == null)
        {
            return;
        }
        float maxTime = 0f;
        int sum = 0;
        for (int i = (int)verPos.pos.y + 1; i <= _rowMax; i++)
        {
            Vector2 posCurrent = new Vector2(verPos.pos.x, i);
            Block currentBlock = GetBlockWithPos(posCurrent);
            if (currentBlock != null && currentBlock != block && !oldList.CheckListContains(posCurrent) && !_eliminateQueue.CheckListContains(posCurrent))
            {
                maxTime = maxTime < _eliminateTimeCross * sum + verPos.delay ? _eliminateTimeCross * sum + verPos.delay : maxTime;
                if (ignorePosList == null)
                {
                    eliminateList.Add(currentBlock, _eliminateTimeCross * sum + verPos.delay + 0.3f, EliminateType.ET_CROSS);
                }
                else if (!ignorePosList.Contains(posCurrent))
                {
                    eliminateList.Add(currentBlock, _eliminateTimeCross * sum + verPos.delay + 0.3f, EliminateType.ET_CROSS);
                }
            }
            sum++;
        }
        sum = 0;
        for (int i = (int)verPos.pos.y - 1; i >= 1; i--)
        {
            Vector2 posCurrent = new Vector2(verPos.pos.x, i);
            Block currentBlock = GetBlockWithPos(posCurrent);
            if (currentBlock != null && currentBlock != block && !oldList.CheckListContains(posCurrent) && !_eliminateQueue.CheckListContains(posCurrent))
            {
                maxTime = maxTime < _eliminateTimeCross * sum + verPos.delay ? _eliminateTimeCross * sum + verPos.delay : maxTime;
                if (ignorePosList == null)
                {
                    eliminateList.Add(currentBlock, _eliminateTimeCross * sum + verPos.delay + 0.3f, EliminateType.ET_CROSS);
                }
                else if (!ignorePosList.Contains(posCurrent))
                {
                    eliminateList.Add(currentBlock, _eliminateTimeCross * sum + verPos.delay + 0.3f, EliminateType.ET_CROSS);
                }
            }
            sum++;
        }
        foreach (EliminatePos item in eliminateList.list)
        {
            if (item.crossDelay < maxTime)
            {
                item.crossDelay = maxTime;
            }
        }
    }

    /// <summary>
    /// Clears a square centred on the bomb: side 3 for the 3 types and 5 for the 5 types, giving
    /// offsets -1..1 or -2..2. Blocks not listed, queued or ignored are listed 0.4 s after the
    /// trigger's delay. A first-stage source leaves a second-stage bomb of its colour at its cell
    /// in specialList; a second-stage source records nothing, so a bomb goes off twice at most this
    /// way.
    /// </summary>
    private void GetEliminateListByBoom(EliminatePos boomPos, EliminateList oldList, ref EliminateList eliminateList, ref SpecialBlockList specialList, SpecialBlockType boomType = SpecialBlockType.SBT_BOOM_FIRST_3, List<Vector2> ignorePosList = null)
    {
        Block spBlock = GetBlockWithPos(boomPos.pos);
        if (spBlock == null)
        {
            return;
        }
        // Any other boomType keeps the default side of 3.
        int side = 3;
        if (boomType == SpecialBlockType.SBT_BOOM_FIRST_3 || boomType == SpecialBlockType.SBT_BOOM_SECOND_3)
        {
            side = 3;
        }
        else if (boomType == SpecialBlockType.SBT_BOOM_FIRST_5 || boomType == SpecialBlockType.SBT_BOOM_SECOND_5)
        {
            side = 5;
        }
        side = side - 1;
        for (int i = -(side / 2); i <= side / 2; i++)
        {
            for (int j = -(side / 2); j <= side / 2; j++)
            {
                Vector2 posBlock = new Vector2(boomPos.pos.x + i, boomPos.pos.y + j);
                if (!IsPosInMatrix(posBlock))
                {
                    continue;
                }
                Block block = GetBlockWithPos(posBlock);
                if (block != null && block != spBlock && !oldList.CheckListContains(posBlock) && !_eliminateQueue.CheckListContains(posBlock))
                {
                    if (ignorePosList == null || !ignorePosList.Contains(posBlock))
                    {
                        eliminateList.Add(block, 0.4f + boomPos.delay, EliminateType.ET_BOOM);
                    }
                }
            }
        }
        if (spBlock.specialType == SpecialBlockType.SBT_BOOM_SECOND_3 || spBlock.specialType == SpecialBlockType.SBT_BOOM_SECOND_5)
        {
            return;
        }

        // A pending entry already at the bomb's cell is converted in place, since
        // SpecialBlockList.Add would ignore a second entry there.
        bool has = false;
        foreach (SpecialPos pos in specialList.list)
        {
            if (pos.pos == boomPos.pos)
            {
                pos.blockType = spBlock.blockType;
                if (boomType == SpecialBlockType.SBT_BOOM_FIRST_3)
                {
                    pos.specialType = SpecialBlockType.SBT_BOOM_SECOND_3;
                }
                else if (boomType == SpecialBlockType.SBT_BOOM_FIRST_5)
                {
                    pos.specialType = SpecialBlockType.SBT_BOOM_SECOND_5;
                }
                has = true;
            }
        }
        if (!has)
        {
            if (boomType == SpecialBlockType.SBT_BOOM_FIRST_3)
            {
                specialList.Add(boomPos.pos, spBlock.blockType, SpecialBlockType.SBT_BOOM_SECOND_3);
            }
            else if (boomType == SpecialBlockType.SBT_BOOM_FIRST_5)
            {
                specialList.Add(boomPos.pos, spBlock.blockType, SpecialBlockType.SBT_BOOM_SECOND_5);
            }
        }
    }

    /// <summary>
    /// True only when every sheet entry is a live block reporting no running action; a null entry
    /// for a cell not yet refilled counts as busy.
    /// </summary>
    private bool IsAllBlocksStopAction()
    {
        foreach (var pair in _blocksSheet)
        {
            Block block = pair.Value;
            if (block == null || block.IsDoingAction())
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Rebuilds the board from a GetBoard list in the same row-by-row order. Each cell's type is
    /// written to the matrix before its block is created, and blocks start hidden so ShowGameEffect
    /// can reveal them. A list shorter than rowMax*columnMax is ignored and the current board
    /// stays.
    /// </summary>
    private void RecoverBoard(List<int> board, Transform parent)
    {
        if (board.Count < _rowMax * _columnMax)
        {
            return;
        }
        CleanBlockMatrix();
        int i = 0;
        for (int y = 1; y <= _rowMax; y++)
        {
            for (int x = 1; x <= _columnMax; x++)
            {
                // Decodes the GetBoard layout: 30201 gives type 30201 / 10000 = 3, special
                // (30201 % 10000) / 100 = 2 and health 30201 % 100 = 1.
                BlockType blockType = (BlockType)(board[i] / 10000);
                SpecialBlockType specialType = (SpecialBlockType)((board[i] % 10000) / 100);
                SetBlockTypeMatrix(new Vector2(x, y), blockType);
                Block block = CreateBlock(new Vector2(x, y), blockType, parent, specialType);
                block.Health = board[i] % 100;
                SetBlockSheet(block.blockID, block);
                block.gameObject.SetActive(false);
                i++;
            }
        }
    }

    /// <summary>
    /// Destroys each live block and empties the sheet; Array.Clear resets every matrix cell to
    /// default(BlockType).
    /// </summary>
    private void CleanBlockMatrix()
    {
        foreach (KeyValuePair<int, Block> pair in _blocksSheet)
        {
            if (pair.Value != null)
            {
                pair.Value.DestroySelf();
            }
        }
        _blocksSheet.Clear();
        System.Array.Clear(_blockTypeMatrix, 0, _blockTypeMatrix.Length);
    }

    /// <summary>
    /// Starts a fresh board: a type layout with no ready-made line of three and at least one move
    /// is generated first, then a block is created and registered for each cell from it. Blocks
    /// stay active, unlike RecoverBoard's.
    /// </summary>
    private void CreateInitialBlocks(Transform parent)
    {
        CleanBlockMatrix();
        CreateBlockMatrix();
        for (int i = 1; i <= _rowMax; i++)
        {
            for (int j = 1; j <= _columnMax; j++)
            {
                BlockType type = GetTypeInMatrixWithPos(j, i);
                Block block = CreateBlock(new Vector2(j, i), type, parent).GetComponent<Block>();
                SetBlockSheet(block.blockID, block);
            }
        }
    }


    /// <summary>
    /// Creates the scene object and attaches a new Block with its ID taken from pos; it does not
    /// register the block, so callers follow with SetBlockSheet or SetData.
    /// </summary>
    private Block CreateBlock(Vector2 pos, BlockType blockType, Transform parent, SpecialBlockType specialType = SpecialBlockType.SBT_NORMAL)
    {
        GameObject go = CreateBlockPrefab(blockType, pos, parent);
        Block block = go.AddComponent<Block>();
        block.blockID = CalculateBlockID(pos);
        block.blockType = blockType;
        block.specialType = specialType;
        block.SetSpecialBlockEffect(specialType, 0f, false);
        block.PlayBlockAnimation(BlockAnimation.BA_NORMAL);
        return block;
    }

    /// <summary>
    /// Maps the type to a resource path, with both striped types sharing one prefab and any
    /// unlisted type using BlockBlack. The instance is parented, placed at the cell's local
    /// position, given the parent's world rotation and scaled to 0.66.
    /// </summary>
    private GameObject CreateBlockPrefab(BlockType blockType, Vector2 pos, Transform parent)
    {
        string prefabName = string.Empty;
        switch (blockType)
        {
            case BlockType.BT_BLOCK_BLUE:
                prefabName = "prefabs/triple_game/BlockBlue";
                break;
            case BlockType.BT_BLOCK_GREEN:
                prefabName = "prefabs/triple_game/BlockGreen";
                break;
            case BlockType.BT_BLOCK_LIGHTBLUE:
                prefabName = "prefabs/triple_game/BlockLightBlue";
                break;
            case BlockType.BT_BLOCK_PURPLE:
                prefabName = "prefabs/triple_game/BlockPurple";
                break;
            case BlockType.BT_BLOCK_RED:
                prefabName = "prefabs/triple_game/BlockRed";
                break;
            case BlockType.BT_BLOCK_YELLOW:
                prefabName = "prefabs/triple_game/BlockYellow";
                break;
            case BlockType.BT_BLOCK_CROSS_H:
            case BlockType.BT_BLOCK_CROSS_V:
                prefabName = "prefabs/triple_game/BlockCross";
                break;
            case BlockType.BT_BLOCK_COLOR:
                prefabName = "prefabs/triple_game/BlockRainbow";
                break;
            case BlockType.BT_BLOCK_BOOM:
                prefabName = "prefabs/triple_game/BlockBoom";
                break;
            default:
                prefabName = "prefabs/triple_game/BlockBlack";
                break;
        }
        GameObject go = Object.Instantiate(Resources.Load(prefabName)) as GameObject;
        go.transform.SetParent(parent);
        go.transform.localPosition = CalculatePositonWithPos(pos);
        go.transform.rotation = parent.rotation;
        go.transform.localScale = new Vector3(0.66f, 0.66f, 0.66f);
        return go;
    }

    /// <summary>
    /// Fills the type matrix left to right, bottom to top. Each cell first takes a random type; if
    /// that completes three with the two cells to its left or below, it is redrawn excluding the
    /// left and below neighbours' types, which rules such a run out because it would need the
    /// neighbour's type. If the finished layout has no possible move it is regenerated entirely.
    /// </summary>
    private void CreateBlockMatrix()
    {
        for (int i = 1; i <= _rowMax; i++)
        {
            for (int j = 1; j <= _columnMax; j++)
            {
                BlockType leftType = BlockType.BT_BLOCK_INVALID, belowType = BlockType.BT_BLOCK_INVALID;
                BlockType type = BlockTypeRandom(leftType, belowType);
                SetBlockTypeMatrix(new Vector2(j, i), type);
                if (!CheckCreateRule(j, i))
                {
                    leftType = GetTypeInMatrixWithPos(j - 1, i);
                    belowType = GetTypeInMatrixWithPos(j, i - 1);
                    type = BlockTypeRandom(leftType, belowType);
                    SetBlockTypeMatrix(new Vector2(j, i), type);
                }
            }
        }
        if (IsDeadMatrix())
        {
            CreateBlockMatrix();
        }
    }

    /// <summary>
    /// No range check is made, so the position must be on the board or the array index throws.
    /// </summary>
    private void SetBlockTypeMatrix(Vector2 pos, BlockType blockType)
    {
        int y = (int)pos.y - 1;
        int x = (int)pos.x - 1;
        _blockTypeMatrix[y, x] = blockType;
    }

    /// <summary>
    /// Scans rows from y=1 and columns left to right, stopping at the first cell IsPosCanMove
    /// accepts and reporting it with its direction; true means no cell has a move.
    /// </summary>
    private bool IsDeadMatrix(ref Vector2 canMovePos, ref EliminateDirection dir)
    {
        for (int i = 1; i <= _rowMax; i++)
        {
            for (int j = 1; j <= _columnMax; j++)
            {
                Vector2 current = new Vector2(j, i);
                if (IsPosCanMove(current, out dir))
                {
                    canMovePos = current;
                    return false;
                }
            }
        }
        return true;
    }

    private bool IsDeadMatrix()
    {
        Vector2 canMovePos = Vector2.zero;
        EliminateDirection dir = EliminateDirection.ED_NODIRECTION;
        if (IsDeadMatrix(ref canMovePos, ref dir))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Decides from the type matrix whether moving the block at pos one step forms a line of three,
    /// testing right, left, down, then up and keeping the first that works. For a move right,
    /// column x+1 must hold the type above and below the target, or two in a row on one side of it,
    /// or cells x+2 and x+3 of the row must match. Example: the same type at (3,3) and (3,5) lets
    /// (2,4) move right. A rainbow may move into any in-board neighbour; types after BT_BLOCK_BOOM
    /// never move.
    /// </summary>
    private bool IsPosCanMove(Vector2 pos, out EliminateDirection dir)
    {
        dir = EliminateDirection.ED_NODIRECTION;
        int x = (int)pos.x;
        int y = (int)pos.y;
        BlockType selfType = GetTypeInMatrixWithPos(pos);
        if (selfType > BlockType.BT_BLOCK_BOOM)
        {
            return false;
        }
        if ((GetTypeInMatrixWithPos(x + 1, y - 1) == selfType && GetTypeInMatrixWithPos(x + 1, y + 1) == selfType) ||
                (GetTypeInMatrixWithPos(x + 2, y) == selfType && GetTypeInMatrixWithPos(x + 3, y) == selfType) ||
                (GetTypeInMatrixWithPos(x + 1, y - 1) == selfType && GetTypeInMatrixWithPos(x + 1, y - 2) == selfType) ||
                (GetTypeInMatrixWithPos(x + 1, y + 1) == selfType && GetTypeInMatrixWithPos(x + 1, y + 2) == selfType) ||
                (IsPosInMatrix(x + 1, y) && selfType == BlockType.BT_BLOCK_COLOR))
        {
            dir = EliminateDirection.ED_RIGHT;
        }
        else if ((GetTypeInMatrixWithPos(x - 1, y - 1) == selfType && GetTypeInMatrixWithPos(x - 1, y + 1) == selfType) ||
                (GetTypeInMatrixWithPos(x - 2, y) == selfType && GetTypeInMatrixWithPos(x - 3, y) == selfType) ||
                (GetTypeInMatrixWithPos(x - 1, y - 1) == selfType && GetTypeInMatrixWithPos(x - 1, y - 2) == selfType) ||
                (GetTypeInMatrixWithPos(x - 1, y + 1) == selfType && GetTypeInMatrixWithPos(x - 1, y + 2) == selfType) ||
                (IsPosInMatrix(x - 1, y) && selfType == BlockType.BT_BLOCK_COLOR))
        {
            dir = EliminateDirection.ED_LEFT;
        }
        //下方和上方交换
        else if ((GetTypeInMatrixWithPos(x + 1, y - 1) == selfType && GetTypeInMatrixWithPos(x - 1, y - 1) == selfType) ||
                (GetTypeInMatrixWithPos(x, y - 2) == selfType && GetTypeInMatrixWithPos(x, y - 3) == selfType) ||
                (GetTypeInMatrixWithPos(x - 1, y - 1) == selfType && GetTypeInMatrixWithPos(x - 2, y - 1) == selfType) ||
                (GetTypeInMatrixWithPos(x + 1, y - 1) == selfType && GetTypeInMatrixWithPos(x + 2, y - 1) == selfType) ||
                (IsPosInMatrix(x, y - 1) && selfType == BlockType.BT_BLOCK_COLOR))
        {
            dir = EliminateDirection.ED_DOWN;
        }
        //上方和下方交换
        else if ((GetTypeInMatrixWithPos(x + 1, y + 1) == selfType && GetTypeInMatrixWithPos(x - 1, y + 1) == selfType) ||
                (GetTypeInMatrixWithPos(x, y + 2) == selfType && GetTypeInMatrixWithPos(x, y + 3) == selfType) ||
                (GetTypeInMatrixWithPos(x - 1, y + 1) == selfType && GetTypeInMatrixWithPos(x - 2, y + 1) == selfType) ||
                (GetTypeInMatrixWithPos(x + 1, y + 1) == selfType && GetTypeInMatrixWithPos(x + 2, y + 1) == selfType) ||
                (IsPosInMatrix(x, y + 1) && selfType == BlockType.BT_BLOCK_COLOR))
        {
            dir = EliminateDirection.ED_UP;
        }
        if (dir == EliminateDirection.ED_NODIRECTION)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Draws types 1 to 6 until one differs from both given types; with at most two excluded, each
    /// draw succeeds with probability at least 4/6.
    /// </summary>
    private BlockType BlockTypeRandom(BlockType leftType, BlockType belowType)
    {
        BlockType type = (BlockType)Random.Range(1, 7);
        if (leftType == type || belowType == type)
        {
            type = BlockTypeRandom(leftType, belowType);
        }
        return type;
    }

    private BlockType GetTypeInMatrixWithPos(float x, float y)
    {
        return GetTypeInMatrixWithPos((int)x, (int)y);
    }

    private BlockType GetTypeInMatrixWithPos(Vector2 pos)
    {
        return GetTypeInMatrixWithPos((int)pos.x, (int)pos.y);
    }

    /// <summary>
    /// Off-board positions return BT_BLOCK_INVALID, so pattern checks can probe past the edges
    /// without separate bounds tests.
    /// </summary>
    private BlockType GetTypeInMatrixWithPos(int x, int y)
    {
        if (!IsPosInMatrix(x, y))
        {
            return BlockType.BT_BLOCK_INVALID;
        }
        return _blockTypeMatrix[y - 1, x - 1];
    }

    /// <summary>
    /// Writes without checking what the slot held. The smallest on-board ID is (1,1) = 11, so lower
    /// IDs are logged as errors but still written.
    /// </summary>
    private void SetBlockSheet(int id, Block block)
    {
        _blocksSheet[id] = block;
        if (id < 11)
        {
            Debug.LogError("blocks sheet set error: ID is" + id);
        }
    }

    /// <summary>
    /// During CreateBlockMatrix the cells above and to the right are not filled yet, so only the
    /// two cells to the left and the two below can complete a run here.
    /// </summary>
    private bool CheckCreateRule(int x, int y)
    {
        if (GetTypeInMatrixWithPos(x, y) == GetTypeInMatrixWithPos(x - 1, y) && GetTypeInMatrixWithPos(x, y) == GetTypeInMatrixWithPos(x - 2, y))
        {
            return false;
        }
        if (GetTypeInMatrixWithPos(x, y) == GetTypeInMatrixWithPos(x, y - 1) && GetTypeInMatrixWithPos(x, y) == GetTypeInMatrixWithPos(x, y - 2))
        {
            return false;
        }
        return true;
    }

    private bool IsPosInMatrix(int x, int y)
    {
        if (y < 1 || y > _rowMax || x < 1 || x > _columnMax)
        {
            return false;
        }
        return true;
    }

    private bool IsPosInMatrix(Vector2 pos)
    {
        return IsPosInMatrix((int)pos.x, (int)pos.y);
    }

    private Vector3 CalculatePositonWithPos(Vector2 pos)
    {
        return new Vector3((int)pos.x * _blockWidth, (int)pos.y * _blockWidth, 0);
    }

    private int CalculateBlockID(Vector2 pos)
    {
        return CalculateBlockID((int)pos.x, (int)pos.y);
    }

    private int CalculateBlockID(float x, float y)
    {
        return CalculateBlockID((int)x, (int)y);
    }

    /// <summary>
    /// Packs the cell as x*10 + y, so (3,5) gives 35; on-board cells get distinct IDs only while
    /// the board has at most 10 rows, which the sheet and every lookup rely on.
    /// </summary>
    private int CalculateBlockID(int x, int y)
    {
        return x * 10 + y;
    }

    /// <summary>
    /// Takes "left", "right", "above" and "below", with above meaning y+1; any other string gives
    /// Vector2.zero, the off-board cell (0,0).
    /// </summary>
    public Vector2 GetNeighborPos(Vector2 pos, string dir)
    {
        Vector2 neighbor = Vector2.zero;
        switch (dir)
        {
            case "left":
                neighbor = new Vector2(pos.x - 1, pos.y);
                break;
            case "right":
                neighbor = new Vector2(pos.x + 1, pos.y);
                break;
            case "above":
                neighbor = new Vector2(pos.x, pos.y + 1);
                break;
            case "below":
                neighbor = new Vector2(pos.x, pos.y - 1);
                break;
        }
        return neighbor;
    }

    /// <summary>
    /// ED_UP is y+1 and ED_DOWN y-1, matching local positions where higher rows sit higher;
    /// ED_NODIRECTION gives (0,0), which is off the board.
    /// </summary>
    private Vector2 GetNeighborPos(Vector2 pos, EliminateDirection dir)
    {
        Vector2 neighbor = Vector2.zero;
        switch (dir)
        {
            case EliminateDirection.ED_LEFT:
                neighbor = new Vector2(pos.x - 1, pos.y);
                break;
            case EliminateDirection.ED_RIGHT:
                neighbor = new Vector2(pos.x + 1, pos.y);
                break;
            case EliminateDirection.ED_UP:
                neighbor = new Vector2(pos.x, pos.y + 1);
                break;
            case EliminateDirection.ED_DOWN:
                neighbor = new Vector2(pos.x, pos.y - 1);
                break;
        }
        return neighbor;
    }

    /// <summary>
    /// Walks from pos in dir collecting cells of the given type, stopping at a collected cell, a
    /// missing block, another type or a second-stage bomb. It returns true only when type is
    /// BT_BLOCK_COLOR, and then collects just the first cell holding a block; for any other type
    /// the set fills but the result is false.
    /// </summary>
    private bool FindSameTypeByDir(EliminateDirection dir, BlockType type, Vector2 pos, ref HashSet<Vector2> list)
    {
        if (list.Contains(pos))
        {
            return false;
        }
        Block block = GetBlockWithPos(pos);
        if (block == null)
        {
            return false;
        }
        if (type == BlockType.BT_BLOCK_COLOR)
        {
            list.Add(pos);
            return true;
        }
        if (type == GetTypeInMatrixWithPos(pos) && block.specialType != SpecialBlockType.SBT_BOOM_SECOND_3 && block.specialType != SpecialBlockType.SBT_BOOM_SECOND_5)
        {
            list.Add(pos);
            return FindSameTypeByDir(dir, type, GetNeighborPos(pos, dir), ref list);
        }
        return false;
    }

    /// <summary>
    /// Same walk for an EliminateList, except a rainbow type never matches, so a rainbow start
    /// collects nothing.
    /// </summary>
    private void FindSameTypeByDir(EliminateDirection dir, BlockType type, Vector2 pos, ref EliminateList list)
    {
        if (list.CheckListContains(pos))
        {
            return;
        }
        Block block = GetBlockWithPos(pos);
        if (block == null)
        {
            return;
        }
        if (type == GetTypeInMatrixWithPos(pos) && type != BlockType.BT_BLOCK_COLOR && block.specialType != SpecialBlockType.SBT_BOOM_SECOND_3 && block.specialType != SpecialBlockType.SBT_BOOM_SECOND_5)
        {
            list.Add(block);
            FindSameTypeByDir(dir, type, GetNeighborPos(pos, dir), ref list);
        }
    }

    /// <summary>
    /// Probe used by StartMoveTips. For a rainbow block, the first of left, right, up and down
    /// holding a block supplies one cell and the search ends. Otherwise the row run is kept when
    /// left and right together hold at least two cells, making three with pos, and the column run
    /// likewise.
    /// </summary>
    private void FindEliminateList(Vector2 pos, ref List<Vector2> list)
    {
        Block block = GetBlockWithPos(pos);
        if (block == null)
        {
            return;
        }

        HashSet<Vector2> leftPosList = new HashSet<Vector2>();
        if (FindSameTypeByDir(EliminateDirection.ED_LEFT, block.blockType, GetNeighborPos(pos, EliminateDirection.ED_LEFT), ref leftPosList))
        {
            list.AddRange(leftPosList);
            return;
        }
        HashSet<Vector2> rightPosList = new HashSet<Vector2>();
        if (FindSameTypeByDir(EliminateDirection.ED_RIGHT, block.blockType, GetNeighborPos(pos, EliminateDirection.ED_RIGHT), ref rightPosList))
        {
            list.AddRange(rightPosList);
            return;
        }
        HashSet<Vector2> upPosList = new HashSet<Vector2>();
        if (FindSameTypeByDir(EliminateDirection.ED_UP, block.blockType, GetNeighborPos(pos, EliminateDirection.ED_UP), ref upPosList))
        {
            list.AddRange(upPosList);
            return;
        }
        HashSet<Vector2> downPosList = new HashSet<Vector2>();
        if (FindSameTypeByDir(EliminateDirection.ED_DOWN, block.blockType, GetNeighborPos(pos, EliminateDirection.ED_DOWN), ref downPosList))
        {
            list.AddRange(downPosList);
            return;
        }
        if (leftPosList.Count + rightPosList.Count > 1)
        {
            foreach (Vector2 leftPos in leftPosList)
            {
                list.Add(leftPos);
            }
            foreach (Vector2 rightPos in rightPosList)
            {
                list.Add(rightPos);
            }
        }
        if (upPosList.Count + downPosList.Count > 1)
        {
            foreach (Vector2 upPos in upPosList)
            {
                list.Add(upPos);
            }
            foreach (Vector2 downPos in downPosList)
            {
                list.Add(downPos);
            }
        }
    }

    /// <summary>
    /// Collects the match through pos and proposes at most one special for it, in priority: five or
    /// more in a line gives a rainbow, runs on both axes a bomb, four in a row SBT_CROSS_V and four
    /// in a column SBT_CROSS_H. Each proposal also goes into speList with its source cells for
    /// GetEliminateList's overlap pass. Example: two matching cells left and two above give a bomb
    /// at pos and five listed cells. No proposal is made where specialList already has an entry at
    /// pos.
    /// </summary>
    private bool FindEliminateList(Vector2 pos, ref EliminateList eliminate, ref SpecialBlockList specialList, ref List<SpecialBlockWithBlocks> speList)
    {
        Block block = GetBlockWithPos(pos);
        if (block == null)
        {
            return false;
        }

        EliminateList leftList = new EliminateList();
        FindSameTypeByDir(EliminateDirection.ED_LEFT, block.blockType, GetNeighborPos(pos, EliminateDirection.ED_LEFT), ref leftList);
        EliminateList rightList = new EliminateList();
        FindSameTypeByDir(EliminateDirection.ED_RIGHT, block.blockType, GetNeighborPos(pos, EliminateDirection.ED_RIGHT), ref rightList);
        EliminateList upList = new EliminateList();
        FindSameTypeByDir(EliminateDirection.ED_UP, block.blockType, GetNeighborPos(pos, EliminateDirection.ED_UP), ref upList);
        EliminateList downList = new EliminateList();
        FindSameTypeByDir(EliminateDirection.ED_DOWN, block.blockType, GetNeighborPos(pos, EliminateDirection.ED_DOWN), ref downList);

        if (!specialList.CheckListContains(pos) && leftList.Count() + rightList.Count() > 3)
        {
            specialList.Add(pos, BlockType.BT_BLOCK_COLOR, SpecialBlockType.SBT_COLOR);
            List<Vector2> colorList = new List<Vector2>();
            colorList.AddRange(leftList.GetAllPosByList());
            colorList.AddRange(rightList.GetAllPosByList());
            SpecialBlockWithBlocks speBlocks = new SpecialBlockWithBlocks(pos, BlockType.BT_BLOCK_COLOR, SpecialBlockType.SBT_COLOR, colorList);
            speList.Add(speBlocks);
        }
        else if (!specialList.CheckListContains(pos) && upList.Count() + downList.Count() > 3)
        {
            specialList.Add(pos, BlockType.BT_BLOCK_COLOR, SpecialBlockType.SBT_COLOR);
            List<Vector2> colorList = new List<Vector2>();
            colorList.AddRange(upList.GetAllPosByList());
            colorList.AddRange(downList.GetAllPosByList());
            SpecialBlockWithBlocks speBlocks = new SpecialBlockWithBlocks(pos, BlockType.BT_BLOCK_COLOR, SpecialBlockType.SBT_COLOR, colorList);
            speList.Add(speBlocks);
        }
        else if (!specialList.CheckListContains(pos) && leftList.Count() + rightList.Count() > 1 && upList.Count() + downList.Count() > 1)
        {
            specialList.Add(pos, block.blockType, SpecialBlockType.SBT_BOOM_FIRST_3);
            List<Vector2> boomList = new List<Vector2>();
            boomList.AddRange(leftList.GetAllPosByList());
            boomList.AddRange(rightList.GetAllPosByList());
            boomList.AddRange(upList.GetAllPosByList());
            boomList.AddRange(downList.GetAllPosByList());
            SpecialBlockWithBlocks speBlocks = new SpecialBlockWithBlocks(pos, block.blockType, SpecialBlockType.SBT_BOOM_FIRST_3, boomList);
            speList.Add(speBlocks);
        }
        else if (!specialList.CheckListContains(pos) && leftList.Count() + rightList.Count() > 2)
        {
            specialList.Add(pos, block.blockType, SpecialBlockType.SBT_CROSS_V);
            List<Vector2> leftRightList = new List<Vector2>();
            leftRightList.AddRange(leftList.GetAllPosByList());
            leftRightList.AddRange(rightList.GetAllPosByList());
            SpecialBlockWithBlocks speBlocks = new SpecialBlockWithBlocks(pos, block.blockType, SpecialBlockType.SBT_CROSS_V, leftRightList);
            speList.Add(speBlocks);
        }
        else if (!specialList.CheckListContains(pos) && upList.Count() + downList.Count() > 2)
        {
            specialList.Add(pos, block.blockType, SpecialBlockType.SBT_CROSS_H);
            List<Vector2> upDownList = new List<Vector2>();
            upDownList.AddRange(upList.GetAllPosByList());
            upDownList.AddRange(downList.GetAllPosByList());
            SpecialBlockWithBlocks speBlocks = new SpecialBlockWithBlocks(pos, block.blockType, SpecialBlockType.SBT_CROSS_H, upDownList);
            speList.Add(speBlocks);
        }
        if (leftList.Count() + rightList.Count() > 1)
        {
            eliminate.Add(leftList);
            eliminate.Add(rightList);
        }
        if (upList.Count() + downList.Count() > 1)
        {
            eliminate.Add(upList);
            eliminate.Add(downList);
        }
        // With the fresh list callers pass, a run on either axis adds at least two cells, so more
        // than one entry means a match; the centre block is listed last.
        if (eliminate.Count() > 1)
        {
            eliminate.Add(block);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Counts every BT_EMPTY cell below pos in its column; since StartDrop has already compacted
    /// the blocks below, these are the cells directly beneath and the count is the fall distance.
    /// </summary>
    private int GetDropCountWithPos(Vector2 pos)
    {
        int currentY = (int)pos.y;
        int blank = 0;
        for (int i = currentY - 1; i > 0; i--)
        {
            BlockType type = GetTypeInMatrixWithPos(pos.x, i);
            if (type == BlockType.BT_EMPTY)
            {
                blank++;
            }
        }
        return blank;
    }

    /// <summary>
    /// Pending detonations with delay and type, keyed by position; Add ignores a position already
    /// present, so the first delay wins. Lookups are linear scans.
    /// </summary>
    public class EliminateQueue
    {
        public List<EliminatePos> list = new List<EliminatePos>();

        public EliminateQueue()
        {
        }

        public bool CheckListContains(Vector2 pos)
        {
            foreach (EliminatePos elePos in list)
            {
                if (elePos.pos == pos)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Moves an entry only when oldPos is queued and newPos is not, so this move cannot leave
        /// two entries at one cell.
        /// </summary>
        public void SetChangedPos(Vector2 oldPos, Vector2 newPos)
        {
            if (!CheckListContains(oldPos) || CheckListContains(newPos))
            {
                return;
            }
            foreach (EliminatePos ele in list)
            {
                if (ele.pos == oldPos)
                {
                    ele.ChangePos(newPos);
                }
            }
        }

        public void Add(Vector2 pos, float delay = 0, EliminateType type = EliminateType.ET_NORMAL)
        {
            if (CheckListContains(pos))
            {
                return;
            }
            EliminatePos currentPos = new EliminatePos(pos, delay, type);
            list.Add(currentPos);
        }

        public int Count()
        {
            return list.Count;
        }

        public void Clear()
        {
            list.Clear();
        }
    }

    /// <summary>
    /// A special waiting to be created: cell, colour type and special type. GetEliminateListByBoom
    /// edits these in place to turn a pending entry into a second-stage bomb.
    /// </summary>
    public class SpecialPos
    {
        public BlockType blockType { get; set; }
        public SpecialBlockType specialType { get; set; }
        public Vector2 pos { get; set; }
        public SpecialPos()
        {
        }
    }

    /// <summary>
    /// Pending specials keyed by position; Add keeps the first entry at a cell and ignores later
    /// ones.
    /// </summary>
    public class SpecialBlockList
    {
        public List<SpecialPos> list = new List<SpecialPos>();

        public SpecialBlockList()
        {
        }

        public void Add(Vector2 pos, BlockType blockType, SpecialBlockType specialType)
        {
            foreach (SpecialPos item in list)
            {
                if (item.pos == pos)
                {
                    return;
                }
            }
            SpecialPos newPos = new SpecialPos();
            newPos.blockType = blockType;
            newPos.pos = pos;
            newPos.specialType = specialType;
            list.Add(newPos);
        }

        public void Add(SpecialBlockList other)
        {
            foreach (SpecialPos item in other.list)
            {
                if (!CheckListContains(item.pos))
                {
                    Add(item.pos, item.blockType, item.specialType);
                }
            }
        }

        public void DeletePos(Vector2 pos)
        {
            if (CheckListContains(pos))
            {
                foreach (SpecialPos item in list)
                {
                    if (item.pos == pos)
                    {
                        // Returning right after Remove matters: continuing the foreach over the
                        // modified list would throw InvalidOperationException.
                        list.Remove(item);
                        return;
                    }
                }
            }
        }

        public bool CheckListContains(Vector2 pos)
        {
            foreach (SpecialPos item in list)
            {
                if (item.pos == pos)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// One cell to clear: delay is its start in seconds from the pass, type the removal style, and
    /// crossDelay is raised by row and column sweeps to their latest due time. As a class, one
    /// instance is shared by every list it is merged into.
    /// </summary>
    public class EliminatePos
    {
        public Vector2 pos { get; set; }
        public float delay { get; set; }
        public EliminateType type { get; set; }
        public float crossDelay { get; set; }
        public EliminatePos(Vector2 pos, float delay = 0, EliminateType type = EliminateType.ET_NORMAL, float crossDelay = 0)
        {
            this.pos = pos;
            this.delay = delay;
            this.type = type;
            this.crossDelay = crossDelay;
        }

        public void ChangePos(Vector2 pos)
        {
            this.pos = pos;
        }
    }

    /// <summary>
    /// Cells to clear plus, in specialList, the subset whose block was special when added; both are
    /// keyed by position and the first entry for a cell keeps its delay.
    /// </summary>
    public class EliminateList
    {
        public List<EliminatePos> list = new List<EliminatePos>();
        public List<EliminatePos> specialList = new List<EliminatePos>();

        public EliminateList()
        {
        }

        public bool CheckListContains(Vector2 pos)
        {
            foreach (EliminatePos elePos in list)
            {
                if (elePos.pos == pos)
                {
                    return true;
                }
            }
            return false;
        }

        public bool CheckListContains(EliminateList other)
        {
            foreach (EliminatePos item in other.list)
            {
                if (CheckListContains(item.pos))
                {
                    return true;
                }
            }
            return false;
        }

        public bool CheckSpecialContains(Vector2 pos)
        {
            foreach (EliminatePos elePos in specialList)
            {
                if (elePos.pos == pos)
                {
                    return true;
                }
            }
            return false;
        }

        public bool CheckSpecialContains(EliminateList other)
        {
            foreach (EliminatePos item in other.specialList)
            {
                if (CheckSpecialContains(item.pos))
                {
                    return true;
                }
            }
            return false;
        }

        public int Count()
        {
            return list.Count;
        }

        /// <summary>
        /// A null block is ignored. The special flag is read at add time, so a block reset to plain
        /// beforehand, as the combo branches do, is not chained later.
        /// </summary>
        public void Add(Block block, float delay = 0f, EliminateType type = EliminateType.ET_NORMAL, float crossDelay = 0f)
        {
            if (block == null)
            {
                return;
            }
            if (!CheckListContains(block.pos))
            {
                EliminatePos pos = new EliminatePos(block.pos, delay, type, crossDelay);
                list.Add(pos);
            }
            if (block.specialType > SpecialBlockType.SBT_NORMAL && !CheckSpecialContains(block.pos))
            {
                EliminatePos pos = new EliminatePos(block.pos, delay, type, crossDelay);
                specialList.Add(pos);
            }
        }

        /// <summary>
        /// Merges by reference: items from other are added as the same EliminatePos objects, not
        /// copies.
        /// </summary>
        public void Add(EliminateList other)
        {
            foreach (EliminatePos item in other.list)
            {
                if (!CheckListContains(item.pos))
                {
                    list.Add(item);
                }
            }
            foreach (EliminatePos item in other.specialList)
            {
                if (!CheckSpecialContains(item.pos))
                {
                    specialList.Add(item);
                }
            }
        }

        public List<Vector2> GetAllPosByList()
        {
            List<Vector2> posList = new List<Vector2>();
            foreach (EliminatePos pos in list)
            {
                posList.Add(pos.pos);
            }
            return posList;
        }
    }

    /// <summary>
    /// A proposed special with the cells whose match produced it; GetEliminateList compares these
    /// cell sets to drop proposals that reuse cells already claimed.
    /// </summary>
    public class SpecialBlockWithBlocks
    {
        public List<EliminatePos> blocks = new List<EliminatePos>();
        public SpecialPos specialPos = new SpecialPos();

        public SpecialBlockWithBlocks(Vector2 pos, BlockType type, SpecialBlockType speType, List<Vector2> blockList)
        {
            specialPos.blockType = type;
            specialPos.pos = pos;
            specialPos.specialType = speType;
            foreach (Vector2 pos1 in blockList)
            {
                EliminatePos blockPos = new EliminatePos(pos1);
                blocks.Add(blockPos);
            }
        }

        public bool CheckBlocksContains(List<Vector2> blockList)
        {
            foreach (EliminatePos pos in blocks)
            {
                if (blockList.Contains(pos.pos))
                {
                    return true;
                }
            }
            return false;
        }

        public List<Vector2> GetAllPosBlocks()
        {
            List<Vector2> posList = new List<Vector2>();
            foreach (EliminatePos pos in blocks)
            {
                posList.Add(pos.pos);
            }
            return posList;
        }
    }
}
