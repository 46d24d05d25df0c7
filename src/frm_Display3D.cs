using System;
using System.Windows.Forms;

namespace LORDETRA
{
  internal class frm_Display3D : System.Windows.Forms.Form
  {
    public frm_Display3D() : base()
    {
      throw new NotImplementedException();
    }
  }
}
