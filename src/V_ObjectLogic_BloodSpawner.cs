/*
 * Counts down a timer on every update, whichever superlogic path calls it. Each time the timer
 * runs out it spawns blood through Blood_Handler, using the supplied amount, position and
 * direction, then raises OnSpawnBlood.
 */
using System;
using UnityEngine;

public class V_ObjectLogic_BloodSpawner : V_IObjectActiveLogic {

	private float timer;

	Func<float> GetTimerMax;
	Func<int> GetBloodAmount;
	Func<Vector3> GetPosition;
	Func<Vector3> GetMoveDir;

	public event EventHandler OnSpawnBlood;

	public V_ObjectLogic_BloodSpawner(Func<float> GetTimerMax, Func<int> GetBloodAmount, Func<Vector3> GetPosition, Func<Vector3> GetMoveDir) {
		this.GetTimerMax = GetTimerMax;
		this.GetBloodAmount = GetBloodAmount;
		this.GetPosition = GetPosition;
		this.GetMoveDir = GetMoveDir;

		timer = GetTimerMax();
    }


	public void Update(float deltaTime) {
		timer -= deltaTime;
		// At most one spawn happens per call, and the overshoot carries into the next interval:
		// with max 2, timer 0.5 and delta 1, the timer becomes -0.5 and then 1.5.
		if (timer <= 0) {
			// GetTimerMax is read again at every reset, so the interval can change between spawns.
			timer += GetTimerMax();

			Blood_Handler.SpawnBlood(GetBloodAmount(), GetPosition(), GetMoveDir());

			if (OnSpawnBlood != null) OnSpawnBlood(this, EventArgs.Empty);
		}
	}

	public void UpdateAsSuperLogicActive(float deltaTime) {
		Update(deltaTime);
	}

	public void UpdateAsSuperLogicInactive(float deltaTime) {
		Update(deltaTime);
	}
}
