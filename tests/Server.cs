using System;

// Starts the stand-in game server once for the test run and points the game's hosts at it.
public static class Server
{
    static int port;

    public static void Start()
    {
        if (port != 0) return;
        port = GameServer.Server.Start(0);
        string a = "127.0.0.1:" + port;
        Environment.SetEnvironmentVariable("WWW_HOSTS", "api.gameservice.example=" + a + ",gamer-service.example=" + a + ",assets.gamer-service.example=" + a);
    }
}
