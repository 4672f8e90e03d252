/*
 * Builds one paused DOTween sequence for the whole cover flow, which Goto scrubs by time. It has
 * one segment per adjacent pair, and each segment lasts duration. In it every cover shifts left by
 * OffsetPosX. The current cover turns to -CoverRotateY and fades its texts out, and the next one
 * turns to face front and fades them in.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class CoverFlowAnimationDOTween : CoverFlowAnimation
{
	Sequence seq;

	public override void Initiate(Config config, float duration, List<CoverObject> coverList)
	{
		seq = DOTween.Sequence();

		for (int j = 0; j <coverList.Count-1; j++)
		{
			// The empty callback marks the end of the previous segment, so the Joins below start
			// there instead of overlapping earlier tweens.
			seq.AppendCallback(() => { });
			for (int i = 0; i < coverList.Count; i++)
			{
				CoverObject co = coverList[i];
				Transform tr = co.transform;

				if (i > j)
				{
					// Covers after the current one first nudge right by OffsetTransitionPosX, then
					// travel the rest. All moves are relative, so the layout at Initiate time is
					// the starting point.
					seq.Join(DOTween.Sequence().Append(tr.DOLocalMoveX(config.OffsetTransitionPosX, duration / 2f).SetRelative().SetEase(Ease.Linear))
									.Append(tr.DOLocalMoveX(-config.OffsetPosX - config.OffsetTransitionPosX, duration / 2f).SetRelative().SetEase(Ease.Linear)));
				}
				else
				{
					seq.Join(tr.DOLocalMoveX(-config.OffsetPosX, duration / 2f).SetRelative().SetEase(Ease.Linear));
				}

				if (i <= j)
				{
					seq.Join(tr.DOLocalMoveZ(config.OffsetPosZ, duration).SetRelative().SetEase(Ease.Linear));
				}
				else
				{
					seq.Join(tr.DOLocalMoveZ(-config.OffsetPosZ, duration).SetRelative().SetEase(Ease.Linear));
				}

				if (j == i)
				{
					seq.Join(tr.DORotate(new Vector3(0f, -config.CoverRotateY, 0f), duration).SetEase(Ease.Linear));
					seq.Join(co.CoverNameText.DOFade(0f, duration));
					seq.Join(co.InformationText.DOFade(0f,duration));
				}
				else if (j + 1 == i)
				{
					seq.Join(tr.DORotate(new Vector3(0f, 0f, 0f), duration).SetEase(Ease.Linear));
					seq.Join(co.CoverNameText.DOFade(1f, duration));
					seq.Join(co.InformationText.DOFade(1f,duration));
				}
			}
		}

		seq.Pause();
	}

	public override void Goto(float value)
	{
		seq.Goto(value);
	}

	public override float Elapsed()
	{
		return seq.Elapsed();
	}

	public override float ElapsedPercentage() {
		return seq.ElapsedPercentage();
	}
}
