/*
 * Runs one external helper per printer: Start launches wbstart.exe from the application folder,
 * and StartPy launches bstart.py through python3, both passing server, printer IP, printer id,
 * serial and access code as positional arguments. BambuProcess holds the current child process and
 * is shared by Start, StartPy and Exit. Only Start hooks Exited, so only that variant restarts
 * itself after ten seconds. Exit clears the restart flag before killing, which ends the loop.
 */
using System.Diagnostics;
using Model;

namespace LocalBackend;

public class BambuWorker
{
    public Printer Printer { get; set; }
    public string Server { get; set; }
    public Process BambuProcess { get; set; }

    public BambuWorker(Printer printer, string server)
    {
        Printer = printer;
        Server = server;
    }

    public void Start()
    {
        try
        {
            string exePath = AppDomain.CurrentDomain.BaseDirectory + "wbstart.exe";

            // Zusammensetzen der übergebenen Parameter
            ProcessStartInfo startInfo = new ProcessStartInfo(exePath) { UseShellExecute = false, CreateNoWindow = true };
            // The values are positional, as the params indices show, so reordering these lines
            // changes what the child receives; ArgumentList quotes each value on its own, so
            // spaces inside a value do not split it.
            startInfo.ArgumentList.Add($"{Server}");//params 0
            startInfo.ArgumentList.Add($"{Printer.Ip}");//params 1
            startInfo.ArgumentList.Add(Printer.PrinterId.ToString());//params 2
            startInfo.ArgumentList.Add($"{Printer.BambuSN}");//params 3
            startInfo.ArgumentList.Add($"{Printer.BambuAccCode}");//params 4

            // Die Optionen für den Prozess festlegen
            Console.WriteLine("start printer: " + $"{Server} {Printer.Ip} {Printer.PrinterId} {Printer.BambuSN}");
            Process p = new Process();
            p.StartInfo = startInfo;
            // Exited only fires when this is true, and P_Exited also reads it as the "keep
            // restarting" flag.
            p.EnableRaisingEvents = true;
            p.Exited += P_Exited;

            // Die EXE starten
            p.Start();
            // The previous process object is disposed only after the new one has started, so a
            // failing start leaves the old reference in place.
            BambuProcess?.Dispose();
            BambuProcess = p;
        }
        catch (Exception e)
        {
            Console.WriteLine("Drucker konnte nicht gestartet werden: " + e.ToString());
        }
    }

    public void StartPy()
    {
        try
        {
            // Pfad zur ausführbaren Datei des Python-Interpreters
            string pythonInterpreter = "python3";

            // Pfad zum Python-Skript
            string pythonScript = "bstart.py";

            // Die Optionen für den Prozess festlegen
            ProcessStartInfo psi = new ProcessStartInfo
            {
                FileName = pythonInterpreter,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                CreateNoWindow = true
            };

            // Zusammensetzen der übergebenen Parameter
            psi.ArgumentList.Add(pythonScript);
            psi.ArgumentList.Add($"{Server}");
            psi.ArgumentList.Add($"{Printer.Ip}");
            psi.ArgumentList.Add($"{Printer.PrinterId}");
            psi.ArgumentList.Add($"{Printer.BambuSN}");
            psi.ArgumentList.Add($"{Printer.BambuAccCode}");

            // Prozess starten
            Process p = new Process();
            p.StartInfo = psi;
            // A null e.Data marks the end of the stream and prints just the prefix.
            p.OutputDataReceived += (sender, e) => { Console.WriteLine("Output: " + e.Data); };
            p.ErrorDataReceived += (sender, e) => { Console.WriteLine("Error: " + e.Data); };
            p.Start();
            // Both streams are read asynchronously after Start; if redirected output is never
            // read, the child can block once the pipe buffer is full.
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();
            BambuProcess = p;
        }
        catch (Exception e)
        {
            Console.WriteLine("Fehler beim Starten des Python-Skripts: " + e.ToString());
        }
    }

    private void P_Exited(object? sender, EventArgs e)
    {
        Thread.Sleep(10000);
        // The sender is the process that exited; Exit set its flag to false, so a deliberate kill
        // is not restarted, while a crash leads to a fresh Start with the flag true again.
        if (((Process)sender!).EnableRaisingEvents) Start();
    }

    public void Exit()
    {
        // The flag is cleared before Kill so the Exited handler, running after the kill, sees
        // false.
        if (BambuProcess != null) BambuProcess.EnableRaisingEvents = false;
        BambuProcess?.Kill();
    }
}
