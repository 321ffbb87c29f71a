using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;

/// <summary>
/// The update server for a test: python's http.server on a free port, serving its own copy of
/// example/server, with GAME_SERVER_URL pointing at it. Without lengths, it sends no
/// Content-Length and ends each body by closing the connection.
/// </summary>
public sealed class UpdateServer : IDisposable
{
    readonly Process m_Process;
    public readonly string Folder = Path.Combine(Path.GetTempPath(), "game-server-" + Guid.NewGuid().ToString("N"));

    const string NoLengths = "import functools,http.server as h,sys;"
        + "H=type('H',(h.SimpleHTTPRequestHandler,),{'send_header':lambda s,k,v:k=='Content-Length' or h.SimpleHTTPRequestHandler.send_header(s,k,v)});"
        + "h.test(functools.partial(H,directory=sys.argv[1]),port=0,bind='127.0.0.1')";

    public UpdateServer(bool lengths = true)
    {
        Copy(Path.Combine(World.Repo, "example/server"), Folder);
        // The example's Lua main connects a socket to the game server; its failing connection
        // would be reported to the tests that follow.
        Change("Lua/Main.lua", "function Main() end\n");
        m_Process = Process.Start(new ProcessStartInfo("python3", lengths ? "-u -m http.server 0 --bind 127.0.0.1 --directory " + Folder : "-u -c \"" + NoLengths + "\" " + Folder)
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
            RedirectStandardError = true
        });
        m_Process.BeginErrorReadLine();
        string port = Regex.Match(m_Process.StandardOutput.ReadLine(), @"port (\d+)").Groups[1].Value;
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + port);
    }

    /// <summary>
    /// Points GAME_SERVER_URL at a port nothing listens on.
    /// </summary>
    public static void Down()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + port);
    }

    /// <summary>
    /// A served file of the update folder, e.g. "Lua/Main.lua".
    /// </summary>
    public string File(string path)
    {
        return Path.Combine(Folder, "dow/Update/Android", path);
    }

    /// <summary>
    /// Writes a served file and its line of the file list.
    /// </summary>
    public void Change(string path, string content, string list = "files.txt")
    {
        Directory.CreateDirectory(Path.GetDirectoryName(File(path)));
        System.IO.File.WriteAllText(File(path), content);
        if (!System.IO.File.Exists(File(list))) System.IO.File.WriteAllText(File(list), "");
        string line = path + "|" + BrilaRex.Util.md5file(File(path)) + "|" + new FileInfo(File(path)).Length;
        var lines = System.IO.File.ReadAllLines(File(list)).ToList();
        int at = lines.FindIndex(l => l.StartsWith(path + "|"));
        if (at >= 0) lines[at] = line;
        else lines.Add(line);
        System.IO.File.WriteAllLines(File(list), lines);
    }

    static void Copy(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (string file in Directory.GetFiles(from)) System.IO.File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
        foreach (string dir in Directory.GetDirectories(from)) Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
    }

    public void Dispose()
    {
        m_Process.Kill();
        m_Process.Dispose();
        Directory.Delete(Folder, true);
    }
}
