/*
 * Extension that maps a 2D vector to the nearest of four directions by comparing the absolute
 * sizes of its components.
 */
using System;
using UnityEngine;

namespace LorroRa
{
    public static class Vector2Extensions
    {
        public static ClosestDirection GetClosestDirection(this Vector2 vector)
        {
            vector = vector.normalized;

            float horizontalDistance = Math.Abs(vector.x);
            float verticalDistance   = Math.Abs(vector.y);
            // Ties go to the vertical branch, so (1,1) gives Up and (-1,-1) gives Down; a zero
            // vector also lands there and yields Down.
            if (horizontalDistance > verticalDistance)
            {
                return vector.x > 0 ? ClosestDirection.Right : ClosestDirection.Left;
            }
            else
            {
                return vector.y > 0 ? ClosestDirection.Up : ClosestDirection.Down;
            }
        }
    }
}
