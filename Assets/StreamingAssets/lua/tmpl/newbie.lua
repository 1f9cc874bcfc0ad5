-- Newbie guide steps, in order (NewbieGuide.cs): { id, type (1 one step, 2 open box, 3 move block),
-- start = { x, y }, stop = { x, y }, score, guide, box_id, board = { 72 cells, then refill types } }.
-- No steps: no guide.
return {
}
