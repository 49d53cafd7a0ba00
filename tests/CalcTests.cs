/*
 * Exercises the calculator end to end through its real forms. Each test either shows the default
 * calc form with Start or runs the whole Main loop with RunMain, then types into the query box
 * through Press and Enter and reads the result box. SetUp wipes the settings key so every test
 * begins as a first run, and TearDown disposes any forms left open so the next test gets fresh
 * default instances. Message boxes block the calling code, so a polling timer in MessageBoxOf
 * closes them and returns their text.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;

using Microsoft.Win32;
using NUnit.Framework;
using TheCalcMan.My;

namespace TheCalcMan.Tests
{
    /// <summary>
    /// Drives the program's own windows as Main joins them: the default calc instance, text typed
    /// into its query box and keys raised on it, and the settings window that the setts command
    /// opens. Settings live in Mono's registry under the run's temporary HOME.
    /// </summary>
    [TestFixture]
    public class CalcTests
    {
        /// <summary>
        /// Registry path where the program keeps its settings; its consts subkey holds stored
        /// constants.
        /// </summary>
        private const string Key = @"Software\LanviRix Corp.\TheCalcMan";

        private static calc Calc
        {
            get { return MyProject.Forms.calc; }
        }

        [SetUp]
        public void ForgetSettings()
        {
            // Deletes the parent of Key, consts included, so each test sees first-run settings;
            // false stops the call throwing when the tree is already gone.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\LanviRix Corp.", false);
        }

        [TearDown]
        public void CloseWindows()
        {
            // Copies the forms into an array first, because disposing a form removes it from
            // OpenForms while the loop would still be enumerating it.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                form.Dispose();
        }

        private static void Start()
        {
            Calc.Show();
            // Lets queued window messages run before the test types anything, since Start has no
            // message loop of its own.
            Application.DoEvents();
            ReleaseTrayIconWithForm();
        }

        /// <summary>
        /// Mono's NotifyIcon ignores the container that it is given, so the form's Dispose leaves
        /// it, and its finalizer fails once the display is gone; release it with its form.
        /// </summary>
        private static void ReleaseTrayIconWithForm()
        {
            calc form = Calc;
            // Captures the form in a local, because reading Calc after disposal would give a new
            // default instance with a different Notify.
            form.Disposed += delegate { form.Notify.Dispose(); };
        }

        /// <summary>
        /// Runs Main and, once its window is up, the given steps; then ends the run if the steps
        /// left it going.
        /// </summary>
        private static void RunMain(Action whileRunning)
        {
            // Failures are stored rather than thrown, because an exception escaping the tick
            // handler would surface in Main's message loop instead of the test.
            Exception failure = null;
            var timer = new Timer { Interval = 200 };
            timer.Tick += delegate
            {
                // Stopped first so the steps run once even if they pump messages and another tick
                // arrives.
                timer.Stop();
                ReleaseTrayIconWithForm();
                try { whileRunning(); }
                catch (Exception e) { failure = e; }
                // Exit makes MyProject.Main return; it is skipped when the steps already closed
                // every form, as Escape does in the last test.
                if (Application.OpenForms.Count > 0)
                    Application.Exit();
            };
            timer.Start();
            MyProject.Main();
            timer.Dispose();
            if (failure != null)
                ExceptionDispatchInfo.Capture(failure).Throw();
        }

        private static string Enter(string query)
        {
            Press(query, Keys.Return);
            return Calc.txtResult.Text;
        }

        private static void Press(string query, Keys key)
        {
            Calc.txtQuery.Text = query;
            // Calls the protected OnKeyDown so the form's KeyDown handlers see the key without
            // focus or a real keyboard; the result box can then be read at once.
            Raise(Calc.txtQuery, "OnKeyDown", new KeyEventArgs(key));
        }

        private static void Raise(object target, string method, EventArgs e)
        {
            // GetMethod returns null when no non-public instance method has that name, so a wrong
            // name fails here with a NullReferenceException.
            target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, new object[] { e });
        }

        /// <summary>
        /// Does the action, closes the message box it shows (Mono's MessageBoxForm) and returns its
        /// text, or null when none showed.
        /// </summary>
        private static string MessageBoxOf(Action action)
        {
            string text = null;
            // The message box runs its own modal loop inside action, and that loop still
            // dispatches this timer's ticks.
            var timer = new Timer { Interval = 50 };
            timer.Tick += delegate
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
                // No box yet, so the timer keeps ticking until one appears.
                if (box == null)
                    return;
                timer.Stop();
                // The private field name ties this to Mono's message box implementation.
                text = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                // Closing the box ends its modal loop so action can return; if none showed, text
                // stays null.
                box.Close();
            };
            timer.Start();
            action();
            timer.Dispose();
            return text;
        }

        private static object Setting(string name)
        {
            // Assumes Key exists; OpenSubKey returns null otherwise and GetValue would throw.
            return Registry.CurrentUser.OpenSubKey(Key).GetValue(name);
        }

        [Test]
        public void MainOpensTheStripWithTrayIconAndWritesFirstRunSettings()
        {
            RunMain(() =>
            {
                Assert.IsTrue(Calc.Visible);
                Assert.AreEqual(91, Calc.Height);
                Assert.IsTrue(Calc.Notify.Visible);
                Assert.IsNotNull(Calc.Notify.Icon);
                // Opacity below 1 means the fade-in is still running when the steps run, 200 ms
                // after start.
                Assert.Less(Calc.Opacity, 1, "fades in");
            });
            // Checked after RunMain returns: these values were written during the run into a tree
            // that SetUp had wiped.
            Assert.AreEqual("True", Setting("Tranparency"));
            Assert.AreEqual("False", Setting("Constant Operaor"));
            Assert.AreEqual("471", Setting("Width"));
        }

        [Test]
        public void EachBinaryOperation_AndTheFirstOperatorInFixedOrderIsTaken()
        {
            Start();
            Assert.AreEqual("42", Enter("12+30"));
            Assert.AreEqual("42", Enter("50-8"));
            Assert.AreEqual("42", Enter("6*7"));
            Assert.AreEqual("42", Enter("84/2"));
            Assert.AreEqual("1024", Enter("2^10"));
            // Splitting at + gives the operands -3 and 4, so the result is 1.
            Assert.AreEqual("1", Enter("-3+4"), "+ is looked for before -");
            // Either outcome passes: the message box text or the result box must read -14, that is
            // -10 minus 4.
            Assert.AreEqual("-14", MessageBoxOf(() => Enter("-10-4")) ?? Calc.txtResult.Text, "a leading minus is the first operand's sign");
        }

        [Test]
        public void Factorial()
        {
            Start();
            // Factorial results carry a leading space, unlike the binary operations.
            Assert.AreEqual(" 1", Enter("0!"));
            Assert.AreEqual(" 120", Enter("5!"));
            Assert.AreEqual("Value too large", Enter("21!"));
            // 2-5 leaves -3 as the last result, so r! asks for the factorial of a negative number.
            Enter("2-5");
            Assert.AreEqual("0", Enter("r!"), "below 0");
        }

        [Test]
        public void LastResultAsEitherOperand()
        {
            Start();
            Enter("6*7");
            // r is the last result: 42 gives r+5 = 47, and then 47 gives 5*r = 235.
            Assert.AreEqual("47", Enter("r+5"));
            Assert.AreEqual("235", Enter("5*r"));

            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Enter("5/2");
                // In de-DE, 5/2 gives 2,5; r+0,5 must take that as 2.5 and give 3, not split it at
                // the comma.
                Assert.AreEqual("3", Enter("r+0,5"), "a result with a decimal comma is kept whole");
            }
            finally
            {
                // Restored in finally so a failed assertion leaves the culture unchanged for later
                // tests.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Test]
        public void BadInput()
        {
            Start();
            Assert.AreEqual("Please enter a valid expressition", Enter("hello"));
            // 2-3*4 holds two operators and *5 has no left operand; both must raise a message box.
            StringAssert.StartsWith("Numbers not qualified", MessageBoxOf(() => Enter("2-3*4")));
            StringAssert.StartsWith("Numbers not qualified", MessageBoxOf(() => Enter("*5")));
        }

        [Test]
        public void StoreAConstant()
        {
            Start();
            Assert.AreEqual("Constant Stored: ten =  10", Enter("const(ten=10)"));
            // The stored value keeps the same leading space as the confirmation text above.
            Assert.AreEqual(" 10", Registry.CurrentUser.OpenSubKey(Key + @"\consts").GetValue("ten"));
            Assert.AreEqual("The correct syntax is -> const(<var name>=<varvalue>)", Enter("const ten"));
        }

        [Test]
        public void ReloadConstants()
        {
            Start();
            // Order matters: no consts key, then an empty one, then one holding a value, each
            // giving its own message.
            Assert.AreEqual("Unable to load constants", Enter("reload"));
            Registry.CurrentUser.CreateSubKey(Key + @"\consts");
            Assert.AreEqual("No constants saved", Enter("reload"));
            Enter("const(ten=10)");
            Assert.AreEqual("Constants Loaded", Enter("reload"));
        }

        [Test]
        public void SettingsWindowReadsTheRegistryAndOpensAgainAfterClosing()
        {
            // Written before Start so the settings window opens on these values instead of
            // first-run defaults.
            Registry.CurrentUser.CreateSubKey(Key).SetValue("Tranparency", "False");
            Registry.CurrentUser.CreateSubKey(Key).SetValue("Constant Operaor", "True");
            Start();
            Enter("setts");
            setts first = MyProject.Forms.setts;
            Assert.IsTrue(first.Visible);
            Assert.IsFalse(first.chkTransparency.Checked);
            Assert.IsTrue(first.chkConstantOperator.Checked);
            // Closing disposes the window, so the second setts must build a new default instance.
            first.Close();
            Enter("setts");
            Assert.IsTrue(MyProject.Forms.setts.Visible);
            Assert.AreNotSame(first, MyProject.Forms.setts);
        }

        [Test]
        public void SavedSettingsAreReadAtTheNextStart()
        {
            Start();
            Enter("setts");
            setts window = MyProject.Forms.setts;
            window.chkTransparency.Checked = false;
            window.chkConstantOperator.Checked = true;
            // The save click shows a modal box, so it runs inside MessageBoxOf to have the box
            // closed.
            Assert.AreEqual("Saved", MessageBoxOf(window.btnSave.PerformClick));
            Assert.AreEqual("False", Setting("Tranparency"));
            Assert.AreEqual("True", Setting("Constant Operaor"));

            Calc.Close();
            // Close disposed the default calc, so this Start gets a new instance that reads the
            // saved values.
            Start();
            Assert.IsTrue(Calc.ConstantOperator);
            Assert.AreEqual("TheCalcMan: Constant Operator: Do some operations to set", Calc.Text);
            Assert.IsFalse(Calc.tmrVisualEffects.Enabled, "no fade-in");
        }

        [Test]
        public void TickingConstantOperatorSwitchesTheRunningCalculator()
        {
            Start();
            Enter("setts");
            // Ticking the box changes the running calc at once, before any save.
            MyProject.Forms.setts.chkConstantOperator.Checked = true;
            Assert.IsTrue(Calc.ConstantOperator);
            Assert.AreEqual("TheCalcMan: Constant Operator: Do some operations to set", Calc.Text);
            MyProject.Forms.setts.chkConstantOperator.Checked = false;
            Assert.IsFalse(Calc.ConstantOperator);
            Assert.AreEqual("TheCalcMan", Calc.Text);
        }

        [Test]
        public void ConstantOperatorRepeatsTheLastOperatorOnceOneIsSet()
        {
            Registry.CurrentUser.CreateSubKey(Key).SetValue("Constant Operaor", "True");
            Start();
            // With no operator remembered yet, a bare number gives an empty result and nothing
            // after the title's colon.
            Assert.AreEqual("", Enter("5"), "no operator yet");
            Assert.AreEqual("TheCalcMan: Constant Operator: ", Calc.Text);
            Assert.AreEqual("6", Enter("2*3"));
            // After 2*3, the bare 5 is combined with the last result 6 by the remembered *, giving
            // 30.
            Assert.AreEqual("30", Enter("5"));
            Assert.AreEqual("TheCalcMan: Constant Operator: *", Calc.Text);
            Assert.AreEqual("Please enter a valid expressition", Enter("abc"));
        }

        [Test]
        public void StartWithWindowsWritesTheRunKey()
        {
            Start();
            Enter("setts");
            Assert.AreEqual("Done.", MessageBoxOf(MyProject.Forms.setts.Button1.PerformClick));
            // Button1's Done box is closed by MessageBoxOf; the Run key must then hold the
            // executable's path.
            Assert.AreEqual(Application.ExecutablePath, Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run").GetValue("TheCalcMan"));
        }

        [Test]
        public void WidthIsSavedAfterAResizeAndRestoredAtTheNextStart()
        {
            RunMain(() =>
            {
                Calc.Width = 600;
                // Setting Width does not raise ResizeEnd, so OnResizeEnd is invoked to trigger the
                // width save.
                Raise(Calc, "OnResizeEnd", EventArgs.Empty);
            });
            Assert.AreEqual("600", Setting("Width"));
            int width = 0, height = 0;
            // A second Main run must restore 600 from the registry while the height stays 91.
            RunMain(() =>
            {
                width = Calc.Width;
                height = Calc.Height;
            });
            Assert.AreEqual(600, width);
            Assert.AreEqual(91, height);
        }

        [Test]
        public void SnapsToEdges_HidesWithoutFocus_ComesBackFromTheTray_QuitsOnEscape()
        {
            RunMain(() =>
            {
                // 30,25 lies close enough to the top-left corner to snap the form to 0,0.
                Calc.Location = new Point(30, 25);
                Assert.AreEqual(new Point(0, 0), Calc.Location);
                // Ten pixels short of the right edge snaps the form flush with the working area's
                // right side.
                Calc.Left = Screen.PrimaryScreen.WorkingArea.Right - 10;
                Assert.AreEqual(Screen.PrimaryScreen.WorkingArea.Right, Calc.Right);

                var other = new Form();
                other.Show();
                other.Activate();
                // Activating another form takes focus from calc; DoEvents delivers the
                // deactivation that hides it.
                Application.DoEvents();
                Assert.IsFalse(Calc.Visible, "hidden once focus left it");
                Raise(Calc.Notify, "OnClick", EventArgs.Empty);
                Assert.IsTrue(Calc.Visible);

                // Escape is expected to close every form, so RunMain then skips Application.Exit.
                Press("", Keys.Escape);
                Assert.AreEqual(0, Application.OpenForms.Count, "Escape quits");
            });
        }
    }
}
