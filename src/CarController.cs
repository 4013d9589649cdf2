/*
 * Turns player input each frame into steering, throttle, brake, handbrake and gear values for a
 * CarControl. It handles a blocked state that brings the car to a stop, a nitro boost fed from a
 * tank, a cap on reverse speed, and flip detection that asks the respawn controller to respawn.
 * Awake takes body and rim materials and headlights from the current track in AppController. A
 * Watchdog built in Start is fed while the car moves and is paused whenever the car is blocked.
 */
using UnityEngine;

public class CarController : MonoBehaviour {

    [Header("Car settings")]
    public CarControl car;

    [Header("Visuals")]
    public Renderer carBody;
	public Renderer[] wheelRims;
    public GameObject rearLights;
    public GameObject frontLights;
    public GameObject headLights;
    public GameObject exhaustsNitro;

    [Header("Watchgod settings for stuck car")]
    public Watchdog watchdog;
    public float watchogStarveTime = 3f;
    public float watchdogMinSpeed = 3f;

    private bool isBlocked;

    private float steerValue;
    private float forwardValue;
    private float reverseValue;
    private float handbrakeValue;

    private float speedForward;
    private float speedSideways;
    private float speedRotation;
    private float speedAbs;
    private float motorInput;
    private float brakeInput;

    public float respawnHeight = 2.0f;

    private float maxReverseSpeed = 6.33f;   //22.8 km/h
    private float rotationZToRespawn = 80f;
    private float rotationXToRespawn = 80f;

	public float brakingForceOnEnd = 0.99f;
	public float rearLightOffValue = 0.5f;
	public float rearLightOnValue = 1f;

    private static float GEARSPEEDMIN = 0.2f;
    public float maxSpeedKMH = 300f;

    [Header("Nitro settings")]
    public Nitro nitro = new Nitro(); 
    [System.Serializable]
    public class Nitro {
        public float powerFactor = 2;
        public float tankMax = 100;
        public float tankAmount = 100;
        public float usePerSec = 20;
        public bool endlessNitro = false;
        public delegate void OnTankAmountChange(float tankFulfillment);
        public OnTankAmountChange onTankAmountChange;

        public float TankFulfillment {
            get {
                // Fraction of the tank that is full, between 0 and 1 when tankMax is positive.
                return tankAmount / tankMax;
            }
        }

        public void AddNitro(float amount)
        {
            // Clamps to 0..tankMax and reports the new fraction; with tankMax 100, adding 20 to 90
            // gives 100 and reports 1.
            tankAmount = Mathf.Clamp(tankAmount + amount, 0 , tankMax);
            if(onTankAmountChange != null)
                onTankAmountChange(TankFulfillment);
        }

        public void AddNitroPerc(float tankPerc)
        {
            this.AddNitro(tankMax * tankPerc);
        }

        public bool UseNitroDeltaTime(ref float input)
        {
            // Needs at least this frame's use, usePerSec × deltaTime (20 × 0.02 = 0.4), unless
            // endlessNitro is set. On success the input is multiplied by powerFactor through the
            // ref and the tank drains, never below 0, even when endless.
            if(endlessNitro || tankAmount >= Time.deltaTime * this.usePerSec)
            {
                input = input * this.powerFactor;
                this.tankAmount = Mathf.Max(0, this.tankAmount - Time.deltaTime * this.usePerSec);
                if(onTankAmountChange != null)
                    onTankAmountChange(TankFulfillment);
                return true;
            }
            
            return false;
        }
    }

    public float CarSpeedKMH {
        get {
            // Speed in the car's forward-right plane, leaving out the vertical part, converted
            // from m/s by 3.6 and scaled by 1.3: 10 m/s forward reads 46.8.
            return new Vector2(Vector3.Dot(car.rigidbody.velocity, car.transform.forward),
                               Vector3.Dot(car.rigidbody.velocity, car.transform.right)).magnitude * 3.6f * 1.3f;
        }
    }

    public bool IsBlocked
    {
        get { return isBlocked; }
    }

    void Awake()
    {    
		// Relies on AppController.loadedLevel having been set before this scene loaded.
		carBody.material = AppController.Instance.CurrentTrack.bodyMaterial;
		
		for (int i = 0; i < wheelRims.Length; i++) {
			wheelRims[i].material = AppController.Instance.CurrentTrack.rimMaterial;
		}

        headLights.SetActive(AppController.Instance.CurrentTrack.headlights);
    }

    void Start()
    {
        // Created paused with the respawn dialog's show and hide methods; Update unpauses it
        // whenever the car is not blocked.
        this.watchdog = new Watchdog(watchogStarveTime,
            Singleton<GameController>.Instance.guiController.ShowRespawnDialog,
            Singleton<GameController>.Instance.guiController.HideRespawnDialog,
            this,
            true);
        this.watchdog.SetPaused(true);
    }

    //DEBUG
    private bool DebugBrake() {        
        return false;
    }
    
    void Update()
    {
        if (this.isBlocked || DebugBrake())
        {
            this.watchdog.SetPaused(true);

            //Blocked
            steerValue = 0;
            forwardValue = 0;
            float carSpeed = car.rigidbody.velocity.magnitude;
            // While blocked the car is stopped outright below 1 m/s and otherwise keeps
            // brakingForceOnEnd of its velocity each frame (0.99 keeps 99%), with full handbrake.
            if (Mathf.Approximately(carSpeed, 0) || Mathf.Abs(carSpeed) < 1)
            {
                car.rigidbody.velocity = Vector3.zero;
            }
            else if (Mathf.Abs(carSpeed) > 0)
            {
                car.rigidbody.velocity = car.rigidbody.velocity * brakingForceOnEnd;
                reverseValue = -1;
            }
            else
            {
                reverseValue = 0;
            }
            handbrakeValue = 1f;
        } else {

            this.watchdog.SetPaused(false);

            steerValue = Mathf.Clamp(Input.GetAxis("Horizontal"), -1, 1);
            // The Vertical axis is split into two positive values: -0.5 gives forwardValue 0 and
            // reverseValue 0.5.
            forwardValue = Mathf.Clamp(Input.GetAxis("Vertical"), 0, 1);
            reverseValue = -1 * Mathf.Clamp(Input.GetAxis("Vertical"), -1, 0);
            handbrakeValue = Mathf.Clamp(Input.GetAxis("Jump"), 0, 1);
            if (Input.GetAxis("Vertical") < 0 || Input.GetAxis("Jump") > 0)
            {
                RearLightsOn(true);
            }
            else
            {
                RearLightsOn(false);
            }

        }

        // The watchdog is fed only at watchdogMinSpeed km/h or more.
        if (IsMoving(watchdogMinSpeed))
        {
            watchdog.Feed();
        }

        // When rolling backwards with reverse held, speed is capped at maxReverseSpeed.
        if (Vector3.Dot(transform.forward, rigidbody.velocity) < 0 && reverseValue > 0)
        {
            if (rigidbody.velocity.sqrMagnitude > maxReverseSpeed * maxReverseSpeed)
            {
                rigidbody.velocity = rigidbody.velocity.normalized * maxReverseSpeed;
            }
        }

        speedForward = Vector3.Dot(car.rigidbody.velocity, car.transform.forward);
        speedSideways = Vector3.Dot(car.rigidbody.velocity, car.transform.right);
        speedRotation = car.rigidbody.angularVelocity.magnitude;
        speedAbs = speedForward * speedForward;
        speedSideways = speedSideways * speedSideways;

        // Above 0.2 m/s forward, the throttle drives and reverse brakes, so 5 m/s with Vertical -1
        // gives gear 1 and brake 1. When nearly stopped or rolling back, reverse above 0.2 engages
        // gear -1 and drives the motor.
        if (speedForward > GEARSPEEDMIN)
        {
            car.gearInput = 1;
            motorInput = forwardValue;
            brakeInput = reverseValue;
        }
        else if (speedForward <= GEARSPEEDMIN && reverseValue > GEARSPEEDMIN)
        {
            car.gearInput = -1;
            motorInput = reverseValue;
            brakeInput = 0;
        }
        else if (forwardValue > GEARSPEEDMIN && reverseValue <= 0)
        {
            car.gearInput = 1;
            motorInput = forwardValue;
            brakeInput = 0;
        }
        else if (forwardValue > GEARSPEEDMIN)
        {
            car.gearInput = 1;
        }
        else if (reverseValue > GEARSPEEDMIN)
        {
            car.gearInput = -1;
        }
        else
        {
            car.gearInput = 0;
        }

        // UseNitroDeltaTime comes last, so fuel is spent only when the other conditions hold.
        // NitroCam acts only on a change, so calling it every frame has no extra effect.
        if (Singleton<GameController>.Instance.IsRunning
                && Input.GetKey(KeyCode.LeftShift) && motorInput > 0
                && Mathf.Approximately(reverseValue, 0)
           && nitro.UseNitroDeltaTime(ref motorInput))
        {
            Singleton<GameController>.Instance.cameraController.NitroCam(true);
            exhaustsNitro.SetActive(true);

        }
        else
        {
            exhaustsNitro.SetActive(false);
            Singleton<GameController>.Instance.cameraController.NitroCam(false);
        }

        car.steerInput = steerValue;
        car.motorInput = motorInput;
        car.brakeInput = brakeInput;

        car.handbrakeInput = handbrakeValue;

        // Euler angles run from 0 to 360, so a tilt between 80 and 280 counts as a flip: z = 90
        // respawns, while z = 350 (10 degrees the other way) does not.
        if ((transform.rotation.eulerAngles.x > rotationXToRespawn && transform.rotation.eulerAngles.x < 360 - rotationXToRespawn)
                || (transform.rotation.eulerAngles.z > rotationZToRespawn && transform.rotation.eulerAngles.z < 360 - rotationZToRespawn))
        {
            Singleton<GameController>.Instance.respawnController.Respawn(1f);
        }
    }

    public void SetBlocked(bool set)
    {
        // Acts only on a change and pauses the watchdog while blocked.
        if (set && !isBlocked)
        {
            this.isBlocked = true;
            this.watchdog.SetPaused(true);
        }
        else if (!set && isBlocked)
        {
            this.isBlocked = false;
            this.watchdog.SetPaused(false);
        }
    }

    public void RearLightsOn(bool on)
    {
        if (on)
        {
            // Sets the _Power float on the rear lights' material.
            rearLights.renderer.material.SetFloat("_Power", rearLightOnValue);
        }
        else
        {
            rearLights.renderer.material.SetFloat("_Power", rearLightOffValue);
        }
    }

    public void Respawn(Transform lastRespawn) {
        car.rigidbody.velocity = Vector3.zero;
        car.rigidbody.angularVelocity = Vector3.zero;
        car.motorInput = 0;
        car.transform.localEulerAngles = lastRespawn.localEulerAngles;
        // The car is lifted respawnHeight above the respawn point after its rotation is copied and
        // its motion cleared.
        car.transform.position = lastRespawn.position + new Vector3(0, respawnHeight, 0);
    }

    public bool IsMoving(float minSpeed)
    {
        return this.CarSpeedKMH >= minSpeed;
    }

}
