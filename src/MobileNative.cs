using UnityEngine;
using NativeKit;

public class MobileNative
{
    /// <summary>
    /// True when the running build is not older than the newest one; otherwise shows the upgrade
    /// dialog and returns false.
    /// </summary>
    public static bool UpgradeTest(string title, string msg, string yes, string no, string newestVersion, string newestBuild)
    {
        BuildSettings bs = BuildSettings.instance;
        int c = Compare(bs.BundleVersion, newestVersion);
        if (c == 0 && !string.IsNullOrEmpty(bs.BundleBuild) && !string.IsNullOrEmpty(newestBuild))
            c = Compare(bs.BundleBuild, newestBuild);
        if (c >= 0)
            return true;
        NativeDialog.Show(title, msg, yes, no, upgrade => {
            if (upgrade) Application.OpenURL(BraneVioConfig.ShareURL);
        });
        return false;
    }

    // Numeric, part by part: "1.10" is newer than "1.9"; missing or non-numeric parts count as 0.
    static int Compare(string a, string b)
    {
        string[] x = (a ?? "").Split('.'), y = (b ?? "").Split('.');
        for (int i = 0; i < Mathf.Max(x.Length, y.Length); i++)
        {
            int m = 0, n = 0;
            if (i < x.Length) int.TryParse(x[i], out m);
            if (i < y.Length) int.TryParse(y[i], out n);
            if (m != n)
                return m < n ? -1 : 1;
        }
        return 0;
    }

    public static void ShareImage(Texture2D texture, string text)
    {
        NativeShare.Share(texture, text);
    }
}
