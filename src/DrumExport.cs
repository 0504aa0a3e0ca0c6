/*
 * Writes a DrumObject as line-based DRUMKIT text and saves, deletes or renames its .drum file
 * through FileTools. In Rename the order matters: the old .drum file is erased and the wave path
 * is captured before Name is replaced, so the old path can still be handed to FileTools.Rename.
 */
using System;
using System.Text;

namespace MasterDrummer
{
    public static class DrumExport
    {
        public static string ToText(this DrumObject drum)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(String.Format("DRUMKIT {0}", drum.Version));
            builder.AppendLine(String.Format("Name={0}", drum.Name));
            // Writes year, month and day separated by slashes, with no padding and no time of day;
            // DrumImport reads this back with DateTime.Parse.
            builder.AppendLine(String.Format("DateTime={0}/{1}/{2}", drum.DateTime.Year, drum.DateTime.Month, drum.DateTime.Day));
            builder.AppendLine(String.Format("BinCount={0}", drum.BinCount));
            builder.AppendLine(String.Format("TrackCount={0}", drum.TrackCount));
            builder.AppendLine(String.Format("BeatsPerMinute={0}", drum.BeatsPerMinute));
            // One Instrument=pattern line per track; Instruments and Patterns are indexed in
            // parallel up to TrackCount.
            for (int i = 0; i < drum.TrackCount; i++)
                builder.AppendLine(String.Format("{0}={1}", drum.Instruments[i], drum.Patterns[i]));
            return builder.ToString();
        }

        public static void ToFile(this DrumObject drum, string filename = null)
        {
            if (filename == null)
                filename = drum.Filename;

            // The .drum extension is added here, so both filename and drum.Filename are given
            // without it.
            FileTools.SaveText(filename + ".drum", drum.ToText());
        }

        public static void Delete(this DrumObject drum)
        {
            FileTools.EraseFile(drum.Filename + ".drum");
        }

        public static void Rename(this DrumObject drum, string name)
        {
            drum.Delete();
            string waveFilename = drum.WaveFilename;
            drum.Name = name;
            if (FileTools.FileExists(waveFilename))
                FileTools.Rename(waveFilename, drum.WaveFilename);
            drum.ToFile();
        }
    }   
}
