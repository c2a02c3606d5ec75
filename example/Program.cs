// Starts Pelsaza Organizer on the stand-in phone, as the Android head would:
//   dotnet run --project example [-- [debug|staging] [APP_DATA_FOLDER]]
// release with the production API by default; "debug" for the debug build on the app's mocks,
// "staging" for the debug build against the staging API. Then reads the user's commands ("help").
using System;
using System.IO;
using System.Linq;
using Pelsaza.Organizer;
using Pelsaza.Organizer.Models;
using StandInPhone;

var mode = args.FirstOrDefault(a => a == "debug" || a == "staging");
var appData = args.FirstOrDefault(a => a != mode) ?? Path.Combine(Path.GetTempPath(), "pelsaza-organizer");

Phone.Start(appData);

if (mode != null)
{
    App.CurrentBuild = Constants.DebugBuild;
    App.ActiveApi = mode == "staging" ? Constants.StagingApi : Constants.ProdApi;
}

Phone.LoadApplication(() => new App(Phone.AppDataFolder));
Phone.RunConsole(Console.In, Console.Out);
