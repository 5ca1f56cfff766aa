/*
 * Timer alert sounds backed by int, numbered 0 to 5 in listed order.
 */
namespace Tornelio.Shared
{
    public enum TimerSound : int
    {
        Ding,
        Triangle,
        Syncopated,
        Drumroll,
        Symbols,
        Ring
    }
}
