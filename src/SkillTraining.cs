/*
 * Builds training progress for one skill of one ninja on every time tick, raising the skill one
 * level each time progress reaches 22. SkillTrainer creates a session through BeginTraining, the
 * ninja resumes it, and DestroySelf ends it. Once the skill is maxed, the session stops its
 * trainer and raises its own completion event and the static one.
 */
using System;
using UnityEngine;

public static partial class NinjaTycoon {
	public class SkillTraining {
		public static MyUtils.EventHandlerClass.SubUnsubHandler OnAnyTrainingCompleted_SubUnsub;

		public static event EventHandler OnAnyTrainingCompleted;
		public event EventHandler OnTrainingTick;
		public event EventHandler OnTrainingCompleted;

		public enum State {
			Inactive,
			Active,
		}

		public State state;

		SkillTrainer.Type trainType;
		Ninja.Skill.Type skillType;
		Ninja ninja;
		SkillTrainer skillTrainer;

		float progressTick;
		float progressTickIncrease;
		float progressTickIncreaseModifier;
		int progressTickMax;

		Func<bool> CanProgressTick;

		/// <summary>
		/// Subscribes when constructed; only DestroySelf unsubscribes, and
		/// SkillTrainer.StopTraining calls it.
		/// </summary>
		public SkillTraining() {
			TimeTickSystem.OnTimeTick += OnTimeTick;
		}

		static void InitSubUnsub_Static() {
			OnAnyTrainingCompleted_SubUnsub = new MyUtils.EventHandlerClass.SubUnsubHandler(delegate (EventHandler h) { OnAnyTrainingCompleted += h; }, delegate (EventHandler h) { OnAnyTrainingCompleted -= h; });
		}

		/// <summary>
		/// Removes every static completion subscriber; Init calls this before rebuilding the
		/// subscribe wrapper.
		/// </summary>
		public static void CleanUp() {
			OnAnyTrainingCompleted = null;
		}

		public static void Init() {
			CleanUp();
			InitSubUnsub_Static();
		}


		public static SkillTraining BeginTraining(SkillTrainer.Type trainType, Ninja.Skill.Type skillType, Ninja ninja, SkillTrainer skillTrainer, float progressTickIncreaseModifier, Func<bool> CanProgressTick, float productivity) {
			SkillTraining skillTraining = new SkillTraining();
			skillTraining.trainType = trainType;
			skillTraining.skillType = skillType;
			skillTraining.ninja = ninja;
			skillTraining.skillTrainer = skillTrainer;
			skillTraining.progressTickIncrease = 1f;
			skillTraining.progressTickIncreaseModifier = progressTickIncreaseModifier;
			skillTraining.progressTickMax = 22;
			skillTraining.CanProgressTick = CanProgressTick;
			skillTraining.SetProductivity(productivity);
			skillTraining.state = State.Inactive;
			return skillTraining;
		}

		public Ninja.Skill.Type GetSkillType() {
			return skillType;
		}
		public SkillTrainer.Type GetTrainType() {
			return trainType;
		}
		public void Pause() {
			state = State.Inactive;
		}
		public void Resume() {
			state = State.Active;
		}
		public float GetProductivity() {
			return progressTickIncrease;
		}
		public void SetProductivity(float productivity) {
			progressTickIncrease = 1f * productivity;
		}
				public void SetProgressTickIncreaseModifier(float progressTickIncreaseModifier) {
			this.progressTickIncreaseModifier = progressTickIncreaseModifier;
		}

		void OnTimeTick(object sender, TimeTickSystem.OnTimeTickEventArgs e) {
			if (state == State.Inactive || !CanProgressTick()) return;
			// The gain per tick multiplies productivity, the trainer's modifier and the level
			// speed multiplier. Productivity 1, modifier 2 and speed 1 add 2, so a level takes 11
			// ticks; any excess over 22 carries into the next level.
			progressTick += progressTickIncrease * progressTickIncreaseModifier * MapLevel.GetLevelGeneralSpeedMultiplier();
			if (progressTick >= progressTickMax) {
				// Skill level up
				progressTick -= progressTickMax;
				ninja.SkillTrainingIncrease(trainType, skillType);
				// OnTrainingTick fires only on a level up, not on every time tick.
				if (OnTrainingTick != null) OnTrainingTick(this, EventArgs.Empty);

				// Check if skill is maxed
				if (ninja.IsSkillTrainingMaxed(trainType, skillType)) {
					// Skill Maxed
					skillTrainer.StopTraining();
					// StopTraining has already unsubscribed this session and set the trainer back
					// to Idle, so completion handlers such as the one in BeginTrainingAll can
					// start a new session on the same trainer.
					if (OnTrainingCompleted != null) OnTrainingCompleted(this, EventArgs.Empty);
					if (OnAnyTrainingCompleted != null) OnAnyTrainingCompleted(this, new OnTrainingCompletedEventArgs { ninja = ninja, skillType = skillType, trainType = trainType});
				}
			}
		}

		public class OnTrainingCompletedEventArgs : EventArgs {
			public SkillTrainer.Type trainType;
			public Ninja.Skill.Type skillType;
			public Ninja ninja;
		}

		public void DestroySelf() {
			TimeTickSystem.OnTimeTick -= OnTimeTick;
		}
	}
}
