/*
 * Starts the application as a single instance. A named mutex blocks a second copy, then a file
 * logger is created and a login dialog runs. Only when the login ends with OK does the main form
 * open, with the login's database manager, configuration section and database name. The mutex is
 * released when the process exits.
 */
using System;
using System.Windows.Forms;
using TalvaVo.Configuration;
using System.IO;
using TalvaVo.Logging;
using System.Threading;
using System.Resources;
using TalvaVo.TML;

namespace CuttingDesigner
{
    public sealed class Program
    {
        internal const int RELEASE_VERSION_ID = 200801030;

        /// <summary>
        /// Windows Forms dialogs and the message loop need a single-threaded apartment.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            bool formertInstancionRan = false;
            // The out flag is true only when this call created the named mutex and this process
            // owns it; false means another process already holds that name.
            Mutex mutex = new Mutex(true, "Taksator - Plany uproszczone", out formertInstancionRan);
            try
            {
                if (!formertInstancionRan)
                {
                    MessageBox.Show(string.Format("Próba uruchomienia kolejnej instancji aplikacji {0}!" + Environment.NewLine + "Aplikacja pozwala na pracę tylko jednej instancji.", "TAKSATOR - Plan cięć"),
                        "UWAGA!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    // Returning here leaves the flag false, so the finally block does not release
                    // a mutex this process never owned.
                    return;
                }

                //tworzenie loggera
                //
                try
                {
                    string logFile = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                    logFile = Path.Combine(logFile, Application.ProductName + ".log");
                    TalvaVo.Logging.Logger.MinimumLogWritePeriod = 0;
                    // The log file is written in the Windows-1250 code page.
                    TalvaVo.Logging.Logger.Create(LoggerType.File, logFile, System.Text.Encoding.GetEncoding("Windows-1250"));
                }
                catch (Exception ex)
                {
                    // A logger failure is only reported here; startup goes on to the login dialog.
                    MessageBox.Show(ex.Message, "Błąd!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                LoginScreenForm form = new LoginScreenForm();
                // Cancelling or closing the login dialog ends the program without opening the main
                // form.
                if (form.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        MainForm mainForm = new MainForm();
                        mainForm.BaseManager = form.DBManager;
                        mainForm.ConfigSection = form.ConfigSection;
                        mainForm.Text += "  [" + form.DataBaseName + "]";
                        Application.Run(mainForm);
                    }
                    catch (Exception ex)
                    {
                        // The error is logged and then shown, and the program ends after the
                        // message box is closed.
                        Logger.Error("Main()", ex);
                        if (ex.InnerException != null)
                            Logger.Error("Main()-inner", ex.InnerException);
                        MessageBox.Show(ex.Message, "Błąd!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            finally
            {
                if (formertInstancionRan)
                    mutex.ReleaseMutex();
            }
        }
    }
}
