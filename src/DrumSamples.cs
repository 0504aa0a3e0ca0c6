/*
 * Writes four bundled pattern resources (sample1 to sample4) into isolated storage as .drum files.
 * It then imports each one and saves its rendered sound as a matching .wav. Any exception ends the
 * loop and shows a localized error message.
 */
using System.Windows;

namespace MasterDrummer
{
    public static class DrumSamples
    {
        public static void CreateSamples()
        {
            try
            {
                for (int i = 1; i <= 4; i++)
                {
                    string filename = string.Format("sample{0}", i);
                    string dataFilename = string.Format("{0}.drum", filename);
                    string soundFilename = string.Format("{0}.wav", filename);

                    FileTools.SaveText(dataFilename, TextTools.LoadResource("MasterDrummer", string.Format("Samples/{0}.txt", filename)));

                    // Passes the base name, without the .drum extension.
                    DrumObject obj = DrumImport.ImportFile(filename);
                    var soundData = obj.GetDrumSound(obj.GetDrumBlock()).ByteArray;
                    FileTools.Save(soundFilename, soundData);
                }
            }
            catch
            {
                MessageBox.Show(StringTools.Load("InitialSamplesError"));
            }
        }
    }
}
