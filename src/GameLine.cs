/*
 * Draws one two-point line for the graph with a LineRenderer on its own GameObject and drives the
 * line's widths with HOTween. The tweens animate the public _startWidth and _endWidth fields on
 * this object, then push them to the renderer. Callers move the ends with SetVertexPosition, play
 * a pulse with completeAnimation, or fix the alpha and width with ForceSetWidth. Destroy kills the
 * tweens and then the GameObject.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class GameLine
{

    private GameObject Line;
    private Color startColor = Color.white;
    private Color endColor = Color.white;
    
    public float _startWidth;
    public float _endWidth;

    public GameLine(Vector2 postion, Transform parent, bool isWidthAnimation, Material m)
    {
		Line = new GameObject("CustomLine");
		Line.layer = LayerMask.NameToLayer("Graph");
        Line.transform.parent = parent;
        LineRenderer lRend = Line.AddComponent<LineRenderer>();
		lRend.sortingLayerName = "GameLine";
		lRend.material = m;
		// The end colour is half transparent, so the line fades toward its second point.
		endColor.a = 0.5f;

        bool changeWidth = (UnityEngine.Random.value % 2.0f == 0) ? true : false;

        float width1 = QualitySetter.ApplyQuality(0.5f);
        float width2 = QualitySetter.ApplyQuality(0.5f);

        _startWidth = (isWidthAnimation) ? ((changeWidth)? width1 : width2) : QualitySetter.ApplyQuality(0.5f);
        _endWidth = (isWidthAnimation) ? ((changeWidth) ? width2 : width1) : QualitySetter.ApplyQuality(0.5f);

        lRend.SetWidth(_startWidth, _endWidth);
        lRend.SetVertexCount(2);
        // Both points start at the same spot, so the line has zero length until SetVertexPosition
        // moves an end.
        lRend.SetPosition(0, postion);
        lRend.SetPosition(1, postion);
        lRend.SetColors(startColor, endColor);
	



        if(isWidthAnimation)
            runWidthAnimation();
    }



    /// <summary>
    /// Two endless linear yoyo tweens swap the start and end widths. Only the first calls
    /// UpdateWidth, which applies both fields each frame; that works because both tweens have the
    /// same one-second timing.
    /// </summary>
    private void runWidthAnimation()
    {
        Holoville.HOTween.HOTween.To(this, 1f,
                                     new TweenParms()
                                     .Prop("_startWidth", _endWidth)
                                     .Loops(-1, LoopType.YoyoInverse)
                                     .Ease(EaseType.Linear)
                                     .OnUpdate(new TweenDelegate.TweenCallback(UpdateWidth)));
       

        Holoville.HOTween.HOTween.To(this, 1f,
                                     new TweenParms()
                                     .Prop("_endWidth", _startWidth)
                                     .Loops(-1, LoopType.YoyoInverse)
                                     .Ease(EaseType.Linear));

               
    }

    /// <summary>
    /// Kills every tween that targets this object, including the pulse from completeAnimation, so
    /// the widths stay at whatever value they had reached.
    /// </summary>
    private void stopWidthAnimation()
    {
        List<Tweener> tweenerList = Holoville.HOTween.HOTween.GetTweenersByTarget(this, false);
        tweenerList.ForEach(delegate(Tweener t) {
        t.Kill();
        });
    }

    private  void UpdateWidth()
    {
        // Guards against a late tween update after Destroy has cleared Line or the renderer is
        // gone.
        if (Line != null)
            if(Line.GetComponent<LineRenderer>())
                Line.GetComponent<LineRenderer>().SetWidth(_startWidth,_endWidth);
    }
		






    /// <summary>
    /// Only indices 0 and 1 exist, since the vertex count is 2.
    /// </summary>
    public void SetVertexPosition(int index, Vector2 p)
    {
        Line.GetComponent<LineRenderer>().SetPosition(index, p);
    }

    public void SetEnabled(bool enabled)
    {
        Line.GetComponent<LineRenderer>().enabled = enabled;
    }

    /// <summary>
    /// Tweens are killed first so no update callback runs against the destroyed GameObject.
    /// </summary>
    public void Destroy()
    {
        List<Tweener> tList = Holoville.HOTween.HOTween.GetTweenersByTarget(this, false);
        tList.ForEach(delegate(Tweener t) {
            t.Kill();
        });
        UnityEngine.GameObject.Destroy(Line);
        Line = null;

    }


    public void completeAnimation(float duration, float delayDuration)
    {
        stopWidthAnimation();
		
		
        // After the delay, both widths grow to 30 scaled pixels in units. Two yoyo loops mean one
        // trip out and one back.
        Holoville.HOTween.HOTween.To(this, duration,
                                     new TweenParms()
			                         .Prop("_startWidth", MathHelpers.PixelsToUnits(30f * MathHelpers.ContentScaleFactor()))
                                     .Delay(delayDuration)
                                     .Loops(2, LoopType.YoyoInverse)
                                     .Ease(EaseType.Linear)
                                     .OnUpdate(new TweenDelegate.TweenCallback(UpdateWidth)));
        
        Holoville.HOTween.HOTween.To(this, duration,
                                     new TweenParms()
                                     .Delay(delayDuration)
                                     .Prop("_endWidth", MathHelpers.PixelsToUnits(30f * MathHelpers.ContentScaleFactor()))
                                     .Loops(2, LoopType.YoyoInverse)
                                     .Ease(EaseType.Linear));
	
    }

    /// <summary>
    /// Index 0 sets the start colour's alpha, and any other index sets the end colour's. Color is a
    /// struct, so it is copied, changed and assigned back. The current widths are reapplied after
    /// the tweens are stopped.
    /// </summary>
    public void ForceSetWidth(float alpha,int indexOfPosition, bool isSplash)
    {
        stopWidthAnimation();
		LineRenderer lRend = Line.GetComponent<LineRenderer>();
		
		if(indexOfPosition == 0)
		{
			Color tempStart = startColor;
			tempStart.a = alpha;
			startColor = tempStart;
		}else{
			Color tempEnd = endColor;
			tempEnd.a = alpha;
			endColor = tempEnd;

		}
		lRend.SetColors(startColor, endColor);
		lRend.SetWidth(_startWidth, _endWidth);
    }
}
