/*
 * Holds one material's lighting settings, identified by a title fixed at construction. These are
 * three-component ambient, specular and diffuse colour arrays, shininess, transparency, a specular
 * flag and a texture name, and the materials reader fills them in.
 */
namespace LORDETRA.ObjReader
{
    public class ObjMaterial : IObjItem
    {
        /// <summary>
        /// Each colour array starts as three zeros. The setters replace the whole array, while the
        /// reader writes into the existing array by index, so a replacement array must keep at
        /// least three slots.
        /// </summary>
        private float[] ambient  = new float[3];
        private float[] specular = new float[3];
        private float[] diffuse  = new float[3];
        private float   shininess;
        private float   transparency;
        private bool    useSpecular;
        private string  title;
        private string  texture;

        public ObjMaterial(string title)
        {
            this.title = title;
        }

        public string Title
        {
            get { return title; }
        }

        public float[] Ambient
        {
            get { return ambient; }
            set { ambient = value; }
        }

        public float[] Specular
        {
            get { return specular; }
            set { specular = value; }
        }

        public float[] Diffuse
        {
            get { return diffuse; }
            set { diffuse = value; }
        }

        public float Shininess
        {
            get { return shininess; }
            set { shininess = value; }
        }

        public float Transparency
        {
            get { return transparency; }
            set { transparency = value; }
        }

        public string Texture
        {
            get { return texture; }
            set { texture = value; }
        }

        public bool UseSpecular
        {
            get { return useSpecular; }
            set { useSpecular = value; }
        }

        public override string ToString()
        {
            return Title + " (OBJ Material)";
        }
    }
}
