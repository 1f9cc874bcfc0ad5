-- The triple game's requests (CallLuaUtil.Request*), sent to the game server; its answers come back
-- through the CallLuaUtil callbacks.
local ok, server = pcall(require, "gameserver")
if not ok then
	print("[lua] no game server: " .. tostring(server))
	server = nil
end

local M = {}

-- C# lists arrive as indexable userdata; the server gets plain tables.
local function copy(list)
	local t = {}
	for i = 1, #list do
		t[i] = list[i]
	end
	return t
end

local function send(name, ...)
	if server then
		return server[name](...)
	end
end

function M.QueryMonster() send("QueryMonster") end
function M.BornMonster(mids) send("BornMonster", copy(mids)) end
function M.GameStep(board, score, gold, hasMissile) send("GameStep", copy(board), score, gold, hasMissile) end
function M.OpenBox(boxType) send("OpenBox", boxType) end
function M.PVPStep(score) send("PVPStep", score) end
function M.GameProp() return send("GameProp") end

return M
