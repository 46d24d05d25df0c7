/*
 * Shows a vertical branding block: an optional logo, a "Created For" caption with the customer
 * name, a "Designed By" caption with the client name, and an info label. The properties only store
 * values, and nothing on screen changes until UpdateLayout is called. UpdateLayout hides each
 * section whose value is null or empty, stacks the visible ones and sizes the control to fit.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Design;

namespace LORDETRA
{
    internal class ClientBrandingControl : UserControl
    {
        PictureBox picLogo;
        private Label lblCreatedFor;
        private Label lblCustName;
        private Label lblDesignedBy;
        private Label lblClientName;
        private Label lblClientInfo;

        private string mClientName;
        private string mClientInfo;
        private string mCustName;
        private Image mClientLogo;

        /// <summary>
        /// Lower bound for Width in pixels, and the exact width used when no logo is set.
        /// </summary>
        const int minimumWidth = 300;

		private void InitializeComponent()
		{
			this.picLogo = new System.Windows.Forms.PictureBox();
			this.lblCreatedFor = new System.Windows.Forms.Label();
			this.lblCustName = new System.Windows.Forms.Label();
			this.lblDesignedBy = new System.Windows.Forms.Label();
			this.lblClientName = new System.Windows.Forms.Label();
			this.lblClientInfo = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// picLogo
			// 
			this.picLogo.Name = "picLogo";
			this.picLogo.AutoSize = true;
			this.picLogo.TabStop = false;
			this.picLogo.SizeMode = PictureBoxSizeMode.AutoSize;
			this.Controls.Add(this.picLogo);
			// 
			// lblCreatedFor
			// 
			this.lblCreatedFor.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
			this.lblCreatedFor.ForeColor = Color.FromArgb(0, 33, 222);
			this.lblCreatedFor.BackColor = System.Drawing.Color.White;
			this.lblCreatedFor.AutoSize = true;
			this.lblCreatedFor.TabStop = false;
			this.lblCreatedFor.Text = "Created For:";
			this.lblCreatedFor.Padding = new Padding(3, 0, 3, 0);
			this.Controls.Add(this.lblCreatedFor);
			// 
			// lblCustName
			// 
			this.lblCustName.Font = new System.Drawing.Font("Microsoft Sans Serif", 18.0F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
			this.lblCustName.ForeColor = Color.Black;
			this.lblCustName.BackColor = System.Drawing.Color.White;
			this.lblCustName.AutoSize = true;
            this.lblCustName.TabStop = false;
            this.Controls.Add(this.lblCustName);
            // 
			// lblDesignedBy
			// 
			this.lblDesignedBy.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
			this.lblDesignedBy.ForeColor = Color.FromArgb(0, 33, 222);
			this.lblDesignedBy.BackColor = System.Drawing.Color.White;
			this.lblDesignedBy.AutoSize = true;
			this.lblDesignedBy.TabStop = false;
			this.lblDesignedBy.Text = "Designed By:";
			this.lblDesignedBy.Padding = new Padding(3, 0, 3, 0);
			this.Controls.Add(this.lblDesignedBy);
			// 
			// lblClientName
			// 
			this.lblClientName.Font = new System.Drawing.Font("Microsoft Sans Serif", 18.0F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
			this.lblClientName.ForeColor = Color.Black;
			this.lblClientName.BackColor = System.Drawing.Color.White;
			this.lblClientName.AutoSize = true;
			this.lblClientName.TabStop = false;
			this.Controls.Add(this.lblClientName);
			// 
			// lblClientInfo
			// 
			this.lblClientInfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 12.0F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
			this.lblClientInfo.ForeColor = Color.Black;
			this.lblClientInfo.BackColor = System.Drawing.Color.White;
			this.lblClientInfo.AutoSize = true;
			this.lblClientInfo.TabStop = false;
			this.lblClientInfo.Padding = new Padding(3, 3, 3, 3);
			this.Controls.Add(this.lblClientInfo);
			this.ResumeLayout(false);
		}

        public string ClientName
        {
            get { return mClientName; }
            set { mClientName = value; }
        }

        public string ClientInfo
        {
            get { return mClientInfo; }
            set { mClientInfo = value; }
        }

        public Image ClientLogo
        {
            get { return mClientLogo; }
            set { mClientLogo = value; }
        }

        public string CustName
        {
          get { return mCustName; }
          set { mCustName = value; }
        }

        public ClientBrandingControl()
		{
            InitializeComponent();
            // Transparent BackColor is only accepted once this style is enabled, so these two
            // lines must stay in this order.
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            this.BackColor = Color.Transparent;
		}

        /// <summary>
        /// Moves a running nextTop cursor down the control. Each shown section is placed at the
        /// cursor, which then moves to that section's bottom plus a gap.
        /// </summary>
        public void UpdateLayout()
        {
            this.SuspendLayout();
            int nextTop = 0;

            if (mClientLogo != null)
            {
                picLogo.Image = mClientLogo;
                picLogo.Visible = true;
                // The logo is never moved from the top, so an 80-pixel image gives a Bottom of 80
                // and the next section starts at 100.
                nextTop = picLogo.Bottom + 20;
            }
            else
            {
                picLogo.Visible = false;
                // Without a logo, the width is reset to exactly 300 even if it was wider before.
                this.Width = minimumWidth;
            }

            // minimum width
            if (this.Width < minimumWidth)
            {
                this.Width = minimumWidth;
            }

            if (!string.IsNullOrEmpty(mCustName))
            {
              lblCreatedFor.Visible = true;
              lblCreatedFor.Top = nextTop;
              nextTop = lblCreatedFor.Bottom;
              lblCustName.Visible = true;
              lblCustName.Text = mCustName;
              lblCustName.Top = nextTop;
              nextTop = lblCustName.Bottom + 10;
            }
            else
            {
              lblCreatedFor.Visible = false;
              lblCustName.Visible = false;
            }

            if (!string.IsNullOrEmpty(mClientName))
            {
                lblDesignedBy.Visible = true;
                lblDesignedBy.Top = nextTop;
                nextTop = lblDesignedBy.Bottom;
                lblClientName.Visible = true;
                lblClientName.Text = mClientName;
                lblClientName.Top = nextTop;
                nextTop = lblClientName.Bottom + 10;
            }
            else
            {
                lblDesignedBy.Visible = false;
                lblClientName.Visible = false;
            }

            if (!string.IsNullOrEmpty(mClientInfo))
            {
                lblClientInfo.Visible = true;
                lblClientInfo.Text = mClientInfo;
                // This adds to the 10 already added after a name, so the info text sits 20 pixels
                // below the last name label.
                lblClientInfo.Top = nextTop + 10;
                nextTop = lblClientInfo.Bottom;
            }
            else
            {
                lblClientInfo.Visible = false;
            }

            // The cursor's final value becomes the height, which is 0 when there is no logo and
            // all three strings are empty.
            this.Height = nextTop;

            this.ResumeLayout();

        }
    }
}
