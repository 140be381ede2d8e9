// Stands in for the Amplify Color and Amplify Occlusion camera effects: components the options switch on and off (nothing is rendered).
using UnityEngine;

public class AmplifyColorEffect : MonoBehaviour
{
}

public class AmplifyOcclusionBase : MonoBehaviour
{
}
