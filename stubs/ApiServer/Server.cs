// Stand-in for the company's API. It serves, under /api/v1 and the sign-in path, every call that
// the app's services make. Users, offer types, real-estate types and first clients come from
// seed.json; everything else is kept in memory, and every record stored is printed as a JSON line.
using System.Collections.Concurrent;
using System.IO.Compression;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Net.Http.Headers;

namespace StandInApi
{
    public sealed class Nomenclature
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    public sealed class Offer
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public Nomenclature OfferType { get; set; }
        public Nomenclature Visibility { get; set; }
        public List<Nomenclature> Type { get; set; }
    }

    public sealed class Client
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public List<Offer> Offers { get; set; } = new List<Offer>();
    }

    public sealed class User
    {
        public string Email { get; set; }
        public string Password { get; set; }
        public List<Client> Clients { get; set; } = new List<Client>();
    }

    public sealed class Seed
    {
        public List<User> Users { get; set; }
        public List<Nomenclature> OfferTypes { get; set; }
        public List<Nomenclature> RealEstateTypes { get; set; }
    }

    public static class Server
    {
        public const string SignInPath = "/bg/Account/SignIn";
        private static readonly JsonSerializerOptions Json = new JsonSerializerOptions
        {
            PropertyNamingPolicy = null,
            PropertyNameCaseInsensitive = true,
            Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        };

        /// <summary>
        /// Builds the server for the given URL, with attachments saved under filesFolder.
        /// </summary>
        public static WebApplication Build(string url, string filesFolder, TextWriter log)
        {
            var seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")), Json);
            var tokens = new ConcurrentDictionary<string, User>();
            var gate = new object();
            void Print(string stored, object record)
            {
                lock (gate)
                {
                    log.WriteLine(JsonSerializer.Serialize(new { Stored = stored, Record = record }, Json));
                    log.Flush();
                }
            }

            var builder = WebApplication.CreateSlimBuilder();
            builder.WebHost.UseUrls(url);
            builder.Logging.ClearProviders();
            builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
            var app = builder.Build();

            User Known(string email, string password) =>
                seed.Users.FirstOrDefault(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase) && u.Password == password);

            // Every call but the two sign-in calls needs a token this server issued.
            app.Use(async (context, next) =>
            {
                var path = context.Request.Path.Value ?? string.Empty;
                if (path.Equals("/api/v1/Authentication", StringComparison.OrdinalIgnoreCase) || path.Equals(SignInPath, StringComparison.OrdinalIgnoreCase))
                {
                    await next();
                    return;
                }

                var header = context.Request.Headers.Authorization.ToString();
                if (!header.StartsWith("Bearer ") || !tokens.TryGetValue(header.Substring(7), out var user))
                {
                    context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                    return;
                }

                context.Items["user"] = user;
                await next();
            });

            User Me(HttpContext context) => (User)context.Items["user"];

            app.MapPost("/api/v1/Authentication", (JsonObject body) =>
            {
                var user = Known((string)body["Username"], (string)body["Password"]);
                if (user == null)
                {
                    return Results.BadRequest(new { Message = "Invalid email or password" });
                }

                var token = Guid.NewGuid().ToString("N");
                tokens[token] = user;
                return Results.Ok(new { Token = "Bearer " + token });
            });

            app.MapPost(SignInPath, (HttpContext context, JsonObject body) =>
            {
                if (Known((string)body["Email"], (string)body["Password"]) == null)
                {
                    return Results.BadRequest();
                }

                context.Response.Cookies.Append("session", Guid.NewGuid().ToString("N"), new CookieOptions { Path = "/", HttpOnly = true });
                return Results.Ok();
            });

            app.MapGet("/api/v1/Clients", (HttpContext context) =>
            {
                lock (gate)
                {
                    return Results.Ok(Me(context).Clients.Select(c => new { c.Id, c.Name, c.Phone, c.Email }).ToList());
                }
            });

            app.MapGet("/api/v1/Clients/{id}/Offers", (HttpContext context, string id) =>
            {
                lock (gate)
                {
                    var client = Me(context).Clients.FirstOrDefault(c => c.Id == id);
                    return client == null ? Results.NotFound() : Results.Ok(client.Offers.ToList());
                }
            });

            app.MapPost("/api/v1/Offers", (HttpContext context, JsonObject body) =>
            {
                var dto = body["Client"];
                var offer = new Offer
                {
                    Id = Guid.NewGuid().ToString("N"),
                    Title = (string)body["Title"],
                    Description = (string)body["Description"],
                    OfferType = body["OfferType"].Deserialize<Nomenclature>(Json),
                    Visibility = body["Visibility"].Deserialize<Nomenclature>(Json),
                    Type = body["Type"].Deserialize<List<Nomenclature>>(Json),
                };
                Client client;
                lock (gate)
                {
                    var clients = Me(context).Clients;
                    var id = (string)dto?["Id"];
                    client = id == null ? null : clients.FirstOrDefault(c => c.Id == id);
                    if (id != null && client == null)
                    {
                        return Results.NotFound();
                    }

                    if (client == null)
                    {
                        client = new Client { Id = Guid.NewGuid().ToString("N"), Name = (string)dto?["Name"], Phone = (string)dto?["Phone"], Email = (string)dto?["Email"] };
                        clients.Add(client);
                        Print("Client", new { client.Id, client.Name, client.Phone, client.Email });
                    }

                    client.Offers.Add(offer);
                }

                Print("Offer", new { ClientId = client.Id, Offer = offer });
                return Results.Ok(new { ClientId = client.Id, OfferId = offer.Id });
            });

            app.MapGet("/api/v1/Nomenclatures/OfferTypes", () => seed.OfferTypes);
            app.MapGet("/api/v1/Nomenclatures/RealEstateTypes", () => seed.RealEstateTypes);

            app.MapPost("/api/v1/Notes", (JsonObject body) =>
            {
                var id = Guid.NewGuid().ToString("N");
                Print("Note", new { Id = id, Note = body });
                return Results.Ok(id);
            });

            app.MapPost("/api/v1/Events", (JsonObject body) =>
            {
                var id = Guid.NewGuid().ToString("N");
                Print("Event", new { Id = id, Event = body });
                return Results.Ok(id);
            });

            app.MapPost("/api/v1/Attachments", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                var blob = form.Files["Blob"];
                if (blob == null)
                {
                    return Results.BadRequest();
                }

                var folder = Directory.CreateDirectory(Path.Combine(filesFolder, form["ObjectId"].ToString()));
                var path = Path.Combine(folder.FullName, $"{form["AttachmentType"]}-{Guid.NewGuid():N}{Path.GetExtension(blob.FileName)}");
                await using (var file = File.Create(path))
                {
                    await blob.CopyToAsync(file);
                }

                Print("Attachment", new { ObjectId = form["ObjectId"].ToString(), ObjectType = form["ObjectType"].ToString(), AttachmentType = form["AttachmentType"].ToString(), File = path, blob.Length });
                return Results.Ok(true);
            });

            app.MapPost("/api/v1/SpeechToText", async (HttpRequest request) =>
            {
                var boundary = HeaderUtilities.RemoveQuotes(MediaTypeHeaderValue.Parse(request.ContentType).Boundary).Value;
                var reader = new MultipartReader(boundary, request.Body);
                byte[] audio = null;
                int? declaredRate = null;
                for (var section = await reader.ReadNextSectionAsync(); section != null; section = await reader.ReadNextSectionAsync())
                {
                    var disposition = section.GetContentDispositionHeader();
                    if (disposition?.Name.Value == "audio")
                    {
                        await using var gzip = new GZipStream(section.Body, CompressionMode.Decompress);
                        using var memory = new MemoryStream();
                        await gzip.CopyToAsync(memory);
                        audio = memory.ToArray();
                    }
                    else
                    {
                        declaredRate = (int?)JsonNode.Parse(await new StreamReader(section.Body).ReadToEndAsync())?["SampleRateHertz"];
                    }
                }

                if (audio == null || audio.Length < 44)
                {
                    return Results.BadRequest();
                }

                var transcript = Transcribe(audio, declaredRate);
                Print("SpeechToText", new { Bytes = audio.Length, SampleRateHertz = declaredRate, Transcript = transcript });
                return Results.Ok(new[] { new { Alternatives = new[] { new { Transcript = transcript, Confidence = 0.9 } } } });
            });

            return app;
        }

        /// <summary>
        /// Speech recognition is what no served package does here: the stand-in reads the WAV header
        /// and answers with what the audio is, its length in seconds at the sample rate it declares.
        /// </summary>
        public static string Transcribe(byte[] wav, int? declaredRate)
        {
            var channels = BitConverter.ToInt16(wav, 22);
            var rate = BitConverter.ToInt32(wav, 24);
            var bits = BitConverter.ToInt16(wav, 34);
            var dataBytes = BitConverter.ToInt32(wav, 40);
            var seconds = (double)dataBytes / (rate * channels * bits / 8);
            return $"запис от {seconds.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture)} секунди при {declaredRate ?? rate} Hz";
        }
    }
}
