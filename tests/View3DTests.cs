/*
 * Exercises the program's 3D view and the drawing code around it through the shared AppHost, which
 * runs lambdas with Call or Post and hands values across with Set and AppHost.Get. The constructor
 * loads data/Design_plan.vrs, records the 3D defaults and the stored camera setting, and turns on
 * hardware mode; Dispose writes them back, restores the room and deletes the per-test folder.
 * Open3D clicks the menu, waits for the options dialog, fills it in and waits for frm_Display3D to
 * hold its COpenGL. View, Key and Menu then reach into that window, and tests that open it close
 * it within the same call.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using LORDETRA.ObjReader;
using Microsoft.VisualBasic;
using Tao.OpenGl;
using Xunit;

namespace LORDETRA.Tests
{
    /// <summary>
    /// The 3D view as the View menu opens it: the options dialog, then the room drawn by COpenGL
    /// in frm_Display3D, on data/Design_plan.vrs (walls, door, window, tiling, worktop, cornice
    /// and a light).
    /// </summary>
    [Collection("App")]
    public class View3DTests : IDisposable
    {
        private readonly AppHost app;
        /// <summary>
        /// Holds Detail3D, Size3D and InitialView as ints, then UseHW and the CameraPos string, in
        /// the order Dispose reads them back by index.
        /// </summary>
        private readonly object[] saved;
        private readonly string dir;

        public View3DTests(AppHost app)
        {
            this.app = app;
            // A new GUID-named folder for each test instance, so each test's test.bmp lands in its
            // own place.
            dir = Path.Combine(Path.GetTempPath(), "view3d" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // Values are handed over with Set and read inside the lambdas with AppHost.Get rather
            // than captured.
            app.Set("file", Path.Combine(app.Dir, "data", "Design_plan.vrs"));
            app.Set("dir", dir);
            // The design is opened as the program opens one, and the room put back afterwards.
            // Hardware mode keeps the options dialog from warning about software drawing.
            saved = app.Call(() =>
            {
                // Kept in the domain data before LoadFile replaces the room, so Dispose can put
                // the earlier room back.
                AppDomain.CurrentDomain.SetData("room", modMain.Room);
                modMain.LoadFile((string)AppHost.Get("file"));
                var d = modMain.Def;
                // Enums are kept as ints. A missing CameraPos setting reads back as an empty
                // string.
                var old = new object[] { d.Detail3D, (int)d.Size3D, (int)d.InitialView, d.UseHW, Interaction.GetSetting(My.MyProject.Application.Info.Title, "Settings", "CameraPos", "") };
                d.UseHW = true;
                return old;
            });
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
            // The saved array goes through Set because the lambda below reads it with AppHost.Get.
            app.Set("saved", saved);
            app.Call(() =>
            {
                var old = (object[])AppHost.Get("saved");
                var d = modMain.Def;
                d.Detail3D = (int)old[0];
                d.Size3D = (CDefaults.winsize)(int)old[1];
                d.InitialView = (CDefaults.InitialViewType)(int)old[2];
                d.UseHW = (bool)old[3];
                modMain.Room = (CRoom)AppHost.Get("room");
                // Writing the earlier CameraPos back undoes what mnuStore saves in
                // StoredPositionIsOfferedAndComesBack.
                Interaction.SaveSetting(My.MyProject.Application.Info.Title, "Settings", "CameraPos", (string)old[4]);
                return true;
            });
        }

        /// <summary>
        /// Opens View > 3D View, sets detail 4, the small size and the initial view in the options,
        /// presses View and waits for the 3D window to draw. Returns whether Stored was offered.
        /// </summary>
        private bool Open3D(bool stored)
        {
            app.Set("stored", stored);
            // Posted, so this thread does not wait for the click to return. The loop below polls
            // for the dialog instead.
            app.Post(() => modMain.FMain.mnuView3D.PerformClick());
            // Polls up to 300 times at 100 ms, about 30 seconds. If the dialog never shows, First
            // below throws.
            for (int i = 0; i < 300 && !app.Call(() => Application.OpenForms.OfType<frm_option3D>().Any(f => f.Visible)); i++)
                Thread.Sleep(100);
            bool offered = app.Call(() =>
            {
                var f = Application.OpenForms.OfType<frm_option3D>().First();
                // Read before any option is changed, so it reports whether Stored was available
                // when the dialog opened.
                bool enabled = f.optStored.Enabled;
                f.trkDetail.Value = 4;
                f.optSmall.Checked = true;
                (((bool)AppHost.Get("stored")) ? f.optStored : f.optEyeLevel).Checked = true;
                f.cmdView.PerformClick();
                return enabled;
            });
            // Polls up to 600 times, about 60 seconds, until View finds the window and its gl
            // field set.
            for (int i = 0; i < 600 && app.Call(() => View() == null); i++)
                Thread.Sleep(100);
            return offered;
        }

        private static COpenGL View()
        {
            var f = Application.OpenForms.OfType<frm_Display3D>().FirstOrDefault();
            // gl is a private instance field, read by reflection. The result is null while there
            // is no window.
            return f == null ? null : (COpenGL)typeof(frm_Display3D).GetField("gl", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
        }

        private static bool Key(Keys k)
        {
            var f = Application.OpenForms.OfType<frm_Display3D>().First();
            // The key goes through PreProcessMessage, the path a real key press takes before the
            // form's handlers. The return value says whether the form handled it.
            var m = Message.Create(f.Handle, 0x100, (IntPtr)(int)k, IntPtr.Zero);
            return f.PreProcessMessage(ref m);
        }

        private static void Menu(string name)
        {
            // Menu items are looked up by name in the window's mnuMain strip and clicked.
            var f = Application.OpenForms.OfType<frm_Display3D>().First();
            ((MenuStrip)f.Controls["mnuMain"]).Items[name].PerformClick();
        }

        [Fact]
        public void ViewMenuDrawsTheRoomWalksEnhancesAndSavesThePicture()
        {
            Open3D(false);
            string[] r = app.Call(() =>
            {
                // Room for 640 × 480 pixels of 3 bytes each, 921600 bytes.
                var pixels = new byte[640 * 480 * 3];
                Gl.glReadBuffer(Gl.GL_BACK);
                Gl.glReadPixels(0, 0, 640, 480, Gl.GL_RGB, Gl.GL_UNSIGNED_BYTE, pixels);
                float z = View().GetViewPosition().CameraPos[2];
                Key(Keys.Up);
                // One Up press must move the camera by exactly 100 along z, which the assert below
                // checks as the string "100".
                float walked = View().GetViewPosition().CameraPos[2] - z;
                Menu("mnuEnhance");
                // mnuSave writes test.bmp into the current directory, so it is pointed at the test
                // folder for the save and restored straight after.
                string cwd = Environment.CurrentDirectory;
                Environment.CurrentDirectory = (string)AppHost.Get("dir");
                Menu("mnuSave");
                Environment.CurrentDirectory = cwd;
                Application.OpenForms.OfType<frm_Display3D>().First().Close();
                // A fresh CDefaults reads the stored settings, not the live object's fields.
                return new[] { pixels.Count(b => b != 0).ToString(), walked.ToString(), new CDefaults().Detail3D + "|" + new CDefaults().Size3D };
            });
            // More than 307200 of the 921600 read bytes must be non-zero.
            Assert.True(int.Parse(r[0]) > 640 * 480, "drawn pixels: " + r[0]);
            Assert.Equal("100", r[1]);
            // The options dialog saved its choices, so a new CDefaults reads them back.
            Assert.Equal("4|wsSmall", r[2]);
            byte[] bmp = File.ReadAllBytes(Path.Combine(dir, "test.bmp"));
            Assert.Equal("BM", System.Text.Encoding.ASCII.GetString(bmp, 0, 2));
            // An RGB picture of 2048 × 1536 needs 9437184 bytes of pixels alone, so the file must
            // be larger.
            Assert.True(bmp.Length > 2048 * 1536 * 3);
            // The enhanced render is drawn, not left black.
            Assert.True(bmp.Skip(54).Count(b => b != 0) > 2048 * 1536, "drawn bytes in test.bmp");
        }

        [Fact]
        public void StoredPositionIsOfferedAndComesBack()
        {
            // Clearing the setting makes the first Open3D see no stored position, so Stored must
            // be disabled.
            app.Call(() => { Interaction.SaveSetting(My.MyProject.Application.Info.Title, "Settings", "CameraPos", ""); return true; });
            bool offeredBefore = Open3D(false);
            float[] stored = app.Call(() =>
            {
                // Turning and stepping first means the stored pose differs from the start pose, so
                // a match later is not just the defaults.
                Key(Keys.Left);
                Key(Keys.Down);
                Menu("mnuStore");
                var v = View().GetViewPosition();
                Application.OpenForms.OfType<frm_Display3D>().First().Close();
                return new[] { v.AngleH, v.CameraPos[2] };
            });
            // This time Stored is checked, so the view should open at the pose stored above.
            bool offered = Open3D(true);
            float[] back = app.Call(() =>
            {
                var v = View().GetViewPosition();
                Application.OpenForms.OfType<frm_Display3D>().First().Close();
                return new[] { v.AngleH, v.CameraPos[2] };
            });
            Assert.False(offeredBefore);
            Assert.True(offered);
            Assert.Equal(stored, back);
        }
        /// <summary>
        /// A triangle with a graphic, no texture and flag 64 is drawn at detail 4 (it writes depth
        /// at the view's centre), and a colour surface texture with RGB data uploads as RGB
        /// when mipmapped.
        /// </summary>
        [Fact]
        public void GraphicTrianglesDrawAndMipmappedTexturesKeepTheirColour()
        {
            string tex = Path.Combine(app.Dir, "Styles", "Bitmaps", "tile.tex");
            // A small texture file is written into Styles/Bitmaps and deleted in finally.
            File.WriteAllBytes(tex, new byte[] { 3, 0, 1, 0, 1, 0, 32, 128, 240 });
            try
            {
                Open3D(false);
                int[] r = app.Call(() =>
                {
                    var p = new CPolygon();
                    p.AddPoint(-0.5f, -0.5f, 0f);
                    p.AddPoint(0.5f, -0.5f, 0f);
                    p.AddPoint(0f, 0.5f, 0f);
                    p.Graphic = "\\x";
                    p.Flags = 64;
                    p.ID = "t";
                    p.CalcData();
                    var faces = new Collection();
                    faces.Add(p, p.ID);
                    // Clearing depth and loading identity matrices puts the triangle at z = 0
                    // across the view's centre, so a depth below 1 there shows it was drawn.
                    Gl.glClear(Gl.GL_DEPTH_BUFFER_BIT);
                    Gl.glMatrixMode(Gl.GL_PROJECTION);
                    Gl.glLoadIdentity();
                    Gl.glMatrixMode(Gl.GL_MODELVIEW);
                    Gl.glLoadIdentity();
                    // DrawFaces is private and is invoked by reflection on the live view.
                    typeof(COpenGL).GetMethod("DrawFaces", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(View(), new object[] { faces, 1f, false });
                    var depth = new float[1];
                    Gl.glReadPixels(320, 240, 1, 1, Gl.GL_DEPTH_COMPONENT, Gl.GL_FLOAT, depth);
                    var tm = new CTextureManager { UseMipMap = true };
                    tm.LoadBindTexture("\\tile", CTextureManager.TextureType.ttNORMAL);
                    int green;
                    // Level 0 of the texture just bound. A green size above zero means the upload
                    // kept colour channels.
                    Gl.glGetTexLevelParameteriv(Gl.GL_TEXTURE_2D, 0, Gl.GL_TEXTURE_GREEN_SIZE, out green);
                    tm.Cleanup();
                    Application.OpenForms.OfType<frm_Display3D>().First().Close();
                    return new[] { depth[0] < 1 ? 1 : 0, green };
                });
                Assert.Equal(1, r[0]);
                Assert.True(r[1] > 0, "green bits: " + r[1]);
            }
            finally
            {
                File.Delete(tex);
            }
        }

        /// <summary>
        /// A two-door quadrant maps each door's graphic over 0..1, and a curved glass door panel's
        /// bar stands on its datum.
        /// </summary>
        [Fact]
        public void TwoDoorQuadrantsAndGlassDoorBarsAreBuiltInPlace()
        {
            float[] r = app.Call(() =>
            {
                // A fresh scene and face builder, so only the quadrant's faces are collected.
                modMain.Scene = new CScene();
                modMain.FaceBuilder = new CFaceBuilder();
                var q = new CUnitQ();
                q.Init(new modUnit.TUnit { Code = "600 Q2R", Width = 600, Depth = 560, Height = 720, Flags = 1, ExtraDim = 300, File1 = "\\Quadrant" });
                q.Create3D();
                // Gathers every graphic coordinate of the faces that carry the door graphic.
                var doors = modMain.Scene.Faces.Cast<CPolygon>().Where(f => f.Graphic == "\\Door72").SelectMany(f => f.GraphicCoords).ToArray();
                modMain.Scene = new CScene();
                // Setting Datum is bracketed by reading and restoring Def.Dirty, so the flag ends
                // as it was.
                bool dirty = modMain.Def.Dirty;
                var m = new CModel();
                m.Init(new modUnit.TUnit { Code = "PANEL GDCL", Width = 800, Depth = 800, Height = 1900, File1 = "\\WC_CC" });
                m.Datum = 100;
                modMain.Def.Dirty = dirty;
                // CreateExtras is private. Its faces go into the scene that was emptied just
                // above.
                typeof(CModel).GetMethod("CreateExtras", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(m, null);
                var bar = modMain.Scene.Faces.Cast<CPolygon>().SelectMany(f => f.GetPoints()).ToArray();
                // Returns the door coordinate count, the door coordinates' smallest and largest X,
                // and the bar's lowest Y.
                return new[] { doors.Length, doors.Min(c => (float)c.X), doors.Max(c => (float)c.X), bar.Min(v => v.Y) };
            });
            Assert.True(r[0] > 0);
            // Rounded to 3 places: door X must span exactly 0 to 1, and the bar must start at the
            // datum of 100.
            Assert.Equal(new[] { 0f, 1f, 100f }, r.Skip(1).Select(v => (float)Math.Round(v, 3)));
        }

        /// <summary>
        /// A saved picture of a width that is not a multiple of four keeps its padded rows; a
        /// material without map_Kd names no texture; a finish preview larger than its texture
        /// repeats it.
        /// </summary>
        [Fact]
        public void PicturesMaterialsAndPreviewsKeepTheirData()
        {
            // The reader parses a single mtllib line, and AssetHandler answers it with a material
            // that has Kd but no map_Kd.
            var obj = new ObjModelReader(new MemoryStream(System.Text.Encoding.ASCII.GetBytes("mtllib a.mtl\n")));
            obj.AssetHandler = name => new MemoryStream(System.Text.Encoding.ASCII.GetBytes("newmtl m\nKd 1 1 1\n"));
            obj.parse();
            Assert.Empty(obj.Textures);
            string tex = Path.Combine(app.Dir, "Styles", "Bitmaps", "t19.tex");
            File.WriteAllBytes(tex, new byte[] { 1, 0, 1, 0, 2, 0, 16, 240 });
            try
            {
                int grey = app.Call(() =>
                {
                    var d = new CDib();
                    // 10 pixels × 3 bytes is 30 bytes a row, which pads to 32. The assert below
                    // expects 2 rows of 32.
                    d.CreateDIB(10, 2);
                    string cwd = Environment.CurrentDirectory;
                    Environment.CurrentDirectory = (string)AppHost.Get("dir");
                    d.SaveBitmap();
                    Environment.CurrentDirectory = cwd;
                    d.CleanUp();
                    var box = new PictureBox { Size = new System.Drawing.Size(2, 2) };
                    // The picture is applied to a 2 × 2 box, and the red value of pixel (1, 0) is
                    // read back.
                    modMain.cMan.ApplyPicture(-1, "\\t19", box);
                    return ((System.Drawing.Bitmap)box.Image).GetPixel(1, 0).R;
                });
                Assert.Equal(240, grey);
            }
            finally
            {
                File.Delete(tex);
            }
            byte[] bmp = File.ReadAllBytes(Path.Combine(dir, "test.bmp"));
            // The int at offset 10 is where pixel data starts, so the length after it must be 64
            // bytes.
            Assert.Equal(2 * 32, bmp.Length - BitConverter.ToInt32(bmp, 10));
            // The int at offset 2 is the file size the header declares, which must match the real
            // length.
            Assert.Equal(bmp.Length, BitConverter.ToInt32(bmp, 2));
        }
    }
}
