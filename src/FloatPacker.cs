/*
 * Packs a time into 16 bits after clamping it to 0–255 seconds: the high byte holds whole seconds
 * and the low byte the fraction in 1/255 steps. For example, 3.5 packs to 0x0380 and unpacks to
 * about 3.502.
 */
using UnityEngine;

public static class FloatPacker
{
	public static ushort PackTime(float time)
	{
		time = Mathf.Clamp(time, 0, 255);
		float whole = Mathf.Floor (time);
		float frac = time - whole;
		byte bWhole = (byte) whole;
		byte bFrac = (byte) Mathf.Round(frac * 255);
		return (ushort) (bWhole << 8 | bFrac);
	}
	
	public static float UnpackTime(ushort time)
	{
		byte bWhole = (byte) ((time & 0xFF00) >> 8);
		byte bFrac = (byte) (time & 0x00FF);
		float whole = (float) bWhole;
		whole += ((float) bFrac / 255.0f);
		return whole;
	}
}
