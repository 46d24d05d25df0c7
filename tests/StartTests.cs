using System;
using System.Diagnostics;
using Xunit;

namespace LORDETRA.Tests
{
    [Collection("App")]
    public class StartTests
    {
        private readonly AppHost app;

        public StartTests(AppHost app)
        {
            this.app = app;
        }

        [Fact]
        public void MainOpensTheWindowWithTheStyleListsAndAnEmptyPlan()
        {
            string state = app.Call(() => modMain.FMain.Text + "|" + modMain.Def.MaxDoorStyleIndex + "|" + modMain.Def.HandleStyle(0)
                + "|" + modMain.Room.Walls.Count + "|" + modMain.FMain.display.Width);
            string[] s = state.Split('|');
            Assert.StartsWith("LORDETRA 1.0.", s[0]);
            Assert.Equal("2", s[1]);
            Assert.Equal("None", s[2]);
            Assert.Equal("0", s[3]);
            Assert.True(int.Parse(s[4]) > 100);
        }

        /// <summary>
        /// The start-up dialog shows only with no command line, which the test host has, so the
        /// program runs as its own process, with no design beside it; xdotool presses Exit.
        /// </summary>
        [Fact]
        public void SplashExitEndsTheProgramCleanly()
        {
            var start = new ProcessStartInfo("mono", "LORDETRA.exe") { WorkingDirectory = app.Dir, UseShellExecute = false, RedirectStandardError = true };
            using (var p = Process.Start(start))
            using (var x = Process.Start("xdotool", "search --sync --name ^LORDETRA$ key --window %1 Escape"))
            {
                bool exited = p.WaitForExit(60000);
                if (!exited)
                    p.Kill();
                x.WaitForExit(1000);
                Assert.True(exited);
                // Mono's X11 keyboard set-up prints this now and then, whatever the program does.
                Assert.Equal("", p.StandardError.ReadToEnd().Replace("Could not set X locale modifiers\n", ""));
                Assert.Equal(0, p.ExitCode);
            }
        }
    }
}
