/*
 * Drum instruments that a track can play.
 */
namespace MasterDrummer
{
	public enum InstrumentType
	{
		BassDrum,
		LowFloorTom,
		HighFloorTom,
		Snare,
		ClosedHiHat,
		CrashCymbal,
	}
}
