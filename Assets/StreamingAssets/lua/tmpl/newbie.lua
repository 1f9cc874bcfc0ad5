-- Newbie guide steps, in order (NewbieGuide.cs): { id, type (1 one step, 2 open box, 3 move block),
-- start = { x, y }, stop = { x, y } (the two blocks to swap), score (the step's fixed score),
-- guide, box_id (both optional), board = the 72 cells (type * 10000 + special * 100) from the bottom
-- left, row by row, then the refill types in the order they drop }. No steps: no guide.
-- Colours: 1 blue, 2 green, 3 light blue, 4 purple, 5 red, 6 yellow.

-- The rows are written as the board is seen, top row first; the cells start from the last line.
local function board(rows, refills)
	local cells = {}
	for line = 8, 0, -1 do
		for x = 1, 8 do
			cells[#cells + 1] = rows[line * 8 + x] * 10000
		end
	end
	for _, t in ipairs(refills) do
		cells[#cells + 1] = t * 10000
	end
	return cells
end

return {
	{ id = 1, type = 1, start = { 5, 5 }, stop = { 4, 5 }, score = 300, board = board({
		2, 3, 4, 5, 6, 1, 2, 3,
		6, 1, 2, 3, 4, 5, 6, 1,
		4, 5, 6, 1, 2, 3, 4, 5,
		2, 3, 4, 5, 6, 1, 2, 3,
		6, 1, 2, 3, 1, 5, 6, 1,
		4, 5, 6, 1, 2, 3, 4, 5,
		2, 3, 4, 1, 6, 1, 2, 3,
		6, 1, 2, 3, 4, 5, 6, 1,
		4, 5, 6, 1, 2, 3, 4, 5,
	}, { 1, 1, 2 }) },
	{ id = 2, type = 1, start = { 5, 7 }, stop = { 5, 6 }, score = 600, board = board({
		2, 3, 4, 2, 6, 1, 2, 3,
		6, 1, 2, 1, 4, 5, 6, 1,
		4, 5, 6, 1, 2, 3, 4, 5,
		2, 3, 2, 2, 6, 1, 2, 3,
		6, 1, 2, 3, 3, 5, 6, 1,
		4, 5, 6, 1, 2, 3, 4, 5,
		2, 3, 4, 5, 6, 1, 2, 3,
		6, 1, 2, 3, 4, 5, 6, 1,
		4, 5, 6, 1, 2, 3, 4, 5,
	}, { 1, 2, 3 }) },
	{ id = 3, type = 1, start = { 3, 4 }, stop = { 2, 4 }, score = 900, board = board({
		2, 3, 3, 2, 1, 1, 2, 3,
		6, 1, 4, 2, 6, 5, 6, 1,
		4, 5, 2, 1, 4, 3, 4, 5,
		2, 3, 6, 1, 6, 1, 2, 3,
		6, 1, 2, 3, 3, 5, 6, 1,
		4, 5, 2, 1, 2, 3, 4, 5,
		2, 2, 4, 5, 6, 1, 2, 3,
		6, 2, 2, 3, 4, 5, 6, 1,
		4, 5, 6, 1, 2, 3, 4, 5,
	}, { 1, 1, 2 }) },
	-- Any move, scoring what the first monster has left (3000 in all); its chest reaching the centre
	-- ends the guide.
	{ id = 4, type = 3, score = 1200 },
}
