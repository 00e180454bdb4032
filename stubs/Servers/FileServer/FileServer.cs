// Stand-in for the content and media servers (other programs, not part of this repository): serves a folder over HTTP
// on 127.0.0.1, by path, whatever host it is reached for, so that it also answers as an HTTP proxy (absolute-form
// requests "GET http://media.example/App/... HTTP/1.1" of a client whose http_proxy points here map to the same folder).
// Usage: dotnet run --project stubs/Servers/FileServer -- <folder> <port>
using System;
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Logging;

public static class FileServer
{
    public static int Main(string[] pArgs)
    {
        int lPort;
        if (pArgs.Length != 2 || !Directory.Exists(pArgs[0]) || !int.TryParse(pArgs[1], out lPort))
        {
            Console.Error.WriteLine("usage: FileServer <folder> <port>");
            return 2;
        }
        string lFolder = Path.GetFullPath(pArgs[0]);
        WebApplicationBuilder lBuilder = WebApplication.CreateSlimBuilder();
        lBuilder.Logging.SetMinimumLevel(LogLevel.Warning);
        lBuilder.WebHost.UseUrls("http://127.0.0.1:" + lPort);
        WebApplication lApp = lBuilder.Build();
        lApp.Use(async (pContext, pNext) =>
        {
            Console.WriteLine(pContext.Request.Method + " " + pContext.Request.Host + pContext.Request.Path);
            await pNext();
        });
        lApp.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(lFolder), ServeUnknownFileTypes = true });
        Console.WriteLine("FileServer: " + lFolder + " on http://127.0.0.1:" + lPort);
        lApp.Run();
        return 0;
    }
}
