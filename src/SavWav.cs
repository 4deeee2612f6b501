/*
 * Writes a standard 44-byte WAV header, then each sample clamped to -1..1 and scaled to a 16-bit
 * integer, so 1.0 becomes 32767.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Writes an AudioClip as a 16-bit PCM WAV file.
/// </summary>
public class SavWav
{
    public bool Save(string filepath, AudioClip clip)
    {
        float[] samples = new float[clip.samples * clip.channels];
        clip.GetData(samples, 0);
        using (BinaryWriter w = new BinaryWriter(File.Create(filepath)))
        {
            w.Write("RIFF".ToCharArray());
            // The 36 header bytes after this field plus the data: 22050 mono samples give 44100
            // data bytes and 44136 here.
            w.Write(36 + samples.Length * 2);
            w.Write("WAVEfmt ".ToCharArray());
            w.Write(16);
            w.Write((short)1);
            w.Write((short)clip.channels);
            w.Write(clip.frequency);
            w.Write(clip.frequency * clip.channels * 2);
            w.Write((short)(clip.channels * 2));
            w.Write((short)16);
            w.Write("data".ToCharArray());
            w.Write(samples.Length * 2);
            foreach (float s in samples)
            {
                w.Write((short)(Math.Clamp(s, -1f, 1f) * short.MaxValue));
            }
        }
        return true;
    }
}
