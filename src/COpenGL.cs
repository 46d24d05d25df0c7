/*
 * Draws a 3D room scene with OpenGL into a Windows Forms picture box, and can also render a
 * higher-quality copy of it into a bitmap. Init binds a rendering context to the control and calls
 * BuildScene. BuildScene turns the scene held in modMain into fixed display lists for the room,
 * reflections, shadows, shine, handles, models, legs and glass, chosen by detail level, and then
 * drops the scene objects. Every later frame replays those lists through Update and CallLists,
 * after SetupView applies the camera held in viewInfo. The camera methods change viewInfo and
 * redraw at once. CreateEnhancedDib repeats the whole build in a second, bitmap context, and
 * CleanUp releases the lists and contexts.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Tao.OpenGl;
using Tao.Platform.Windows;

namespace LORDETRA
{
    [OptionText]
    internal partial class COpenGL
    {
        /// <summary>
        /// Rendering context for the window, made current on mHDC in Init. CreateEnhancedDib
        /// switches away from it and back again, and CleanUp deletes it last.
        /// </summary>
        private IntPtr mHRC;
        /// <summary>
        /// Device context of the picture box, taken in Init and released in CleanUp; SwapBuffers
        /// and EnhanceView draw through it.
        /// </summary>
        private IntPtr mHDC;
        private IntPtr mHWND;
        /// <summary>
        /// Grey light levels filled by InitialiseLightingValues and handed to GL in SetupState; the
        /// shadow alpha and SetupLight1 are derived from element 0 of the diffuse array.
        /// </summary>
        private float[] glfLightAmbient = new float[4];
        private float[] glfLightDiffuse = new float[4];
        /// <summary>
        /// Camera state read by SetupView on every frame: CameraPos is an eye-space translation,
        /// AngleV and AngleH are rotations in degrees, and ModelPos is the point the model turns
        /// about.
        /// </summary>
        private CViewInfo viewInfo = new CViewInfo();
        /// <summary>
        /// Projection values set in Init (45° field of view, near 1000, far 50000) and shared by
        /// gluPerspective in SetupView and by accPerspective; mAspect is the width of the control
        /// divided by its height.
        /// </summary>
        private double mNear;
        private double mFar;
        private double mAspect;
        private double mFOV;
        /// <summary>
        /// Size of the target in pixels. CreateEnhancedDib swaps in the bitmap size while it
        /// renders and restores the control's size afterwards, and accPerspective divides by these
        /// values.
        /// </summary>
        private int mWidth;
        private int mHeight;
        /// <summary>
        /// Position of the main light with w = 1, so GL treats it as a positional light.
        /// UpdateLightPos reloads it under the current modelview, and the shadow passes project
        /// from it.
        /// </summary>
        private float[] mLightPos = new float[4];
        /// <summary>
        /// Detail level. Level 1 draws faces in flat colour, 2 adds graphics and handles, 3 adds
        /// textures, 4 adds shadows, shine, spots and specular glass, and 5 adds reflections.
        /// BuildScene raises it for an enhanced build and resets it to Def.Detail3D at the end.
        /// </summary>
        private int mDetail;
        /// <summary>
        /// Texture manager for every bind. It refers to TM_Screen, except while CreateEnhancedDib
        /// renders with a manager of its own in the bitmap context.
        /// </summary>
        private CTextureManager TM;
        private CTextureManager TM_Screen;
        /// <summary>
        /// Set by PullImplementationInfo from the renderer string. When set, BuildShadows and
        /// RenderSpots use a polygon-offset slope factor of −2 instead of −1.
        /// </summary>
        private bool mfRADEON;
        /// <summary>
        /// Seed for the VB random generator, set once in Init from the current second plus one (1
        /// to 60). Every build, on screen or enhanced, restarts the same sequence from it.
        /// </summary>
        private int mSeed;
        private const int vbWHITE = 16777215;
        private const int vbBLACK = 0;
        /// <summary>
        /// Opaque black RGBA, used to switch off specular material, ambient material and light
        /// terms.
        /// </summary>
        private float[] Black = new float[] {
            0f,
            0f,
            0f,
            1f
        };
        /// <summary>
        /// Display list id that AddHandle calls for drawer handles. It equals DoorHandleList when
        /// the drawer and door indices match; otherwise it is 13, the unused id between
        /// DoorHandleList and HandlesList.
        /// </summary>
        private int DrawerHandleList;

        /// <summary>
        /// Last colour and alpha sent by ToggleColor, used to skip repeated glColor calls. They
        /// track what this object has issued, not the GL state a display list meets when it is
        /// played back.
        /// </summary>
        private int lastColor = default;
        private float lastAlpha = default;
        /// <summary>
        /// Fixed display list ids shared by BuildScene, CallLists and the reflection passes. The
        /// nine soft-shadow lists take ShadowList to ShadowList + 8 (ids 3 to 11), below
        /// DoorHandleList. CleanUp deletes ids 1 to 100, which covers them all.
        /// </summary>
        private enum DisplayLists
        {
            RoomList = 1,
            ReflectionList = 2,
            ShadowList = 3,
            DoorHandleList = 12,
            HandlesList = 14,
            HandleShadowList = 15,
            ShineList = 16,
            GlassList = 17,
            ModelList = 18,
            SmallHandleList = 19,
            LegList = 20,
            LegsList = 21,
            DefaultHandleList = 22,
            Default2HandleList = 23
        }

        public CViewInfo GetViewPosition()
        {
            return viewInfo;
        }

        /// <summary>
        /// Replaces the camera state and draws a frame with it straight away.
        /// </summary>
        public void SetViewPosition(CViewInfo viewInfo)
        {
            this.viewInfo = viewInfo;
            Update();
        }

        /// <summary>
        /// Loads an off-centre frustum matching gluPerspective, shifted by pixdx and pixdy pixels
        /// plus an eye offset scaled to the focus distance; CreateEnhancedDib uses it for its
        /// jittered passes. With fovy 45 and near 1000, top is about 414.2, and with aspect 1.5,
        /// right is about 621.3. A half-pixel shift across 2048 pixels gives dx = −(0.5 · 1242.6 /
        /// 2048) ≈ −0.303 at the near plane. glFrustum multiplies onto the current matrix, so the
        /// caller must load identity on the projection first.
        /// </summary>
        private void accPerspective(double fovy, double Aspect, double near, double far, double pixdx, double pixdy, double eyedx, double eyedy, double focus)
        {
            double fov2 = fovy * modMain.PI / 180.0d / 2.0d;
            // near divided by cot(fov2), which is near · tan(fov2): the half height of the near
            // plane.
            double top = near / (Math.Cos(fov2) / Math.Sin(fov2));
            double bottom = -top;
            double right = top * Aspect;
            double left = -right;
            double xwsize = right - left;
            double ywsize = top - bottom;
            // With eyedx and eyedy at 0, only the pixel jitter moves the frustum. focus must be
            // non-zero because it is a divisor.
            double dx = -(pixdx * xwsize / mWidth + eyedx * near / focus);
            double dy = -(pixdy * ywsize / mHeight + eyedy * near / focus);
            Gl.glFrustum(left + dx, right + dx, bottom + dy, top + dy, near, far);
        }

        /// <summary>
        /// Sorts faces into buckets by how they must be drawn, then hands each bucket to its own
        /// helper, so state changes and texture binds are grouped. The detail level decides the
        /// buckets. At detail 1 only cut-outs are kept apart; at detail 2 faces with a graphic go
        /// to the glass or graphic bucket; from detail 3, textures, masks and texture-plus-graphic
        /// faces get buckets too. Alpha reaches the flat, textured, unit and cut-out helpers, while
        /// DisableReflection only reaches DrawUnitFaces.
        /// </summary>
        private void DrawFaces(Collection Faces, float Alpha = 1f, bool DisableReflection = false)
        {
            Collection untexturedFaces = new Collection();
            Collection texturedFaces = new Collection();
            Collection maskedGraphicFaces = new Collection();
            Collection unitFaces = new Collection();
            Collection graphicFaces = new Collection();
            Collection blendedFaces = new Collection();
            Collection glassFaces = new Collection();
            Collection cutoutFaces = new Collection();

            // Returns before any GL state is touched.
            if (Faces.Count == 0)
                return;

            foreach (CPolygon PolyRef in Faces)
            {
                // mDetail − 1 maps detail 1 to case 0 and detail 2 to case 1. Detail 3 and above,
                // and any value below 1, take the default branch.
                switch (mDetail - 1)
                {
                    case 0:
                        {
                            if (PolyRef.HasCutOut)
                            {
                                cutoutFaces.Add(PolyRef);
                            }
                            else
                            {
                                untexturedFaces.Add(PolyRef);
                            }

                            break;
                        }

                    case 1:
                        {
                            // pfFACE is tested before the cut-out check, so a flagged face that
                            // also has a cut-out still goes to DrawUnitFaces.
                            if ((PolyRef.Flags & modMain.pfFACE) > 0)
                            {
                                // Adding with a key throws on a duplicate key, so polygon IDs must
                                // be unique within one call. The helpers that remove faces as they
                                // draw them rely on these keys.
                                unitFaces.Add(PolyRef, PolyRef.ID);
                            }
                            else if (PolyRef.HasCutOut)
                            {
                                cutoutFaces.Add(PolyRef);
                            }
                            else if (Operators.CompareString(PolyRef.Graphic, "", true) != 0)
                            {
                                // At detail 2, any face with a graphic goes to the glass or
                                // graphic bucket; its texture is not used at this level.
                                if ((PolyRef.Flags & modMain.pfGLASS) > 0)
                                {
                                    glassFaces.Add(PolyRef, PolyRef.ID);
                                }
                                else
                                {
                                    graphicFaces.Add(PolyRef, PolyRef.ID);
                                }
                            }
                            else
                            {
                                untexturedFaces.Add(PolyRef);
                            }

                            break;
                        }

                    default:
                        {
                            if ((PolyRef.Flags & modMain.pfFACE) > 0)
                            {
                                unitFaces.Add(PolyRef, PolyRef.ID);
                            }
                            else if (PolyRef.HasCutOut)
                            {
                                cutoutFaces.Add(PolyRef);
                            }
                            else if (Operators.CompareString(PolyRef.Texture, "", true) == 0 && Operators.CompareString(PolyRef.Graphic, "", true) == 0)
                            {
                                // Neither a texture nor a graphic: drawn in flat colour.
                                untexturedFaces.Add(PolyRef);
                            }
                            else if (Operators.CompareString(PolyRef.Graphic, "", true) != 0 && Operators.CompareString(PolyRef.Texture, "", true) != 0)
                            {
                                // Both a texture and a graphic: DrawBlendedFaces multiplies the
                                // graphic over the texture.
                                blendedFaces.Add(PolyRef, PolyRef.ID);
                            }
                            else if (Operators.CompareString(PolyRef.Texture, "", true) == 0)
                            {
                                // Only a graphic is left here. Glass, masked and plain graphics
                                // are split so that each kind gets its own pass.
                                if ((PolyRef.Flags & modMain.pfGLASS) > 0)
                                {
                                    glassFaces.Add(PolyRef, PolyRef.ID);
                                }
                                else if ((PolyRef.Flags & modMain.pfMASK) > 0)
                                {
                                    maskedGraphicFaces.Add(PolyRef, PolyRef.ID);
                                }
                                else
                                {
                                    graphicFaces.Add(PolyRef, PolyRef.ID);
                                }
                            }
                            else
                            {
                                // Only a texture: DrawTexturedFaces draws these grouped by texture
                                // name.
                                texturedFaces.Add(PolyRef, PolyRef.ID);
                            }

                            break;
                        }
                }
            }

            // Flat faces are drawn at every detail level, before texturing is switched on.
            DrawUnTexturedFaces(untexturedFaces, Alpha);
            // The textured buckets are drawn only above detail 1, with GL_TEXTURE_2D enabled once
            // around all of them.
            if (mDetail > 1)
            {
                Gl.glEnable(Gl.GL_TEXTURE_2D);
                DrawTexturedFaces(texturedFaces, Alpha);
                DrawGraphicFaces(graphicFaces);
                DrawGraphicFaces(maskedGraphicFaces);
                DrawGlassFaces(glassFaces);
                DrawBlendedFaces(blendedFaces);
                DrawUnitFaces(unitFaces, Alpha, DisableReflection);
                Gl.glDisable(Gl.GL_TEXTURE_2D);
            }

            // Cut-outs come last, with texturing off again; DrawCutoutFaces enables it itself
            // where a face needs it.
            DrawCutoutFaces(cutoutFaces, Alpha);
        }

        /// <summary>
        /// Draws faces grouped by texture, so each texture is bound once per group. Each round
        /// takes the texture of the first remaining face (index 1, since VB collections are
        /// 1-based), draws every face using that name (compared case-insensitively), and removes
        /// those faces by ID. It repeats until the caller's collection is empty. With textures A,
        /// B, A, the first round binds A and draws faces 1 and 3, and the second round binds B and
        /// draws face 2. The first face's BrickTile value is used for its whole group.
        /// </summary>
        private void DrawTexturedFaces(Collection Faces, float Alpha = 1f)
        {
            string CurrentTexture;
            while (Faces.Count > 0)
            {
                CurrentTexture = ((CPolygon)Faces[1]).Texture;
                TM.BindTexture(CurrentTexture, CTextureManager.TextureType.ttNORMAL, -1, ((CPolygon)Faces[1]).BrickTile);
                foreach (CPolygon PolyRef in Faces)
                {
                    if (Operators.CompareString(PolyRef.Texture, CurrentTexture, true) == 0)
                    {
                        ToggleColor(PolyRef.Color, Alpha);
                        PolyRef.DrawTexture(false);
                        Faces.Remove(PolyRef.ID);
                    }
                }
            }
        }

        /// <summary>
        /// Same grouping as DrawTexturedFaces, keyed on the graphic name and without alpha. The
        /// passed collection is left empty.
        /// </summary>
        private void DrawGraphicFaces(Collection Faces)
        {
            string CurrentGraphic;
            while (Faces.Count > 0)
            {
                CurrentGraphic = ((CPolygon)Faces[1]).Graphic;
                TM.BindTexture(CurrentGraphic, CTextureManager.TextureType.ttNORMAL);
                foreach (CPolygon PolyRef in Faces)
                {
                    if (Operators.CompareString(PolyRef.Graphic, CurrentGraphic, true) == 0)
                    {
                        ToggleColor(PolyRef.Color);
                        PolyRef.DrawGraphic();
                        Faces.Remove(PolyRef.ID);
                    }
                }
            }
        }

        /// <summary>
        /// Draws every face in the bucket with the colour and graphic of the first face bound.
        /// Above detail 3, a weak specular (0.25, shininess 40) is switched on for the batch and
        /// off again afterwards.
        /// </summary>
        private void DrawGlassFaces(Collection Faces)
        {
            if (Faces.Count == 0)
                return;
            if (mDetail > 3)
            {
                EnableSpecular(0.25f, 40f);
            }

            ToggleColor(((CPolygon)Faces[1]).Color);
            TM.BindTexture(((CPolygon)Faces[1]).Graphic, CTextureManager.TextureType.ttNORMAL);
            foreach (CPolygon PolyRef in Faces)
                PolyRef.DrawGraphic();
            if (mDetail > 3)
            {
                DisableSpecular();
            }
        }

        /// <summary>
        /// Flat-coloured faces; ToggleColor skips the glColor call when consecutive faces share
        /// colour and alpha.
        /// </summary>
        private void DrawUnTexturedFaces(Collection Faces, float Alpha = 1f)
        {
            foreach (CPolygon PolyRef in Faces)
            {
                ToggleColor(PolyRef.Color, Alpha);
                PolyRef.DrawFace();
            }
        }

        /// <summary>
        /// Draws faces with holes in up to three steps per face. First the surface is drawn through
        /// its mask with depth writes off. Next, an optional graphic is multiplied onto it. Last,
        /// the full face is drawn again into depth only. Both the texture and the graphic layer
        /// need a detail level above 2.
        /// </summary>
        private void DrawCutoutFaces(Collection Faces, float Alpha = 1f)
        {
            if (Faces.Count == 0)
                return;
            foreach (CPolygon PolyRef in Faces)
            {
                // The colour passes write no depth; the face's depth is laid down only by the
                // colour-masked draw at the end.
                Gl.glDepthMask(false);
                // & on two bools evaluates both sides. Without a texture, or at detail 2 or below,
                // the mask is drawn untextured in the face colour.
                if (Operators.CompareString(PolyRef.Texture, "", true) != 0 & mDetail > 2)
                {
                    Gl.glEnable(Gl.GL_TEXTURE_2D);
                    TM.BindTexture(PolyRef.Texture, CTextureManager.TextureType.ttNORMAL, -1, PolyRef.BrickTile);
                    ToggleColor(PolyRef.Color, Alpha);
                    PolyRef.DrawMask(true);
                    Gl.glDisable(Gl.GL_TEXTURE_2D);
                }
                else
                {
                    ToggleColor(PolyRef.Color, Alpha);
                    PolyRef.DrawMask(false);
                }

                if (Operators.CompareString(PolyRef.Graphic, "", true) != 0 & mDetail > 2)
                {
                    Gl.glEnable(Gl.GL_TEXTURE_2D);
                    Gl.glEnable(Gl.GL_BLEND);
                    // Blend factors (ZERO, ONE_MINUS_SRC_COLOR) give dest · (1 − src). A texel of
                    // 0.25 leaves 75 % of the surface, white turns it black, and black leaves it
                    // unchanged. Lighting is off and the colour is white, so the texel reaches the
                    // blend as it is under GL_MODULATE.
                    Gl.glBlendFunc(Gl.GL_ZERO, Gl.GL_ONE_MINUS_SRC_COLOR);
                    Gl.glDisable(Gl.GL_LIGHTING);
                    TM.BindTexture(PolyRef.Graphic, CTextureManager.TextureType.ttNORMAL);
                    ToggleColor(vbWHITE);
                    PolyRef.DrawGraphic();
                    Gl.glDisable(Gl.GL_BLEND);
                    Gl.glDisable(Gl.GL_TEXTURE_2D);
                    Gl.glEnable(Gl.GL_LIGHTING);
                }

                // Depth writes back on, colour writes off: DrawFace records the face's depth so
                // that later geometry is hidden behind it.
                Gl.glDepthMask(true);
                Gl.glColorMask(false, false, false, false);
                ToggleColor(vbWHITE);
                PolyRef.DrawFace();
                Gl.glColorMask(true, true, true, true);
            }
        }

        /// <summary>
        /// For faces that have both a texture and a graphic. The texture is drawn first, lit in the
        /// face colour with depth writes off. The graphic is then multiplied over it with lighting
        /// off and the colour white, using dest · (1 − src) as in the cut-out pass. Depth comes
        /// only from the second draw, and SetupState's GL_LEQUAL lets it pass at the same depth.
        /// </summary>
        private void DrawBlendedFaces(Collection Faces)
        {
            if (Faces.Count == 0)
                return;
            foreach (CPolygon PolyRef in Faces)
            {
                Gl.glDepthMask(false);
                ToggleColor(PolyRef.Color);
                TM.BindTexture(PolyRef.Texture, CTextureManager.TextureType.ttNORMAL, -1, PolyRef.BrickTile);
                PolyRef.DrawTexture(false);
                Gl.glEnable(Gl.GL_BLEND);
                Gl.glBlendFunc(Gl.GL_ZERO, Gl.GL_ONE_MINUS_SRC_COLOR);
                Gl.glDisable(Gl.GL_LIGHTING);
                Gl.glDepthMask(true);
                ToggleColor(vbWHITE);
                TM.BindTexture(PolyRef.Graphic, CTextureManager.TextureType.ttNORMAL);
                PolyRef.DrawGraphic();
                Gl.glDisable(Gl.GL_BLEND);
                Gl.glEnable(Gl.GL_LIGHTING);
            }
        }

        /// <summary>
        /// Draws pfFACE faces in layers. First come two passes of the graphic, bound as ttBUMP and
        /// then as ttINVBUMP, with the second added on. Then comes the lit colour or texture.
        /// Masked faces then get a ttMASK layer with alpha testing, followed by a depth-only draw.
        /// Depth writes stay off until the mask test, so masked faces get their depth only from
        /// that final draw. DrawOtherReflectiveSurfaces sets DisableReflection, which turns off the
        /// reflective blend and the spot highlight.
        /// </summary>
        private void DrawUnitFaces(Collection Faces, float Alpha = 1f, bool DisableReflection = false)
        {
            if (Faces.Count == 0)
                return;
            // Fetched once for all faces, as the tint for masked glass layers.
            int glassColor = modMain.cMan.get_Colour(modMain.colType.colGLASS);
            foreach (CPolygon PolyRef in Faces)
            {
                Gl.glDepthMask(false);
                Gl.glDisable(Gl.GL_LIGHTING);
                // Reflective faces blend with (ONE, ONE_MINUS_SRC_COLOR), which gives src + dest ·
                // (1 − src), so whatever is already drawn there shows through the darker parts.
                if (PolyRef.Reflects & !DisableReflection)
                {
                    Gl.glEnable(Gl.GL_BLEND);
                    Gl.glBlendFunc(Gl.GL_ONE, Gl.GL_ONE_MINUS_SRC_COLOR);
                }

                // Lighting is off and the colour is white, so the bump texture arrives unscaled
                // apart from Alpha.
                ToggleColor(vbWHITE, Alpha);
                TM.BindTexture(PolyRef.Graphic, CTextureManager.TextureType.ttBUMP, PolyRef.DoorStyleIndex);
                PolyRef.DrawGraphic();
                // Additive blending: the ttINVBUMP pass, drawn with DrawGraphic(true), is summed
                // onto the first pass.
                Gl.glEnable(Gl.GL_BLEND);
                Gl.glBlendFunc(Gl.GL_ONE, Gl.GL_ONE);
                TM.BindTexture(PolyRef.Graphic, CTextureManager.TextureType.ttINVBUMP, PolyRef.DoorStyleIndex);
                PolyRef.DrawGraphic(true);
                Gl.glEnable(Gl.GL_LIGHTING);
                // (ONE, ZERO) makes the blended result equal to the incoming colour, so the colour
                // pass below replaces what lies under it while blending stays enabled until after
                // that pass.
                Gl.glBlendFunc(Gl.GL_ONE, Gl.GL_ZERO);
                // Unmasked faces write depth during the colour pass; masked faces leave it to the
                // depth-only draw at the end of the mask block.
                if ((PolyRef.Flags & modMain.pfMASK) == 0)
                {
                    Gl.glDepthMask(true);
                }

                // The spot highlight needs detail above 3, a face with pfSHOW_SPOTS and
                // DisableReflection off. It sets specular intensity 200 with shininess 128, GL's
                // maximum, and an ambient material of the face colour at alpha 0.5. The matching
                // block at the end of the loop resets both.
                if (mDetail > 3 & !DisableReflection & (PolyRef.Flags & modMain.pfSHOW_SPOTS) > 0)
                {
                    EnableSpecular(200f, 128f);
                    {
                        var withBlock = PolyRef;

                        float[] arrReflectanceColour2 = new float[] {
                            modFunctions.GetRed(withBlock.Color) / 255f,
                            modFunctions.GetGreen(withBlock.Color) / 255f,
                            modFunctions.GetBlue(withBlock.Color) / 255f,
                            0.5f
                        };

                        Gl.glMaterialfv(Gl.GL_FRONT, Gl.GL_AMBIENT, ref arrReflectanceColour2[0]);
                    }
                }

                ToggleColor(PolyRef.Color, Alpha);
                // | evaluates both operands. Without a texture, or below detail 3, the face is
                // drawn untextured, with GL_TEXTURE_2D off just for this draw and back on for the
                // caller. This comparison is case-sensitive, which makes no difference against the
                // empty string.
                if (Operators.CompareString(PolyRef.Texture, "", false) == 0 | mDetail < 3)
                {
                    Gl.glDisable(Gl.GL_TEXTURE_2D);
                    PolyRef.DrawFace();
                    Gl.glEnable(Gl.GL_TEXTURE_2D);
                }
                else
                {
                    TM.BindTexture(PolyRef.Texture, CTextureManager.TextureType.ttNORMAL, -1, PolyRef.BrickTile);
                    PolyRef.DrawTexture(false);
                }

                Gl.glDisable(Gl.GL_BLEND);
                // The mask layer is drawn with alpha testing, so only texels that pass
                // SetupState's GL_GREATER 0.5 test are drawn.
                if ((PolyRef.Flags & modMain.pfMASK) > 0)
                {
                    Gl.glEnable(Gl.GL_ALPHA_TEST);
                    TM.BindTexture(PolyRef.Graphic, CTextureManager.TextureType.ttMASK, PolyRef.DoorStyleIndex);
                    // Glass masks use the glass colour, with a weak specular above detail 3.
                    // Mirror masks reset the colour to white at the face's alpha. Other masks keep
                    // the face colour.
                    if ((PolyRef.Flags & modMain.pfGLASS) > 0)
                    {
                        if (mDetail > 3)
                        {
                            EnableSpecular(0.25f, 40f);
                        }

                        ToggleColor(glassColor);
                        PolyRef.DrawGraphic();
                        if (mDetail > 3)
                        {
                            DisableSpecular();
                        }
                    }
                    else
                    {
                        if ((PolyRef.Flags & modMain.pfMIRROR) > 0)
                        {
                            ToggleColor(vbWHITE, Alpha);
                        }

                        PolyRef.DrawGraphic();
                    }

                    // With the mask drawn, depth writes go back on and the whole face is drawn
                    // into depth only, with colour writes off.
                    Gl.glDisable(Gl.GL_ALPHA_TEST);
                    Gl.glDepthMask(true);
                    Gl.glColorMask(false, false, false, false);
                    PolyRef.DrawFace();
                    Gl.glColorMask(true, true, true, true);
                }

                // Same condition as the one that enabled the highlight: undo the specular and set
                // the ambient material back to black.
                if (mDetail > 3 & !DisableReflection & (PolyRef.Flags & modMain.pfSHOW_SPOTS) > 0)
                {
                    DisableSpecular();
                    Gl.glMaterialfv(Gl.GL_FRONT, Gl.GL_AMBIENT, ref Black[0]);
                }
            }
        }

        /// <summary>
        /// Adds a specular highlight to the receiving surface of a shadow pass. BuildShadows calls
        /// it with depth testing off and the stencil set to pass only where the value is still 1
        /// and to zero it on every outcome. After the shadows, that leaves 1 only on the unshadowed
        /// part. With Shine 0, every tile or splashback in pgon's plane is highlighted at intensity
        /// 0.25; otherwise pgon itself is highlighted at 0.35.
        /// </summary>
        private void DrawShinyFace(CPolygon pgon)
        {
            Collection ClipFaces = new Collection();
            {
                var withBlock3 = pgon;

                float intensity;

                if (withBlock3.Shine == 0)
                {
                    foreach (CPolygon PolyRef in modMain.Scene.Faces)
                    {
                        {
                            var withBlock = PolyRef;
                            // | binds tighter than &&, so this reads as (tiles or splashback) and
                            // in the same plane as pgon.
                            if (withBlock.FaceType == CPolygon.FaceTypeEnum.ftTILES | withBlock.FaceType == CPolygon.FaceTypeEnum.ftSPLASHBACK && SamePlane(PolyRef, pgon))
                            {
                                ClipFaces.Add(PolyRef);
                                // Each window, door or light face in pgon's plane is drawn with
                                // colour writes off. Under the shadow pass's stencil op, this
                                // zeroes the stencil there, so no highlight lands on those faces.
                                foreach (CPolygon CheckRef in modMain.Scene.Faces)
                                {
                                    {
                                        var withBlock2 = CheckRef;
                                        if (withBlock2.FaceType == CPolygon.FaceTypeEnum.ftWINDOOR | withBlock2.FaceType == CPolygon.FaceTypeEnum.ftLIGHT && SamePlane(CheckRef, pgon))
                                        {
                                            Gl.glColorMask(false, false, false, false);
                                            CheckRef.DrawFace();
                                            Gl.glColorMask(true, true, true, true);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    ClipFaces.Add(pgon);
                }

                // No coplanar tiles or splashbacks, so there is nothing to highlight.
                if (ClipFaces.Count == 0)
                    return;
                // Pushing colour-buffer and lighting state means the additive blend and the
                // lighting switch revert to the shadow pass's settings at the pop.
                Gl.glPushAttrib(Gl.GL_COLOR_BUFFER_BIT | Gl.GL_LIGHTING_BIT);
                Gl.glBlendFunc(Gl.GL_ONE, Gl.GL_ONE);
                Gl.glEnable(Gl.GL_LIGHTING);
                // IIf evaluates both values and returns an object, hence the conversion: 0.25 when
                // Shine is 0, 0.35 otherwise.
                intensity = Conversions.ToSingle(Interaction.IIf(withBlock3.Shine == 0, 0.25f, 0.35f));
                EnableSpecular(intensity, 30f);
                // Blending with GL_ONE, GL_ONE adds the lit, tessellated faces onto the pixels
                // already there.
                foreach (CPolygon ClipRef in ClipFaces)
                    ClipRef.DrawTess(3);
                Gl.glPopAttrib();
                DisableSpecular();
            }
        }

        /// <summary>
        /// Creates the scene, loads textures and compiles every display list for the context that
        /// is current now. A glCallList recorded while compiling is resolved only when the outer
        /// list runs. This lets ReflectionList call ModelList, LegsList and HandlesList, and lets
        /// the shadow lists call LegList, even though those are compiled later. fEnhance forces
        /// detail 5 without mipmaps and builds nine soft-shadow lists; otherwise detail comes from
        /// Def.Detail3D and a single hard-shadow list is built above detail 3.
        /// </summary>
        private void BuildScene(bool fEnhance)
        {
            // Rnd(-1) followed by Randomize(seed) restarts VB's generator, so the same mSeed
            // yields the same sequence of Rnd values in every build.
            VBMath.Rnd(-1f);
            VBMath.Randomize(mSeed);
            // Fresh scene and face-builder objects are stored in modMain before Room.Create3D
            // runs; both are cleared again at the end of the build.
            modMain.Scene = new CScene();
            modMain.FaceBuilder = new CFaceBuilder();
            modMain.Room.Create3D();
            if (fEnhance)
            {
                mDetail = 5;
                // Enhanced renders load their textures without mipmaps.
                TM.UseMipMap = false;
            }
            else
            {
                mDetail = modMain.Def.Detail3D;
                TM.UseMipMap = true;
            }

            // Textures for this detail level are loaded into TM, which belongs to the current
            // context.
            TM.LoadAllTextures(mDetail);

            Gl.glNewList((int)DisplayLists.RoomList, Gl.GL_COMPILE);
            RenderRoom();
            Gl.glEndList();
            if (mDetail == 5)
            {
                // Reflections are compiled only at detail 5. Below that, RenderRoom and the other
                // render methods keep reflective faces in RoomList instead.
                Gl.glNewList((int)DisplayLists.ReflectionList, Gl.GL_COMPILE);
                RenderReflections();
                RenderMirrors();
                RenderOvenGlass();
                Gl.glEndList();
            }

            // Enhanced builds compile the nine lists from ShadowList to ShadowList + 8, one per
            // light position; otherwise one hard-shadow list is built above detail 3.
            if (fEnhance)
            {
                BuildSoftShadows();
            }
            else if (mDetail > 3)
            {
                // Hard shadows are projected from the main light position.
                modMain.Point3D LP;
                LP.X = mLightPos[0L];
                LP.Y = mLightPos[1L];
                LP.Z = mLightPos[2L];
                Gl.glNewList((int)DisplayLists.ShadowList, Gl.GL_COMPILE);
                BuildShadows(ref LP);
                Gl.glEndList();
            }

            // The shine and spot passes need detail above 3.
            if (mDetail > 3)
            {
                Gl.glNewList((int)DisplayLists.ShineList, Gl.GL_COMPILE);
                RenderShine();
                RenderSpots();
                Gl.glEndList();
            }

            if (mDetail > 1)
            {
                string HandleFilename;
                // Loads the door handle model under the fixed DoorHandleList id whenever a door
                // handle index is set.
                if (modMain.cMan.DoorHandleIndex > 0)
                {
                    Gl.glNewList((int)DisplayLists.DoorHandleList, Gl.GL_COMPILE);
                    HandleFilename = "\\Models\\" + modMain.Def.HandleStyle(modMain.cMan.DoorHandleIndex) + ".3dm";
                    Load3DFile(HandleFilename);
                    Gl.glEndList();
                }

                // When drawer and door share a handle index, the door list is reused instead of
                // loading the same model again.
                if (modMain.cMan.DrawerHandleIndex == modMain.cMan.DoorHandleIndex)
                {
                    DrawerHandleList = (int)DisplayLists.DoorHandleList;
                }
                else if (modMain.cMan.DrawerHandleIndex > 0)
                {
                    // A separate drawer-handle list at id 13, loaded from the drawer's own handle
                    // style.
                    DrawerHandleList = 13;
                    Gl.glNewList(DrawerHandleList, Gl.GL_COMPILE);
                    HandleFilename = "\\Models\\" + modMain.Def.HandleStyle(modMain.cMan.DrawerHandleIndex) + ".3dm";
                    Load3DFile(HandleFilename);
                    Gl.glEndList();
                }

                if (modMain.Scene.HasSmallHandle())
                {
                    Gl.glNewList((int)DisplayLists.SmallHandleList, Gl.GL_COMPILE);
                    HandleFilename = "\\Models\\Round.3dm";
                    Load3DFile(HandleFilename);
                    Gl.glEndList();
                }

                if (modMain.Scene.HasDefaultHandle())
                {
                    Gl.glNewList((int)DisplayLists.DefaultHandleList, Gl.GL_COMPILE);
                    HandleFilename = "\\Models\\Knob.3dm";
                    Load3DFile(HandleFilename);
                    Gl.glEndList();
                }

                // Add rod to display list
                Gl.glNewList((int)DisplayLists.Default2HandleList, Gl.GL_COMPILE);
                HandleFilename = "\\Models\\Rod.3dm";
                Load3DFile(HandleFilename);
                Gl.glEndList();

                // Compiled only above detail 1, which matches the check in CallLists. It calls the
                // handle model lists compiled just above.
                Gl.glNewList((int)DisplayLists.HandlesList, Gl.GL_COMPILE);
                BuildHandleList();
                Gl.glEndList();
            }

            if (mDetail > 3)
            {
                // Handle shadows are built only above detail 3, the same condition CallLists uses
                // to play them.
                Gl.glNewList((int)DisplayLists.HandleShadowList, Gl.GL_COMPILE);
                BuildHandleShadows();
                Gl.glEndList();
            }

            // ModelList and GlassList are built at every detail level; the leg lists are built
            // only when the scene has legs.
            Gl.glNewList((int)DisplayLists.ModelList, Gl.GL_COMPILE);
            RenderModels();
            Gl.glEndList();
            if (modMain.Scene.Legs.Count > 0)
            {
                Gl.glNewList((int)DisplayLists.LegList, Gl.GL_COMPILE);
                Load3DFile("\\Models\\Leg.3dm");
                Gl.glEndList();
                Gl.glNewList((int)DisplayLists.LegsList, Gl.GL_COMPILE);
                BuildLegList();
                Gl.glEndList();
            }

            Gl.glNewList((int)DisplayLists.GlassList, Gl.GL_COMPILE);
            RenderGlass();
            Gl.glEndList();

            // Restores the configured detail, since an enhanced build ran at 5, and drops the
            // scene. From here on, frames draw from the compiled lists alone.
            mDetail = modMain.Def.Detail3D;
            modMain.Scene = null;
            modMain.FaceBuilder = null;
        }

        /// <summary>
        /// Frees the textures and lists 1 to 100 while the window context is still current, since
        /// both belong to it. It then unbinds the context before releasing the device context and
        /// deleting the context. TM is null afterwards, so nothing can be drawn until a new Init.
        /// </summary>
        public void CleanUp()
        {
            TM.Cleanup();
            TM = null;
            Gl.glFlush();
            Gl.glDeleteLists(1, 100);
            Wgl.wglMakeCurrent(IntPtr.Zero, IntPtr.Zero);
            User.ReleaseDC(mHWND, mHDC);
            Wgl.wglDeleteContext(mHRC);
        }

        /// <summary>
        /// Derives grey light levels from the settings. Ambient is Def.Ambient / 10, and diffuse
        /// takes Def.Diffuse tenths of what ambient leaves. With Ambient 3 and Diffuse 8, ambient
        /// is 0.3 and diffuse is (1 − 0.3) · 8 / 10 = 0.56. The two sum to at most 1 while
        /// Def.Diffuse is at most 10 and ambient at most 1.
        /// </summary>
        private void InitialiseLightingValues()
        {
            float Ambient = modMain.Def.Ambient / 10f;
            float Diffuse = ((1f - Ambient) * modMain.Def.Diffuse) / 10f;
            glfLightAmbient[0L] = Ambient;
            glfLightAmbient[1L] = Ambient;
            glfLightAmbient[2L] = Ambient;
            glfLightAmbient[3L] = 1f;
            glfLightDiffuse[0L] = Diffuse;
            glfLightDiffuse[1L] = Diffuse;
            glfLightDiffuse[2L] = Diffuse;
            glfLightDiffuse[3L] = 1f;
        }

        /// <summary>
        /// Builds the matrix that flattens geometry onto ShadowPlane along rays from LightPos: M =
        /// (plane · light) · I − light ⊗ plane. The first index is the column, because
        /// glMultMatrixf reads the 16 floats column by column and a C# [4,4] array is stored row by
        /// row. For the plane y = 0 and a light at (0, 100, 0), dot is 100. The point (10, 50, 0)
        /// then becomes (1000, 0, 0, 50), that is (20, 0, 0), where the ray from the light meets
        /// the floor.
        /// </summary>
        private void ShadowMatrix(ref float[,] shadowMat, modMain.Plane3D ShadowPlane, float[] LightPos)
        {
            float dot = (float)(ShadowPlane.a * LightPos[0L] + ShadowPlane.B * LightPos[1L] + ShadowPlane.c * LightPos[2L] + ShadowPlane.D * LightPos[3L]);
            shadowMat[0L, 0L] = (float)(dot - LightPos[0L] * ShadowPlane.a);
            shadowMat[1L, 0L] = (float)(0.0d - LightPos[0L] * ShadowPlane.B);
            shadowMat[2L, 0L] = (float)(0.0d - LightPos[0L] * ShadowPlane.c);
            shadowMat[3L, 0L] = (float)(0.0d - LightPos[0L] * ShadowPlane.D);
            shadowMat[0L, 1L] = (float)(0.0d - LightPos[1L] * ShadowPlane.a);
            shadowMat[1L, 1L] = (float)(dot - LightPos[1L] * ShadowPlane.B);
            shadowMat[2L, 1L] = (float)(0.0d - LightPos[1L] * ShadowPlane.c);
            shadowMat[3L, 1L] = (float)(0.0d - LightPos[1L] * ShadowPlane.D);
            shadowMat[0L, 2L] = (float)(0.0d - LightPos[2L] * ShadowPlane.a);
            shadowMat[1L, 2L] = (float)(0.0d - LightPos[2L] * ShadowPlane.B);
            shadowMat[2L, 2L] = (float)(dot - LightPos[2L] * ShadowPlane.c);
            shadowMat[3L, 2L] = (float)(0.0d - LightPos[2L] * ShadowPlane.D);
            shadowMat[0L, 3L] = (float)(0.0d - LightPos[3L] * ShadowPlane.a);
            shadowMat[1L, 3L] = (float)(0.0d - LightPos[3L] * ShadowPlane.B);
            shadowMat[2L, 3L] = (float)(0.0d - LightPos[3L] * ShadowPlane.c);
            shadowMat[3L, 3L] = (float)(dot - LightPos[3L] * ShadowPlane.D);
        }

        /// <summary>
        /// Builds the mirror matrix I − 2nnᵀ, with translation −2Dn, for the plane ax + By + cz + D
        /// = 0. It is stored column first like ShadowMatrix and is a true reflection only when (a,
        /// B, c) has unit length. For y − 5 = 0 (B = 1, D = −5), y maps to −y + 10, so a point at y
        /// = 7 lands at y = 3.
        /// </summary>
        private void ReflectionMatrix(ref float[,] M, modMain.Plane3D Plane)
        {
            float a2 = (float)(Plane.a * Plane.a);
            float ab = (float)(Plane.a * Plane.B);
            float ac = (float)(Plane.a * Plane.c);
            float ad = (float)(Plane.a * Plane.D);
            float b2 = (float)(Plane.B * Plane.B);
            float bc = (float)(Plane.B * Plane.c);
            float bd = (float)(Plane.B * Plane.D);
            float c2 = (float)(Plane.c * Plane.c);
            float cd = (float)(Plane.c * Plane.D);
            M[0L, 0L] = 1f - (2f * a2);
            M[1L, 0L] = -(2f * ab);
            M[2L, 0L] = -(2f * ac);
            M[3L, 0L] = -(2f * ad);
            M[0L, 1L] = -(2f * ab);
            M[1L, 1L] = 1f - (2f * b2);
            M[2L, 1L] = -(2f * bc);
            M[3L, 1L] = -(2f * bd);
            M[0L, 2L] = -(2f * ac);
            M[1L, 2L] = -(2f * bc);
            M[2L, 2L] = 1f - (2f * c2);
            M[3L, 2L] = -(2f * cd);
            M[0L, 3L] = 0f;
            M[1L, 3L] = 0f;
            M[2L, 3L] = 0f;
            M[3L, 3L] = 1f;
        }

        /// <summary>
        /// Sets the current colour from a colour value and an alpha, skipping the call when both
        /// match the last ones sent; fForce sends it regardless. Forcing matters at the start of a
        /// display list, because the cache reflects calls made during compilation, not the colour
        /// GL holds at playback. Channels are scaled from 0–255 to 0–1, so 255 becomes 1.0 and 128
        /// about 0.502. Alpha 1 uses glColor3f, which also sets alpha to 1.
        /// </summary>
        private void ToggleColor(int Color, float Alpha = 1f, bool fForce = false)
        {
            if (Color != lastColor | Alpha != lastAlpha | fForce)
            {
                lastColor = Color;
                lastAlpha = Alpha;
                float R = modFunctions.GetRed(Color) / 255f;
                float G = modFunctions.GetGreen(Color) / 255f;
                float B = modFunctions.GetBlue(Color) / 255f;
                if (Alpha == 1f)
                {
                    Gl.glColor3f(R, G, B);
                }
                else
                {
                    Gl.glColor4f(R, G, B, Alpha);
                }
            }
        }

        /// <summary>
        /// SetupView applies this translation before any rotation, so the step follows the view
        /// direction whatever the angles. A positive D brings the scene nearer, for example from
        /// Init's −wb to −wb + D.
        /// </summary>
        public void WalkForward(float D)
        {
            viewInfo.CameraPos[2L] = viewInfo.CameraPos[2L] + D;
            Update();
        }

        /// <summary>
        /// Same eye-space translation, along X; redraws at once.
        /// </summary>
        public void PanRight(float D)
        {
            viewInfo.CameraPos[0L] = viewInfo.CameraPos[0L] + D;
            Update();
        }

        /// <summary>
        /// Same eye-space translation, along Y; redraws at once.
        /// </summary>
        public void PanUp(float D)
        {
            viewInfo.CameraPos[1L] = viewInfo.CameraPos[1L] + D;
            Update();
        }

        /// <summary>
        /// Binds OpenGL to the picture box and draws the first frame. The context must be current
        /// before SetupState and BuildScene issue GL calls. ModelPos receives CP, the point the
        /// view turns about. The main light comes from Room.LightPos, and the camera starts wb
        /// units back along Z. The texture manager created here is kept as TM_Screen for the window
        /// context.
        /// </summary>
        internal void Init(PictureBox pb, modMain.Point3D CP, float wb, CViewInfo viewInfo)
        {
            this.viewInfo = viewInfo;
            mHWND = pb.Handle;
            mHDC = User.GetDC(mHWND);
            mWidth = pb.ClientRectangle.Width;
            mHeight = pb.ClientRectangle.Height;
            // Width over height of the client area: 800 × 600 gives 1.333.
            mAspect = mWidth / (double)mHeight;
            mHRC = SetupRC(mHDC, false);
            Wgl.wglMakeCurrent(mHDC, mHRC);
            viewInfo.ModelPos[0L] = CP.X;
            viewInfo.ModelPos[1L] = CP.Y;
            viewInfo.ModelPos[2L] = CP.Z;
            mLightPos[0L] = modMain.Room.LightPos.X;
            mLightPos[1L] = modMain.Room.LightPos.Y;
            mLightPos[2L] = modMain.Room.LightPos.Z;
            mLightPos[3L] = 1f;
            viewInfo.CameraPos[2L] = -wb;
            mFOV = 45.0d;
            mNear = 1000.0d;
            mFar = 50000.0d;
            InitialiseLightingValues();
            SetupState();
            // The current second is 0 to 59, so the seed runs from 1 to 60.
            mSeed = DateAndTime.Now.Second + 1;
            TM_Screen = new CTextureManager();
            TM = TM_Screen;
            BuildScene(false);
            // Lets pending window messages run before the first frame is drawn.
            Application.DoEvents();
            Update();
        }

        /// <summary>
        /// Adds to the horizontal angle and keeps it inside (−360, 360) using C#'s remainder, whose
        /// sign follows the dividend. 350 + 20 gives 10, and −350 − 20 gives −10.
        /// </summary>
        public void RotateH(float rotAngle)
        {
            viewInfo.AngleH = (viewInfo.AngleH + rotAngle) % 360f;
            Update();
        }

        /// <summary>
        /// Same for the vertical angle, which SetupView applies as the rotation about X.
        /// </summary>
        public void RotateV(float rotAngle)
        {
            viewInfo.AngleV = (viewInfo.AngleV + rotAngle) % 360f;
            Update();
        }

        /// <summary>
        /// Renders an enhanced image 2048 pixels wide, with the height taken from the window aspect
        /// (2048 / 1.333 = 1536), saves it through CDib and frees it.
        /// </summary>
        public void SaveBitmap()
        {
            CDib ScrDib;
            ScrDib = CreateEnhancedDib(2048, (int)Math.Round(2048d / mAspect), true);
            ScrDib.SaveBitmap();
            ScrDib.CleanUp();
        }

        /// <summary>
        /// Sets the GL state that every list and frame relies on, once per context. This covers
        /// lighting from the two light arrays, colour material so that glColor drives ambient and
        /// diffuse, and a GL_LEQUAL depth test so repeated passes over the same geometry still
        /// pass. It also sets culling of clockwise faces, modulated texturing, and the 0.5 alpha
        /// threshold used wherever GL_ALPHA_TEST is on. It reads glfLightAmbient and
        /// glfLightDiffuse, so it must run after InitialiseLightingValues.
        /// </summary>
        private void SetupState()
        {
            //// Ambient light
            Gl.glLightModelfv(Gl.GL_LIGHT_MODEL_AMBIENT, ref glfLightAmbient[0]);

            // Diffuse light
            Gl.glLightfv(Gl.GL_LIGHT0, Gl.GL_DIFFUSE, ref glfLightDiffuse[0]);

            // Allow colour changes without lighting calculations
            Gl.glEnable(Gl.GL_LIGHTING);
            Gl.glEnable(Gl.GL_LIGHT0);
            Gl.glEnable(Gl.GL_COLOR_MATERIAL);
            Gl.glColorMaterial(Gl.GL_FRONT, Gl.GL_AMBIENT_AND_DIFFUSE);
            Gl.glEnable(Gl.GL_DEPTH_TEST);
            Gl.glFrontFace(Gl.GL_CCW);
            Gl.glEnable(Gl.GL_CULL_FACE);
            Gl.glPolygonMode(Gl.GL_FRONT, Gl.GL_FILL);
            Gl.glShadeModel(Gl.GL_SMOOTH);
            Gl.glHint(Gl.GL_PERSPECTIVE_CORRECTION_HINT, Gl.GL_NICEST);
            Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_WRAP_S, Gl.GL_REPEAT);
            Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_WRAP_T, Gl.GL_REPEAT);
            Gl.glTexEnvi(Gl.GL_TEXTURE_ENV, Gl.GL_TEXTURE_ENV_MODE, Gl.GL_MODULATE);

            // Setup Alpha Testing
            Gl.glAlphaFunc(Gl.GL_GREATER, 0.5f);
            Gl.glDepthFunc(Gl.GL_LEQUAL);
            // Sets mfRADEON for the polygon offsets used in the shadow and spot passes.
            PullImplementationInfo();
        }

        /// <summary>
        /// Loads the projection from the four projection fields, then builds the modelview from
        /// viewInfo. The order is: translate by CameraPos, rotate AngleV about X and AngleH about
        /// Y, then move ModelPos to the origin. The model therefore turns about ModelPos while the
        /// camera offset acts in eye space.
        /// </summary>
        private void SetupView()
        {
            //// Setup our viewing frustrum
            Gl.glMatrixMode(Gl.GL_PROJECTION);
            Gl.glLoadIdentity();
            Glu.gluPerspective(mFOV, mAspect, mNear, mFar);

            Gl.glMatrixMode(Gl.GL_MODELVIEW);
            Gl.glLoadIdentity();
            float[] position = new float[] {
                0f,
                0f,
                0f,
                1f
            };
            // Set while the modelview is still the identity, so LIGHT1 sits at the eye. LIGHT0 is
            // placed at the end, after the view transform, so it stays fixed in the room.
            Gl.glLightfv(Gl.GL_LIGHT1, Gl.GL_POSITION, ref position[0]);
            Gl.glTranslatef(viewInfo.CameraPos[0L], viewInfo.CameraPos[1L], viewInfo.CameraPos[2L]);
            Gl.glRotatef(viewInfo.AngleV, 1f, 0f, 0f);
            Gl.glRotatef(viewInfo.AngleH, 0f, 1f, 0f);
            Gl.glTranslatef(-viewInfo.ModelPos[0L], -viewInfo.ModelPos[1L], -viewInfo.ModelPos[2L]);

            UpdateLightPos();
        }

        /// <summary>
        /// Picks a pixel format for the window: double-buffered RGBA at modMain.ColorDepth() bits,
        /// with 16-bit depth and an 8-bit stencil for the shadow and reflection passes. With
        /// Def.UseHW, ChoosePixelFormat's match is used when it finds one. Otherwise the formats
        /// are walked from index 1 and the first that CheckPFD accepts is returned, or 0 when none
        /// is accepted.
        /// </summary>
        private int GetFormat(IntPtr hdc)
        {
            int pixelFormat = 0;
            Gdi.PIXELFORMATDESCRIPTOR P = new Gdi.PIXELFORMATDESCRIPTOR();
            P.nSize = Conversions.ToShort(Strings.Len(P));
            P.nVersion = 1;
            P.dwFlags = Gdi.PFD_DRAW_TO_WINDOW | Gdi.PFD_SUPPORT_OPENGL | Gdi.PFD_DOUBLEBUFFER;
            P.iPixelType = Gdi.PFD_TYPE_RGBA;
            P.cColorBits = (byte)modMain.ColorDepth();
            P.cDepthBits = 16;
            P.cStencilBits = 8;
            P.cAccumBits = 0;
            P.iLayerType = Gdi.PFD_MAIN_PLANE;

            Gl.glGetError();

            if (modMain.Def.UseHW)
            {
                pixelFormat = Gdi.ChoosePixelFormat(hdc, ref P);
                if (pixelFormat > 0)
                    return pixelFormat;
            }

            // wglDescribePixelFormat returns the highest format index for the device context and
            // fills P for index 1; the loop then overwrites P for each index.
            int formatCount = Wgl.wglDescribePixelFormat(hdc, 1, Strings.Len(P), ref P);

            for (int i = 1; i <= formatCount; i++)
            {
                Wgl.wglDescribePixelFormat(hdc, i, Strings.Len(P), ref P);
                if (CheckPFD(P))
                {
                    pixelFormat = i;
                    break;
                }
            }

            return pixelFormat;
        }

        /// <summary>
        /// Accepts only formats of the generic, non-accelerated implementation: PFD_GENERIC_FORMAT
        /// set and PFD_GENERIC_ACCELERATED clear. It also requires window drawing, OpenGL support,
        /// double buffering, RGBA on the main plane, and exactly 16 depth bits and 8 stencil bits.
        /// A format with 24 depth bits is rejected, even though it holds more.
        /// </summary>
        private bool CheckPFD(Gdi.PIXELFORMATDESCRIPTOR pfd)
        {
            int RequiredFlags = Gdi.PFD_DRAW_TO_WINDOW | Gdi.PFD_SUPPORT_OPENGL | Gdi.PFD_DOUBLEBUFFER | Gdi.PFD_GENERIC_FORMAT;
            bool Suitable = false;
            if ((pfd.dwFlags & RequiredFlags) == RequiredFlags && (pfd.dwFlags & Gdi.PFD_GENERIC_ACCELERATED) <= 0 && pfd.iPixelType == Gdi.PFD_TYPE_RGBA && pfd.iLayerType == Gdi.PFD_MAIN_PLANE && pfd.cDepthBits == 16 && pfd.cStencilBits == 8)
            {
                Suitable = true;
            }

            return Suitable;
        }

        /// <summary>
        /// Requests a format that draws into a bitmap with GDI support, with 24-bit RGBA, 16-bit
        /// depth, 8-bit stencil and a 64-bit accumulation buffer for the averaged passes. It asks
        /// for no double buffering. Whatever ChoosePixelFormat returns is passed on, and SetupRC
        /// skips SetPixelFormat when it is 0.
        /// </summary>
        private int GetFormatBMP(IntPtr hdc)
        {
            Gdi.PIXELFORMATDESCRIPTOR P = new Gdi.PIXELFORMATDESCRIPTOR();
            int pixelFormat;
            P.nSize = Conversions.ToShort(Strings.Len(P));
            P.nVersion = 1;
            P.dwFlags = Gdi.PFD_DRAW_TO_BITMAP | Gdi.PFD_SUPPORT_OPENGL | Gdi.PFD_SUPPORT_GDI;
            P.iPixelType = Gdi.PFD_TYPE_RGBA;
            P.cColorBits = 24;
            P.cDepthBits = 16;
            P.cStencilBits = 8;
            P.cAccumBits = 64;
            P.iLayerType = Gdi.PFD_MAIN_PLANE;
            pixelFormat = Gdi.ChoosePixelFormat(hdc, ref P);
            return pixelFormat;
        }

        /// <summary>
        /// Chooses a bitmap or window pixel format, sets it on hdc and creates a context. A format
        /// of 0 skips SetPixelFormat, and a failed SetPixelFormat is only logged with the Win32
        /// error code. In both cases wglCreateContext is still called and its handle is returned.
        /// </summary>
        private IntPtr SetupRC(IntPtr hdc, bool fBitmap)
        {
            Gdi.PIXELFORMATDESCRIPTOR P = new Gdi.PIXELFORMATDESCRIPTOR();
            int pixelFormat;
            IntPtr hRC;
            if (fBitmap)
            {
                pixelFormat = GetFormatBMP(hdc);
            }
            else
            {
                pixelFormat = GetFormat(hdc);
            }

            modMain.LogMessage("PixelFormat = " + pixelFormat.ToString());

            bool bResult;
            if (pixelFormat != 0)
            {
                bResult = Gdi.SetPixelFormat(hdc, pixelFormat, ref P);
                if (bResult == false)
                {
                    // Reading Err().LastDllError is wrapped, so any exception while logging is
                    // swallowed.
                    try
                    {
                        modMain.LogMessage("SetPixelFormat Error: " + Information.Err().LastDllError.ToString());
                    }
                    catch (Exception ex)
                    {
                        ProjectData.SetProjectError(ex);
                        ProjectData.ClearProjectError();
                    }
                }
                else
                {
                    modMain.LogMessage("SetPixelFormat Success");
                }
            }

            hRC = Wgl.wglCreateContext(hdc);
            return hRC;
        }

        private void BuildHandleList()
        {
            // Note the gold handle always get default shininess regardless of fixture
            // value, otherwise it looks dead.

            EnableSpecular(0.35f, 40f);
            // Forced, so that the glColor call is recorded into HandlesList even when the cache
            // already holds this colour. The specular set above stays on through AddWCHandles and
            // is cleared after it.
            ToggleColor(modMain.cMan.get_Colour(modMain.colType.colUHANDLE), fForce: true);
            foreach (CPoint handle in modMain.Scene.HandlesCol)
                AddHandle(handle);
            AddWCHandles();
            DisableSpecular();
        }

        /// <summary>
        /// Draws one handle by calling an already compiled model list at the handle's point; push
        /// and pop keep its translation and rotations from reaching the next handle. Rotations are
        /// applied negated, about Y first and then about Z. The choice goes in order: UseDefault
        /// picks the rod (Small) or the knob, Drawer picks DrawerHandleList, Small picks the round
        /// handle, and anything else gets the door handle. BuildHandleShadows calls it under a
        /// shadow matrix, so the same placement is flattened onto a plane.
        /// </summary>
        private void AddHandle(CPoint handle)
        {
            {
                var withBlock = handle;

                Gl.glPushMatrix();

                Gl.glTranslatef(withBlock.X, withBlock.Y, withBlock.Z);

                if (withBlock.Ay != 0f)
                    Gl.glRotatef(-withBlock.Ay, 0f, 1f, 0f);
                if (withBlock.Az != 0f)
                    Gl.glRotatef(-withBlock.Az, 0f, 0f, 1f);

                if (withBlock.UseDefault)
                {
                    if (withBlock.Small)
                    {
                        Gl.glCallList((int)DisplayLists.Default2HandleList);
                    }
                    else
                    {
                        Gl.glCallList((int)DisplayLists.DefaultHandleList);
                    }
                }
                else if (withBlock.Drawer)
                {
                    Gl.glCallList(DrawerHandleList);
                }
                else if (withBlock.Small)
                {
                    Gl.glCallList((int)DisplayLists.SmallHandleList);
                }
                else
                {
                    Gl.glCallList((int)DisplayLists.DoorHandleList);
                }

                withBlock = null;
                Gl.glPopMatrix();
            }
        }

        /// <summary>
        /// Draws each WCHandles point in the oven colour, turned about Y only. With no entries
        /// nothing is emitted, not even the colour.
        /// </summary>
        private void AddWCHandles()
        {
            if (modMain.Scene.WCHandles.Count == 0)
                return;
            ToggleColor(modMain.cMan.get_Colour(modMain.colType.colOVEN));
            foreach (CPoint Handle in modMain.Scene.WCHandles)
            {
                Gl.glPushMatrix();
                Gl.glTranslatef(Handle.X, Handle.Y, Handle.Z);
                if (Handle.Ay != 0f)
                    Gl.glRotatef(-Handle.Ay, 0f, 1f, 0f);
                // The model file is read again for every handle, so the list being compiled gets a
                // full copy of its geometry per handle.
                Load3DFile("\\Models\\flush.3dm");
                Gl.glPopMatrix();
            }
        }

        /// <summary>
        /// Compiled into LegsList. The steel colour is forced so the list carries it, with specular
        /// 0.35 and shininess 40 around all the legs.
        /// </summary>
        private void BuildLegList()
        {
            EnableSpecular(0.35f, 40f);
            ToggleColor(modMain.cMan.get_Colour(modMain.colType.colSTEEL), fForce: true);
            RenderLegs(modMain.Scene.Legs);
            DisableSpecular();
        }

        /// <summary>
        /// Places a copy of LegList at every point in legs, stretched vertically when the room's
        /// PLHeight isn't 150. A non-uniform scale changes the length of normals, so GL_NORMALIZE
        /// is on while scaled. The push and the pop both depend on the same PLHeight test, so the
        /// value must not change between them. BuildShadows also calls this inside a shadow
        /// projection.
        /// </summary>
        private void RenderLegs(Collection legs)
        {
            if (legs.Count == 0)
                return;

            if (modMain.Room.PLHeight != 150)
            {
                Gl.glPushMatrix();
                // With PLHeight 180, the Y scale is 180 / 150 = 1.2.
                Gl.glScalef(1f, modMain.Room.PLHeight / 150f, 1f);
                Gl.glEnable(Gl.GL_NORMALIZE);
            }

            foreach (CPoint LegRef in legs)
            {
                Gl.glPushMatrix();
                {
                    var withBlock = LegRef;
                    Gl.glTranslatef(withBlock.X, withBlock.Y, withBlock.Z);
                    Gl.glCallList((int)DisplayLists.LegList);
                    withBlock = null;
                }

                Gl.glPopMatrix();
            }

            if (modMain.Room.PLHeight != 150)
            {
                Gl.glDisable(Gl.GL_NORMALIZE);
                Gl.glPopMatrix();
            }
        }

        /// <summary>
        /// Compiled into HandleShadowList. For each plane in Scene.ShadowPlanes, the plane's
        /// visible pixels are marked in the stencil. The handles that ClipHandles returns are then
        /// drawn, flattened by the shadow matrix, as translucent black inside the mark only. Faces
        /// sharing a plane are marked together, taken from the first remaining face and removed by
        /// ID, so each plane is handled once.
        /// </summary>
        private void BuildHandleShadows()
        {
            float[,] ShadowMat = new float[4, 4];
            Collection Faces = new Collection();

            // Shadow alpha scales with the diffuse light. With diffuse 0.56 it is 0.175 · 0.56 ·
            // 3.2 ≈ 0.31, so a brighter light casts a darker shadow.
            float InFront = glfLightDiffuse[0L] * 3.2f;
            // The negative offset pulls the receiving faces towards the eye, so the stencil pass
            // wins the depth test against the same surface already drawn by RoomList.
            Gl.glPolygonOffset(-1f, -1f);
            Gl.glEnable(Gl.GL_POLYGON_OFFSET_FILL);
            Gl.glEnable(Gl.GL_STENCIL_TEST);
            Gl.glEnable(Gl.GL_BLEND);
            Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);
            Gl.glDisable(Gl.GL_LIGHTING);
            Gl.glDepthMask(false);
            ToggleColor(0, 0.175f * InFront);
            foreach (CPolygon PolyRef in modMain.Scene.ShadowPlanes)
                Faces.Add(PolyRef, PolyRef.ID);
            while (Faces.Count > 0)
            {
                CPolygon ShadowRef = (CPolygon)Faces[1];
                Gl.glClear(Gl.GL_STENCIL_BUFFER_BIT);
                Gl.glColorMask(false, false, false, false);
                // Stencil: write 1 wherever the receiving face passes the depth test, which is
                // only where it is visible.
                Gl.glStencilFunc(Gl.GL_ALWAYS, 1, 255);
                Gl.glStencilOp(Gl.GL_KEEP, Gl.GL_KEEP, Gl.GL_REPLACE);
                foreach (CPolygon PolyRef in Faces)
                {
                    if (SamePlane(PolyRef, ShadowRef))
                    {
                        PolyRef.DrawFace();
                        Faces.Remove(PolyRef.ID);
                    }
                }

                // With depth testing off, the flattened handles aren't hidden by the surface they
                // lie on; the stencil keeps them inside the mark. Op ZERO clears each pixel at its
                // first shadow fragment, so overlapping geometry darkens a pixel only once.
                Gl.glDisable(Gl.GL_DEPTH_TEST);
                Gl.glColorMask(true, true, true, true);
                Gl.glStencilFunc(Gl.GL_EQUAL, 1, 255);
                Gl.glStencilOp(Gl.GL_ZERO, Gl.GL_ZERO, Gl.GL_ZERO);
                Gl.glPushMatrix();
                ShadowMatrix(ref ShadowMat, ShadowRef.Plane, mLightPos);
                Gl.glMultMatrixf(ref ShadowMat[0, 0]);
                foreach (CPoint HandleRef in modMain.Scene.ClipHandles(ShadowRef.Plane))
                    AddHandle(HandleRef);
                Gl.glPopMatrix();
                Gl.glEnable(Gl.GL_DEPTH_TEST);
            }

            Gl.glDisable(Gl.GL_POLYGON_OFFSET_FILL);
            Gl.glEnable(Gl.GL_LIGHTING);
            Gl.glDisable(Gl.GL_BLEND);
            Gl.glDepthMask(true);
            Gl.glDisable(Gl.GL_STENCIL_TEST);
        }

        /// <summary>
        /// Draws hard shadows from the light at LP. For each face flagged pfPROJECT_SHADOW, it
        /// marks the face's visible pixels in the stencil. It then draws, through the shadow
        /// matrix, every face ClipFaces gives for that plane, except the receiver and pfOMIT_SHADOW
        /// faces, plus model shadows and clipped legs. These appear as translucent black, each
        /// pixel darkened at most once. The receiver's highlight follows. The method runs once into
        /// ShadowList, or once per light position for soft shadows.
        /// </summary>
        private void BuildShadows(ref modMain.Point3D LP)
        {
            float[,] ShadowMat = new float[4, 4];
            float[] LightPos = new float[] {
                LP.X,
                LP.Y,
                LP.Z,
                1f
            };

            float InFront = glfLightDiffuse[0L] * 3.2f;
            // mfRADEON selects slope factor −2 instead of −1 for the offset of the receiving face.
            if (mfRADEON)
            {
                Gl.glPolygonOffset(-2f, -1f);
            }
            else
            {
                Gl.glPolygonOffset(-1f, -1f);
            }

            Gl.glEnable(Gl.GL_POLYGON_OFFSET_FILL);
            Gl.glEnable(Gl.GL_STENCIL_TEST);
            Gl.glEnable(Gl.GL_BLEND);
            Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);
            Gl.glDisable(Gl.GL_LIGHTING);
            Gl.glDepthMask(false);
            // Forced, so the shadow colour is recorded in the list being compiled.
            ToggleColor(0, 0.175f * InFront, true);
            foreach (CPolygon ShadowRef in modMain.Scene.Faces)
            {
                {
                    var withBlock = ShadowRef;
                    if ((withBlock.Flags & modMain.pfPROJECT_SHADOW) > 0)
                    {
                        Gl.glClear(Gl.GL_STENCIL_BUFFER_BIT);
                        Gl.glColorMask(false, false, false, false);
                        Gl.glStencilFunc(Gl.GL_ALWAYS, 1, 255);
                        Gl.glStencilOp(Gl.GL_KEEP, Gl.GL_KEEP, Gl.GL_REPLACE);
                        ShadowRef.DrawFace();
                        Gl.glDisable(Gl.GL_DEPTH_TEST);
                        Gl.glColorMask(true, true, true, true);
                        Gl.glStencilFunc(Gl.GL_EQUAL, 1, 255);
                        Gl.glStencilOp(Gl.GL_ZERO, Gl.GL_ZERO, Gl.GL_ZERO);
                        Gl.glPushMatrix();
                        ShadowMatrix(ref ShadowMat, ShadowRef.Plane, LightPos);
                        Gl.glMultMatrixf(ref ShadowMat[0, 0]);
                        foreach (CPolygon CastRef in modMain.Scene.ClipFaces(ShadowRef.Plane))
                        {
                            var castsShadow = (CastRef.Flags & modMain.pfOMIT_SHADOW) == 0;
                            // & on bools evaluates both parts; the receiving face never shadows
                            // itself.
                            if (castsShadow & !ReferenceEquals(ShadowRef, CastRef))
                                CastRef.DrawFace();
                        }

                        RenderModelShadows(ShadowRef.Plane);
                        RenderLegs(modMain.Scene.ClipLegs(ShadowRef.Plane));
                        Gl.glPopMatrix();
                        // Called after the pop, so the highlight lies untransformed on the
                        // receiver. Depth testing is still off, and the stencil marks only the
                        // unshadowed part.
                        DrawShinyFace(ShadowRef);
                        Gl.glEnable(Gl.GL_DEPTH_TEST);
                    }
                }
            }

            Gl.glDisable(Gl.GL_POLYGON_OFFSET_FILL);
            Gl.glEnable(Gl.GL_LIGHTING);
            Gl.glDisable(Gl.GL_BLEND);
            Gl.glDepthMask(true);
            Gl.glDisable(Gl.GL_STENCIL_TEST);
        }

        /// <summary>
        /// Compiles nine shadow lists with ids ShadowList + 0 to ShadowList + 8 (3 to 11), where
        /// list i uses light position LP[i]. CreateEnhancedDib plays one list per accumulated pass,
        /// so averaging the passes softens the shadow edges. The ids fill the gap below
        /// DoorHandleList, so the count must not push past id 11.
        /// </summary>
        private void BuildSoftShadows()
        {
            modMain.Point3D[] LP = new modMain.Point3D[9];
            GetLightArray(ref LP);
            for (short i = 0; i <= 8; i++)
            {
                Gl.glNewList((int)DisplayLists.ShadowList + i, Gl.GL_COMPILE);
                BuildShadows(ref LP[i]);
                Gl.glEndList();
            }
        }

        /// <summary>
        /// Draws the nine shadow passes directly and averages them in the accumulation buffer. Each
        /// glAccum(GL_ACCUM, 1/9) adds a ninth of the colour buffer as it stands, and GL_RETURN
        /// writes the sum back. It needs a context whose pixel format has accumulation bits.
        /// </summary>
        private void RenderSoftShadows()
        {
            modMain.Point3D[] LP = new modMain.Point3D[9];
            GetLightArray(ref LP);
            Gl.glClear(Gl.GL_ACCUM_BUFFER_BIT);
            for (short i = 0; i <= 8; i++)
            {
                BuildShadows(ref LP[i]);
                Gl.glAccum(Gl.GL_ACCUM, 1f / 9f);
            }

            Gl.glAccum(Gl.GL_RETURN, 1.0f);
        }

        /// <summary>
        /// Fills LP with the main light at index 0 and eight copies along a line. Indices 1 to 4
        /// take steps j = −4 to −1, and indices 5 to 8 take j = 1 to 4. Each step adds (X, 25, Y),
        /// where X and Y are what xPtInDir and yPtInDir return for distance 25 at Room.LightAngle;
        /// the second of these goes into Z. LP[1] ends up 100 units below the light, and LP[8] 100
        /// units above it.
        /// </summary>
        private void GetLightArray(ref modMain.Point3D[] LP)
        {
            int A;
            float X, Y;
            A = 25;
            X = modFunctions.xPtInDir(0.0d, modMain.Room.LightAngle, A);
            Y = modFunctions.yPtInDir(0.0d, modMain.Room.LightAngle, A);
            LP[0].X = mLightPos[0];
            LP[0].Y = mLightPos[1];
            LP[0].Z = mLightPos[2];
            for (int i = 1; i <= 8; i++)
            {
                int j;
                if (i <= 4)
                {
                    j = i - 5;
                }
                else
                {
                    j = i - 4;
                }

                LP[i].X = mLightPos[0] + (j * X);
                LP[i].Y = mLightPos[1] + (j * A);
                LP[i].Z = mLightPos[2] + (j * Y);
            }
        }

        /// <summary>
        /// Compiled into RoomList. Room faces are drawn first, then the faces that lie on them
        /// (tiles, windows and doors, lights, splashbacks) pulled towards the eye, then the
        /// contents with normal depth. At detail 5, reflective room, tile, window-and-door and
        /// contents faces are left out here because ReflectionList draws them over their
        /// reflections.
        /// </summary>
        private void RenderRoom()
        {
            Collection Priority = new Collection();
            foreach (CPolygon PolyRef in modMain.Scene.Faces)
            {
                {
                    var withBlock = PolyRef;
                    // | binds tighter than &&, so this selects room faces that don't reflect, or
                    // any room face below detail 5.
                    if (withBlock.FaceType == CPolygon.FaceTypeEnum.ftROOM && !withBlock.Reflects | mDetail < 5)
                        Priority.Add(PolyRef, PolyRef.ID);
                }
            }

            // Each room face's colour pass is pushed away from the eye by offset (1, 1), tested
            // with GL_LESS and writes no depth. A second draw with no offset and colour writes off
            // then records the face's true depth for later passes.
            Gl.glDepthFunc(Gl.GL_LESS);
            Gl.glPolygonOffset(1f, 1f);
            foreach (CPolygon PolyRef in Priority)
            {
                Gl.glEnable(Gl.GL_POLYGON_OFFSET_FILL);
                Gl.glDepthMask(false);
                // Below detail 3, or without a texture, room faces are drawn in flat colour.
                if (mDetail < 3 | Operators.CompareString(PolyRef.Texture, "", true) == 0)
                {
                    ToggleColor(PolyRef.Color);
                    PolyRef.DrawFace();
                }
                else
                {
                    Gl.glEnable(Gl.GL_TEXTURE_2D);
                    TM.BindTexture(PolyRef.Texture, CTextureManager.TextureType.ttNORMAL, -1, PolyRef.BrickTile);
                    ToggleColor(PolyRef.Color);
                    PolyRef.DrawTexture(false);
                    Gl.glDisable(Gl.GL_TEXTURE_2D);
                }

                Gl.glDisable(Gl.GL_POLYGON_OFFSET_FILL);
                Gl.glDepthMask(true);
                Gl.glColorMask(false, false, false, false);
                PolyRef.DrawFace();
                Gl.glColorMask(true, true, true, true);
            }

            // The faces drawn next use offset (−1, −1) towards the eye and write no depth. They
            // sit on top of the room surfaces in their plane without changing the depth buffer.
            Gl.glDepthFunc(Gl.GL_LEQUAL);
            Gl.glEnable(Gl.GL_POLYGON_OFFSET_FILL);
            Gl.glDepthMask(false);
            Gl.glPolygonOffset(-1f, -1f);
            RenderTiles();
            RenderWinDoors();
            RenderLights();
            RenderSplashbacks();
            Gl.glDepthMask(true);
            Gl.glDisable(Gl.GL_POLYGON_OFFSET_FILL);
            // Contents are drawn with depth writes back on and no offset.
            RenderContents();
        }

        /// <summary>
        /// Collects tile faces by the same rule as room faces (reflective ones only below detail 5)
        /// and hands them to DrawFaces.
        /// </summary>
        private void RenderTiles()
        {
            Collection Priority = new Collection();
            foreach (CPolygon PolyRef in modMain.Scene.Faces)
            {
                {
                    var withBlock = PolyRef;
                    if (withBlock.FaceType == CPolygon.FaceTypeEnum.ftTILES && !withBlock.Reflects | mDetail < 5)
                        Priority.Add(PolyRef, PolyRef.ID);
                }
            }

            DrawFaces(Priority);
        }

        /// <summary>
        /// Every splashback face, reflective or not, goes to DrawFaces.
        /// </summary>
        private void RenderSplashbacks()
        {
            Collection Priority = new Collection();
            foreach (CPolygon PolyRef in modMain.Scene.Faces)
            {
                {
                    var withBlock = PolyRef;
                    if (withBlock.FaceType == CPolygon.FaceTypeEnum.ftSPLASHBACK)
                        Priority.Add(PolyRef, PolyRef.ID);
                }
            }

            DrawFaces(Priority);
        }

        /// <summary>
        /// Window and door faces, by the same rule as room faces.
        /// </summary>
        private void RenderWinDoors()
        {
            Collection Priority = new Collection();
            foreach (CPolygon PolyRef in modMain.Scene.Faces)
            {
                {
                    var withBlock = PolyRef;
                    if (withBlock.FaceType == CPolygon.FaceTypeEnum.ftWINDOOR && !withBlock.Reflects | mDetail < 5)
                        Priority.Add(PolyRef, PolyRef.ID);
                }
            }

            DrawFaces(Priority);
        }

        /// <summary>
        /// Every light face goes to DrawFaces.
        /// </summary>
        private void RenderLights()
        {
            Collection Priority = new Collection();
            foreach (CPolygon PolyRef in modMain.Scene.Faces)
            {
                {
                    var withBlock = PolyRef;
                    if (withBlock.FaceType == CPolygon.FaceTypeEnum.ftLIGHT)
                        Priority.Add(PolyRef, PolyRef.ID);
                }
            }

            DrawFaces(Priority);
        }

        /// <summary>
        /// Contents faces, by the same rule as room faces; drawn last in RoomList.
        /// </summary>
        private void RenderContents()
        {
            Collection Priority = new Collection();
            foreach (CPolygon PolyRef in modMain.Scene.Faces)
            {
                {
                    var withBlock = PolyRef;
                    if (withBlock.FaceType == CPolygon.FaceTypeEnum.ftCONTENTS && !withBlock.Reflects | mDetail < 5)
                        Priority.Add(PolyRef, PolyRef.ID);
                }
            }

            DrawFaces(Priority);
        }

        /// <summary>
        /// Compiled into ReflectionList at detail 5. Reflective faces are handled plane by plane.
        /// For each plane, the stencil marks the faces and their depth is pushed to the far plane.
        /// The scene is then drawn mirrored through the plane inside the mark, and the faces are
        /// drawn over it at alpha 0.85, so 15 % of the reflection shows. Each group is taken from
        /// the first remaining face and removed by ID until none remain.
        /// </summary>
        private void RenderReflections()
        {
            float[,] ReflectionMat = new float[4, 4];
            Collection ReflectList = new Collection();
            Collection ReflectionColl = new Collection();
            ToggleColor(vbWHITE, fForce: true);
            foreach (CPolygon PolyRef in modMain.Scene.Faces)
            {
                {
                    var withBlock = PolyRef;
                    if (withBlock.Reflects)
                        ReflectList.Add(PolyRef, PolyRef.ID);
                }
            }

            Gl.glEnable(Gl.GL_STENCIL_TEST);
            while (ReflectList.Count > 0)
            {
                Gl.glClear(Gl.GL_STENCIL_BUFFER_BIT);
                ReflectionColl = new Collection();
                CPolygon ReflectRef = (CPolygon)ReflectList[1];
                Gl.glColorMask(false, false, false, false);
                Gl.glStencilOp(Gl.GL_KEEP, Gl.GL_KEEP, Gl.GL_REPLACE);
                Gl.glStencilFunc(Gl.GL_ALWAYS, 1, 255);
                foreach (CPolygon PolyRef in ReflectList)
                {
                    if (SamePlane(PolyRef, ReflectRef))
                    {
                        // A face with a cut-out is marked through its mask only, so its hole shows
                        // no reflection.
                        if (PolyRef.HasCutOut)
                        {
                            PolyRef.DrawMask(false);
                        }
                        else
                        {
                            PolyRef.DrawFace();
                        }

                        ReflectionColl.Add(PolyRef, PolyRef.ID);
                        ReflectList.Remove(PolyRef.ID);
                    }
                }

                // With depth range (1, 1) and GL_ALWAYS, the marked faces overwrite depth with the
                // far value, with colour writes still off. The mirrored scene can then draw where
                // the real surface had set depth.
                Gl.glDepthRange(1, 1);
                Gl.glDepthFunc(Gl.GL_ALWAYS);
                Gl.glStencilFunc(Gl.GL_EQUAL, 1, 255);
                Gl.glStencilOp(Gl.GL_KEEP, Gl.GL_KEEP, Gl.GL_KEEP);
                foreach (CPolygon PolyRef in ReflectionColl)
                    PolyRef.DrawFace();
                Gl.glDepthFunc(Gl.GL_LEQUAL);
                Gl.glColorMask(true, true, true, true);
                Gl.glDepthRange(0, 1);
                ReflectionMatrix(ref ReflectionMat, ReflectRef.Plane);
                // Clip plane: the reflecting plane negated and moved by one unit. It keeps only
                // points where a·x + B·y + c·z + D ≤ −1, on the side opposite the plane's normal,
                // so mirrored geometry that would stick out in front of the surface is cut away.
                modMain.Plane3D ReflectionPlane;
                {
                    var withBlock1 = ReflectRef.Plane;
                    ReflectionPlane.a = -withBlock1.a;
                    ReflectionPlane.B = -withBlock1.B;
                    ReflectionPlane.c = -withBlock1.c;
                    ReflectionPlane.D = -withBlock1.D - 1d;
                }

                Gl.glPushMatrix();
                // Passed before the mirror matrix, so the plane stays fixed in the unreflected
                // frame. ref to field a gives GL the address of the four doubles, read in the
                // order a, B, c, D.
                Gl.glClipPlane(Gl.GL_CLIP_PLANE0, ref ReflectionPlane.a);
                Gl.glMultMatrixf(ref ReflectionMat[0, 0]);
                // The light position goes through the current modelview, so reloading it here
                // mirrors the light with the scene; the call after the pop puts it back.
                UpdateLightPos();
                // A reflection reverses the winding order, so front faces are culled while the
                // mirrored scene is drawn.
                Gl.glCullFace(Gl.GL_FRONT);
                Gl.glEnable(Gl.GL_CLIP_PLANE0);
                Gl.glCallList((int)DisplayLists.ModelList);
                Gl.glCallList((int)DisplayLists.LegsList);
                // Reflective faces outside this group are drawn inside the reflection, because
                // RoomList lacks them at detail 5; the group itself is left out.
                DrawOtherReflectiveSurfaces(ReflectionColl);
                Gl.glCallList((int)DisplayLists.RoomList);
                Gl.glCullFace(Gl.GL_BACK);
                Gl.glDisable(Gl.GL_CLIP_PLANE0);
                Gl.glPopMatrix();
                UpdateLightPos();
                Gl.glEnable(Gl.GL_BLEND);
                Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);
                // GL_ALWAYS lets the faces cover the mirrored scene, whose depth no longer relates
                // to theirs; the stencil keeps them within their own area.
                Gl.glDepthFunc(Gl.GL_ALWAYS);
                ToggleColor(vbWHITE, fForce: true);
                DrawFaces(ReflectionColl, 0.85f);
                Gl.glDepthFunc(Gl.GL_LEQUAL);
                Gl.glDisable(Gl.GL_BLEND);
            }
            Gl.glDisable(Gl.GL_STENCIL_TEST);
        }

        /// <summary>
        /// Two faces share a plane when all four coefficients pass modFunctions.Equal with a
        /// tolerance of 0.001. A plane and its negation, the same surface facing the other way,
        /// count as different.
        /// </summary>
        private bool SamePlane(CPolygon pgon1, CPolygon pgon2)
        {
            bool isSame = default;
            if (modFunctions.Equal(pgon1.Plane.a, pgon2.Plane.a, 0.001f))
            {
                if (modFunctions.Equal(pgon1.Plane.B, pgon2.Plane.B, 0.001f))
                {
                    if (modFunctions.Equal(pgon1.Plane.c, pgon2.Plane.c, 0.001f))
                    {
                        if (modFunctions.Equal(pgon1.Plane.D, pgon2.Plane.D, 0.001f))
                            isSame = true;
                    }
                }
            }

            return isSame;
        }

        /// <summary>
        /// Draws every reflective face that isn't in omit, compared by reference. DisableReflection
        /// is set, so unit faces drawn inside a reflection skip the reflective blend and the spot
        /// highlight.
        /// </summary>
        private void DrawOtherReflectiveSurfaces(Collection omit)
        {
            Collection Faces = new Collection();
            foreach (CPolygon PolyRef in modMain.Scene.Faces)
            {
                {
                    var withBlock = PolyRef;
                    if (withBlock.Reflects)
                    {
                        bool isOmitted = false;
                        foreach (CPolygon HidePolyRef in omit)
                        {
                            if (ReferenceEquals(PolyRef, HidePolyRef))
                                isOmitted = true;
                        }

                        if (isOmitted == false)
                            Faces.Add(PolyRef, PolyRef.ID);
                    }
                }
            }

            DrawFaces(Faces, 1f, true);
        }

        /// <summary>
        /// Compiled into ShineList. It adds a specular highlight to shiny contents faces that don't
        /// receive projected shadows. Each face marks the stencil where it passes GL_EQUAL depth,
        /// meaning where it is the visible surface. Its tessellated version is then added with
        /// GL_ONE, GL_ONE inside the mark, with depth testing off. ToggleColor(0) asks for black,
        /// so with colour material only the specular term adds.
        /// </summary>
        private void RenderShine()
        {
            Collection ShinyFaces = new Collection();
            foreach (CPolygon PolyRef in modMain.Scene.Faces)
            {
                {
                    var withBlock = PolyRef;
                    if (withBlock.Shine > 0 && (withBlock.Flags & modMain.pfPROJECT_SHADOW) == 0 && withBlock.FaceType == CPolygon.FaceTypeEnum.ftCONTENTS)
                        ShinyFaces.Add(PolyRef);
                }
            }

            Gl.glPushAttrib(Gl.GL_COLOR_BUFFER_BIT | Gl.GL_DEPTH_BUFFER_BIT | Gl.GL_LIGHTING_BIT);
            Gl.glEnable(Gl.GL_BLEND);
            Gl.glDepthMask(false);
            // GL_EQUAL with depth writes off: only pixels where this face matches the stored depth
            // get the mark, and depth failures zero the stencil.
            Gl.glDepthFunc(Gl.GL_EQUAL);
            Gl.glEnable(Gl.GL_STENCIL_TEST);
            ToggleColor(0);
            Gl.glBlendFunc(Gl.GL_ONE, Gl.GL_ONE);
            EnableSpecular(0.25f, 20f);
            foreach (CPolygon PolyRef in ShinyFaces)
            {
                Gl.glColorMask(false, false, false, false);
                Gl.glStencilFunc(Gl.GL_ALWAYS, 1, 255);
                Gl.glStencilOp(Gl.GL_KEEP, Gl.GL_ZERO, Gl.GL_REPLACE);
                PolyRef.DrawFace();
                Gl.glColorMask(true, true, true, true);
                Gl.glDisable(Gl.GL_DEPTH_TEST);
                Gl.glStencilFunc(Gl.GL_EQUAL, 1, 255);
                Gl.glStencilOp(Gl.GL_KEEP, Gl.GL_KEEP, Gl.GL_KEEP);
                PolyRef.DrawTess(3);
                Gl.glEnable(Gl.GL_DEPTH_TEST);
            }

            Gl.glDisable(Gl.GL_STENCIL_TEST);
            Gl.glPopAttrib();
            DisableSpecular();
        }

        /// <summary>
        /// Compiled into ShineList after RenderShine. For each scene light, LIGHT1 is set up as
        /// that light, while LIGHT0 and the global ambient are switched off. Every pfSHOW_SPOTS
        /// face that NearSpotLight accepts is marked in the stencil and drawn tessellated, lit and
        /// added on, so each light adds its own pool. Room faces use a finer tessellation (6) than
        /// others (5). Nothing is emitted when the scene has no lights.
        /// </summary>
        private void RenderSpots()
        {
            Collection ClipFaces = new Collection();

            if (modMain.Scene.Lights.Count == 0)
                return;
            foreach (CPolygon PolyRef in modMain.Scene.Faces)
            {
                {
                    var withBlock = PolyRef;
                    if ((withBlock.Flags & modMain.pfSHOW_SPOTS) > 0)
                        ClipFaces.Add(PolyRef);
                }
            }

            Gl.glPushAttrib(Gl.GL_COLOR_BUFFER_BIT | Gl.GL_DEPTH_BUFFER_BIT | Gl.GL_LIGHTING_BIT);
            Gl.glEnable(Gl.GL_BLEND);
            Gl.glBlendFunc(Gl.GL_ONE, Gl.GL_ONE);
            Gl.glDepthMask(false);
            if (mfRADEON)
            {
                Gl.glPolygonOffset(-2f, -1f);
            }
            else
            {
                Gl.glPolygonOffset(-1f, -1f);
            }

            Gl.glEnable(Gl.GL_STENCIL_TEST);
            // Black global ambient with LIGHT0 off leaves LIGHT1 as the only contributor.
            // GL_LIGHTING_BIT on the attribute stack restores the ambient, the light switches and
            // LIGHT1's settings at the pop.
            Gl.glLightModelfv(Gl.GL_LIGHT_MODEL_AMBIENT, ref Black[0]);
            Gl.glDisable(Gl.GL_LIGHT0);
            Gl.glEnable(Gl.GL_LIGHT1);
            ToggleColor(vbWHITE, fForce: true);
            foreach (CLightSource LightRef in modMain.Scene.Lights)
            {
                SetupSpot(Gl.GL_LIGHT1, LightRef);

                foreach (CPolygon PolyRef in ClipFaces)
                {
                    {
                        var withBlock = PolyRef;
                        if (withBlock.NearSpotLight(LightRef))
                        {
                            // Lighting off and colour writes off: this draw only sets the stencil,
                            // 1 where depth passes and 0 where it fails.
                            Gl.glDisable(Gl.GL_LIGHTING);
                            Gl.glColorMask(false, false, false, false);
                            Gl.glStencilOp(Gl.GL_KEEP, Gl.GL_ZERO, Gl.GL_REPLACE);
                            Gl.glStencilFunc(Gl.GL_ALWAYS, 1, 255);
                            // Room faces and mirrors are marked using the negative offset with
                            // GL_LEQUAL; other faces are marked only where their depth equals the
                            // stored depth.
                            if (withBlock.FaceType == CPolygon.FaceTypeEnum.ftROOM | (withBlock.Flags & modMain.pfMIRROR) > 0)
                            {
                                Gl.glEnable(Gl.GL_POLYGON_OFFSET_FILL);
                                Gl.glDepthFunc(Gl.GL_LEQUAL);
                                PolyRef.DrawFace();
                                Gl.glDisable(Gl.GL_POLYGON_OFFSET_FILL);
                            }
                            else
                            {
                                Gl.glDepthFunc(Gl.GL_EQUAL);
                                PolyRef.DrawFace();
                            }

                            Gl.glColorMask(true, true, true, true);
                            Gl.glEnable(Gl.GL_LIGHTING);
                            Gl.glDisable(Gl.GL_DEPTH_TEST);
                            Gl.glStencilFunc(Gl.GL_EQUAL, 1, 255);
                            Gl.glStencilOp(Gl.GL_KEEP, Gl.GL_KEEP, Gl.GL_KEEP);

                            // With depth testing off, the stencil alone decides where the lit
                            // tessellation lands.
                            if (withBlock.FaceType == CPolygon.FaceTypeEnum.ftROOM)
                            {
                                PolyRef.DrawTess(6);
                            }
                            else
                            {
                                PolyRef.DrawTess(5);
                            }

                            Gl.glEnable(Gl.GL_DEPTH_TEST);
                        }
                    }
                }
            }

            Gl.glDisable(Gl.GL_STENCIL_TEST);
            Gl.glPopAttrib();
            Gl.glEnable(Gl.GL_LIGHT0);
        }

        /// <summary>
        /// Gives each scene light its own GL light and enables it. The index is raised before use,
        /// so the first light is GL_LIGHT2.
        /// </summary>
        private void SetupSpots()
        {
            int LightIndex = 0;

            foreach (CLightSource LightRef in modMain.Scene.Lights)
            {
                LightIndex += 1;
                int GLLightIndex = Gl.GL_LIGHT1 + LightIndex;
                SetupSpot(GLLightIndex, LightRef);
                Gl.glEnable(GLLightIndex);
            }
        }

        /// <summary>
        /// Loads one CLightSource into GL light `light`: a point position (w = 1), a colour from
        /// the OLE colour value, and a cone and falloff chosen by the light's type. Fascia lights
        /// also use the colour as their ambient and shine along lt.Direction. All others point
        /// straight down (0, −1, 0).
        /// </summary>
        private void SetupSpot(int light, CLightSource lt)
        {
            var lightPos = new float[4];
            var lightDir = new float[4];
            float[] lightCol = new float[4];
            lightPos[0L] = lt.X;
            lightPos[1L] = lt.Y;
            lightPos[2L] = lt.Z;
            lightPos[3L] = 1f;
            Gl.glLightfv(light, Gl.GL_POSITION, ref lightPos[0]);
            // FromOle returns an opaque colour, so lightCol[3] is 1.
            var c = ColorTranslator.FromOle(lt.Colour);
            lightCol[0L] = (float)(c.R / 255.0d);
            lightCol[1L] = (float)(c.G / 255.0d);
            lightCol[2L] = (float)(c.B / 255.0d);
            lightCol[3L] = (float)(c.A / 255.0d);
            if (lt.LightType == CLightSource.LightTypeEnum.ltFASCIA)
            {
                {
                    var withBlock = lt;
                    Gl.glLightfv(light, Gl.GL_DIFFUSE, ref lightCol[0]);
                    Gl.glLightfv(light, Gl.GL_AMBIENT, ref lightCol[0]);
                    lightDir[0L] = withBlock.Direction.X;
                    lightDir[1L] = withBlock.Direction.Y;
                    lightDir[2L] = withBlock.Direction.Z;
                    lightDir[3L] = 0f;
                }
            }
            else
            {
                Gl.glLightfv(light, Gl.GL_DIFFUSE, ref lightCol[0]);
                lightDir[0L] = 0f;
                lightDir[1L] = -1f;
                lightDir[2L] = 0f;
                lightDir[3L] = 0f;
            }

            Gl.glLightfv(light, Gl.GL_SPOT_DIRECTION, ref lightDir[0]);

            // Spot: a 30° cone, uniform inside. GL attenuation is 1 / (kc + kq·d²). At d = 400
            // that is 1 / (0.5 + 0.000003 · 160000) = 1 / 0.98, nearly full strength, and at d = 0
            // the factor is 2.
            if (lt.IsSpotLight)
            {
                float spotCutoff = 30f;
                Gl.glLightfv(light, Gl.GL_SPOT_CUTOFF, ref spotCutoff);
                float spotExponent = 0f;
                Gl.glLightfv(light, Gl.GL_SPOT_EXPONENT, ref spotExponent);
                float constantAttenuation = 0.5f;
                Gl.glLightfv(light, Gl.GL_CONSTANT_ATTENUATION, ref constantAttenuation);
                float linearAttenuation = 0f;
                Gl.glLightfv(light, Gl.GL_LINEAR_ATTENUATION, ref linearAttenuation);
                float quadraticAttenuation = 0.000003f;
                Gl.glLightfv(light, Gl.GL_QUADRATIC_ATTENUATION, ref quadraticAttenuation);
            }
            else if (lt.IsDownLight)
            {
                // Down light: a 90° cutoff gives the half-space below, with exponent 3 focusing it
                // downwards. With kc 0.3, d = 400 gives 1 / 0.78 ≈ 1.28.
                float spotCutoff = 90f;
                Gl.glLightfv(light, Gl.GL_SPOT_CUTOFF, ref spotCutoff);
                float spotExponent = 3f;
                Gl.glLightfv(light, Gl.GL_SPOT_EXPONENT, ref spotExponent);
                float constantAttenuation = 0.3f;
                Gl.glLightfv(light, Gl.GL_CONSTANT_ATTENUATION, ref constantAttenuation);
                float linearAttenuation = 0f;
                Gl.glLightfv(light, Gl.GL_LINEAR_ATTENUATION, ref linearAttenuation);
                float quadraticAttenuation = 0.000003f;
                Gl.glLightfv(light, Gl.GL_QUADRATIC_ATTENUATION, ref quadraticAttenuation);
            }
            else
            {
                // A cutoff of 180 makes GL treat this as a point light in every direction, so the
                // exponent has no effect. With kq 0.0001 it fades fast: at d = 400, 1 / (0.2 + 16)
                // ≈ 0.062.
                float spotCutoff = 180f;
                Gl.glLightfv(light, Gl.GL_SPOT_CUTOFF, ref spotCutoff);
                float spotExponent = 3f;
                Gl.glLightfv(light, Gl.GL_SPOT_EXPONENT, ref spotExponent);
                float constantAttenuation = 0.2f;
                Gl.glLightfv(light, Gl.GL_CONSTANT_ATTENUATION, ref constantAttenuation);
                float linearAttenuation = 0f;
                Gl.glLightfv(light, Gl.GL_LINEAR_ATTENUATION, ref linearAttenuation);
                float quadraticAttenuation = 0.0001f;
                Gl.glLightfv(light, Gl.GL_QUADRATIC_ATTENUATION, ref quadraticAttenuation);
            }
        }

        /// <summary>
        /// Replaces the window image with an enhanced render at the window size, painted straight
        /// into the window DC. Nothing happens when the DIB can't be created, and the next Update
        /// draws the normal frame again.
        /// </summary>
        public void EnhanceView()
        {
            CDib ScrDib;

            ScrDib = CreateEnhancedDib(mWidth, mHeight, false);
            if (ScrDib is null)
                return;

            ScrDib.PaintDIB(ref mHDC, mWidth, mHeight);
            ScrDib.CleanUp();
        }

        /// <summary>
        /// Compiled into ModelList: each model emits its own GL calls through CreateGL, with
        /// specular 0.25 and shininess 40. Colour-buffer state such as blending is pushed around
        /// them and restored afterwards.
        /// </summary>
        private void RenderModels()
        {
            EnableSpecular(0.25f, 40f);
            Gl.glPushAttrib(Gl.GL_COLOR_BUFFER_BIT);

            foreach (CModel ModelRef in modMain.Scene.Models)
                ModelRef.CreateGL();

            Gl.glPopAttrib();
            DisableSpecular();
        }

        /// <summary>
        /// Used inside a shadow projection: each model that ClipModels returns for the plane draws
        /// its shadow geometry.
        /// </summary>
        private void RenderModelShadows(modMain.Plane3D ShadowPlane)
        {
            foreach (CModel ModelRef in modMain.Scene.ClipModels(ShadowPlane))
                ModelRef.CreateGLShadow();
        }

        /// <summary>
        /// Emits the triangles or quads of a binary model file as immediate-mode GL calls, into
        /// whatever display list is being compiled. The file is a run of blocks. Each block holds
        /// three Int32 values (Type, NoPts and NoPolys), then six floats per vertex: the normal
        /// followed by the position. A block with Type 3 and 2 polygons holds 3 · 6 · 2 = 36
        /// floats, and any Type other than 3 is drawn as quads. A missing asset is reported and
        /// nothing is drawn. Read errors are swallowed, and the reader is always closed.
        /// </summary>
        private void Load3DFile(string Filename)
        {
            if (!modMain.AssetExists(Filename))
            {
                modMain.ReportFileMissing(Filename);
                return;
            }

            var f = new BinaryReader(modMain.GetAsset(Filename));
            try
            {
                // PeekChar returns −1 at the end of the stream, which ends the block loop.
                while (f.PeekChar() != -1)
                {
                    int Type = f.ReadInt32();
                    int NoPts = f.ReadInt32();
                    int NoPolys = f.ReadInt32();
                    // The - 1 + 1 leaves the length at Type · 6 · NoPolys. checked makes an
                    // overflowing size throw, and the catch below swallows that just like a short
                    // read.
                    var coords = new float[checked(Type * 6 * NoPolys - 1 + 1)];
                    int I, J, K;
                    for (I = 0; I <= coords.GetUpperBound(0); I++)
                    {
                        coords[I] = f.ReadSingle();
                    }

                    // Every float of the block is read before glBegin, so a failed read never
                    // leaves a primitive open.
                    if (Type == 3)
                    {
                        Gl.glBegin(Gl.GL_TRIANGLES);
                    }
                    else
                    {
                        Gl.glBegin(Gl.GL_QUADS);
                    }

                    I = 0;
                    for (J = 0; J <= NoPolys - 1; J++)
                    {
                        for (K = 0; K <= Type - 1; K++)
                        {
                            Gl.glNormal3fv(ref coords[I]);
                            Gl.glVertex3fv(ref coords[checked(I + 3)]);
                            I = checked(I + 6);
                        }
                    }

                    Gl.glEnd();
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }
            finally
            {
                f.Close();
            }
        }

        /// <summary>
        /// InStr is 1-based and returns 0 when the text is absent; CompareMethod.Text makes the
        /// search ignore case.
        /// </summary>
        private void PullImplementationInfo()
        {
            mfRADEON = Strings.InStr(Gl.glGetString(Gl.GL_RENDERER), "RADEON", CompareMethod.Text) > 0;
        }

        /// <summary>
        /// Sets the front material's specular to a grey of the given intensity and its shininess
        /// exponent, which GL accepts from 0 to 128.
        /// </summary>
        private void EnableSpecular(float Intensity, float Shininess)
        {
            var arrSpecular = new float[] {
                Intensity,
                Intensity,
                Intensity,
                1f
            };
            Gl.glMaterialfv(Gl.GL_FRONT, Gl.GL_SPECULAR, ref arrSpecular[0]);
            Gl.glMaterialf(Gl.GL_FRONT, Gl.GL_SHININESS, Shininess);
        }

        /// <summary>
        /// Turns specular off by setting it to black; shininess keeps its last value.
        /// </summary>
        private void DisableSpecular()
        {
            Gl.glMaterialfv(Gl.GL_FRONT, Gl.GL_SPECULAR, ref Black[0]);
        }

        /// <summary>
        /// Compiled into ReflectionList after RenderReflections, for faces flagged pfMIRROR. It
        /// uses the same plane-by-plane stencil, far-depth and mirrored-scene steps, and also draws
        /// HandlesList in the mirror. Masked mirrors mark the stencil through their ttMASK graphic
        /// with alpha testing, so only the mirror's shape reflects. The surface is then finished
        /// with a noise texture at alpha 0.5 and an additive specular pass.
        /// </summary>
        private void RenderMirrors()
        {
            float[,] ReflectionMat = new float[4, 4];
            Collection MirrorList = new Collection();
            Collection ReflectionColl = new Collection();
            ToggleColor(vbWHITE, fForce: true);
            foreach (CPolygon PolyRef in modMain.Scene.Faces)
            {
                {
                    var withBlock = PolyRef;
                    if ((withBlock.Flags & modMain.pfMIRROR) > 0)
                        MirrorList.Add(PolyRef, PolyRef.ID);
                }
            }

            Gl.glEnable(Gl.GL_STENCIL_TEST);
            while (MirrorList.Count > 0)
            {
                Gl.glClear(Gl.GL_STENCIL_BUFFER_BIT);
                ReflectionColl = new Collection();
                CPolygon MirrorRef = (CPolygon)MirrorList[1];
                Gl.glColorMask(false, false, false, false);
                Gl.glStencilOp(Gl.GL_KEEP, Gl.GL_KEEP, Gl.GL_REPLACE);
                Gl.glStencilFunc(Gl.GL_ALWAYS, 1, 255);
                foreach (CPolygon PolyRef in MirrorList)
                {
                    if (SamePlane(PolyRef, MirrorRef))
                    {
                        {
                            var withBlock = PolyRef;
                            // The alpha test limits the stencil mark to the texels of the mask
                            // that pass the 0.5 threshold.
                            if ((withBlock.Flags & modMain.pfMASK) > 0)
                            {
                                Gl.glEnable(Gl.GL_TEXTURE_2D);
                                Gl.glEnable(Gl.GL_ALPHA_TEST);
                                TM.BindTexture(withBlock.Graphic, CTextureManager.TextureType.ttMASK, withBlock.DoorStyleIndex);
                                PolyRef.DrawGraphic();
                                Gl.glDisable(Gl.GL_ALPHA_TEST);
                                Gl.glDisable(Gl.GL_TEXTURE_2D);
                            }
                            else
                            {
                                PolyRef.DrawFace();
                            }
                        }

                        ReflectionColl.Add(PolyRef, PolyRef.ID);
                        MirrorList.Remove(PolyRef.ID);
                    }
                }

                Gl.glDepthRange(1, 1);
                Gl.glDepthFunc(Gl.GL_ALWAYS);
                Gl.glStencilFunc(Gl.GL_EQUAL, 1, 255);
                Gl.glStencilOp(Gl.GL_KEEP, Gl.GL_KEEP, Gl.GL_KEEP);
                foreach (CPolygon PolyRef in ReflectionColl)
                    PolyRef.DrawFace();
                Gl.glDepthFunc(Gl.GL_LEQUAL);
                Gl.glColorMask(true, true, true, true);
                Gl.glDepthRange(0, 1);
                ReflectionMatrix(ref ReflectionMat, MirrorRef.Plane);
                modMain.Plane3D ReflectionPlane;
                {
                    var withBlock1 = MirrorRef.Plane;
                    ReflectionPlane.a = -withBlock1.a;
                    ReflectionPlane.B = -withBlock1.B;
                    ReflectionPlane.c = -withBlock1.c;
                    ReflectionPlane.D = -withBlock1.D - 1d;
                }

                // The mirrored scene is clipped by the same plane, moved one unit behind the
                // surface as in RenderReflections.
                Gl.glPushMatrix();
                Gl.glClipPlane(Gl.GL_CLIP_PLANE0, ref ReflectionPlane.a);
                Gl.glMultMatrixf(ref ReflectionMat[0, 0]);
                UpdateLightPos();
                Gl.glCullFace(Gl.GL_FRONT);
                Gl.glEnable(Gl.GL_CLIP_PLANE0);
                Gl.glCallList((int)DisplayLists.ModelList);
                DrawOtherReflectiveSurfaces(ReflectionColl);
                Gl.glCallList((int)DisplayLists.RoomList);
                Gl.glCallList((int)DisplayLists.HandlesList);
                Gl.glCallList((int)DisplayLists.LegsList);
                Gl.glCullFace(Gl.GL_BACK);
                Gl.glDisable(Gl.GL_CLIP_PLANE0);
                Gl.glPopMatrix();
                UpdateLightPos();
                Gl.glEnable(Gl.GL_BLEND);
                Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);
                Gl.glDepthFunc(Gl.GL_ALWAYS);
                Gl.glEnable(Gl.GL_POLYGON_OFFSET_FILL);
                Gl.glPolygonOffset(-1f, -1f);
                Gl.glEnable(Gl.GL_TEXTURE_2D);
                // Half-transparent white, modulated by the noise texture: with SRC_ALPHA blending,
                // the textured face is mixed over the reflection by the combined alpha.
                ToggleColor(vbWHITE, 0.5f, true);
                foreach (CPolygon PolyRef in ReflectionColl)
                {
                    // The bind sits inside the loop, so one bind is recorded per face.
                    TM.BindTexture("\\noise", CTextureManager.TextureType.ttNORMAL);
                    PolyRef.DrawNoiseTexture();
                }

                Gl.glDisable(Gl.GL_TEXTURE_2D);
                Gl.glDisable(Gl.GL_POLYGON_OFFSET_FILL);
                // Additive pass with black colour and specular 0.5, so only the highlight is
                // added. Depth testing is off, so it lands on the face whatever depth the mirrored
                // scene left.
                Gl.glBlendFunc(Gl.GL_ONE, Gl.GL_ONE);
                Gl.glDisable(Gl.GL_DEPTH_TEST);
                ToggleColor(0);
                EnableSpecular(0.5f, 40f);
                foreach (CPolygon PolyRef in ReflectionColl)
                    PolyRef.DrawFace();
                DisableSpecular();
                Gl.glDepthFunc(Gl.GL_LEQUAL);
                Gl.glDisable(Gl.GL_BLEND);
                Gl.glEnable(Gl.GL_DEPTH_TEST);
            }

            Gl.glDisable(Gl.GL_TEXTURE_2D);
            Gl.glDisable(Gl.GL_STENCIL_TEST);
        }

        /// <summary>
        /// Compiled into GlassList. The glass of glazed models is drawn twice. The first pass
        /// multiplies the frame by (1 − lit colour), lit by a global ambient of 0.65 and LIGHT1's
        /// diffuse of 0.3 with LIGHT0 off. A surface that gets only the ambient keeps 35 % of what
        /// lies behind it. The second pass adds LIGHT0's specular with the colour black. Both sides
        /// are lit and none are culled, so back faces of the glass are drawn too. Depth writes stay
        /// off throughout.
        /// </summary>
        private void RenderGlass()
        {
            float[] cReflectColour = new float[] { 0.65f, 0.65f, 0.65f, 1f };
            float[] cSpecColour = new float[] { 0.3f, 0.3f, 0.3f, 1f };
            float[] cSpecColour2 = new float[] { 0.4f, 0.4f, 0.4f, 1f };
            Collection ModelList = new Collection();

            foreach (CModel ModelRef in modMain.Scene.Models)
            {
                {
                    var withBlock = ModelRef;
                    if (withBlock.Glazed == true)
                    {
                        ModelList.Add(ModelRef);
                    }
                }
            }

            if (ModelList.Count == 0)
                return;
            // ENABLE_BIT and LIGHTING_BIT restore the light switches, the light model and LIGHT1's
            // settings at the pop.
            Gl.glPushAttrib(Gl.GL_COLOR_BUFFER_BIT | Gl.GL_ENABLE_BIT | Gl.GL_DEPTH_BUFFER_BIT | Gl.GL_LIGHTING_BIT);
            Gl.glLightfv(Gl.GL_LIGHT1, Gl.GL_AMBIENT, ref Black[0]);
            Gl.glLightfv(Gl.GL_LIGHT1, Gl.GL_DIFFUSE, ref cSpecColour[0]);
            Gl.glLightfv(Gl.GL_LIGHT1, Gl.GL_SPECULAR, ref Black[0]);
            Gl.glLightModelfv(Gl.GL_LIGHT_MODEL_AMBIENT, ref cReflectColour[0]);
            Gl.glDepthMask(false);
            Gl.glEnable(Gl.GL_BLEND);
            Gl.glBlendFunc(Gl.GL_ZERO, Gl.GL_ONE_MINUS_SRC_COLOR);
            // Culling off with two-sided lighting and colour material on both faces, so inner and
            // outer surfaces of the glass are each lit by their own normal.
            Gl.glDisable(Gl.GL_CULL_FACE);
            Gl.glLightModeli(Gl.GL_LIGHT_MODEL_TWO_SIDE, Gl.GL_TRUE);
            Gl.glColorMaterial(Gl.GL_FRONT_AND_BACK, Gl.GL_AMBIENT_AND_DIFFUSE);
            Gl.glDisable(Gl.GL_LIGHT0);
            Gl.glEnable(Gl.GL_LIGHT1);
            ToggleColor(vbWHITE);
            foreach (CModel ModelRef in ModelList)
            {
                Gl.glMaterialfv(Gl.GL_FRONT_AND_BACK, Gl.GL_SPECULAR, ref Black[0]);
                ModelRef.LoadGlass();
            }

            Gl.glEnable(Gl.GL_LIGHT0);
            Gl.glDisable(Gl.GL_LIGHT1);
            // Second pass: additive, with ambient and diffuse tracking black, so only the 0.4
            // specular adds.
            Gl.glBlendFunc(Gl.GL_ONE, Gl.GL_ONE);
            ToggleColor(0);
            Gl.glMaterialf(Gl.GL_FRONT_AND_BACK, Gl.GL_SHININESS, 40f);
            foreach (CModel ModelRef in ModelList)
            {
                Gl.glMaterialfv(Gl.GL_FRONT_AND_BACK, Gl.GL_SPECULAR, ref cSpecColour2[0]);
                ModelRef.LoadGlass();
            }

            Gl.glPopAttrib();
            Gl.glEnable(Gl.GL_CULL_FACE);
        }

        /// <summary>
        /// Compiled into ReflectionList after RenderMirrors, for faces marked OvenGlass. It uses
        /// the same plane grouping, far-depth and mirrored-scene steps as RenderReflections. The
        /// glass is then drawn in black at alpha 0.6 with specular 0.6 and shininess 50, so 40 % of
        /// the reflection remains under a highlight.
        /// </summary>
        private void RenderOvenGlass()
        {
            float[,] ReflectionM = new float[4, 4];
            Collection GlassColl = new Collection();
            Collection ReflectionColl = new Collection();
            ToggleColor(vbWHITE, fForce: true);
            foreach (CPolygon PolyRef in modMain.Scene.Faces)
            {
                {
                    var withBlock = PolyRef;
                    if (withBlock.OvenGlass)
                        GlassColl.Add(PolyRef, PolyRef.ID);
                }
            }

            Gl.glEnable(Gl.GL_STENCIL_TEST);
            while (GlassColl.Count > 0)
            {
                Gl.glClear(Gl.GL_STENCIL_BUFFER_BIT);
                ReflectionColl = new Collection();
                CPolygon MirrorRef = (CPolygon)GlassColl[1];
                Gl.glColorMask(false, false, false, false);
                Gl.glStencilOp(Gl.GL_KEEP, Gl.GL_KEEP, Gl.GL_REPLACE);
                Gl.glStencilFunc(Gl.GL_ALWAYS, 1, 255);
                foreach (CPolygon PolyRef in GlassColl)
                {
                    if (SamePlane(PolyRef, MirrorRef))
                    {
                        PolyRef.DrawFace();
                        ReflectionColl.Add(PolyRef, PolyRef.ID);
                        GlassColl.Remove(PolyRef.ID);
                    }
                }

                Gl.glDepthRange(1, 1);
                Gl.glDepthFunc(Gl.GL_ALWAYS);
                Gl.glStencilFunc(Gl.GL_EQUAL, 1, 255);
                Gl.glStencilOp(Gl.GL_KEEP, Gl.GL_KEEP, Gl.GL_KEEP);
                foreach (CPolygon PolyRef in ReflectionColl)
                    PolyRef.DrawFace();
                Gl.glDepthFunc(Gl.GL_LEQUAL);
                Gl.glColorMask(true, true, true, true);
                Gl.glDepthRange(0, 1);
                ReflectionMatrix(ref ReflectionM, MirrorRef.Plane);
                modMain.Plane3D ReflectionPlane;
                {
                    var withBlock1 = MirrorRef.Plane;
                    ReflectionPlane.a = -withBlock1.a;
                    ReflectionPlane.B = -withBlock1.B;
                    ReflectionPlane.c = -withBlock1.c;
                    ReflectionPlane.D = -withBlock1.D - 1d;
                }

                Gl.glPushMatrix();
                Gl.glClipPlane(Gl.GL_CLIP_PLANE0, ref ReflectionPlane.a);
                Gl.glMultMatrixf(ref ReflectionM[0, 0]);
                UpdateLightPos();
                Gl.glCullFace(Gl.GL_FRONT);
                Gl.glEnable(Gl.GL_CLIP_PLANE0);
                Gl.glCallList((int)DisplayLists.ModelList);
                Gl.glCallList((int)DisplayLists.LegsList);
                DrawOtherReflectiveSurfaces(ReflectionColl);
                Gl.glCallList((int)DisplayLists.RoomList);
                Gl.glCullFace(Gl.GL_BACK);
                Gl.glDisable(Gl.GL_CLIP_PLANE0);
                Gl.glPopMatrix();
                UpdateLightPos();
                Gl.glEnable(Gl.GL_BLEND);
                Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);
                Gl.glDepthFunc(Gl.GL_ALWAYS);
                Gl.glEnable(Gl.GL_POLYGON_OFFSET_FILL);
                Gl.glPolygonOffset(-1f, -1f);
                // With SRC_ALPHA blending and a black colour, each pixel keeps 0.4 of the
                // reflection and gains 0.6 of the specular term.
                EnableSpecular(0.6f, 50f);
                ToggleColor(0, 0.6f, true);
                foreach (CPolygon PolyRef in ReflectionColl)
                    PolyRef.DrawFace();
                DisableSpecular();
                Gl.glDepthFunc(Gl.GL_LEQUAL);
                Gl.glDisable(Gl.GL_POLYGON_OFFSET_FILL);
                Gl.glDisable(Gl.GL_BLEND);
            }
            Gl.glDisable(Gl.GL_STENCIL_TEST);
        }

        /// <summary>
        /// Makes LIGHT1 a dim, diffuse-only light at a fifth of the main diffuse level, with
        /// ambient and specular black. With diffuse 0.56 that is 0.112 per channel.
        /// </summary>
        private void SetupLight1()
        {
            float[] colDiffuse = new float[] {
                glfLightDiffuse[0L] / 5f,
                glfLightDiffuse[1L] / 5f,
                glfLightDiffuse[2L] / 5f,
                1f
            };
            Gl.glLightfv(Gl.GL_LIGHT1, Gl.GL_AMBIENT, ref Black[0]);
            Gl.glLightfv(Gl.GL_LIGHT1, Gl.GL_DIFFUSE, ref colDiffuse[0]);
            Gl.glLightfv(Gl.GL_LIGHT1, Gl.GL_SPECULAR, ref Black[0]);
            Gl.glEnable(Gl.GL_LIGHT1);
        }

        /// <summary>
        /// GL transforms the position by the modelview current at the time of the call, so this
        /// must come after the view or reflection transform the light should follow.
        /// </summary>
        private void UpdateLightPos()
        {
            Gl.glLightfv(Gl.GL_LIGHT0, Gl.GL_POSITION, ref mLightPos[0]);
        }

        /// <summary>
        /// Redraws with the current view and lists, without changing anything.
        /// </summary>
        public void Refresh()
        {
            Update();
        }

        /// <summary>
        /// Draws one frame: clears colour, depth and the stencil the shadow, shine and
        /// reflection passes mark, sets up the view, calls the lists and shows the back buffer.
        /// </summary>
        private void Update()
        {
            Gl.glClear(Gl.GL_COLOR_BUFFER_BIT | Gl.GL_DEPTH_BUFFER_BIT | Gl.GL_STENCIL_BUFFER_BIT);
            SetupView();
            // Update always passes the base ShadowList id; CreateEnhancedDib passes each of the
            // nine soft-shadow ids in turn.
            CallLists((int)DisplayLists.ShadowList);
            // Shows the back buffer of the double-buffered window format.
            Gdi.SwapBuffers(mHDC);
        }

        /// <summary>
        /// Calls the lists in the order BuildScene compiles them, each under the detail level it
        /// is built at; a list that was never built draws nothing. The lists leave state such as
        /// the colour behind, so every frame starts from the state SetupState gives the first.
        /// </summary>
        private void CallLists(int shadowList)
        {
            Gl.glPushAttrib(Gl.GL_ALL_ATTRIB_BITS);
            Gl.glCallList((int)DisplayLists.RoomList);
            // Reflections are drawn straight after the room, before shadows, shine and handles are
            // laid on top.
            if (mDetail == 5)
                Gl.glCallList((int)DisplayLists.ReflectionList);
            if (mDetail > 3)
            {
                Gl.glCallList(shadowList);
                Gl.glCallList((int)DisplayLists.ShineList);
            }
            if (mDetail > 1)
                Gl.glCallList((int)DisplayLists.HandlesList);
            if (mDetail > 3)
                Gl.glCallList((int)DisplayLists.HandleShadowList);
            Gl.glCallList((int)DisplayLists.ModelList);
            Gl.glCallList((int)DisplayLists.LegsList);
            Gl.glCallList((int)DisplayLists.GlassList);
            Gl.glPopAttrib();
        }

        /// <summary>
        /// Renders the view at W × H into a DIB through a bitmap context of its own: the scene is
        /// rebuilt there at detail 5, and nine passes, each with the frustum jittered by a
        /// fraction of a pixel and one of the nine soft-shadow lists, are averaged in the
        /// accumulation buffer. The window context and its textures are current again afterwards.
        /// Returns null when no DIB can be made.
        /// </summary>
        private CDib CreateEnhancedDib(int W, int H, bool fSave)
        {
            // Sub-pixel offsets for the nine passes, one x/y pair per pass index, each between 0
            // and 1 of a pixel.
            double[] jx = { 0.5, 0.1666666667, 0.5, 0.5, 0.1666666667, 0.8333333333, 0.1666666667, 0.8333333333, 0.8333333333 };
            double[] jy = { 0.5, 0.9444444444, 0.1666666667, 0.8333333333, 0.2777777778, 0.3888888889, 0.6111111111, 0.7222222222, 0.0555555556 };
            CDib Dib = new CDib();
            IntPtr hdc = Dib.CreateDIB(W, H);
            // Without a device context for the DIB, nothing is rendered and the caller gets null.
            if (hdc == IntPtr.Zero)
            {
                Dib.CleanUp();
                return null;
            }

            // accPerspective reads mWidth and mHeight, so they are set to the bitmap size for the
            // passes and restored at the end.
            int ScreenWidth = mWidth;
            int ScreenHeight = mHeight;
            // A new context doesn't share lists or textures with the window context, so state,
            // textures and lists are all set up from scratch here.
            IntPtr hrc = SetupRC(hdc, true);
            Wgl.wglMakeCurrent(hdc, hrc);
            mWidth = W;
            mHeight = H;
            Gl.glViewport(0, 0, W, H);
            SetupState();
            TM = new CTextureManager();
            BuildScene(true);
            // BuildScene ends by resetting mDetail to Def.Detail3D, so it is set to 5 again for
            // CallLists.
            mDetail = 5;
            Gl.glClear(Gl.GL_ACCUM_BUFFER_BIT);
            for (int i = 0; i <= 8; i++)
            {
                Gl.glClear(Gl.GL_COLOR_BUFFER_BIT | Gl.GL_DEPTH_BUFFER_BIT | Gl.GL_STENCIL_BUFFER_BIT);
                // SetupView loads the plain projection and the modelview; the projection is then
                // replaced by this pass's jittered frustum, with the modelview left as SetupView
                // built it.
                SetupView();
                Gl.glMatrixMode(Gl.GL_PROJECTION);
                Gl.glLoadIdentity();
                // Eye offsets are 0 and focus is 1, so only the pixel jitter applies; pass 0 is
                // shifted by half a pixel each way.
                accPerspective(mFOV, mAspect, mNear, mFar, jx[i], jy[i], 0, 0, 1);
                Gl.glMatrixMode(Gl.GL_MODELVIEW);
                // Pass i uses soft-shadow list i, so each pass pairs one light position with one
                // jitter offset.
                CallLists((int)DisplayLists.ShadowList + i);
                // Adds a ninth of this pass's colour buffer; after nine passes, GL_RETURN writes
                // the average back.
                Gl.glAccum(Gl.GL_ACCUM, 1f / 9f);
            }

            Gl.glAccum(Gl.GL_RETURN, 1f);
            // Blocks until rendering has finished, so the DIB holds the whole image when it is
            // returned.
            Gl.glFinish();
            mDetail = modMain.Def.Detail3D;
            TM.Cleanup();
            TM = TM_Screen;
            // The window context is made current again before the bitmap context is deleted, along
            // with the lists built in it.
            Wgl.wglMakeCurrent(mHDC, mHRC);
            Wgl.wglDeleteContext(hrc);
            mWidth = ScreenWidth;
            mHeight = ScreenHeight;
            return Dib;
        }
    }
}
