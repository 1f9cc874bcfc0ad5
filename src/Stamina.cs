using System.Collections.Generic;

/// <summary>
/// 体力倍率: stamina tiers from tmpl.double. While the player's stamina is within a tier
/// (min..max, both included) every score and every stamina cost is multiplied by its times.
/// </summary>
public class Stamina {

	private class Tier {
		public int min;
		public int max;
		public int times;
		public string tip;
	}

	private List<Tier> _tiers = new List<Tier>();

	public void AddConfig(int min, int max, int times, string tip) {
		Tier tier = new Tier();
		tier.min = min;
		tier.max = max;
		tier.times = times;
		tier.tip = tip;
		_tiers.Add(tier);
	}

	//不在任何区间时倍率为1
	public int GetStaminaRate(int stamina) {
		Tier tier = FindTier(stamina);
		return tier == null ? 1 : tier.times;
	}

	public string GetStaminaContent(int stamina) {
		Tier tier = FindTier(stamina);
		return tier == null ? null : tier.tip;
	}

	private Tier FindTier(int stamina) {
		foreach (Tier tier in _tiers) {
			if (stamina >= tier.min && stamina <= tier.max) {
				return tier;
			}
		}
		return null;
	}
}
