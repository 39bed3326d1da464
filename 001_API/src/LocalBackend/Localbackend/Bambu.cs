using Entity;
using LocalBackend.Connection;
using Microsoft.EntityFrameworkCore;
using Model;
using Newtonsoft.Json;
using RestSharp;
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
        LoaderAsync();
    }

    private async Task LoaderAsync()
    {
        foreach (var item in BambuWorkers)
        {
            item.Exit();
        }
        BambuWorkers.Clear();
        List<Process> processList = Process.GetProcesses().Where(pr => pr.ProcessName == "wbstart" || pr.ProcessName == "lbstart" || pr.ProcessName == "abstart" || pr.ProcessName == "python3").ToList();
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

    public async void Restart()
    {
        await LoaderAsync();
    }
}
