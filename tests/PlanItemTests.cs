using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Xunit;

namespace LORDETRA.Tests
{
    /// <summary>
    /// Plan items of data/PlanItems.vrs (make_design.py plan_items): base units, a right hand
    /// quadrant, a hob, a sink and two models, some rotated.
    /// </summary>
    [Collection("App")]
    public class PlanItemTests
    {
        private readonly AppHost app;

        public PlanItemTests(AppHost app)
        {
            this.app = app;
        }

        /// <summary>
        /// Reads the design as ImportFile does (header, then CRoom.FileRead, whose ReadItem runs each
        /// item's FileRead, Resize and Rotate), into a room of its own.
        /// </summary>
        private static CRoom ReadPlan()
        {
            CRoom old = modMain.Room;
            modMain.Room = new CRoom();
            try
            {
                using (var br = new CBinaryReader(File.OpenRead(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "PlanItems.vrs"))))
                {
                    modMain.FileFormatVersion = br.ReadInt16();
                    br.ReadInt16();
                    br.ReadInt16();
                    modMain.Room.FileRead(br, false);
                }
                return modMain.Room;
            }
            finally
            {
                modMain.Room = old;
            }
        }

        private static string Box(CItem o)
        {
            RectangleF b = o.BoundingBox();
            return string.Join(" ", new[] { o.Angle, b.X, b.Y, b.Width, b.Height }.Select(v => Math.Round(v).ToString()));
        }

        [Fact]
        public void SavedRotationTurnsUnitsModelsAndSinks()
        {
            string[] boxes = app.Call(() =>
            {
                CRoom r = ReadPlan();
                return new[] { Box(r.Contents.First(o => o is CUnit && o.Angle != 0)), Box(r.Contents.First(o => o is CModel && o.Code == "BASIN P")),
                    Box(r.Contents.First(o => o is CHobSink && o.Code == "1000 SL")) };
            });
            Assert.Equal(new[] { "90 2420 1800 580 600", "90 2550 825 450 550", "270 0 800 500 1000" }, boxes);
        }

        /// <summary>
        /// Each item drawn alone at the plan's scale inks the whole of its bounding box and no
        /// more; the hob's rings ink inside its outline.
        /// </summary>
        [Fact]
        public void EveryItemDrawsWithinItsOutline()
        {
            string[] misses = app.Call(() =>
            {
                return ReadPlan().Contents.Select(o =>
                {
                    using (var b = new Bitmap(1000, 800))
                    using (var g = Graphics.FromImage(b))
                    {
                        g.ScaleTransform(0.25f, 0.25f);
                        g.TranslateTransform(200, 200);
                        o.Draw(g);
                        RectangleF e = o.BoundingBox();
                        float[] want = { (e.Left + 200) / 4, (e.Top + 200) / 4, (e.Right + 200) / 4, (e.Bottom + 200) / 4 };
                        float[] ink = { 1000, 1000, 0, 0 };
                        int inside = 0;
                        for (int x = 0; x < b.Width; x++)
                            for (int y = 0; y < b.Height; y++)
                                if (b.GetPixel(x, y).A > 0)
                                {
                                    ink = new float[] { Math.Min(ink[0], x), Math.Min(ink[1], y), Math.Max(ink[2], x), Math.Max(ink[3], y) };
                                    if (x > want[0] + 3 && x < want[2] - 3 && y > want[1] + 3 && y < want[3] - 3)
                                        inside++;
                                }
                        bool fits = Enumerable.Range(0, 4).All(i => Math.Abs(ink[i] - want[i]) <= 2);
                        return fits && inside > 0 ? null : o.Code + ": " + string.Join(",", ink) + " not " + string.Join(",", want) + ", " + inside + " inside";
                    }
                }).Where(s => s != null).ToArray();
            });
            Assert.Empty(misses);
        }

        /// <summary>
        /// A right hand quadrant's curved front rounds off its front-right corner.
        /// </summary>
        [Fact]
        public void QuadrantHasACurvedFront()
        {
            string hits = app.Call(() =>
            {
                CItem q = ReadPlan().Contents.Single(o => o is CUnitQ);
                return q.OnMe(710, 10) + " " + q.OnMe(850, 500) + " " + q.OnMe(950, 500) + " " + q.OnMe(1010, 100);
            });
            Assert.Equal("True True False True", hits);
        }
    }
}
