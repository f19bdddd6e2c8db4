/*
 * Runs AutoUpdaterLogic against a real HTTP server. The fixture builds a temp folder with three
 * cases ("same", "tooold", "newer") and starts python3's http.server on a free loopback port. It
 * then waits until the port accepts connections. Each test points the static
 * CommonHelper.UpdatePath at one case folder and checks the result: no setup path, the
 * minimum-version exception, or a download-and-unpack of the "newer" zip.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using BelleVex.BusinessLayer.BusinessLogic;
using DalsaZo;
using DalsaZo.ApplicationFacade;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace PelveRel.Tests
{
    /// <summary>
    /// The update server: a folder made here (one sub-folder per case, each with info_.xml,
    /// changes.txt and the setup zip) served by python3's http.server on 127.0.0.1.
    /// </summary>
    public sealed class UpdateServerFixture : IDisposable
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "BelleVexTests." + Guid.NewGuid().ToString("N"));
        public readonly string BaseUrl;
        /// <summary>
        /// Three parts (Major.Minor.Build), the same form written into the "same" case.
        /// </summary>
        public readonly string Current = typeof(AutoUpdaterLogic).Assembly.GetName().Version.ToString(3);
        public readonly byte[] SetupBytes = new byte[30000];
        private readonly Process server;

        public UpdateServerFixture()
        {
            Directory.CreateDirectory(CommonHelper.DesktopPath); // the log goes to the desktop
            // Port 0 lets the OS pick a free port; the listener is stopped at once so python can
            // bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // Set before any WriteCase call, because each info file embeds absolute links built
            // from BaseUrl.
            BaseUrl = "http://127.0.0.1:" + port + "/";
            var v = typeof(AutoUpdaterLogic).Assembly.GetName().Version;
            // Two-part version one minor step up, e.g. 1.4.2 becomes "1.5".
            var newer = new Version(v.Major, v.Minor + 1).ToString();
            // Fixed seed, so the payload is the same on every run; the download test compares it
            // byte for byte.
            new Random(8).NextBytes(SetupBytes);
            WriteCase("same", Current, Current);
            // MinClientVersion above the running version, which makes GetInfoAboutAutoUpdate
            // throw.
            WriteCase("tooold", newer, newer);
            WriteCase("newer", newer, Current);
            // Only the "newer" case gets the archive; its folder already exists from WriteCase.
            using (var zip = new ZipOutputStream(File.Create(Path.Combine(Root, "newer", "PelveRelSetup.zip"))))
            {
                zip.PutNextEntry(new ZipEntry("setup.exe"));
                zip.Write(SetupBytes, 0, SetupBytes.Length);
            }

            server = Process.Start(new ProcessStartInfo("python3", "-m http.server " + port + " --bind 127.0.0.1 --directory " + Root)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
            // Both redirected streams are drained and discarded so full pipes cannot stall the
            // server.
            server.OutputDataReceived += (s, e) => { };
            server.ErrorDataReceived += (s, e) => { };
            server.BeginOutputReadLine();
            server.BeginErrorReadLine();
            // Up to 101 connection attempts 100 ms apart (about 10 s); the last failure is
            // rethrown.
            for (var i = 0; ; i++)
            {
                try { using (new TcpClient("127.0.0.1", port)) break; }
                catch (SocketException) { if (i == 100) throw; Thread.Sleep(100); }
            }
        }

        private void WriteCase(string name, string clientVersion, string minClientVersion)
        {
            var dir = Directory.CreateDirectory(Path.Combine(Root, name)).FullName;
            var link = BaseUrl + name + "/PelveRelSetup.zip";
            File.WriteAllText(Path.Combine(dir, AutoUpdaterLogic.InfoFileName),
                "<Info><ClientVersion>" + clientVersion + "</ClientVersion><MinClientVersion>" + minClientVersion +
                "</MinClientVersion><x86Link>" + link + "</x86Link><x64Link>" + link + "</x64Link></Info>");
            File.WriteAllText(Path.Combine(dir, "changes.txt"), "Version " + clientVersion);
        }

        public void Dispose()
        {
            // The server is stopped before Root is deleted.
            if (!server.HasExited) server.Kill();
            server.Dispose();
            Directory.Delete(Root, true);
        }
    }

    public class BelleVexTests : IClassFixture<UpdateServerFixture>
    {
        private readonly UpdateServerFixture host;

        public BelleVexTests(UpdateServerFixture host)
        {
            this.host = host;
        }

        [Fact]
        public void SameVersionOnServer_NoUpdate()
        {
            // UpdatePath is static, so each test sets it before constructing the updater.
            CommonHelper.UpdatePath = host.BaseUrl + "same/";
            var updater = new AutoUpdaterLogic(null);

            Assert.True(updater.GetInfoAboutAutoUpdate());
            // Returns true with no setup path when the server version equals the running one.
            Assert.True(string.IsNullOrEmpty(updater.SetupPath));
        }

        [Fact]
        public void ProgramOlderThanMinClientVersion_Throws()
        {
            CommonHelper.UpdatePath = host.BaseUrl + "tooold/";
            var updater = new AutoUpdaterLogic(null);

            var ex = Assert.Throws<Exception>(() => updater.GetInfoAboutAutoUpdate());
            Assert.StartsWith("Это обновление можно установить только на версию ", ex.Message);
            Assert.Contains("приложение продолжит работу", ex.Message);
        }

        [Fact]
        public void NewerVersion_DownloadSetupFiles_DownloadsAndUnpacksTheArchive()
        {
            // Cleared first so a setup.exe left by an earlier run cannot satisfy the asserts.
            var setupDir = Path.GetTempPath() + "PelveRelSetup";
            if (Directory.Exists(setupDir)) Directory.Delete(setupDir, true);
            CommonHelper.UpdatePath = host.BaseUrl + "newer/";
            var updater = new AutoUpdaterLogic(null);
            // GetInfoAboutAutoUpdate takes this link from info_.xml right before it opens
            // AutoUpdateWindow, which is WPF and can't open under Mono: the link is set as it does,
            // then the calls the window's AutoUpdateModel makes follow.
            typeof(AutoUpdaterLogic).GetField("setupFile", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(updater, host.BaseUrl + "newer/PelveRelSetup.zip");
            InitializerEventArgs result = null;
            var done = new ManualResetEventSlim();
            // Completed may fire on another thread; the event lets the test wait for it.
            updater.Completed += (s, a) => { result = a; done.Set(); };

            // The reported size must equal the served zip's length.
            Assert.Equal(new FileInfo(Path.Combine(host.Root, "newer", "PelveRelSetup.zip")).Length, updater.GetSetupFileSize());
            updater.DownloadSetupFiles();
            Assert.True(done.Wait(TimeSpan.FromSeconds(60)));
            updater.End();

            Assert.True(result.Successful);
            Assert.Equal(Path.Combine(setupDir, "setup.exe"), updater.SetupPath);
            Assert.Equal(host.SetupBytes, File.ReadAllBytes(updater.SetupPath));
            // After unpacking, the downloaded archive is removed and only setup.exe remains.
            Assert.False(File.Exists(Path.Combine(setupDir, "PelveRelSetup.zip")));
        }
    }
}
