using System;
using System.Windows.Forms;
using Microsoft.VisualBasic;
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

        [Fact]
        public void DefaultsReadBackWhatTheirSettersSave()
        {
            int gridX = app.Call(() =>
            {
                short old = modMain.Def.GridX;
                modMain.Def.GridX = 250;
                int read = new CDefaults().GridX;
                modMain.Def.GridX = old;
                return read;
            });
            Assert.Equal(250, gridX);
        }

        [Fact]
        public void SplashExitEndsTheProgramsChoice()
        {
            bool exit = app.Call(() =>
            {
                using (var f = new frm_Splash())
                {
                    f.Show();
                    ((Button)f.CancelButton).PerformClick();
                    return f.ExitProgram && !f.Visible && !f.LoadExisting && !f.LoadDownloaded;
                }
            });
            Assert.True(exit);
        }
    }
}
