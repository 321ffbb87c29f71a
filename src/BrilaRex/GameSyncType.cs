/*
 * Two named ways of synchronizing a game: LockStep and SimpleState.
 */
namespace BrilaRex
{
    public enum GameSyncType
    {
        LockStep,
        SimpleState
    }
}
