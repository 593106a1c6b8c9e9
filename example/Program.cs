/*
 * Replays saved test results into the event-log plug-in's window. Lines of the file named by the
 * first argument are grouped by their leading test id, and the dialog is built with those ids so
 * the plug-in can register for them. Once the window appears, each group is passed on as one
 * result.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CatChecker.Library;
using CatChecker.Library.StateViewer;
using CatChecker.PluginEventlog;
using CatChecker.PluginLibrary;
using CatChecker.TestLibrary;
using CatChecker.UserInterface;
using CatChecker.UserInterface.Main;

static class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        // GroupBy keeps the order in which ids first appear, so the first line of each group is
        // its header, e.g. "31;ERROR;2 Fehler".
        var results = File.ReadAllLines(args[0]).Select(line => line.Split(';')).GroupBy(fields => int.Parse(fields[0])).ToList();
        mainDialog dialog = new mainDialog(results.Select(result => result.Key).ToArray());
        Form form = dialog;
        LoginItem login = new LoginItem();
        IPlugin plugin = new Plugin();
        plugin.Start(dialog, ref form, ref login);
        plugin.initUI();
        dialog.Shown += delegate
        {
            foreach (var result in results)
            {
                string[] fields = result.First();
                CatCheckerDataSet.EventLogDataTable data = new CatCheckerDataSet.EventLogDataTable();
                // Each entry line drops its id, and the remaining values fill the five columns in
                // order.
                foreach (string[] entry in result.Skip(1)) data.Rows.Add(entry.Skip(1).ToArray());
                dialog.testFinished(result.Key, new TestResult { state = (state)Enum.Parse(typeof(state), fields[1]), message = fields[2], resultData = data.Rows.Count > 0 ? data : null });
            }
            Console.WriteLine(plugin.name + ": " + plugin.state);
        };
        Application.Run(dialog);
    }
}
