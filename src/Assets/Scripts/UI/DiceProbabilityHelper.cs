using System.Collections.Generic;
using LorroRa;
using UnityEngine;

/// <summary>
/// Representation of probabilities of hitting a target given a limited number of D6.
/// </summary>
public class DiceProbabilityHelper
{
    /// <summary>
    /// Probabilities of rolling with TWO dice.
    /// </summary>
    public static readonly Dictionary<int, float> TwoDiceProbabilities = new Dictionary<int, float>
    {
        { 2, 100f },
        { 3, 97.22f},
        { 4, 91.67f},
        { 5, 83.33f},
        { 6, 72.22f},
        { 7, 58.33f},
        { 8, 41.67f },
        { 9, 27.78f },
        { 10, 16.67f },
        { 11, 8.33f },
        { 12, 2.78f }
    };

    /// <summary>
    /// Probabilities of rolling with ONE dice.
    /// </summary>
    public static readonly Dictionary<int, float> OneDieProbabilities = new Dictionary<int, float>
    {
        { 1, 100f },
        { 2, 83.33f},
        { 3, 66.66f},
        { 4, 50f},
        { 5, 33.33f},
        { 6, 16.66f},
    };

    /// <summary>
    /// This is the percent chance that two D6 total more than target. For example, target 6 looks
    /// up 7 and gives 58.33. Targets below 1 give 100, and targets above 11 give 0.
    /// </summary>
    public static float ChanceToHitAbove(int target) => GetProbability(TwoDiceProbabilities, target + 1, min: 2, max: 12);

    /// <summary>
    /// For example, target 3 looks up 4 and gives 50; targets below 0 give 100.
    /// </summary>
    public static float ChanceToHitAboveWithOneDie(int target) => GetProbability(OneDieProbabilities, target + 1, min: 1, max: 6);

    private static float GetProbability(Dictionary<int, float> probabilities, int target, int min, int max)
    {
        if (target < min) return 100f;

        if (target > max) return 0f;

        return probabilities.TryGetValue(target, out var value) ? value : 0f;
    }

    public static int Roll(int diceAmount)
    {
        var total = 0;
        // Unity's integer Range excludes its maximum, so each die rolls 1 to 6, and zero dice
        // total 0.
        for (var i = 0; i < diceAmount; i++) total += UnityEngine.Random.Range(1, 7);

        return total;
    }
}
