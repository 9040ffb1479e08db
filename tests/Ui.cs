/*
 * Lets tests run calls that block on windows: a timer watches the open forms while the call runs
 * and queues each new visible form to the answer, closing it by default, while Find searches a
 * control tree by type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Answers the windows that a call opens, as a user would: each new form is handed to answer once.</summary>
    public static class Ui
    {
        public static List<Form> Answer(Action call, Action<Form> answer = null)
        {
            var seen = new List<Form>();
            // This timer ticks through the message loop that a modal dialog runs, so it fires
            // while the call is blocked.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && !seen.Contains(f)).ToList())
                {
                    seen.Add(form);
                    // BeginInvoke runs the answer after the tick returns, outside the enumeration
                    // of open forms.
                    form.BeginInvoke(new Action(() => (answer ?? Close)(form)));
                }
            };
            timer.Start();
            try { call(); }
            finally { timer.Dispose(); }
            return seen;
        }

        public static void Close(Form form) => form.Close();

        public static T Find<T>(Control parent) where T : Control =>
            parent.Controls.OfType<T>().Concat(parent.Controls.Cast<Control>().Select(Find<T>)).FirstOrDefault(c => c != null);
    }
}
