-- Chest events: applies what an opened chest gave (events { id = BoxEventID, value }), then ends the
-- chest event so the game opens the next chest or gives the board back.
local playerInfo = require("ui.playerInfoUi")

local M = {}

local apply = {
	[1004] = playerInfo.addStamina,  -- BE_STAMINA
	[1005] = playerInfo.addGold,     -- BE_GOLD
	[1006] = playerInfo.addDiamond,  -- BE_DIAMOND
}

-- msg: the server's answer { type, events }; fromUi: opened from a chest panel (not the board).
function M.ResponseOpenBox(msg, fromUi)
	for _, event in ipairs(msg.events or {}) do
		local f = apply[event.id]
		if f then
			f(event.value)
		end
		print("chest event " .. tostring(event.id) .. " " .. tostring(event.value))
	end
	CallLuaUtil.removeChest()
	CallLuaUtil.chestEventOver(true)
end

return M
