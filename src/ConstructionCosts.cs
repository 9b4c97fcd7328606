/*
 * Loads base building costs from the SharedConstantsBuildingCosts table into a dictionary keyed by
 * building type, dividing the percentage columns by 100. BuildingCostFor copies a base entry and
 * scales the copy to the requested level. Init runs in Start, so cost lookups need Start to have
 * run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameEngineLib; 
	
public class ConstructionCosts : GameBaseObject {
	private SortedDictionary<int, BuildingCost> buildings_;
	private SortedDictionary<int, BuildingCost> armyUnits_;
	private float multiplier = 1.25f;
	
	public class BuildingCost {
		public UInt16 type;
		public float cost_pow;
		public float time_pow;
		public float maint_multpl;
		public UInt32 time_to_ready;
		public UInt16 cost_gold;
		public float init_cost_food;
		public UInt32 cost_food;
		public UInt32 cost_iron;
		public UInt32 cost_lumber;
		public UInt32 cost_stone;
		public int cost_level;
		
		public BuildingCost() {
		}
		
		public BuildingCost(BuildingCost source) {
			type = source.type;
			maint_multpl  = source.maint_multpl;
			cost_pow = source.cost_pow;
			time_pow = source.time_pow;
			time_to_ready = source.time_to_ready;
			cost_gold = source.cost_gold;
			cost_food = source.cost_food;
			cost_iron = source.cost_iron;
			cost_lumber = source.cost_lumber;
			cost_stone = source.cost_stone;
			init_cost_food = source.init_cost_food;
			cost_level = source.cost_level;
		}
		
		public override string ToString() {
			return Language.Get("%%NAME_TYPE") + " " + type + ", " + 
				   Language.Get("%%STR_TIME_TO_READY") + " " + time_to_ready + ", " + 
				   Language.Get("%%NAME_GOLD_NEED") + " " + cost_gold + ", " + 
				   Language.Get("%%NAME_FOOD_NEED") + " " + cost_food + ", " + 
				   Language.Get("%%NAME_IRON_NEED") + " " + cost_iron + ", " + 
				   Language.Get("%%NAME_LUMBER_NEED") + " " + cost_lumber + ", " + 
				   Language.Get("%%NAME_STONE_NEED") + " " + cost_stone;
		}
		
		/// <summary>
		/// Scales gold, iron, lumber and stone by cost_pow once for each level above 1. Food starts
		/// from init_cost_food and scales by maint_multpl. For example, iron 100 with cost_pow 1.5
		/// at level 3 gives 100 × 1.5 × 1.5 = 225.
		/// </summary>
		public void MultiplyByLevels(UInt16 level, float multiplier) {
			int iterations = 0;
			float tempGold = cost_gold;
			double tempFood = init_cost_food;
			double tempIron = cost_iron;
			double tempLumber = cost_lumber;
			double tempStone = cost_stone;
			double tempTime = time_to_ready;
			for(int i = 2; i <= level; i++) {
				tempGold *= cost_pow;
				tempFood = tempFood * (maint_multpl);
				tempIron *= cost_pow;
				tempLumber *= cost_pow;
				tempStone *= cost_pow;
				// At level i the time grows by time_pow^((2i−1)/(i−1)): the exponent is 3 at i=2
				// and 2.5 at i=3. For example, 100 seconds with time_pow 1.1 at level 2 gives
				// 133.1, which rounds to 133.
				tempTime *= Mathf.Pow(time_pow, ((i + (i-1)) / (float)(i-1)));
				iterations++;
			}
			// Level 1 time is fixed at 30 for type 15 and at 60 otherwise; level 0 keeps the base
			// time.
			if(type == 15 && level == 1) {
				tempTime = 30;
			} else if (level == 1) {
				tempTime = 60;
			}
			// Rounds halves away from zero, so 2.5 becomes 3.
			time_to_ready = (UInt32)Math.Round(tempTime, MidpointRounding.AwayFromZero);
			cost_gold = (UInt16)Math.Round((double)tempGold, MidpointRounding.AwayFromZero);
			cost_food = (UInt32)Math.Round(tempFood, MidpointRounding.AwayFromZero);
			cost_iron = (UInt32)Math.Round(tempIron, MidpointRounding.AwayFromZero);
			cost_lumber = (UInt32)Math.Round(tempLumber, MidpointRounding.AwayFromZero);
			cost_stone = (UInt32)Math.Round(tempStone, MidpointRounding.AwayFromZero);
			cost_level = level;
		}
		
		private float CalculateTime(UInt16 level, UInt16 orig_time, float mp) {
			if(level > 1) {
				return (CalculateTime((UInt16)(level-1), orig_time, mp) * Mathf.Pow(mp, (float)((level + (level-1)) / (level-1))));
			}
			return orig_time;
		}
	}
	
	private void Start() {
		Init();
	}
	
	public BuildingCost BuildingCostFor(UInt16 type, UInt16 level) {
		BuildingCost result = null;
		
		// Types at or above the entry count return null.
		if(type >=0 && type < buildings_.Count) {
			// The base entry is copied so that level scaling never changes the stored base costs.
			result = new BuildingCost(buildings_[type]);
			result.MultiplyByLevels(level, multiplier);
		}	
			
		return result;
	}
	
	public BuildingCost UnitCostFor(UInt16 type, UInt16 level) {
		BuildingCost result = null;
		if(type >= 0 && type < armyUnits_.Count) {
			// Unlike BuildingCostFor, this returns the stored object itself, with no copy and no
			// level scaling.
			result = armyUnits_[type];
		}
		return result;
	}
	
	private void Init() {
		Log("Construction Costs about to init");
		buildings_ = new SortedDictionary<int, BuildingCost>();
		SharedConstantsBuildingCosts consts = new SharedConstantsBuildingCosts();
		UInt16 [,] costs = consts.BuildingCosts;
		Log("Buildings found: " + costs.GetLength(0));
		for(int i = 0; i < costs.GetLength(0); i++) {
			BuildingCost bc = new BuildingCost();
			bc.type = costs[i,0];
			// Columns 1, 2, 3 and 6 hold percentages; for example, 125 becomes 1.25.
			bc.cost_pow = costs[i,1] / 100.0f;
			bc.time_pow = costs[i,2] / 100.0f;
			bc.maint_multpl = costs[i,3] / 100.0f;
			bc.time_to_ready = costs[i,4];
			bc.cost_gold = costs[i,5];
			bc.init_cost_food = costs[i,6] / 100.0f;
			bc.cost_iron = costs[i,7];
			bc.cost_lumber = costs[i,8];
			bc.cost_stone = costs[i,9];
			// Add throws if two rows share a type.
			buildings_.Add(bc.type, bc);
		}
		armyUnits_ = new SortedDictionary<int, BuildingCost>();
	}
}
