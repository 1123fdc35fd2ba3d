// Stand-in for the shared diagnostics library's unhandled-exception hooks (ExceptionHandle).
// Written from PlutoManager's calls.
using System;
using System.Threading;
using System.Windows.Forms;

namespace Nova.Diagnostics
{
    /// <summary>
    /// Turns unhandled exceptions of the UI thread and of other threads into events that carry
    /// the exception and its text.
    /// </summary>
    public static class ExceptionHandle
    {
        /// <summary>Handles one unhandled exception; exText is its full text with the stack.</summary>
        public delegate void ExceptionEventHandler(object sender, Exception ex, string exText);

        /// <summary>Raised for an unhandled exception of the UI thread, on that thread.</summary>
        public static event ExceptionEventHandler UIExceptionEvent;

        /// <summary>
        /// Raised for an unhandled exception of any other thread; it runs on the thread that
        /// installed the handler (the UI thread) while the failing thread waits.
        /// </summary>
        public static event ExceptionEventHandler NonUIExceptionEvent;

        /// <summary>A window-less control of the UI thread, through which other threads reach it.</summary>
        private static System.Windows.Forms.Control _uiMarshal;

        /// <summary>Hooks the exceptions that the Windows Forms message loop catches.</summary>
        public static void InitializeUIThreadExceptionHandler()
        {
            Application.ThreadException -= OnThreadException;
            Application.ThreadException += OnThreadException;
        }

        /// <summary>
        /// Hooks the exceptions no code caught on other threads; call it on the UI thread, which
        /// then raises <see cref="NonUIExceptionEvent"/>.
        /// </summary>
        public static void InitializeNonUIUnhandledExceptionHandler()
        {
            _uiMarshal = new System.Windows.Forms.Control();
            _uiMarshal.CreateControl();
            AppDomain.CurrentDomain.UnhandledException -= OnUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
        }

        private static void OnThreadException(object sender, ThreadExceptionEventArgs e)
        {
            ExceptionEventHandler handler = UIExceptionEvent;
            if (handler != null)
            {
                handler(sender, e.Exception, e.Exception.ToString());
            }
        }

        private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            ExceptionEventHandler handler = NonUIExceptionEvent;
            if (handler == null)
            {
                return;
            }
            Exception ex = e.ExceptionObject as Exception ?? new Exception(Convert.ToString(e.ExceptionObject));
            if (_uiMarshal != null && _uiMarshal.InvokeRequired)
            {
                _uiMarshal.Invoke(handler, sender, ex, ex.ToString());
            }
            else
            {
                handler(sender, ex, ex.ToString());
            }
        }
    }
}
