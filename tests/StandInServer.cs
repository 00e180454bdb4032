using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

/// <summary>
/// A stand-in server of stubs/Servers that a test starts as it would be started by hand: its built program with its
/// arguments, as a process on 127.0.0.1, ready once its port answers; Dispose stops it.
/// </summary>
internal sealed class StandInServer : IDisposable
{
    private readonly Process mProcess;

    public StandInServer(string pName, int pPort, params string[] pArguments)
    {
        // The configuration is the name of the folder two levels above the test binaries, e.g.
        // "Debug" for bin/Debug/net10.0/, so the server is run from the same build as the tests.
        string lConfiguration = Path.GetFileName(Path.GetDirectoryName(Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory)));
        ProcessStartInfo lStart = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
        lStart.ArgumentList.Add(Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs/Servers", pName, "bin", lConfiguration, "net10.0", pName + ".dll")));
        foreach (string lArgument in pArguments)
        {
            lStart.ArgumentList.Add(lArgument);
        }
        mProcess = Process.Start(lStart);
        // Both streams are redirected, so they are read as they come; otherwise a full pipe could
        // stall the server.
        mProcess.BeginOutputReadLine();
        mProcess.BeginErrorReadLine();
        // Ready once a TCP connection opens, tried every 100 ms for 30 s; a refused connection
        // throws SocketException and the loop goes on.
        for (Stopwatch lWatch = Stopwatch.StartNew(); lWatch.Elapsed.TotalSeconds < 30; System.Threading.Thread.Sleep(100))
        {
            try
            {
                using (new TcpClient("127.0.0.1", pPort))
                {
                    return;
                }
            }
            catch (SocketException)
            {
            }
        }
        // A throwing constructor leaves the caller nothing to dispose, so the process is stopped
        // here.
        Dispose();
        throw new TimeoutException(pName + " did not start");
    }

    /// <summary>A port of 127.0.0.1 that nothing listens on.</summary>
    public static int FreePort()
    {
        TcpListener lListener = new TcpListener(IPAddress.Loopback, 0);
        lListener.Start();
        int lPort = ((IPEndPoint)lListener.LocalEndpoint).Port;
        lListener.Stop();
        return lPort;
    }

    public void Dispose()
    {
        if (!mProcess.HasExited)
        {
            // Kills the whole tree started by dotnet, not only the dotnet process.
            mProcess.Kill(true);
        }
        mProcess.WaitForExit();
    }
}
