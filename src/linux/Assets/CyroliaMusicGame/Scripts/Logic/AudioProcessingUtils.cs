using System;
using UnityEngine;

public static class AudioProcessingUtils
{
    public static void CreateStereoArrays(ref float[] left, ref float[] right, int nSamples)
    {
        left = new float[nSamples];
        right = new float[nSamples];
    }

    // The source's last output samples of both channels; left is left with their mono mix.
    public static void FillSamples(AudioSource source, float[] left, float[] right)
    {
        source.GetOutputData(left, 0);
        source.GetOutputData(right, 1);
        for (int i = 0; i < left.Length; i++)
        {
            left[i] = (left[i] + right[i]) * 0.5f;
        }
    }

    // RMS level of the samples in dB relative to the reference (negative infinity for silence).
    public static float CalculateAmplitudeOfSamples(float[] samples, float reference)
    {
        float sum = 0f;
        for (int i = 0; i < samples.Length; i++)
        {
            sum += samples[i] * samples[i];
        }
        return 20f * (float)Math.Log10(Math.Sqrt(sum / samples.Length) / reference);
    }
}
