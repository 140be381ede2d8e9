// Stands in for the Wwise SWIG class AkAuxSendValue (base of src's AkAuxSendValueProxy): one aux send, held in AkSoundEnginePINVOKE's table.
using System;

public class AkAuxSendValue : IDisposable
{
    private IntPtr swigCPtr;
    protected bool swigCMemOwn;

    protected AkAuxSendValue(IntPtr cPtr, bool cMemoryOwn)
    {
        swigCMemOwn = cMemoryOwn;
        swigCPtr = cPtr;
    }

    ~AkAuxSendValue()
    {
        Dispose();
    }

    public virtual void Dispose()
    {
        lock (this)
        {
            if (swigCPtr != IntPtr.Zero)
            {
                if (swigCMemOwn)
                {
                    swigCMemOwn = false;
                    AkSoundEnginePINVOKE.CSharp_delete_AkAuxSendValue(swigCPtr);
                }
                swigCPtr = IntPtr.Zero;
            }
            GC.SuppressFinalize(this);
        }
    }
}
