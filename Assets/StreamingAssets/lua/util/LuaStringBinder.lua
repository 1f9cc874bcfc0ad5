-- Texts for TextBinder: LuaStringBinder:GetLang(textID) gives the text, or nil (the label keeps its own).
local lang = require("util.lang")

local M = {}

function M:GetLang(textID)
	return lang[textID]
end

return M
