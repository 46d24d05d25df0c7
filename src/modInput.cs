/*
 * Validates and converts text typed into Windows Forms controls. The key filters take one typed
 * character and return true when that keystroke should be cancelled. The field checks trim the
 * control's text and return true when the value is refused; on refusal they beep, show a message
 * box and highlight the control. Dimensions are read either as whole numbers or as feet-and-inches
 * text counted in 32nds of an inch, and Encode turns such a count back into text. CharCount and
 * GetDecimal are shared helpers for these parsers.
 */
using System;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace LORDETRA
{
	internal static class modInput
	{
		/// <summary>
		/// Counts occurrences of c in s using 1-based InStr, resuming one past each hit; for
		/// example "1-2-3" with "-" finds positions 2 and 4 and returns 2. It returns 0 when c is
		/// absent.
		/// </summary>
		private static int CharCount(string s, string c)
		{
			int i = Strings.InStr(s, c);
			int result = 0;
			if (i > 0)
			{
				result = 1;
				// The loop stops once i reaches the last character, because no later match can
				// start after it.
				while (i < Strings.Len(s))
				{
					i = Strings.InStr(i + 1, s, c);
					if (i <= 0)
						break;
					result++;
				}
			}
			return result;
		}

		/// <summary>
		/// The control's text is trimmed in place even when it is accepted. Empty text fails unless
		/// AllowZeroLength is set, and so does text longer than MaxLen. A true result means
		/// refused, so the caller can keep the user on the field.
		/// </summary>
		public static bool CheckText(System.Windows.Forms.Control T, short MaxLen, string Title, bool AllowZeroLength = false)
		{
			T.Text = Strings.Trim(T.Text);
			bool result = false;
			if (!AllowZeroLength & Operators.CompareString(T.Text, "", false) == 0)
			{
				result = true;
				Interaction.Beep();
				Interaction.MsgBox("You must enter enter something here.", Constants.vbCritical, Title);
			}
			else if (Strings.Len(T.Text) > MaxLen)
			{
				result = true;
				string msg = "Text is too long\r\n"
					+ "(" + Conversions.ToString(MaxLen) + " characters maximum)";
				Interaction.MsgBox(msg, Constants.vbCritical, Title);
			}
			if (result)
				modFunctions.Highlight(T);
			return result;
		}

		/// <summary>
		/// Returns true to cancel the keystroke once sText already holds MaxLen characters.
		/// Backspace (char 8) always passes, so the user can still shorten the text.
		/// </summary>
		public static bool CheckTextKey(char c, string sText, short MaxLen)
		{
			bool cancel = false;
			if (Strings.Len(sText) >= MaxLen & !(c == 8))
			{
				cancel = true;
				Interaction.Beep();
			}
			return cancel;
		}

		/// <summary>
		/// Allows digits, minus, backspace and tab, and any other key beeps and is cancelled. A
		/// minus is allowed at any position here; GetDimMetric checks where it sits when the text
		/// is parsed.
		/// </summary>
		public static bool CheckDimKey(char c)
		{
			var numbers = "0123456789-\b\t";
			if (Strings.InStr(numbers, Conversions.ToString(c)) == 0)
			{
				Interaction.Beep();
				return true;
			}
			return false;
		}

		public static bool CheckIntKey(char c, bool AllowNegative = true)
		{
			// Backspace and tab are listed so that editing and focus keys are never blocked; the
			// minus is appended only when AllowNegative is true.
			string numbers = "0123456789\b\t";
			if (AllowNegative)
				numbers = numbers + Conversions.ToString('-');
			if (Strings.InStr(numbers, Conversions.ToString(c)) == 0)
			{
				Interaction.Beep();
				return true;
			}
			return false;
		}

		public static bool CheckFloatKey(char c, bool AllowNegative = true)
		{
			// Extra decimal points are not blocked at this stage; CheckNum refuses text with more
			// than one point.
			string numbers = "0123456789.\b\t";
			if (AllowNegative)
				numbers = numbers + Conversions.ToString('-');
			if (Strings.InStr(numbers, Conversions.ToString(c)) == 0)
			{
				Interaction.Beep();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns true when refused. The tests run in order: empty text, then IsNumeric, then the
		/// minus must be first and appear only once, then at most one point and no comma, then the
		/// Lower..Upper range. The character tests narrow what IsNumeric accepts.
		/// </summary>
		public static bool CheckNum(System.Windows.Forms.Control T, int Lower, int Upper, string Title)
		{
			bool result = false;
			T.Text = Strings.Trim(T.Text);
			string strErr = "Invalid number, please retry.";
			string strMsg;
			if (Operators.CompareString(T.Text, "", false) == 0)
			{
				strMsg = "You must enter enter a value here.";
			}
			else if (!Versioned.IsNumeric(T.Text))
			{
				strMsg = strErr;
			}
			else
			{
				// i > 1 means a minus exists but is not the first character; i of 0 or 1 passes
				// this test.
				int i = Strings.InStr(T.Text, "-");
				if (i > 1 | CharCount(T.Text, "-") > 1)
				{
					strMsg = strErr;
				}
				else if (CharCount(T.Text, ".") > 1 | CharCount(T.Text, ",") > 0)
				{
					strMsg = strErr;
				}
				else
				{
					// Val reads from the start of the text, so "007" gives 7, and the accepted
					// text is rewritten as "7".
					double d = Conversion.Val(T.Text);
					// The bounds are compared as doubles, so with Lower 0 and Upper 100 the entry
					// "100.5" is refused.
					if (d < Conversion.Val(Conversions.ToString(Lower)) | d > Conversion.Val(Conversions.ToString(Upper)))
						strMsg = "Unacceptable value entered,\r\n" + "permitted range " + Conversions.ToString(Lower) + " to " + Conversions.ToString(Upper) + ".";
					else
					{
						// force to no leading zeros
						T.Text = Conversions.ToString(Conversion.Val(T.Text));
						return result;
					}
				}
			}
			// Every refused branch falls through to this shared tail, which shows the strMsg
			// chosen above.
			Interaction.Beep();
			result = true;
			Interaction.MsgBox(strMsg, Constants.vbCritical, Title);
			modFunctions.Highlight(T);
			return result;
		}

		/// <summary>
		/// Parses a whole-number dimension and returns true when refused. retval is written only
		/// when the value lies inside Lower..Upper; when parsing fails, the message comes from
		/// GetDimMetric.
		/// </summary>
		private static bool CheckDimMetric(System.Windows.Forms.Control T, int Lower, int Upper, string Title, ref int retval)
		{
			int i = 0;
			bool result = false;
			string msg = "";
			if (GetDimMetric(ref T, ref i, ref msg))
			{
				if (i < Lower | i > Upper)
				{
					msg = "Unacceptable value entered,\r\n" + "permitted range " + Conversions.ToString(Lower) + " to " + Conversions.ToString(Upper) + ".";
				}
				else
				{
					retval = i;
					return result;
				}
			}
			Interaction.Beep();
			Interaction.MsgBox(msg, Constants.vbCritical, Title);
			result = true;
			modFunctions.Highlight(T);
			return result;
		}

		private static bool CheckDimImperial(System.Windows.Forms.Control T, float Lower, float Upper, string Title, ref int retval)
		{
			int i = 0;
			bool result = false;
			string msg = "";
			if (GetDimImperial(T, ref i, ref msg))
			{
				// The bounds are given in inches and scaled to 32nds to match the decoded count,
				// so an Upper of 96 becomes 3072. The range message turns them back into text
				// through Encode.
				Upper = Upper * 32;
				Lower = Lower * 32;
				if (i < Lower | i > Upper)
				{
					var u = Encode((int)Math.Round(Upper));
					var l = Encode((int)Math.Round(Lower));
					msg = "Unacceptable value entered,\r\n" + "permitted range " + l + " to " + u + ".";
				}
				else
				{
					retval = i;
					return result;
				}
			}
			Interaction.Beep();
			Interaction.MsgBox(msg, Constants.vbCritical, Title);
			result = true;
			modFunctions.Highlight(T);
			return result;
		}

		public static string DimToStr(int lDim)
		{
			// Str puts a leading space before non-negative numbers, which Trim removes, so 25
			// becomes "25".
			string result = Strings.Trim(Conversion.Str(lDim));
			return result;
		}

		/// <summary>
		/// Reads the control as a whole number with no range check and drops the message text.
		/// Unlike the Check functions, true here means success.
		/// </summary>
		public static bool GetDim(System.Windows.Forms.Control T, ref int retval)
		{
			bool result;
			string msg = "";
			result = GetDimMetric(ref T, ref retval, ref msg);
			return result;
		}

		/// <summary>
		/// Returns true with retval in 32nds of an inch when the text parses. More than one foot
		/// mark, inch mark or decimal point is refused with a message. Any exception is swallowed
		/// and leaves the result false.
		/// </summary>
		private static bool GetDimImperial(System.Windows.Forms.Control T, ref int retval, ref string msg)
		{
			bool result = false;
			Information.Err().Clear();
			try
			{
				retval = 0;
				int i;
				string s = Strings.Trim(T.Text);
				string strErr = "Invalid number, please retry.";
				if (Operators.CompareString(s, "", false) == 0)
				{
					msg = "You must enter enter a value here.";
				}
				else if (CharCount(s, "'") > 1)
				{
					msg = strErr;
				}
				else if (CharCount(s, "\"") > 1)
				{
					msg = strErr;
				}
				else if (CharCount(s, ".") > 1)
				{
					msg = strErr;
				}
				else
				{
					bool valid = false;
					i = Decode(s, ref valid);
					if (!valid)
					{
						msg = strErr;
					}
					else
					{
						retval = i;
						result = true;
					}
				}
			}
			catch
			{
				Information.Err().Clear();
			}
			return result;
		}

		/// <summary>
		/// True means success. The text is refused when a minus is repeated or not first, or when
		/// IsNumeric rejects it. T is passed by ref but is only read here.
		/// </summary>
		private static bool GetDimMetric(ref System.Windows.Forms.Control T, ref int retval, ref string msg)
		{
			bool result = false;
			Information.Err().Clear();
			try
			{
				int i;
				retval = 0;
				string s = Strings.Trim(T.Text);
				if (Operators.CompareString(s, "", false) == 0)
				{
					msg = "You must enter enter a value here.";
				}
				else
				{
					i = Strings.InStr(s, "-");
					if (i > 1 | CharCount(s, "-") > 1 | !Versioned.IsNumeric(s))
					{
						msg = "Invalid number, please retry.";
					}
					else
					{
						// Math.Round uses banker's rounding, so 2.5 gives 2. The checked cast
						// throws when the value exceeds the int range, and the catch reports that
						// as an invalid number.
						i = checked((int)Math.Round(Conversion.Val(s)));
						retval = i;
						result = true;
					}
				}
			}
			catch
			{
				result = false;
				msg = "Invalid number, please retry.";
				Information.Err().Clear();
			}
			return result;
		}

		/// <summary>
		/// Converts feet-and-inches text to 32nds of an inch. A leading minus is stripped and
		/// applied again at the end. Text before ' is feet; the rest is inches, with an optional
		/// fraction read by GetDecimal. For example, "1'6-1/2" gives f1 = 1 and f2 = 6.5, so 32 ×
		/// (12 + 6.5) = 592.
		/// </summary>
		private static int Decode(string sImp, ref bool valid)
		{
			Information.Err().Clear();
			int retval = 0;
			try
			{
				bool bNeg = false;
				float f1 = 0;
				if (Strings.InStr(sImp, "-") == 1)
				{
					bNeg = true;
					sImp = Strings.Right(sImp, Strings.Len(sImp) - 1);
				}
				int i = Strings.InStr(sImp, "'");
				if (i > 0)
				{
					f1 = GetDecimal(Strings.Left(sImp, i - 1));
					sImp = Strings.Right(sImp, Strings.Len(sImp) - i);
				}
				float f2 = GetDecimal(sImp);
				// Inches above 12 are refused only when feet were given; "14" on its own is
				// accepted as 448.
				if (i > 0 & f2 > 12)
					valid = false;
				else
					valid = true;
				retval = checked((int)Math.Round(32 * (f1 * 12 + f2) + 0));
				if (bNeg)
					retval = -retval;
			}
			catch
			{
				valid = false;
				Information.Err().Clear();
			}
			return retval;
		}

		/// <summary>
		/// Formats a count of 32nds as text. Feet are split off only when Def.DisplayInches is
		/// false, using integer division by 384 (12 × 32). The remaining fraction is reduced to
		/// halves, quarters, eighths, sixteenths or 32nds. For example, 592 gives 1 foot,
		/// Int(208/32) = 6 inches and 16 left over, which is "1' 6-1/2\"".
		/// </summary>
		private static string Encode(int i32)
		{
			bool bNegative = default;
			if (i32 < 0)
			{
				i32 = Math.Abs(i32);
				bNegative = true;
			}
			float lFeet = 0;
			if (!modMain.Def.DisplayInches)
				lFeet = i32 / 384;
			float lInches = Conversion.Int((i32 - (lFeet * 12 * 32)) / 32);
			int i32Frac = (int)Math.Round(i32 - (lFeet * 384) - (lInches * 32));
			string sFraction;
			if (i32Frac == 0)
				sFraction = "";
			else if (i32Frac == 16)
				sFraction = "-1/2";
			else if (i32Frac % 8 == 0)
				sFraction = "-" + Conversions.ToString(i32Frac / 8.0) + "/4";
			else if (i32Frac % 4 == 0)
				sFraction = "-" + Conversions.ToString(i32Frac / 4.0) + "/8";
			else if (i32Frac % 2 == 0)
				sFraction = "-" + Conversions.ToString(i32Frac / 2.0) + "/16";
			else
				sFraction = "-" + Conversions.ToString(i32Frac) + "/32";
			string sResult;
			// With no whole inches, the fraction's leading dash is dropped, so 8 gives "1/4\"".
			if (lFeet > 0)
				sResult = Conversions.ToString(lFeet) + "' " + Conversions.ToString(lInches) + sFraction + "\"";
			else if (lInches > 0)
				sResult = Conversions.ToString(lInches) + sFraction + "\"";
			else if (Operators.CompareString(sFraction, "", false) == 0)
				sResult = "0\"";
			else
				sResult = Strings.Right(sFraction, Strings.Len(sFraction) - 1) + "\"";
			if (bNegative)
				sResult = "-" + sResult;
			return sResult;
		}

		// Calculate decimal value of a fraction
		private static float GetDecimal(string sFraction)
		{
			// Walks left from the slash until a space or dash to collect the numerator, cuts
			// "numerator/denominator" off the end, then adds Val of what remains. For example,
			// "6-1/2" gives 1/2 + Val("6-") = 6.5. A zero denominator drops the fraction part.
			string s1 = "";
			float f = 0;
			int i = Strings.InStr(sFraction, "/");
			if (i > 0)
			{
				string s2 = Strings.Right(sFraction, Strings.Len(sFraction) - i);
                for (int pos = i - 1; pos >= 1; pos += -1)
                {
                    string s3 = Strings.Mid(sFraction, pos, 1);
                    if (Operators.CompareString(s3, " ", false) == 0 | Operators.CompareString(s3, "-", false) == 0)
						break;
					s1 = s3 + s1;
				}
				sFraction = Strings.Left(sFraction, Strings.Len(sFraction) - Strings.Len(s1 + "/" + s2));
				if (Conversion.Val(s2) != 0)
					f = (float)(Conversion.Val(s1) / Conversion.Val(s2));
			}
			f = f + (float)Conversion.Val(sFraction);
			return f;
		}

		/// <summary>
		/// Validates only through CheckDimMetric with the mm bounds. It returns true when refused
		/// and sets retval only when the value is accepted.
		/// </summary>
		public static bool CheckDim(System.Windows.Forms.Control T, int mmLower, int mmUpper, float inLower, float inUpper, string Title, ref int retval)
		{
			bool result;
			result = CheckDimMetric(T, mmLower, mmUpper, Title, ref retval);
			return result;
		}

		/// <summary>
		/// For a drop-down-list ComboBox, Value selects an item by index; every other control
		/// receives Value as text.
		/// </summary>
		public static void OutputDim(System.Windows.Forms.Control T, int Value)
		{
			if (T is System.Windows.Forms.ComboBox)
			{
				if (((System.Windows.Forms.ComboBox)T).DropDownStyle == System.Windows.Forms.ComboBoxStyle.DropDownList)
				{
					((System.Windows.Forms.ComboBox)T).SelectedIndex = Value;
				}
				else
				{
					T.Text = Conversions.ToString(Value);
				}
			}
			else
			{
				T.Text = Conversions.ToString(Value);
			}
		}
	}
}
