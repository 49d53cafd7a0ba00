/*
 * Sets up the calculator window when it loads. It shows the tray icon with a balloon hint, colours
 * and limits the two text boxes, and keeps the form above other windows. It then reads saved
 * settings and constants from the registry before the result box is cleared.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace TheCalcMan
{
    public partial class calc
    {
        private void calc_Load(object sender, EventArgs e)
        {
            Notify.Visible = true;
            Notify.Icon = Icon;
            Notify.ShowBalloonTip(5000, "TheCalcMan", "LanviRix Corp.\r\nWhen you will click at any other part of your screen then TheCalcMan will go to background. If you want it to come back just click here.", ToolTipIcon.Info);
            txtQuery.BackColor = Color.LightSkyBlue;
            txtResult.BackColor = Color.LightGreen;
            txtQuery.MaxLength = 59;
            txtQuery.BorderStyle = BorderStyle.FixedSingle;
            txtResult.BorderStyle = BorderStyle.FixedSingle;
            TopLevel = true;
            TopMost = true;
            // InitializeRegistry ends with RELOADCONST, which writes a status message into
            // txtResult, so the next line clears it again.
            InitializeRegistry();
            txtResult.Text = "";
            queryfocus = Color.LightSkyBlue;
            resultfocus = Color.LightGreen;
        }
    }

}
