/*
 * Each update adds a per-second change, scaled by deltaTime, to a vector read through a getter.
 * The result passes through an optional validator and is written back through a setter, then
 * OnAfterSetVector is raised with the stored value. It runs on the superlogic-inactive path only
 * when asked to. AddLogic_SlideDir uses it to slide an object in a direction at a changing speed.
 */
using System;
using UnityEngine;

public class V_ObjectLogic_VectorIncreaser : V_IObjectActiveLogic, V_IActiveInactive {

    public class OnAfterSetVectorEventArgs : EventArgs {
        public Vector3 vector;
    }

    Action<Vector3> SetVector;
    Func<Vector3> GetVector;
    Func<Vector3> GetVectorIncrease;
    Func<Vector3, Vector3> ValidateNewVector;

    bool runWhileSuperLogicInactive;

    bool active;

    public event EventHandler<OnAfterSetVectorEventArgs> OnAfterSetVector;

    public V_ObjectLogic_VectorIncreaser(Action<Vector3> SetVector, Func<Vector3> GetVector, Func<Vector3> GetVectorIncrease, Func<Vector3, Vector3> ValidateNewVector = null, bool runWhileSuperLogicInactive = false) {
        this.SetVector = SetVector;
        this.GetVector = GetVector;
        this.GetVectorIncrease = GetVectorIncrease;
        // Without a validator, the new vector is stored unchanged.
        if (ValidateNewVector == null) ValidateNewVector = delegate (Vector3 vec) { return vec; };
        this.ValidateNewVector = ValidateNewVector;
        this.runWhileSuperLogicInactive = runWhileSuperLogicInactive;

        this.active = true;
    }

    public void Update(float deltaTime) {
        if (!this.active) return;

        // For example, vector (0,0), increase (10,0) and deltaTime 0.1 give (1,0).
        Vector3 newVector = this.GetVector() + this.GetVectorIncrease() * deltaTime;
        newVector = this.ValidateNewVector(newVector);

        this.SetVector(newVector);

        if (OnAfterSetVector != null) OnAfterSetVector(this, new OnAfterSetVectorEventArgs { vector = newVector });
    }

    public void UpdateAsSuperLogicActive(float deltaTime) {
        Update(deltaTime);
    }

    public void UpdateAsSuperLogicInactive(float deltaTime) {
        if (this.runWhileSuperLogicInactive) Update(deltaTime);
    }

    public void SetActive() {
        this.active = true;
    }

    public void SetInactive() {
        this.active = false;
    }


    // STATIC
    public static void AddLogic_SlideDir(V_Object instanceObject, Vector3 dir, float speed, float speedIncreaser) {
        V_ObjectLogic_VectorIncreaser slideLogic = null;
        V_ObjectLogic_Custom disableLogic = null;

        V_IObjectTransform objectAutoTranslater = instanceObject.GetLogic<V_IObjectTransform>();

        // Reads the captured speed on every call, so changes made by disableLogic change the slide
        // rate.
        Func<Vector3> GetVector = delegate () {
            return dir * speed;
        };

        disableLogic = new V_ObjectLogic_Custom();
        // Only OnUpdate is subscribed, so the speed changes only on the plain Update path. With
        // speed 100 and speedIncreaser -50, speed reaches 0 after 2 seconds and both logics turn
        // off; with a non-negative speedIncreaser and a positive speed, the slide never stops.
        disableLogic.OnUpdate += delegate (object sender, V_ObjectLogic_Custom.OnUpdateEventArgs e) {
            speed += speedIncreaser * e.deltaTime;
            if (speed <= 0) {
                disableLogic.SetInactive();
                slideLogic.SetInactive();
            }
        };

        // GetVector serves as the per-second increase, so the position moves by dir * speed each
        // second.
        slideLogic = new V_ObjectLogic_VectorIncreaser(objectAutoTranslater.SetPosition, objectAutoTranslater.GetPosition, GetVector);

        instanceObject.AddActiveLogic(disableLogic);
        instanceObject.AddActiveLogic(slideLogic);
    }
}
