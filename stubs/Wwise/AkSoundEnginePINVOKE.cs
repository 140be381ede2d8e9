// Stands in for the Wwise native binding (AkSoundEnginePINVOKE): the C functions the SWIG classes in src call, backed by in-memory objects whose IntPtr handles index a table.
using System;
using System.Collections.Generic;

public static class AkSoundEnginePINVOKE
{
    private class AudioInterruptionCallbackInfo
    {
        public bool bEnterInterruption;
    }
    private class AudioSourceChangeCallbackInfo
    {
        public bool bOtherAudioPlaying;
    }
    private class AuxSendValue
    {
        public ulong listenerID;
        public uint auxBusID;
        public float fControlValue;
    }
    private class ArrayPool
    {
    }

    // Memory pool ids the engine creates at start: the default pool first, then the lower-engine pool.
    private const int DefaultPoolId = 0;
    private const int LEngineDefaultPoolId = 1;

    private static readonly Dictionary<IntPtr, object> objects = new Dictionary<IntPtr, object>();
    private static long lastHandle;

    private static IntPtr add(object value)
    {
        lock (objects)
        {
            // Handles are a running count that starts at 1, not native addresses.
            var handle = new IntPtr(++lastHandle);
            objects[handle] = value;
            return handle;
        }
    }

    /// <summary>
    /// A handle that is not in the table gets a new default object here instead of failing, so a
    /// getter or Set on an unknown handle sees zeroed fields.
    /// </summary>
    private static T get<T>(IntPtr handle) where T : new()
    {
        lock (objects)
        {
            if (!objects.TryGetValue(handle, out object value))
                objects[handle] = value = new T();
            return (T)value;
        }
    }

    private static void remove(IntPtr handle)
    {
        lock (objects)
            objects.Remove(handle);
    }

    public static IntPtr CSharp_new_AkAudioInterruptionCallbackInfo()
    {
        return add(new AudioInterruptionCallbackInfo());
    }
    public static void CSharp_delete_AkAudioInterruptionCallbackInfo(IntPtr handle)
    {
        remove(handle);
    }
    /// <summary>
    /// Always false, because nothing in this stub sets these flags, unlike the native engine, which
    /// fills them before its callbacks run.
    /// </summary>
    public static bool CSharp_AkAudioInterruptionCallbackInfo_bEnterInterruption_get(IntPtr handle)
    {
        return get<AudioInterruptionCallbackInfo>(handle).bEnterInterruption;
    }

    public static IntPtr CSharp_new_AkAudioSourceChangeCallbackInfo()
    {
        return add(new AudioSourceChangeCallbackInfo());
    }
    public static void CSharp_delete_AkAudioSourceChangeCallbackInfo(IntPtr handle)
    {
        remove(handle);
    }
    public static bool CSharp_AkAudioSourceChangeCallbackInfo_bOtherAudioPlaying_get(IntPtr handle)
    {
        return get<AudioSourceChangeCallbackInfo>(handle).bOtherAudioPlaying;
    }

    // The proxy and its AkAuxSendValue base share one object.
    public static IntPtr CSharp_AkAuxSendValueProxy_SWIGUpcast(IntPtr handle)
    {
        return handle;
    }
    public static void CSharp_delete_AkAuxSendValueProxy(IntPtr handle)
    {
        remove(handle);
    }
    public static void CSharp_delete_AkAuxSendValue(IntPtr handle)
    {
        remove(handle);
    }

    public static void CSharp_AkAuxSendValueProxy_Set(IntPtr handle, ulong listenerID, uint auxBusID, float value)
    {
        var send = get<AuxSendValue>(handle);
        send.listenerID = listenerID;
        send.auxBusID = auxBusID;
        send.fControlValue = value;
    }

    public static bool CSharp_AkAuxSendValueProxy_IsSame(IntPtr handle, ulong listenerID, uint auxBusID)
    {
        var send = get<AuxSendValue>(handle);
        return send.listenerID == listenerID && send.auxBusID == auxBusID;
    }

    // Native size of AkAuxSendValue: 8-byte listener id, 4-byte bus id, 4-byte value.
    public static int CSharp_AkAuxSendValueProxy_GetSizeOf()
    {
        return sizeof(ulong) + sizeof(uint) + sizeof(float);
    }

    public static IntPtr CSharp_new__ArrayPoolDefault()
    {
        return add(new ArrayPool());
    }
    public static void CSharp_delete__ArrayPoolDefault(IntPtr handle)
    {
        remove(handle);
    }
    public static int CSharp__ArrayPoolDefault_Get()
    {
        return DefaultPoolId;
    }

    public static IntPtr CSharp_new__ArrayPoolLEngineDefault()
    {
        return add(new ArrayPool());
    }
    public static void CSharp_delete__ArrayPoolLEngineDefault(IntPtr handle)
    {
        remove(handle);
    }
    public static int CSharp__ArrayPoolLEngineDefault_Get()
    {
        return LEngineDefaultPoolId;
    }
}
