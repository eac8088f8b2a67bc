/// <summary>
/// Mission location kinds; None is zero, followed by Cave and Outpost.
/// </summary>
public enum MissionLocationEnum { None, Cave, Outpost }
