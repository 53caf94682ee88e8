/*
 * Holds a whole-number gold amount, formats it through Bank with or without a dollar sign, and
 * adds amounts into new instances.
 */
using UnityEngine;
using Rewired;

namespace BattleRoyaleTycoon {
	[System.Serializable]
	public class GoldCost {
			/// <summary>
			/// One shared instance, so SetAmount on it changes the value every holder of zero sees.
			/// </summary>
			public static GoldCost zero = new GoldCost(0);
			public int amount;

			public GoldCost(int amount) {
					this.amount = amount;
			}

			public void SetAmount(int amount) {
					this.amount = amount;
			}

			public string ToStringNoDollarSign() {
					return Bank.GetGoldAmountString(amount, false);
			}

			public override string ToString() {
					return Bank.GetGoldAmountString(amount, true);
			}

			/// <summary>
			/// Both operators build a new GoldCost and leave their operands unchanged.
			/// </summary>
			public static GoldCost operator +(GoldCost a, GoldCost b) {
					return new GoldCost(a.amount + b.amount);
			}

			public static GoldCost operator +(GoldCost a, int b) {
					return new GoldCost(a.amount + b);
			}
	}
}
