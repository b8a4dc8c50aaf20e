/*
 * Runs Form1 through its start, check and download steps against a local HTTP server and checks
 * the results. The constructor builds a fresh run folder (Work) and a server folder, then starts
 * python3's http.server and waits until it accepts connections. Each Fact writes AmUp, shows the
 * form, clicks buttons by control name, and reads txtLog, the file version of Work's Amouzesh.exe,
 * or which files exist. WaitFor pumps messages so that work the form finishes later can complete
 * on the test thread. Dispose disposes the form, kills the server and restores the current
 * directory.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace updater.Tests
{
    // Drives Form1 as Program.Main joins it (shown, its buttons clicked) in a work folder laid out as
    // the run folder, against python3's http.server on 127.0.0.1 serving a folder laid out as the
    // update server at the address that the setting UpdateUrl (App.config) names.
    public class Form1Tests : IDisposable
    {
        static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        static readonly string Work = Path.Combine(Bin, "work");
        static readonly string Server = Path.Combine(Bin, "server");
        static readonly Uri UpdateUrl = new Uri(ConfigurationManager.AppSettings["UpdateUrl"]);
        /// <summary>
        /// Mirrors UpdateUrl's path under Server: a path of "/a/b/" gives Server\a\b, so a file
        /// placed here is served at that URL.
        /// </summary>
        static readonly string Folder = Path.Combine(Server, UpdateUrl.AbsolutePath.Trim('/'));

        /// <summary>
        /// xUnit constructs this class for each Fact, so every test gets its own form and its own
        /// server process.
        /// </summary>
        Form1 form = new Form1();
        Process server;

        public Form1Tests()
        {
            // Deleting Work first clears files an earlier test left there, such as NewUpdater or
            // Amouzesh_Update.exe.
            if (Directory.Exists(Work)) Directory.Delete(Work, true);
            Directory.CreateDirectory(Work);
            Directory.CreateDirectory(Folder);
            File.Copy(Path.Combine(Bin, "updater.exe"), Path.Combine(Work, "updater.exe"));
            File.Copy(Path.Combine(Bin, "Amouzesh.exe"), Path.Combine(Work, "Amouzesh.exe"));     // 1.0.0.0
            // Overwrite is needed because Server is not deleted between tests, while Work is.
            File.Copy(Path.Combine(Bin, "updater.exe"), Path.Combine(Folder, "updater.exe"), true);
            File.Copy(Path.Combine(Bin, "release", "Amouzesh.exe"), Path.Combine(Folder, "Release.exe"), true);     // 1.1.0.0
            // Relative paths in the tests, such as "NewUpdater", resolve against Work from here
            // on.
            Directory.SetCurrentDirectory(Work);

            server = Process.Start(new ProcessStartInfo("python3", "-m http.server " + UpdateUrl.Port + " --bind 127.0.0.1 --directory \"" + Server + "\"") { UseShellExecute = false });
            // A refused TCP connect throws SocketException, which means the server is not
            // listening yet, so the loop keeps polling.
            WaitFor(() => { try { new TcpClient("127.0.0.1", UpdateUrl.Port).Close(); return true; } catch (SocketException) { return false; } });
        }

        public void Dispose()
        {
            form.Dispose();
            server.Kill();
            // Waiting for exit lets the next test's server bind the same port.
            server.WaitForExit();
            Directory.SetCurrentDirectory(Bin);
        }

        //@ Pumps the form's messages until done, 20 seconds at the most.
        static void WaitFor(Func<bool> done)
        {
            // Once the time runs out, done() is asserted once more, so a timeout fails the test
            // instead of returning quietly.
            DateTime limit = DateTime.Now.AddSeconds(20);
            while (!done() && DateTime.Now < limit)
            {
                // DoEvents lets the form's queued events and callbacks run on this thread while
                // the test waits.
                Application.DoEvents();
                Thread.Sleep(20);
            }
            Assert.True(done());
        }

        static string Sha1(string fileName)
        {
            // BitConverter gives uppercase hex with dashes. Removing the dashes turns bytes 0A 1B
            // into "0A1B".
            using (SHA1 sha1 = SHA1.Create())
                return BitConverter.ToString(sha1.ComputeHash(File.ReadAllBytes(Path.Combine(Folder, fileName)))).Replace("-", "");
        }

        static void WriteAmUp(params string[] lines)
        {
            // Each argument becomes one line, so no arguments leave an empty AmUp file.
            File.WriteAllLines(Path.Combine(Folder, "AmUp"), lines);
        }

        static string AmouzeshVersion()
        {
            return FileVersionInfo.GetVersionInfo(Path.Combine(Work, "Amouzesh.exe")).FileVersion;
        }

        /// <summary>
        /// PerformClick raises Click only when the button can be selected, which is why every test
        /// shows the form before clicking.
        /// </summary>
        void Click(string button)
        {
            ((Button)form.Controls[button]).PerformClick();
        }

        string Log { get { return form.Controls["txtLog"].Text; } }

        [Fact]
        public void StartShowsPromptAndDeletesLeftNewUpdater()
        {
            // The empty NewUpdater is written before Show, so the check proves that loading the
            // form removes it.
            File.WriteAllText("NewUpdater", "");
            form.Show();

            Assert.Equal("لطفاً برای بررسی بروزرسانی روی دکمه بررسی کلیک نمایید.", Log);
            Assert.False(File.Exists("NewUpdater"));
        }

        [Fact]
        public void ExitClosesTheForm()
        {
            form.Show();
            Click("btnExit");

            Assert.True(form.IsDisposed);
        }

        [Fact]
        public void CheckWithOlderApplicationShowsVersionsAndEnablesGet()
        {
            WriteAmUp("1.1.0.0", Sha1("Release.exe"), "1.0.0.0", Sha1("updater.exe"));
            form.Show();
            Click("btnCheckForUpdate");

            Assert.Contains("نسخه نرم‌افزار فعلی : 1.0.0.0\r\nنسخه نرم‌افزار سرور : 1.1.0.0", Log);
            Assert.True(form.Controls["btnGetUpdate"].Enabled);
        }

        [Fact]
        public void CheckWithApplicationUpToDateSaysSoAndLeavesGetDisabled()
        {
            WriteAmUp("1.0.0.0", Sha1("Release.exe"), "1.0.0.0", Sha1("updater.exe"));
            form.Show();
            Click("btnCheckForUpdate");

            Assert.Contains("نسخه در حال استفاده به روز می باشد.", Log);
            Assert.False(form.Controls["btnGetUpdate"].Enabled);
        }

        [Fact]
        public void CheckWithEmptyOrMissingAmUpSaysInformationNotValid()
        {
            WriteAmUp();
            form.Show();
            Click("btnCheckForUpdate");

            Assert.Contains("اطلاعات دریافتی معتبر نیست.", Log);

            // With AmUp gone, the server answers the request with an error rather than an empty
            // file.
            File.Delete(Path.Combine(Folder, "AmUp"));
            Click("btnCheckForUpdate");

            Assert.Contains("اطلاعات دریافتی معتبر نیست.", Log);
        }

        [Fact]
        public void CheckDeletesNewerUpdaterNotMatchingAmUpAndKeepsItself()
        {
            // AmUp gives Release.exe's hash for the updater, so the served updater.exe does not
            // match it.
            WriteAmUp("1.0.0.0", Sha1("Release.exe"), "1.0.0.1", Sha1("Release.exe"));
            form.Show();
            Click("btnCheckForUpdate");

            Assert.Contains(Sha1("updater.exe"), Log);
            Assert.False(File.Exists("NewUpdater"));
            Assert.False(File.Exists("Updater.old"));
            Assert.True(File.Exists("updater.exe"));

            // With updater.exe gone from the server, its download fails. The run folder must still
            // keep its own updater.exe.
            File.Delete(Path.Combine(Folder, "updater.exe"));
            Click("btnCheckForUpdate");

            Assert.False(File.Exists("NewUpdater"));
            Assert.True(File.Exists("updater.exe"));
        }

        [Fact]
        public void CheckStartsGoodUpdateFileAlreadyHere()
        {
            File.Copy(Path.Combine(Folder, "Release.exe"), "Amouzesh_Update.exe");
            WriteAmUp("1.1.0.0", Sha1("Release.exe"), "1.0.0.0", Sha1("updater.exe"));
            form.Show();
            Click("btnCheckForUpdate");

            Assert.Contains("فایل آپدیت دانلود شده معتبر است.", Log);
            // The installer runs as its own process and copies itself over Amouzesh.exe, so the
            // new version appears only after some delay.
            WaitFor(() => AmouzeshVersion() == "1.1.0.0");
        }

        [Fact]
        public void GetDownloadsChecksAndStartsTheInstaller()
        {
            WriteAmUp("1.1.0.0", Sha1("Release.exe"), "1.0.0.0", Sha1("updater.exe"));
            form.Show();
            Click("btnCheckForUpdate");
            Click("btnGetUpdate");

            WaitFor(() => AmouzeshVersion() == "1.1.0.0");
            ProgressBar pbUpdate = (ProgressBar)form.Controls["pbUpdate"];
            // A full progress bar shows that the download reached its end.
            Assert.Equal(pbUpdate.Maximum, pbUpdate.Value);
        }

        [Fact]
        public void GetWithFileNotMatchingAmUpSaysInvalid()
        {
            // AmUp gives updater.exe's hash for the application, so the downloaded Release.exe
            // fails the hash check.
            WriteAmUp("1.1.0.0", Sha1("updater.exe"), "1.0.0.0", Sha1("updater.exe"));
            form.Show();
            Click("btnCheckForUpdate");
            Click("btnGetUpdate");

            WaitFor(() => Log.Contains("فایل دانلود شده نامعتبر است."));
            Assert.Equal("1.0.0.0", AmouzeshVersion());

            // Tried again, the download is checked once.
            Click("btnCheckForUpdate");
            Click("btnGetUpdate");

            WaitFor(() => Log.Contains("فایل دانلود شده نامعتبر است."));
            // Equal first and last positions mean the message appears only once in the log after
            // both attempts.
            Assert.Equal(Log.IndexOf("فایل دانلود شده نامعتبر است."), Log.LastIndexOf("فایل دانلود شده نامعتبر است."));
        }

        [Fact]
        public void GetWithDownloadFailingSaysSoAndChecksNothing()
        {
            WriteAmUp("1.1.0.0", Sha1("Release.exe"), "1.0.0.0", Sha1("updater.exe"));
            // Removing Release.exe makes the server answer its request with an error.
            File.Delete(Path.Combine(Folder, "Release.exe"));
            form.Show();
            Click("btnCheckForUpdate");
            Click("btnGetUpdate");

            WaitFor(() => Log.Contains("دانلود فایل با مشکل مواجه شد."));
            Assert.DoesNotContain("آپدیت دانلود شد.", Log);
        }
    }
}
