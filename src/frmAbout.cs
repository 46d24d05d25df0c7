using System;
using System.Windows.Forms;

namespace LORDETRA
{
  internal class frmAbout : System.Windows.Forms.Form
  {
    public frmAbout() : base()
    {
      throw new NotImplementedException();
    }
  }
}
