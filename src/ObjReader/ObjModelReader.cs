/*
 * Reads an OBJ text model line by line and builds lists of vertices, normals and texture
 * coordinates, then faces that point into those lists. parse routes each line by its first
 * space-separated token. 'v', 'vn' and 'vt' lines append to the shared coordinate lists. 'f', 'l'
 * and 'p' lines resolve 1-based indices into those lists, so coordinates must appear before the
 * faces that use them. 'g' lines open a group that receives later faces and material switches,
 * 'mtllib' loads the material table that 'usemtl' looks up, and the input is closed when parse
 * ends.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace LORDETRA.ObjReader
{
    public class ObjModelReader : ObjFileStream
    {
        /// <summary>
        /// Filled in file order, so a face index n refers to element n-1; faces hold references to
        /// these same arrays rather than copies.
        /// </summary>
        protected System.Collections.Generic.List<double[]> vertices = new System.Collections.Generic.List<double[]>(1000);
        protected System.Collections.Generic.List<double[]> normals = new System.Collections.Generic.List<double[]>(1000);
        protected System.Collections.Generic.List<double[]> texcoords = new System.Collections.Generic.List<double[]>(1000);
        /// <summary>
        /// Replaced as a whole by each mtllib line, so usemtl only searches the library loaded most
        /// recently.
        /// </summary>
        protected System.Collections.Generic.Dictionary<string, ObjMaterial> materials = new System.Collections.Generic.Dictionary<string, ObjMaterial>(); 
        protected System.Collections.Generic.List<ObjGroup> groups = new System.Collections.Generic.List<ObjGroup>();

        /// <summary>
        /// Set by addGroup; receives every face and material switch until the next 'g' line.
        /// </summary>
        protected ObjGroup currentGroup;
        protected string objTitle;
        protected bool isParsed = false;
        /// <summary>
        /// When set, mtllib names are passed to this delegate to get the material input, instead of
        /// being resolved as paths beside the model file.
        /// </summary>
        protected ResourceAssetDelegate assetHandler = null;

        /// <summary>
        /// Per-axis bounds, with index 0 as the minimum and 1 as the maximum; they are tracked only
        /// while debugMode is on and are read by GetSize.
        /// </summary>
        private double[] rangeX = new double[2];
        private double[] rangeY = new double[2];
        private double[] rangeZ = new double[2];
        private bool debugMode = false;

        public ObjModelReader(Stream input)
            : base(input)
        {
        }

        public ObjModelReader(string filename)
            : base(filename)
        {
        }

        //
        // Properties
        //

        public ResourceAssetDelegate AssetHandler
        {
            get { return assetHandler; }
            set { assetHandler = value; }
        }


        public bool IsParsed
        {
            get
            {
                return isParsed;
            }
        }

        public string ObjectTitle
        {
            get
            {
                return objTitle;
            }
        }

        public int MaterialCount
        {
            get
            {
                return materials.Count;
            }
        }

        public List<string> Textures
        {
            get
            {
                // Materials with a null or empty Texture are skipped, so the result can be shorter
                // than MaterialCount.
                List<string> texturelist = new List<string>(); ;

                foreach (KeyValuePair<string, ObjMaterial> material in materials)
                {
                    if (!string.IsNullOrEmpty(material.Value.Texture)) texturelist.Add(material.Value.Texture);
                }
                return texturelist;
            }
        }

        public List<ObjGroup> Groups
        {
            get
            {
                return groups;
            }
        }

        public bool DebugMode
        {
            get
            {
                return debugMode;
            }
            set
            {
                debugMode = value;
            }
        }
        
        

        //
        // Public methods
        //


   
        public override void parse()
        {
            // Declared outside the try so the catch can print the line that failed.
            string inputLine = string.Empty;
            try
            {
                while ((inputLine = this.ReadLine()) != null)
                {
                    string[] tokens = inputLine.Split(' ');

                    // The keyword match ignores case, so 'VN 0 1 0' goes to parseNormal; an empty
                    // line splits to one empty token and falls to the default branch.
                    switch (tokens[0].ToLower())
                    {
                        case "v":    // vertice
                            parseVertex(tokens);
                            break;
                        case "vn":    // normal
                            parseNormal(tokens);
                            break;
                        case "vt":    // texcoord
                            parseTexCoord(tokens);
                            break;
                        case "l":
                        case "p":
                        case "f":    // face, surface
                            // Polylines, points and faces are all stored the same way, as ObjFace
                            // entries built from index triples.
                            addPoints(tokens);
                            break;
                        case "mtllib":  // materials lib
                            // The table is loaded at this point in the file, so usemtl lines that
                            // come before it find nothing.
                            addMaterials(tokens[1].Trim());   
                            break;
                        case "usemtl":    // set current material
                            setActiveMaterial(tokens[1].Trim());
                            break;
                        case "g":   // group
                            addGroup(tokens[1].Trim());
                            break;
                        case "o":   // title
                            objTitle = tokens[1].Trim();
                            break;

                        default:
                            Console.WriteLine("LibOBJ: Unknown model token " + tokens[0]);
                            break;
                    }
                }
                // Reached only if every line was handled without an exception; the first failing
                // line stops the read and leaves IsParsed false.
                isParsed = true;
                if (debugMode)
                {
                    Console.WriteLine("LibOBJ: " + this.filename + " size... " + GetSize());
                }
            }
            catch (Exception ex)
            {
                // The exception is reported to the console and not rethrown, so callers learn of
                // failure only through IsParsed.
                Console.WriteLine("LibOBJ: " + ex.Message);
                Console.WriteLine("Tokens... " + inputLine);
                Console.WriteLine(ex.StackTrace);
            }
            finally
            {
                // Closes the input in both the success and failure cases.
                this.Close();
            }
        }



        //
        // Protected methods
        //

        private void parseVertex(string[] inputTokens)
        {
            // Only the first three numbers after 'v' are read, and any further values are ignored;
            // double.Parse here follows the current culture's number format.
            double[] v = new double[3];
            for (int i = 0; i < 3; i++)
            {
                v[i] = double.Parse(inputTokens[i + 1]);
            }
            vertices.Add(v);
            if (debugMode)
            {
                // The first vertex sets both bounds so the zero-initialised ranges don't pull them
                // toward the origin: vertices at x=2 then x=5 give rangeX [2,5], not [0,5].
                if (vertices.Count > 1)
                {
                    rangeX[0] = Math.Min(v[0], rangeX[0]);
                    rangeX[1] = Math.Max(v[0], rangeX[1]);
                    rangeY[0] = Math.Min(v[1], rangeY[0]);
                    rangeY[1] = Math.Max(v[1], rangeY[1]);
                    rangeZ[0] = Math.Min(v[2], rangeZ[0]);
                    rangeZ[1] = Math.Max(v[2], rangeZ[1]);
                }
                else
                {
                    rangeX[0] = rangeX[1] = v[0];
                    rangeY[0] = rangeY[1] = v[1];
                    rangeZ[0] = rangeZ[1] = v[2];
                }
            }
        }

        private void parseNormal(string[] inputTokens)
        {
            // Same layout as vertices: three components, with any extra values ignored.
            double[] v = new double[3];
            for (int i = 0; i < 3; i++)
            {
                v[i] = double.Parse(inputTokens[i + 1]);
            }
            normals.Add(v);
        }

        private void parseTexCoord(string[] inputTokens)
        {
            // Only two components (u, v) are kept, and a third value is ignored.
            double[] v = new double[2];
            for (int i = 0; i < 2; i++)
            {
				// Strip double-precision INF and INDeterminate markers.
                v[i] = double.Parse(inputTokens[i + 1].Replace("#INF", "").Replace("#IND", ""));
            }
            texcoords.Add(v);
        }

        /// <summary>
        /// Each token after the keyword is a vertex/texcoord/normal triple of 1-based indices. For
        /// example, '3/1/2' takes vertices[2], texcoords[0] and normals[1]. '3//2' leaves TexCoord
        /// unset because the middle part is empty, and '3' sets only Vertex.
        /// </summary>
        private void addPoints(string[] inputTokens)
        {
            ObjFace face = new ObjFace();
            for (int i = 1; i < inputTokens.Length; i++)
            {
                string token = inputTokens[i];
                string[] subtokens = token.Split('/');

                var p = new ObjPoint();
                // Subtracting 1 turns the file's 1-based index into a list position; an index not
                // yet defined throws, and parse catches it.
                p.Vertex = vertices[int.Parse(subtokens[0]) - 1];
                if (subtokens.Length > 1)
                {
                    if (subtokens[1] != "")
                        p.TexCoord = texcoords[int.Parse(subtokens[1]) - 1];
                }
                if (subtokens.Length > 2)
                {
                    if (subtokens[2] != "")
                        p.Normal = normals[int.Parse(subtokens[2]) - 1];
                }
                // Token i goes to slot i-1 because token 0 is the keyword.
                face.Points[i - 1] = p;
            }

            // The face joins the group most recently opened by a 'g' line.
            currentGroup.Items.Add(face);
        }

        /// <summary>
        /// Each 'g' line makes a new group even when the title repeats, and that group becomes the
        /// target for what follows.
        /// </summary>
        private void addGroup(string title)
        {
            var group = new ObjGroup(title);
            this.groups.Add(group);
            currentGroup = group;
        }

        private void addMaterials(string filename)
        {
            ObjMaterialsReader mr;
            if (assetHandler != null)
            {
                mr = new ObjMaterialsReader(assetHandler(filename));
            } else {
                // A model opened by bare file name has no directory part, so the current directory
                // serves as the base.
                string path = Path.GetDirectoryName(this.filename);
                string baseDir = Path.GetFullPath(string.IsNullOrEmpty(path) ? "." : path);
                string fullPath = Path.GetFullPath(Path.Combine(baseDir, filename));
                // The added separator stops a sibling folder that shares the base name from
                // passing the prefix test: with base /m/car, /m/car/a.mtl passes but /m/carx/a.mtl
                // does not.
                string basePrefix = baseDir.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                // A library that resolves outside the model's folder, such as '../x.mtl', is
                // skipped with a message, and the current materials stay as they are.
                if (!fullPath.StartsWith(basePrefix, StringComparison.OrdinalIgnoreCase))
                {
                    Console.WriteLine("LibOBJ: Material library outside model folder " + filename);
                    return;
                }
                filename = fullPath;
                mr = new ObjMaterialsReader(filename);
            }
            // The library is read in full and closed before its table replaces the current one.
            mr.parse();
            mr.Close();
            materials = mr.Materials;

            mr = null;
        }

        /// <summary>
        /// Unknown codes are ignored. A known material is added to the group's items in sequence
        /// with its faces, so its position in Items marks the faces it applies to.
        /// </summary>
        private void setActiveMaterial(string code)
        {
            if (materials.ContainsKey(code)) {
                currentGroup.Items.Add(materials[code]);
            }
        }

        public override string ToString()
        {
            // ObjectTitle stays null until an 'o' line is read, which gives just " (OBJ Model)".
            return ObjectTitle + " (OBJ Model)";
        }

        private string GetSize()
        {
            // Gives the rounded extent per axis: x from -1.2 to 3.4 yields 5. The values are
            // meaningful only when debugMode was on while the vertices were read.
            return Math.Round(rangeX[1] - rangeX[0]) + ", " + Math.Round(rangeY[1] - rangeY[0]) + ", " + Math.Round(rangeZ[1] - rangeZ[0]);
        }


    }
}
