using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A Perlin Noise Generator class that stores/generates its noise samples independently of a Unity Texture2D/sprite
/// </summary>
public class PerlinNoiseGenerator
{
    /// <summary>
    /// Samples is null until Generate runs and is rebuilt in full on every call.
    /// </summary>
    public List<List<Color>> Samples { get; private set; } // 2D array, where element [x][y] is the Perlin noise at x,y (i.e. [i] are the x coords and [i][k] are the corresponding y coords)
    public Vector2Int SamplesSize; // Size of texture to be generated
    public float Scale; // Significance of the noise

    public Vector2 Offset; // Seed

    /// <summary>
    /// The stepSize argument is not stored.
    /// </summary>
    public PerlinNoiseGenerator(Vector2Int samplesSize, float scale, Vector2Int stepSize, Vector2 offset)
    {
        SamplesSize = samplesSize;
        Scale = scale;
        Offset = offset;
    }

    /// <summary>
    /// Generates the Samples Color 2D array (representing the Perlin Noise for every space in the generatable size of texture)
    /// </summary>
    public void Generate()
    {
        Samples = new List<List<Color>>();
        for (int x = 0; x < SamplesSize.x; x++)
        {
            Samples.Add(new List<Color>()); // Add column to X-axis
            for (int y = 0; y < SamplesSize.y; y++)
            {
                Samples[x].Add(GetSample(x, y)); // Generate noise for this x and y element and store it
            }
        }
    }

    /// <summary>
    /// Calculates and returns a Perlin Noise colour sample based on given x/y, configuration, size of texture, etc.
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns></returns>
    private Color GetSample(int x, int y)
    {
        // Scale the position relative to the texture size and apply the offset
        float xComp = ((float)x / SamplesSize.x) * Scale + Offset.x;
        float yComp = ((float)y / SamplesSize.y) * Scale + Offset.y;

        // Get the 'noise' value as a greyscale colour
        float noise = Mathf.PerlinNoise(xComp, yComp);

        // Mathf.PerlinNoise gives a value of about 0 to 1, stored as equal RGB so the sample is
        // grey.
        return new Color(noise, noise, noise);
    }
}
