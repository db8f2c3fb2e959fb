/*
 * Linear congruential generator: each Next multiplies the 32-bit state by 1664525, adds
 * 1013904223, keeps the low 32 bits and returns the top 16, giving 0..65535.
 */
using System;

public class RandGen
{
	private uint mSeed;

	public RandGen()
	{
		mSeed = (uint)DateTime.Now.Ticks;
	}

	public RandGen(uint seed)
	{
		mSeed = seed;
	}

	public static uint GenerateSeed() { return (uint)DateTime.Now.Ticks; }

	public uint Next()
	{
		ulong newval = mSeed;
		newval = (1664525 * newval + 1013904223);
		mSeed = (uint)newval;
		return (mSeed >> 16);
	}

	public int Next(int mod)
	{
		return (int)(Math.Abs(Next() % mod));
	}

	public uint Seed
	{
		get { return mSeed; }
	}


}
