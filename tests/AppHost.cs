using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using LORDETRA;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LORDETRA.Tests
{
    /// <summary>
    /// Runs the program as a user starts it: LORDETRA.exe's Main in an application domain of its
    /// own (so that it is the entry assembly, whose resources the program reads), on an STA
    /// thread. Tests run code on its UI thread with Call.
    /// </summary>
    public sealed class AppHost : IDisposable
    {
        public readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;
        private readonly AppDomain domain;

        public AppHost()
        {
            var setup = new AppDomainSetup { ApplicationBase = Dir, ConfigurationFile = Path.Combine(Dir, "LORDETRA.exe.config") };
            domain = AppDomain.CreateDomain("LORDETRA", null, setup);
            var thread = new Thread(() => domain.ExecuteAssembly(Path.Combine(Dir, "LORDETRA.exe")));
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            for (int i = 0; i < 600; i++)
            {
                domain.DoCallBack(CheckReady);
                if ((bool)domain.GetData("ready"))
                    return;
                Thread.Sleep(100);
            }
            throw new TimeoutException("The main window did not open");
        }

        private static void CheckReady()
        {
            var f = modMain.FMain;
            AppDomain.CurrentDomain.SetData("ready", f != null && f.IsHandleCreated && f.Visible);
        }

        /// <summary>
        /// Runs f on the program's UI thread and returns its result. f must capture nothing, since
        /// it crosses into the program's domain; pass values with Set.
        /// </summary>
        public T Call<T>(Func<T> f)
        {
            domain.SetData("f", f);
            domain.DoCallBack(Invoke);
            string error = (string)domain.GetData("error");
            if (error != null)
                throw new Exception(error);
            return (T)domain.GetData("result");
        }

        /// <summary>
        /// Starts f on the UI thread without waiting, for a call that opens a modal dialog.
        /// </summary>
        public void Post(Action f)
        {
            domain.SetData("f", f);
            domain.DoCallBack(BeginInvoke);
        }

        public void Set(string name, object value)
        {
            domain.SetData(name, value);
        }

        public static object Get(string name)
        {
            return AppDomain.CurrentDomain.GetData(name);
        }

        private static void Invoke()
        {
            var d = AppDomain.CurrentDomain;
            var f = (Delegate)d.GetData("f");
            object result = null;
            string error = null;
            modMain.FMain.Invoke((Action)(() =>
            {
                try { result = f.DynamicInvoke(); }
                catch (Exception ex) { error = (ex.InnerException ?? ex).ToString(); }
            }));
            d.SetData("result", result);
            d.SetData("error", error);
        }

        private static void BeginInvoke()
        {
            modMain.FMain.BeginInvoke((Action)AppDomain.CurrentDomain.GetData("f"));
        }

        /// <summary>
        /// Waits for a dialog (a form other than the main window) to open, returns its caption
        /// and text, and closes it.
        /// </summary>
        public string CloseDialog()
        {
            for (int i = 0; i < 300; i++)
            {
                string text = Call(() =>
                {
                    foreach (Form f in Application.OpenForms)
                    {
                        if (f != modMain.FMain && f.Visible)
                        {
                            string s = f.Text;
                            foreach (Control c in f.Controls)
                                s += "\n" + c.Text;
                            f.Close();
                            return s;
                        }
                    }
                    return null;
                });
                if (text != null)
                    return text;
                Thread.Sleep(100);
            }
            throw new TimeoutException("No dialog opened");
        }

        public void Dispose()
        {
            try { Call(() => { modMain.FMain.Close(); return true; }); } catch { }
            try { AppDomain.Unload(domain); } catch { }
        }
    }

    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<AppHost>
    {
    }
}
