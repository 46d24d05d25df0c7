/*
 * Names a group and holds its members in an untyped ArrayList that callers add to directly through
 * Items; the title can be changed later.
 */
using System;
using System.Collections;

namespace LORDETRA.ObjReader
{
    public class ObjGroup
    {
        private String    title;
        private ArrayList items = new ArrayList();

        public ObjGroup(String title)
        {
            this.title = title;
        }

        public String Title
        {
            get { return title; }
            set { title = value; }
        }

        public ArrayList Items
        {
            get { return items; }
        }

        public override string ToString()
        {
            return Title + " (OBJ Group)";
        }
    }
}
