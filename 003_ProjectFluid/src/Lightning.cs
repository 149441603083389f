/*
 * Builds a lightning bolt as a chain of points in segments, each step placed along a direction
 * that is randomly bent and shortened by a constant factor, and optionally steered toward a
 * target. Each bolt is a slot owned by a LightningManager: Acquire must set used before any
 * Generate call, and branches come from the same manager through GetSlot and are remembered by
 * cache index in nested. Draw walks the chain, fading thickness and strength per segment, then
 * draws each branch. RegenerateSubset and Dispose hand branch slots back to the manager.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;

namespace ProjectFluid
{
	public class Lightning
	{
		/// <summary>
		/// Without an explicit count, the generators pick rand.Next(MAX_SEGMENTS - MIN_SEGMENTS) +
		/// MIN_SEGMENTS points. An explicit count must stay at or below MAX_SEGMENTS, the size of
		/// segments.
		/// </summary>
		public const int MIN_SEGMENTS = 7;
		public const int MAX_SEGMENTS = 11;
		/// <summary>
		/// Caps the number of branches per bolt and sizes nested.
		/// </summary>
		public const int MAX_NESTED = 3;
		/// <summary>
		/// Also reused as the per-segment strength falloff in Draw and as thickness_attenuation.
		/// </summary>
		public const float NEST_PROBABILITY = 0.65f;
		public const float DEFAULT_BASE_THICKNESS = 0.016f;
		/// <summary>
		/// Weight of the target direction added to the random vector in Generate, so the first step
		/// leans strongly toward the target while keeping some randomness.
		/// </summary>
		private const float TARGETING_ADHERENCE = 3.5f;

		/// <summary>
		/// Owning manager. Null means the slot is free: Draw then does nothing, and the generators
		/// assert that it is set.
		/// </summary>
		public LightningManager used = null;

		private int segment_count;
		private float length;
		/// <summary>
		/// Only the first segment_count points are valid, and segments[0] is the start.
		/// </summary>
		private Vector3[] segments = new Vector3[MAX_SEGMENTS];
		/// <summary>
		/// Branch bolts as indices into used.cache; only the first nested_used entries are live.
		/// </summary>
		private int[] nested = new int[MAX_NESTED];
		private int nested_used = 0;
		private float base_thickness = DEFAULT_BASE_THICKNESS;

		private float thickness_attenuation = NEST_PROBABILITY;	// could be independent params but same seems optimal

		public Lightning()
		{
		}

		public void SetBaseThickness(float bt = DEFAULT_BASE_THICKNESS)
		{
			base_thickness = bt;
		}

		/// <summary>
		/// Example: _length 10 with 8 segments gives a first step of 10 / 5.44 ≈ 1.84, and with the
		/// 0.75 decay the seven steps sum to about 6.4. Math.Min matters only when the count is 1,
		/// where the divided length would exceed _length. When honour_targetdir is false, target is
		/// ignored, which is how branches call this.
		/// </summary>
		public void Generate(ref Vector3 start, ref Vector3 target, float _length, int _segment_count = 0, bool do_nest = true, bool honour_targetdir = true)
		{
			System.Diagnostics.Debug.Assert(used != null);
			segments[0] = start;

			segment_count = _segment_count > 0 ? _segment_count : GameManager.rand.Next(MAX_SEGMENTS - MIN_SEGMENTS) + MIN_SEGMENTS;
			length = _length;
			length /= (segment_count * 0.68f); //	this length constant will affect how half-complete the prettification process is

			Vector3 vec = GeoUtils.RandomVec3();
			if (honour_targetdir)
			{
				Vector3 t = target - start;
				t.Normalize();
				// Flipping the random vector into the target's hemisphere keeps the bias from
				// being partly cancelled by a vector pointing away.
				if (Vector3.Dot(t, vec) < 0)
					vec *= -1;

				vec += t * TARGETING_ADHERENCE;
			}
			vec.Normalize();
			GenerateSegments(Math.Min(length, _length), 1, ref vec, do_nest);
		}

		/// <summary>
		/// Divides the distance by count * 0.3 for the first step, so 6 units over 10 segments
		/// gives 2. The first direction is biased 20 times toward the target, and
		/// GenerateSegmentsWithTarget then re-aims every step.
		/// </summary>
		public void GenerateToTarget(ref Vector3 start, ref Vector3 target, int _segment_count = 0, bool do_nest = true)
		{
			System.Diagnostics.Debug.Assert(used != null);
			segments[0] = start;

			segment_count = _segment_count > 0 ? _segment_count : GameManager.rand.Next(MAX_SEGMENTS - MIN_SEGMENTS) + MIN_SEGMENTS;
			Vector3 vec = GeoUtils.RandomVec3();
			Vector3 t = target - start;
			length = t.Length();
			length /= (segment_count * 0.3f); //	this length constant will affect how half-complete the prettification process is
			
			t.Normalize();
			if (Vector3.Dot(t, vec) < 0)
				vec *= -1;

			vec += t * 20f;
			vec.Normalize();

			GenerateSegmentsWithTarget(length, 1, ref vec, ref target, do_nest);
		}

		/// <summary>
		/// Only the first step points exactly at the target. Later steps still get random jitter in
		/// GenerateSegmentsWithTarget, and the count is still random unless given.
		/// </summary>
		public void GenerateToTargetNoRandom(ref Vector3 start, ref Vector3 target, int _segment_count = 0, bool do_nest = true)
		{
			System.Diagnostics.Debug.Assert(used != null);
			segments[0] = start;

			segment_count = _segment_count > 0 ? _segment_count : GameManager.rand.Next(MAX_SEGMENTS - MIN_SEGMENTS) + MIN_SEGMENTS;
			Vector3 t = target - start;
			length = t.Length();
			length /= (segment_count * 0.3f); //	this length constant will affect how half-complete the prettification process is

			t.Normalize();
			GenerateSegmentsWithTarget(length, 1, ref t, ref target, do_nest);
		}

		/// <summary>
		/// Keeps the points before segment_start and rebuilds the rest with GenerateSegments,
		/// starting from the direction of the last kept segment. The rebuild has no target steering
		/// and no branches, so the bolt ends up with no branches at all.
		/// </summary>
		public void RegenerateSubset(int segment_start)
		{
			System.Diagnostics.Debug.Assert(used != null);
			System.Diagnostics.Debug.Assert(segment_start < segment_count && segment_start > 0);

			// Step length recomputed from length with the same
			// geometric 0.75 decay Generate used.
			float l = (float)(length * Math.Pow(0.75, segment_start - 1));
			Vector3 v = segments[segment_start] - segments[segment_start - 1];
			v.Normalize();

			// Free the nested lightnings
			for (int i = 0; i < nested_used; ++i)
			{
				// Frees only slots whose cache entry still names this manager as owner.
				if (used.cache[nested[i]].used == used) {
					used.FreeSlot(nested[i]);
					nested[i] = -1;		
				}
			}
			nested_used = 0;

			// regenerate lightning, taking advantage of segment structure
			GenerateSegments(l, segment_start, ref v, false);
		}

		/// <summary>
		/// dir is passed by ref and is bent in place at every step. Each new direction is the old
		/// one plus a random vector flipped to point forward, so the bolt never doubles back. At
		/// each step a branch is made with probability NEST_PROBABILITY until MAX_NESTED exist.
		/// </summary>
		private void GenerateSegments(float l, int segment_start, ref Vector3 dir, bool do_nest)
		{
			Vector3 v;
			for (int i = segment_start; i < segment_count; ++i)
			{
				segments[i] = segments[i - 1] + dir * l;

				l *= 0.75f; //	this constant will affect how half-complete the prettification process is
				v = GeoUtils.RandomVec3();
				if (Vector3.Dot(v, dir) < 0)
					v *= -1;

				dir = dir + v;
				dir.Normalize();

				// Generate nested lightnings!
				if (do_nest && nested_used < MAX_NESTED) {
					if (GameManager.rand.NextDouble() < NEST_PROBABILITY)
					{
						// If GetSlot returns null, nested_used is not advanced, so the index it
						// wrote is overwritten by the next attempt.
						Lightning l2 = used.GetSlot(out nested[nested_used]);
						if (l2 != null)
						{
							System.Diagnostics.Debug.Assert(l2 != this);

							nested_used++;

							Vector3 start = segments[1] - segments[0];
							start.Normalize();
							// Branch base thickness shrinks with the branch point's index: at i =
							// 2 it is base_thickness * 0.4225.
							l2.SetBaseThickness((float)(base_thickness * Math.Pow(thickness_attenuation, i)));
							// The branch starts at this point and gets the already decayed l
							// scaled by the remaining count, plus count - i points. For example,
							// an 8-point bolt branching at i = 5 gives the branch 3 points. Its
							// target argument is ignored because honour_targetdir is false.
							l2.Generate(ref segments[i], ref start, l * (segment_count - i) * 1.1f, segment_count - i, false, false);

						}

					}
				}
			}
		}


		/// <summary>
		/// Each step is re-aimed at the target, weighting the target direction 20 times against a
		/// random vector, and the step length decays by 0.8.
		/// </summary>
		private void GenerateSegmentsWithTarget(float l, int segment_start, ref Vector3 dir, ref Vector3 target, bool do_nest)
		{
			Vector3 v;
			for (int i = segment_start; i < segment_count; ++i)
			{
				segments[i] = segments[i - 1] + dir * l;

				v = GeoUtils.RandomVec3();
				Vector3 tv = target - segments[i];
				if (tv.Length() < 1E-3)
				{
					return;	//	DESTINATION TEST, we are at the target! we can abort this lightning
				}

				l *= 0.8f; //	this constant will affect how half-complete the prettification process is
				tv.Normalize();
				if (Vector3.Dot(tv, v) < 0)
					v *= -1;

				v = v + tv * 20f;
				v.Normalize();
				dir = v;

				// Generate nested lightnings!
				if (do_nest && nested_used < MAX_NESTED)
				{
					if (GameManager.rand.NextDouble() < NEST_PROBABILITY)
					{
						Lightning l2 = used.GetSlot(out nested[nested_used]);
						if (l2 != null)
						{
							System.Diagnostics.Debug.Assert(l2 != this);

							nested_used++;

							Vector3 start = segments[1] - segments[0];
							start.Normalize();
							l2.SetBaseThickness((float)(base_thickness * Math.Pow(thickness_attenuation, i)));
							// Unlike GenerateSegments, branches here get one more point: count - i
							// + 1.
							l2.Generate(ref segments[i], ref start, l * (segment_count - i) * 1.1f, segment_count - i + 1, false, false);
						
						}

					}
				}
			}
		}

		public void Permute()
		{
			QUARAREN.ThreadSafeRandom rand = GameManager.rand;
			// The start index is at least 1, as RegenerateSubset asserts.
			RegenerateSubset(rand.Next(segment_count - 1) + 1);
		}

		/// <summary>
		/// A tthickness above zero overrides base_thickness for this bolt only; branches use their
		/// own thickness. Thickness and strength are both multiplied by 0.65 per segment, so after
		/// 7 segments strength is about 0.049, and branches start from that faded strength.
		/// </summary>
		public void Draw(float strength = 1.0f, bool assumeStateSet = false, float tthickness = -1)
		{
			if (used == null)
				return;

			CurrentDrawManager cur = GameManager.CurrentDrawManager;

			float thickness = tthickness > 0.0f ? tthickness : base_thickness;
			float next;

			if (assumeStateSet)
			{
				for (int i = 0; i < segment_count - 1; ++i)
				{
					next = thickness * thickness_attenuation;
					cur.SetStrength(strength);
					cur.DrawSingleAssumeStateSet(segments[i], segments[i + 1], thickness, next);
					thickness = next;
					strength *= NEST_PROBABILITY;
				}
			}
			else
			{
				for (int i = 0; i < segment_count - 1; ++i)
				{
					next = thickness * thickness_attenuation;
					cur.DrawSingle(segments[i], segments[i + 1], strength, next);
					thickness = next;
					strength *= NEST_PROBABILITY;
				}
			}

			for (int i = 0; i < nested_used; ++i)
			{
				Lightning ln = used.cache[nested[i]];
				ln.Draw(strength, assumeStateSet);
			}
		}

		public void Dispose(LightningManager owner)
		{
			// Clearing used first marks this slot free before its branches are released through
			// owner.
			used = null;

			// Free nested lightning that is there
			for (int i = 0; i < nested_used; ++i)
			{
				if (owner.cache[nested[i]].used == owner)
				{
					owner.FreeSlot(nested[i]);
					nested[i] = -1;
				}
			}
			nested_used = 0;
		}

		public void Acquire(LightningManager owner)
		{
			System.Diagnostics.Debug.Assert(used == null);
			System.Diagnostics.Debug.Assert(owner != null);
			used = owner;
		}
	}
}
