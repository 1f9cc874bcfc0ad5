-- Monsters by id (600000 + region*100 + island*10 + t; t = 1 normal, 2 boss). score_limit is the
-- monster's health, score what its kill adds to the monster count, box_count the opens of the chest
-- it drops; a boss has refresh = { min, max } stamina used and prob, the seed limit between them.
return {
	[600111] = { id = 600111, model = "monster1", box_model = "box2", score = 1, score_limit = 3000, box_count = 1, prob = 0, ttl = 0 },
	[600112] = { id = 600112, model = "boss1", box_model = "box2", score = 1, score_limit = 10000, box_count = 3, prob = 30, ttl = 0, refresh = { 20, 60 } },
	[600121] = { id = 600121, model = "monster1", box_model = "box2", score = 1, score_limit = 5000, box_count = 1, prob = 0, ttl = 0 },
	[600122] = { id = 600122, model = "boss1", box_model = "box2", score = 1, score_limit = 15000, box_count = 3, prob = 30, ttl = 0, refresh = { 20, 60 } },
}
