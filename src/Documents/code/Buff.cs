/*
 * Contract for a buff on a Unit: duration, over-time flag, Apply and Undo from a source, and
 * Clone.
 */
using UnityEngine;

public interface Buff
{
    bool IsOverTime { get; set; }
    int Duration { get; set; }
    Unit Unit { get; set; }
    void Apply(object source);
    void Undo(object source);
    Buff Clone();
}
