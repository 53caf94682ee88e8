/*
 * Describes the attacking side of targeting. It reports its parent object and that object's
 * position, and fixes at construction whether it causes button damage, number damage or both,
 * which V_ITarget_Actee_Class checks before allowing itself to be targeted.
 */
using UnityEngine;

public class V_ITarget_Actor_Class : V_ITarget_Actor {

    V_Object parentObject;
    bool causesButtonDamage;
    bool causesNumberDamage;

    public V_ITarget_Actor_Class(V_Object parentObject, bool causesButtonDamage, bool causesNumberDamage) {
        this.parentObject = parentObject;
        this.causesButtonDamage = causesButtonDamage;
        this.causesNumberDamage = causesNumberDamage;
    }

    public V_Object GetParentObject() {
        return parentObject;
    }

    public Vector3 GetPosition() {
        return parentObject.GetPosition();
    }

    public bool CanCauseButtonDamage() {
        return causesButtonDamage;
    }

    public bool CanCauseNumberDamage() {
        return causesNumberDamage;
    }
}
