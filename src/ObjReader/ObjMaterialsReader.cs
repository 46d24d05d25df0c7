/*
 * Parses a material library line by line into ObjMaterial objects keyed by title. Each 'newmtl'
 * line creates a material and makes it current, and the property lines after it write into that
 * material. parse sets isParsed only if no exception occurs, logs any exception to the console and
 * closes the stream in every case, so a reader can be parsed once.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace LORDETRA.ObjReader
{
    public class ObjMaterialsReader : ObjFileStream
    {
        /// <summary>
        /// True only after every line was read without an exception.
        /// </summary>
        protected bool isParsed;
        /// <summary>
        /// Null until the first newmtl line, so a property line before it throws and ends parsing.
        /// </summary>
        protected ObjMaterial currentMaterial;
        protected Dictionary<string, ObjMaterial> materials = new Dictionary<string, ObjMaterial>();

        public ObjMaterialsReader(Stream input) : base(input) { }

        public ObjMaterialsReader(string filename) : base(filename) { }

        public override void parse()
        {
            string line = "";
            try
            {
                while ((line = ReadLine()) != null)
                {
                    // Splitting on single spaces means repeated spaces or tabs produce empty
                    // tokens and shift the values that follow.
                    string[] tokens = line.Split(' ');

                    switch (tokens[0].ToLower())
                    {
                        case "newmtl":
                            addMaterial(tokens[1].Trim());
                            break;
                        // Both 'tr' and 'd' store their value unchanged as transparency.
                        case "tr":
                        case "d":
                            currentMaterial.Transparency = float.Parse(tokens[1]);
                            break;
                        case "ns":
                            currentMaterial.Shininess = float.Parse(tokens[1]);
                            break;
                        case "illum":
                            // Only illumination model 2 enables specular; for example 'illum 1'
                            // sets it false.
                            currentMaterial.UseSpecular = (Int16.Parse(tokens[1]) == 2);
                            break;
                        case "ka":
                            setAmbient(tokens);
                            break;
                        case "kd":
                            setDiffuse(tokens);
                            break;
                        case "ks":
                            setSpecular(tokens);
                            break;
                        case "map_kd":
                            if (tokens.Length > 1)
                            {
                                currentMaterial.Texture = tokens[1].Trim();
                            }
                            break;
                        // These recognised keywords are ignored without the log message that
                        // unknown keywords get.
                        case "map_ks": break;
                        case "map_d": break;
                        case "map_bump": break;
                        case "refl": break;
                        default:
                            Console.WriteLine(LIB_SIGNATURE + ": Unknown material token " + tokens[0]);
                            break;
                    }
                }
                isParsed = true;
            }
            catch (Exception e)
            {
                Console.WriteLine(LIB_SIGNATURE + ": " + e.Message);
                Console.WriteLine("Tokens... " + line);
                Console.WriteLine(e.StackTrace);
            }
            finally
            {
                this.Close();
            }
        }

        private void addMaterial(string title)
        {
            ObjMaterial mat = new ObjMaterial(title);
            // Dictionary.Add throws on a repeated title, which stops parsing at that line.
            materials.Add(title, mat);
            currentMaterial = mat;
        }

        public void setAmbient(string[] inputTokens)
        {
            // Reads exactly three components after the keyword. For example 'Ka 0.2 0.2 0.2' sets
            // every Ambient slot to 0.2, and fewer than three values throws.
            for (int i = 0; i < 3; i++) currentMaterial.Ambient[i] = float.Parse(inputTokens[i + 1]);
        }

        public void setDiffuse(string[] inputTokens)
        {
            for (int i = 0; i < 3; i++) currentMaterial.Diffuse[i] = float.Parse(inputTokens[i + 1]);
        }

        public void setSpecular(string[] inputTokens)
        {
            for (int i = 0; i < 3; i++) currentMaterial.Specular[i] = float.Parse(inputTokens[i + 1]);
        }

        public Dictionary<string, ObjMaterial> Materials
        {
            get { return materials; }
        }
    }
}
