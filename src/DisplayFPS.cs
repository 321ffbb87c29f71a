/*
 * Shows frames per second, counted over windows of at least updateInterval real seconds; e.g. 30
 * frames in 0.5 seconds gives 60.
 */
using UnityEngine;

public class DisplayFPS : MonoBehaviour {

	public float updateInterval = 0.5f;
	
	private double lastInterval;
	private int frames = 0;
	private float fps;
	void Start()
	{
		lastInterval = Time.realtimeSinceStartup;
		frames = 0;
	}
	
	void OnGUI()
	{
		GUILayout.Label(" "  + fps.ToString("f2"));
	}
	
	void Update()
	{
		++frames;
		float timeNow = Time.realtimeSinceStartup;
		if (timeNow > lastInterval + updateInterval)
		{
			fps = (float)(frames / (timeNow - lastInterval));
			frames = 0;
			lastInterval = timeNow;
		}
	}
}
