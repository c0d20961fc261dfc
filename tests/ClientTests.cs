/*
 * Runs the client end to end. Each test writes a config whose VersionURL points at a
 * LoopbackServer built by Serve, starts the copied executable under Mono through Run, and checks
 * the server's request log, the files left in the download folder and the process output. Serve
 * answers the version file with one item or with none, and streams the package in 10000-byte
 * pieces, resuming from a Range header's start. Tests that need a user drive the windows from the
 * test thread through xdotool, finding them by title, while Run waits up to 30 s for the process
 * to end.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

// One test at a time: the tests start processes and windows.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the built SmallCorpManage.exe under Mono, as the README does, from a copy whose config
// points VersionURL at a server of the test's own, and waits for it to end.
public class ClientTests : IDisposable
{
    /// <summary>
    /// Walks up from the test binaries' folder to the first folder holding a stubs folder;
    /// App.config and stubs/bin are both found from there.
    /// </summary>
    private static readonly string Root = FindRoot(AppDomain.CurrentDomain.BaseDirectory);
    /// <summary>
    /// The package served for download. Its bytes are random, so a wrong offset on resume shows up
    /// as a mismatch, and 300000 bytes make 30 pieces at the server.
    /// </summary>
    private readonly byte[] package = new byte[300000];
    private readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    private string Download { get { return Path.Combine(dir, "download"); } }
    /// <summary>
    /// Zero by default, so the package arrives as fast as it is written; a test raises it to keep a
    /// download running long enough to click its buttons.
    /// </summary>
    private int pause; // ms between 10000-byte pieces of the package

    public ClientTests()
    {
        // A fixed seed gives the same package on every run, so a failure repeats.
        new Random(7).NextBytes(package);
        Directory.CreateDirectory(dir);
        // Copies the client executable and any System.* assemblies into this test's own temp
        // folder, so each test has its own config and download folder, and Dispose removes them
        // all.
        foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory)
                     .Where(f => f.EndsWith("SmallCorpManage.exe") || Path.GetFileName(f).StartsWith("System.")))
            File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
    }

    public void Dispose() { Directory.Delete(dir, true); }

    private static string FindRoot(string path)
    {
        // The trailing slash is trimmed first, because GetDirectoryName of a path ending in a
        // slash returns that same folder and the walk would not move up.
        return Directory.Exists(Path.Combine(path, "stubs")) ? path : FindRoot(Path.GetDirectoryName(path.TrimEnd('/')));
    }

    // The update server: a version file with one row (none when newVersion is null) and the package,
    // from the Range's start when one is asked for.
    private LoopbackServer Serve(string newVersion, string address = null)
    {
        LoopbackServer server = null;
        // The variable is declared before it is assigned so that the handler can read server.Url
        // when no address is given.
        server = new LoopbackServer(c =>
        {
            byte[] body;
            // Every other path is answered with the package, whatever the rest of its name.
            if (c.Request.Url.AbsolutePath == "/version.xml")
                body = Encoding.UTF8.GetBytes(newVersion == null ? "<Software />" :
                    "<Software><Item><Name>SmSetup</Name><Size>" + package.Length + "</Size><Address>" + (address ?? server.Url) +
                    "download/</Address><NewVersion>" + newVersion + "</NewVersion></Item></Software>");
            else
            {
                string range = c.Request.Headers["Range"];
                // Takes the number after "bytes=" and drops the trailing dash, so "bytes=100000-"
                // gives 100000; only open-ended ranges are read correctly.
                int from = range == null ? 0 : int.Parse(range.Substring(6).TrimEnd('-'));
                if (range != null)
                {
                    c.Response.StatusCode = 206;
                    // For a start of 100000 this sends "bytes 100000-299999/300000".
                    c.Response.AddHeader("Content-Range", "bytes " + from + "-" + (package.Length - 1) + "/" + package.Length);
                }
                body = package.Skip(from).ToArray();
            }
            // Writes one 10000-byte piece, then pauses, so a 300000-byte body with a pause of 100
            // takes about 3 s.
            for (int i = 0; i < body.Length; i += 10000, Thread.Sleep(pause))
                c.Response.OutputStream.Write(body, i, Math.Min(10000, body.Length - i));
        });
        return server;
    }

    private string Run(string versionUrl, Action whileRunning = null)
    {
        // Copies the project's own App.config and changes only the VersionURL value, keeping every
        // other setting.
        string config = File.ReadAllText(Path.Combine(Root, "002_SmallCorpManage", "App.config"));
        File.WriteAllText(Path.Combine(dir, "SmallCorpManage.exe.config"),
            Regex.Replace(config, "(key=\"VersionURL\" value=\")[^\"]*", "${1}" + versionUrl));
        var info = new ProcessStartInfo("mono", "\"" + Path.Combine(dir, "SmallCorpManage.exe") + "\"")
            { UseShellExecute = false, RedirectStandardOutput = true };
        info.EnvironmentVariables["MONO_IOMAP"] = "all";
        // Puts stubs/bin first, so executables found there win over any of the same name elsewhere
        // on PATH.
        info.EnvironmentVariables["PATH"] = Path.Combine(Root, "stubs", "bin") + ":" + info.EnvironmentVariables["PATH"];
        using (Process p = Process.Start(info))
        {
            // Output is read asynchronously before the wait, so the client cannot stall on a full
            // pipe while the test waits for it to exit.
            Task<string> output = p.StandardOutput.ReadToEndAsync();
            if (whileRunning != null) whileRunning();
            // A client that hangs is killed before the assertion fails, so it does not outlive the
            // test.
            bool ended = p.WaitForExit(30000);
            if (!ended) p.Kill();
            Assert.True(ended, "the client did not end");
            return output.Result;
        }
    }

    private static string Xdotool(string args)
    {
        var info = new ProcessStartInfo("xdotool", args) { UseShellExecute = false, RedirectStandardOutput = true };
        using (Process p = Process.Start(info)) return p.StandardOutput.ReadToEnd().Trim();
    }

    // The shown window or control whose X window bears this text.
    private static string Window(string text)
    {
        // Lists every visible window with a name and returns the first whose name equals the text
        // exactly, running xdotool once per window; null when none matches.
        return Xdotool("search --onlyvisible --name .").Split('\n').FirstOrDefault(id => Xdotool("getwindowname " + id) == text);
    }

    // Waits until the download has begun, then clicks the button.
    private void Click(string button)
    {
        // Polls for up to 10 s until the partial file has bytes, so the click falls during the
        // transfer; after that it clicks anyway.
        for (int i = 0; i < 100 && !(File.Exists(Partial) && new FileInfo(Partial).Length > 0); i++) Thread.Sleep(100);
        ClickWhenShown(button);
    }

    // Waits up to 10 s for the window or control with this text and clicks it; null when none shows.
    private static string ClickWhenShown(string text)
    {
        string id = null;
        for (int i = 0; i < 100 && (id = Window(text)) == null; i++) Thread.Sleep(100);
        // Clicks 5 pixels in from the window's top-left corner.
        if (id != null) Xdotool("mousemove --window " + id + " 5 5 click 1");
        return id;
    }

    private string Partial { get { return Path.Combine(Download, "SmSetup.1.0.0.1.Ctrip"); } }

    /// <summary>
    /// The line expected in the client's output once the finished package has been handed on,
    /// carrying its path and full size.
    /// </summary>
    private string Installed { get { return "installing " + Path.Combine(Download, "SmSetup.msi") + " (" + package.Length + " bytes)"; } }

    [Fact]
    public void Without_an_answer_the_splash_closes_itself_and_the_program_ends()
    {
        var watch = Stopwatch.StartNew();
        // A port that has just been freed has nothing listening on it, so the version request
        // fails.
        Run("http://127.0.0.1:" + LoopbackServer.FreePort() + "/version.xml");
        // Even when the check fails, the splash stays at least 2 s before the program ends.
        Assert.True(watch.ElapsedMilliseconds >= 2000);
        Assert.False(Directory.Exists(Download));
    }

    [Fact]
    public void The_same_version_ends_without_a_download_and_a_version_file_with_no_rows_shows_why()
    {
        using (LoopbackServer server = Serve("1.0.0.0"))
        {
            Run(server.Url + "version.xml");
            // Requests joins the path and the Range with a space, so a request with no Range ends
            // in a space; here only the version file is asked for.
            Assert.Equal(new[] { "/version.xml " }, server.Requests);
        }
        using (LoopbackServer server = Serve(null))
        {
            string box = null;
            // The empty Software element leads to a message box, which is closed with OK so that
            // the process can end.
            Run(server.Url + "version.xml", () => box = ClickWhenShown("OK"));
            Assert.NotNull(box);
            Assert.Equal(new[] { "/version.xml " }, server.Requests);
        }
        Assert.False(Directory.Exists(Download));
    }

    [Fact]
    public void A_newer_version_is_downloaded_marked_and_handed_to_the_installer()
    {
        using (LoopbackServer server = Serve("1.0.0.1"))
        {
            string output = Run(server.Url + "version.xml");
            Assert.Equal(package, File.ReadAllBytes(Path.Combine(Download, "SmSetup.msi")));
            // The marker records a finished download and the version it belongs to.
            Assert.Contains("<status>T</status>" + Environment.NewLine + "<version>1.0.0.1</version>", File.ReadAllText(Path.Combine(Download, "CheckDownLoad.xml")));
            Assert.False(File.Exists(Partial));
            Assert.Contains(Installed, output);
        }
    }

    [Fact]
    public void A_partial_download_is_resumed_from_its_length()
    {
        Directory.CreateDirectory(Download);
        // A third of the package stands in the folder as an earlier, interrupted download.
        File.WriteAllBytes(Partial, package.Take(100000).ToArray());
        using (LoopbackServer server = Serve("1.0.0.1"))
        {
            Assert.Contains(Installed, Run(server.Url + "version.xml"));
            // The package is asked for at the given address plus 1/SmSetup.msi, with a Range
            // starting at the partial file's length.
            Assert.Contains("/download/1/SmSetup.msi bytes=100000-", server.Requests);
            Assert.Equal(package, File.ReadAllBytes(Path.Combine(Download, "SmSetup.msi")));
        }
    }

    [Fact]
    public void An_already_downloaded_package_is_installed_without_a_download_unless_it_is_older()
    {
        string marker = Path.Combine(Download, "CheckDownLoad.xml");
        Directory.CreateDirectory(Download);
        File.WriteAllBytes(Path.Combine(Download, "SmSetup.msi"), package);
        // This marker matches the offered version, so the client installs the file already there
        // and then deletes the marker.
        File.WriteAllText(marker, "<CheckDownLoad>\n<status>T</status>\n<version>1.0.0.1</version>\n</CheckDownLoad>\n");
        using (LoopbackServer server = Serve("1.0.0.1"))
        {
            Assert.Contains(Installed, Run(server.Url + "version.xml"));
            Assert.Equal(new[] { "/version.xml " }, server.Requests);
            Assert.False(File.Exists(marker));
        }
        // The marker of an earlier update, with its version or without one, and a newer version offered.
        foreach (string earlier in new[] { "<version>1.0.0.1</version>\n", "" })
            using (LoopbackServer server = Serve("1.0.0.2"))
            {
                // Ten bytes rather than the package: had the client installed this file without
                // downloading, the size in Installed would not match.
                File.WriteAllBytes(Path.Combine(Download, "SmSetup.msi"), new byte[10]);
                File.WriteAllText(marker, "<CheckDownLoad>\n<status>T</status>\n" + earlier + "</CheckDownLoad>\n");
                Assert.Contains(Installed, Run(server.Url + "version.xml"));
                // A request with no Range means the download starts from the beginning.
                Assert.Contains("/download/1/SmSetup.msi ", server.Requests);
            }
    }

    [Fact]
    public void Minimise_hides_the_window_and_cancel_exits_leaving_the_partial_file_of_that_version()
    {
        // Slows the transfer to about 3 s so the buttons can be clicked while it runs.
        pause = 100;
        using (LoopbackServer server = Serve("1.0.0.1"))
        {
            bool hidden = false;
            string output = Run(server.Url + "version.xml", () =>
            {
                Click("最小化到任务栏");
                Thread.Sleep(500);
                // After minimising, no visible window bears the update window's title.
                hidden = Window("客户端更新") == null;
            });
            Assert.True(hidden);
            Assert.Contains(Installed, output);

            // Removes the finished download so that the second run starts from nothing and can be
            // cancelled partway.
            Directory.Delete(Download, true);
            output = Run(server.Url + "version.xml", () => Click("取消"));
            byte[] partial = File.ReadAllBytes(Partial);
            // The partial file holds a true prefix of the package: some of its bytes, but not all.
            Assert.InRange(partial.Length, 1, package.Length - 1);
            Assert.Equal(package.Take(partial.Length), partial);
            Assert.False(File.Exists(Path.Combine(Download, "SmSetup.msi")));
            Assert.DoesNotContain("installing", output);
        }
        // A newer version, with another package, is downloaded whole, not continued from that file.
        pause = 0;
        // A new seed changes the package, so continuing from the old partial file would give the
        // wrong bytes.
        new Random(8).NextBytes(package);
        using (LoopbackServer server = Serve("1.0.0.2"))
        {
            Assert.Contains(Installed, Run(server.Url + "version.xml"));
            Assert.Equal(package, File.ReadAllBytes(Path.Combine(Download, "SmSetup.msi")));
        }
    }

    [Fact]
    public void A_failed_download_shows_the_error_and_ends()
    {
        // The package's address is a port that is taken but not listened on.
        var taken = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        // The port is bound but never listened on, so it stays reserved while connections to it
        // fail.
        taken.Bind(new IPEndPoint(IPAddress.Loopback, 0));
        using (taken)
        using (LoopbackServer server = Serve("1.0.0.1", "http://" + taken.LocalEndPoint + "/"))
        {
            string box = null;
            // The error box must be closed with OK before the client can end.
            string output = Run(server.Url + "version.xml", () => box = ClickWhenShown("OK"));
            Assert.NotNull(box);
            Assert.DoesNotContain("installing", output);
        }
    }
}
