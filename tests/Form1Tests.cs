using System.IO;
using System.Windows.Forms;
using Xunit;

namespace updater.Tests
{
    // Drives Form1 as Program.Main joins it: shown, its buttons clicked.
    public class Form1Tests
    {
        Form1 form = new Form1();

        [Fact]
        public void StartShowsPromptAndDeletesLeftNewUpdater()
        {
            File.WriteAllText("NewUpdater", "");
            form.Show();

            Assert.Equal("لطفاً برای بررسی بروزرسانی روی دکمه بررسی کلیک نمایید.", form.Controls["txtLog"].Text);
            Assert.False(File.Exists("NewUpdater"));
            form.Close();
        }

        [Fact]
        public void ExitClosesTheForm()
        {
            form.Show();
            ((Button)form.Controls["btnExit"]).PerformClick();

            Assert.True(form.IsDisposed);
        }
    }
}
