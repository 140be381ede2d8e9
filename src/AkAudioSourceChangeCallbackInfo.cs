/*
 * Holds a pointer to a native audio-source-change callback record and reads its bOtherAudioPlaying
 * flag via P/Invoke; an instance that owns the record deletes it once, on Dispose or finalization.
 */
using System;

public class AkAudioSourceChangeCallbackInfo : IDisposable {
  private IntPtr swigCPtr;
  protected bool swigCMemOwn;

  internal AkAudioSourceChangeCallbackInfo(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = cPtr;
  }

  /// <summary>
  /// The public constructor allocates a new native record and always takes ownership of it.
  /// </summary>
  public AkAudioSourceChangeCallbackInfo() : this(AkSoundEnginePINVOKE.CSharp_new_AkAudioSourceChangeCallbackInfo(), true) {
  }

  internal static IntPtr getCPtr(AkAudioSourceChangeCallbackInfo obj) {
    return (obj == null) ? IntPtr.Zero : obj.swigCPtr;
  }

  ~AkAudioSourceChangeCallbackInfo() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr != IntPtr.Zero) {
        {
          if (swigCMemOwn) {
            swigCMemOwn = false;
            AkSoundEnginePINVOKE.CSharp_delete_AkAudioSourceChangeCallbackInfo(swigCPtr);
          }
          swigCPtr = IntPtr.Zero;
        }
      }
      GC.SuppressFinalize(this);
    }
  }

  /// <summary>
  /// Each get reads the native field again; after Dispose the call receives IntPtr.Zero.
  /// </summary>
  public bool bOtherAudioPlaying {
    get {
      bool ret = AkSoundEnginePINVOKE.CSharp_AkAudioSourceChangeCallbackInfo_bOtherAudioPlaying_get(swigCPtr);
      return ret;
    } 
  }

}
