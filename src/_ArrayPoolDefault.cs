/*
 * Wraps a native object by pointer and exposes one static Get, which returns an int from the
 * native side. An instance that owns its object deletes it once, through Dispose or the finalizer.
 */
using System;

public class _ArrayPoolDefault : IDisposable {
  private IntPtr swigCPtr;
  protected bool swigCMemOwn;

  internal _ArrayPoolDefault(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = cPtr;
  }

  public _ArrayPoolDefault() : this(AkSoundEnginePINVOKE.CSharp_new__ArrayPoolDefault(), true) {
  }

  internal static IntPtr getCPtr(_ArrayPoolDefault obj) {
    return (obj == null) ? IntPtr.Zero : obj.swigCPtr;
  }

  ~_ArrayPoolDefault() {
    Dispose();
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr != IntPtr.Zero) {
        {
          if (swigCMemOwn) {
            swigCMemOwn = false;
            AkSoundEnginePINVOKE.CSharp_delete__ArrayPoolDefault(swigCPtr);
          }
          swigCPtr = IntPtr.Zero;
        }
      }
      GC.SuppressFinalize(this);
    }
  }

  /// <summary>
  /// Get is static, so it needs no instance and does not depend on whether one was disposed.
  /// </summary>
  public static int Get() {
    int ret = AkSoundEnginePINVOKE.CSharp__ArrayPoolDefault_Get();
    return ret;
  }

}
