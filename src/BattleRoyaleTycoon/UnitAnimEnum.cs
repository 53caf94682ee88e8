/*
 * Holds animation handles as public static fields whose values are looked up by name. The static
 * constructor uses reflection to list every public static field and assigns each the UnitAnim that
 * V_AnimationSystem.UnitAnim.GetUnitAnim returns for the field's own name. The runtime runs that
 * constructor once, before the first access to any member, so all fields are filled by then.
 * Renaming a field therefore changes which animation it receives, and a new field only needs to be
 * named after its animation.
 */
using System.Reflection;

namespace BattleRoyaleTycoon
{
	public class UnitAnimEnum
	{
		public static V_AnimationSystem.UnitAnim dMarine_AimWeaponRight;
		public static V_AnimationSystem.UnitAnim dMarine_AimWeaponLeft;
		public static V_AnimationSystem.UnitAnim dMarine_ShootWeaponRight;
		public static V_AnimationSystem.UnitAnim dMarine_ShootWeaponLeft;

		public static V_AnimationSystem.UnitAnim dMarine_AimWeaponRightInvertV;
		public static V_AnimationSystem.UnitAnim dMarine_ShootWeaponRightInvertV;

		public static V_AnimationSystem.UnitAnim dMarine_ReloadRifleRight;
		public static V_AnimationSystem.UnitAnim dMarine_ReloadRifleLeft;

		public static V_AnimationSystem.UnitAnim dMarine_IdleDown;
		public static V_AnimationSystem.UnitAnim dMarine_CrouchIdleDown;

		public static V_AnimationSystem.UnitAnim Aim_SwordTwoHandedChargeRight;

		public static V_AnimationSystem.UnitAnim Aim_PistolRight;
		public static V_AnimationSystem.UnitAnim Aim_PistolLeft;
		public static V_AnimationSystem.UnitAnim Aim_PistolShootRight;
		public static V_AnimationSystem.UnitAnim Aim_PistolShootLeft;

		public static V_AnimationSystem.UnitAnim Aim_PistolReloadRight;
		public static V_AnimationSystem.UnitAnim Aim_PistolReloadLeft;

		public static V_AnimationSystem.UnitAnim Aim_ShotgunRight;
		public static V_AnimationSystem.UnitAnim Aim_ShotgunLeft;
		public static V_AnimationSystem.UnitAnim Aim_ShotgunShootRight;
		public static V_AnimationSystem.UnitAnim Aim_ShotgunShootLeft;

		public static V_AnimationSystem.UnitAnim Aim_ShotgunReloadRight;
		public static V_AnimationSystem.UnitAnim Aim_ShotgunReloadLeft;

		public static V_AnimationSystem.UnitAnim Worker_BroomCleanDownLeft;
		public static V_AnimationSystem.UnitAnim Worker_BroomCleanDownRight;

		public static V_AnimationSystem.UnitAnim Aim_GrabRight;
		public static V_AnimationSystem.UnitAnim Aim_GrabLeft;

		public static V_AnimationSystem.UnitAnim dBareHands_Victory;
		public static V_AnimationSystem.UnitAnim dBareHands_IdleDown;

		static UnitAnimEnum()
		{
			FieldInfo[] fields = typeof(UnitAnimEnum).GetFields(BindingFlags.Static | BindingFlags.Public);
			foreach (FieldInfo field in fields)
			{
				if (field != null)
				{
					// Only public static fields are filled; a private or non-static field would
					// keep its default value.
					field.SetValue(null, V_AnimationSystem.UnitAnim.GetUnitAnim(field.Name));
				}
			}
		}
	}
}
