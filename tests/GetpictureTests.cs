/*
 * Starts the getpicture site's serve script on a free loopback port and asks it over HTTP to
 * resize a test picture to 120 by 90. It checks that the returned image has that size, then checks
 * that a request with an unknown size parameter gets the wrong-parameters message. The script is
 * then stopped with TERM, and killed if it has not exited within 20 seconds.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

// getpicture: the site started by 005_getpicture/serve.sh (fastcgi-mono-server4 behind nginx on loopback), asked over HTTP.
public class GetpictureTests
{
    [Fact]
    public void SiteResizesAPictureAndRefusesAWrongParameter()
    {
        // Binding to port 0 lets the system pick a free port, which is released straight away so
        // that the script can serve on it.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();

        string root = AppDomain.CurrentDomain.BaseDirectory;
        // Walks up from the test binary's folder until it reaches the folder that holds
        // 005_getpicture/serve.sh; the script and the picture are both found from there.
        while (!File.Exists(Path.Combine(root, "005_getpicture", "serve.sh")))
            root = Path.GetDirectoryName(root.TrimEnd('/'));
        string picture = Path.Combine(root, "tests", "getpicture", "red.jpg"); // 400x300, 72 dpi
        var server = Process.Start(new ProcessStartInfo("bash", "005_getpicture/serve.sh " + port)
        {
            WorkingDirectory = root,
            UseShellExecute = false,
        });
        try
        {
            string url = "http://127.0.0.1:" + port + "/Default.aspx?" + picture;
            byte[] resized = null;
            // Retries every half second for up to 90 seconds while the site starts, and gives up
            // early once the server process has exited; resized stays null if every try fails,
            // which the assertion below then reports.
            for (var watch = Stopwatch.StartNew(); resized == null && watch.Elapsed.TotalSeconds < 90; Thread.Sleep(500))
                try { resized = new WebClient().DownloadData(url + "&width=120&height=90"); }
                catch (WebException) { if (server.HasExited) break; }

            Assert.NotNull(resized);
            using (var image = Image.FromStream(new MemoryStream(resized)))
                Assert.Equal(new Size(120, 90), image.Size);
            Assert.Contains("Wrong parameters: ?[file-path]&width=[width]&height=[height]", new WebClient().DownloadString(url + "&size=3"));
        }
        finally
        {
            // TERM asks the script to end first; Kill is used only if it has not exited within 20
            // seconds.
            Process.Start("kill", "-TERM " + server.Id).WaitForExit();
            if (!server.WaitForExit(20000))
                server.Kill();
        }
    }
}
