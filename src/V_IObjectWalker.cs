/*
 * A walker that its owner advances by passing deltaTime to Update. Each MoveTo overload takes an
 * arrival callback and an interruption callback, both receiving a Vector3. The longer overloads
 * add a maximum final path distance and alternative positions, and one replaces the fixed target
 * with a position function plus a timer value. The stop, clear and equality methods whose names
 * end in IfMatches or Equal take those same callbacks as arguments to compare against.
 */
using System;
using UnityEngine;

public interface V_IObjectWalker {

    public event Action OnStartMoving;

    public event Action OnStopMoving;

    void Update(float deltaTime);

    void SetSpeed(float speed);

    float GetSpeed();


    /// <summary> return true if this unit is walking or false if unit is idle standing still </summary>
    bool IsMoving();

    void SetIsMoving(bool isMoving);


    bool IsStopped();
    UnityEngine.Vector3 GetPosition();
    void SetPosition(UnityEngine.Vector3 position);

    UnityEngine.Vector3 GetLastMoveDir();
    void SetLastMoveDir(UnityEngine.Vector3 lastMoveDir);


    UnityEngine.Vector3 GetMovingToFinalPosition();


    /// <summary>
    /// StopMoving has no result; TryStopMoving returns a bool for callers that need to know whether
    /// stopping happened.
    /// </summary>
    public void StopMoving();

    public void StopMovingIgnoreInterrupt();
    public void StopMovingIgnoreInterruptIfMatches(Action<Vector3> OnPathMovementInterrupted);
    public void StopMovingIfOnPathArrivedAtPositionMatches(Action<Vector3> OnPathArrivedAtPosition);

    /// <summary>
    /// Takes both callbacks together; the two methods below it each take one.
    /// </summary>
    public void ClearCallbacksIfMatches(Action<Vector3> OnPathMovementInterrupted, Action<Vector3> OnPathArrivedAtPosition);
    public void ClearOnPathMovementInterruptedIfMatches(Action<Vector3> OnPathMovementInterrupted);
    public void ClearOnPathArrivedAtPositionIfMatches(Action<Vector3> OnPathArrivedAtPosition);

    public bool IsOnPathArrivedAtPositionEqual(Action<Vector3> OnPathArrivedAtPosition);

    public void TeleportTo(Vector3 position);

    public bool TryStopMoving();

    /// <summary>
    /// The handler interface offers stop-position checks and nearby valid-position searches.
    /// </summary>
    void SetUnitOverlapHandler(V_IUnitOverlapHandler unitOverlapHandler);

    void MoveTo(Vector3 moveToPosition, Action<Vector3> OnPathArrivedAtPosition, Action<Vector3> OnPathMovementInterrupted);

    void MoveTo(Vector3 moveToPosition, float finalPathMaxDistance, V_IObjectWalker_Class.AlternativePositions alternativePositions, Action<Vector3> OnPathArrivedAtPosition, Action<Vector3> OnPathMovementInterrupted);
    /// <summary>
    /// Same as the overload above, plus a flag for reaching the exact final position.
    /// </summary>
    void MoveTo(Vector3 moveToPosition, float finalPathMaxDistance, V_IObjectWalker_Class.AlternativePositions alternativePositions, Action<Vector3> OnPathArrivedAtPosition, Action<Vector3> OnPathMovementInterrupted, bool moveToExactFinalPosition);

    /// <summary>
    /// The target is read from a function rather than fixed, paired with a timer value.
    /// </summary>
    void MoveTo(Func<Vector3> GetMoveToPosition, float testMoveToPositionTimer, float finalPathMaxDistance, V_IObjectWalker_Class.AlternativePositions alternativePositions, Action<Vector3> OnPathArrivedAtPosition, Action<Vector3> OnPathMovementInterrupted);
}
