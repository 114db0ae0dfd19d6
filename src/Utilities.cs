using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public static class Utilities
{
    public static string GenerateRandomString(int length = 8)
    {
        const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
        char[] stringChars = new char[length];
        var random = new System.Random(Guid.NewGuid().GetHashCode());

        for (int i = 0; i < stringChars.Length; i++)
        {
            stringChars[i] = chars[random.Next(chars.Length)];
        }

        return new String(stringChars);
    }

    /// <summary>
    /// Maps any int, including negatives, into 0 to range - 1. For example, Wrap(-3, 16) is 13 and
    /// Wrap(71, 16) is 7.
    /// </summary>
    public static int Wrap(int input, int range)
    {
        return ((input % range) + range) % range;
    }

    public static string GenerateRandomCitySeed()
    {
        return GenerateRandomString(8);
    }

    /// <summary>
    /// The city seed contains letters and digits.  Even though it will be translated to an integer
    /// it might still contain characters that are not hex digits.  This method will translate those characters so the int can be converted.
    /// </summary>
    /// <param name="str">Original city seed.</param>
    /// <returns>Integer value of the seed, or -1 if it could not be converted.</returns>
    public static int GetCitySeedIntFromString(string str)
    {
        // Upper-casing first means lower-case a to f are kept as hex digits instead of being
        // wrapped.
        str = str.ToUpper();
        string output = "";
        foreach (char t in str)
        {
            int ascii = t;
            if (t >= '0' && t <= '9')
            {
                output += t.ToString();
                continue;
            }
            if (t >= 'A' && t <= 'F')
            {
                output += t.ToString();
                continue;
            }

            // Any non-hex character becomes a hex digit from its character code modulo 16. For
            // example, 'G' (71) becomes '7' and 'Z' (90) becomes 'A'.
            var wrap = Wrap(ascii, 16);
            if (wrap <= 9)
            {
                output += ((char)(wrap + '0')).ToString();
                continue;
            }
            output += ((char)(wrap - 10 + 'A')).ToString();
        }

        // Eight hex digits fit in 32 bits. Values from 80000000 upward parse as negative ints, and
        // "FFFFFFFF" gives -1, the same as the failure value. More than eight digits overflow and
        // fall into the catch.
        try
        {
            return Convert.ToInt32(output, 16);
        }
        catch (Exception)
        {
            return -1;
        }
    }

    /// <summary>
    /// Read an ix file.
    /// </summary>
    /// <param name="fileResourcePath">Resource path to the text file.</param>
    /// <returns>List of string containing the names read from the file.</returns>
    public static List<string> ReadIxes(string fileResourcePath)
    {
        TextAsset file = (TextAsset)Resources.Load(fileResourcePath);
        if (file != null)
        {
            // Splits on all three line-ending styles. With StringSplitOptions.None, blank lines
            // and a trailing newline produce empty entries.
            return file.text.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None).ToList();
        }

        Debug.LogWarning("WARNING: The text file in " + fileResourcePath + " was null - no ixes have been read. Is the path correct?");
        // A missing resource gives an empty list rather than null.
        return new List<string>();
    }

    public static float GetRandomNESWRotation()
    {
        Randomizer.Regenerate();
        // The upper bound is exclusive, so the result is 0, 90, 180 or 270.
        int randomNesw = Randomizer.RNG.Next(0, 4);
        return randomNesw * 90;
    }

    /// <summary>
    /// Gets the world position relative to the tile for the model.
    /// The way this method works is that the model fits in the tile, usually the top left corner of the tile.
    /// That means if the model is larger than the tile, it will overlap into the other tile.
    /// </summary>
    /// <param name="tilePosition">The top left position of the tile where the model should go.</param>
    /// <param name="modelMesh">The mesh of the model.  This is required to work out the width and height of the model.</param>
    /// <param name="rotation">The rotation of the model.  If the rotation is 90 or 270 degrees, the width/height has to be flipped.</param>
    /// <returns>Vector3 containing the world position that the model should be positioned at.</returns>
    public static Vector3 GetModelWorldPosition(Vector3 tilePosition, Mesh modelMesh, float rotation)
    {
        rotation = Mathf.Abs(rotation);
        Vector2 size;

        // A quarter turn swaps the footprint, so the mesh's y extent becomes the width. The angle
        // is made non-negative first so -90 also matches.
        if (rotation == 90 || rotation == 270)
        {
            // Sizes are rounded up to whole cells. For example, a 1.2 by 2.7 mesh occupies 2 by 3.
            size = new Vector2((float)Math.Ceiling(modelMesh.bounds.size.y), (float)Math.Ceiling(modelMesh.bounds.size.x));
        }
        else
        {
            size = new Vector2((float)Math.Ceiling(modelMesh.bounds.size.x), (float)Math.Ceiling(modelMesh.bounds.size.y));
        }
        // Each cell index is scaled by the grid gap, so cell 4 with a gap of 0.1 sits at 4.4.
        Vector3 position = new Vector3(tilePosition.x + (tilePosition.x * Constants.GridCellGap.x), tilePosition.y + (tilePosition.y * Constants.GridCellGap.y), Constants.TilemapZPosition);

        // Offsets by half the footprint so a model anchored at its centre covers the cells
        // starting at the tile corner.
        return new Vector3(position.x + (size.x / 2), position.y + (size.y / 2), position.z);
    }

    /// <summary>
    /// Bilinear Interpolation used in the texture filtering algorithm.
    /// </summary>
    /// <param name="neighbours">List of colours</param>
    /// <param name="amount">normalized float (0 - 1).  Closer to 0 means the left sample, closer to 1 means the right sample.</param>
    /// <returns>Interpolated colour if amount is not 0 or 1.</returns>
    public static Color BilinearInterpolate(List<Color> neighbours, float amount)
    {
        var interpolateTop = Color.Lerp(neighbours[0], neighbours[1], amount);
        var interpolateBottom = Color.Lerp(neighbours[2], neighbours[3], 1 - amount);
        return Color.Lerp(interpolateTop, interpolateBottom, 0.5f);
    }

    /// <summary>
    /// Greatest Common Divisor using the Euclidean algorithm.
    /// </summary>
    /// <param name="firstVal">First value</param>
    /// <param name="secondVal">Second value</param>
    /// <returns>Greatest common divisor</returns>
    public static int GCD(int firstVal, int secondVal)
    {
        // For example, GCD(12, 18): 18 % 12 = 6, then 12 % 6 = 0, giving 0 | 6 = 6. When one side
        // is zero, the other is returned, and GCD(0, 0) is 0.
        while (firstVal != 0 && secondVal != 0)
        {
            if (firstVal > secondVal)
            {
                firstVal %= secondVal;
            }
            else
            {
                secondVal %= firstVal;
            }
        }
        // Exactly one value is non-zero here, so the OR returns that value.
        return firstVal | secondVal;
    }
}
