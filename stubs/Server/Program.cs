// The company server stand-in: dotnet run --project stubs/Server -- [URL] [SEED.json]
using System;
using System.IO;
using Microsoft.Extensions.Hosting;

var url = args.Length > 0 ? args[0] : "http://127.0.0.1:5080";
var seed = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "seed.json");
var server = await CompanyServer.Server.StartAsync(url, seed);
Console.WriteLine("[server] listening on " + server.Address);
await server.App.WaitForShutdownAsync();
