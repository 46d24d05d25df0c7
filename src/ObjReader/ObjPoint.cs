/*
 * Holds one face point as references to its position, normal and texture-coordinate arrays; the
 * normal and texture coordinate stay null when the face entry omits them.
 */
namespace LORDETRA.ObjReader
{
    /// <summary>
    /// Copying this struct copies only the references, so the arrays stay shared with the reader's
    /// lists.
    /// </summary>
    public struct ObjPoint
    {
        public ObjPoint(double[] vertex, double[] normal, double[] texcoord)           
        {
            this.vertex = vertex;
            this.normal = normal;
            this.texcoord = texcoord;
        }

        private double[] vertex;
        private double[] normal;
        private double[] texcoord;

        public double[] Vertex
        {
            set { this.vertex = value; }
            get { return vertex; }
        }

        public double[] Normal
        {
            set { this.normal = value; }
            get { return normal; }
        }

        public double[] TexCoord
        {
            set { this.texcoord = value; }
            get { return texcoord; }
        }
    }
}
