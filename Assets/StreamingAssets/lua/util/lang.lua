-- Texts by key.
return {
	stamina_double_2 = "Stamina x2: double score, double cost",
	stamina_double_3 = "Stamina x3: triple score, triple cost",
}
