// Stand-in for the vehicle physics library's engine sound (CarSound): it plays nothing, but
// derives the gear and engine speed from the car's motion and gear input, as the sound would.
using UnityEngine;

public class CarSound : MonoBehaviour
{
	public int currentGear;
	public float engineRPM;
	public float engineMaxRPM = 7000;
	public float engineIdleRPM = 800;
	/// <summary>The span of speed, in m/s, that each forward gear covers.</summary>
	public float gearSpeedSpan = 8;
	public int gearCount = 5;

	CarControl car;

	void Awake()
	{
		car = GetComponent<CarControl>();
	}

	void Update()
	{
		float speed = Mathf.Abs(Vector3.Dot(car.rigidbody.velocity, car.transform.forward));
		float inGear;
		if (car.gearInput < 0)
		{
			currentGear = -1;
			inGear = speed / gearSpeedSpan;
		}
		else if (car.gearInput == 0 && speed < 0.5f)
		{
			currentGear = 0;
			inGear = 0;
		}
		else
		{
			currentGear = System.Math.Min(gearCount, 1 + (int)(speed / gearSpeedSpan));
			inGear = (speed - (currentGear - 1) * gearSpeedSpan) / gearSpeedSpan;
		}
		engineRPM = engineIdleRPM + (engineMaxRPM - engineIdleRPM) * Mathf.Clamp01(inGear);
	}
}
