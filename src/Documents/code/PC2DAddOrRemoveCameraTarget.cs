/*
 * Two choices for a camera target: Add or Remove.
 */
using UnityEngine;

public enum PC2DAddOrRemoveCameraTarget
{
    Add,
    Remove
}
