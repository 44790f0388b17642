/*
 * Writes tagged log lines into an optional WinForms TextBox and moves calls from other threads
 * onto the control's UI thread. The LogInfo and LogError overloads build the message and add an
 * "I= " or "E= " tag. Every overload ends in AddToTextBox, which appends the line, trims the box
 * to its last 1000 lines, scrolls to the end and pumps pending UI messages.
 */
using System;
using System.Windows.Forms;

namespace Telbetra.Pos.BaseLibrary
{
    public class HspLogger
    {
        private readonly TextBox _txtLog;
        public HspLogger(TextBox txtLog)
        {
            _txtLog = txtLog;

        }
        private void AddToTextBox(string text)
        {
            // A logger built with a null TextBox drops every message without error.
            if (_txtLog == null)
                return;
            try
            {
                if (_txtLog.InvokeRequired)
                {
                    // Re-enters this method on the UI thread. Invoke blocks the calling thread
                    // until the append has finished.
                    _txtLog.Invoke((Action)(() => AddToTextBox(text)));
                    return;
                }
                _txtLog.AppendText(text + Environment.NewLine);
                var lineCount = _txtLog.Lines.Length;
                if (lineCount > 1000)
                {
                    _txtLog.SelectionStart = 0;
                    var charCount = 0;
                    // For example, 1003 lines gives clearCount 3, so the first three lines and
                    // their line breaks are selected and deleted.
                    var clearCount = lineCount - 1000;
                    for (int i = 0; i < clearCount; i++)
                    {
                        charCount += _txtLog.Lines[i].Length + Environment.NewLine.Length;
                    }
                    _txtLog.SelectionLength = charCount;
                    _txtLog.SelectedText = "";
                }
                _txtLog.SelectionStart = _txtLog.Text.Length;
                _txtLog.ScrollToCaret();
                Application.DoEvents();
            }
            catch (Exception ex)
            {
                // Errors while logging are shown in a message box and are not rethrown to the
                // caller.
                System.Windows.Forms.MessageBox.Show("exeption on setFunctionCallLog: " + ex.Message);
            }
        }
        public void LogInfo(string message)
        {
            AddToTextBox("I= " + message);
        }
        public void LogInfo(string message, string prm1)
        {
            LogInfo(message + ' ' + prm1);
        }
        public void LogInfo(string message, uint code)
        {
            LogInfo($"{message}: {code}");
        }
        public void LogError(string message)
        {
            AddToTextBox("E= " + message);
        }
        public void LogError(Exception ex, string message)
        {
            if (ex != null)
                message += ' ' + ex.Message;
            LogError(message);
        }
    }
}
