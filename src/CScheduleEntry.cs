/*
 * Holds one schedule row of code, description, quantity, price and sizes. Setting Price on a
 * non-extra entry passes the code and price by reference to the room's ChangeUnitPrice and keeps
 * whatever code comes back. FileRead assigns the fields directly, so it skips that call, and it
 * marks each entry it reads as extra.
 */
using System;
using VB = Microsoft.VisualBasic;

namespace LORDETRA
{
	internal class CScheduleEntry
	{
		public string Code
		{
			get { return this.mCode; }
			set { this.mCode = value; }
		}
		private string mCode;
		
		public string Description
		{
			get { return this.mDescription; }
			set { this.mDescription = value; }
		}
		private string mDescription;
		public float Quantity;
		public int RowNo;
		public bool IsExtra;
		public bool CustomPrice;
		public float Price
		{
			get { return this.mPrice; }
			set { this.mPrice = value;
				if (this.IsExtra == false)
				{
					// A property cannot be passed by ref, so the code goes through a local.
					string code = this.Code;
					modMain.Room.ChangeUnitPrice(ref code, ref this.mPrice);
					this.Code = code;
				}
			}
		}
		private float mPrice;
		public string OriginalCode
		{
			get { return this.mOriginalCode; }
			set { this.mOriginalCode = value; }
		}
		private string mOriginalCode;
		public short Depth;
		public short Width;
		public short Height;
		public bool UseCombo;
		
		public CScheduleEntry()
		{
			this.UseCombo = false;
		}
		public void FileRead(CBinaryReader br)
		{
			
			if (modMain.FileFormatVersion >= 8)
			{
				this.mCode = VB.Strings.Trim(new String(br.ReadChars(15)));
				this.mDescription = VB.Strings.Trim(new String(br.ReadChars(50)));
			}
			else
			{
				this.mCode = br.ReadByteString(15);
				this.mDescription = br.ReadByteString(50);
			}
			this.Quantity = br.ReadSingle();
			this.mPrice = br.ReadSingle();
			this.IsExtra = true;
		}
	}
}
