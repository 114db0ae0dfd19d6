using System;
using UnityEngine;

/// <summary>
/// A utility static class for randomnessing on a scale larger than you'd expect with a standard pseudorandom generator. 
/// Written for generating super large, largely unique L-Systems.
/// </summary>
public static class Randomizer
{
    private static int _CurrentSeed;

    public static void Initialize(int initialSeed)
    {
        _CurrentSeed = initialSeed;
        RNG = new System.Random(_CurrentSeed);

        Regenerate();
    }

    public static void Regenerate()
    {
        // Halving keeps the lower bound well under int.MaxValue so Next still has a range to
        // choose from.
        if (_CurrentSeed >= 1932735240) // If we've just approached near our max value (note: close, but not the real max value of about 2147483647)
        {
            _CurrentSeed /= 2; // Halve the seed so the next call of RNG.Next has room to pick a larger one
        }
        
        // The new seed is never below the old one, so seeds climb until the halving step brings
        // them down.
        _CurrentSeed = RNG.Next(_CurrentSeed, int.MaxValue);
        RNG = new System.Random(_CurrentSeed);
    }

    public static System.Random RNG { get; private set; } = new System.Random();
}
