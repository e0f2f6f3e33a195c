// Starts the game-server stand-in: port from the first argument, else CRICKET_SERVER_PORT, else 5080.
using System;
using System.Threading;

public static class GameServerProgram
{
    public static void Main(string[] args)
    {
        string setting = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("CRICKET_SERVER_PORT");
        int port = string.IsNullOrEmpty(setting) ? 5080 : int.Parse(setting);
        new GameServer().Start(port);
        Console.WriteLine("Game server listening on 127.0.0.1:" + port);
        Thread.Sleep(Timeout.Infinite);
    }
}
