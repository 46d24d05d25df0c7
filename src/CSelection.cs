using System.Collections.Generic;
using System.Drawing;
using LORDETRA;

namespace LORDETRA
{	
    public class CSelection
	{
		//The class stores details of the current selection of items
		//Clicking or dragging a selection on the object sets
		//the current selection.

		//Selected items are stored in the mSelection list


		private List<LORDETRA.CItem> mSelection; //Stores the currently selected items

		private LORDETRA.CItem mCurrentItem;

		private LORDETRA.CItem mRotationItem; //The item that has been selected for rotation

		private List<LORDETRA.CItem> mDeleted;

		private LORDETRA.CWallItem mWallItem;

		private bool mfDragging; //True if dragging is taking place

		private float mxDrag, myDrag; //Co-ords of the start of drag operation

		private bool mfSnap; //True if a snap position was displayed in the last paint operation
		private System.Drawing.RectangleF SnapRect;

		private LORDETRA.CWall mWall; //The wall of the selected wall item

		public CSelection()
		{
			mSelection = new List<LORDETRA.CItem>();
			mDeleted = new List<LORDETRA.CItem>();
			mfDragging = false;
			mfSnap = false;
		}

		public void AddNew(LORDETRA.CItem o)
		{
			ClearSelection();
			AddItem(o);
			mCurrentItem = o; //so that it becomes the active item
			mRotationItem = o;
			mxDrag = o.CentreUnitX;
			myDrag = o.CentreUnitY;
		}
		
		public bool OnMe(float X, float Y)
		{
			//Test whether X,Y falls on an item in the selection
			foreach (CItem r in mSelection)
			{
				if (r.OnMe(X, Y) == true)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The snap rectangle is drawn once, then the flag is cleared, so it only shows again if it
		/// is set before the next paint.
		/// </summary>
		public void Draw(Graphics g)
		{
			//Draw the shapes in the selection
			foreach (CItem r in mSelection)
			{
				r.Draw(g);
			}
			if (mfSnap)
			{
				g.DrawRectangle(Pens.Red, SnapRect.X, SnapRect.Y, SnapRect.Width, SnapRect.Height);
				mfSnap = false;
			}
		}
		
		/// <summary>
		/// When a window or door is selected, its box is returned in place of the items' box. With
		/// no items selected this gives an empty rectangle.
		/// </summary>
		public System.Drawing.RectangleF BoundingBox
		{ //Bounding rectangle of the set of selected objects
			get
			{
				if (ActiveWallItem)
				{
					return WallItem.BoundingBox();
				}
				{
					return GetRectF();
				}
			}
		}

		private System.Drawing.RectangleF GetRectF()
		{
			bool f1st = true;
			RectangleF r = default(RectangleF);
			foreach (CItem k in mSelection)
			{
				if (f1st)
				{
					r = k.BoundingBox();
				}
				else
				{
					r = RectangleF.Union(r, k.BoundingBox());
				}
				f1st = false;
			}
           
			return r;

		}
		
		/// <summary>
		/// The drag start is recorded before the hit test, even when nothing is hit. Outside normal
		/// mode only lights can be picked. AlreadySelected is only ever set true, never reset, so
		/// callers must clear it first.
		/// </summary>
		public bool SelectItem(float X, float Y, bool Keep, ref bool AlreadySelected, bool NormalMode)
		{
			//Select the uppermost (last in collection) item that is visible and
			//contains the Point X,Y
			//if Keep is False then clear the selection first
			//if Keep is set then wall items are cleared and the carcass
			//is added to the group

			//AlreadySelected is set true if the item was already selected

			//Note the item in X, Y may be larger than another item already in the selection

			mxDrag = X;
			myDrag = Y;

			CItem R = modMain.Room.FindUppermostItem(X, Y);

			if (! NormalMode && !(R is CLight))
				R = null;

			// A miss with Keep set leaves the item selection alone. A miss without Keep clears it
			// and, in normal mode, tries windows and doors instead.
			if (R == null)
			{
				if (Keep)
				{
					ClearWallItem();
					return false;
				}
				ClearSelection();
				return NormalMode && SelectWallItem(X, Y);
			}
			else
			{
				if (R.Selected)
				{
					AlreadySelected = true;
				}
				else
				{
					if (Keep)
					{
						ClearWallItem();
					}
					else
					{
						ClearSelection();
					}
					AddItem(R);
				}
			}

			//while any carcass in a selection may normally be dragged, only one carcass
			//can be selected for rotation at any particular time

			mCurrentItem = R;
			mRotationItem = R;

			// A worktop cannot be the rotation item if a selected base unit also lies under the
			// click; the first such unit takes its place.
			if (mRotationItem is LORDETRA.CWorkTop)
			{
				foreach (CItem r in mSelection)
				{
					if (r.BaseUnit)
					{
						if (r.OnMe(X,Y)) 
						{
							mRotationItem = r;
							break;
						}
					}
				}
			} 
			return true;
		}

		/// <summary>
		/// Windows of a wall are searched before its doors, and the first hit wins. mWall is left
		/// unchanged when nothing is found.
		/// </summary>
		private bool SelectWallItem(float X, float Y)
		{
			//Find any window or door in the room containing the Point X,Y
			//Stores the wall item in mWallItem, and the wall in mWall
			//returns truw if a wall item is found

			foreach (CWall r in modMain.Room.Walls)
			{
				foreach (CWindow w in r.Windows)
				{
					if (w.OnMe(X, Y))
					{
						w.Selected = true;
						mWallItem = w;
						mWall = r;
						return true;
					}
				}
				foreach (CDoor w in r.Doors)
				{
					if (w.OnMe(X, Y))
					{
						w.Selected = true;
						mWallItem = w;
						mWall = r;
						return true;
					}
				}
			}
			return false;
		}
 

		public bool SelectWall(float X, float Y)
		{
			//Find any wall in the room containing the Point X, Y
			//Stores the wall in mWall
			//returns true if a wall is found
			//needed for inserting windows
			foreach (CWall r in modMain.Room.Walls)
			{
				if (r.OnMe(X, Y))
				{
					mWall = r;
					return true;
				}
			}
			return false;
		}

		public void SelectRectangle(System.Drawing.RectangleF R, bool Keep, bool NormalMode)
		{
			if (Keep)
			{
				ClearWallItem();
			}
			else
			{
				ClearSelection();
			}

			// With an empty rectangle the selection is still cleared, or the wall item dropped,
			// before returning.
			if (R.Width == 0 | R.Height == 0)
				return;

			foreach (CItem k in modMain.Room.Contents)
			{
				// Items already selected inside the rectangle are deselected, so with Keep set a
				// drag toggles them.
				if (k.Visible && k.InRectangle(R) && (NormalMode | k is CLight))
				{
					if (k.Selected)
					{
						RemoveItem(k);
					}
					else
					{
						AddItem(k);
					}
				}
			}

		}
		
		/// <summary>
		/// The rotation item stays set even when it was the current item.
		/// </summary>
		public void DeSelectCurrentItem()
		{
			RemoveItem(mCurrentItem);
			mCurrentItem = null;
		}
		
		public void AddItem(CItem r)
		{
			r.Selected = true;
			mSelection.Add(r);
		}
		private void RemoveItem(CItem r)
		{
			r.Selected = false;
			mSelection.Remove(r);
		}

		public void ClearSelection(bool fClearWallItem = true)
		{
			foreach (CItem r in mSelection)
			{
				r.Selected = false;
			}
			mSelection.Clear();

			mCurrentItem = null;
			mRotationItem = null;
			if (fClearWallItem)
				ClearWallItem();
			mfDragging = false;
		}

		/// <summary>
		/// Worktops are gathered into a separate collection first, because removing them from
		/// mSelection while looping over it would break the enumeration.
		/// </summary>
		public void ClearSelectedWorktops()
		{
			Microsoft.VisualBasic.Collection worktops = new Microsoft.VisualBasic.Collection();
			foreach (CItem r in mSelection)
			{
				if (r is LORDETRA.CWorkTop)
				{
					worktops.Add(r, null, null, null);
				}
			}
			foreach (CItem worktop in worktops)
			{
				RemoveItem(worktop);
			}
		}
		
		private void ClearWallItem()
		{
			if (ActiveWallItem)
			{
				mWallItem.Selected =false;
				mWallItem = null;
			}
		}
		
		public int Count
		{
			get { return mSelection.Count; }
		}

		/// <summary>
		/// Needs at least one selected item and a current item.
		/// </summary>
		public bool Active
		{
			get
			{
				if (mSelection.Count == 0)
					return false;
				return (mCurrentItem != null);
			}
		}

		public bool ActiveWallItem
		{
			get { return (mWallItem != null); }
		}
		
		public CItem CurrentItem
		{
			get { return this.mCurrentItem; }
		}
		
		public CItem RotationItem
		{
			get { return this.mRotationItem; }
		}

		public CWallItem WallItem
		{
			get { return mWallItem; }
		}

		internal CWall Wall
		{
			get { return this.mWall; }
		}
		
		public bool Dragging
		{
			get { return this.mfDragging; }
		}

	}
}
