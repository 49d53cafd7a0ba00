/*
 * Evaluates the one-operator expression typed into the query box when Return is pressed, and exits
 * the application on Escape. strDetermineOprator picks the operator, strDetFirst and strDetSecond
 * cut out the operands around it (either may be the letter r for the last result), and the answer
 * is written to txtResult. AfterCalc then copies the shown answer into the shared result field,
 * which the r shorthand and constant-operator mode read back. Text without an operator is handled
 * as a command (setts, const(...), reload) or, in constant-operator mode, as a bare number. Every
 * conversion failure ends in one message box.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace TheCalcMan
{
    public partial class calc
    {
        /// <summary>
        /// Only Return and Escape are handled; other keys pass through. An arithmetic line that
        /// throws does so before txtResult is assigned, so the box keeps its previous text and the
        /// catch below shows the message.
        /// </summary>
        private void txtQuery_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.Return)
                {
                    // In normal mode each expression stands alone. In constant-operator mode the
                    // operator is remembered in lastOperator, so a bare number typed later is
                    // applied to the last result.
                    if (ConstantOperator == false)
                    {
                        // The title is reset on every Return in normal mode, clearing any
                        // constant-operator text shown earlier.
                        Text = "TheCalcMan";
                        string strOptr;
                        // Example "12*3": the operator is "*", the operands are "12" and "3", and
                        // the result box shows 36.
                        strOptr = strDetermineOprator(txtQuery.Text);
                        if (strOptr == "+")
                        {
                            // With a last result of 36, "r+5" takes 36 as the first operand and
                            // gives 41.
                            txtResult.Text = Conversions.ToString(Conversions.ToDouble(strDetFirst(txtQuery.Text, "+")) + Conversions.ToDouble(strDetSecond(txtQuery.Text, "+")));
                            // AfterCalc reads the answer back from txtResult, so the assignment
                            // above must come first.
                            AfterCalc(result);
                        }
                        else if (strOptr == "-")
                        {
                            txtResult.Text = Conversions.ToString(Conversions.ToDouble(strDetFirst(txtQuery.Text, "-")) - Conversions.ToDouble(strDetSecond(txtQuery.Text, "-")));
                            AfterCalc(result);
                        }
                        else if (strOptr == "*")
                        {
                            txtResult.Text = Conversions.ToString(Conversions.ToDouble(strDetFirst(txtQuery.Text, "*")) * Conversions.ToDouble(strDetSecond(txtQuery.Text, "*")));
                            AfterCalc(result);
                        }
                        else if (strOptr == "/")
                        {
                            // Dividing by zero gives a double infinity rather than an exception,
                            // so no message box appears; AfterCalc then stores 0, because Val
                            // finds no digits in that text.
                            txtResult.Text = Conversions.ToString(Conversions.ToDouble(strDetFirst(txtQuery.Text, "/")) / Conversions.ToDouble(strDetSecond(txtQuery.Text, "/")));
                            AfterCalc(result);
                        }
                        else if (strOptr == "^")
                        {
                            txtResult.Text = Conversions.ToString(Math.Pow(Conversions.ToDouble(strDetFirst(txtQuery.Text, "^")), Conversions.ToDouble(strDetSecond(txtQuery.Text, "^"))));
                            AfterCalc(result);
                        }
                        else if (strOptr == "!")
                        {
                            // Example "5!": the first operand is "5" and CalcFactorial returns "
                            // 120", with the leading space from Str. Text after "!" is ignored.
                            txtResult.Text = CalcFactorial(Conversions.ToInteger(strDetFirst(txtQuery.Text, "!")));
                            AfterCalc(result);
                        }
                        else if (strOptr == "N")
                        {
                            // The result box is emptied first, so a command that writes no message
                            // leaves it blank.
                            txtResult.Text = "";
                            // The query is lowered before the comparison, so "SETTS" also works;
                            // the match must be exact, with no extra spaces.
                            if (Operators.CompareString("setts", Strings.LCase(txtQuery.Text), false) == 0)
                            {
                                // Shows the setts form instance held by My.MyProject.Forms.
                                My.MyProject.Forms.setts.Show();
                            }
                            else if ((Strings.InStr(1, Strings.LCase(txtQuery.Text), "const", CompareMethod.Text) > 0))
                            {
                                // The text is passed in its original case, so the stored constant
                                // name keeps its case.
                                storeconsts(txtQuery.Text);
                            }
                            else if (Operators.CompareString("reload", Strings.LCase(txtQuery.Text), false) == 0)
                            {
                                RELOADCONST();
                            }
                            else
                            {
                                txtResult.Text = "Please enter a valid expressition";
                            }
                        }
                    }
                    else
                    {
                        // In this mode the title is not reset here; it changes only after a bare
                        // number is applied below.
                        string strOptr;
                        strOptr = strDetermineOprator(txtQuery.Text);
                        if (strOptr == "+")
                        {
                            txtResult.Text = Conversions.ToString(Conversions.ToDouble(strDetFirst(txtQuery.Text, "+")) + Conversions.ToDouble(strDetSecond(txtQuery.Text, "+")));
                            // lastOperator is set only after the calculation succeeds, so a line
                            // that throws keeps the previous operator.
                            lastOperator = "+";
                            AfterCalc(result);
                        }
                        else if (strOptr == "-")
                        {
                            txtResult.Text = Conversions.ToString(Conversions.ToDouble(strDetFirst(txtQuery.Text, "-")) - Conversions.ToDouble(strDetSecond(txtQuery.Text, "-")));
                            lastOperator = "-";
                            AfterCalc(result);
                        }
                        else if (strOptr == "*")
                        {
                            txtResult.Text = Conversions.ToString(Conversions.ToDouble(strDetFirst(txtQuery.Text, "*")) * Conversions.ToDouble(strDetSecond(txtQuery.Text, "*")));
                            lastOperator = "*";
                            AfterCalc(result);
                        }
                        else if (strOptr == "/")
                        {
                            txtResult.Text = Conversions.ToString(Conversions.ToDouble(strDetFirst(txtQuery.Text, "/")) / Conversions.ToDouble(strDetSecond(txtQuery.Text, "/")));
                            lastOperator = "/";
                            AfterCalc(result);
                        }
                        else if (strOptr == "^")
                        {
                            txtResult.Text = Conversions.ToString(Math.Pow(Conversions.ToDouble(strDetFirst(txtQuery.Text, "^")), Conversions.ToDouble(strDetSecond(txtQuery.Text, "^"))));
                            lastOperator = "^";
                            AfterCalc(result);
                        }
                        else if (strOptr == "!")
                        {
                            txtResult.Text = CalcFactorial(Conversions.ToInteger(strDetFirst(txtQuery.Text, "!")));
                            lastOperator = "!";
                            AfterCalc(result);
                        }
                        else if (strOptr == "N")
                        {
                            // Here "const" and "reload" are not commands: Val of such text is 0,
                            // so they fall through to the invalid-expression message.
                            if (Operators.CompareString("setts", Strings.LCase(txtQuery.Text), false) == 0)
                            {
                                My.MyProject.Forms.setts.Show();
                            }
                            else if (Conversion.Val(txtQuery.Text) > 0)
                            {
                                // Example: after "36+5" the last operator is "+" and the result is
                                // 41; typing "5" gives 46. While lastOperator is still empty, no
                                // case matches and only the title changes.
                                switch (lastOperator)
                                {
                                    case "+":
                                        {
                                            txtResult.Text = Conversions.ToString(Conversions.ToDouble(result) + Conversion.Val(txtQuery.Text));
                                            AfterCalc(result);
                                            break;
                                        }
                                    case "-":
                                        {
                                            txtResult.Text = Conversions.ToString(Conversions.ToDouble(result) - Conversion.Val(txtQuery.Text));
                                            AfterCalc(result);
                                            break;
                                        }
                                    case "*":
                                        {
                                            txtResult.Text = Conversions.ToString(Conversions.ToDouble(result) * Conversion.Val(txtQuery.Text));
                                            AfterCalc(result);
                                            break;
                                        }
                                    case "/":
                                        {
                                            txtResult.Text = Conversions.ToString(Conversions.ToDouble(result) / Conversion.Val(txtQuery.Text));
                                            AfterCalc(result);
                                            break;
                                        }
                                    case "^":
                                        {
                                            txtResult.Text = Conversions.ToString(Math.Pow(Conversions.ToDouble(result), Conversion.Val(txtQuery.Text)));
                                            AfterCalc(result);
                                            break;
                                        }
                                    // The typed number is ignored here: with a stored result of 5,
                                    // typing "7" gives 5! = 120.
                                    case "!":
                                        {
                                            txtResult.Text = CalcFactorial(Conversions.ToInteger(result));
                                            AfterCalc(result);
                                            break;
                                        }
                                    // lastOperator is never set to "N", so this branch is not
                                    // reached through the constant-operator path.
                                    case "N":
                                        {
                                            txtResult.Text = "";
                                            if (Operators.CompareString("setts", Strings.LCase(txtQuery.Text), false) == 0)
                                            {
                                                My.MyProject.Forms.setts.Show();
                                            }
                                            else if ((Strings.InStr(1, Strings.LCase(txtQuery.Text), "const", CompareMethod.Text) > 0))
                                            {
                                                storeconsts(txtQuery.Text);
                                            }
                                            else if (Operators.CompareString("reload", Strings.LCase(txtQuery.Text), false) == 0)
                                            {
                                                RELOADCONST();
                                            }
                                            else
                                            {
                                                txtResult.Text = "Please enter a valid expressition";
                                            }

                                            break;
                                        }
                                }
                                // Shows the operator that the next bare number will apply, or
                                // nothing if none has been set yet.
                                Text = "TheCalcMan: Constant Operator: " + lastOperator;
                            }
                            else
                            {
                                txtResult.Text = "Please enter a valid expressition";
                            }
                        }
                    }

                }
                else if (e.KeyCode == Keys.Escape)
                {
                    // Escape ends the whole application, not just the hidden window.
                    System.Windows.Forms.Application.Exit();
                }
            }
            catch (Exception ex)
            {
                ProjectData.SetProjectError(ex);
                Interaction.MsgBox("Numbers not qualified. One number < 29 digits. Enter only one operator.", MsgBoxStyle.OkOnly);
                ProjectData.ClearProjectError();
            }
        }

        /// <summary>
        /// Picks the first operator found in the fixed order / * + ^ - !, not by position. "2-3*4"
        /// is read as "*", which gives the operands "2-3" and "4" and then throws in conversion.
        /// </summary>
        private string strDetermineOprator(string strQuery)
        {
            string strDetermineOpratorRet = default(string);
            // A leading minus such as "-3+4" is seen as "+" because "+" is checked first, and the
            // first operand becomes "-3". The minus is looked for after "^" and from position 2,
            // so the sign of the first operand or of an exponent is not taken as the operator.
            if (Strings.InStr(1, strQuery, "/", CompareMethod.Text) > 0)
            {
                strDetermineOpratorRet = "/";
            }
            else if (Strings.InStr(1, strQuery, "*", CompareMethod.Text) > 0)
            {
                strDetermineOpratorRet = "*";
            }
            else if (Strings.InStr(1, strQuery, "+", CompareMethod.Text) > 0)
            {
                strDetermineOpratorRet = "+";
            }
            else if (Strings.InStr(1, strQuery, "^", CompareMethod.Text) > 0)
            {
                strDetermineOpratorRet = "^";
            }
            else if (Strings.InStr(2, strQuery, "-", CompareMethod.Text) > 0)
            {
                strDetermineOpratorRet = "-";
            }
            else if (Strings.InStr(1, strQuery, "!", CompareMethod.Text) > 0)
            {
                // "!" is checked last, so "3!+1" is read as "+"; the operand "3!" then fails
                // conversion in txtQuery_KeyDown.
                strDetermineOpratorRet = "!";
            }
            else
            {
                // "N" means that no operator was found; callers read it as a command or as a bare
                // number.
                strDetermineOpratorRet = "N";
            }

            return strDetermineOpratorRet;
        }

        /// <summary>
        /// Returns the text before the operator, or the last result if the query starts with "r".
        /// With the operator at position 1, the length is 0, so the result is an empty string and
        /// not the previous result. A minus is looked for from position 2, so a leading minus
        /// stays with the first operand.
        /// </summary>
        private string strDetFirst(string strQuery, string strOptr)
        {
            string strDetFirstRet = default(string);
            try
            {
                // Only a lowercase r counts, and it replaces the whole first operand, so "r5+1"
                // still uses the last result.
                if ((Strings.Mid(strQuery, 1, 1) ?? "") == "r")
                {
                    strDetFirstRet = result;
                }
                else
                {
                    // Example "12*3": InStr gives 3, so Mid takes 2 characters, "12". For "-3-4"
                    // the search starts at 2, finds the minus at 3 and returns "-3".
                    strDetFirstRet = Strings.Mid(strQuery, 1, checked(Strings.InStr(strOptr == "-" ? 2 : 1, strQuery, strOptr, CompareMethod.Text) - 1));
                }
            }
            catch (Exception ex)
            {
                // If Mid rejects the computed length, the last result is used as the operand.
                ProjectData.SetProjectError(ex);
                strDetFirstRet = result;
                ProjectData.ClearProjectError();
            }

            return strDetFirstRet;
        }

        /// <summary>
        /// Returns the text after the operator, or the last result when the character right after
        /// it is r. Example "12*3": the operator is at 3, so Mid starts at 4 and takes 4-3 = 1
        /// character, "3". For "2^-1" it returns "-1". The minus search starts at position 2, as in
        /// strDetFirst, so both cut at the same character.
        /// </summary>
        private string strDetSecond(string strQuery, string strOptr)
        {
            string strDetSecondRet = default(string);
            try
            {
                if ((Strings.Mid(strQuery, checked(Strings.InStr(strOptr == "-" ? 2 : 1, strQuery, strOptr, CompareMethod.Text) + 1), 1) ?? "") == "r")
                {
                    strDetSecondRet = result;
                }
                else
                {
                    // The length is the string length minus the operator's position, which is
                    // exactly the number of characters after the operator; for "5!" that is 0,
                    // which gives an empty string.
                    strDetSecondRet = Strings.Mid(strQuery, checked(Strings.InStr(strOptr == "-" ? 2 : 1, strQuery, strOptr, CompareMethod.Text) + 1), checked(strQuery.Length - Strings.InStr(strOptr == "-" ? 2 : 1, strQuery, strOptr, CompareMethod.Text)));
                }
            }
            catch (Exception ex)
            {
                // Any failure while cutting the text falls back to the last result.
                ProjectData.SetProjectError(ex);
                strDetSecondRet = result;
                ProjectData.ClearProjectError();
            }

            return strDetSecondRet;
        }

        /// <summary>
        /// Stores the displayed value back as a number through Val, so text such as "Value too
        /// large" is stored as "0". Val reads only a dot, so the culture's decimal separator is
        /// turned into one first.
        /// </summary>
        private void AfterCalc(string res)
        {
            // Val skips spaces, so the factorial text " 120" is stored as "120".
            result = Conversions.ToString(Conversion.Val(Strings.Replace(txtResult.Text, NumberFormatInfo.CurrentInfo.NumberDecimalSeparator, ".")));
            // Selecting the query lets the next typed expression replace it.
            txtQuery.SelectAll();
        }
    }

}
