/*
 * Moves one filament spool to the place a FilamentBooking describes: a scale, a store position, a
 * printer, or back to the store position it last left. The spool is first detached from every
 * scale, store position and printer that holds it, and each printer is saved and reported to the
 * optional KlipperScheduler. Then it is attached to each target whose id is above zero. A SpoolLog
 * row keeps the old store position while the spool sits on a scale, so that a later booking to
 * neither printer nor scale can return it there. Each call creates its own DataContext and
 * disposes it when it ends.
 */
using Entity;
using LocalBackend;
using Microsoft.EntityFrameworkCore;
using Model;
using Model.Helper;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Threading.Tasks;

namespace LocalBackend.Booking;

public static class SpoolBookingFunc
{
    /// <summary>
    /// FilamentSpool, FilamentScale and Printer on the booking are read without a null check, so
    /// callers must fill them in, and an id of 0 means no target of that kind; when
    /// klipperScheduler is null, no printer is notified.
    /// </summary>
    public static async Task FilamentSpoolBooking(FilamentBooking filamentBooking, KlipperScheduler? klipperScheduler)
    {

        using var context = new DataContext();

        var scales = await context.FilamentScales.Where(x => x.FilamentSpoolId == filamentBooking.FilamentSpool.FilamentSpoolId).ToListAsync();

        foreach (var scale in scales)
        {
            scale.FilamentSpool = null;
        }

        var spool = await context.FilamentSpools.Where(x => x.FilamentSpoolId == filamentBooking.FilamentSpool.FilamentSpoolId).FirstOrDefaultAsync();
        if (spool == null)
        {
            // An unknown spool id ends the call before any save, so the scale changes made above
            // are discarded together with the context.
            return;
        }
        spool.FilamentScaleId = null;

        var fsps = await context.FilamentStorePositions.Where(x => x.FilamentSpools.Contains(spool)).ToListAsync();
        // -1 means the spool was in no store position; if several positions hold it, only the
        // first one's id is kept for the log.
        int lastSpoolPosition = -1;
        var firstPosition = fsps.FirstOrDefault();
        if (firstPosition != null)
        {
            lastSpoolPosition = firstPosition.FilamentStorePositionId;
        }

        foreach (var fsp in fsps)
        {
            fsp.FilamentSpools.Remove(spool);
        }

        var currentScale = await context.FilamentScales.Where(x => x.FilamentSpoolId == filamentBooking.FilamentSpool.FilamentSpoolId).FirstOrDefaultAsync();
        if (currentScale != null)
        {
            currentScale.FilamentSpool.Weight = filamentBooking.FilamentSpool.Weight;
            currentScale.FilamentSpool = null;
        }

        var ps = await context.Printers.Where(x => x.FilamentSpoolId == filamentBooking.FilamentSpool.FilamentSpoolId).ToListAsync();
        foreach (var p in ps)
        {
            p.FilamentSpoolId = null;
            // Each printer is saved on its own before FilamentChange runs, so the cleared spool is
            // already stored when the scheduler is told.
            await context.SaveChangesAsync();
            if (klipperScheduler != null)
            {
                klipperScheduler.FilamentChange(p);
            }
        }

        // Together with the removals above, clearing both foreign keys leaves the spool unassigned
        // before any new target is applied.
        spool.PrinterId = null;
        spool.FilamentStorePositionId = null;
        await context.SaveChangesAsync();

        if (filamentBooking.FilamentScale.FilamentScaleId > 0)
        {
            var scale = await context.FilamentScales.Where(x => x.FilamentScaleId == filamentBooking.FilamentScale.FilamentScaleId).FirstOrDefaultAsync();
            scale.FilamentSpoolId = filamentBooking.FilamentSpool.FilamentSpoolId;
            spool.FilamentScaleId = scale.FilamentScaleId;


            // For example, if spool 5 came from store position 3 and is booked onto scale 2, a
            // SpoolLog (5, 3) is added so that position 3 can be found again later.
            if (lastSpoolPosition != -1)
            {
                context.SpoolLogs.Add(new SpoolLog()
                {
                    FilamentSpoolId = filamentBooking.FilamentSpool.FilamentSpoolId,
                    FilamentStorePositionId = lastSpoolPosition
                });
            }
        }

        // FilamentStorePosition is the only target that is checked for null; without a position id
        // above zero, the spool is left out of every store position.
        if (filamentBooking.FilamentStorePosition != null && filamentBooking.FilamentStorePosition.FilamentStorePositionId > 0)
        {
            var fspo = await context.FilamentStorePositions.Where(x => x.FilamentStorePositionId == filamentBooking.FilamentStorePosition.FilamentStorePositionId).FirstOrDefaultAsync();
            fspo.FilamentSpools.Add(spool);
        }

        if (filamentBooking.Printer.PrinterId > 0)
        {

            var printer = await context.Printers.Where(x => x.PrinterId == filamentBooking.Printer.PrinterId).FirstOrDefaultAsync();
            printer.FilamentSpoolId = filamentBooking.FilamentSpool.FilamentSpoolId;
            spool.PrinterId = printer.PrinterId;
            await context.SaveChangesAsync();

            if (klipperScheduler != null)
            {
                // The printer is saved before it is reported, as in the detach loop above.
                klipperScheduler.FilamentChange(printer);
            }
        }

        // With both ids at 0, the spool goes back to the position in its first SpoolLog, for
        // example position 3 in the case above; if there is no log, it stays unassigned.
        if (filamentBooking.Printer.PrinterId == 0 && filamentBooking.FilamentScale.FilamentScaleId == 0)
        {
            var lastLog = await context.SpoolLogs.Where(x => x.FilamentSpoolId == filamentBooking.FilamentSpool.FilamentSpoolId).FirstOrDefaultAsync();
            if (lastLog != null)
            {
                var fspo = await context.FilamentStorePositions.Where(x => x.FilamentStorePositionId == lastLog.FilamentStorePositionId).FirstOrDefaultAsync();
                fspo.FilamentSpools.Add(spool);
            }
        }

        // The log rows found for the spool are deleted, and this last save also writes any store
        // position added above.
        var spoollogs = await context.SpoolLogs.Where(x => x.FilamentSpoolId == spool.FilamentSpoolId).ToListAsync();
        foreach (var spoollog in spoollogs)
        {
            context.Remove(spoollog);
        }
        await context.SaveChangesAsync();
    }
}
