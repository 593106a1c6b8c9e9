// Stand-in for the CatChecker program and its libraries, the host that loads this plug-in:
// only the members that the plug-in uses, plus the host's own part of handing test results on.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using CatChecker.Library;
using CatChecker.Library.StateViewer;
using CatChecker.PluginLibrary;
using CatChecker.TestLibrary;
using CatChecker.UserInterface;
using CatChecker.UserInterface.Main;

namespace CatChecker.PluginLibrary
{
    public delegate void StateChangedEventHandler(string name, state state);

    public interface ICallback { }

    public interface IPluginControl
    {
        ICallback myPlugin { get; set; }
        XMLConfParser conf { get; set; }
        mainDialog parentContainer { get; set; }
    }

    public interface IPlugin
    {
        string description { get; }
        string name { get; }
        state state { get; }
        event StateChangedEventHandler StateChanged;
        IPluginControl control { get; set; }
        void Start(ICallback callback, ref Form frm, ref LoginItem id);
        void initUI();
        void resetUI();
        void resetPluginState();
    }

    public abstract class AbstractPlugin
    {
        public void resetUI(Control control)
        {
            foreach (Control child in control.Controls)
            {
                if (child is TextBox) child.Text = "";
                else if (child is StateViewer) ((StateViewer)child).state = state.NOTTESTED;
                else if (child is DataGridView) ((DataGridView)child).DataSource = null;
                else if (child is TabPage) ((TabPage)child).ImageIndex = -1;
                resetUI(child);
            }
        }
    }
}

namespace CatChecker.UserInterface
{
    public class LoginItem { }
}

namespace CatChecker.UserInterface.Main
{
    public class mainDialog : Form, ICallback
    {
        private TabControl tabs = new TabControl { Dock = DockStyle.Fill };
        private Dictionary<int, TestTierConfigurationEntry> tests = new Dictionary<int, TestTierConfigurationEntry>();
        public List<TestResultListener> listeners = new List<TestResultListener>();

        public mainDialog(params int[] testIds)
        {
            Controls.Add(tabs);
            foreach (int id in testIds) tests[id] = new TestTierConfigurationEntry { id = id };
        }

        public void addTabPage(ref UserControl control, string name, string description)
        {
            TabPage page = new TabPage(name) { ToolTipText = description };
            control.Dock = DockStyle.Fill;
            page.Controls.Add(control);
            tabs.TabPages.Add(page);
        }

        public TestTierConfigurationEntry getTestConfigurationByIdForPlugin(int id)
        {
            TestTierConfigurationEntry test;
            tests.TryGetValue(id, out test);
            return test;
        }

        public void registerTestResultListenerFromPlugin(TestResultListener listener)
        {
            listeners.Add(listener);
        }

        public void testFinished(int id, TestResult result)
        {
            foreach (TestResultListener listener in listeners)
                if (listener.testConfiguration.id == id) listener.onTestResultAvailable(result);
        }
    }
}

namespace CatChecker.Library
{
    public class XMLConfParser
    {
        public XMLConfParser(string name, bool create) { }
    }

    public class CatCheckerDataSet
    {
        public class EventLogDataTable : DataTable
        {
            public EventLogDataTable() : base("EventLog")
            {
                foreach (string column in new[] { "Typ", "Zeit", "Quelle", "Ereignis", "Meldung" }) Columns.Add(column);
            }
        }
    }
}

namespace CatChecker.Library.StateViewer
{
    public enum state { NOTTESTED, CHECKOK, WARN, ERROR }

    public class StateViewer : Control
    {
        private static readonly Color[] colors = { Color.Gray, Color.Green, Color.Orange, Color.Red };
        private state m_state;

        public StateViewer()
        {
            state = state.NOTTESTED;
        }

        public state state
        {
            get { return m_state; }
            set { m_state = value; BackColor = colors[(int)value]; }
        }
    }
}

namespace CatChecker.Library.Log
{
    public interface ILogger
    {
        void error(string message);
    }

    public class LoggerFactory
    {
        public static ILogger getInstance(Type type)
        {
            return new Logger(type);
        }

        private class Logger : ILogger
        {
            private Type type;
            public Logger(Type type) { this.type = type; }
            public void error(string message) { Console.Error.WriteLine(type.Name + " ERROR: " + message); }
        }
    }
}

namespace CatChecker.TestLibrary
{
    public class TestTierConfigurationEntry
    {
        public int id;
    }

    public class TestResult
    {
        public state state;
        public string message;
        public object resultData;
    }

    public class TestResultListener
    {
        public delegate void testResultAvailableEventHandler(TestTierConfigurationEntry testConf, TestResult testResult);
        public event testResultAvailableEventHandler testResultAvailable;
        public TestTierConfigurationEntry testConfiguration;

        public void onTestResultAvailable(TestResult result)
        {
            if (testResultAvailable != null) testResultAvailable(testConfiguration, result);
        }
    }
}
