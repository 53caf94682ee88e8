/*
 * Decides, for each projectile passed in, whether to deflect it.
 */
using UnityEngine;

public interface V_IProjectileDeflector {
    bool ShouldDeflect(V_IProjectile iprojectile);
}
