/*
 * Declares IScheduler, an interface with no members, under LocalBackend.Scheduler.
 */
namespace LocalBackend.Scheduler;

public interface IScheduler
{
}
