/*
 * Holds the calculator's window behaviour and stored settings. It includes the factorial used by
 * the query handler, a fade-in timer, keeping the window inside the primary screen's working area,
 * a fixed height, and hiding on focus loss with a tray icon click to show it again.
 * InitializeRegistry reads transparency, constant-operator mode and width from the program's key
 * under HKEY_CURRENT_USER, writes defaults where values are missing, and then calls RELOADCONST.
 * Constants typed as const(name=value) are stored as values under a consts subkey and read back
 * into the parallel consts and constsval arrays.
 */
using System;
using System.Windows.Forms;

using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace TheCalcMan
{
    public partial class calc
    {
        /// <summary>
        /// Returns n! as text, with 0! = 1. It returns "0" for n &lt; 0, and returns "Value too
        /// large" once the product no longer fits in a ulong, which first happens at 21.
        /// </summary>
        private string CalcFactorial(int number)
        {
            string CalcFactorialRet = default(string);
            try
            {
                ulong intfactorial;
                if (number >= 0)
                {
                    intfactorial = 1;
                    // The loop counts down, so 5 becomes 5·4·3·2; for 0 and 1 it does not run and
                    // the value stays 1.
                    while (number > 1)
                    {
                        // The product is formed in decimal, which can hold it; Convert.ToUInt64
                        // throws OverflowException once it passes the ulong maximum of
                        // 18446744073709551615, and the catch turns that into the message.
                        intfactorial = Convert.ToUInt64((decimal)intfactorial * number);
                        number -= 1;
                    }
                    // Str adds a leading space for non-negative numbers, giving " 120" for 5.
                    CalcFactorialRet = Conversion.Str(intfactorial);
                }
                else
                {
                    CalcFactorialRet = "0";
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                CalcFactorialRet = "Value too large";
                ProjectData.ClearProjectError();
            }
            return CalcFactorialRet;
        }

        /// <summary>
        /// Each tick sets the opacity and then steps m_Opacity by 10. Starting from 0, the ninth
        /// tick sets 0.8, m_Opacity reaches 90 and the timer stops, so the fade ends at 80%
        /// opacity.
        /// </summary>
        private void tmrVisualEffects_Tick(object sender, EventArgs e)
        {
            Opacity = m_Opacity / 100d;
            m_Opacity = checked(m_Opacity + 10);
            if (m_Opacity >= 90)
            {
                tmrVisualEffects.Stop();
                tmrVisualEffects.Enabled = false;
            }
        }

        private void calc_LocationChanged(object sender, EventArgs e)
        {
            // Within 40 pixels of the left or top, the window snaps to 0; negative positions also
            // snap.
            if (Left < 40)
            {
                Left = 0;
            }
            if (Top < 40)
            {
                Top = 0;
            }
            // A window that reaches past the right or bottom of the working area is pushed back so
            // that its edge lines up with it.
            if (checked(Left + Width) > Screen.PrimaryScreen.WorkingArea.Right)
            {
                Left = checked(Screen.PrimaryScreen.WorkingArea.Right - Width);
            }
            if (checked(Top + Height) > Screen.PrimaryScreen.WorkingArea.Bottom)
            {
                Top = checked(Screen.PrimaryScreen.WorkingArea.Bottom - Height);
            }
        }

        private void calc_Resize(object sender, EventArgs e)
        {
            // The height is forced back to calcheight (91) on every resize, so only the width can
            // be changed by the user.
            Height = calcheight;
        }

        private void calc_ResizeEnd(object sender, EventArgs e)
        {
            // The width is saved as text when a resize ends; InitializeRegistry converts it back
            // with Conversions.ToInteger.
            using (var key = My.MyProject.Computer.Registry.CurrentUser.CreateSubKey(@"Software\LanviRix Corp.\TheCalcMan"))
                key.SetValue("Width", Width.ToString());
        }

        private void Notify_Click(object sender, EventArgs e)
        {
            Show();
        }

        private void txtQuery_LostFocus(object sender, EventArgs e)
        {
            // This handler serves the query box, the result box and the form, so moving focus
            // between them keeps the window visible; it hides only when none of the three has
            // focus.
            if (!txtQuery.Focused & !txtResult.Focused & !Focused)
                Hide();
        }

        /// <summary>
        /// The value names read here must stay identical to those written in the catch and else
        /// branches, or defaults are written again on every start.
        /// </summary>
        private void InitializeRegistry()
        {
            try
            {
                // If the key does not exist, OpenSubKey returns null and the call throws; the
                // catch then turns the fade on and creates the key with that value set to "True".
                // A stored "False" leaves the opacity unchanged.
                if (Operators.ConditionalCompareObjectEqual(My.MyProject.Computer.Registry.CurrentUser.OpenSubKey(@"Software\LanviRix Corp.\TheCalcMan").GetValue("Tranparency"), "True", false))
                {
                    Opacity = 0;
                    tmrVisualEffects.Enabled = true;
                    tmrVisualEffects.Start();
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                Opacity = 0;
                tmrVisualEffects.Enabled = true;
                tmrVisualEffects.Start();
                My.MyProject.Computer.Registry.CurrentUser.CreateSubKey(@"Software\LanviRix Corp.\TheCalcMan").SetValue("Tranparency", "True");
                ProjectData.ClearProjectError();
            }
            try
            {
                // "True" turns the mode on; a missing value is written as "False" and the mode
                // stays off from the constructor; any other value turns it off. A missing key
                // throws, and the exception is ignored.
                if (Operators.ConditionalCompareObjectEqual(My.MyProject.Computer.Registry.CurrentUser.OpenSubKey(@"Software\LanviRix Corp.\TheCalcMan").GetValue("Constant Operaor"), "True", false))
                {
                    ConstantOperator = true;
                    Text = "TheCalcMan: Constant Operator: Do some operations to set";
                }
                else if (Operators.ConditionalCompareObjectEqual(My.MyProject.Computer.Registry.CurrentUser.OpenSubKey(@"Software\LanviRix Corp.\TheCalcMan").GetValue("Constant Operaor"), null, false))
                {
                    My.MyProject.Computer.Registry.CurrentUser.CreateSubKey(@"Software\LanviRix Corp.\TheCalcMan").SetValue("Constant Operaor", "False");
                }
                else
                {
                    ConstantOperator = false;
                    Text = "TheCalcMan";
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }
            try
            {
                // With no saved width, the default 471 is used and saved; a stored value that is
                // not an integer throws, and the designer width stays.
                if (Operators.ConditionalCompareObjectEqual(My.MyProject.Computer.Registry.CurrentUser.OpenSubKey(@"Software\LanviRix Corp.\TheCalcMan").GetValue("Width"), null, false))
                {
                    Width = calcwidth;
                    My.MyProject.Computer.Registry.CurrentUser.CreateSubKey(@"Software\LanviRix Corp.\TheCalcMan").SetValue("Width", calcwidth.ToString());
                }
                else
                {
                    Width = Conversions.ToInteger(My.MyProject.Computer.Registry.CurrentUser.OpenSubKey(@"Software\LanviRix Corp.\TheCalcMan").GetValue("Width"));
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                ProjectData.ClearProjectError();
            }
            // RELOADCONST writes its status message into txtResult, and calc_Load clears it
            // afterwards.
            RELOADCONST();
        }

        private void storeconsts(string s)
        {
            s = Strings.Trim(s);
            int x, y;
            x = Strings.InStr(1, s, "(", CompareMethod.Text);
            y = Strings.InStr(1, s, ")", CompareMethod.Text);

            if (x > 0 & y > 0)
            {
                // Example "const(pi=3.14)": "(" is at 6 and ")" at 14, so Mid starts at 7 and
                // returns "pi=3.14)", including the closing bracket. Only the first "(" and the
                // first ")" are used.
                s = Strings.Mid(s, x + 1, y - x + 1);
                My.MyProject.Computer.Registry.CurrentUser.CreateSubKey(@"Software\LanviRix Corp.\TheCalcMan\consts").SetValue(detconst(s), detconstval(s));
                // For that example, the name is "pi" and the stored value is " 3.14", with the
                // leading space from Str.
                txtResult.Text = "Constant Stored: " + detconst(s) + " = " + detconstval(s);
                txtResult.SelectAll();
            }
            else
            {
                txtResult.Text = "The correct syntax is -> const(<var name>=<varvalue>)";
            }
        }

        private string detconst(string s)
        {
            s = Strings.Trim(s);
            int x;
            x = Strings.InStr(1, s, "=", CompareMethod.Text);
            // Without "=" the length is -1 and Mid throws; the exception reaches the message box
            // in txtQuery_KeyDown.
            return Strings.Mid(s, 1, x - 1);
        }

        private string detconstval(string s)
        {
            s = Strings.Trim(s);
            int x;
            x = Strings.InStr(1, s, "=", CompareMethod.Text);
            // For "pi=3.14)": "=" is at 3 and the length is 8, so Mid takes 8-3-1 = 4 characters
            // from 4, "3.14", and the closing bracket is dropped. Text that Val cannot read is
            // stored as " 0".
            return Conversion.Str(Conversion.Val(Strings.Mid(s, x + 1, s.Length - x - 1)));
        }

        /// <summary>
        /// Returns the stored values in GetValueNames order. The array is one longer than the value
        /// count, so with 2 constants it is [v0, v1, null].
        /// </summary>
        private string[] loadconstantsval()
        {
            string[] loadconstantsvalRet = default(string[]);
            string[] consts;
            string[] constsval;
            string[] consta;
            int c;
            c = My.MyProject.Computer.Registry.CurrentUser.OpenSubKey(@"Software\LanviRix Corp.\TheCalcMan\consts", true).ValueCount;
            consta = new string[checked(c + 1)];
            constsval = new string[checked(c + 1)];
            consts = new string[checked(c + 1)];
            {
                var constsKey = My.MyProject.Computer.Registry.CurrentUser.OpenSubKey(@"Software\LanviRix Corp.\TheCalcMan\consts");
                for (int i = 0; i < c; i++)
                {
                    consta[i] = constsKey.GetValueNames()[i];
                    constsval[i] = Conversions.ToString(constsKey.GetValue(consta[i]));
                    consts[i] = constsval[i];
                }
            }
            loadconstantsvalRet = consts;

            return loadconstantsvalRet;
        }

        /// <summary>
        /// Returns the value names in the same order and with the same length as loadconstantsval,
        /// so consts[i] names constsval[i].
        /// </summary>
        private string[] loadconstants()
        {
            string[] loadconstantsRet = default(string[]);
            string[] consts;
            string[] consta;
            int c;
            c = My.MyProject.Computer.Registry.CurrentUser.OpenSubKey(@"Software\LanviRix Corp.\TheCalcMan\consts", true).ValueCount;
            consta = new string[checked(c + 1)];
            consts = new string[checked(c + 1)];
            {
                var constsKey = My.MyProject.Computer.Registry.CurrentUser.OpenSubKey(@"Software\LanviRix Corp.\TheCalcMan\consts");
                for (int i = 0; i < c; i++)
                {
                    consta[i] = constsKey.GetValueNames()[i];
                    consts[i] = consta[i];
                }
            }
            loadconstantsRet = consts;

            return loadconstantsRet;
        }

        private void RELOADCONST()
        {
            try
            {
                // A missing consts key makes OpenSubKey return null and throws, which shows
                // "Unable to load constants"; with zero values the arrays are left as they were.
                if (My.MyProject.Computer.Registry.CurrentUser.OpenSubKey(@"Software\LanviRix Corp.\TheCalcMan\consts").ValueCount > 0)
                {
                    intConstCount = My.MyProject.Computer.Registry.CurrentUser.OpenSubKey(@"Software\LanviRix Corp.\TheCalcMan\consts", true).ValueCount;
                    constsval = loadconstantsval();
                    consts = loadconstants();
                    txtResult.Text = "Constants Loaded";
                }
                else
                {
                    txtResult.Text = "No constants saved";
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                txtResult.Text = "Unable to load constants";
                ProjectData.ClearProjectError();
            }
        }
    }

}
