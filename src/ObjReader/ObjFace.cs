/*
 * Exposes a three-slot point array that callers fill in place.
 */
namespace LORDETRA.ObjReader
{
    public class ObjFace : IObjItem
    {
        private ObjPoint[] points = new ObjPoint[3];

        public ObjPoint[] Points
        {
            get { return points; }
        }
    }
}
