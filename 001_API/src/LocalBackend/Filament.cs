/*
 * Deducts used filament from a spool's stored weight and publishes the updated spool over MQTT.
 * Each call opens its own DataContext and loads the spool with its type. Unknown spools and spools
 * whose LengthTotal is null or zero are left untouched.
 */
using Entity;
using LocalBackend.Connection;
using Microsoft.EntityFrameworkCore;
using Model;

namespace LocalBackend;

public class Filament
{
    private readonly MQTT _mqtt;

    public Filament(MQTT mqtt)
    {
        _mqtt = mqtt;
    }

    public async void BookFilament(int filamentSpoolId, double value)
    {
        using DataContext context = new DataContext();
        FilamentSpool spool = await context.FilamentSpools.Include(x => x.FilamentType).Where(x => x.FilamentSpoolId == filamentSpoolId).FirstOrDefaultAsync();
        if (spool == null)
        {
            return;
        }
        if (spool.LengthTotal == null || spool.LengthTotal == 0)
        {
            return;
        }
        // For example, with a Weight of 750 and a value of 12.5, the new Weight is 737.5.
        if (spool != null) spool.Weight = spool.Weight - value;
        await context.SaveChangesAsync();
        // This runs after SaveChangesAsync, so the cleared list is not written back; it only
        // removes the spool→type→spools back-reference from the object sent.
        spool.FilamentType?.FilamentSpools.Clear();
        _mqtt.SendFilamentUpdate(spool);
    }   

}
