using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace LORDETRA.Tests
{
    /// <summary>
    /// data/Design_plan.vrs (tests/data/make_design.py): a 3000 x 2500 room inside 100 thick walls,
    /// a door at x 1000..1800 in the top wall, a window at y 800..1800 in the right wall, tiling
    /// at x 1800..3000 in the bottom wall, a worktop at x 0..600 y 1000..2500, a cornice along
    /// y 330 and a 100 wide light at (1500, 1250). Design_plan.dzs holds the same design.
    /// </summary>
    [Collection("App")]
    public class PlanTests
    {
        private readonly AppHost app;

        public PlanTests(AppHost app)
        {
            this.app = app;
            app.Set("dir", Path.Combine(app.Dir, "data"));
            Assert.True(app.Call(() => Load("Design_plan.vrs")));
        }

        private static bool Load(string name)
        {
            return modMain.LoadFile(Path.Combine((string)AppHost.Get("dir"), name));
        }

        // The scroll values are the world point at the centre of the view.
        private static Point Screen(float x, float y)
        {
            var d = modMain.FMain.display;
            float px = modMain.Draw2D.PixelSize();
            return new Point((int)(d.ClientSize.Width / 2f + (x - modMain.FMain.scrB.Value) / px),
                (int)(d.ClientSize.Height / 2f + (y - modMain.FMain.scrR.Value) / px));
        }

        private static void Mouse(int what, MouseButtons b, float x, float y)
        {
            Point p = Screen(x, y);
            if (what == 0) modMain.Draw2D.MouseDown(b, Keys.None, p.X, p.Y);
            if (what == 1) modMain.Draw2D.MouseMove(b, Keys.None, p.X, p.Y);
            if (what == 2) modMain.Draw2D.MouseUp(b, Keys.None, p.X, p.Y);
        }

        // Draws the plan as the display does and names the colour at each world point: F floor
        // (the background), W white, G grey, D dark.
        private static string Pixels(params float[] xy)
        {
            var d = modMain.FMain.display;
            using (var b = new Bitmap(d.ClientSize.Width, d.ClientSize.Height))
            using (var g = Graphics.FromImage(b))
            {
                g.Clear(Color.Lime);
                modMain.Draw2D.Draw(g);
                string s = "";
                for (int i = 0; i < xy.Length; i += 2)
                {
                    Color c = b.GetPixel(Screen(xy[i], xy[i + 1]).X, Screen(xy[i], xy[i + 1]).Y);
                    s += c.G == 255 && c.R == 0 ? 'F' : c.R > 200 ? 'W' : c.R > 100 ? 'G' : 'D';
                }
                return s;
            }
        }

        [Fact]
        public void AVrsAndADzsLoadAndABadFileShowsItsMessageAndKeepsTheDesign()
        {
            Assert.Equal("4|3|Test Customer|False", app.Call(() => modMain.Room.Walls.Count + "|" + modMain.Room.Contents.Count
                + "|" + modMain.Room.CustomerName + "|" + (modMain.ArchiveAssets != null)));
            Assert.Equal("True|4|True", app.Call(() => Load("Design_plan.dzs") + "|" + modMain.Room.Walls.Count + "|" + (modMain.ArchiveAssets != null)));

            // A file that fails to read, plain or packaged, keeps the design and its package's assets.
            string bad = Path.Combine(app.Dir, "data", "bad.vrs");
            File.WriteAllBytes(bad, new byte[] { 10, 0, 1, 0 });
            using (var zip = new Ionic.Zip.ZipFile())
            {
                zip.AddEntry("Design.vrs", File.ReadAllBytes(bad));
                zip.Save(Path.ChangeExtension(bad, ".dzs"));
            }
            try
            {
                foreach (string name in new[] { "bad.vrs", "bad.dzs" })
                {
                    app.Set("name", name);
                    app.Set("done", false);
                    app.Post(() => { Load((string)AppHost.Get("name")); AppDomain.CurrentDomain.SetData("done", true); });
                    // The read error's box (Mono draws its text, so only the caption and button show).
                    Assert.Equal("Open File\nOK", app.CloseDialog());
                    // The load goes on once the box closes; its end is waited for.
                    for (int i = 0; i < 100 && !(bool)app.Call(() => AppHost.Get("done")); i++)
                        Thread.Sleep(100);
                    Assert.Equal("4|3|Design_plan.dzs", app.Call(() => modMain.Room.Walls.Count + "|" + modMain.Room.Contents.Count
                        + "|" + Path.GetFileName(modMain.ArchiveAssets.Name)));
                }
            }
            finally
            {
                File.Delete(bad);
                File.Delete(Path.ChangeExtension(bad, ".dzs"));
            }
        }

        [Fact]
        public void ThePlanShowsEachPartInItsPlace()
        {
            // wall, door, window, tiling, worktop, cornice, light, floor
            Assert.Equal("GWWWWWWF", app.Call(() => Pixels(2400, -50, 1400, -50, 3025, 1300, 2400, 2525, 300, 1750, 400, 310,
                1525, 1250, 1500, 700)));
        }

        [Fact]
        public void ZoomAllFitsTheRoomTheZoomToolZoomsAndTheScrollBarsScroll()
        {
            string fit = app.Call(() =>
            {
                // The status bar, taller with the Zoom tool's help text, stays below the plan and
                // its scroll bar; Zoom All fits the room to the view left above it.
                modMain.FMain.ButtonDown("Zoom");
                bool below = modMain.FMain.contentSplit.Bottom <= modMain.FMain.StatusStrip.Top;
                modMain.FMain.ButtonDown("ZoomAll");
                float px = modMain.Draw2D.PixelSize();
                Size s = modMain.FMain.display.ClientSize;
                // The room's 3000 x 2500 and a tenth more on each side fill the view one way.
                bool fits = 3600 / px <= s.Width + 1 && 3000 / px <= s.Height + 1 && (3600 / px > s.Width - 2 || 3000 / px > s.Height - 2);
                Mouse(0, MouseButtons.Left, 300, 1750);
                // The clicked point comes to the centre of the view.
                string zin = px / modMain.Draw2D.PixelSize() + " " + (Math.Abs(modMain.FMain.scrB.Value - 300) < px && Math.Abs(modMain.FMain.scrR.Value - 1750) < px);
                Mouse(0, MouseButtons.Right, 300, 1750);
                Mouse(0, MouseButtons.Right, 300, 1750);
                string zout = " " + px / modMain.Draw2D.PixelSize();
                modMain.FMain.ButtonDown("ZoomAll");
                string all = " " + (px == modMain.Draw2D.PixelSize()) + " " + Pixels(2400, -50);
                modMain.FMain.scrB.Value += 500;
                modMain.Draw2D.ScrollH();
                modMain.FMain.scrB.Value -= 500;
                // Read where the door and a bare wall were before the scroll, now showing 500 further right.
                string scrolled = " " + Pixels(1400, -50, 1400, 2525);
                modMain.FMain.scrB.Value += 500;
                // A plan not yet fitted to a design, as at a start with none, zooms out too.
                var fitted = modMain.Draw2D;
                modMain.Draw2D = new drawClass2D();
                modMain.Draw2D.Init(modMain.FMain.scrB, modMain.FMain.scrR, modMain.FMain.display);
                modMain.FMain.ButtonDown("Zoom");
                Mouse(0, MouseButtons.Right, 300, 1750);
                string start = " " + modMain.Draw2D.PixelSize();
                modMain.Draw2D = fitted;
                modMain.FMain.ButtonDown("Select");
                return fits + " " + below + " " + zin + zout + all + scrolled + start;
            });
            Assert.Equal("True True 2 True 0.5 True G GW 8", fit);
        }

        [Fact]
        public void SelectTakesTheClickedItemOrTheItemsInTheRubberBand()
        {
            string sel = app.Call(() =>
            {
                modMain.FMain.ButtonDown("Select");
                Mouse(0, MouseButtons.Left, 300, 1750);
                Mouse(2, MouseButtons.Left, 300, 1750);
                string s = modMain.Selection.CurrentItem.GetType().Name + modMain.Selection.Count;
                Mouse(0, MouseButtons.Left, 1400, -50);
                Mouse(2, MouseButtons.Left, 1400, -50);
                s += " " + modMain.Selection.WallItem.GetType().Name + modMain.Selection.Count;
                Mouse(0, MouseButtons.Left, 1300, 1050);
                Mouse(1, MouseButtons.Left, 1700, 1450);
                Mouse(2, MouseButtons.Left, 1700, 1450);
                s += " " + modMain.Room.Contents.Find(o => o.Selected).GetType().Name + modMain.Selection.Count;
                return s;
            });
            Assert.Equal("CWorkTop1 CDoor0 CLight1", sel);
        }

        [Fact]
        public void LightsAreDrawnAfterTheDimmingInLightsModeEvenWhenHidden()
        {
            string s = app.Call(() =>
            {
                modMain.Room.ShowLights = false;
                string hidden = Pixels(1525, 1250);
                modMain.Draw2D.EditMode = drawClass2D.EditModeType.Lights;
                string lights = Pixels(1525, 1250, 300, 1750);
                modMain.Draw2D.EditMode = drawClass2D.EditModeType.Normal;
                modMain.Room.ShowLights = true;
                return hidden + " " + lights;
            });
            Assert.Equal("F WD", s);
        }

        [Fact]
        public void SnapFilletAndBoundsRulesOfThePlan()
        {
            string s = app.Call(() =>
            {
                // With the grid off, Snap1Test takes a stored point within the tolerance (70).
                var snap = new CSnap { SnapGrid = false };
                bool no = false;
                snap.AddPoint(100, 100, ref no, ref no);
                float x = 120, y = 110;
                string r = snap.Snap1Test(ref x, ref y) + " " + x + "," + y;
                // A notch (negative radius) at corner 0 adds no point at the origin or the sharp corner.
                var sq = new[] { new PointF(500, 500), new PointF(1500, 500), new PointF(1500, 1500), new PointF(500, 1500) };
                var grips = new PointF[4];
                PointF[] p = modFillet.FilletPolygon(sq, new float[] { -100, 0, 0, 0 }, ref grips);
                r += " " + Array.Exists(p, q => q.IsEmpty) + " " + Array.Exists(p, q => q == sq[0]) + " " + p[0];
                // The bounds start at the least X and Y.
                return r + " " + modFunctions.GetDimensions(sq);
            });
            Assert.Equal("True 100,100 False False {X=500, Y=600} {X=500,Y=500,Width=1000,Height=1000}", s);
        }
    }
}
