/*
 * Keeps one BambuWorker running for each Bambu printer stored in the database. Each load, whether
 * started by the constructor or by Restart, exits the current workers and kills leftover wbstart,
 * lbstart, abstart and bridge python3 processes. It then queries the printers and starts a fresh
 * worker for each, with host localhost.
 */
using Entity;
using LocalBackend.Connection;
using Microsoft.EntityFrameworkCore;
using Model;
using Newtonsoft.Json;
using RestSharp;
using Serilog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace LocalBackend;

public class BambuScheduler
{
    public DataContext dataContext { get; set; }
    public List<BambuWorker> BambuWorkers { get; set; } = new List<BambuWorker>();

    public BambuScheduler()
    {
        dataContext = new DataContext();
        // The load is not awaited, so the constructor returns before any worker exists, and a
        // fault is only logged.
        LoaderAsync().ContinueWith(t => Log.Error(t.Exception, "Bambu workers could not be started."), TaskContinuationOptions.OnlyOnFaulted);
    }

    private async Task LoaderAsync()
    {
        foreach (var item in BambuWorkers)
        {
            item.Exit();
        }
        BambuWorkers.Clear();
        List<Process> processList = Process.GetProcesses().Where(pr => pr.ProcessName == "wbstart" || pr.ProcessName == "lbstart" || pr.ProcessName == "abstart" || (pr.ProcessName == "python3" && IsBridgeScript(pr))).ToList();
        foreach (var item in processList)
        {
            item.Kill();
        }

        List<Printer> list = await dataContext.Printers.AsNoTracking().Where(x => x.PrinterType == PrinterType.Bambu).ToListAsync();
        foreach (var item in list)
        {
            BambuWorker worker = new BambuWorker(item, "localhost");
            BambuWorkers.Add(worker);
            worker.Start();
        }
    }

    // a python3 process is a bridge only when it runs bstart.py (BambuWorker.StartPy)
    private static bool IsBridgeScript(Process process)
    {
        try
        {
            // cmdline holds the arguments separated by NUL bytes, so only an exact argument
            // matches. A read failure, such as a process that has already exited, counts as no
            // match.
            return File.ReadAllText($"/proc/{process.Id}/cmdline").Split('\0').Contains("bstart.py");
        }
        catch (Exception)
        {
            return false;
        }
    }

    public async void Restart()
    {
        await LoaderAsync();
    }
}
