using System;
using System.Windows.Forms;

namespace LORDETRA
{
  internal static class InputBox
  {
    public static DialogResult GetValue(string title, string prompt, ref string value)
    {
      throw new NotImplementedException();
    }
  }
}
