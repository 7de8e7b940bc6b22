using UnityEngine;

public class Utility
{
    public static string sensitiveword;
    public static bool IsSensitiveWord(string word)
    {
        // Loaded from Resources once, then kept for later calls.
        if (sensitiveword == null)
            sensitiveword = Resources.Load<TextAsset>("sensitiveword").text;
        // True when any listed word appears in word, in any case.
        foreach (string line in sensitiveword.Split('\n'))
            if (line.Trim() != string.Empty && word.ToLower().Contains(line.Trim().ToLower()))
                return true;
        return false;
    }
}
