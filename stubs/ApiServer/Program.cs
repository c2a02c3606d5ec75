// Starts the API stand-in: dotnet run --project stubs/ApiServer [-- --urls http://127.0.0.1:5080] [--files DIR]
var url = args.SkipWhile(a => a != "--urls").Skip(1).FirstOrDefault() ?? "http://127.0.0.1:5080";
var files = args.SkipWhile(a => a != "--files").Skip(1).FirstOrDefault() ?? Path.Combine(Path.GetTempPath(), "pelsaza-api-files");
var app = StandInApi.Server.Build(url, files, Console.Out);
Console.Error.WriteLine($"API stand-in on {url}, attachments in {files}");
app.Run();
