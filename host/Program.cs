// The start: builds the session, then runs commands from the file named by the first argument or from standard input.
using System;
using System.IO;

public static class Program
{
    public static int Main(string[] args)
    {
        TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
        Session session = new Session(Console.Out);
        string line;
        while (!session.quit && (line = input.ReadLine()) != null)
        {
            session.Execute(line);
            Console.Out.Flush();
        }
        return 0;
    }
}
