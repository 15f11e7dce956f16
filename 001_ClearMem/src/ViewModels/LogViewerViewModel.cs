/*
 * Reads ClearMem.txt from the working directory once, in the constructor, and exposes its text
 * plus a command that copies it to the clipboard.
 */
using ClearMem.Models.Commands;
using ClearMem.Resources;
using System;
using System.IO;
using ICommand = ClearMem.Models.Commands.ICommand;
using DelegateCommand = ClearMem.Models.Commands.DelegateCommand;
using System.Windows;

namespace ClearMem.ViewModels
{
    public class LogViewerViewModel
    {
        private readonly string logWindowText;

        public LogViewerViewModel()
        {
            try
            {
                // If the file is missing, logWindowText stays null.
                if (File.Exists("ClearMem.txt"))
                {
                    this.logWindowText = File.ReadAllText("ClearMem.txt");
                }
            }
            catch
            {
                // A read failure shows this box and also leaves the text null.
                MessageBox.Show(TextResources.Error_CannotReadClearMemTxt, TextResources.Error_Title_ErrorReadingClearMem, MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
        }

        public String LogFileContents => this.logWindowText;

        /// <summary>
        /// Each get wraps CopyToClipboard in a new DelegateCommand.
        /// </summary>
        public ICommand CopyToClipboardCommand => new DelegateCommand(CopyToClipboard);

        private void CopyToClipboard()
        {
            try
            {
                // SetText throws on null text; the empty catch swallows that and any clipboard
                // error.
                Clipboard.SetText(LogFileContents, TextDataFormat.Text);
            }
            catch { }
        }
    }
}
