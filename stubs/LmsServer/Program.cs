// Part of the stand-in backend replacing the LMS REST/SignalR server: host, options and the list of areas.
namespace LmsServer;

/// <summary>
/// Options: --urls (127.0.0.1 only, default http://127.0.0.1:5080; port 0 picks a free one) and
/// --data FILE (default lmsdata.json beside the program). Tests: Build(new[]{"--urls", url}), StartAsync.
/// </summary>
public static class LmsServerApp
{
    public const string DefaultUrl = "http://127.0.0.1:5080";

    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
        var urls = builder.Configuration["urls"] ?? DefaultUrl;
        foreach (var url in urls.Split(';', StringSplitOptions.RemoveEmptyEntries))
            if (new Uri(url).Host != "127.0.0.1") throw new ArgumentException($"LmsServer listens on 127.0.0.1 only, not {url}");
        builder.WebHost.UseUrls(urls);
        builder.Logging.SetMinimumLevel(LogLevel.Warning);

        var store = Store.Load(builder.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "lmsdata.json"));
        builder.Services.AddSingleton(store);
        var app = builder.Build();

        // One line per area.
        CountryRoutes.Map(app, store);
        UserRoutes.Map(app, store);
        LocationRoutes.Map(app, store);
        ScaleRoutes.Map(app, store);
        RailRoutes.Map(app, store);
        RailDocketRoutes.Map(app, store);
        QualityRoutes.Map(app, store);
        ContainerRoutes.Map(app, store);
        InspectionRoutes.Map(app, store);
        DocketRoutes.Map(app, store);
        ShipRoutes.Map(app, store);
        YardRoutes.Map(app, store);
        store.Hub.Map(app);
        return app;
    }
}

public static class Program
{
    public static void Main(string[] args) => LmsServerApp.Build(args).Run();
}
