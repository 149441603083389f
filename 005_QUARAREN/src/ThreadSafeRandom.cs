/*
 * Gives each thread its own Random, lazily seeded from one shared generator. All instances share
 * this per-thread state.
 */
using System;

namespace QUARAREN
{
	public class ThreadSafeRandom
	{
		private static readonly Random _global=new Random();

		[ThreadStatic]
		private static Random _local;

		/// <summary>
		/// Only seeding locks the shared generator; later draws use the per-thread instance without
		/// locking.
		/// </summary>
		private static Random localRandom()
		{
			Random inst=_local;
			if(inst==null)
			{
				int seed;
				lock(_global) seed=_global.Next();
				_local=inst=new Random(seed);
			}
			return inst;
		}

		public int Next()
		{
			return localRandom().Next();
		}

		public double NextDouble()
		{
			return localRandom().NextDouble();
		}

		public int Next(int maxValue)
		{
			return localRandom().Next(maxValue);
		}
		public int Next(int minValue, int maxValue)
		{
			return localRandom().Next(minValue, maxValue);
		}
		public void NextBytes(byte[] buffer)
		{
			localRandom().NextBytes(buffer);
		}
	}
}
