/*
 * Drives the running program through the shared AppHost: the About box's text, the debug tools
 * switched on by reflection, and frmProgress downloading from a local HTTP server. Modal windows
 * are opened with Post and then read or answered by polling from the test thread, because Call
 * waits for its function to return. The debug test puts back every setting it changed.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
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
            // Post, not Call: the About box is modal, so Call would not return until the box
            // closed. CloseDialog joins the box's caption and control texts with newlines.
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
                // The writer is saved in the program's domain so that the last Call can put it
                // back after SetupDebugTools has sent Console output into txtConsole.
                AppDomain.CurrentDomain.SetData("out", Console.Out);
                typeof(frm_Display).GetField("mfDebugMode", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(f, true);
                typeof(frm_Display).GetMethod("SetupDebugTools", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f, null);
                Console.WriteLine("hello");
                return hidden + "|" + f.txtConsole.Visible + "|" + f.txtConsole.Text;
            });
            // Replace lets the check hold for either newline: a bare \n becomes \r\n, and \r\n
            // stays as it is.
            Assert.Equal("True|True|hello\r\n", before.Replace(Environment.NewLine, "\r\n"));

            app.Post(() => modMain.FMain.mnuDebug.DropDownItems[0].PerformClick());
            // The box takes the click only once it is shown.
            while (!app.Call(() =>
            {
                // Polls until the input box opened by the posted click is visible, then types the
                // command and presses the box's accept button.
                var box = Application.OpenForms.OfType<InputBox>().SingleOrDefault(b => b.Visible);
                if (box == null)
                    return false;
                box.Controls.OfType<TextBox>().Single().Text = "zoom";
                ((Button)box.AcceptButton).PerformClick();
                return true;
            }))
                Thread.Sleep(100);
            // The box is opened again and closed without input; the expected console text shows
            // that this adds no executed command.
            app.Post(() => modMain.FMain.mnuDebug.DropDownItems[0].PerformClick());
            Assert.StartsWith("Execute Command\nPlease enter command to execute:", app.CloseDialog());

            string after = app.Call(() =>
            {
                var f = modMain.FMain;
                string text = f.txtConsole.Text;
                // Calls the protected OnDoubleClick by reflection. The empty text after the bar in
                // the expected result shows that a double click clears the console.
                typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f.txtConsole, new object[] { EventArgs.Empty });
                text += "|" + f.txtConsole.Text;
                // Puts back what the first Call changed, so later tests on the shared program see
                // debug mode off and Console output no longer sent to the box.
                typeof(frm_Display).GetField("mfDebugMode", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(f, false);
                Console.SetOut((TextWriter)AppHost.Get("out"));
                f.txtConsole.Visible = false;
                f.contentSplit.Panel2Collapsed = true;
                f.mnuDebug.DropDownItems.Clear();
                return text;
            });
            Assert.Equal("hello\nExecuted command... zoom\nERROR: Unknown command\n|", after.Replace("\r", ""));
        }

        [Fact]
        public void ProgressDownloadsAnExistingCodeAndFailsOnAMissingOne()
        {
            // Binding to port 0 gets a free port from the system. The listener is stopped at once
            // so that HttpListener can take that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            byte[] package = { 80, 75, 5, 6, 1, 2, 3 };
            var server = new HttpListener();
            server.Prefixes.Add("http://127.0.0.1:" + port + "/");
            server.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var c = server.GetContext();
                        // Only this path gets the package bytes; any other answers 404, which the
                        // last assert expects to end with Success False.
                        if (c.Request.Url.AbsolutePath == "/ABC123.dzs")
                            c.Response.OutputStream.Write(package, 0, package.Length);
                        else
                            c.Response.StatusCode = 404;
                        c.Response.Close();
                    }
                }
                catch (Exception) { } // Close ends the wait
            }) { IsBackground = true }.Start();
            try
            {
                // ToArray runs the two downloads one after the other. Each URL goes through Set
                // because the function passed to Call must capture nothing.
                string[] results = new[] { "ABC123", "NOPE" }.Select(code =>
                {
                    app.Set("url", "http://127.0.0.1:" + port + "/" + code + ".dzs");
                    return app.Call(() =>
                    {
                        using (var f = new frmProgress((string)AppHost.Get("url")))
                        {
                            f.ShowDialog();
                            return f.Success + "|" + f.tempFileName;
                        }
                    });
                }).ToArray();
                string[] found = results[0].Split('|');
                Assert.Equal("True", found[0]);
                Assert.EndsWith("ABC123.dzs", found[1]);
                Assert.Equal(package, File.ReadAllBytes(found[1]));
                Assert.StartsWith("False|", results[1]);
            }
            finally
            {
                // Closing the listener makes the waiting GetContext throw, which ends the server
                // thread.
                server.Close();
            }
        }
    }
}
