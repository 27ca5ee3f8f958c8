/*
 * Drives the program's windows from a test: pumps the test thread's messages, sends menu commands
 * and answers modal windows as a user would.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;

namespace Agilent.MassSpectrometry.DataAnalysis.Quantitative.Tests
{
    internal static class Ui
    {
        /// <summary>
        /// Pumps messages until the condition holds; false when the timeout passes first.
        /// </summary>
        public static bool PumpUntil(Func<bool> condition, int timeoutMs = 30000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > timeoutMs)
                {
                    return false;
                }
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            return true;
        }

        /// <summary>
        /// Sends a command by its tag, as the menu items and tool buttons do.
        /// </summary>
        public static void Command(Form form, string key)
        {
            form.GetType().GetMethod("OnCommand", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(string) }, null)
                .Invoke(form, new object[] { key });
        }

        public static T Field<T>(object target, string name)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
                if (field != null)
                {
                    return (T)field.GetValue(target);
                }
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }

        /// <summary>
        /// The text a window shows: a message box's message, or the window's title.
        /// </summary>
        public static string TextOf(Form form)
        {
            return form.GetType().Name == "MessageBoxForm" ? Field<string>(form, "msgbox_text") : form.Text;
        }

        /// <summary>
        /// Answers the windows that open from now on: each tick passes the topmost window to the
        /// first handler left, which returns false to wait for a later tick. Dispose stops it.
        /// </summary>
        public static IDisposable Answer(params Func<Form, bool>[] handlers)
        {
            Queue<Func<Form, bool>> queue = new Queue<Func<Form, bool>>(handlers);
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += delegate
            {
                if (queue.Count == 0)
                {
                    return;
                }
                Form top = null;
                foreach (Form form in Application.OpenForms)
                {
                    if (form.Visible)
                    {
                        top = form;
                    }
                }
                if (top != null && queue.Peek()(top))
                {
                    queue.Dequeue();
                }
            };
            timer.Start();
            return timer;
        }

        /// <summary>
        /// Clicks a control later, from the message loop, so that a modal window it opens does not
        /// stop the caller.
        /// </summary>
        public static void Click(Control control)
        {
            control.BeginInvoke(new Action(() =>
            {
                Button button = control as Button;
                if (button != null)
                {
                    button.PerformClick();
                }
            }));
        }

        public static T Find<T>(Control parent, Func<T, bool> match) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                T found = child as T;
                if (found != null && match(found))
                {
                    return found;
                }
                found = Find(child, match);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
