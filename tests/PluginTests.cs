/*
 * xUnit tests that drive the plug-in through the host dialog, the way test results arrive. xUnit
 * makes a new instance for each test, so the constructor builds a fresh dialog configured with
 * tests 4, 31 and 32, starts the plug-in, adds its UI and shows the window. Each test then feeds
 * results through testFinished and reads the plug-in's controls back through its getters. Test 4
 * carries the overall status, 31 the application log and 32 the system log.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CatChecker.Library;
using CatChecker.Library.StateViewer;
using CatChecker.PluginEventlog;
using CatChecker.TestLibrary;
using CatChecker.UserInterface;
using CatChecker.UserInterface.Main;
using Xunit;

public class PluginTests : IDisposable
{
    private mainDialog dialog = new mainDialog(4, 31, 32);
    private Plugin plugin = new Plugin();
    private EventlogPluginControl control;

    public PluginTests()
    {
        start(plugin, dialog);
        plugin.initUI();
        // The dialog is shown before any result arrives, as in the example program.
        dialog.Show();
        control = (EventlogPluginControl)plugin.control;
    }

    public void Dispose()
    {
        dialog.Dispose();
    }

    /// <summary>
    /// Start takes its form and login by ref, so they must be held in local variables.
    /// </summary>
    private static void start(Plugin plugin, mainDialog dialog)
    {
        Form form = dialog;
        LoginItem login = new LoginItem();
        plugin.Start(dialog, ref form, ref login);
    }

    private static CatCheckerDataSet.EventLogDataTable entries(int count)
    {
        CatCheckerDataSet.EventLogDataTable data = new CatCheckerDataSet.EventLogDataTable();
        // The fourth column gets the row number, so every row differs.
        for (int i = 0; i < count; i++) data.Rows.Add("Fehler", "10.12.2026 08:00", "Quelle", i.ToString(), "Meldung");
        return data;
    }

    [Fact]
    public void StartRegistersListenersOnlyForConfiguredTests()
    {
        mainDialog partial = new mainDialog(4, 31);
        start(new Plugin(), partial);
        // Order matters in this comparison, and no listener is expected for 32, which this dialog
        // was not built with.
        Assert.Equal(new[] { 4, 31 }, partial.listeners.Select(listener => listener.testConfiguration.id));
    }

    [Fact]
    public void InitUIAddsEventlogTab()
    {
        // The dialog's only control is its tab strip, and the plug-in's page is expected to be the
        // first tab.
        TabPage page = ((TabControl)dialog.Controls[0]).TabPages[0];
        Assert.Equal("Eventlog", page.Text);
        Assert.IsType<EventlogPluginControl>(page.Controls[0]);
    }

    [Fact]
    public void WmiConnectionResultShowsMessageAndState()
    {
        dialog.testFinished(4, new TestResult { state = state.WARN, message = "WMI langsam" });
        Assert.Equal("WMI langsam", control.getTxtEventlogStatus().Text);
        Assert.Equal(state.WARN, control.getStvEventlogStatus().state);
        Assert.Equal(state.WARN, plugin.state);
    }

    [Fact]
    public void ApplicationLogResultShowsEntriesAndPageState()
    {
        dialog.testFinished(31, new TestResult { state = state.ERROR, message = "2 Fehler", resultData = entries(2) });
        Assert.Equal("2 Fehler", control.getTxtAnwendungLogStatus().Text);
        Assert.Equal(state.ERROR, control.getStvAnwendungLogStatus().state);
        Assert.Equal(2, control.getDgvAnwendungLog().Rows.Count);
        // Find searches all nested controls by Name, Single fails unless exactly one page matches,
        // and ERROR should give image index 3.
        Assert.Equal((int)state.ERROR, control.Controls.Find("tabAnwendung", true).OfType<TabPage>().Single().ImageIndex);
    }

    [Fact]
    public void SystemLogResultShowsEntriesAndPageStateAndKeepsThemWithoutData()
    {
        dialog.testFinished(32, new TestResult { state = state.WARN, message = "1 Warnung", resultData = entries(1) });
        // A result without data must update the text and state but leave the grid's earlier row in
        // place.
        dialog.testFinished(32, new TestResult { state = state.CHECKOK, message = "ohne Daten" });
        Assert.Equal("ohne Daten", control.getTxtSystemLogStatus().Text);
        Assert.Equal(state.CHECKOK, control.getStvSystemLogStatus().state);
        Assert.Equal(1, control.getDgvSystemLog().Rows.Count);
        Assert.Equal((int)state.CHECKOK, control.Controls.Find("tabSystem", true).OfType<TabPage>().Single().ImageIndex);
    }

    [Fact]
    public void ResetUIPutsTabAndStateBackToUntested()
    {
        dialog.testFinished(31, new TestResult { state = state.ERROR, message = "2 Fehler", resultData = entries(2) });
        plugin.resetUI();
        Assert.Equal("", control.getTxtAnwendungLogStatus().Text);
        Assert.Equal(state.NOTTESTED, control.getStvAnwendungLogStatus().state);
        Assert.Null(control.getDgvAnwendungLog().DataSource);
        Assert.Equal(state.NOTTESTED, plugin.state);
    }

    /// <summary>
    /// A later CHECKOK must keep an earlier WARN or ERROR, while a later WARN or ERROR replaces an
    /// earlier CHECKOK.
    /// </summary>
    [Theory]
    [InlineData(state.CHECKOK, state.WARN, state.WARN)]
    [InlineData(state.WARN, state.CHECKOK, state.WARN)]
    [InlineData(state.ERROR, state.CHECKOK, state.ERROR)]
    [InlineData(state.CHECKOK, state.ERROR, state.ERROR)]
    public void PluginStateFollowsUpdateRules(state first, state second, state expected)
    {
        dialog.testFinished(4, new TestResult { state = first });
        dialog.testFinished(4, new TestResult { state = second });
        Assert.Equal(expected, plugin.state);
    }

    [Fact]
    public void ResultWithWrongDataIsLoggedNotThrown()
    {
        StringWriter log = new StringWriter();
        TextWriter error = Console.Error;
        // Standard error is redirected to capture what the logger prints, and it is restored
        // before the assertion.
        Console.SetError(log);
        dialog.testFinished(31, new TestResult { state = state.CHECKOK, resultData = new Hashtable() });
        Console.SetError(error);
        // A Hashtable is not an event-log table, so the plug-in is expected to catch the failed
        // cast and log it rather than throw.
        Assert.Contains("InvalidCastException", log.ToString());
    }
}
