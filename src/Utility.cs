using UnityEngine;

public class Utility
{
    public static string sensitiveword;
    public static bool IsSensitiveWord(string word)
    {
        // Loaded from Resources once, then kept for later calls.
        if (sensitiveword == null)
            sensitiveword = Resources.Load<TextAsset>("sensitiveword").text;
        // Substring test: true when word appears anywhere in the loaded text.
        return sensitiveword.Contains(word);
    }
}
