/*
 * State shared across pages: the current sample's file name and per-row mute flags.
 */
namespace MasterDrummer
{
    public static class Global
    {
        public static string CurrentFilename
        {
            get;
            set;
        }

        public static bool[] MuteRows
        {
            get;
            set;
        }
    }
}
