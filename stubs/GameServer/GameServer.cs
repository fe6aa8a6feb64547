// Stand-in for the game's server (the PHP endpoints behind Common.SITE_ROOT, called by DBManager and
// SongSelector). Not the real server; written for this project's host and tests.
// A small HTTP server on 127.0.0.1: each request's urlencoded form field "data" is read through the
// game's Encryption.Decrypt, and each answer is Encryption.Encrypt(json) in the shape the callers
// read (data-schema.md §8). Answer strings never hold '"' or '\' because DBManager runs
// Regex.Unescape over the decrypted reply before parsing it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

public class GameServer : IDisposable
{
    /// <summary>A score kept by sendScore.php.</summary>
    public class ScoreEntry
    {
        public int mode;        // gameMode
        public int score;
        public string leader;   // leaderName
        public string party;    // short name of the custom party (bus 11, from partyData), else ""
        public int partyId;     // selected bus
        public int gameId;
    }

    /// <summary>A request the server received: its path (e.g. "login.php") and the decrypted "data" JSON.</summary>
    public class Received
    {
        public string path;
        public string json;
    }

    /// <summary>"http://127.0.0.1:PORT/", the value for Common.SITE_ROOT.</summary>
    public string Url { get; private set; }

    /// <summary>validatePurchase.php answers validated "true" only while this is set.</summary>
    public volatile bool validatePurchase;

    /// <summary>Scores kept by sendScore.php (lock on the list when reading while requests run).</summary>
    public readonly List<ScoreEntry> Scores = new List<ScoreEntry>();

    /// <summary>Every request received, in order.</summary>
    public readonly List<Received> Requests = new List<Received>();

    private readonly object gate = new object();
    private JsonArray offers = new JsonArray();
    private readonly HttpListener listener;
    private readonly Thread thread;

    /// <summary>Starts serving. port 0 picks a free port. offersFile: JSON file holding
    /// {"offers":[...]} or a bare array of offers (none when null).</summary>
    public GameServer(int port = 0, string offersFile = null)
    {
        if (offersFile != null) SetOffers(File.ReadAllText(offersFile));
        for (int attempt = 0; ; attempt++)
        {
            int p = port != 0 ? port : FreePort();
            var l = new HttpListener();
            l.Prefixes.Add(Url = "http://127.0.0.1:" + p + "/");
            try { l.Start(); }
            catch (HttpListenerException) when (port == 0 && attempt < 10) { l.Close(); continue; }
            listener = l;
            break;
        }
        thread = new Thread(Serve) { IsBackground = true, Name = "GameServer" };
        thread.Start();
    }

    /// <summary>Replaces the offers: JSON text of {"offers":[...]} or a bare array. Each offer has
    /// title, butce (a string holding an int), offer_tag, image_link, android_offer_link,
    /// validate_link; "valid": true (or "true") makes its validate link answer validated.</summary>
    public void SetOffers(string json)
    {
        JsonNode node = JsonNode.Parse(json);
        JsonArray list = node is JsonArray a ? a : node?["offers"] as JsonArray;
        lock (gate) offers = list ?? new JsonArray();
    }

    private static int FreePort()
    {
        var t = new TcpListener(IPAddress.Loopback, 0);
        t.Start();
        int p = ((IPEndPoint)t.LocalEndpoint).Port;
        t.Stop();
        return p;
    }

    private void Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext ctx;
            try { ctx = listener.GetContext(); }
            catch (Exception) { return; }   // stopped
            try { Handle(ctx); }
            catch (Exception e) { Console.Error.WriteLine("GameServer: " + e.Message); }
            finally { try { ctx.Response.Close(); } catch (Exception) { } }
        }
    }

    private void Handle(HttpListenerContext ctx)
    {
        string path = ctx.Request.Url.AbsolutePath.TrimStart('/');
        string pathAndQuery = ctx.Request.Url.PathAndQuery.TrimStart('/');

        if (path.StartsWith("mp3/") && path.EndsWith(".mp3"))
        {
            Send(ctx, 200, "audio/mpeg", SilentMp3Frame());
            return;
        }

        string body;
        using (var r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = r.ReadToEnd();
        string data = FormField(body, "data");
        string json = data == null ? "" : Encryption.Decrypt(data);
        lock (Requests) Requests.Add(new Received { path = pathAndQuery, json = json });
        JSONObject req = new JSONObject(json);

        string answer;
        switch (path)
        {
            case "login.php":
            case "startGame.php":
                answer = "{\"send_butce\":0}";
                break;
            case "sendScore.php":
                KeepScore(req);
                answer = "{\"send_butce\":0,\"state\":\"done\"}";
                break;
            case "leaderboard.php":
                answer = Leaderboard(Int(req, "gameMode"));
                break;
            case "offers.php":
                lock (gate) answer = "{\"send_butce\":0,\"offers\":" + Write(offers) + "}";
                break;
            case "checkServer.php":
                answer = "{\"state\":\"done\",\"validate\":\"true\"}";
                break;
            case "validatePurchase.php":
                answer = "{\"validated\":\"" + (validatePurchase ? "true" : "false") + "\"}";
                break;
            case "yetiAnalytics.php":
                answer = null;   // accepted, empty answer
                break;
            default:
                JsonNode offer = FindOfferByValidateLink(pathAndQuery);
                if (offer == null) { Send(ctx, 404, "text/plain", new byte[0]); return; }
                string valid = offer["valid"]?.ToString();
                answer = "{\"validated\":\"" + (valid == "true" ? "true" : "false") + "\"}";
                break;
        }
        Send(ctx, 200, "text/plain; charset=utf-8", answer == null ? new byte[0] : Encoding.UTF8.GetBytes(Encryption.Encrypt(answer)));
    }

    private void KeepScore(JSONObject req)
    {
        string partyData = Str(req, "partyData");
        string[] party = partyData.Split('|');
        var s = new ScoreEntry
        {
            mode = Int(req, "gameMode"),
            score = Int(req, "score"),
            leader = Str(req, "leaderName"),
            party = party.Length >= 4 ? party[3] : "",
            partyId = Int(req, "partyId"),
            gameId = Int(req, "gameId"),
        };
        lock (Scores) Scores.Add(s);
    }

    /// <summary>{"scores":[{"name":leader,"party":customShortName,"partyId":bus,"score":n}, ...]},
    /// the kept scores of that mode, highest first.</summary>
    private string Leaderboard(int mode)
    {
        List<ScoreEntry> list;
        lock (Scores) list = Scores.Where(s => s.mode == mode).OrderByDescending(s => s.score).ToList();
        var sb = new StringBuilder("{\"scores\":[");
        for (int i = 0; i < list.Count; i++)
        {
            if (i > 0) sb.Append(',');
            sb.Append("{\"name\":\"").Append(Clean(list[i].leader)).Append("\",\"party\":\"").Append(Clean(list[i].party))
              .Append("\",\"partyId\":").Append(list[i].partyId).Append(",\"score\":").Append(list[i].score).Append('}');
        }
        return sb.Append("]}").ToString();
    }

    private JsonNode FindOfferByValidateLink(string pathAndQuery)
    {
        lock (gate)
        {
            foreach (JsonNode o in offers)
            {
                string link = o?["validate_link"]?.ToString();
                if (string.IsNullOrEmpty(link)) continue;
                int scheme = link.IndexOf("://");
                if (scheme != -1)
                {
                    int slash = link.IndexOf('/', scheme + 3);
                    link = slash == -1 ? "" : link.Substring(slash + 1);
                }
                if (link.TrimStart('/') == pathAndQuery || link.TrimStart('/') == Uri.UnescapeDataString(pathAndQuery)) return o;
            }
        }
        return null;
    }

    private static void Send(HttpListenerContext ctx, int status, string type, byte[] bytes)
    {
        ctx.Response.StatusCode = status;
        ctx.Response.ContentType = type;
        ctx.Response.ContentLength64 = bytes.Length;
        ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
    }

    private static string FormField(string form, string name)
    {
        if (string.IsNullOrEmpty(form)) return null;
        foreach (string pair in form.Split('&'))
        {
            int eq = pair.IndexOf('=');
            string key = WebUtility.UrlDecode(eq == -1 ? pair : pair.Substring(0, eq));
            if (key == name) return eq == -1 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
        }
        return null;
    }

    private static string Str(JSONObject o, string key)
    {
        JSONObject v = o[key];
        if (v == null) return "";
        return v.type == JSONObject.Type.STRING ? v.str : v.ToString();
    }

    private static int Int(JSONObject o, string key) => o[key]?.i ?? 0;

    /// <summary>A reply string may not hold '"' or '\' (Regex.Unescape runs over the whole reply).</summary>
    private static string Clean(string s)
    {
        var sb = new StringBuilder();
        foreach (char c in s)
        {
            if (c == '"') sb.Append('\'');
            else if (c != '\\' && c >= ' ') sb.Append(c);
        }
        return sb.ToString();
    }

    /// <summary>JSON text of a node, with strings cleaned as above.</summary>
    private static string Write(JsonNode n)
    {
        switch (n)
        {
            case null: return "null";
            case JsonArray a: return "[" + string.Join(",", a.Select(Write)) + "]";
            case JsonObject o: return "{" + string.Join(",", o.Select(kv => "\"" + Clean(kv.Key) + "\":" + Write(kv.Value))) + "}";
            default:
                var v = (JsonValue)n;
                if (v.TryGetValue(out string s)) return "\"" + Clean(s) + "\"";
                return n.ToJsonString();   // number or bool
        }
    }

    /// <summary>One silent MPEG-1 Layer III frame (128 kbit/s, 44.1 kHz, mono): header, then zeros.</summary>
    private static byte[] SilentMp3Frame()
    {
        byte[] frame = new byte[417];
        frame[0] = 0xFF; frame[1] = 0xFB; frame[2] = 0x90; frame[3] = 0xC4;
        return frame;
    }

    public void Dispose()
    {
        try { listener.Stop(); listener.Close(); } catch (Exception) { }
        thread.Join(2000);
    }
}
