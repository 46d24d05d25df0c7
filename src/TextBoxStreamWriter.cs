using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace LORDETRA
{
  internal class TextBoxStreamWriter : TextWriter
  {
    public TextBoxStreamWriter(TextBox output)
    {
      throw new NotImplementedException();
    }

    public override Encoding Encoding
    {
      get { return Encoding.UTF8; }
    }
  }
}
