/*
 * Builds the event-log plug-in's panel: an overall status row above two tabs, one for the
 * application log and one for the system log, each with a status row over a read-only grid. The
 * controls are created once in the field initializers, the getters hand them out, and the Update
 * methods and the state handler change them when results come in. The state enum and the tab image
 * list share the same order, which ties the constructor to pluginStateHandler_StateChanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CatChecker.Library;
using CatChecker.Library.StateViewer;
using CatChecker.PluginLibrary;
using CatChecker.UserInterface.Main;

namespace CatChecker.PluginEventlog
{
    public class EventlogPluginControl : UserControl, IPluginControl
    {
        public delegate void UpdateTextHandler(Control control, string text);
        public delegate void UpdateStateviewHandler(StateViewer stateViewer, state state);
        public delegate void UpdateDataGridViewHandler(DataGridView dataGridView, CatCheckerDataSet.EventLogDataTable data);

        private TextBox txtEventlogStatus = new TextBox();
        private StateViewer stvEventlogStatus = new StateViewer();
        private TabControl tabLogs = new TabControl { Dock = DockStyle.Fill, ImageList = new ImageList() };
        private TextBox txtAnwendungLogStatus = new TextBox();
        private StateViewer stvAnwendungLogStatus = new StateViewer();
        private DataGridView dgvAnwendungLog = new DataGridView();
        private TextBox txtSystemLogStatus = new TextBox();
        private StateViewer stvSystemLogStatus = new StateViewer();
        private DataGridView dgvSystemLog = new DataGridView();

        public ICallback myPlugin { get; set; }
        public XMLConfParser conf { get; set; }
        public mainDialog parentContainer { get; set; }

        public EventlogPluginControl()
        {
            // Adds one solid 16×16 image per state in enum order, so image index N belongs to the
            // state whose value is N; each image takes the colour a StateViewer shows for that
            // state.
            foreach (state state in Enum.GetValues(typeof(state)))
            {
                Bitmap image = new Bitmap(16, 16);
                using (Graphics graphics = Graphics.FromImage(image))
                    graphics.Clear(new StateViewer { state = state }.BackColor);
                tabLogs.ImageList.Images.Add(image);
            }
            // The page Name set here is the key that pluginStateHandler_StateChanged uses to find
            // the page.
            tabLogs.TabPages.Add(createLogPage("tabAnwendung", "Anwendung", txtAnwendungLogStatus, stvAnwendungLogStatus, dgvAnwendungLog));
            tabLogs.TabPages.Add(createLogPage("tabSystem", "System", txtSystemLogStatus, stvSystemLogStatus, dgvSystemLog));
            // WinForms docks the last-added control first, so the status panel takes the top strip
            // and the Fill-docked tabs, added first, get the space left over.
            Controls.Add(tabLogs);
            Controls.Add(createStatusPanel(txtEventlogStatus, stvEventlogStatus));
        }

        private static TabPage createLogPage(string name, string text, TextBox status, StateViewer stateViewer, DataGridView log)
        {
            TabPage page = new TabPage(text) { Name = name };
            log.Dock = DockStyle.Fill;
            log.ReadOnly = true;
            log.AllowUserToAddRows = false;
            page.Controls.Add(log);
            page.Controls.Add(createStatusPanel(status, stateViewer));
            return page;
        }

        private static Panel createStatusPanel(TextBox status, StateViewer stateViewer)
        {
            // The row is one text-box line high, and using that height as the viewer's width makes
            // the viewer square.
            Panel panel = new Panel { Dock = DockStyle.Top, Height = status.Height };
            status.Dock = DockStyle.Fill;
            status.ReadOnly = true;
            stateViewer.Dock = DockStyle.Left;
            stateViewer.Width = status.Height;
            // The same docking order applies here: the left-docked viewer takes its strip and the
            // text box fills the rest.
            panel.Controls.Add(status);
            panel.Controls.Add(stateViewer);
            return panel;
        }

        public TextBox getTxtEventlogStatus() { return txtEventlogStatus; }
        public StateViewer getStvEventlogStatus() { return stvEventlogStatus; }
        public TextBox getTxtAnwendungLogStatus() { return txtAnwendungLogStatus; }
        public StateViewer getStvAnwendungLogStatus() { return stvAnwendungLogStatus; }
        public DataGridView getDgvAnwendungLog() { return dgvAnwendungLog; }
        public TextBox getTxtSystemLogStatus() { return txtSystemLogStatus; }
        public StateViewer getStvSystemLogStatus() { return stvSystemLogStatus; }
        public DataGridView getDgvSystemLog() { return dgvSystemLog; }

        /// <summary>
        /// The three Update methods match the delegate types declared above, so each can be wrapped
        /// in its delegate.
        /// </summary>
        public void UpdateControl(Control control, string text)
        {
            control.Text = text;
        }

        public void UpdateStateviewer(StateViewer stateViewer, state state)
        {
            stateViewer.state = state;
        }

        public void UpdateDataGridView(DataGridView dataGridView, CatCheckerDataSet.EventLogDataTable data)
        {
            dataGridView.DataSource = data;
        }

        /// <summary>
        /// The name must be a page Name such as "tabSystem"; an unknown key gives a null page and a
        /// NullReferenceException. The state's number is the image index, e.g. WARN gives 2.
        /// </summary>
        public void pluginStateHandler_StateChanged(string name, state state)
        {
            tabLogs.TabPages[name].ImageIndex = (int)state;
        }
    }
}
