using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace MobileTrakLite.Tests
{
    /// <summary>
    /// Drives the program's forms as a user does: menus, text boxes and buttons of the open forms.
    /// </summary>
    public static class UI
    {
        /// <summary>
        /// Waits for a visible form of type T whose caption passes the test.
        /// </summary>
        public static T form<T>(Func<T, bool> test = null) where T : Form
        {
            return ProgramTests.waitFor(() => (T)openForms().Find(f => f is T && f.Visible && (test == null || test((T)f))));
        }

        public static List<Form> openForms()
        {
            for (;;)
            {
                try
                {
                    List<Form> forms = new List<Form>();
                    foreach (Form f in Application.OpenForms)
                        forms.Add(f);
                    return forms;
                }
                catch (InvalidOperationException)
                {
                    // A form opened or closed meanwhile; look again.
                }
            }
        }

        /// <summary>
        /// Chooses a menu item by its place, e.g. (1, 7) is the right menu's eighth item. The click
        /// is posted, so a dialog it opens does not hold up the caller.
        /// </summary>
        public static void menu(Form f, params int[] path)
        {
            f.BeginInvoke(new MethodInvoker(() => {
                Menu m = f.Menu;
                foreach (int i in path)
                    m = m.MenuItems[i];
                ((MenuItem)m).PerformClick();
            }));
        }

        public static T control<T>(Form f, string name) where T : Control
        {
            return (T)f.Controls.Find(name, true)[0];
        }

        public static void on(Control c, MethodInvoker a)
        {
            c.Invoke(a);
        }

        public static T get<T>(Control c, Func<T> f)
        {
            return (T)c.Invoke(f);
        }

        /// <summary>
        /// Waits until the form has closed.
        /// </summary>
        public static void closed(Form f)
        {
            ProgramTests.waitUntil(() => f.IsDisposed || !f.Visible);
        }

        /// <summary>
        /// Answers the open message box with its only button and returns its text.
        /// </summary>
        public static string answerMessage()
        {
            Form box = form<Form>(f => f.GetType().Name == "MessageBoxForm");
            string text = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
            on(box, box.Close);
            return text;
        }

        /// <summary>
        /// Opens a file in the open file dialog by typing its name and pressing Open.
        /// </summary>
        public static void openFile(string path)
        {
            Form dialog = form<Form>(f => f.Text == "Open" && f.GetType().Name != "ImportConfigForm");
            dialog.BeginInvoke(new MethodInvoker(() => {
                ComboBox name = null;
                Button open = null;
                find(dialog, ref name, ref open);
                name.Text = path;
                open.PerformClick();
            }));
            closed(dialog);
        }

        private static void find(Control c, ref ComboBox name, ref Button open)
        {
            foreach (Control child in c.Controls)
            {
                if (child is ComboBox && child.Text != "XML Format (*.xml)" && name == null && child.Top > c.Height / 2)
                    name = (ComboBox)child;
                if (child is Button && child.Text == "Open")
                    open = (Button)child;
                find(child, ref name, ref open);
            }
        }
    }
}
