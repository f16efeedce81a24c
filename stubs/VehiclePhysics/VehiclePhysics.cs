// Stand-in for the vehicle physics package: holds what the game sets and reads.
using System;
using UnityEngine;

public class CarDynamics : MonoBehaviour {
	public Skidmarks skidmarks;

	public void SetBrakes() { }
	public void SetWheelsParams() { }
	public void SetCenterOfMass() { }
}

public class Axles : MonoBehaviour {
	public Axle frontAxle = new Axle();
	public Axle rearAxle = new Axle();
}

[Serializable]
public class Axle {
	public Wheel leftWheel, rightWheel;
	public float brakeFrictionTorque, handbrakeFrictionTorque, maxSteeringAngle;
}

public class Wheel : MonoBehaviour {
	public bool tirePuncture, disablePhysics, onGroundDown;
}

public class Drivetrain : MonoBehaviour {
	public float maxPower, maxTorque, shiftTime, rpm;
	public int gear;
}

public class Skidmarks : MonoBehaviour {
	public static Skidmarks instance;

	void Awake() { instance = this; }
}

public class CarController : MonoBehaviour {
	public float throttleInput, brakeInput, steerInput, handbrakeInput;
	public bool TCS, ESP, reverse;
	public float throttleTime, brakesTime;
	public bool gameStarted, turbo;
	public GUITexture throttleButton, brakeButton, handbrakeButton;
}

public class MobileCarController : CarController { }
