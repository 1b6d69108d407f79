/*
 * Starts the game server once for the whole run and stops it at the end. Setup finds the solution
 * root and picks a free loopback port. It runs the built server with a new temporary data folder
 * and waits until the port accepts connections. Only then does it publish the address in
 * JALRERA_API_URL. Teardown kills the process if it is still running and deletes the data folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using NUnit.Framework;

/// <summary>
/// Starts the game server's stand-in once for the whole run, on a free port of 127.0.0.1 with a
/// fresh data folder, and points the client at it (JALRERA_API_URL).
/// </summary>
[SetUpFixture]
public class GameServerSetUp
{
    private Process _server;
    private string _data;

    [OneTimeSetUp]
    public void StartServer()
    {
        var root = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "JALRERA.slnx"))) root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
        // The configuration is the output folder's parent: for .../bin/Debug/net10.0/ it is Debug,
        // so the server built the same way is run.
        var configuration = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar)).Parent.Name;
        var dll = Path.Combine(root, "stubs", "GameServer", "bin", configuration, "net10.0", "GameServer.dll");

        // Port 0 lets the OS assign a free port, which is read and then released for the server to
        // bind.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();

        _data = Path.Combine(Path.GetTempPath(), "jalrera-server", Guid.NewGuid().ToString("N"));
        _server = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --port {port} --data \"{_data}\"")
        {
            RedirectStandardOutput = true,
            UseShellExecute = false
        });
        // Redirected output is read and discarded so the server does not stall on a full pipe.
        _server.OutputDataReceived += (sender, line) => { }; // the request log is not kept
        _server.BeginOutputReadLine();
        WaitUntilListening(port);
        Environment.SetEnvironmentVariable("JALRERA_API_URL", "http://127.0.0.1:" + port);
    }

    private static void WaitUntilListening(int port)
    {
        for (var tries = 0; ; tries++)
        {
            try
            {
                // Each refused connection waits 100 ms. After 300 retries, about 30 s, the
                // SocketException is no longer caught and setup fails.
                using (new TcpClient("127.0.0.1", port)) return;
            }
            catch (SocketException) when (tries < 300)
            {
                Thread.Sleep(100);
            }
        }
    }

    [OneTimeTearDown]
    public void StopServer()
    {
        if (!_server.HasExited) _server.Kill();
        _server.WaitForExit();
        if (Directory.Exists(_data)) Directory.Delete(_data, true);
    }
}
