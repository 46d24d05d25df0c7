using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace LORDETRA.Tests
{
    [Collection("App")]
    public class DebugAndDownloadTests
    {
        private readonly AppHost app;

        public DebugAndDownloadTests(AppHost app)
        {
            this.app = app;
        }

        [Fact]
        public void HelpAboutShowsTitleAndVersion()
        {
            app.Post(() => modMain.FMain.mnuHelpAbout.PerformClick());
            string text = app.CloseDialog();
            Assert.StartsWith("About LORDETRA\n\nLORDETRA\nVersion 1.0.", text);
        }

        [Fact]
        public void DebugToolsShowConsoleOutputAndExecutedCommands()
        {
            // The program runs with DebugMode False, so the tools are set up as Init(true) and Load would.
            string before = app.Call(() =>
            {
                var f = modMain.FMain;
                bool hidden = !f.mnuDebug.Available;
                AppDomain.CurrentDomain.SetData("out", Console.Out);
                typeof(frm_Display).GetField("mfDebugMode", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(f, true);
                typeof(frm_Display).GetMethod("SetupDebugTools", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f, null);
                Console.WriteLine("hello");
                return hidden + "|" + f.txtConsole.Visible + "|" + f.txtConsole.Text;
            });
            Assert.Equal("True|True|hello\r\n", before.Replace(Environment.NewLine, "\r\n"));

            app.Post(() => modMain.FMain.mnuDebug.DropDownItems[0].PerformClick());
            app.Call(() =>
            {
                var box = Application.OpenForms.OfType<InputBox>().Single();
                box.Controls.OfType<TextBox>().Single().Text = "zoom";
                ((Button)box.AcceptButton).PerformClick();
                return true;
            });
            app.Post(() => modMain.FMain.mnuDebug.DropDownItems[0].PerformClick());
            Assert.StartsWith("Execute Command\nPlease enter command to execute:", app.CloseDialog());

            string after = app.Call(() =>
            {
                var f = modMain.FMain;
                string text = f.txtConsole.Text;
                typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f.txtConsole, new object[] { EventArgs.Empty });
                text += "|" + f.txtConsole.Text;
                typeof(frm_Display).GetField("mfDebugMode", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(f, false);
                Console.SetOut((TextWriter)AppHost.Get("out"));
                f.txtConsole.Visible = false;
                f.contentSplit.Panel2Collapsed = true;
                f.mnuDebug.DropDownItems.Clear();
                return text;
            });
            Assert.Equal("hello\nExecuted command... zoom\nERROR: Unknown command\n|", after.Replace("\r", ""));
        }
    }
}
