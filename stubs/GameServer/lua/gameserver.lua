-- Stand-in for the game server: answers the triple game's requests (from triple.request) out of its
-- own state and rules, the way a real answer arrives, by calling the CallLuaUtil callbacks. The
-- player's saved data is the registry's player table (what login stored); monster progress, seeds
-- and the PVP enemy are the server's own. The start and the tests put this folder on the Lua path.
local registry = require("wrap.registry")

local M = {}

-- mid/start: the monster standing and the score it has taken; used: steps since the last boss.
M.state = { mid = nil, start = 0, used = 0, enemy = 0, props = {} }

-- Chest events by rule when no saved chest is left: { id = BoxEventID, value }.
M.rewards = {
	{ id = 1005, min = 100, max = 500 },  -- gold
	{ id = 1004, min = 5, max = 20 },     -- stamina
	{ id = 1006, min = 1, max = 3 },      -- diamond
}

local function seeds(n)
	local t = {}
	for i = 1, n do
		t[i] = math.random(1, 100)
	end
	return t
end

function M.QueryMonster()
	local s = M.state
	CallLuaUtil.ResponseQueryMonster({ seeds = seeds(5), used = s.used, mid = s.mid, start = s.start })
end

function M.BornMonster(mids)
	local s = M.state
	s.mid = mids[#mids]
	s.start = 0
	if s.mid and s.mid % 10 == 2 then
		s.used = 0
	end
	CallLuaUtil.ResponseBornMonster({ seeds = seeds(3) })
end

-- Stores the board and the score for the player.
function M.GameStep(board, score, gold, hasMissile)
	local s, player = M.state, registry.player
	player.game_board = board
	player.game_score = player.game_score + score
	player.gold = player.gold + gold
	s.start = s.start + score
	s.used = s.used + 1
	CallLuaUtil.ResponseGameSeeds({ seeds = seeds(1) })
end

-- One open of a chest of boxType (BoxType: 2 normal, 3 monster): the next saved event, else a reward.
function M.OpenBox(boxType)
	local player, event = registry.player, nil
	local saved = boxType == 3 and player.monster_box or player.game_boxes[1]
	if saved and saved.events and #saved.events > 0 then
		event = table.remove(saved.events, 1)
		if #saved.events == 0 then
			if boxType == 3 then
				player.monster_box = {}
			else
				table.remove(player.game_boxes, 1)
			end
		end
	else
		local r = M.rewards[math.random(1, #M.rewards)]
		event = { id = r.id, value = math.random(r.min, r.max) }
	end
	CallLuaUtil.ResponseOpenBox({ type = boxType, events = { event } })
end

-- The enemy scores a little more or less than the player's step.
function M.PVPStep(score)
	local s = M.state
	s.enemy = s.enemy + math.random(score // 2, score + 100)
	CallLuaUtil.ResponsePVPStep({ score = s.enemy })
end

function M.GameProp()
	return M.state.props
end

return M
