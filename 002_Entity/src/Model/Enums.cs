namespace Model;

public enum IsDeleted
{
    NO = 0,
    YES = 1,
    Yes = YES,
    Delete = YES,
    Deleted = YES,
}

public enum PrinterType
{
    Klipper = 0,
    KLIPPER = Klipper,
    Bambu = 1,
    BambuLab = Bambu,
}

public enum PrinterState
{
    printEnd = 0,
    Printed = printEnd,
    Offline = 10,
    Error = 20,
    free = 40,
    Idle = free,
    printing = 50,
    Printing = printing,
    Working = printing,
}

public enum IsFinished
{
    Open = 0,
    Finished = 1,
}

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
