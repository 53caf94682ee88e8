/// <summary>
/// Presents several V_IObjectWalker instances as one by forwarding every call to whichever walker
/// is currently active. Only the active walker's OnStartMoving and OnStopMoving events are relayed
/// as this object's own events. SetActiveWalker hands over to another walker at the old one's
/// position, so callers keep one reference while the movement implementation underneath changes.
/// </summary>
public class V_ObjectWalker_Multiple : V_IObjectWalker {
	private V_IObjectWalker activeWalker;
	/// <summary>
	/// Stored, but only element 0 is read, as the starting walker; SetActiveWalker accepts any
	/// walker, whether in the array or not.
	/// </summary>
	private V_IObjectWalker[] walkerArr;

	public V_ObjectWalker_Multiple(V_IObjectWalker[] walkerArr) {
		this.walkerArr = walkerArr;
		// An empty array throws here, since element 0 must exist.
		this.activeWalker = walkerArr[0];

		// Subscribing to the first walker lets its movement events reach this object's listeners
		// from the start.
		activeWalker.OnStartMoving += ActiveWalker_OnStartMoving;
		activeWalker.OnStopMoving += ActiveWalker_OnStopMoving;

	}

	private void ActiveWalker_OnStartMoving() {
		// The null-conditional invoke does nothing when no one has subscribed.
		OnStartMoving?.Invoke();
	}

	private void ActiveWalker_OnStopMoving() {
		OnStopMoving?.Invoke();
	}

	public void SetActiveWalker(V_IObjectWalker walker) {
		// Stopping first means the new walker starts from where the old one halted. An
		// OnStopMoving raised by this call is still relayed, because the handlers are removed only
		// afterwards.
		activeWalker.StopMoving();
		// Only the position is copied; speed and last move direction stay as each walker had them.
		walker.SetPosition(activeWalker.GetPosition());
		// Detaching keeps the old walker's later events away from this object's listeners. Passing
		// the current walker again detaches and reattaches it, leaving one subscription.
		activeWalker.OnStartMoving -= ActiveWalker_OnStartMoving;
		activeWalker.OnStopMoving -= ActiveWalker_OnStopMoving;
		walker.OnStartMoving += ActiveWalker_OnStartMoving;
		walker.OnStopMoving += ActiveWalker_OnStopMoving;
		activeWalker = walker;
	}

	/// <summary>
	/// Listeners subscribe here once and keep receiving events across walker switches.
	/// </summary>
	public event System.Action OnStartMoving;
	public event System.Action OnStopMoving;

	public void Update(float deltaTime) {
		activeWalker.Update(deltaTime);
	}

	public void SetSpeed(float speed) {
		activeWalker.SetSpeed(speed);
	}

	public float GetSpeed() {
		return activeWalker.GetSpeed();
	}

	public bool IsMoving() {
		return activeWalker.IsMoving();
	}

	public void SetIsMoving(bool isMoving) {
		activeWalker.SetIsMoving(isMoving);
	}

	public bool IsStopped() {
		return activeWalker.IsStopped();
	}

	public UnityEngine.Vector3 GetPosition() {
		return activeWalker.GetPosition();
	}

	public void SetPosition(UnityEngine.Vector3 position) {
		activeWalker.SetPosition(position);
	}

	public UnityEngine.Vector3 GetLastMoveDir() {
		return activeWalker.GetLastMoveDir();
	}

	public void SetLastMoveDir(UnityEngine.Vector3 lastMoveDir) {
		activeWalker.SetLastMoveDir(lastMoveDir);
	}

	public UnityEngine.Vector3 GetMovingToFinalPosition() {
		return activeWalker.GetMovingToFinalPosition();
	}

	public void StopMoving() {
		activeWalker.StopMoving();
	}

	public void StopMovingIgnoreInterrupt() {
		activeWalker.StopMovingIgnoreInterrupt();
	}

	public void StopMovingIgnoreInterruptIfMatches(System.Action<UnityEngine.Vector3> OnPathMovementInterrupted) {
		activeWalker.StopMovingIgnoreInterruptIfMatches(OnPathMovementInterrupted);
	}

	public void StopMovingIfOnPathArrivedAtPositionMatches(System.Action<UnityEngine.Vector3> OnPathArrivedAtPosition) {
		activeWalker.StopMovingIfOnPathArrivedAtPositionMatches(OnPathArrivedAtPosition);
	}

	/// <summary>
	/// Teleports the active walker, so a later switch carries the teleported position over.
	/// </summary>
	public void TeleportTo(UnityEngine.Vector3 position) {
		activeWalker.TeleportTo(position);
	}

	public bool TryStopMoving() {
		return activeWalker.TryStopMoving();
	}

	public void ClearCallbacksIfMatches(System.Action<UnityEngine.Vector3> OnPathMovementInterrupted, System.Action<UnityEngine.Vector3> OnPathArrivedAtPosition) {
		activeWalker.ClearCallbacksIfMatches(OnPathMovementInterrupted, OnPathArrivedAtPosition);
	}

	public void ClearOnPathMovementInterruptedIfMatches(System.Action<UnityEngine.Vector3> OnPathMovementInterrupted) {
		activeWalker.ClearOnPathMovementInterruptedIfMatches(OnPathMovementInterrupted);
	}

	public void ClearOnPathArrivedAtPositionIfMatches(System.Action<UnityEngine.Vector3> OnPathArrivedAtPosition) {
		activeWalker.ClearOnPathArrivedAtPositionIfMatches(OnPathArrivedAtPosition);
	}

	public bool IsOnPathArrivedAtPositionEqual(System.Action<UnityEngine.Vector3> OnPathArrivedAtPosition) {
		return activeWalker.IsOnPathArrivedAtPositionEqual(OnPathArrivedAtPosition);
	}

	public void SetUnitOverlapHandler(V_IUnitOverlapHandler unitOverlapHandler) {
		activeWalker.SetUnitOverlapHandler(unitOverlapHandler);
	}

	public void MoveTo(UnityEngine.Vector3 moveToPosition, System.Action<UnityEngine.Vector3> OnPathArrivedAtPosition, System.Action<UnityEngine.Vector3> OnPathMovementInterrupted) {
		activeWalker.MoveTo(moveToPosition, OnPathArrivedAtPosition, OnPathMovementInterrupted);
	}

	/// <summary>
	/// Every MoveTo overload forwards to the active walker only, and a path started on it is
	/// stopped when SetActiveWalker switches away.
	/// </summary>
	public void MoveTo(UnityEngine.Vector3 moveToPosition, float finalPathMaxDistance, V_IObjectWalker_Class.AlternativePositions alternativePositions, System.Action<UnityEngine.Vector3> OnPathArrivedAtPosition, System.Action<UnityEngine.Vector3> OnPathMovementInterrupted) {
		activeWalker.MoveTo(moveToPosition, finalPathMaxDistance, alternativePositions, OnPathArrivedAtPosition, OnPathMovementInterrupted);
	}

	public void MoveTo(UnityEngine.Vector3 moveToPosition, float finalPathMaxDistance, V_IObjectWalker_Class.AlternativePositions alternativePositions, System.Action<UnityEngine.Vector3> OnPathArrivedAtPosition, System.Action<UnityEngine.Vector3> OnPathMovementInterrupted, bool moveToExactFinalPosition) {
		activeWalker.MoveTo(moveToPosition, finalPathMaxDistance, alternativePositions, OnPathArrivedAtPosition, OnPathMovementInterrupted, moveToExactFinalPosition);
	}

	public void MoveTo(System.Func<UnityEngine.Vector3> GetMoveToPosition, float testMoveToPositionTimer, float finalPathMaxDistance, V_IObjectWalker_Class.AlternativePositions alternativePositions, System.Action<UnityEngine.Vector3> OnPathArrivedAtPosition, System.Action<UnityEngine.Vector3> OnPathMovementInterrupted) {
		activeWalker.MoveTo(GetMoveToPosition, testMoveToPositionTimer, finalPathMaxDistance, alternativePositions, OnPathArrivedAtPosition, OnPathMovementInterrupted);
	}
}
