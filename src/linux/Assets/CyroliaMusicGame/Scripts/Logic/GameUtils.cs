/// <summary>
/// Static helpers for a binary search over sorted floats and for converting between 16-bit
/// little-endian PCM bytes and floats.
/// </summary>
public class GameUtils
{
    /// <summary>
    /// Returns the first index whose value is at least target, or the last index if target exceeds
    /// all; [1,3,5,7] with 4 gives 2.
    /// </summary>
    public static int LowestInsertionIndex(double target, float[] values)
	{
		int middle;
		var floor = 0;
		var ceiling = values.Length - 1;
		while (floor < ceiling - 1) 
		{
			middle = (floor + ceiling) / 2;
			if (values[middle] < target) {
				floor = middle;
			} else {
				ceiling = middle;
			}
		}
		if(values[floor] >= target)
		{
			return floor;
		}
		return ceiling;
	}

	public static void BufferByteToFloat(byte[] inBuffer, int size, ref float[] outBuffer)
	{
		for (var i = 0; i < size; i += 2){
			var c = (short)((inBuffer[i + 1] << 8) | inBuffer[i]);
			var sample = c / 32768.0f; 
			outBuffer[i/2] = sample;
		}
	}

    public static void BufferFloatToByte(float[] inBuffer, int size, ref byte[] outBuffer)
    {
		var j = 0;
		for (var i = 0; i < size; i++)
		{
			short sample = (short)(inBuffer[i] * 32767);
			outBuffer[j++] = (byte)(sample & 0xff);
			outBuffer[j++] = (byte)(sample >> 8);
		}
	}
}
