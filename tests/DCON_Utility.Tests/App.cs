using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LANNOTRA;
using Xunit;

namespace DCON_Utility.Tests
{
    /// <summary>
    /// The program's folder (this test folder) as a first start finds it, with ModuleSim playing the
    /// modules of ports.ini. The program's state is static, so all tests run one after another.
    /// </summary>
    public class App : IDisposable
    {
        public static readonly string Dir = FileUtil.GetAppPath();
        public ModuleSim.Simulator Sim;

        public App()
        {
            Fresh();
            Sim = ModuleSim.Simulator.Start(Path.Combine(Dir, "system", "ports.ini"), null);
        }

        /// <summary>Forgets all the program wrote, as before its first start.</summary>
        public static void Fresh()
        {
            foreach (string d in new[] { "language/English", "search", "logger_report", "auto_config" })
            {
                if (Directory.Exists(Path.Combine(Dir, d)))
                    Directory.Delete(Path.Combine(Dir, d), true);
            }
            File.Delete(Path.Combine(Dir, "DCON_Utility.ini"));
            Restart();
            ClientPool.clientList.Clear();
            Utility.objList.Clear();
        }

        /// <summary>Makes the program read its settings file again, as a new start does.</summary>
        public static void Restart()
        {
            typeof(Document).GetField("settings", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Document.usingLang = Document.GetSetting("Program", "Language") ?? "English";
        }

        public void Dispose()
        {
            Sim.Stop();
        }

        public static object Get(object form, string field)
        {
            return form.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).GetValue(form);
        }

        public static void Set(object form, string field, object value)
        {
            form.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).SetValue(form, value);
        }

        public static object Call(object form, string method, params object[] args)
        {
            return form.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
        }

        /// <summary>
        /// Answers the dialogs that open while a form works: a comment dialog with OK, a message
        /// box or a tool plug-in by closing it. The message boxes' captions and texts and the
        /// tools' class names are kept in Messages.
        /// </summary>
        public static System.Collections.Generic.List<string> Messages = new System.Collections.Generic.List<string>();
        private static Timer answerer;

        public static void AnswerDialogs()
        {
            Messages.Clear();
            if (answerer != null)
                return;
            answerer = new Timer();
            answerer.Interval = 100;
            answerer.Tick += delegate
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                {
                    if (f is frmDesc)
                        ((Button)Get(f, "btnSaveAs")).PerformClick();
                    else if (f.GetType().Name == "MessageBoxForm")
                    {
                        FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        Messages.Add(f.Text + ": " + (text == null ? "" : text.GetValue(f)));
                        f.Close();
                    }
                    else if (f.Modal && f.GetType().Namespace == "LANNOTRA")
                    {
                        Messages.Add(f.GetType().Name);
                        f.Close();
                    }
                }
            };
            answerer.Start();
        }

        /// <summary>Lets the forms' timers and events run for a while.</summary>
        public static void Pump(int ms)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }
    }

    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<App>
    {
    }
}
