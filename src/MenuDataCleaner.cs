using UnityEngine;

public class MenuDataCleaner : MonoBehaviour
{
	void OnEnable()
	{
		EasyTouch.On_TouchUp += On_TouchUp;
	}
	
	void OnDisable()
	{
		EasyTouch.On_TouchUp -= On_TouchUp;
	}
	
	void OnDestroy()
	{
		EasyTouch.On_TouchUp -= On_TouchUp;
	}
	
	private void On_TouchUp(Gesture gesture)
	{
		if (CurrentUnityScene.Instance.SceneName == "AboutScene")
		{
			// Any touch released below world y -6.82, scaled to the device quality, in the about scene
			// wipes all progress.
			if (gesture.GetTouchToWordlPoint(0f, true).y < QualitySetter.ApplyQuality(-6.82f))
			{
				MenuData.Instance.ResetData();
			}
		}
	}
}
