/*
 * Casts the table's value for key to T, or gives defaultValue when that value is null or not a T.
 */
using ExitGames.Client.Photon;

public static class BattleNetExtension
{
    public static T GetValue<T>(this Hashtable table, object key, T defaultValue)
    {
        object value = table[key];
        return value is T ? (T)value : defaultValue;
    }
}
