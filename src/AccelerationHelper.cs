using UnityEngine;

/// <summary>
/// Holds the device acceleration read at the last OnUpdate, so one step sees one reading.
/// </summary>
public static class AccelerationHelper
{
	private static Vector3 s_Acceleration = Vector3.zero;

	public static Vector3 Acceleration
	{
		get { return s_Acceleration; }
	}

	public static void OnUpdate()
	{
		s_Acceleration = Input.acceleration;
	}
}
