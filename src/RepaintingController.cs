/*
 * Each call looks up every RepaintedChild in the scene again and forwards the matching method;
 * Repaint first reports the event to analytics.
 */
using UnityEngine;

using Holoville.HOTween;

public class RepaintingController : MonoBehaviour
{
	public RepaintingController()
	{
	}
	
	public float Repaint()
	{
        Singleton<CharmedAnalytics>.Instance.RepaintWorld();
		var result = 0f;
		var objects = FindObjectsOfType(typeof(RepaintedChild));
		for (int i = 0; i < objects.Length; i++)
		{
			// Overwritten on each pass, so the result is the last object's duration, or 0 when
			// none exist.
			result = ((RepaintedChild)objects[i]).Repaint();
		}
		
		return result;
	}
	
	public void ForceRepaint()
	{
		var objects = FindObjectsOfType(typeof(RepaintedChild));
		for (int i = 0; i < objects.Length; i++)
		{
			((RepaintedChild)objects[i]).ForceRepaint();
		}
	}
	
	public void RepaintNormal()
	{
		var objects = FindObjectsOfType(typeof(RepaintedChild));
		for (int i = 0; i < objects.Length; i++)
		{
			((RepaintedChild)objects[i]).RepaintNormal();
		}
	}
	
	public void RepaintLight()
	{
		var objects = FindObjectsOfType(typeof(RepaintedChild));
		for (int i = 0; i < objects.Length; i++)
		{
			((RepaintedChild)objects[i]).RepaintLight();
		}
	}
}
