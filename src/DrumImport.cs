/*
 * Parses DRUMKIT text, as written by DrumExport.ToText, back into a DrumObject by fixed line
 * position: six header lines, then one Instrument=pattern line per track. Each value comes from a
 * regex capture. A missing header yields an empty string, so the later int and date parses throw
 * instead of falling back to a default.
 */
using System;
using System.Text.RegularExpressions;

namespace MasterDrummer
{
    public static class DrumImport
    {
        public static DrumObject ImportText(string text)
        {
            // Splitting on \n alone leaves a \r at each line end; the capture groups exclude \r
            // and \n, so text with Windows line breaks still parses.
            string[] lines = text.Split('\n');

            string version = Regex.Match(lines[0], @"DRUMKIT ([^\n\r]+)").Groups[1].Value;
            string name = Regex.Match(lines[1], @"Name=([^\n\r]+)").Groups[1].Value;
            DateTime dateTime = DateTime.Parse(Regex.Match(lines[2], @"DateTime=([^\n\r]+)").Groups[1].Value);
            int binCount = int.Parse(Regex.Match(lines[3], @"BinCount=([^\n\r]+)").Groups[1].Value);
            int trackCount = int.Parse(Regex.Match(lines[4], @"TrackCount=([^\n\r]+)").Groups[1].Value);
            int beatsPerMinute = int.Parse(Regex.Match(lines[5], @"BeatsPerMinute=([^\n\r]+)").Groups[1].Value);

            InstrumentType[] instruments = new InstrumentType[trackCount];
            string[] patterns = new string[trackCount];
            for (int i = 0; i < trackCount; i++)
            {
                Match match = Regex.Match(lines[6 + i], @"([^=]+)=([^\n\r]+)");
                instruments[i] = (InstrumentType)Enum.Parse(typeof(InstrumentType), match.Groups[1].Value, true);
                patterns[i] = match.Groups[2].Value;
            }

            DrumObject drum = new DrumObject() 
            { 
                Version = version,
                Name = name,
                DateTime = dateTime,
                BinCount = binCount,
                TrackCount = trackCount,
                BeatsPerMinute = beatsPerMinute,
                Instruments = instruments,
                Patterns = patterns,
            };

            return drum;
        }

        public static DrumObject ImportFile(string filename)
        {
            string text = FileTools.LoadText(filename + ".drum");
            return ImportText(text);
        }
    }
}
