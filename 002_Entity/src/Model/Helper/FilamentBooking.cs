/*
 * Bundles a FilamentSpool, FilamentScale, FilamentStorePosition and Printer into one object.
 */
namespace Model.Helper;

public class FilamentBooking
{
    public FilamentSpool FilamentSpool { get; set; }
    public FilamentScale FilamentScale { get; set; }
    public FilamentStorePosition FilamentStorePosition { get; set; }
    public Printer Printer { get; set; }
}
