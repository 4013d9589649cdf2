// Stand-in for the vehicle physics library's car (CarControl), kept plain: the inputs set by the
// game turn into motion of the car's Rigidbody. Speed along the car's forward axis grows with
// motor input in the selected gear and falls with brake, handbrake and rolling resistance; the
// car turns at speed x steer / turnRadius radians a second, so full steer drives a circle of
// turnRadius metres.
using UnityEngine;

public class CarControl : MonoBehaviour
{
	public float steerInput;
	public float motorInput;
	public float brakeInput;
	public float handbrakeInput;
	public int gearInput;

	/// <summary>Top speed in m/s at a motor input of 1; a larger input (a boost) raises it in proportion.</summary>
	public float maxSpeed = 30;
	public float acceleration = 8;
	public float brakeDeceleration = 20;
	public float rollingDeceleration = 1;
	public float turnRadius = 20;

	void Update()
	{
		float dt = Time.deltaTime;
		if (dt <= 0) return;

		float speed = Vector3.Dot(rigidbody.velocity, transform.forward);
		float limit = maxSpeed * Mathf.Max(1, motorInput);
		speed = Mathf.Clamp(speed + motorInput * gearInput * acceleration * dt, -limit, limit);
		float slowing = ((brakeInput + handbrakeInput) * brakeDeceleration + rollingDeceleration) * dt;
		speed = Mathf.Abs(speed) <= slowing ? 0 : speed - Mathf.Sign(speed) * slowing;

		// The velocity follows the heading halfway through this frame's turn, so that each step is
		// a chord of the circle that the car drives.
		float turn = speed * steerInput / turnRadius * Mathf.Rad2Deg * dt;
		transform.rotation = Quaternion.AngleAxis(turn, Vector3.up) * transform.rotation;
		rigidbody.velocity = (Quaternion.AngleAxis(-turn / 2, Vector3.up) * transform.forward) * speed;
	}
}
