/*
 * A task-system worker that can report its position, move to a point, and play victory or clean-up
 * animations, with a callback on arrival or when the animation ends.
 */
using System;
using UnityEngine;

namespace CM_TaskSystem {
    public interface CM_IWorker {

        Vector3 GetPosition();

        void MoveTo(Vector3 position, Action onArrivedAtPosition = null);

        void PlayVictoryAnimation(Action onAnimationComplete);

        void PlayCleanUpAnimation(Action onAnimationComplete);
    }
}
