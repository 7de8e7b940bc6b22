using System;
using System.IO;
using System.Text.RegularExpressions;

// A player at the host: typed commands in, the host's output and screen back.
public class Play
{
    public readonly StringWriter output = new StringWriter();
    public readonly Session session;

    public Play()
    {
        Console.SetOut(output);
        session = new Session(output);
    }

    // Logs in from the title with a new account named NAME and reaches the lobby.
    public static Play Online(string name)
    {
        var play = new Play();
        play.Do("click multi_btn", "wait 1", "type input_txt " + name, "click login_btn", "wait 2");
        return play;
    }

    // A new server account made by another player; its id.
    public string Account()
    {
        return Regex.Match(Do("remote api login"), "\"id\":\"(\\d+)\"").Groups[1].Value;
    }

    public string Do(params string[] commands)
    {
        int from = output.GetStringBuilder().Length;
        foreach (string command in commands)
        {
            session.Execute(command);
        }
        return output.ToString().Substring(from);
    }

    public string Screen()
    {
        return session.Screen();
    }
}
