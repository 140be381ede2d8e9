/// <summary>
/// Connection kinds, numbered explicitly from 0 (Direct) to 3 (AudioToMotion).
/// </summary>
public enum AkConnectionType
{
    ConnectionType_Direct = 0,
    ConnectionType_GameDefSend = 1,
    ConnectionType_UserDefSend = 2,
    ConnectionType_AudioToMotion = 3
}
