-- Logging.
local M = {}

function M.debug(msg)
	print("[lua] " .. tostring(msg))
end

return M
