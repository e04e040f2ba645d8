/*
 * Goal states, on the ground or flying, numbered 0 and 1.
 */
using UnityEngine;

public enum GoalState {
    GROUND,
    FLY,
}
