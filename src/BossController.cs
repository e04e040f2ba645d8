/*
 * Defines two enums: eight boss states and five trigger kinds, numbered from zero.
 */
using UnityEngine;

public enum BossStatus {
    IDLE,
    ALL,
    RUN,
    JUMP,
    FALL,
    SLIPPING,
    WALLSLIDE,
    STOP,
}

public enum BossTriggerType {
    JUMP = 0,
    SPAWN,
    CHANGE_SPEED,
    DEFAULT,
    GATE,
}
