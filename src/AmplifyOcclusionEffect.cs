/*
 * Adds an edit-mode occlusion image effect component, with nothing added to its base class.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Image Effects/Amplify Occlusion")]
public class AmplifyOcclusionEffect : AmplifyOcclusionBase
{
}
