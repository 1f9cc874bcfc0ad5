-- Game settings: the score cap of one step, and the first boss's window (stamina used) and chance.
return {
	game_score_max = 100000,
	first_boss = { prob = 50, refresh = { 5, 15 } },
}
