using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Extension methods on Unity objects and lists.
/// </summary>
public static class Extensions
{
    /// <summary>
    /// Returns the direct child of that name (inactive ones included), or null.
    /// </summary>
    public static GameObject FindChild(this GameObject parent, string name)
    {
        foreach (Transform child in parent.transform)
        {
            if (child.name == name)
            {
                return child.gameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns a copy of the transform's direct children.
    /// </summary>
    public static List<Transform> GetAllChildren(this Transform transform)
    {
        return transform.Cast<Transform>().ToList();
    }

    /// <summary>
    /// Shuffles the list in place (Fisher-Yates) with the seeded Randomizer, so one seed gives one order.
    /// </summary>
    public static void Shuffle<T>(this List<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = Randomizer.RNG.Next(0, i + 1);
            (list[i], list[j]) = (list[j], list[i]);
        }
    }
}
