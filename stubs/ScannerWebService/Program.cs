// Stand-in for the back office's web service: hosts the SOAP endpoint on 127.0.0.1.
using System;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using SoapCore;

namespace ScannerWebService
{
    public static class Program
    {
        public const string EndpointPath = "/ScannerWebService.asmx";

        /// <summary>
        /// Starts the service on http://127.0.0.1:port/ScannerWebService.asmx working on dataFolder;
        /// StopAsync/Dispose the result to stop it.
        /// </summary>
        public static WebApplication Start(int port, string dataFolder)
        {
            var builder = WebApplication.CreateBuilder();
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.UseUrls("http://127.0.0.1:" + port);
            builder.Services.AddSoapCore();
            builder.Services.AddSingleton(new BackOfficeService(dataFolder));
            var app = builder.Build();
            ((IEndpointRouteBuilder)app).UseSoapEndpoint<BackOfficeService>(o =>
            {
                o.Path = EndpointPath;
                o.SoapSerializer = SoapSerializer.XmlSerializer;
            });
            app.Start();
            return app;
        }

        public static void Main()
        {
            int port = int.Parse(Environment.GetEnvironmentVariable("SCANNER_WS_PORT") ?? "5080");
            string data = Environment.GetEnvironmentVariable("SCANNER_WS_DATA")
                ?? System.IO.Path.Combine(AppContext.BaseDirectory, "Data");
            using var app = Start(port, data);
            Console.WriteLine("Listening on http://127.0.0.1:" + port + EndpointPath + ", data in " + System.IO.Path.GetFullPath(data));
            app.WaitForShutdown();
        }
    }
}
