// Stand-ins for the image effects (Bloom, AntialiasingAsPostEffect) on the cameras: nothing is
// rendered here, so each is a component that is only switched on and off.
using UnityEngine;

public class Bloom : MonoBehaviour { }

public class AntialiasingAsPostEffect : MonoBehaviour { }
