// Runs the content server stand-in: dotnet run --project stubs/ImpulsServer -- [port] [data folder]
using System;
using System.Threading;
using ImpulsServer;

int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
string dataFolder = args.Length > 1 ? args[1] : ContentServer.DefaultDataFolder;
using var server = new ContentServer(dataFolder, port);
server.Start();
Console.WriteLine("Impuls content server on " + server.BaseUrl + " from " + dataFolder);
Thread.Sleep(Timeout.Infinite);
