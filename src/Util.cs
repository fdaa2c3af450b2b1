/*
 * Static helpers shared across the game: string-to-number parsing with optional fallbacks,
 * clamping, weighted and Gaussian randoms, and display formatting for percentages, times, large
 * numbers and Roman numerals. A small text codec writes dictionaries as 'key:value' pairs joined
 * by '|' and reads them back. GetRealValue and GetRealValueF evaluate 'start|delta' per-level
 * formulas on top of the same parsers. The remaining helpers act directly on Unity transforms and
 * UI components, and the class holds no state.
 */
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using System;

public static class Util {
    public static string FormatPercent(float value)
    {
        // Takes a fraction and keeps two decimals. For example, 0.12346 becomes 1234.6, rounds to
        // 1235 and is shown as 12.35%.
        return ((Mathf.Round(value * 10000.0f) / 100.0f).ToString() + "%");
    }

    /// <summary>
    /// Returns the parsed int. On any failure it returns defaultValue when useDefault is set;
    /// otherwise it logs and returns -1.
    /// </summary>
    public static int C2Int(string str, bool useDefault = false, int defaultValue = -1)
    {
        try
        {
            return System.Convert.ToInt32(str);
        }
        catch
        {
            if (useDefault)
            {
                return defaultValue;
            }
            Debug.Log("cannot convert to int :" + str);
        }
        return -1;
    }

    public static float C2Float(string str, bool useDefault = false, float defaultValue = -1.0f)
    {
        float result = 0;
        // When parsing fails without a default, result is the 0 set by TryParse, not -1.
        if (!float.TryParse(str, out result))
        {
            if (useDefault)
            {
                return defaultValue;
            }
            Debug.Log("cannot convert to float :" + str);
        }
        return result;
    }


    /// <summary>
    /// Same contract as C2Float, but parsed as a double. The default parameter is a float and is
    /// widened on return.
    /// </summary>
    public static double C2Double(string str, bool useDefault = false, float defaultValue = -1.0f)
    {
        double result = 0;
        if (!double.TryParse(str, out result))
        {
            if (useDefault)
            {
                return defaultValue;
            }
            Debug.LogError("cannot convert to float :" + str);
        }
        return result;
    }

    /// <summary>
    /// min is applied before max, so when min &gt; max the result is max: value 5 with min 10 and
    /// max 3 becomes 10, then 3.
    /// </summary>
    public static float FixValue(float value, float min, float max)
    {
        float ret = value;
        if (ret < min)
        {
            ret = min;
        }
        if (ret > max)
        {
            ret = max;
        }
        return ret;
    }

    public static int FixValue(int value, int min, int max)
    {
        int ret = value;
        if (ret < min)
        {
            ret = min;
        }
        if (ret > max)
        {
            ret = max;
        }
        return ret;
    }

    /// <summary>
    /// Detaching first matters. Destroy only takes effect at the end of the frame, so without
    /// SetParent(null) childCount would never drop and the loop would not end. Detaching also lets
    /// callers add fresh children in the same frame with correct indices.
    /// </summary>
    public static void ClearTransformChildren(Transform tf)
    {
        while (tf.childCount > 0)
        {
            Transform child = tf.GetChild(0);
            child.SetParent(null);
            UnityEngine.Object.Destroy(child.gameObject);
        }
    }

    public static void ClearTransformChildren(GameObject go)
    {
        ClearTransformChildren(go.transform);
    }

    /// <summary>
    /// Uses the same parse rules as float.Parse and reports success by catching its exception.
    /// </summary>
    public static bool CanParseFloat(string str)
    {
        bool ret = true;
        try
        {
            float.Parse(str);
        }
        catch
        {
            ret = false;
        }
        return ret;
    }

    public static Vector2 RotateVector2(Vector2 v, float angle)
    {
        // Rotates counter-clockwise; the angle is in radians, and angle 0 leaves (x, y) as it is.
        float r = Mathf.Cos(angle) * v.x - Mathf.Sin(angle) * v.y;
        float i = Mathf.Sin(angle) * v.x + Mathf.Cos(angle) * v.y;
        return new Vector2(r, i);
    }

    /// <summary>
    /// Box-Muller transform: two uniform samples give one standard normal value with mean 0 and
    /// standard deviation 1.
    /// </summary>
    public static float RandomGaussian()
    {
        return Mathf.Sqrt(-2 * Mathf.Log(UnityEngine.Random.Range(0.0f, 1.0f))) * Mathf.Cos(2 * Mathf.PI * UnityEngine.Random.Range(0.0f, 1.0f));
    }

    /// <summary>
    /// Scales the standard normal so min is the mean and max - min is the standard deviation.
    /// Results are not bounded by min and max.
    /// </summary>
    public static float RandomGaussian(float min, float max)
    {
        return RandomGaussian() * (max - min) + min;
    }

    /// <summary>
    /// Picks an index with probability proportional to its weight. Example: weights [1, 3] total 4,
    /// and a draw of 2.5 passes the running sum 1 at index 0 and reaches 4 at index 1, so 1 is
    /// returned. An empty list returns 0.
    /// </summary>
    public static int RandomList(List<float> list)
    {
        float totalWeight = 0.0f;
        foreach (float w in list)
        {
            totalWeight += w;
        }
        float randWeight = UnityEngine.Random.Range(0.0f, totalWeight);
        totalWeight = 0.0f;
        for (int i = 0; i < list.Count; i++)
        {
            totalWeight += list[i];
            if (totalWeight >= randWeight)
            {
                return i;
            }
        }
        return 0;
    }

    /// <summary>
    /// A rate of 0 never succeeds and a rate above 1 always does. Rate 1 succeeds unless the
    /// inclusive draw is exactly 1.0.
    /// </summary>
    public static bool RandomRate(float rate)
    {
        return UnityEngine.Random.Range(0.0f, 1.0f) < rate;
    }

    /// <summary>
    /// Round-trips the object through BinaryFormatter, so T and everything it references must be
    /// marked serializable or Serialize throws.
    /// </summary>
    public static T DeepCopy<T>(T obj)
    {
        // 深拷贝函数，实现对象的深度克隆
        object retval;
        using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
        {
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            //序列化成流
            bf.Serialize(ms, obj);
            // Rewinds the stream so Deserialize reads from the first byte written.
            ms.Seek(0, System.IO.SeekOrigin.Begin);
            //反序列化成对象
            retval = bf.Deserialize(ms);
            ms.Close();
        }
        return (T)retval;
    }

    /// <summary>
    /// Gives the value in thousands, truncated toward zero to one decimal: 12345 becomes 123, then
    /// 12.3.
    /// </summary>
    public static float ConvertToThousand(float f)
    {
        return ((int)(f / 100.0f)) / 10.0f;
    }

    /// <summary>
    /// Example: {a:1, b:2.5} gives 'a:1|b:2.5'. The trailing '|' is dropped, an empty dictionary
    /// gives an empty string, and key order follows dictionary enumeration.
    /// </summary>
    public static string Dict2String(Dictionary<string, float> dict)
    {
        string ret = "";
        foreach(string key in dict.Keys)
        {
            ret += key + ":" + dict[key].ToString() + "|";
        }
        if(ret != "")
        {
            ret = ret.Substring(0, ret.Length - 1);
        }
        return ret;
    }

    /// <summary>
    /// Inverse of Dict2String. Blank segments are skipped, and a repeated key keeps its last value.
    /// A value that fails to parse becomes 0 through C2Float.
    /// </summary>
    public static Dictionary<string, float> String2Dict(string str)
    {
        Dictionary<string, float> ret = new Dictionary<string, float>();
        foreach(string row in str.Split('|'))
        {
            if(row.Trim() == "")
            {
                continue;
            }
            string key = row.Split(':')[0];
            // A bare key with no ':' counts as 1, as in the int variant.
            float value = 1;
            if (row.IndexOf(':') != -1)
            {
                value = Util.C2Float(row.Split(':')[1]);
            }
            ret[key] = value;
        }
        return ret;
    }

    /// <summary>
    /// Integer form of Dict2String, using the same 'key:value|...' format.
    /// </summary>
    public static string Dict2StringInt(Dictionary<string, int> dict)
    {
        string ret = "";
        foreach (string key in dict.Keys)
        {
            ret += key + ":" + dict[key].ToString() + "|";
        }
        if (ret != "")
        {
            ret = ret.Substring(0, ret.Length - 1);
        }
        return ret;
    }

    /// <summary>
    /// A bare key counts as 1, and an unparseable value becomes -1 through C2Int.
    /// </summary>
    public static Dictionary<string, int> String2DictInt(string str)
    {
        Dictionary<string, int> ret = new Dictionary<string, int>();
        foreach (string row in str.Split('|'))
        {
            if (row.Trim() == "")
            {
                continue;
            }
            string key = row.Split(':')[0];
            int value = 1;
            if(row.IndexOf(':') != -1)
            {
                value = Util.C2Int(row.Split(':')[1]);
            }
            ret[key] = value;
        }
        return ret;
    }

    public static string Dict2StringDouble(Dictionary<string, double> dict)
    {
        string ret = "";
        foreach (string key in dict.Keys)
        {
            ret += key + ":" + dict[key].ToString() + "|";
        }
        if (ret != "")
        {
            ret = ret.Substring(0, ret.Length - 1);
        }
        return ret;
    }

    /// <summary>
    /// Double form of the reader. A bare key counts as 1, and an unparseable value becomes 0
    /// through C2Double.
    /// </summary>
    public static Dictionary<string, double> String2DictDouble(string str)
    {
        Dictionary<string, double> ret = new Dictionary<string, double>();
        foreach (string row in str.Split('|'))
        {
            if (row.Trim() == "")
            {
                continue;
            }
            string key = row.Split(':')[0];
            double value = 1;
            if (row.IndexOf(':') != -1)
            {
                value = Util.C2Double(row.Split(':')[1]);
            }
            ret[key] = value;
        }
        return ret;
    }

    public static Color CalculateColorRG(float value)
    {
        // if value in 0 ~ 0.5, the color is (1, value * 2, 0)
        // if value in 0.5 ~ 1, the color is (1 - (value - 0.5) * 2, 1, 0)
        float red = 1.0f, green = 0.0f;
        // Example: 0.75 takes the second branch and gives red 0.5, green 1.
        if(value < 0.5f)
        {
            red = 1.0f;
            green = value * 2.0f;
        }
        else
        {
            green = 1.0f;
            red = 1.0f - (value - 0.5f) * 2.0f;
        }
        return new Color(red, green, 0);
    }

    /// <summary>
    /// Does nothing unless a Button is present. It greys the Image to mark the disabled state, so
    /// the object also needs an Image.
    /// </summary>
    public static void EnableButton(GameObject button, bool enable)
    {
        if(button.GetComponent<Button>() == null)
        {
            return;
        }
        if (enable)
        {
            button.GetComponent<Button>().interactable = true;
            button.GetComponent<Image>().color = Color.white;
        }
        else
        {
            button.GetComponent<Button>().interactable = false;
            button.GetComponent<Image>().color = Color.gray;
        }
    }

    /// <summary>
    /// Returns a new dictionary and leaves the input unchanged.
    /// </summary>
    public static Dictionary<string, float> DictMultiFloat(Dictionary<string, float> dict, float f)
    {
        Dictionary<string, float> ret = new Dictionary<string, float>();
        foreach(string key in dict.Keys)
        {
            ret[key] = dict[key] * f;
        }
        return ret;
    }

    public static Dictionary<string, int> DictMultiInt(Dictionary<string, int> dict, int i)
    {
        Dictionary<string, int> ret = new Dictionary<string, int>();
        foreach (string key in dict.Keys)
        {
            ret[key] = dict[key] * i;
        }
        return ret;
    }

    /// <summary>
    /// Rounds through double Math.Round, which rounds midpoints to even by default.
    /// </summary>
    public static float Round(float value, int num = 2)
    {
        return (float)Math.Round(value, num);
    }

    /// <summary>
    /// Hours come from TotalHours, so they do not wrap at 24: 3725 gives 01:02:05 and 90000 gives
    /// 25:00:00.
    /// </summary>
    public static string Time2String(int seconds)
    {
        TimeSpan t = new TimeSpan(0, 0, seconds);
        return FixInt2Bit((int)t.TotalHours) + ":" + FixInt2Bit(t.Minutes) + ":" + FixInt2Bit(t.Seconds);
    }

    /// <summary>
    /// Pads to at least two digits. Negative input is logged as an error but still formatted.
    /// </summary>
    public static string FixInt2Bit(int i)
    {
        if(i < 0)
        {
            Debug.LogError("fix i < 0");
        }
        if(i < 10)
        {
            return "0" + i;
        }
        return i.ToString();
    }

    /// <summary>
    /// Negative numbers are returned without scaling or suffix.
    /// </summary>
    public static string FormatNumber(Int64 num)
    {
        if (num < 0)
        {
            return num.ToString();
        }

        // Round num to 3 significant figures
        Int64 scale = (Int64)Math.Pow(10, (Int32)Math.Max(0, Math.Log10(num)-2));
        num = (num / scale) * scale;

        // format
        if(num >= 1000000000)
        {
            return (num / 1000000000.0).ToString("0.##") + "B";
        }
        if (num >= 1000000)
        {
            return (num / 1000000.0).ToString("0.##") + "M";
        }
        if(num >= 1000)
        {
            return (num / 1000.0).ToString("0.##") + "K";
        }
        return num.ToString("#,0");
    }

    /// <summary>
    /// Keeps two significant digits through the G2 format: 12345 formats as 1.2E+04 and parses back
    /// to 12000.
    /// </summary>
    public static int MakeNumberG2(Int64 num)
    {
        return (int)double.Parse(num.ToString("G2"));
    }

    /// <summary>
    /// Blank segments are dropped, but kept segments are not trimmed.
    /// </summary>
    public static List<string> String2List(string str, char splitor = '|')
    {
        List<string> ret = new List<string>();
        foreach(string s in str.Split(splitor))
        {
            if (s.Trim() != "")
            {
                ret.Add(s);
            }
        }
        return ret;
    }

    /// <summary>
    /// 'start|delta' means start + delta * level, truncated to int, so '10|2' at level 3 gives 16.
    /// A string without '|' is a fixed int, and a blank string gives 0.
    /// </summary>
    public static int GetRealValue(string str, int level)
    {
        if (string.IsNullOrEmpty(str.Trim()))
        {
            return 0;
        }
        if (str.IndexOf("|", StringComparison.Ordinal) == -1)
        {
            return Util.C2Int(str);
        }
        float start = Util.C2Float(str.Split('|')[0]);
        float delta = Util.C2Float(str.Split('|')[1]);
        return (int)(start + delta * level);
    }

    /// <summary>
    /// Float form of GetRealValue without truncation: '0.5|0.25' at level 2 gives 1.
    /// </summary>
    public static float GetRealValueF(string str, int level)
    {
        if (string.IsNullOrEmpty(str.Trim()))
        {
            return 0;
        }
        if (str.IndexOf("|", StringComparison.Ordinal) == -1)
        {
            // A single value such as "1.5" is the value at every level.
            return Util.C2Float(str);
        }
        float start = Util.C2Float(str.Split('|')[0]);
        float delta = Util.C2Float(str.Split('|')[1]);
        return (start + delta * level);
    }

    /// <summary>
    /// Sums values per key into a new dictionary. Keys present in only one input are copied as they
    /// are.
    /// </summary>
    public static Dictionary<string, int> DictAddInt(Dictionary<string, int> a, Dictionary<string, int> b)
    {
        Dictionary<string, int> ret = new Dictionary<string, int>();
        foreach(string key in a.Keys)
        {
            if (ret.ContainsKey(key))
            {
                ret[key] += a[key];
            }
            else
            {
                ret[key] = a[key];
            }
        }
        foreach (string key in b.Keys)
        {
            if (ret.ContainsKey(key))
            {
                ret[key] += b[key];
            }
            else
            {
                ret[key] = b[key];
            }
        }
        return ret;
    }

    public static Dictionary<string, float> DictAddFloat(Dictionary<string, float> a, Dictionary<string, float> b)
    {
        Dictionary<string, float> ret = new Dictionary<string, float>();
        foreach (string key in a.Keys)
        {
            if (ret.ContainsKey(key))
            {
                ret[key] += a[key];
            }
            else
            {
                ret[key] = a[key];
            }
        }
        foreach (string key in b.Keys)
        {
            if (ret.ContainsKey(key))
            {
                ret[key] += b[key];
            }
            else
            {
                ret[key] = b[key];
            }
        }
        return ret;
    }

    /// <summary>
    /// Greedy subtraction from the largest value: 1994 gives M, CM, XC, IV. Zero or negative input
    /// gives an empty string.
    /// </summary>
    public static string IntToRoman(int num)
    {
        string ret = string.Empty;
        //constructing array for storing roman symbols and equivalent value along with substraction values
        List<int> list_decimalNumbers = new List<int>() { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
        List<string> list_romanSymbols = new List<string>() { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };
        //running iteration from 0 to 13 to get symbols and value for the number passed
        for (int i = 0; i < list_decimalNumbers.Count; i++)
        {
            while (num >= list_decimalNumbers[i])
            {
                num -= list_decimalNumbers[i];
                ret += list_romanSymbols[i];
            }
        }
        return ret;
    }

    /// <summary>
    /// Turns an 'origin-N' id into the origin followed by Roman N, so 'x-3' gives 'xIII'. An id
    /// without '-' gets 'I' appended.
    /// </summary>
    public static string C2RomeNum(string str)
    {
        if(str.IndexOf("-") == -1)
        {
            return str + "I";
        }
        string first = str.Split('-')[0];
        string second = IntToRoman(Util.C2Int(str.Split('-')[1]));
        return first + second;
    }

    /// <summary>
    /// Recursively enables the Text and Image components on the whole subtree without changing
    /// GameObject active states.
    /// </summary>
    public static void EnableUIElement(Transform tr)
    {
        if(tr.GetComponent<Text>() != null)
        {
            tr.GetComponent<Text>().enabled = true;
        }
        if (tr.GetComponent<Image>() != null)
        {
            tr.GetComponent<Image>().enabled = true;
        }
        for (int i = 0; i < tr.childCount; i++)
        {
            EnableUIElement(tr.GetChild(i));
        }
    }

    /// <summary>
    /// Mirror of EnableUIElement. The objects stay active, and only their Text and Image rendering
    /// is switched off.
    /// </summary>
    public static void DisableUIElement(Transform tr)
    {
        if (tr.GetComponent<Text>() != null)
        {
            tr.GetComponent<Text>().enabled = false;
        }
        if (tr.GetComponent<Image>() != null)
        {
            tr.GetComponent<Image>().enabled = false;
        }
        for (int i = 0; i < tr.childCount; i++)
        {
            DisableUIElement(tr.GetChild(i));
        }
    }
}
