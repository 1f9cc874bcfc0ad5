-- Login. GameManager.Reload sets the re-login flag and the token before the Lua entry runs again.
local M = { relogin = false, token = nil }

function M.SetReLogin(flag, token)
	M.relogin = flag
	M.token = token
end

return M
