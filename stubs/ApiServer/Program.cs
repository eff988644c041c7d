// Stand-in for the provider's API, which cannot be had here: a small web app on a loopback port
// that answers the app's calls (device, installer, resetPassword, jobs, survey) from what it holds
// and receives. It starts from seed.json (suppliers and jobs) and keeps its state (devices,
// installers, closed jobs, surveys, reset codes) in state.json in the folder it is given, so a
// restart keeps it. A mail service is not rebuilt: a reset code "sent" is written to the output.
// Usage: ApiServer [--urls http://127.0.0.1:5080] [--state FOLDER]
using System.Text.Json.Nodes;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.ClearProviders();
builder.WebHost.UseUrls(builder.Configuration["urls"] ?? "http://127.0.0.1:5080");
var app = builder.Build();
var store = new Store(builder.Configuration["state"] ?? "api-data", Path.Combine(AppContext.BaseDirectory, "seed.json"));

app.MapGet("/api/device", () => Results.Json(store.NewDevice()));
app.MapPost("/api/installer", (JsonObject body) => store.Activate(body));
app.MapPost("/api/resetPassword", (JsonObject body) => store.ResetPassword(body));
app.MapGet("/api/jobs", (string installer_id, string device_uuid) => store.Jobs(installer_id, device_uuid));
app.MapPost("/api/survey", (JsonObject body) => store.Survey(body));
app.Lifetime.ApplicationStarted.Register(() => Console.WriteLine("API stand-in listening on " + string.Join(", ", app.Urls)));
app.Run();
