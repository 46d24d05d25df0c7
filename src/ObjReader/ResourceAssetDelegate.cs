using System.IO;

namespace LORDETRA.ObjReader
{
    /// <summary>
    /// Opens an asset named in a model, such as its .mtl file.
    /// </summary>
    public delegate Stream ResourceAssetDelegate(string filename);
}
