/*
 * Extends AkAuxSendValue with calls that set or compare an aux-send entry for a listener given as
 * a Unity GameObject. The listener is first turned into a sound-engine object ID. This class keeps
 * its own pointer beside the base class's upcast one, and Dispose frees its own pointer before
 * handing off to the base.
 */
using System;

public class AkAuxSendValueProxy : AkAuxSendValue {
  private IntPtr swigCPtr;

  /// <summary>
  /// The base class receives the pointer converted by the upcast call, while this class keeps the
  /// unconverted one for its own native calls.
  /// </summary>
  internal AkAuxSendValueProxy(IntPtr cPtr, bool cMemoryOwn) : base(AkSoundEnginePINVOKE.CSharp_AkAuxSendValueProxy_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = cPtr;
  }

  internal static IntPtr getCPtr(AkAuxSendValueProxy obj) {
    return (obj == null) ? IntPtr.Zero : obj.swigCPtr;
  }

  ~AkAuxSendValueProxy() {
    Dispose();
  }

  public override void Dispose() {
    lock(this) {
      if(swigCPtr != IntPtr.Zero) {
        {
          if (swigCMemOwn) {
            swigCMemOwn = false;
            AkSoundEnginePINVOKE.CSharp_delete_AkAuxSendValueProxy(swigCPtr);
          }
          swigCPtr = IntPtr.Zero;
        }
      }
      GC.SuppressFinalize(this);
      base.Dispose();
    }
  }

  public void Set(UnityEngine.GameObject listener, uint id, float value) {
    ulong akGameObjectID58 = AkSoundEngine.GetAkGameObjectID(listener);
    AkSoundEngine.PreGameObjectAPICall(listener, akGameObjectID58);
    AkSoundEnginePINVOKE.CSharp_AkAuxSendValueProxy_Set(swigCPtr, akGameObjectID58, id, value);
  }

  public bool IsSame(UnityEngine.GameObject listener, uint id) {
    ulong akGameObjectID60 = AkSoundEngine.GetAkGameObjectID(listener);
    AkSoundEngine.PreGameObjectAPICall(listener, akGameObjectID60);
    bool ret = AkSoundEnginePINVOKE.CSharp_AkAuxSendValueProxy_IsSame(swigCPtr, akGameObjectID60, id);
    return ret;
  }

  public static int GetSizeOf() {
    int ret = AkSoundEnginePINVOKE.CSharp_AkAuxSendValueProxy_GetSizeOf();
    return ret;
  }

}
