/*
 * Runs skill training for one ninja at a time on a training building and tracks whether it is idle
 * or training. BeginTraining replaces any current session with a new SkillTraining that ticks only
 * while the building is functioning, and the ninja resumes that session through a callback.
 * StopTraining ends the session and frees the ninja. BeginTrainingAll chains sessions so that each
 * finished skill is followed by another random valid one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class NinjaTycoon {
	public class SkillTrainer {
		/**
		 *	Handles Starting training sessions and stopping them
		 * 
		 * */

		public MyUtils.EventHandlerClass.SubUnsubHandler OnStateChange_SubUnsub;

		public enum State {
			Idle,		// Free
			Training,	// Training
		}

		public enum Type {
			Basic,	// Melee, Ranged
			Spec,
		}

        public event EventHandler OnTrainingTick;
        public event EventHandler OnStateChange;

        public Type type;
        public State state;

        public V_ObjectInfo_NinjaTycoon_Building infoBuilding;
        public float progressTickIncreaseModifier;

        SkillTraining skillTraining;
        Ninja ninja;


        public SkillTrainer() {
			InitSubUnsub();
            state = State.Idle;
        }
		void InitSubUnsub() {
			OnStateChange_SubUnsub = new MyUtils.EventHandlerClass.SubUnsubHandler(delegate (EventHandler h) { OnStateChange += h; }, delegate (EventHandler h) { OnStateChange -= h; });
		}


        public bool IsIdle() { return state == State.Idle; }
		public bool IsTraining() { return state == State.Training; }

		public string GetStateString() {
			return "" + state;
		}

		/**	Begin training all the skills of the type of this trainer (Basic/Spec)
		 * */
		public void BeginTrainingAll(Ninja ninja) {
			// Declared before it is assigned so the delegate can call itself. The chain ends when
			// GetValidTrainingSkillTypeList is empty. Each next pick waits 0.1 seconds, and by
			// then the finished session has already called StopTraining.
			Action trainNextSkill = null;
			trainNextSkill = delegate () {
				List<Ninja.Skill.Type> validTrainingSkillTypeList = ninja.GetValidTrainingSkillTypeList(type);
				if (validTrainingSkillTypeList.Count > 0) {
					Ninja.Skill.Type skillType = validTrainingSkillTypeList[UnityEngine.Random.Range(0, validTrainingSkillTypeList.Count)];
					BeginTraining(ninja, skillType);
                    skillTraining.OnTrainingCompleted += delegate (object sender, EventArgs e) {
						// The previous skill maxed out
						ninja.iNinja.StopMoving();
						CodeMonkey.Utils.FunctionTimer.Create(() => trainNextSkill(), 0.1f);
                    };
				}
			};
			trainNextSkill();
		}

		public void BeginTraining(Ninja ninja, Ninja.Skill.Type skillType) {
			if (skillTraining != null) {
				// Current training ongoing, stop
				StopTraining();
			}
			this.ninja = ninja;
			// The session starts Inactive and makes progress only after the ninja invokes the
			// callback that calls Resume.
			skillTraining = SkillTraining.BeginTraining(type, skillType, ninja, this, progressTickIncreaseModifier, infoBuilding.IsFunctioning, infoBuilding.GetWorkerProductivity());
			ninja.iNinja.BeginTraining(this, skillTraining, delegate() { skillTraining.Resume(); });
			// Adds the handlers subscribed to this trainer's OnTrainingTick at this moment;
			// handlers added to the trainer later do not reach this session.
			skillTraining.OnTrainingTick += OnTrainingTick;
            state = State.Training;
            if (OnStateChange != null) OnStateChange(this, EventArgs.Empty);
		}


		// Stop this training session
		public void StopTraining() {
			// Does nothing when no session is active, so repeated calls raise OnStateChange only
			// once.
			if (skillTraining != null) {
				skillTraining.DestroySelf();
				skillTraining = null;
				ninja.iNinja.StopTraining();
				ninja = null;
				state = State.Idle;
                if (OnStateChange != null) OnStateChange(this, EventArgs.Empty);
            }
		}

		public void SetProgressTickIncreaseModifier(float progressTickIncreaseModifier) {
			this.progressTickIncreaseModifier = progressTickIncreaseModifier;
            if (skillTraining != null) skillTraining.SetProgressTickIncreaseModifier(progressTickIncreaseModifier);
		}
		/// <summary>
		/// Unlike the modifier, productivity is not stored here; each new session reads it again
		/// from infoBuilding.GetWorkerProductivity.
		/// </summary>
		public void SetProductivity(float productivity) {
			if (skillTraining != null) skillTraining.SetProductivity(productivity);
		}


		public SkillTraining GetActiveSkillTraining() {
			return skillTraining;
		}
		public Ninja GetNinja() {
			return ninja;
		}

	}	
}
