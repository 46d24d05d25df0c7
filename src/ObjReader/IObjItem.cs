namespace LORDETRA.ObjReader
{
    /// <summary>
    /// Marker for the items an OBJ group holds in file order: faces and material switches.
    /// </summary>
    public interface IObjItem
    {
    }
}
