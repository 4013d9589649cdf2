/*
 * Chase camera that, while the game is running, moves toward followPoint each LateUpdate and keeps
 * looking at lookAtPoint. When it is closer than its starting distance it follows in world space
 * at reverseSpeed. Otherwise each axis is smoothed separately in lookAtPoint's parent space with
 * its own speed. NitroCam adds a periodic random shake and a gradual field-of-view change driven
 * by the nested FOVChanger coroutine.
 */
using UnityEngine;
using System.Collections;

public class CameraScript : MonoBehaviour
{
    [Header("Transformats")]
    public Transform followPoint;
    [Header("Transformats")]
    public Transform lookAtPoint;

    [Header("Follow factors")]
    public float followSpeedZ = 20f;
    public float followSpeedX = 10f;
    public float followSpeedY = 30f;
    public float reverseSpeed = 40f;

    private float minDistance;

    [Header("Nitro Camera settings")]
    public float nitroFOV;
    private float orgFOV;
    FOVChanger fovChanger;

    private Vector3 pastPosition;
    private Vector3 shakeVector;
    private Vector3 pastLocalPosition;
    private Vector3 localCameraPos;
    private Vector3 newLocalCameraPos;
    private Vector3 newCameraPos;
    private float lastShake;
    public float shakeInterval = 0.1f;
    public float shakeFactor = 0.1f;
    private Vector3 lastFollowPosition;

    private bool isNitroCam;

    private void Awake()
    {
        // Measured once from the scene setup; being closer than this to lookAtPoint later switches
        // LateUpdate to the world-space follow.
        minDistance = Vector3.Distance(followPoint.position, lookAtPoint.position);

        orgFOV = camera.fieldOfView;
        fovChanger = new FOVChanger (camera, this);
    }

    void Start()
    {
        transform.position = followPoint.position;
        transform.LookAt(lookAtPoint);

        pastPosition = followPoint.position;
        lastFollowPosition = followPoint.localPosition;
    }

    void LateUpdate()
    {
        if (isNitroCam)
        {
            // While nitro is on, a new random offset of length shakeFactor is picked every
            // shakeInterval seconds and held in between; otherwise the offset is zero.
            if (Time.time - lastShake > shakeInterval)
            {
                shakeVector = Random.onUnitSphere * shakeFactor;
                lastShake = Time.time;
            }
        }
        else
        {
            shakeVector = Vector3.zero;
        }

        if (Singleton<GameController>.Instance.IsRunning)
        {
            localCameraPos = lookAtPoint.parent.transform.InverseTransformPoint(transform.position);

            // Closer than the start distance, the camera follows followPoint in world space using
            // reverseSpeed.
            if (Vector3.Distance(transform.position, lookAtPoint.position) < minDistance)
            {
                newCameraPos = SmoothApproach(transform.position,
                                                pastPosition,
                                                followPoint.position + shakeVector,
                                                reverseSpeed);
            }
            else
            {
                // Otherwise each axis is smoothed separately in the local space of lookAtPoint's
                // parent, so the camera can trail sideways, vertically and behind at different
                // rates.
                localCameraPos = lookAtPoint.parent.transform.InverseTransformPoint(transform.position);

                newLocalCameraPos = new Vector3(SmoothApproach(localCameraPos.x,
                                                                lastFollowPosition.x,
                                                                followPoint.localPosition.x + shakeVector.x,
                                                                followSpeedX),
                                                SmoothApproach(localCameraPos.y,
                                                                lastFollowPosition.y,
                                                                followPoint.localPosition.y + shakeVector.y,
                                                                followSpeedY),
                                                SmoothApproach(localCameraPos.z,
                                                                lastFollowPosition.z,
                                                                followPoint.localPosition.z + shakeVector.z,
                                                                followSpeedZ));

                newCameraPos = lookAtPoint.parent.transform.TransformPoint(newLocalCameraPos);
            }

            // These become the previous target positions for the next frame's SmoothApproach.
            pastPosition = followPoint.position;
            pastLocalPosition = localCameraPos;
            lastFollowPosition = followPoint.localPosition;


            transform.position = newCameraPos;

            transform.LookAt(lookAtPoint);
        }
    }

    public void NitroCam(bool set)
    {
        // Acts only on a change, so it can be called every frame.
        if (set && !isNitroCam)
        {
            isNitroCam = true;
            fovChanger.ChangeFOV(nitroFOV);
        }
        else if (!set && isNitroCam)
        {
            isNitroCam = false;
            fovChanger.ChangeFOV(orgFOV);
        }
    }

    /// <summary>
    /// Exponential follow of a target assumed to move linearly during the frame, with t = deltaTime
    /// × speed. For a still target at 10, a position at 0 and t = 1: v = 0, f = -10, result 10 - 10
    /// × e^-1 ≈ 6.32. With position and past target at 0, the target now at 1 and t = 1: v = 1, f =
    /// 1, result 0.368.
    /// </summary>
    Vector3 SmoothApproach(Vector3 pastPosition, Vector3 pastTargetPosition, Vector3 targetPosition, float speed)
    {
        float t = Time.deltaTime * speed;
        Vector3 v = (targetPosition - pastTargetPosition) / t;
        Vector3 f = pastPosition - pastTargetPosition + v;
        return targetPosition - v + f * Mathf.Exp(-t);
    }

    float SmoothApproach(float pastPosition, float pastTargetPosition, float targetPosition, float speed)
    {
        float t = Time.deltaTime * speed;
        float v = (targetPosition - pastTargetPosition) / t;
        float f = pastPosition - pastTargetPosition + v;
        return targetPosition - v + f * Mathf.Exp(-t);
    }

    /// <summary>
    /// Eases the field of view toward a target through a single coroutine started on the given
    /// MonoBehaviour.
    /// </summary>
    private class FOVChanger {
        private float targetFOV;
        private UnityEngine.Camera camera;
        private MonoBehaviour mono;
        private bool coroutineWorking = false;

        public FOVChanger(Camera camera, MonoBehaviour mono)
        {
            this.camera = camera;
            this.mono = mono;
        }

        public void ChangeFOV(float fov)
        {
            // Non-positive values are ignored, and a coroutine that is already running simply
            // picks up the new target.
            if (fov > 0) {
                targetFOV = fov;

                if (!coroutineWorking) {
                    mono.StartCoroutine(fovCoroutine());
                }
            }
        }

        private IEnumerator fovCoroutine()
        {
            coroutineWorking = true;

            while (camera.fieldOfView != targetFOV) {
                // Each step moves 1% of the remaining gap, so going from 60 to 80 the first step
                // gives 60.2. WaitForSeconds resumes no sooner than the next frame, so there is at
                // most one step per frame.
                camera.fieldOfView = Mathf.Lerp(camera.fieldOfView, targetFOV, 0.01f);
                yield return new WaitForSeconds(0.01f);
            }

            coroutineWorking = false;
        }
    }
}
