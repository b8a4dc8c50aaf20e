/*
 * Checks a server for newer builds of the main program and of this updater, then downloads,
 * verifies and launches the update. The check button downloads a version file from the configured
 * UpdateUrl into VerInfo.txt. Its lines hold, in order, the server program version, the SHA-1 of
 * the release file, the server updater version and the SHA-1 of the updater. A newer,
 * hash-verified updater replaces updater.exe and the application restarts; otherwise a newer
 * program version enables the download button. The download runs asynchronously through the shared
 * WebClient, and its completion handler compares the file hash with the stored second line before
 * closing the running program and starting the downloaded file.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Security.Cryptography;
using System.Diagnostics;
using System.Windows.Forms;
using System.Net;
using System.Configuration;

namespace updater
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Lines of VerInfo.txt from the last check. Index 0 and 2 are always read, index 3 only
        /// when the updater is outdated, and index 1 when checking the release file. It is filled
        /// before the download button can first be enabled, because that button starts disabled and
        /// the check enables it only after assigning this field.
        /// </summary>
        private string[] txtContent;

        public Form1()
        {
            InitializeComponent();
        }

        //======= Private WebClient Attributes =======
        WebClient wc = new WebClient();

        //======= Private Methods =======
        private void btnExit_Click(object sender, EventArgs e)
        {
            // The form has no control box, so this button is its own way to close.
            Application.Exit();
        }

        private void btnGetUpdate_Click(object sender, EventArgs e)
        {
            btnGetUpdate.Enabled = false;   // Disable get updated button
            // Progress from ProgressPercentage reaches at most 100 while the bar's Maximum is 110,
            // so the last 10 steps fill only when the hash check passes.
            pbUpdate.Value = 0;             // Set progressbar to zero
            pbUpdate.Visible = true;


            // wc keeps the handlers of the clicks before: add them once.
            wc.DownloadProgressChanged -= wc_DownloadProgressChanged;
            wc.DownloadFileCompleted -= Wc_DownloadFileCompleted;
            wc.DownloadProgressChanged += wc_DownloadProgressChanged;
            wc.DownloadFileCompleted += Wc_DownloadFileCompleted;

            // Needed for work in https protocol.
            ServicePointManager.Expect100Continue = true;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            // The call returns at once. Progress and completion arrive through the handlers above
            // on the UI thread, because the call is made from a click handler. The relative target
            // name resolves against the working directory, the same path the completion handler
            // hashes.
            wc.DownloadFileAsync(new Uri(ConfigurationManager.AppSettings["UpdateUrl"] + "Release.exe"), "Amouzesh_Update.exe");
        }

        //@ File download completed.
        private void Wc_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // A failed or cancelled download re-enables the button so the user can retry.
            if (e.Error != null || e.Cancelled)
            {
                btnGetUpdate.Enabled = true;
                txtLog.AppendText("\r\nدانلود فایل با مشکل مواجه شد.\r\nلطفاً مجدداً تلاش نمایید.");
                return;
            }
            txtLog.AppendText("\r\n\r\nآپدیت دانلود شد.\r\n در حال بررسی صحت فایل .... \r\nلطفاً تا اتمام عملیات منتظر بمانید.");
            // This is an exact, case-sensitive string match, so the second line must be the 40
            // uppercase hex digits that Get_File_Hash produces, with no separators.
            if (txtContent[1] == Get_File_Hash("Amouzesh_Update.exe"))
            {
                pbUpdate.Value = pbUpdate.Maximum;
                txtLog.AppendText("\r\nصحت فایل تایید شد.\r\n انجام بروز رسانی ...");
                UpdateApp();
            }
            else
            {
                txtLog.AppendText("\r\nفایل دانلود شده نامعتبر است.\r\nمجددا تلاش نمایید..\r\n");
            }
        }

        //@ Kill App before update.
        private void UpdateApp()
        {
            // Each matching process is asked to close through its main window and then awaited
            // with no timeout, which blocks the UI thread until it exits. The downloaded file
            // starts only after the loop has waited on every process found.
            Process[] AppProcess = Process.GetProcessesByName("Amouzesh");
            foreach (Process item in AppProcess)
            {
                item.CloseMainWindow();
                item.WaitForExit();
            }
            Process.Start("Amouzesh_Update.exe");
        }

        //@ return downloaded file hash.
        private string Get_File_Hash(string fileName)
        {
            using (FileStream fs = File.OpenRead(fileName))
            {
                // BitConverter.ToString writes each byte as two uppercase hex digits joined by
                // dashes. For example, bytes 0x0A and 0xFF give "0A-FF", which becomes "0AFF" once
                // the dashes are removed, so a SHA-1 hash yields 40 characters.
                string dwnSha1 = BitConverter.ToString(new SHA1CryptoServiceProvider().ComputeHash(fs));
                dwnSha1 = dwnSha1.Replace("-", "");
                // Every call also writes the hash to the log as a side effect.
                txtLog.AppendText("\r\n\r\nهش فایل :\r\n" + dwnSha1 + "\r\n");

                return dwnSha1;
            }
        }

        //@ Updated file downloaded progress changed.
        void wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // While the client is busy, the percentage goes to the bar. A progress event with no
            // active download resets the controls, cancels the operation and logs a failure.
            if (wc.IsBusy)
                pbUpdate.Value = e.ProgressPercentage;
            else
            {
                btnGetUpdate.Enabled = true;
                pbUpdate.Visible = false;
                wc.CancelAsync();
                txtLog.AppendText("\r\nدانلود فایل با مشکل مواجه شد.\r\nلطفاً مجدداً تلاش نمایید.");
            }
        }

        //@ Form Starting.
        private void Form1_Load(object sender, EventArgs e)
        {
            txtLog.Text = "لطفاً برای بررسی بروزرسانی روی دکمه بررسی کلیک نمایید.";

            // Removes the copy left behind by a self-update, because that path restarts the
            // application without deleting NewUpdater.
            if (File.Exists("NewUpdater")) File.Delete("NewUpdater");
            btnCheckForUpdate.Focus();
        }

        private void btnCheckForUpdate_Click(object sender, EventArgs e)
        {
            // Clear logs
            txtLog.Text = "";
            pbUpdate.Value = 0;

            // Local variables
            string localVersion = "";
            string serverVersion = "";      // Amouzesh version
            string serverUpdaterVersion = "";   //  Update App Version
            string localUpdaterVersion = "";   // Build Updater version

            txtLog.Text += "دریافت اطلاعات از اینترنت\r\n";

            // Create webclient
            WebClient wUpdate = new WebClient();

            // Needed for work in https protocol.
            ServicePointManager.Expect100Continue = true;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            try
            {
                // On a WebException any partial file is deleted, and the existence and size check
                // below then stops the check.
                wUpdate.DownloadFile(ConfigurationManager.AppSettings["UpdateUrl"] + "AmUp", "VerInfo.txt");
            }
            catch (WebException) { File.Delete("VerInfo.txt"); }
            wUpdate.Dispose();

            FileInfo fiVerTxt = new FileInfo("VerInfo.txt");

            if (!fiVerTxt.Exists || fiVerTxt.Length <= 0)
            {
                txtLog.AppendText("\r\nاطلاعات دریافتی معتبر نیست.\r\nلطفاً مجددا تلاش نمایید.");
                return;
            }

            txtLog.AppendText("بررسی اطلاعات دریافتی و تطبیق با نسخه جاری ...\r\n");

            // Read and split lines into array.
            txtContent = File.ReadAllLines("VerInfo.txt");

            // Get Amouzesh Build Version
            serverVersion = txtContent[0];
            // Get Update Build version
            serverUpdaterVersion = txtContent[2];

            // get app version from main app
            FileVersionInfo fvi = FileVersionInfo.GetVersionInfo("Amouzesh.exe");

            localVersion = fvi.FileVersion;

            // Get Updater version
            FileVersionInfo updaterVersion = FileVersionInfo.GetVersionInfo("updater.exe");

            localUpdaterVersion = updaterVersion.FileVersion;


            txtLog.Text += "نسخه نرم‌افزار فعلی : " + localVersion + "\r\n";
            txtLog.Text += "نسخه نرم‌افزار سرور : " + serverVersion + "\r\n";

            // String converted to Build version.
            Version iLocalVersion = new Version(localVersion);
            // Version compares its parts numerically, so 1.2.9 against 1.2.10 gives CompareTo < 0
            // because 9 < 10, whereas a string compare would order them the other way. Each string
            // must parse as two to four numeric parts or the constructor throws.
            Version iServerVersion = new Version(serverVersion);
            Version iServerUpdaterVersion = new Version(serverUpdaterVersion);
            Version iLocalUpdaterVersion = new Version(localUpdaterVersion);

            // The updater is refreshed before the program version is examined. A successful
            // self-update restarts and skips the program check, which runs on the next click.
            if (iLocalUpdaterVersion.CompareTo(iServerUpdaterVersion) < 0)
            {
                // Separate updater.

                WebClient wUpdater = new WebClient();

                // Needed for work in https protocol.
                ServicePointManager.Expect100Continue = true;
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                txtLog.AppendText("\r\nبرای نرم افزار آپدیت نسخه جدیدی منتشر شده است. این نسخه دانلود و جایگزین خواهد شد.\r\n");
                try
                {
                    // The new updater is saved under a separate name first, so updater.exe is
                    // replaced only after the fourth line's hash matches.
                    wUpdater.DownloadFile(ConfigurationManager.AppSettings["UpdateUrl"] + "updater.exe", "NewUpdater");
                }
                catch (WebException) { File.Delete("NewUpdater"); }
                wUpdater.Dispose();

                if (File.Exists("NewUpdater") && txtContent[3] == Get_File_Hash("NewUpdater"))
                {
                    MessageBox.Show("نسخه  جدیدتری از نرم افزار بروزرسانی منتشر شده است.\nاین نرم افزار  بروزرسانی شده و مجدد اجرا می گردد.\nلطفاً پس از اجرای مجدد برای بروزرسانی نرم افزار آموزش بررسی نمایید.", "بروزرسانی نرم افزار آپدیت کننده", MessageBoxButtons.OK);

                    // File.Move throws if the destination exists, so an older backup is removed
                    // first. Moving updater.exe away frees its name for File.Copy, which does not
                    // overwrite.
                    if (File.Exists("Updater.old")) File.Delete("Updater.old");
                    File.Move("updater.exe", "Updater.old");
                    File.Copy("NewUpdater", "updater.exe");

                    Hide();
                    // Restart launches this executable path again, which now holds the new copy;
                    // Hide keeps the old window out of view meanwhile.
                    Application.Restart();
                    return;
                }
                else
                {
                    // A failed download or a hash mismatch discards the file and falls through to
                    // the program check with the current updater.
                    File.Delete("NewUpdater");
                }
            }   // End of update Updater.

            if (iLocalVersion.CompareTo(iServerVersion) < 0)
            {
                // Build version latest.
                txtLog.AppendText("\r\nنسخه جدیدتری از نرم‌افزار منتشر شده است.\r\n می‌توانید آنرا نصب نمایید ...\r\n");
                btnGetUpdate.Enabled = true;

                // Check for Amouzesh_Update.exe
                if (File.Exists("Amouzesh_Update.exe"))
                {
                    txtLog.AppendText("\r\nیک نسخه از فایل آپدیت روی سیستم شما موجود می باشد\r\nبررسی صحت فایل موجود ...");
                    // An earlier download in the working directory is reused when its hash matches
                    // the second line, which skips the download and goes straight to UpdateApp.
                    if (txtContent[1] == Get_File_Hash("Amouzesh_Update.exe"))
                    {
                        txtLog.AppendText("\r\nفایل آپدیت دانلود شده معتبر است.\r\nلطفاً تا پایان بروزرسانی منتظر بمانید.");
                        btnGetUpdate.Enabled = false;
                        UpdateApp();
                    }
                    else
                    {
                        txtLog.AppendText("\r\nفایل دانلود شده معتبر نیست.\r\nلطفاً جهت دانلود از اینترنت اقدام نمایید.");

                        // Delete previus updated file.
                        GC.Collect();
                        // Runs the finalizers of unreachable objects before the delete, so any
                        // such object still holding the file open is finalized first.
                        GC.WaitForPendingFinalizers();
                        File.Delete(Application.StartupPath + "\\Amouzesh_Update.exe");

                        btnGetUpdate.Enabled = true;
                    }
                }
                else
                {
                    txtLog.AppendText("\r\nلطفاً جهت دانلود از اینترنت اقدام نمایید.");
                    btnGetUpdate.Enabled = true;
                }  // End of update software.
            }
            else
                txtLog.AppendText("نسخه در حال استفاده به روز می باشد.\r\nنیازی به آپدیت نرم افزار وجود ندارد.");
        }

        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {

        }
    }
}
