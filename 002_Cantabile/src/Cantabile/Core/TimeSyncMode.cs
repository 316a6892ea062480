/*
 * Names two time sync modes, real time and musical time.
 */
namespace Cantabile.Core;

public enum TimeSyncMode
{
    Realtime,
    Musical,
}
