using System;
using System.Windows.Forms;

namespace LORDETRA
{
  internal class frmProgress : System.Windows.Forms.Form
  {
    public bool Success;
    public string tempFileName;

    public frmProgress(string url) : base()
    {
      throw new NotImplementedException();
    }
  }
}
