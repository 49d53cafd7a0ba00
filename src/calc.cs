/*
 * Declares the calculator form: two text boxes, a fade timer and a tray icon, plus the fields that
 * the other parts of the class share. Each control is wrapped in a property whose setter moves the
 * event handlers from the old control to the new one. The constructor hooks the form-level events
 * and sets the fixed height, default width and operator list before InitializeComponent creates
 * the controls through those setters.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;

using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace TheCalcMan
{
    [DesignerGenerated()]
    public partial class calc : Form
    {
        private TextBox _txtQuery;
        /// <summary>
        /// Setting this property detaches LostFocus and KeyDown from the previous box and attaches
        /// them to the new one; assigning null only detaches. The setter is synchronized on the
        /// form instance.
        /// </summary>
        internal virtual TextBox txtQuery
        {
            [DebuggerNonUserCode()]
            get
            {
                return _txtQuery;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            [DebuggerNonUserCode()]
            set
            {
                EventHandler txtQuery_LostFocusEventHandler = new EventHandler(txtQuery_LostFocus);
                KeyEventHandler txtQuery_KeyDownEventHandler = new KeyEventHandler(txtQuery_KeyDown);
                if (_txtQuery != null)
                {
                    _txtQuery.LostFocus -= txtQuery_LostFocusEventHandler;
                    _txtQuery.KeyDown -= txtQuery_KeyDownEventHandler;
                }
                _txtQuery = value;
                if (_txtQuery != null)
                {
                    _txtQuery.LostFocus += txtQuery_LostFocusEventHandler;
                    _txtQuery.KeyDown += txtQuery_KeyDownEventHandler;
                }
            }
        }

        private TextBox _txtResult;
        internal virtual TextBox txtResult
        {
            [DebuggerNonUserCode()]
            get
            {
                return _txtResult;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            [DebuggerNonUserCode()]
            set
            {
                // The result box shares the query box's LostFocus handler, so focus moving between
                // the two is judged as one.
                EventHandler txtQuery_LostFocusEventHandler = new EventHandler(txtQuery_LostFocus);
                if (_txtResult != null)
                {
                    _txtResult.LostFocus -= txtQuery_LostFocusEventHandler;
                }
                _txtResult = value;
                if (_txtResult != null)
                {
                    _txtResult.LostFocus += txtQuery_LostFocusEventHandler;
                }
            }
        }

        /// <summary>
        /// Last answer as text: written by AfterCalc and read by the r shorthand, constant-operator
        /// mode and the operand fallbacks. It is null until the first calculation.
        /// </summary>
        private string result;

        private Timer _tmrVisualEffects;
        internal virtual Timer tmrVisualEffects
        {
            [DebuggerNonUserCode()]
            get
            {
                return _tmrVisualEffects;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            [DebuggerNonUserCode()]
            set
            {
                EventHandler tmrVisualEffects_TickEventHandler = new EventHandler(tmrVisualEffects_Tick);
                if (_tmrVisualEffects != null)
                {
                    _tmrVisualEffects.Tick -= tmrVisualEffects_TickEventHandler;
                }
                _tmrVisualEffects = value;
                if (_tmrVisualEffects != null)
                {
                    _tmrVisualEffects.Tick += tmrVisualEffects_TickEventHandler;
                }
            }
        }

        /// <summary>
        /// calcheight is the height calc_Resize enforces; calcwidth is the width used when none is
        /// saved.
        /// </summary>
        private int calcheight;
        private int calcwidth;

        private NotifyIcon _Notify;
        internal virtual NotifyIcon Notify
        {
            [DebuggerNonUserCode()]
            get
            {
                return _Notify;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            [DebuggerNonUserCode()]
            set
            {
                EventHandler Notify_ClickEventHandler = new EventHandler(Notify_Click);
                if (_Notify != null)
                {
                    _Notify.Click -= Notify_ClickEventHandler;
                }
                _Notify = value;
                if (_Notify != null)
                {
                    _Notify.Click += Notify_ClickEventHandler;
                }
            }
        }

        /// <summary>
        /// Number of stored constants at the last successful reload.
        /// </summary>
        private int intConstCount;
        public bool ConstantOperator;

        /// <summary>
        /// Same order as the checks in strDetermineOprator.
        /// </summary>
        private string[] oprators;
        /// <summary>
        /// Parallel arrays filled by RELOADCONST: entry i of constsval is the value of the name in
        /// entry i of consts.
        /// </summary>
        private string[] constsval;
        private string[] consts;

        private Color queryfocus;
        private Color querynot;
        private Color resultfocus;
        private Color resultnot;

        /// <summary>
        /// Starts empty, which matches no case in the constant-operator switch, until a full
        /// expression has been evaluated in that mode.
        /// </summary>
        private string lastOperator = "";
        /// <summary>
        /// Opacity in percent, stepped by tmrVisualEffects_Tick.
        /// </summary>
        private int m_Opacity;

        /// <summary>
        /// The form's own LostFocus uses the same handler as the text boxes. calcheight is set
        /// before InitializeComponent, because calc_Resize is already hooked and reads it on any
        /// resize.
        /// </summary>
        public calc()
        {
            Load += new EventHandler(calc_Load);
            LocationChanged += new EventHandler(calc_LocationChanged);
            Resize += new EventHandler(calc_Resize);
            ResizeEnd += new EventHandler(calc_ResizeEnd);
            LostFocus += new EventHandler(txtQuery_LostFocus);
            calcheight = 91;
            calcwidth = 471;
            ConstantOperator = false;
            oprators = new string[] { "/", "*", "+", "^", "-", "!" };
            InitializeComponent();
        }
        [DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            try
            {
                // The timer and tray icon are created with this container, so disposing it
                // disposes them as well.
                if (disposing && components != null)
                {
                    components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// The timer interval is 25 ms, so the nine-step fade in tmrVisualEffects_Tick lasts about
        /// 225 ms; pixels in DarkViolet are drawn transparent.
        /// </summary>
        [DebuggerStepThrough()]
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(calc));
            this.txtQuery = new System.Windows.Forms.TextBox();
            this.txtResult = new System.Windows.Forms.TextBox();
            this.tmrVisualEffects = new System.Windows.Forms.Timer(this.components);
            this.Notify = new System.Windows.Forms.NotifyIcon(this.components);
            this.SuspendLayout();
            //
            //txtQuery
            //
            this.txtQuery.Dock = System.Windows.Forms.DockStyle.Top;
            this.txtQuery.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtQuery.Location = new System.Drawing.Point(0, 0);
            this.txtQuery.Name = "txtQuery";
            this.txtQuery.Size = new System.Drawing.Size(463, 29);
            this.txtQuery.TabIndex = 0;
            //
            //txtResult
            //
            this.txtResult.Dock = System.Windows.Forms.DockStyle.Top;
            this.txtResult.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtResult.Location = new System.Drawing.Point(0, 29);
            this.txtResult.Name = "txtResult";
            this.txtResult.Size = new System.Drawing.Size(463, 29);
            this.txtResult.TabIndex = 1;
            //
            //tmrVisualEffects
            //
            this.tmrVisualEffects.Interval = 25;
            //
            //Notify
            //
            this.Notify.BalloonTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            this.Notify.BalloonTipTitle = "TheCalcMan";
            this.Notify.Text = "TheCalcMan";
            this.Notify.Visible = true;
            //
            //calc
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(463, 57);
            this.Controls.Add(this.txtResult);
            this.Controls.Add(this.txtQuery);
            this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            this.MaximizeBox = false;
            this.Name = "calc";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "TheCalcMan";
            this.TransparencyKey = System.Drawing.Color.DarkViolet;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
