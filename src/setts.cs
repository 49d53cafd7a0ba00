/*
 * Settings window for the calculator. When shown, it loads two checkbox options from a per-user
 * registry key, and Save writes them back. A second button registers the running executable to
 * start at logon. The constant-operator checkbox is wired through its property setter to a handler
 * that pushes its state straight into the calc form and retitles it, so the change takes effect
 * before saving. Loading sets that checkbox, which fires the same handler whenever the stored
 * value differs from its current state.
 */
namespace TheCalcMan
{
    using Microsoft.VisualBasic;
    using Microsoft.VisualBasic.CompilerServices;
    using Microsoft.Win32;
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;
    using TheCalcMan.My;

    [DesignerGenerated()]
    public class setts : Form
    {
        private IContainer components;
        [AccessedThroughProperty("btnSave")]
        private Button _btnSave;
        [AccessedThroughProperty("chkTransparency")]
        private CheckBox _chkTransparency;
        [AccessedThroughProperty("chkConstantOperator")]
        private CheckBox _chkConstantOperator;
        [AccessedThroughProperty("Button1")]
        private Button _Button1;

        [DebuggerNonUserCode()]
        public setts()
        {
            // Load is hooked before InitializeComponent, but the handler only runs once the form
            // is shown, when every control exists.
            this.Load += new EventHandler(this.setts_Load);
            this.InitializeComponent();
        }

        [DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            try
            {
                // Designer components are released only on an explicit Dispose, not from the
                // finalizer, and base.Dispose still runs if that throws.
                if (disposing && (this.components != null))
                {
                    this.components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        [DebuggerStepThrough()]
        private void InitializeComponent()
        {
            this.btnSave = new Button();
            this.chkTransparency = new CheckBox();
            this.chkConstantOperator = new CheckBox();
            this.Button1 = new Button();
            this.SuspendLayout();
            this.btnSave.Font = new Font("Microsoft Sans Serif", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.btnSave.Location = new Point(145, 31);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new Size(135, 21);
            this.btnSave.TabIndex = 0;
            this.btnSave.Text = "Save Settings";
            this.btnSave.UseVisualStyleBackColor = true;
            this.chkTransparency.AutoSize = true;
            this.chkTransparency.Checked = true;
            this.chkTransparency.CheckState = CheckState.Checked;
            this.chkTransparency.Location = new Point(12, 12);
            this.chkTransparency.Name = "chkTransparency";
            this.chkTransparency.Size = new Size(127, 17);
            this.chkTransparency.TabIndex = 2;
            this.chkTransparency.Text = "Enable Transparency";
            this.chkTransparency.UseVisualStyleBackColor = true;
            this.chkConstantOperator.AutoSize = true;
            this.chkConstantOperator.Location = new Point(12, 35);
            this.chkConstantOperator.Name = "chkConstantOperator";
            this.chkConstantOperator.Size = new Size(112, 17);
            this.chkConstantOperator.TabIndex = 3;
            this.chkConstantOperator.Text = "Constant Operator";
            this.chkConstantOperator.UseVisualStyleBackColor = true;
            this.Button1.Location = new Point(145, 8);
            this.Button1.Name = "Button1";
            this.Button1.Size = new Size(135, 21);
            this.Button1.TabIndex = 4;
            this.Button1.Text = "Start with Winodws";
            this.Button1.UseVisualStyleBackColor = true;
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(295, 63);
            this.Controls.Add(this.Button1);
            this.Controls.Add(this.chkConstantOperator);
            this.Controls.Add(this.chkTransparency);
            this.Controls.Add(this.btnSave);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "setts";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Settings TheCalcMan";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void setts_Load(object sender, EventArgs e)
        {
            this.TopMost = true;
            try
            {
                // The comparison is case-sensitive against "True", the text that bool.ToString()
                // writes in btnSave_Click. If the subkey is absent, OpenSubKey yields null and
                // GetValue throws. The catch swallows that, and both boxes keep their designer
                // defaults: transparency checked, constant operator unchecked.
                if (Operators.ConditionalCompareObjectEqual(MyProject.Computer.Registry.CurrentUser.OpenSubKey(@"Software\LanviRix Corp.\TheCalcMan").GetValue("Tranparency"), "True", false))
                {
                    this.chkTransparency.Checked = true;
                }
                else
                {
                    this.chkTransparency.Checked = false;
                }
                // Setting Checked here raises CheckedChanged, so a stored "True" also switches the
                // calc form into constant-operator mode. This value name must match the one
                // written in btnSave_Click exactly.
                if (Operators.ConditionalCompareObjectEqual(MyProject.Computer.Registry.CurrentUser.OpenSubKey(@"Software\LanviRix Corp.\TheCalcMan").GetValue("Constant Operaor"), "True", false))
                {
                    this.chkConstantOperator.Checked = true;
                }
                else
                {
                    this.chkConstantOperator.Checked = false;
                }
            }
            catch (Exception exception)
            {
                ProjectData.SetProjectError(exception);
                ProjectData.ClearProjectError();
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // CreateSubKey opens the key, or creates it on first save. There is no try block, so a
            // registry failure propagates to the caller. Transparency is only stored here, since
            // nothing in this form applies it.
            using (var key = MyProject.Computer.Registry.CurrentUser.CreateSubKey(@"Software\LanviRix Corp.\TheCalcMan"))
            {
                key.SetValue("Tranparency", this.chkTransparency.Checked.ToString());
                key.SetValue("Constant Operaor", this.chkConstantOperator.Checked.ToString());
            }
            Interaction.MsgBox("Saved", MsgBoxStyle.Information, null);
        }

        private void chkConstantOperator_CheckedChanged(object sender, EventArgs e)
        {
            // The title is chosen from the property read back after the assignment, not from the
            // checkbox itself.
            MyProject.Forms.calc.ConstantOperator = this.chkConstantOperator.Checked;
            if (!MyProject.Forms.calc.ConstantOperator)
            {
                MyProject.Forms.calc.Text = "TheCalcMan";
            }
            else
            {
                MyProject.Forms.calc.Text = "TheCalcMan: Constant Operator: Do some operations to set";
            }
        }

        private void Button1_Click(object sender, EventArgs e)
        {
            try
            {
                // Writes a value named TheCalcMan under the current user's Run key, so Windows
                // launches this executable at logon. Clicking again overwrites the same entry with
                // the current path.
                using (var key = MyProject.Computer.Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run"))
                    key.SetValue("TheCalcMan", Application.ExecutablePath);
                Interaction.MsgBox("Done.", MsgBoxStyle.OkOnly, null);
            }
            catch (Exception exception)
            {
                ProjectData.SetProjectError(exception);
                // Any exception reaches this message, not only a permissions failure.
                Interaction.MsgBox("Failed. Permission to write at Registry not granted", MsgBoxStyle.OkOnly, null);
                ProjectData.ClearProjectError();
            }
        }

        internal virtual Button btnSave
        {
            [DebuggerNonUserCode()]
            get
            {
                return this._btnSave;
            }
            [MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode()]
            set
            {
                // A fresh delegate still removes the earlier one, because delegates compare equal
                // by target and method. Detaching first stops a replaced button from keeping this
                // handler.
                EventHandler handler = new EventHandler(this.btnSave_Click);
                if (this._btnSave != null)
                {
                    this._btnSave.Click -= handler;
                }
                this._btnSave = value;
                if (this._btnSave != null)
                {
                    this._btnSave.Click += handler;
                }
            }
        }

        internal virtual CheckBox chkTransparency
        {
            [DebuggerNonUserCode()]
            get
            {
                return this._chkTransparency;
            }
            [MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode()]
            set
            {
                // No handler is attached, so toggling this box does nothing until Save stores it.
                this._chkTransparency = value;
            }
        }

        internal virtual CheckBox chkConstantOperator
        {
            [DebuggerNonUserCode()]
            get
            {
                return this._chkConstantOperator;
            }
            [MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode()]
            set
            {
                EventHandler handler = new EventHandler(this.chkConstantOperator_CheckedChanged);
                if (this._chkConstantOperator != null)
                {
                    this._chkConstantOperator.CheckedChanged -= handler;
                }
                this._chkConstantOperator = value;
                if (this._chkConstantOperator != null)
                {
                    this._chkConstantOperator.CheckedChanged += handler;
                }
            }
        }

        internal virtual Button Button1
        {
            [DebuggerNonUserCode()]
            get
            {
                return this._Button1;
            }
            [MethodImpl(MethodImplOptions.Synchronized), DebuggerNonUserCode()]
            set
            {
                EventHandler handler = new EventHandler(this.Button1_Click);
                if (this._Button1 != null)
                {
                    this._Button1.Click -= handler;
                }
                this._Button1 = value;
                if (this._Button1 != null)
                {
                    this._Button1.Click += handler;
                }
            }
        }
    }
}
