/*
 * Records per-month sales statistics in four parallel lists whose last element is the current
 * month: sale count, revenue, summed waiting-queue ticks and their average. The constructor stores
 * Clock's month and subscribes to Clock.OnNewMonth, which appends a zero to each list. AddSale
 * updates the last element and raises the instance, static and data-changed events. Init must run
 * before OnAnyAddSale_SubUnsub is used, since it resets the static event and builds that wrapper.
 */
using static MyUtils;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BattleRoyaleTycoon
{
	public class DataLog
	{
		public static event EventHandler OnAnyAddSale;

		public static EventHandlerClass.SubUnsubHandler OnAnyAddSale_SubUnsub;

		private static void InitSubUnsub_Static()
		{
			OnAnyAddSale_SubUnsub = new EventHandlerClass.SubUnsubHandler(h => OnAnyAddSale += h, h => OnAnyAddSale -= h);
		}

		/// <summary>
		/// Drops every static subscriber, so each Init call starts with no listeners on
		/// OnAnyAddSale.
		/// </summary>
		public static void CleanUp()
		{
			OnAnyAddSale_SubUnsub = null;
			OnAnyAddSale = null;
		}

		public static void Init()
		{
			CleanUp();
			InitSubUnsub_Static();
        }

		public event EventHandler OnAddSale;
		public event EventHandler OnNewMonth;
		public event EventHandler OnDataChanged;

		public int startingMonthIndex;
		public List<int> guestCountList;
		public List<GoldCost> revenueList;
		public List<int> waitingQueueTicksTotalList;
		public List<int> waitingQueueAvgTimeList;

		public DataLog()
		{
			startingMonthIndex = Clock.GetMonthUncapped();
            Clock.OnNewMonth += Clock_OnNewMonth;

            // Setup calls the virtual Setup_Custom, so a subclass override runs here, before the
            // subclass constructor body.
            Setup();
		}

		void Setup()
		{
			guestCountList = new List<int>()
			{
				0
			};
			revenueList = new List<GoldCost>()
			{
				new GoldCost(0)
			};
			waitingQueueTicksTotalList = new List<int>()
			{
				0
			};

			waitingQueueAvgTimeList = new List<int>()
			{
				0
			};

			Setup_Custom();
		}

		protected virtual void Setup_Custom()
		{
		}

		protected virtual void Clock_OnNewMonth(object sender, EventArgs e)
		{
			guestCountList.Add(0);
			revenueList.Add(new GoldCost(0));
			waitingQueueTicksTotalList.Add(0);
			waitingQueueAvgTimeList.Add(0);

			Clock_OnNewMonth_Custom();
			// Subclass month data is added before OnNewMonth fires, so listeners see every list
			// already extended.
			OnNewMonth?.Invoke(this, EventArgs.Empty);
		}

		protected virtual void Clock_OnNewMonth_Custom()
		{
		}

		protected void TriggerOnDataChanged()
		{
			OnDataChanged?.Invoke(this, EventArgs.Empty);
        }

        public void AddSale(GoldCost goldCost, int waitingQueueTicks)
		{
			// Every list is indexed by guestCountList.Count - 1, so all four lists must stay the
			// same length.
			guestCountList[guestCountList.Count - 1]++;
			revenueList[guestCountList.Count - 1] += goldCost;
			waitingQueueTicksTotalList[guestCountList.Count - 1] += waitingQueueTicks;
			// Integer average for the month: 3 sales with 250 waiting ticks in total gives 83. The
			// count was just incremented, so for a month started at zero the divisor is at least
			// 1.
			waitingQueueAvgTimeList[guestCountList.Count - 1] = waitingQueueTicksTotalList[guestCountList.Count - 1] / guestCountList[guestCountList.Count - 1];

			OnAddSale?.Invoke(this, EventArgs.Empty);
			OnAnyAddSale?.Invoke(this, EventArgs.Empty);
			TriggerOnDataChanged();
		}

		SaveObject GetSaveObject()
		{
			return new SaveObject
			{
				startingMonthIndex = startingMonthIndex,
				guestCountList = guestCountList,
				revenueList = revenueList,
				waitingQueueTicksTotalList = waitingQueueTicksTotalList,
				waitingQueueAvgTimeList = waitingQueueAvgTimeList
			};
		}

		public string Save()
		{
			return JsonUtility.ToJson(GetSaveObject());
		}

		public void Load(string saveJson)
		{
			// Empty save text round-trips the current data, leaving it unchanged.
			if (string.IsNullOrEmpty(saveJson))
			{
				saveJson = JsonUtility.ToJson(GetSaveObject());
			}

			SaveObject saveObject = JsonUtility.FromJson<SaveObject>(saveJson);
			startingMonthIndex = saveObject.startingMonthIndex;
			guestCountList = saveObject.guestCountList;
			revenueList = saveObject.revenueList;
			waitingQueueTicksTotalList = saveObject.waitingQueueTicksTotalList;
			waitingQueueAvgTimeList = saveObject.waitingQueueAvgTimeList;
		}

		[Serializable]
		struct SaveObject
		{
			public int startingMonthIndex;
			public List<int> guestCountList;
			public List<GoldCost> revenueList;
			public List<int> waitingQueueTicksTotalList;
			public List<int> waitingQueueAvgTimeList;
		}
	}
}
