-- Stamina tiers: while stamina is within [stamina_min, stamina_max] scores and costs count `times`.
return {
	{ lang_name = "stamina_double_2", stamina_min = 200, stamina_max = 499, times = 2 },
	{ lang_name = "stamina_double_3", stamina_min = 500, stamina_max = 99999999, times = 3 },
}
