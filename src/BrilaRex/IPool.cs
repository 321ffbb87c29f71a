/*
 * Shared pool contract with several clearing modes, resizing by initial and maximum size either
 * plainly or immediately, and counts of active and inactive objects.
 */
namespace BrilaRex
{
    public interface IPool 
    {
        void ClearAll ();

        void ClearKeepActive ();

        void ClearKeepInit (bool keepActive = false);

        void ClearKeepOvertime (int second, bool keepInit = true);

        void Resize (int initSize, int maxSize);

        void ResizeImmediate (int initSize, int maxSize);

        int ActivatedCount { get; }

        int NotActiveCount { get; }
    }
}
