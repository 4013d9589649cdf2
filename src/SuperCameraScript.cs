#define DEBUG_LOG
#define UNITY_EDITOR

using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class SuperCameraScript : MonoBehaviour {
	[Header("Transformats")]
	public Transform lookAtPoint;
	public Transform car;

	[Header("Nitro Camera settings")]
	public float nitroFOV;
	float orgFOV;

	[Header("Follow factors")]
	public float forwardFollowSpeed = 0.2f;
	public float forwardFollowFactor = 2;
	public float sideFollowSpeed = 0.1f;
	public float sideFollowFactor = 2;
	public float reverseFollowSpeed = 0.3f;

	// velocitat al quadrat a partir de la qual s'activa el seguiment lateral
	public float minSqrV = 30;

	public float startShakeInterval = 0.004f;
	public float endShakeInterval = 0.001f;

	public float startShakeFactor = 0.03f;
	public float endShakeFactor = 0.15f;
	public float shakeFactorAcceleration = 0.2f;

	[Header("Visual Effects")]
	public GameObject snowEffects;
	public GameObject rainEffects;

	[Header("Blur Motion")]
	public Shader shader;

	[Header("Car presentation")]
	public float presTime = 3;
	public Transform[] presPath;
	Vector3[] vectorPath;
	Sequence presSeq;
	public float sampleDist = 0.002f;
	public float sampleStrength = 0.2f;
	public float alpha = 0.0333f;
	[Range(0, 100)]
	public float nitroSpeedRatio = 40;
	[Range(0, 100)]
	public float normalSpeedRatio = 33;
	public float minSampleDist = 0.001f;
	public float minSampleStrength = 0.1f;

	bool presenting;

	Material rbMaterial;
	Material GetMaterial () {
		if (rbMaterial == null) {
			rbMaterial = new Material(shader);
		}
		return rbMaterial;
	}

	// El mètode per a que s'activi durant el render de la càmera
	void OnRenderImage (UnityEngine.RenderTexture source, UnityEngine.RenderTexture destination) {
		float ratio = Mathf.Clamp01(carController.CarSpeedKMH / carController.maxSpeedKMH);
		if(isNitroCam) {
			dist = Mathf.Lerp(dist, sampleDist * ratio * nitroSpeedRatio, alpha);
			str = Mathf.Lerp(str, sampleStrength * ratio * nitroSpeedRatio, alpha);
		}
		else {			
			dist = Mathf.Lerp(dist, minSampleDist * ratio * normalSpeedRatio, alpha);
			str = Mathf.Lerp(str, minSampleStrength * ratio * normalSpeedRatio, alpha);
		}
		
		GetMaterial().SetTexture("_MainTex", source);
		GetMaterial().SetFloat("_SampleDist", dist);
		GetMaterial().SetFloat("_SampleStrength", str);

		// Blit copia source al destination amb el Material donat
		Graphics.Blit(null, destination, GetMaterial());
	}
	
	//			CODI PRESENTACIÓ DEL COTXE
	public delegate void PresentationEnded();
	public PresentationEnded OnPresentationEnded;
	public void PlayFinishPresentation () {
		presenting = true;
		presSeq.PlayBackwards();
	}
	
	public void PlayStartPresentation () {
		presenting = true;
		presSeq.Play();
	}

	void PresentationCompleted () {
		presenting = false;
		
		if (OnPresentationEnded != null) {
			OnPresentationEnded();
		}
	}

	private float lastShake;
	private Vector3 shakeVector;

	private Rigidbody carRigid;
	private FOVChanger fovChanger;
	private CarController carController;

	private float dist;
	private float str;
// FUNCIONS PRIVADES ---------------------

	void Awake () {
		orgFOV = camera.fieldOfView;
		fovChanger = new FOVChanger(camera, this);
		carRigid = car.rigidbody;

		HOTween.Init(false, true, false);
		presSeq = new Sequence(new SequenceParms().Loops(1, LoopType.YoyoInverse));

		vectorPath = new Vector3[presPath.Length];
		for (int i = 0; i < presPath.Length; i++)
			vectorPath[i] = presPath[i].localPosition;

		presenting = true;
		transform.localPosition = vectorPath[0];
		presSeq.Append(
			HOTween.To(transform, presTime, new TweenParms()
				.Prop("localPosition", new PlugVector3Path(vectorPath, PathType.Curved), true)
				.OnComplete(PresentationCompleted)
				.AutoKill(false)
				.Ease(EaseType.EaseInQuad))
		);
		presSeq.autoKillOnComplete = false;

		HOTween.showPathGizmos = true;

		snowEffects.SetActive(AppController.Instance.CurrentTrack.snow);
		rainEffects.SetActive(AppController.Instance.CurrentTrack.rain);
	}
	void Start () {
	#if UNITY_EDITOR || DEBUG_LOG
		if(shader == null) {
			D.LogError("shader missing!");
		}
	#endif
		carController = Singleton<GameController>.Instance.carController;
	}
	private float angle;
	private float sqrVelocity;
	private Vector3 calculatedPosition;
	void LateUpdate () {
		if (Singleton<GameController>.Instance.IsRunning) {
			if(!presenting) {
				if(isFollowing) {
					if(isNitroCam) {
						if(Time.time - lastShake > Mathf.Lerp(startShakeInterval, endShakeInterval, (Time.time - nitroStartTime) * shakeFactorAcceleration)) {
							shakeVector = Random.onUnitSphere * Mathf.Lerp(startShakeFactor, endShakeFactor, (Time.time - nitroStartTime) * shakeFactorAcceleration);
							shakeVector.z = 0;
							lastShake = Time.time;
						}
					}
					else {
						shakeVector = Vector3.zero;
					}

					angle = Vector3.Angle(car.transform.forward, carRigid.velocity);
					if(angle > 90) {
						transform.localPosition = Vector3.Lerp(transform.localPosition, shakeVector, reverseFollowSpeed);
					}
					else {
						sqrVelocity = carRigid.velocity.sqrMagnitude;
						transform.localPosition = new Vector3(
							Mathf.Lerp(transform.localPosition.x, 
							       sqrVelocity > minSqrV ? 
							       EaseOutQuad(angle / 90) * -sideFollowFactor * Mathf.Sign(Vector3.Dot(carRigid.velocity, car.right)) : 0, 
							       sideFollowSpeed),
							0,
							Mathf.Lerp(transform.localPosition.z, -(sqrVelocity * 0.001f * forwardFollowFactor), forwardFollowSpeed)
						);
						transform.localPosition += shakeVector;
					}
				}
				else {
					transform.position = lastPosition;
				}
			}

			transform.LookAt(lookAtPoint);
		}
	}

	// Serveix per traure la càmera de la presentació
	public void Reset () {
		transform.localPosition = Vector3.zero;
	}

	private Vector3 lastPosition;
	private bool isFollowing = true;
	public void SetFollow (bool follow) {
		if(!isFollowing && follow) {
			isFollowing = true;
			Reset();
		}
		else if(isFollowing && !follow) {
			isFollowing = false;
			lastPosition = transform.position;
		}
	}

	private float EaseOutQuad (float x) {
		if(x < 0) return 0;
		if(x > 1) return 1;
		return -Mathf.Pow(x - 1, 2) + 1;
	}

	private bool isNitroCam = false;
	private float nitroStartTime;
	public void NitroCam (bool set) {
		if(set && !isNitroCam) {
			nitroStartTime = Time.time;
			isNitroCam = true;
			fovChanger.ChangeFOV(nitroFOV);
		} else if (!set && isNitroCam) {
			isNitroCam = false;
			nitroEndTime = Time.time;
			fovChanger.ChangeFOV(orgFOV);
		}
	}

	private float nitroEndTime;
	public float lastNitroTime {
		get {
			return nitroEndTime - nitroStartTime;
		}
	}

	private Vector3 SmoothApproach (Vector3 pastPosition, Vector3 pastTargetPosition, Vector3 targetPosition, float speed) {
		float t = Time.deltaTime * speed;
		Vector3 v = (targetPosition - pastTargetPosition) / t;
		Vector3 f = pastPosition - pastTargetPosition + v;
		return targetPosition - v + f * Mathf.Exp(-t);
	}

	private float SmoothApproach (float pastPosition, float pastTargetPosition, float targetPosition, float speed) {
		float t = Time.deltaTime * speed;
		float v = (targetPosition - pastTargetPosition) / t;
		float f = pastPosition - pastTargetPosition + v;
		return targetPosition - v + f * Mathf.Exp(-t);
	}

	class FOVChanger {
		Camera camera;
		MonoBehaviour mono;
		
		public FOVChanger (Camera camera, MonoBehaviour mono) {
			this.camera = camera;
			this.mono = mono;
		}

		float targetFOV;
		bool coroutineWorking;
		public void ChangeFOV (float fov) {
			if(fov > 0) {
				targetFOV = fov;
				if(!coroutineWorking) {
					mono.StartCoroutine(fovCoroutine());
				}
			}
		}

		System.Collections.IEnumerator fovCoroutine () {
			coroutineWorking = true;
			while(camera.fieldOfView != targetFOV) {
				camera.fieldOfView = Mathf.Lerp(camera.fieldOfView, targetFOV, 0.01f);
				yield return new WaitForSeconds(0.01f);
			}
			coroutineWorking = false;
		}
	}
}
