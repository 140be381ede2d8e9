/*
 * Wraps a native object by pointer and exposes a static Get that returns an int from the native
 * side. An instance that owns its object frees it once, whichever of Dispose or the finalizer runs
 * first.
 */
using System;

public class _ArrayPoolLEngineDefault : IDisposable {
  private IntPtr swigCPtr;
  protected bool swigCMemOwn;

  internal _ArrayPoolLEngineDefault(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = cPtr;
  }

  public _ArrayPoolLEngineDefault() : this(AkSoundEnginePINVOKE.CSharp_new__ArrayPoolLEngineDefault(), true) {
  }

  internal static IntPtr getCPtr(_ArrayPoolLEngineDefault obj) {
    return (obj == null) ? IntPtr.Zero : obj.swigCPtr;
  }

  ~_ArrayPoolLEngineDefault() {
    Dispose();
  }

  /// <summary>
  /// GC.SuppressFinalize runs even when the pointer is already zero, so an explicit Dispose always
  /// cancels the finalizer.
  /// </summary>
  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr != IntPtr.Zero) {
        {
          if (swigCMemOwn) {
            swigCMemOwn = false;
            AkSoundEnginePINVOKE.CSharp_delete__ArrayPoolLEngineDefault(swigCPtr);
          }
          swigCPtr = IntPtr.Zero;
        }
      }
      GC.SuppressFinalize(this);
    }
  }

  public static int Get() {
    int ret = AkSoundEnginePINVOKE.CSharp__ArrayPoolLEngineDefault_Get();
    return ret;
  }

}
