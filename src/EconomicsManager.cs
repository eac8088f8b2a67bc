/*
 * Lazily created singleton that looks up market values by resource. GetMarketValue uses the
 * dictionary indexer, which throws KeyNotFoundException for an unknown resource.
 */
using System.Collections.Generic;
using UnityEngine;

public class EconomicsManager {
	private static EconomicsManager _instance;

	private Dictionary<ResourceId, float> MarketValue = new Dictionary<ResourceId, float>();

	public static EconomicsManager Instance {
		get {
			if (_instance == null) {
				_instance = new EconomicsManager ();
			}
			return _instance;
		}
	}

	public float GetMarketValue(ResourceId resource) {
		return MarketValue [resource];
	}
}
