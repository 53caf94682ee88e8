/// <summary>
/// Performs a dash for an object by passing a direction and distance to a V_IDash built from the
/// walker's TeleportTo and GetPosition. The direction comes either from the caller or from a
/// DashDir mode with per-axis multipliers. TriggerAction runs a callback supplied by the caller.
/// </summary>
public class V_ObjectAction_Dash {
	public int id;
	private V_Object parentObject;
	private V_IObjectWalker objectWalker;
	private System.Func<V_Object> GetActiveTarget;

	private V_IDash dash;
	
	private System.Action TriggerActionFunc;

	public V_ObjectAction_Dash(V_Object parentObject, V_IObjectWalker objectWalker, System.Func<V_Object> GetActiveTarget) {
		// Random id from 100000 to 999998, since the integer Range excludes its upper bound.
		id = UnityEngine.Random.Range(100000, 999999);
		this.parentObject = parentObject;
		this.objectWalker = objectWalker;
		this.GetActiveTarget = GetActiveTarget;
		dash = new V_IDash_Class(objectWalker.TeleportTo, objectWalker.GetPosition);
		// Starts as an empty action, so TriggerAction can run before SetTriggerActionFunc is
		// called.
		TriggerActionFunc = () => { };
	}
	
	public static string GetDashDirString(int enumInt) { return GetDashDirString((DashDir)enumInt); }

	public static string GetDashDirString(DashDir dashDir) {
		switch (dashDir) {
		// Values outside the three modes fall back to the enum's name; for example, an int of 5
		// gives "5".
		default: return string.Empty+dashDir;
		case DashDir.LastMoveDir: return Localization.GetString(Localization.Key.LastMoveDir);
		case DashDir.TargetDir: return Localization.GetString(Localization.Key.TargetDir);
		case DashDir.Random: return Localization.GetString(Localization.Key.Random);
		}
	}

	public void SetTriggerActionFunc(System.Action TriggerActionFunc) {
		this.TriggerActionFunc = TriggerActionFunc;
	}

	public void Dash(float distance, DashDir dashDir, float dashDirModX, float dashDirModY) {
		dash.Dash(GetDashDir(dashDir, dashDirModX, dashDirModY), distance);
	}

	public void Dash(float distance, UnityEngine.Vector3 dashDir) {
		dash.Dash(dashDir, distance);
	}

	public void TriggerAction() {
		TriggerActionFunc();
	}

	private UnityEngine.Vector3 GetDashDir(DashDir dashDir, float dashDirModX, float dashDirModY) {
		switch (dashDir) {
		case DashDir.LastMoveDir:
		default:
			UnityEngine.Vector3 lastMoveDir = objectWalker.GetLastMoveDir();
			// The multipliers scale each axis. A last move of (1, 0.5) with dashDirModX -1 and
			// dashDirModY 2 gives (-1, 1).
			lastMoveDir.x *= dashDirModX;
			lastMoveDir.y *= dashDirModY;
			return lastMoveDir;
		case DashDir.TargetDir:
			V_Object target = GetActiveTarget();
			UnityEngine.Vector3 targetMoveDir;
			if (target == null) {
				targetMoveDir = objectWalker.GetLastMoveDir();
			} else {
				targetMoveDir = (target.GetPosition() - objectWalker.GetPosition()).normalized;
			}
			targetMoveDir.x *= dashDirModX;
			targetMoveDir.y *= dashDirModY;
			return targetMoveDir;
		case DashDir.Random:
			// Each axis lies in -1 to 1 and z is 0; this vector is neither normalized nor scaled
			// by the multipliers.
			return new UnityEngine.Vector3(UnityEngine.Random.Range(-1f, +1f), UnityEngine.Random.Range(-1f, +1f));
		}
	}

	public enum DashDir {
		LastMoveDir,
		TargetDir,
		Random,
	}

}
