using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

using LORDETRA;

namespace LORDETRA
{
    /// <summary>
    /// This is the base for every placed item. Most members return a neutral default (false, 0 or
    /// empty) so that subclasses override only what applies to them.
    /// </summary>
    public abstract class CItem
    {
        //get description of item that clients see.
        public virtual string Description
        {
            get
            {
                //default
                return "";
            }
        }

        // is this unit visible from the corridor
        public virtual bool Visible
        {
            // Items are visible unless a subclass says otherwise.
            get
            {
                return true;
            }
        }

        //is this a base unit?
        public virtual bool BaseUnit
        {
            get
            {
                //default
                return false;
            }
        }

        //is this a wall unit?
        public virtual bool WallUnit
        {
            get
            {
                //default
                return false;
            }
        }

        public virtual bool ChimneyHood
        {
            get
            {
                //default
                return false;
            }
        }

        //is this item costed?
        public virtual bool Costed
        {
            get
            {
                //default
                return false;
            }
        }

        //should this item get scheduled?
        public virtual bool Scheduled
        {
            get
            {
                //default
                if (this is CHobSink)
                {
                    return true;
                }
                else if (this is CLight)
                {
                    return true;
                }
                else if (this is CModel)
                {
                    return true;
                }
                return false;
            }
        }

        // draw item after room 
        public virtual bool DrawAfter
        {
            get
            {
                return false;
            }
        }

        // is this below a lighting ribbon acting as ceiling
        public virtual bool RoomItem
        {
            get
            {
                return false;
            }
        }

        // does this item allow lighting ribbons underneath(and so need to check for overlapped by another item)
        public virtual bool CanLight
        {
            get
            {
                return false;
            }
        }

        // Should this item get a downlighter
        public virtual bool DownLight
        {
            get
            {
                return false;
            }

            // The setter does nothing here, so an assignment is lost unless a subclass overrides
            // both accessors.
            set
            {
            }
        }

        public abstract string Code
        {
            get;
        }

        public abstract string UserCode
        {
            get;
        }

        // the start price for the item (not adjusted by wp/rt/b/t)
        public virtual float Price
        {
            get
            {
                return 0f;
            }

            // Setting this has no effect in the base class. Reading it always returns 0.
            set
            {
            }
        }

        // price of selected individual item before selection
        public virtual float OldPrice
        {
            get
            {
                return 0f;
            }

            // Setting this has no effect in the base class. Reading it always returns 0.
            set
            {
            }
        }

        // selected flag
        public abstract bool Selected
        {
            get;

            set;
        }

        // top of this item in mm
        public abstract int Top
        {
            get;
        }

        // in mm (changeable)
        public virtual short Width
        {
            get
            {
                return 0;
            }
        }

        // in mm
        public virtual short Depth
        {
            get
            {
                return 0;
            }
        }

        // in mm (changeable)
        public virtual short Height
        {
            get
            {
                return 0;
            }
        }

        // wall units need to get this float individually
        public virtual float CentreUnitX
        {
            get
            {
                return 0f;
            }
        }

        // wall units need to get this float individually
        public virtual float CentreUnitY
        {
            get
            {
                return 0f;
            }
        }

        // index starting at zero is datum marker
        public abstract short Datum
        {
            get;

            set;
        }

        // common flags
        public virtual bool SnapToBathLevel
        {
            get
            {
                return false;
            }
        }

        public virtual bool SnapToWorktopLevel
        {
            get
            {
                return false;
            }
        }

        public virtual bool SquareCorner
        {
            get
            {
                return false;
            }
        }

        public virtual bool FlipHinge
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Unlike the other flags, this defaults to true. Its setter ignores the value unless
        /// overridden.
        /// </summary>
        public virtual bool Worktop
        {
            get
            {
                return true;
            }

            set
            {
            }
        }

        // wall item rotation (clockwise, in radians)
        public virtual double Angle
        {
            get
            {
                return 0.0;
            }
        }

        // view flag
        public virtual int Flags
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// By default this returns an all-default TUnit, so callers cannot tell it apart from a
        /// unit that was never set.
        /// </summary>
        internal virtual modUnit.TUnit U
        {
            get
            {
                modUnit.TUnit U = default;

                return U;
            }
        }

        // translate 3D OpenGL co-ordinates
        public abstract void Create3D();

        // draw the item
        public abstract void Draw(Graphics g);

        // rotate the unit
        public virtual void Rotate(double rotation)
        {
            // By default the item does not rotate, whatever angle is given.
            return;
        }

        // read in physical unit attributes only
        public abstract void FileRead(CBinaryReader br);

        // get bounding box as rectangle
        public abstract RectangleF BoundingBox();

        // is item in rectangle
        public abstract bool InRectangle(RectangleF R);

        // mouse over item
        public abstract bool OnMe(float X, float Y, bool BBOnly = false);

        // is a line segment on the border of this item (floorplan only)
        internal virtual bool OnEdge(ref float X, ref float Y, ref PointF L1, ref PointF L2)
        {
            // default
            return false;
        }
        // is a point just off the border of this item (floorplan only)
        public virtual bool OnPoint(ref float X, ref float Y)
        {
            // default
            return false;
        }

        // work out snap points for base unit - called just before draw
        public virtual void GetSnapPoints()
        {
            return;
        }
        // work out snap points for worktop - called just before drawing worktops and gap filler
        public virtual void GetWorktopSnapPoints()
        {
            return;
        }

        public virtual void GetCorniceSnapPoints()
        {
            return;
        }

        // draw (dynamic) snap points
        public virtual void DrawWorktopSnapPoints(Graphics g)
        {

            return;
        }

        public virtual void DrawCorniceSnapPoints(Graphics g)
        {

            return;
        }

        // swap hinge on Me
        public virtual void SwapHinge()
        {
            return;
        }

        // create lighting xml in response to progressive lighting change (or manual req)
        public virtual void CreateLighting()
        {
            return;
        }

        // change to datum
        internal virtual void Change(modUnit.TUnit U)
        {
            return;
        }

        // reverse item colours (floorplan)
        public virtual void Reverse()
        {
            return;
        }

        // increase/decrease worktop overhang
        public virtual void ChangeOverhang()
        {
            return;
        }

        // translate by a value
        public virtual void TranslateBy(float dx, float dy)
        {
            return;
        }

        // override default position
        public virtual bool AddPoint(float X, float Y)
        {
            bool bDone = default;

            return bDone;
        }

        // all done
        public virtual bool Complete(bool NewItem = true)
        {
            bool bDone = default;

            return bDone;
        }

        // grab a polygon
        public virtual RectangleF RubberBand(float X, float Y)
        {
            RectangleF BB = default;

            return BB;
        }

        // instance output
        public abstract CItem Clone
        {
            get;
        }
    }
}
