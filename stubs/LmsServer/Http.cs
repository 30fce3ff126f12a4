// Part of the stand-in backend replacing the LMS REST/SignalR server: the app's parameter styles and JSON answers.
using System.Web;
using Microsoft.AspNetCore.Http.Features;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LmsServer;

/// <summary>
/// Reads the parameter styles WebService.cs uses and writes answers with Newtonsoft, so keys keep
/// the exact spelling of the model classes (rc, id, Result …).
/// </summary>
public static class Http
{
    public static IResult Json(object value) => Results.Text(JsonConvert.SerializeObject(value), "application/json");

    /// <summary>[body] the JSON object of a POST body; read its fields with <see cref="Get"/>.</summary>
    public static async Task<JObject> Body(HttpRequest request)
    {
        var text = await new StreamReader(request.Body).ReadToEndAsync();
        return string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text);
    }

    /// <summary>A field matched case-insensitively (senders mix sessionId / SessionID …).</summary>
    public static T Get<T>(this JObject o, string name) =>
        o.GetValue(name, StringComparison.OrdinalIgnoreCase) is JToken t && t.Type != JTokenType.Null ? t.ToObject<T>() : default;

    /// <summary>[q-enc] ?jsondatastring= URL-encoded JSON (form decoding, + is a space).</summary>
    public static JObject QueryEnc(HttpRequest request) => JObject.Parse(request.Query["jsondatastring"].ToString());

    /// <summary>[q-raw] ?jsondatastring= unencoded JSON: unescape without turning + into a space.</summary>
    public static JObject QueryRaw(HttpRequest request)
    {
        var q = request.QueryString.Value ?? "";
        var at = q.IndexOf("jsondatastring=", StringComparison.OrdinalIgnoreCase);
        return JObject.Parse(Uri.UnescapeDataString(q[(at + "jsondatastring=".Length)..]));
    }

    /// <summary>[path-enc] the last raw path segment, HttpUtility.UrlEncode("a/b/c") (%2f, + for space), split into its values.</summary>
    public static string[] PathEnc(HttpRequest request)
    {
        var raw = request.HttpContext.Features.Get<IHttpRequestFeature>().RawTarget.Split('?')[0];
        return HttpUtility.UrlDecode(raw[(raw.LastIndexOf('/') + 1)..]).Split('/').Select(s => s.Trim()).ToArray();
    }
}
