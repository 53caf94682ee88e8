/*
 * Holds animation-type handles in public static fields that the static constructor fills by
 * reflection. Each field gets the UnitAnimType that GetUnitAnimType returns for the field's own
 * name, so a field's name decides which type it gets.
 */
using System.Reflection;

namespace BattleRoyaleTycoon
{
	public class UnitAnimTypeEnum
	{
		public static V_AnimationSystem.UnitAnimType dBareHands_Walk;
		public static V_AnimationSystem.UnitAnimType dBareHands_Idle;
		public static V_AnimationSystem.UnitAnimType dBareHands_Attack;
		public static V_AnimationSystem.UnitAnimType dBareHands_Grab;
		public static V_AnimationSystem.UnitAnimType dBareHands_Roll;

		public static V_AnimationSystem.UnitAnimType dMarine_Walk;
		public static V_AnimationSystem.UnitAnimType dMarine_Idle;
		public static V_AnimationSystem.UnitAnimType dMarine_Attack;
		public static V_AnimationSystem.UnitAnimType dMarine_CrouchWalk;
		public static V_AnimationSystem.UnitAnimType dMarine_CrouchIdle;

		public static V_AnimationSystem.UnitAnimType Worker_BroomClean;

		static UnitAnimTypeEnum()
		{
			FieldInfo[] fields = typeof(UnitAnimTypeEnum).GetFields(BindingFlags.Static | BindingFlags.Public);
			foreach (FieldInfo field in fields)
			{
				if (field != null)
				{
					// As in UnitAnimEnum, only public static fields are looked up.
					field.SetValue(null, V_AnimationSystem.UnitAnimType.GetUnitAnimType(field.Name));
				}
			}
		}
	}
}
