// Part of the stand-in backend replacing the LMS REST/SignalR server: classic ASP.NET SignalR 2.x, hub LMSWSHub.
using System.Collections.Concurrent;
using Microsoft.AspNetCore.WebUtilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LmsServer;

/// <summary>
/// The classic SignalR 2.x protocol that Microsoft.AspNet.SignalR.Client 2.4.2 speaks, at
/// {WebServiceURL}signalr/signalr/ (the client appends /signalr) and at /signalr/: negotiate (no
/// WebSockets), connect and reconnect over serverSentEvents or longPolling, start, send (the hub
/// method SubscribeHub), poll, ping, abort. One per server (Store.Hub); REST handlers reach the
/// screens with store.Hub.Push(…).
/// </summary>
public class SignalR
{
    public const string HubName = "LMSWSHub";
    const int KeepAliveSeconds = 10, PollSeconds = 20;

    class Client
    {
        public readonly HashSet<string> Groups = new();
        public readonly Queue<JObject> Pending = new();
        public readonly SemaphoreSlim Signal = new(0);
        public readonly CancellationTokenSource Aborted = new();
        public DateTime Seen = DateTime.UtcNow;
    }

    readonly ConcurrentDictionary<string, Client> Clients = new();
    long cursor;
    CancellationToken stopping;

    /// <summary>
    /// Calls hubMethod(args) on every connection in the group. The app's handlers take one string,
    /// so pass JSON text, e.g. Push("12ContainerTask", "updateContainerTask", JsonConvert.SerializeObject(logs)).
    /// </summary>
    public void Push(string group, string hubMethod, params object[] args)
    {
        var message = new JObject { ["H"] = HubName, ["M"] = hubMethod, ["A"] = JArray.FromObject(args) };
        foreach (var c in Clients.Values)
            lock (c)
                if (c.Groups.Contains(group)) { c.Pending.Enqueue(message); c.Signal.Release(); }
    }

    public void Map(WebApplication app)
    {
        stopping = app.Lifetime.ApplicationStopping;   // ends open streams and polls, so stopping is quick
        foreach (var path in new[] { "/signalr/signalr/{action}", "/signalr/{action}" })
            app.MapMethods(path, new[] { "GET", "POST" }, Handle);
    }

    async Task Handle(HttpContext ctx, string action)
    {
        var q = ctx.Request.Query;
        var sse = q["transport"] == "serverSentEvents";
        switch (action.ToLowerInvariant())
        {
            case "negotiate":
                if (!OnlyOurHub(q["connectionData"])) { ctx.Response.StatusCode = 400; return; }
                foreach (var old in Clients.Where(kv => kv.Value.Seen < DateTime.UtcNow.AddMinutes(-2))) Clients.TryRemove(old.Key, out _);
                var id = Guid.NewGuid().ToString("N");
                Clients[id] = new Client();
                await Write(ctx, new
                {
                    Url = ctx.Request.Path.Value[..^"/negotiate".Length], ConnectionToken = id, ConnectionId = id,
                    KeepAliveTimeout = 2.0 * KeepAliveSeconds, DisconnectTimeout = 30.0, ConnectionTimeout = 110.0, TryWebSockets = false,
                    ProtocolVersion = q["clientProtocol"].FirstOrDefault() ?? "1.5", TransportConnectTimeout = 5.0, LongPollDelay = 0.0,
                });
                return;
            case "connect" when sse: await Stream(ctx, Find(q), init: true); return;
            case "reconnect" when sse: await Stream(ctx, Find(q), init: false); return;
            case "connect": await Write(ctx, Batch(Find(q), init: true)); return;
            case "reconnect" or "poll": await Poll(ctx, Find(q)); return;
            case "start": await Write(ctx, new { Response = "started" }); return;
            case "ping": await Write(ctx, new { Response = "pong" }); return;
            case "send": // form-encoded data=…, sent without a Content-Type
                var form = QueryHelpers.ParseQuery(await new StreamReader(ctx.Request.Body).ReadToEndAsync());
                await Write(ctx, Invoke(Find(q), form["data"]));
                return;
            case "abort":
                if (Clients.TryRemove(q["connectionToken"].ToString(), out var gone)) gone.Aborted.Cancel();
                return;
            default: ctx.Response.StatusCode = 404; return;
        }
    }

    static bool OnlyOurHub(string connectionData) =>
        JArray.Parse(string.IsNullOrEmpty(connectionData) ? "[]" : connectionData)
            .All(h => string.Equals((string)((JObject)h).GetValue("name", StringComparison.OrdinalIgnoreCase), HubName, StringComparison.OrdinalIgnoreCase));

    /// <summary>The connection of the token (ids are the tokens); a token from before a restart gets a new, empty one.</summary>
    Client Find(IQueryCollection q)
    {
        var c = Clients.GetOrAdd(q["connectionToken"].ToString(), _ => new Client());
        c.Seen = DateTime.UtcNow;
        return c;
    }

    /// <summary>Takes the pending messages: {"C":cursor,"M":[…]}, with "S":1 on the first answer of a connection.</summary>
    JObject Batch(Client c, bool init)
    {
        var batch = new JObject { ["C"] = Interlocked.Increment(ref cursor).ToString() };
        if (init) batch["S"] = 1;
        lock (c)
        {
            batch["M"] = new JArray(c.Pending.ToArray());
            c.Pending.Clear();
            while (c.Signal.Wait(0)) { }
        }
        return batch;
    }

    /// <summary>serverSentEvents: one long response, a data line per batch and a {} keep-alive when idle.</summary>
    async Task Stream(HttpContext ctx, Client c, bool init)
    {
        ctx.Response.ContentType = "text/event-stream";
        ctx.Response.Headers.CacheControl = "no-cache";
        using var stop = CancellationTokenSource.CreateLinkedTokenSource(ctx.RequestAborted, c.Aborted.Token, stopping);
        try
        {
            await Event(ctx, "initialized");
            if (init) await Event(ctx, Batch(c, true).ToString(Formatting.None));
            while (true)
            {
                var signalled = await c.Signal.WaitAsync(TimeSpan.FromSeconds(KeepAliveSeconds), stop.Token);
                c.Seen = DateTime.UtcNow;
                await Event(ctx, signalled ? Batch(c, false).ToString(Formatting.None) : "{}");
            }
        }
        catch (OperationCanceledException) { }
    }

    static async Task Event(HttpContext ctx, string data)
    {
        await ctx.Response.WriteAsync("data: " + data + "\n\n");
        await ctx.Response.Body.FlushAsync();
    }

    /// <summary>longPolling: answers when messages are pending, or empty after PollSeconds.</summary>
    async Task Poll(HttpContext ctx, Client c)
    {
        using var stop = CancellationTokenSource.CreateLinkedTokenSource(ctx.RequestAborted, c.Aborted.Token, stopping);
        try { await c.Signal.WaitAsync(TimeSpan.FromSeconds(PollSeconds), stop.Token); }
        catch (OperationCanceledException) { }
        if (ctx.RequestAborted.IsCancellationRequested) return;
        c.Seen = DateTime.UtcNow;
        await Write(ctx, Batch(c, false));
    }

    /// <summary>A hub invocation {"H","M","A","I"}: SubscribeHub("a,b") joins groups a and b; the answer is {"I":id}.</summary>
    static JObject Invoke(Client c, string data)
    {
        var call = JObject.Parse(data);
        var result = new JObject { ["I"] = call["I"] };
        if (!string.Equals((string)call["H"], HubName, StringComparison.OrdinalIgnoreCase)
            || !string.Equals((string)call["M"], "SubscribeHub", StringComparison.OrdinalIgnoreCase))
            result["E"] = $"'{call["H"]}.{call["M"]}' could not be resolved.";
        else
            lock (c)
                foreach (var g in ((string)call["A"]?.FirstOrDefault() ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
                    c.Groups.Add(g);
        return result;
    }

    static Task Write(HttpContext ctx, object value)
    {
        ctx.Response.ContentType = "application/json";
        return ctx.Response.WriteAsync(JsonConvert.SerializeObject(value));
    }
}
