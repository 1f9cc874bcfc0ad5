-- Player info: stamina, gold and diamonds, kept in the registry's player table.
local registry = require("wrap.registry")
local log = require("core.log")

local M = {}

function M.addStamina(num)
	local player = registry.player
	player.stamina = math.max(0, player.stamina + num)
end

function M.addGold(num)
	local player = registry.player
	player.gold = player.gold + num
end

function M.addDiamond(num)
	local player = registry.player
	player.diamond = player.diamond + num
end

-- The opening animation is over (openSrc.OpenOver): the player info panel hands over to the game.
function M.AniToGame()
	log.debug("AniToGame")
end

return M
