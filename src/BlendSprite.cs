/*
 * Describes a road tile sprite as a 3x3 grid of '0'/'1' characters kept in three row strings,
 * where a '0' at the middle of an edge marks a road connector on that side. GetBlendMode matches
 * the sprite against four road flags. It first compares connector counts, then checks each side
 * with TestLines. The static helpers convert between row strings and a char matrix, and rotate or
 * flip a pattern into new row arrays.
 */
using System;
using UnityEngine;

[Serializable]
public class BlendSprite
{
    public BlendSpriteIdEnum tag;
    public Sprite sprite = null;

    /// <summary>
    /// Each line is one grid row of at least three characters. Only edge midpoints are read by the
    /// connector checks, so the default "111" rows give zero connectors.
    /// </summary>
    public string line1 = "111";
    public string line2 = "111";
    public string line3 = "111";

    /// <summary>
    /// Counts '0' at north (line1[1]), west (line2[0]), east (line2[2]) and south (line3[1]); e.g.
    /// rows "101","001","111" give 2.
    /// </summary>
    public int CountConnectors()
    {
        int result = 0;

        if (this.line1[1] == '0')
        {
            result++;
        }

        if (this.line2[0] == '0')
        {
            result++;
        }

        if (this.line2[2] == '0')
        {
            result++;
        }

        if (this.line3[1] == '0')
        {
            result++;
        }

        return result;
    }

    // Получить линии.
    public string[] GetLines()
    {
        string[] result = new string[3];

        result[0] = this.line1;
        result[1] = this.line2;
        result[2] = this.line3;

        return result;
    }

    /// <summary>
    /// Row h of the result is mat[h,0..2], so this reverses GetCharMatrix.
    /// </summary>
    public static string[] MatToLines(char[,] mat)
    {
        char[] arr = new char[9];

        for (int width = 0; width < 3; width++)
        {
            for (int height = 0; height < 3; height++)
            {
                arr[width * 3 + height] = mat[width, height];
            }
        }

        string[] result = new string[3];

        for (int height = 0; height < 3; height++)
        {
            result[height] = new string(arr, height * 3, 3);
        }

        return result;
    }

    /// <summary>
    /// Swaps only above the diagonal, so each pair is swapped once. The passed matrix is changed in
    /// place and returned.
    /// </summary>
    private static char[,] Transpose(char[,] mat)
    {
        for (int width = 0; width < 3; width++)
        {
            for (int height = width + 1; height < 3; height++)
            {
                Util.Swap<char>(ref mat[width, height], ref mat[height, width]);
            }
        }

        return mat;
    }

    /// <summary>
    /// Mirrors across the anti-diagonal: the shrinking bound pairs cell (r,c) with (2-c,2-r) once,
    /// and cells on that diagonal swap with themselves.
    /// </summary>
    private static char[,] AltTranspose(char[,] mat)
    {
        for (int width = 0; width < 3; width++)
        {
            for (int height = 0; height < 3 - width; height++)
            {
                Util.Swap<char>(ref mat[width, height], ref mat[2 - height, 2 - width]);
            }
        }

        return mat;
    }

    private static char[,] GetCharMatrix(string[] lines)
    {
        char[,] mat = new char[3, 3];

        for (int width = 0; width < 3; width++)
        {
            for (int height = 0; height < 3; height++)
            {
                mat[width, height] = lines[width][height];
            }
        }

        return mat;
    }

    /// <summary>
    /// Transpose, then reversed row order: "abc","def","ghi" becomes "cfi","beh","adg".
    /// </summary>
    public static string[] Rotate90(string[] lines)
    {
        char[,] mat = GetCharMatrix(lines);
        string[] result = MatToLines(Transpose(mat));
        return FlipV(result);
    }

    /// <summary>
    /// Reversing the row order and each row turns "abc","def","ghi" into "ihg","fed","cba".
    /// </summary>
    public static string[] Rotate180(string[] lines)
    {
        string[] result = FlipH(FlipV(lines));
        return result;
    }

    /// <summary>
    /// Transpose, then each row reversed: "abc","def","ghi" becomes "gda","heb","ifc".
    /// </summary>
    public static string[] Rotate270(string[] lines)
    {
        char[,] mat = GetCharMatrix(lines);
        string[] result = MatToLines(Transpose(mat));
        return FlipH(result);
    }

    // Other.
    public static string[] FlipV(string[] lines) // Hieght flip. 2-1-0
    {
        string[] result = new string[3];

        for (int width = 0; width < 3; width++)
        {
            result[width] = lines[2-width].Clone() as string;
        }

        return result;
    }

    public static string[] FlipH(string[] lines) // Width flip. 2-1-0
    {
        string[] result = new string[3];
        for (int width = 0; width < 3; width++)
        {
            result[width] = Reverse(lines[width]);
        }

        return result;
    }

    public static string Reverse(string s)
    {
        char[] charArray = s.ToCharArray();
        Array.Reverse(charArray);
        return new string(charArray);
    }

    // Test elements and sprite lines.
    public static bool TestLines(string[] lines, int roadNorth, int roadEast, int roadSouth, int roadWest)
    {
        // Test 12 (UP).
        if (lines[0][1] != (roadNorth == 1 ? '0' : '1')) { return false; }

        // Test 23, 21 (Center)
        if (lines[1][2] != (roadEast == 1 ? '0' : '1')) { return false; }
        // In every side check only a flag equal to 1 requires '0'; any other flag value requires
        // '1'.
        if (lines[1][0] != (roadWest == 1 ? '0' : '1')) { return false; }

        // Test 32 (Down).
        if (lines[2][1] != (roadSouth == 1 ? '0' : '1')) { return false; }

        // TEST OK!
        return true;
    }

    // Test sprite for Blending mode!
    public bool GetBlendMode(int roadNorth, int roadEast, int roadSouth, int roadWest, out int blendMode)
    {
        // blendMode stays 0 whenever the method returns false.
        blendMode = 0;

        // Test connections.
        if (this.CountConnectors() != roadNorth + roadSouth + roadEast + roadWest)
        {
            return false;
        }

        string[] lines = this.GetLines();

        // No rotate. #BlendMode .(Normal)
        if (TestLines(lines, roadNorth, roadEast, roadSouth, roadWest))
        {
            // Only the unrotated pattern is tested, so a match reports mode 2.
            blendMode = 2;
            return true;
        }

        return false;
    }
}
