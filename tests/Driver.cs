using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace DalnoRa.Tests
{
    /// <summary>
    /// Drives the forms that the code under test opens, from a WinForms timer on the test's thread:
    /// each step runs once a form of its type is the top open form. A failing step, or steps still
    /// waiting after the time given, close the open forms, and Check passes the error on.
    /// </summary>
    sealed class Driver : IDisposable
    {
        readonly Timer m_timer = new Timer { Interval = 50 };
        readonly Queue<KeyValuePair<string, Action<Form>>> m_steps = new Queue<KeyValuePair<string, Action<Form>>>();
        readonly DateTime m_deadline = DateTime.Now.AddSeconds(30);
        Exception m_error;

        /// <summary>The text of each message box answered, in order.</summary>
        public readonly List<string> Messages = new List<string>();

        public Driver()
        {
            m_timer.Tick += Tick;
            m_timer.Start();
        }

        /// <summary>Runs step on the top form once it is of the type named.</summary>
        public Driver On(string formType, Action<Form> step)
        {
            m_steps.Enqueue(new KeyValuePair<string, Action<Form>>(formType, step));
            return this;
        }

        /// <summary>Keeps the message box's text, then clicks its button with the text given.</summary>
        public Driver Answer(string button)
        {
            return On("MessageBoxForm", box =>
            {
                // Mono's message box draws its text itself, from this field.
                Messages.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                Click(box.Controls.OfType<Button>().First(b => b.Text.Replace("&", "") == button));
            });
        }

        public static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        public static void Click(Button button)
        {
            Assert.True(button.Enabled, button.Name + " is off");
            button.PerformClick();
        }

        /// <summary>Fails when a step failed or did not run.</summary>
        public void Check()
        {
            if (m_error != null)
                throw new Exception("driving the forms failed", m_error);
            Assert.Empty(m_steps);
        }

        void Tick(object sender, EventArgs e)
        {
            Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
            if (m_error != null || DateTime.Now > m_deadline)
            {
                // Closes what is open, one form a tick, so that the code under test returns.
                if (top != null)
                    top.Close();
                return;
            }
            if (top == null || m_steps.Count == 0 || top.GetType().Name != m_steps.Peek().Key)
                return;
            // Run after this tick: a step may open a modal box, inside which the timer must tick again.
            var step = m_steps.Dequeue().Value;
            top.BeginInvoke((Action)(() =>
            {
                try
                {
                    step(top);
                }
                catch (Exception error)
                {
                    m_error = error;
                }
            }));
        }

        public void Dispose()
        {
            m_timer.Dispose();
        }
    }
}
