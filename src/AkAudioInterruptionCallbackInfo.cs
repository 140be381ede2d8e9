/*
 * Wraps a native audio-interruption callback record held by pointer and reads its single flag
 * through P/Invoke; an instance that owns the record frees it once, on Dispose or finalization.
 */
using System;

public class AkAudioInterruptionCallbackInfo : IDisposable {
  private IntPtr swigCPtr;
  protected bool swigCMemOwn;

  /// <summary>
  /// With cMemoryOwn false, Dispose only forgets the pointer and leaves the native record alone.
  /// </summary>
  internal AkAudioInterruptionCallbackInfo(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = cPtr;
  }

  public AkAudioInterruptionCallbackInfo() : this(AkSoundEnginePINVOKE.CSharp_new_AkAudioInterruptionCallbackInfo(), true) {
  }

  internal static IntPtr getCPtr(AkAudioInterruptionCallbackInfo obj) {
    return (obj == null) ? IntPtr.Zero : obj.swigCPtr;
  }

  ~AkAudioInterruptionCallbackInfo() {
    Dispose();
  }

  /// <summary>
  /// Zeroing the pointer makes repeat calls, including a later finalizer run, skip the native
  /// delete.
  /// </summary>
  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr != IntPtr.Zero) {
        {
          if (swigCMemOwn) {
            swigCMemOwn = false;
            AkSoundEnginePINVOKE.CSharp_delete_AkAudioInterruptionCallbackInfo(swigCPtr);
          }
          swigCPtr = IntPtr.Zero;
        }
      }
      GC.SuppressFinalize(this);
    }
  }

  public bool bEnterInterruption {
    get {
      bool ret = AkSoundEnginePINVOKE.CSharp_AkAudioInterruptionCallbackInfo_bEnterInterruption_get(swigCPtr);
      return ret;
    } 
  }

}
