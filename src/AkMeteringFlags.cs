/// <summary>
/// Bus metering flags; bit 3 is skipped, so KPower is 16.
/// </summary>
public enum AkMeteringFlags
{
    AK_NoMetering = 0,
    AK_EnableBusMeter_Peak = (1 << 0),
    AK_EnableBusMeter_TruePeak = (1 << 1),
    AK_EnableBusMeter_RMS = (1 << 2),
    AK_EnableBusMeter_KPower = (1 << 4)
}
