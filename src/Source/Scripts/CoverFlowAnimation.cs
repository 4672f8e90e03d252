/*
 * Base for cover-flow animators: call Initiate with offsets, per-cover duration and covers, then
 * Goto seeks a time and the Elapsed methods report that position.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class CoverFlowAnimation : MonoBehaviour
{
	public struct Config
	{
		public float OffsetPosX;
		public float OffsetTransitionPosX;
		public float OffsetPosZ;
		public float CoverRotateY;
	}

	public abstract void Initiate(Config config, float duration, List<CoverObject> coverList);
	public abstract void Goto(float value);
	public abstract float Elapsed();
	public abstract float ElapsedPercentage();
}
