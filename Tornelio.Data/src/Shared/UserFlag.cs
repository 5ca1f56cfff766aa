/*
 * User flag values; USAF is the single bit 0x0001.
 */
namespace Tornelio.Shared
{
    public enum UserFlag
    {
        USAF = 0x0001
    }
}
