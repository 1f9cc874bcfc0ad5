-- Retry prompt. AppResumeCheck runs when the app comes back to the front on a device
-- (GameManager.OnApplicationPause(false)).
local log = require("core.log")

local M = {}

function M.AppResumeCheck()
	log.debug("app resumed: check")
end

return M
