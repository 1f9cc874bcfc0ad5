-- Lua entry point: GameManager.OnInitialize loads this chunk with loadfile("init") and calls it
-- with the data folder, the log folder and the var folder.
local dataPath, logPath, varPath = ...

DATA_PATH = dataPath
LOG_PATH = logPath
VAR_PATH = varPath

local line = "lua init: data=" .. tostring(dataPath) .. " log=" .. tostring(logPath) .. " var=" .. tostring(varPath)
print(line)
local f = io.open(logPath .. "/init.log", "a")
if f then
	f:write(os.date("%Y-%m-%d %H:%M:%S "), line, "\n")
	f:close()
end
