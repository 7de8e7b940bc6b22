/// <summary>
/// Two kinds with the explicit values 5 and 6.
/// </summary>
public enum GameType
{
    Match = 5,
    Private = 6
}
