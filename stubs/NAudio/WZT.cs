// Stand-in for the NAudio.Wave.WZT helpers: a WaveFileReader over NAudio.Core's and a stream copy.
using System.IO;

namespace NAudio.Wave.WZT
{
    public class WaveFileReader : NAudio.Wave.WaveFileReader
    {
        public WaveFileReader(string waveFile) : base(waveFile) { }
    }

    public static class ExtendUtility
    {
        public static void CopyTo(Stream source, Stream destination)
        {
            byte[] buffer = new byte[16384];
            int read;
            while ((read = source.Read(buffer, 0, buffer.Length)) > 0) destination.Write(buffer, 0, read);
        }
    }
}
