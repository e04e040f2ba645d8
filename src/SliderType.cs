/*
 * Which volume a slider controls, sound or music, numbered 0 and 1.
 */
using UnityEngine;

public enum SliderType {
    SOUND,
    MUSIC,
}
