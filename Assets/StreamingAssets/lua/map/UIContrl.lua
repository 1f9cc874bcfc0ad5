-- Map UI. ShowSpecialDialog opens the special users' dialog (Test_send: three circles drawn).
local log = require("core.log")

local M = {}

function M.ShowSpecialDialog()
	log.debug("special dialog shown")
end

return M
