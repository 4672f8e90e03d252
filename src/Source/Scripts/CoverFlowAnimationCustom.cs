/*
 * Computes each cover's X, Z, Y rotation and text alpha directly from a time, with no tweens.
 * Initiate must run first. Goto clamps the time to lastIndex × duration and turns it into a 0–1
 * progress. Each cover has its own fixed percent, i / lastIndex, and the cover whose percent
 * equals the progress sits centered.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class CoverFlowAnimationCustom : CoverFlowAnimation
{
	protected Config	config;
	protected float		duration;
	protected List<CoverObject> coverList;
	protected int		lastIndex;
	protected float		step;
	protected float		totalDuration;
	protected float		currentDuration;

	public override void Initiate(Config config, float duration, List<CoverObject> coverList)
	{
		this.config = config;
		this.duration = duration;
		this.coverList = coverList;
		lastIndex = coverList.Count - 1;
		// step is the percent gap between neighbours. With one cover it is 0 and Goto returns at
		// once, so no Calculate method ever divides by it.
		step = lastIndex == 0 ? 0 : 1.0f / lastIndex;
		totalDuration = lastIndex * duration;
	}

	public override void Goto(float time)
	{
		if (lastIndex <= 0) return;
		currentDuration = Mathf.Clamp(time, 0f, totalDuration);
		float currentPercent = currentDuration / totalDuration;

		// Example with 5 covers: step is 0.25. At half progress cover 2 is centered (x 0, alpha
		// 1), and cover 3 gets x OffsetPosX, z OffsetPosZ, rotation CoverRotateY and alpha 0.
		for (int i = 0; i <= lastIndex; i++)
		{
			float coverPercent = (float)i / lastIndex;
			CoverObject co = coverList[i];
			Transform tr = co.transform;

			tr.SetLocalPositionX(CalculateX(coverPercent, currentPercent));
			tr.SetLocalPositionZ(CalculateZ(coverPercent,currentPercent));
			Quaternion newQua = Quaternion.Euler(0f,CalculateRotationY(coverPercent,currentPercent),0f);
			if(tr.localRotation != newQua)	tr.localRotation = newQua;
			float alpha = CalculateAlpha(coverPercent,currentPercent);
			co.CoverNameText.SetAlpha(alpha);
			co.InformationText.SetAlpha(alpha);
		}
	}

	public override float Elapsed()
	{
		return currentDuration;
	}

	public override float ElapsedPercentage()
	{
		return totalDuration == 0 ? 0 : currentDuration / totalDuration;
	}

	//Calc functions
	protected float CalculateX(float coverPercent,float currentPercent)
	{
		float f = coverPercent - currentPercent;
		float pos;
		if ( f >= -step && f <= step)
		{
			float scaleFactor = step / 2f; //make it so the time is half

			pos = Mathf.Clamp(f/scaleFactor, -1,1);
		}
		else
		{
			// Beyond one step the offset grows linearly, so two steps away gives 2 × OffsetPosX;
			// at exactly one step both branches give 1.
			pos = f / step;
		}
		return pos * config.OffsetPosX;
	}

	protected float CalculateZ(float coverPercent,float currentPercent)
	{
		return Mathf.Abs(coverPercent - currentPercent) / step * config.OffsetPosZ;
	}

	protected float CalculateRotationY(float coverPercent,float currentPercent)
	{
		return Mathf.Clamp((coverPercent - currentPercent) / step,-1,1) * config.CoverRotateY;
	}

	protected float CalculateAlpha(float coverPercent,float currentPercent)
	{
		float alphaFactor = Mathf.Clamp01(Mathf.Abs(coverPercent - currentPercent)/step);
		return 1-alphaFactor;
	}

}
