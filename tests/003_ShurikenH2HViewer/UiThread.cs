using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace Tests.H2HViewerPart
{
    /// <summary>One Windows Forms thread for the tests: runs code on it and waits for forms to appear.</summary>
    public static class UiThread
    {
        private static readonly Control marshal = Start();

        private static Control Start()
        {
            Control control = null;
            var ready = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                control = new Control();
                control.CreateControl();
                ready.Set();
                Application.Run();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.Wait();
            return control;
        }

        public static T Run<T>(Func<T> func) => (T)marshal.Invoke(func);

        public static void Run(Action action) => marshal.Invoke(action);

        /// <summary>Waits until the condition, checked on the UI thread, holds.</summary>
        public static void WaitFor(Func<bool> condition, string what, int timeoutMs = 10000)
        {
            for (int waited = 0; waited < timeoutMs; waited += 50)
            {
                if (Run(condition))
                    return;
                Thread.Sleep(50);
            }
            throw new TimeoutException("waited for " + what);
        }

        public static T OpenForm<T>() where T : Form => Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);

        public static T Field<T>(object owner, string name) =>
            (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
    }
}
