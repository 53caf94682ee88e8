/*
 * A heal target that reports whether it needs health, accepts heals and signals death.
 */
using System;
using UnityEngine;

public interface V_IHeal_Actee {
    event EventHandler OnDead;

    Vector3 GetPosition();

    bool NeedsHealth();

    bool IsHealthFull();

    void Heal(V_IHeal_Actor healActor, int healAmount);
}
