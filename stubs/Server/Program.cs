// Stands in for the app's web server (http://api.example/...): the DIGI id, model record, activity,
// token, activation and image-upload endpoints and the model downloads, answered from memory and
// from the sample models in models/<asset>/. Reached through http_proxy, so
// requests come in absolute form; routes use the path only.
using System.Collections.Concurrent;
using System.IO.Compression;
using System.Text.Json;

// Reads the port and an optional upload folder from the command line, starts ServerHost and then
// blocks until shutdown. The handlers share two in-memory dictionaries that are created fresh on
// each Start call. An activation stored under the key "digi id|product type" is what later makes
// getdata report is_purchased as true.
if (args.Length < 1 || !int.TryParse(args[0], out int port))
{
    Console.Error.WriteLine("usage: Server <port> [uploadFolder]");
    return 1;
}
string uploads = args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "elab-uploads");
var app = ServerHost.Start(port, uploads);
Console.WriteLine("Server on http://127.0.0.1:" + port + ", uploads in " + uploads);
app.WaitForShutdown();
return 0;

public static class ServerHost
{
    /// <summary>Models folder: models/ beside the server's binaries (one folder per asset id).</summary>
    public static string ModelsFolder = Path.Combine(AppContext.BaseDirectory, "models");

    /// <summary>Starts a fresh server (its own state) on 127.0.0.1:port; Stop/Dispose it when done.</summary>
    public static WebApplication Start(int port, string uploadFolder)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls("http://127.0.0.1:" + port);
        var app = builder.Build();
        Directory.CreateDirectory(uploadFolder);

        var digiIds = new ConcurrentDictionary<string, int>();
        var activations = new ConcurrentDictionary<string, bool>();
        int uploadsCount = Directory.GetFiles(uploadFolder, "upload_*.jpg").Length;

        app.MapMethods("/digi/get_credentials.php", new[] { "GET", "POST" }, async (HttpContext c) =>
        {
            var f = await Fields(c);
            string device = f("device_id");
            int id = digiIds.GetOrAdd(device, _ => digiIds.Count + 1);
            Log("get_credentials: device_id=" + device + " email=" + f("email") + " app_name=" + f("app_name") + " -> " + id);
            return id.ToString();
        });

        app.MapMethods("/digi/getdata.php", new[] { "GET", "POST" }, async (HttpContext c) =>
        {
            var f = await Fields(c);
            string asset = f("asset_id"), digi = f("digi_id"), product = f("product_type");
            bool purchased = activations.ContainsKey(digi + "|" + product);
            string dir = Path.Combine(ModelsFolder, asset);
            string info = asset.Length > 0 && !asset.Contains("..") && Directory.Exists(dir)
                ? Directory.GetFiles(dir, "*.info").FirstOrDefault() : null;
            object record;
            if (info == null)
                record = Record(0, "", "", "", "Model not found for asset id " + asset + ".", purchased);
            else
            {
                var assets = Directory.GetDirectories(ModelsFolder).Select(Path.GetFileName).Order().ToList();
                string title = asset.Replace('_', ' ');
                record = Record(assets.IndexOf(asset) + 1, Path.GetFileNameWithoutExtension(info), title,
                    "3D model: " + title, "http://api.example/models/" + asset + ".zip", purchased);
            }
            string json = JsonSerializer.Serialize(record);
            Log("getdata: digi_id=" + digi + " product_type=" + product + " asset_id=" + asset + " -> " + json);
            return json;
        });

        app.MapMethods("/digi/digiapp_act_n.php", new[] { "GET", "POST" }, async (HttpContext c) =>
        {
            var f = await Fields(c);
            activations[f("digi_id") + "|" + f("product_type")] = true;
            Log("digiapp_act_n: digi_id=" + f("digi_id") + " product_type=" + f("product_type") + " amount=" + f("amount")
                + " " + f("currency_code") + " order_id=" + f("order_id") + " purchase_time=" + f("purchase_time"));
            return "activated";
        });

        app.MapMethods("/digi/digi_activity.php", new[] { "GET", "POST" }, async (HttpContext c) =>
        {
            var f = await Fields(c);
            Log("digi_activity: model_id=" + f("model_id") + " digi_id=" + f("digi_id") + " os_type=" + f("os_type"));
            return "OK";
        });

        app.MapMethods("/digi/edit_tokenid.php", new[] { "GET", "POST" }, async (HttpContext c) =>
        {
            var f = await Fields(c);
            Log("edit_tokenid: device_id=" + f("device_id") + " token_id=" + f("token_id"));
            return "OK";
        });

        app.MapPost("/digi/upload_image.php", async (HttpContext c) =>
        {
            var form = await c.Request.ReadFormAsync();
            var file = form.Files["appimage"] ?? form.Files.FirstOrDefault();
            if (file == null)
            {
                Log("upload_image: no image");
                return Results.BadRequest("No image received.");
            }
            string path = Path.Combine(uploadFolder, "upload_" + Interlocked.Increment(ref uploadsCount) + ".jpg");
            using (var s = File.Create(path)) await file.CopyToAsync(s);
            Log("upload_image: saved " + path + " (" + file.Length + " bytes) stud_id=" + form["stud_id"]
                + " device_id=" + form["device_id"]);
            return Results.Text("Image uploaded.");
        });

        // The zip goes out in ten parts over two seconds, as over a phone's network, so the
        // download shows progress and can be cancelled.
        app.MapGet("/models/{asset}.zip", async (string asset, HttpContext ctx) =>
        {
            string dir = Path.Combine(ModelsFolder, asset);
            if (asset.Contains("..") || !Directory.Exists(dir))
            {
                ctx.Response.StatusCode = 404;
                await ctx.Response.WriteAsync("No model " + asset);
                return;
            }
            var ms = new MemoryStream();
            ZipFile.CreateFromDirectory(dir, ms);
            byte[] zip = ms.ToArray();
            Log("models: " + asset + ".zip (" + zip.Length + " bytes)");
            ctx.Response.ContentType = "application/zip";
            ctx.Response.ContentLength = zip.Length;
            for (int i = 0, part = zip.Length / 10 + 1; i < zip.Length; i += part)
            {
                await Task.Delay(200, ctx.RequestAborted);
                await ctx.Response.Body.WriteAsync(zip, i, Math.Min(part, zip.Length - i), ctx.RequestAborted);
                await ctx.Response.Body.FlushAsync(ctx.RequestAborted);
            }
        });

        app.StartAsync().GetAwaiter().GetResult();
        return app;
    }

    static object Record(int id, string name, string title, string desc, string url, bool purchased) => new
    {
        model_id = id, model_name = name, title, description = desc, url, is_animated = false, is_purchased = purchased
    };

    // Reads a field from the posted form, else from the query string.
    static async Task<Func<string, string>> Fields(HttpContext c)
    {
        var form = c.Request.HasFormContentType ? await c.Request.ReadFormAsync() : null;
        return name => form != null && form.ContainsKey(name) ? form[name].ToString() : c.Request.Query[name].ToString();
    }

    static void Log(string line) => Console.WriteLine("SERVER: " + line);
}
