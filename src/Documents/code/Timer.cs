/*
 * Three timer states: Stopped, Paused and Playing.
 */
using UnityEngine;

public enum TimerState { Stopped, Paused, Playing }
