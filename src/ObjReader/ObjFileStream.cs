/*
 * Base reader for OBJ-style text. ReadLine skips blank lines and lines starting with '#', cuts
 * each line at its first apostrophe and trims it, so subclasses that implement parse see only
 * content.
 */
using System;
using System.IO;

namespace LORDETRA.ObjReader
{
    public abstract class ObjFileStream : StreamReader
    {
        protected const string LIB_SIGNATURE = "LibOBJ";

        protected string filename;

        public ObjFileStream(Stream input) : base(input) { }

        public ObjFileStream(string filename) : base(filename)
        {
            this.filename = filename;
        }

        public override string ReadLine()
        {
            string result;
            do
            { result = base.ReadLine(); } while ((null != result) && (result.StartsWith("#") || result.Trim().Equals("")));

            if (null == result) return null;
            // A line that begins with an apostrophe comes back as an empty string and is not
            // skipped.
            if (result.IndexOf("'") != -1) result = result.Substring(0, result.IndexOf("'"));
            return result.Trim();
        }

        public abstract void parse();
	}
}
