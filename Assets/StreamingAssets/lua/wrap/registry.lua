-- Registry of the player's data, filled at login; the triple game reads and writes registry.player.
local M = {}

M.player = {
	game_score = 0,     -- total score
	stamina = 100,
	gold = 0,
	diamond = 0,
	monster_score = 0,  -- monster chests won (the UI's monster count)
	first_boss = true,  -- the first boss uses tmpl.etc.first_boss
	region = 1,         -- with island: the monsters 600000 + region*100 + island*10 + t
	island = 1,
	game_board = {},    -- saved board (72 cells), empty = new board
	monster_box = {},   -- saved monster chest: { events = {...}, open = true }
	game_boxes = {},    -- saved chests: { { events = {...}, mid = monster id }, ... }
	guide_step = 0,     -- newbie guide steps done (tmpl.newbie)
}

-- The guide's progress is kept in the var folder (VAR_PATH, from init), so a finished guide does not
-- come back on the next start.
local guideFile = VAR_PATH .. "/guide_step"

local f = io.open(guideFile)
if f then
	M.player.guide_step = tonumber(f:read("a")) or 0
	f:close()
end

function M.SaveGuideStep()
	local out = io.open(guideFile, "w")
	out:write(tostring(M.player.guide_step))
	out:close()
end

return M
