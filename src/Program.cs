/*
 * Starts the web API with controller routing and loads the cache once before it serves any
 * request.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using RestAPI.Database;

namespace RestAPI
{
    public class Program
    {
        public static void Main(string[] args)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
            builder.Services.AddControllers();

            WebApplication app = builder.Build();
            app.MapControllers();

            DBZugriff.Instance.ConnectionString = app.Configuration.GetConnectionString("RestAPI");
            // Must run after ConnectionString is set, because GetData connects with it. An
            // exception here ends Main before the app runs.
            DataManager.Instance.GetData();

            app.Run();
        }
    }
}
