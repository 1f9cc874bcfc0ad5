-- Triple game configuration for the C# side.
local monsters = require("tmpl.monster")

local M = {}

-- Chests by score: { id, score }.
function M.GetBoxConfig()
	return {
		{ id = 1, score = 5000 },
		{ id = 2, score = 20000 },
	}
end

-- Every monster row, by id.
function M.GetMonsterConfig()
	local list = {}
	for _, row in pairs(monsters) do
		list[#list + 1] = row
	end
	table.sort(list, function(a, b) return a.id < b.id end)
	return list
end

return M
