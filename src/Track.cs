/*
 * Holds one instrument's step pattern together with its mute flag.
 */
namespace MasterDrummer
{
    public class Track
    {
        public InstrumentType Instrument { get; set; }
        
        public bool[] Pattern { get; set; }

        public bool Mute { get; set; }
    }
        
}
