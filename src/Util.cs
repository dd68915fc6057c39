using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

/// <summary>
/// The game's shared helpers: tolerant parsing of saved values, time texts, save-string encoding,
/// cost and list helpers, random picks and debug dumps.
/// </summary>
public static class Util
{
    /// <summary>
    /// Sprites made at run time (e.g. downloaded pictures) that SetDynamicSprite has put on a mesh;
    /// they are destroyed once replaced.
    /// </summary>
    static HashSet<Sprite> ms_dynamicSprites = new HashSet<Sprite>();

    #region Parsing

    /// <summary>
    /// Reads an int written by the game; an empty or malformed string gives 0.
    /// </summary>
    public static int ParseInt(this string str)
    {
        int value;
        if (int.TryParse(str, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            return value;
        return 0;
    }

    /// <summary>
    /// Reads a float written by the game (invariant format, or the current culture's as saved by
    /// ToString()); an empty or malformed string gives 0.
    /// </summary>
    public static float ParseFloat(string str)
    {
        return (float)ParseDouble(str);
    }

    /// <summary>
    /// Same as ParseFloat, for timestamps and other doubles.
    /// </summary>
    public static double ParseDouble(string str)
    {
        double value;
        if (double.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            return value;
        if (double.TryParse(str, NumberStyles.Float, CultureInfo.CurrentCulture, out value))
            return value;
        return 0.0;
    }

    #endregion

    #region Texts

    /// <summary>
    /// A duration in seconds as its two largest units, e.g. "2d 5h", "1h 20m", "3m 7s", "45s"; a
    /// zero second unit is left out ("2h"). Zero or negative gives "0s".
    /// </summary>
    public static string DurationToString(int seconds)
    {
        if (seconds <= 0)
            return "0s";

        int days = seconds / 86400;
        int hours = (seconds / 3600) % 24;
        int minutes = (seconds / 60) % 60;
        int secs = seconds % 60;

        if (days > 0)
            return JoinUnits(days, "d", hours, "h");
        if (hours > 0)
            return JoinUnits(hours, "h", minutes, "m");
        if (minutes > 0)
            return JoinUnits(minutes, "m", secs, "s");
        return secs + "s";
    }

    static string JoinUnits(int first, string firstUnit, int second, string secondUnit)
    {
        return second > 0 ? first + firstUnit + " " + second + secondUnit : first + firstUnit;
    }

    /// <summary>
    /// A UTC timestamp in seconds (TimeManager.UtcTime scale) as local date and time,
    /// "yyyy-MM-dd HH:mm". A negative timestamp (not set) gives "-".
    /// </summary>
    public static string TimestampToString(double timestamp)
    {
        if (timestamp < 0.0)
            return "-";
        DateTime time = DateTime.UnixEpoch.AddSeconds(timestamp).ToLocalTime();
        return time.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Substring that never throws: the range is cut to the string, so a short string gives what it
    /// has ("ab" from 0 length 5 is "ab") and a start past the end gives "".
    /// </summary>
    public static string Substring(string str, int startIndex, int length)
    {
        if (string.IsNullOrEmpty(str))
            return string.Empty;
        startIndex = Mathf.Clamp(startIndex, 0, str.Length);
        length = Mathf.Clamp(length, 0, str.Length - startIndex);
        return str.Substring(startIndex, length);
    }

    public static string Substring(string str, int startIndex)
    {
        return Substring(str, startIndex, int.MaxValue);
    }

    #endregion

    #region Encoding

    /// <summary>
    /// Base64 of the UTF-8 bytes of str.
    /// </summary>
    public static string EncodeBase64(string str)
    {
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(str ?? string.Empty));
    }

    /// <summary>
    /// Encodes a JSON save string for storage; DecodeJson gives it back unchanged.
    /// </summary>
    public static string EncodeJson(string json)
    {
        return EncodeBase64(json);
    }

    /// <summary>
    /// Reverses EncodeJson. A string that is not encoded (plain JSON, as some components save it)
    /// is returned as it is.
    /// </summary>
    public static string DecodeJson(string str)
    {
        if (string.IsNullOrEmpty(str))
            return str;
        try
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(str));
        }
        catch (FormatException)
        {
            return str;
        }
    }

    #endregion

    #region Costs and lists

    /// <summary>
    /// New cost list: each entry scaled by the multiplier listed for its product and rounded. As in
    /// the quest rewards, a product with no multiplier counts as 0 and is left out. The input lists
    /// are not changed.
    /// </summary>
    public static List<ProductAmount> MultiplyCost(List<ProductAmount> cost, List<ProductAmountF> multipliers)
    {
        List<ProductAmount> result = new List<ProductAmount>();
        if (cost == null || multipliers == null)
            return result;

        foreach (ProductAmount prodAmount in cost)
        {
            if (prodAmount == null || prodAmount.product == null)
                continue;
            ProductAmountF multiplier = multipliers.Find(x => x != null && x.product != null && x.product.id == prodAmount.product.id);
            if (multiplier == null)
                continue;
            ProductAmount scaled = prodAmount.NewByMul(multiplier.amount);
            if (scaled != null)
                result.Add(scaled);
        }
        return result;
    }

    /// <summary>
    /// New list holding cloneItem of every entry; a null list gives null.
    /// </summary>
    public static List<T> CloneList<T>(List<T> list, Func<T, T> cloneItem)
    {
        if (list == null)
            return null;
        List<T> copy = new List<T>(list.Count);
        foreach (T item in list)
            copy.Add(cloneItem(item));
        return copy;
    }

    public static void Swap<T>(ref T a, ref T b)
    {
        T tmp = a;
        a = b;
        b = tmp;
    }

    #endregion

    #region Random and geometry

    /// <summary>
    /// Random index into weights, each index as likely as its share of the total weight. Returns -1
    /// for an empty list; all weights zero (or less) pick uniformly.
    /// </summary>
    public static int GetRandom(List<float> weights)
    {
        if (weights == null || weights.Count == 0)
            return -1;

        float total = 0f;
        foreach (float w in weights)
            total += Mathf.Max(w, 0f);
        if (total <= 0f)
            return Random.Range(0, weights.Count);

        float pick = Random.value * total;
        for (int i = 0; i < weights.Count; ++i)
        {
            float w = Mathf.Max(weights[i], 0f);
            if (pick < w)
                return i;
            pick -= w;
        }
        // Rounding can leave pick at the very end: take the last index with weight.
        for (int i = weights.Count - 1; i >= 0; --i)
        {
            if (weights[i] > 0f)
                return i;
        }
        return weights.Count - 1;
    }

    /// <summary>
    /// Float in [min, max].
    /// </summary>
    public static float RandomRange(float min, float max)
    {
        return Random.Range(min, max);
    }

    /// <summary>
    /// Int in [min, max), so RandomRange(0, list.Count) is a valid index.
    /// </summary>
    public static int RandomRange(int min, int max)
    {
        return Random.Range(min, max);
    }

    /// <summary>
    /// Float in [range.x, range.y].
    /// </summary>
    public static float RandomRange(Vector2 range)
    {
        return Random.Range(range.x, range.y);
    }

    /// <summary>
    /// Whole number in [range.x, range.y], both ends included.
    /// </summary>
    public static int RandomRangei(Vector2 range)
    {
        return Random.Range(Mathf.RoundToInt(range.x), Mathf.RoundToInt(range.y) + 1);
    }

    /// <summary>
    /// Signed angle in degrees in the XY plane from 'from' to 'to' (-180..180), positive counter-
    /// clockwise, so rotating 'from' by it around Vector3.forward gives the direction of 'to'.
    /// </summary>
    public static float GetAngleBetween(Vector3 from, Vector3 to)
    {
        float cross = from.x * to.y - from.y * to.x;
        float dot = from.x * to.x + from.y * to.y;
        return Mathf.Atan2(cross, dot) * Mathf.Rad2Deg;
    }

    #endregion

    #region Sprites

    /// <summary>
    /// Sprite over the given pixel rect of tex.
    /// </summary>
    public static Sprite CreateSpriteFromTexture(Texture2D tex, Vector2 position, float width, float height, Vector2 pivot)
    {
        return Sprite.Create(tex, new Rect(position.x, position.y, width, height), pivot);
    }

    /// <summary>
    /// Puts sprite on mesh. bDynamic marks a sprite made at run time: the mesh owns it, and it is
    /// destroyed when a later call replaces it. Sprites from assets (bDynamic false) are never
    /// destroyed.
    /// </summary>
    public static void SetDynamicSprite(Gfx2DMesh_Sprite mesh, Sprite sprite, bool bDynamic)
    {
        if (mesh == null)
            return;

        Sprite oldSprite = mesh.GetSprite();
        mesh.SetSprite(sprite);

        if (oldSprite != null && oldSprite != sprite && ms_dynamicSprites.Remove(oldSprite))
            Object.Destroy(oldSprite);
        if (bDynamic && sprite != null)
            ms_dynamicSprites.Add(sprite);
    }

    #endregion

    #region Debug

    /// <summary>
    /// Logs an error when condition is false; the game goes on.
    /// </summary>
    public static void Assert(bool condition, string message = null)
    {
        if (!condition)
            Debug.LogError(string.IsNullOrEmpty(message) ? "Assert failed" : "Assert failed: " + message);
    }

    /// <summary>
    /// Logs message with the hierarchy of obj, from its root down.
    /// </summary>
    public static void DumpParentChain(GameObject obj, string message)
    {
        Debug.Log(message + " " + GetPath(obj), obj);
    }

    /// <summary>
    /// Logs the hierarchy path of obj as an error (used where drawing an item failed).
    /// </summary>
    public static void DumpPath(GameObject obj)
    {
        Debug.LogError("Failed at " + GetPath(obj), obj);
    }

    static string GetPath(GameObject obj)
    {
        if (obj == null)
            return "<null>";
        StringBuilder path = new StringBuilder(obj.name);
        for (Transform t = obj.transform.parent; t != null; t = t.parent)
            path.Insert(0, t.name + "/");
        return path.ToString();
    }

    #endregion
}
