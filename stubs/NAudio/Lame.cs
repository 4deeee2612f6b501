// Stand-in for NAudio.Lame: an MP3 file writer that encodes 16-bit PCM with Debian's libmp3lame.so.0.
using System;
using System.IO;
using System.Runtime.InteropServices;
using NAudio.Wave;

namespace NAudio.Lame
{
    /// <summary>LAME's own preset numbers: an ABR preset is its bit rate.</summary>
    public enum LAMEPreset { ABR_8 = 8, ABR_16 = 16, ABR_32 = 32, ABR_64 = 64, ABR_128 = 128, ABR_160 = 160, ABR_256 = 256, ABR_320 = 320 }

    public class LameMP3FileWriter : Stream
    {
        const string Lib = "libmp3lame.so.0";
        [DllImport(Lib)] static extern IntPtr lame_init();
        [DllImport(Lib)] static extern int lame_set_in_samplerate(IntPtr gfp, int rate);
        [DllImport(Lib)] static extern int lame_set_num_channels(IntPtr gfp, int channels);
        [DllImport(Lib)] static extern int lame_set_mode(IntPtr gfp, int mode);
        [DllImport(Lib)] static extern int lame_set_preset(IntPtr gfp, int preset);
        [DllImport(Lib)] static extern int lame_set_bWriteVbrTag(IntPtr gfp, int write);
        [DllImport(Lib)] static extern int lame_init_params(IntPtr gfp);
        [DllImport(Lib)] static extern int lame_encode_buffer(IntPtr gfp, short[] left, short[] right, int samples, byte[] mp3, int size);
        [DllImport(Lib)] static extern int lame_encode_buffer_interleaved(IntPtr gfp, short[] pcm, int samples, byte[] mp3, int size);
        [DllImport(Lib)] static extern int lame_encode_flush(IntPtr gfp, byte[] mp3, int size);
        [DllImport(Lib)] static extern int lame_close(IntPtr gfp);

        readonly Stream output;
        readonly IntPtr lame;
        readonly int channels;
        byte[] mp3 = new byte[8192];

        public LameMP3FileWriter(string outFileName, WaveFormat format, LAMEPreset preset)
        {
            // Only 16-bit PCM is accepted here and any other input format throws, while the
            // NAudio.Lame writer also takes 32-bit IEEE float input.
            if (format.Encoding != WaveFormatEncoding.Pcm || format.BitsPerSample != 16)
                throw new ArgumentException("Only 16-bit PCM input is supported");
            channels = format.Channels;
            lame = lame_init();
            lame_set_in_samplerate(lame, format.SampleRate);
            lame_set_num_channels(lame, channels);
            lame_set_mode(lame, channels == 1 ? 3 : 1);
            lame_set_preset(lame, (int)preset);
            // The VBR tag frame can only be filled in by LAME's own file writer; without it the
            // file starts with a blank frame that decoders misread.
            lame_set_bWriteVbrTag(lame, 0);
            if (lame_init_params(lame) < 0) throw new InvalidOperationException("LAME rejected the wave format");
            output = File.Create(outFileName);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            short[] pcm = new short[count / 2];
            Buffer.BlockCopy(buffer, offset, pcm, 0, pcm.Length * 2);
            int frames = pcm.Length / channels;
            if (mp3.Length < frames * 5 / 4 + 7200) mp3 = new byte[frames * 5 / 4 + 7200];
            int n = channels == 1 ? lame_encode_buffer(lame, pcm, pcm, frames, mp3, mp3.Length)
                                  : lame_encode_buffer_interleaved(lame, pcm, frames, mp3, mp3.Length);
            output.Write(mp3, 0, n);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && output.CanWrite)
            {
                output.Write(mp3, 0, lame_encode_flush(lame, mp3, mp3.Length));
                lame_close(lame);
                output.Dispose();
            }
            base.Dispose(disposing);
        }

        public override bool CanRead => false;
        public override bool CanSeek => false;
        public override bool CanWrite => true;
        public override long Length => output.Length;
        public override long Position { get => output.Position; set => throw new NotSupportedException(); }
        public override void Flush() => output.Flush();
        public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
    }
}
