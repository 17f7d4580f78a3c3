/*
 * Prints a PDF file in the background by starting the PDF reader executable registered under the
 * Windows App Paths registry keys, with fixed print arguments, once per requested copy. printPdf
 * sets the shared _isPrinting flag, starts a background thread running print, and returns once
 * that thread has begun. print clears the flag in its finally block, so callers can poll Printing
 * to learn when the job is finished.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Threading;

namespace lantetra.lib.printer
{
    static class Printer
    {
        /// <summary>
        /// Checks the two App Paths keys in order and returns the default value of the first key
        /// that has a non-empty one. A missing key or an empty value moves on to the next key, and
        /// an empty string comes back if neither key has a value.
        /// </summary>
        static private string getPrintApplicationPath()
        {
            string applicationPath = string.Empty;

            string[] adobeReaderApplications = new string[] { "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\App Paths\\Acrobat.exe",
                                                              "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\App Paths\\AcroRD32.exe" };

            foreach (string adobeReaderApplication in adobeReaderApplications)
            {
                using (RegistryKey Key = Registry.LocalMachine.OpenSubKey(adobeReaderApplication))
                {
                    if(Key == null)
                    {
                        continue;
                    }

                    // Passing null to GetValue reads the key's default (unnamed) value, which
                    // holds the executable path.
                    applicationPath = (string)Key.GetValue(null);

                    if(String.IsNullOrEmpty(applicationPath) == false)
                    {
                        break;
                    }
                }
            }

            return applicationPath;
        }

        /// <summary>
        /// Shared between the caller and the worker thread: printPdf sets it before the thread
        /// starts, and print clears it in finally.
        /// </summary>
        private static bool _isPrinting = false;

        public static bool Printing {
            get
            {
                return _isPrinting;
            }
        }

        /// <summary>
        /// Starts the reader once per copy and in sequence, so pNumCopies = 2 starts two processes
        /// one after the other. Each process gets up to 10 seconds to reach input idle and is then
        /// asked to close its main window. Exceptions are swallowed, and the flag is cleared either
        /// way.
        /// </summary>
        private static void print(string pFile, int pNumCopies)
        {
            try
            {
                string commandArguments = string.Format("/t \"{0}\"", pFile);

                string arguments = string.Format("{0} {1} {2}", 
                                                 "/s", 
                                                 "/h", 
                                                 commandArguments);

                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    FileName = getPrintApplicationPath(),
                    Arguments = arguments,
                    CreateNoWindow = true,
                    ErrorDialog = false,
                    UseShellExecute = false,
                    WindowStyle = ProcessWindowStyle.Hidden
                };

                for(int i=0; i<pNumCopies; i++)
                {
                    var process = Process.Start(startInfo);

                    if(process != null)
                    {
                        process.WaitForInputIdle(10000);
                        process.CloseMainWindow();
                    }
                }
            }
            catch(Exception)
            {

            }
            finally
            {
                _isPrinting = false;
            }
        }

        public static void printPdf(string pFile, int pNumCopies=1)
        {
            // Zero or a negative count starts no thread and leaves the flag unchanged.
            if (pNumCopies > 0)
            {
                _isPrinting = true;

                Thread t = new Thread(() => print(pFile, pNumCopies));
                t.IsBackground = true;
                t.Start();

                // Spins until the thread is alive or has already stopped, so printPdf returns only
                // after the worker has actually started.
                while (!t.IsAlive && (t.ThreadState & System.Threading.ThreadState.Stopped) == 0)
                    Thread.Sleep(1);
            }
        }
    }
}
