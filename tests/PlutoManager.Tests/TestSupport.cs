using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// Every test drives the one main window of the process and its static state: one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PlutoManager.Tests
{
    /// <summary>
    /// Starts the main window as the program does and reaches its private handlers, so that tests
    /// run the program's own code.
    /// </summary>
    public static class TestSupport
    {
        private const BindingFlags AnyMember = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>Writes a players file for the player stand-in and points PLUTO_PLAYERS at it.</summary>
        public static string WritePlayers(params string[] lines)
        {
            string path = Path.Combine(Path.GetTempPath(), "players-" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllLines(path, lines);
            Environment.SetEnvironmentVariable("PLUTO_PLAYERS", path);
            return path;
        }

        /// <summary>Invokes a (private) method by name; a static method takes its type as target.</summary>
        public static object Call(object target, string method, params object[] args)
        {
            Type type = target as Type ?? target.GetType();
            MethodInfo info = type.GetMethods(AnyMember).First(m => m.Name == method && m.GetParameters().Length == args.Length);
            try
            {
                return info.Invoke(info.IsStatic ? null : target, args);
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
        }

        /// <summary>Reads a (private) field or property.</summary>
        public static T Get<T>(object target, string field)
        {
            Type type = target as Type ?? target.GetType();
            object owner = target is Type ? null : target;
            FieldInfo info = type.GetField(field, AnyMember);
            return (T)(info != null ? info.GetValue(owner) : type.GetProperty(field, AnyMember).GetValue(owner, null));
        }

        /// <summary>Writes a (private) field.</summary>
        public static void Set(object target, string field, object value)
        {
            Type type = target as Type ?? target.GetType();
            type.GetField(field, AnyMember).SetValue(target is Type ? null : target, value);
        }

        /// <summary>Finds a control by Name anywhere under root.</summary>
        public static T Find<T>(Control root, string name) where T : Control
        {
            return (T)root.Controls.Find(name, true)[0];
        }

        /// <summary>Pumps the message loop until cond() holds.</summary>
        public static void WaitUntil(Func<bool> cond, int timeoutMs = 10000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
            while (!cond())
            {
                if (DateTime.Now > end)
                    throw new TimeoutException("The condition did not come true in time.");
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Once a window that matches opens (a dialog or message box, even a modal one), runs act
        /// on it, on the UI thread.
        /// </summary>
        public static void WhenShown(Func<Form, bool> match, Action<Form> act)
        {
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && match(f));
                if (form == null)
                    return;
                timer.Stop();
                timer.Dispose();
                act(form);
            };
            timer.Start();
        }

        /// <summary>Closes the next window of the given type name with the given answer.</summary>
        public static void Answer(string formTypeName, DialogResult result)
        {
            WhenShown(f => f.GetType().Name == formTypeName, f => f.DialogResult = result);
        }

        /// <summary>
        /// Starts the main window as Program.Main does and waits until its server is set up.
        /// </summary>
        public static FormMain StartMainWindow()
        {
            FormMain form = new FormMain();
            form.Show();
            WaitUntil(() => Get<Timer>(form, "timer_DetectIP").Enabled, 20000);
            return form;
        }

        /// <summary>Stops the main window's server and time correction, then disposes it.</summary>
        public static void StopMainWindow(FormMain form)
        {
            Call(form, "DisposeCycleCorrectTime");
            Call(form, "TerminateServer");
            // The players' disconnect events reach the window before it goes.
            DateTime end = DateTime.Now.AddMilliseconds(300);
            WaitUntil(() => DateTime.Now > end);
            form.Dispose();
        }
    }
}
