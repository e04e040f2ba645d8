/*
 * Lists five emitter kinds, from Sparkle to Droplet, numbered from zero.
 */
using UnityEngine;

public enum EmitterType {
    Sparkle,
    Smoke,
    Ring,
    Die,
    Droplet,
}
