namespace Model;

public enum IsDeleted
{
    NO = 0,
    YES = 1,
}

public enum PrinterType
{
    Klipper = 0,
    Bambu = 1,
}

/// <summary>
/// Values are explicit, so reordering members does not change them.
/// </summary>
public enum PrinterState
{
    Printed = 0,
    Offline = 10,
    Error = 20,
    Idle = 40,
    Printing = 50,
}

public enum IsFinished
{
    Open = 0,
    Finished = 1,
}

/// <summary>
/// Values follow declared order from 0, so new members go last.
/// </summary>
public enum ScaleEvent
{
    spoolNew,
    spoolExch,
}

public enum EnumSettings
{
    CostHour,
    Influx,
    InfluxToken,
    PrinterTracking,
    ScaleTracking,
    FilamentTracking,
    Info,
}
