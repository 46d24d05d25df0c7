using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace LORDETRA
{
  /// <summary>
  /// A TextWriter for Console.SetOut that appends everything written to a text box.
  /// </summary>
  internal class TextBoxStreamWriter : TextWriter
  {
    private TextBox mOutput;

    public TextBoxStreamWriter(TextBox output)
    {
      mOutput = output;
    }

    public override void Write(char value)
    {
      mOutput.AppendText(value.ToString());
    }

    public override void Write(string value)
    {
      mOutput.AppendText(value);
    }

    public override Encoding Encoding
    {
      get { return Encoding.UTF8; }
    }
  }
}
