// Part of the stand-in for the provider's API: what it holds, and every answer computed from it.
using System.Text.Json;
using System.Text.Json.Nodes;

sealed class Store
{
    readonly string stateFile;
    readonly JsonArray suppliers;
    readonly JsonArray jobs;
    readonly JsonObject state;

    public Store(string folder, string seedFile)
    {
        var seed = JsonNode.Parse(File.ReadAllText(seedFile));
        suppliers = seed["suppliers"].AsArray();
        jobs = seed["jobs"].AsArray();
        stateFile = Path.Combine(Directory.CreateDirectory(folder).FullName, "state.json");
        state = File.Exists(stateFile)
            ? JsonNode.Parse(File.ReadAllText(stateFile)).AsObject()
            : new JsonObject { ["devices"] = new JsonArray(), ["installers"] = new JsonArray(), ["closed_jobs"] = new JsonArray(), ["surveys"] = new JsonArray(), ["reset_codes"] = new JsonObject() };
    }

    static string Now() => DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ");

    static IResult Error(int status, string message) => Results.Json(new JsonObject { ["message"] = message }, statusCode: status);

    JsonArray List(string name) => state[name].AsArray();

    static JsonObject Find(JsonArray list, string field, string value) =>
        list.Select(n => n.AsObject()).FirstOrDefault(n => string.Equals(n[field]?.ToString(), value, StringComparison.OrdinalIgnoreCase));

    void Save() => File.WriteAllText(stateFile, state.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));

    /// <summary>GET device: registers a new device.</summary>
    public JsonObject NewDevice()
    {
        lock (state)
        {
            var device = new JsonObject { ["id"] = (List("devices").Count + 1).ToString(), ["device_uuid"] = Guid.NewGuid().ToString(), ["installer_id"] = null, ["created_at"] = Now(), ["updated_at"] = Now() };
            List("devices").Add(device);
            Save();
            return new JsonObject { ["message"] = "Device registered", ["data"] = new JsonArray(device.DeepClone()) };
        }
    }

    /// <summary>POST installer: links the device to the installer (found or made by email) and the supplier of the code.</summary>
    public IResult Activate(JsonObject body)
    {
        lock (state)
        {
            var supplier = Find(suppliers, "activation_code", body["activation_code"]?.ToString());
            if (supplier == null)
            {
                return Error(404, "Activation code not recognised");
            }
            var device = Find(List("devices"), "device_uuid", body["device_uuid"]?.ToString());
            if (device == null)
            {
                return Error(404, "Device not recognised");
            }
            string email = body["email"]?.ToString() ?? "";
            var installer = Find(List("installers"), "email", email);
            if (installer == null)
            {
                installer = new JsonObject { ["id"] = List("installers").Count + 1, ["email"] = email, ["name"] = body["name"]?.ToString(), ["supplier_ids"] = new JsonArray(), ["created_at"] = Now(), ["updated_at"] = Now() };
                List("installers").Add(installer);
            }
            var supplierIds = installer["supplier_ids"].AsArray();
            if (!supplierIds.Any(i => (int)i == (int)supplier["id"]))
            {
                supplierIds.Add((int)supplier["id"]);
            }
            device["installer_id"] = (int)installer["id"];
            device["updated_at"] = Now();
            Save();

            var answerSupplier = supplier.DeepClone().AsObject();
            answerSupplier["deleted_at"] = null;
            answerSupplier["created_at"] = Now();
            answerSupplier["updated_at"] = Now();
            return Results.Json(new JsonObject
            {
                ["message"] = "Installer activated",
                ["data"] = new JsonObject
                {
                    ["Device"] = new JsonObject { ["id"] = int.Parse(device["id"].ToString()), ["installer_id"] = (int)installer["id"], ["device_uuid"] = device["device_uuid"]?.ToString(), ["deleted_at"] = null, ["created_at"] = device["created_at"]?.ToString(), ["updated_at"] = device["updated_at"]?.ToString() },
                    ["Installer"] = new JsonObject { ["provider_id"] = (int)supplier["id"], ["email"] = email, ["created_at"] = installer["created_at"]?.ToString(), ["updated_at"] = installer["updated_at"]?.ToString(), ["id"] = (int)installer["id"] },
                    ["Supplier"] = answerSupplier
                }
            });
        }
    }

    /// <summary>POST resetPassword: keeps the code for the installer and "mails" it.</summary>
    public IResult ResetPassword(JsonObject body)
    {
        lock (state)
        {
            string installerId = body["installer_id"]?.ToString();
            if (Find(List("installers"), "id", installerId) == null)
            {
                return Error(404, "Installer not recognised");
            }
            state["reset_codes"][installerId] = body["reset_code"]?.ToString();
            Save();
            Console.WriteLine("mail to " + body["installer_email"] + ": your password reset code is " + body["reset_code"]);
            return Results.Json(new JsonObject { ["message"] = "Reset code sent" });
        }
    }

    /// <summary>GET jobs: the open jobs of the installer's suppliers meant for that installer.</summary>
    public IResult Jobs(string installerId, string deviceUuid)
    {
        lock (state)
        {
            var installer = Find(List("installers"), "id", installerId);
            var device = Find(List("devices"), "device_uuid", deviceUuid);
            if (installer == null || device == null || device["installer_id"]?.ToString() != installerId)
            {
                return Error(404, "Installer or device not recognised");
            }
            var supplierIds = installer["supplier_ids"].AsArray().Select(i => (int)i).ToList();
            var closed = List("closed_jobs").Select(j => j.ToString()).ToList();
            var open = new JsonArray();
            for (int i = 0; i < jobs.Count; i++)
            {
                var job = jobs[i];
                if (supplierIds.Contains((int)job["provider_id"]) && !closed.Contains(job["job_id"].ToString())
                    && string.Equals(job["installer_email"].ToString(), installer["email"].ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    open.Add(new JsonObject
                    {
                        ["id"] = i + 1,
                        ["job_id"] = job["job_id"].ToString(),
                        ["provider_id"] = job["provider_id"].ToString(),
                        ["installer_id"] = installerId,
                        ["mprn"] = job["mprn"].ToString(),
                        ["mpan1"] = job["mpan1"].ToString(),
                        ["mpan2"] = job["mpan2"].ToString(),
                        ["address"] = job["address"].ToString(),
                        ["postcode"] = job["postcode"].ToString(),
                        ["name"] = job["name"].ToString(),
                        ["appointment_date"] = DateTime.Now.AddDays((int)job["days_from_today"]).ToString("yyyyMMdd"),
                        ["appointment_time"] = job["appointment_time"].ToString()
                    });
                }
            }
            return Results.Json(new JsonObject { ["message"] = open.Count + " jobs", ["data"] = open });
        }
    }

    /// <summary>POST survey: keeps it and closes the job it names (a survey or a VOID).</summary>
    public IResult Survey(JsonObject body)
    {
        lock (state)
        {
            List("surveys").Add(body.DeepClone());
            string jobId = body["external_job_id"]?.ToString();
            if (!string.IsNullOrEmpty(jobId) && !List("closed_jobs").Any(j => j.ToString() == jobId))
            {
                List("closed_jobs").Add(jobId);
            }
            bool installerKnown = Find(List("installers"), "id", body["installer_id"]?.ToString()) != null;
            Save();
            return Results.Json(new JsonObject
            {
                ["message"] = installerKnown ? "Survey stored" : "Survey stored; installer not recognised",
                ["data"] = new JsonObject { ["id"] = List("surveys").Count, ["installer_known"] = installerKnown }
            });
        }
    }
}
