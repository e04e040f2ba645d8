/*
 * Enemy behaviour states: idle, walking, turning and dying, numbered 0 to 3.
 */
using UnityEngine;

public enum EnemyState {
    IDLE,
    WALK,
    TURN,
    DIE,
}
