/*
 * Adds an "Eventlog" tab to the main dialog and feeds it the results of three test-engine checks:
 * WMI availability, the application event log and the system event log. Start stores the callback,
 * form and login, then registers one listener per test configuration. initUI builds the tab
 * control, so it must run after Start, and the result handlers need it because they cast and call
 * into that control. Each handler first folds the result into the plugin's overall state and then
 * passes text, state-viewer and grid updates to the control through Invoke.
 */
using System;
using CatChecker.PluginLibrary;
using CatChecker.UserInterface;
using CatChecker.UserInterface.Main;
using CatChecker.Library;
using CatChecker.Library.StateViewer;
using System.Windows.Forms;
using CatChecker.Library.Log;
using CatChecker.TestLibrary;

namespace CatChecker.PluginEventlog
{
    public class Plugin : AbstractPlugin, IPlugin
    {
        /// <summary>
        /// Used only by the result handlers, to log exceptions that are not
        /// InvalidOperationException.
        /// </summary>
        private ILogger logger = LoggerFactory.getInstance(typeof(Plugin));
        private System.Windows.Forms.Form m_frm = null;
        private ICallback m_callback = null;
        private state m_state = state.NOTTESTED;
        private LoginItem m_loginItem; //Anmeldename, Passwort
        public Plugin()
        {
        }

        #region IPlugin Members
        public string description
        { 
            get { return "Eventlog"; }
        }
        public string name
        { 
            get { return "Eventlog"; }
        }
        public state state
        {
            get { return this.m_state; }
        }

        #region StateChangedEvent
        public event StateChangedEventHandler StateChanged;
        /// <summary>
        /// The state only moves toward worse: NOTTESTED accepts any value, ERROR always wins, and
        /// CHECKOK can drop to WARN; every other change is ignored. For example, results CHECKOK,
        /// WARN, CHECKOK give CHECKOK, WARN, WARN, and once ERROR is set a later WARN keeps ERROR.
        /// </summary>
        private void updatePluginState(state state)
        {
            if (this.m_state == state.NOTTESTED)
            {
                this.m_state = state;
            }
            else if (state == state.ERROR)
            {
                this.m_state = state;
            }
            else if (this.m_state == state.CHECKOK && state == state.WARN)
            {
                this.m_state = state.WARN;
            }
        }
        #endregion

        /// <summary>
        /// Set by initUI; the handlers and updateKonfigurationTabState cast it to
        /// EventlogPluginControl.
        /// </summary>
        public IPluginControl control { get; set; }


        /// <summary>
        /// frm must be a mainDialog, because registerTestStateListener and initUI cast m_frm to
        /// that type.
        /// </summary>
        public void Start(ICallback callback, ref Form frm, ref LoginItem id)
        {

            m_callback = callback;
            m_frm = frm;
            m_loginItem = id;
            this.registerTestStateListener();
        }
        /// <summary>
        /// Baut Userinterface auf und ruft den Konstruktor auf.
        /// </summary>
        public void initUI()
        {
            // The control gets its callback, config parser and parent before it is added as a tab.
            // The parser key is name lowercased, so "Eventlog" becomes "eventlog".
            control = new EventlogPluginControl();
            control.myPlugin = this.m_callback;
            control.conf = new XMLConfParser(this.name.ToLower(), false);
            control.parentContainer = (mainDialog)this.m_frm;
            // addTabPage takes a ref argument, and C# cannot pass a property or a cast expression
            // by ref, so a local variable is needed.
            UserControl ctrl = (UserControl)control;
            ((mainDialog)this.m_frm).addTabPage(ref ctrl, this.name, description);
        }

        public void resetUI()
        {
            base.resetUI((Control)this.control);
            // Going back to NOTTESTED lets the next run's first result be taken as it is, not
            // merged with the old state.
            resetPluginState();
        }

        public void resetPluginState()
        {
            this.m_state = state.NOTTESTED;
        }
        #endregion

        /// <summary>
        /// Each listener pairs a test configuration id with the handler that receives its result.
        /// </summary>
        private TestResultListener wmiAvailabilityTestListener = null;
        private TestResultListener wmiEventLogApplicationTestListener = null;
        private TestResultListener wmiEventLogSystemTestListener = null;
        private TestResultListener wmiEventLogSecurityTestListener = null;

        public void registerTestStateListener()
        {
            
            //Testkonfiguration für WMI Verbindung
            this.wmiAvailabilityTestListener = new TestResultListener();
            // The handler is attached before the configuration lookup, but the listener is
            // registered with the dialog only when a configuration for the id is found. If no
            // configuration is found, that check is not registered.
            this.wmiAvailabilityTestListener.testResultAvailable += new TestResultListener.testResultAvailableEventHandler(setWmiAvailabilityTestdata);
            this.wmiAvailabilityTestListener.testConfiguration = ((mainDialog)this.m_frm).getTestConfigurationByIdForPlugin(4);
            if (this.wmiAvailabilityTestListener.testConfiguration != null)
            {
                ((mainDialog)this.m_frm).registerTestResultListenerFromPlugin(this.wmiAvailabilityTestListener);
            }
             //Testkonfiguration für Anwendung Eventlog
            this.wmiEventLogApplicationTestListener = new TestResultListener();
            this.wmiEventLogApplicationTestListener.testResultAvailable += new TestResultListener.testResultAvailableEventHandler(setWmiEventLogApplicationTestdata);
            this.wmiEventLogApplicationTestListener.testConfiguration = ((mainDialog)this.m_frm).getTestConfigurationByIdForPlugin(31);
            if (this.wmiEventLogApplicationTestListener.testConfiguration != null)
            {
                ((mainDialog)this.m_frm).registerTestResultListenerFromPlugin(this.wmiEventLogApplicationTestListener);
            }
             //Testkonfiguration für SystemEventlog
            this.wmiEventLogSystemTestListener = new TestResultListener();
            this.wmiEventLogSystemTestListener.testResultAvailable += new TestResultListener.testResultAvailableEventHandler(setWmiEventLogSystemTestdata);
            this.wmiEventLogSystemTestListener.testConfiguration = ((mainDialog)this.m_frm).getTestConfigurationByIdForPlugin(32);
            if (this.wmiEventLogSystemTestListener.testConfiguration != null)
            {
                ((mainDialog)this.m_frm).registerTestResultListenerFromPlugin(this.wmiEventLogSystemTestListener);
            }
        }
       
        /// <summary>
        /// The name must match the tab names the handlers pass, "tabAnwendung" or "tabSystem".
        /// </summary>
        public void updateKonfigurationTabState(string name, state state)
        {
            
            EventlogPluginControl myControl = (EventlogPluginControl)this.control;
            myControl.pluginStateHandler_StateChanged(name, state);
           
        }
        

        /// <summary>
        /// The availability check only updates the status text and state viewer; it has no grid
        /// data.
        /// </summary>
        public void setWmiAvailabilityTestdata(TestTierConfigurationEntry testConf, TestResult testResult)
        {
            EventlogPluginControl myControl = (EventlogPluginControl)this.control;
            try
            {
                // The plugin state is updated before any UI call, so it still records the result
                // when an Invoke throws.
                updatePluginState(testResult.state);
                // Invoke runs the update on the thread that owns myControl and waits for it to
                // finish, which WinForms requires when a control is touched from another thread.
                myControl.Invoke(new EventlogPluginControl.UpdateTextHandler(myControl.UpdateControl), new object[] { myControl.getTxtEventlogStatus(), testResult.message });
                myControl.Invoke(new EventlogPluginControl.UpdateStateviewHandler(myControl.UpdateStateviewer), new object[] { myControl.getStvEventlogStatus(), testResult.state });
            }
            catch (InvalidOperationException)
            {
                //Happen on exit, because form already gone
            }
            catch (Exception e1)
            {
                // Other failures, such as a null control making Invoke throw, are logged with
                // their stack trace and not rethrown to the caller.
                this.logger.error(e1.ToString());
            }
        }

        /// <summary>
        /// Holt von der TestEngine die ermittelten Eventlogdaten für das Anwendungs-Eventlog
        /// </summary>
        /// <param name="testConf">TestKonfiguration</param>
        /// <param name="testResult">TestErgebnis</param>
        public void setWmiEventLogApplicationTestdata(TestTierConfigurationEntry testConf, TestResult testResult)
        {
            EventlogPluginControl myControl = (EventlogPluginControl)this.control;
            try
            {
                updatePluginState(testResult.state);
                // The tab marker is updated before the cast of resultData, so a wrong data type
                // still leaves the tab and plugin state current; the cast failure then goes to the
                // generic catch.
                updateKonfigurationTabState("tabAnwendung", testResult.state);
                CatCheckerDataSet.EventLogDataTable data = (CatCheckerDataSet.EventLogDataTable)testResult.resultData;
                myControl.Invoke(new EventlogPluginControl.UpdateTextHandler(myControl.UpdateControl), new object[] { myControl.getTxtAnwendungLogStatus(), testResult.message });
                myControl.Invoke(new EventlogPluginControl.UpdateStateviewHandler(myControl.UpdateStateviewer), new object[] { myControl.getStvAnwendungLogStatus(), testResult.state });
                // A null result passes the cast; the grid is then left untouched and keeps the
                // rows from an earlier result.
                if (data != null)
                {
                    myControl.Invoke(new EventlogPluginControl.UpdateDataGridViewHandler(myControl.UpdateDataGridView), new object[] { myControl.getDgvAnwendungLog(), data });

                }
            }
            catch (InvalidOperationException)
            {
                //Happen on exit, because form already gone
            }
            catch (Exception e1)
            {
                this.logger.error(e1.ToString());
            }

        }

        /// <summary>
        /// Holt von der TestEngine die ermittelten Eventlogdaten in dem System Format
        /// </summary>
        /// <param name="testConf">TestKonfiguration</param>
        /// <param name="testResult">TestErgebnis</param>
        public void setWmiEventLogSystemTestdata(TestTierConfigurationEntry testConf, TestResult testResult)
        {
            // Works like the application-log handler, but uses the system-log text, state viewer,
            // grid and the "tabSystem" tab.
            EventlogPluginControl myControl = (EventlogPluginControl)this.control;
            try
            {
                this.updatePluginState(testResult.state);
                this.updateKonfigurationTabState("tabSystem", testResult.state);
                CatCheckerDataSet.EventLogDataTable data = (CatCheckerDataSet.EventLogDataTable)testResult.resultData;
                myControl.Invoke(new EventlogPluginControl.UpdateTextHandler(myControl.UpdateControl), new object[] { myControl.getTxtSystemLogStatus(), testResult.message });
                myControl.Invoke(new EventlogPluginControl.UpdateStateviewHandler(myControl.UpdateStateviewer), new object[] { myControl.getStvSystemLogStatus(), testResult.state });
                if (data != null)
                {
                    myControl.Invoke(new EventlogPluginControl.UpdateDataGridViewHandler(myControl.UpdateDataGridView), new object[] { myControl.getDgvSystemLog(), data });
                }
            }
            catch (InvalidOperationException)
            {
                //Happen on exit, because form already gone
            }
            catch (Exception e1)
            {
                this.logger.error(e1.ToString());
            }

        }
    }
}
