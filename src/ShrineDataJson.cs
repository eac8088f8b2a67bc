/*
 * Raw shrine definition as strings, which ShrineDataObject splits on commas and pipes.
 */
using System;

public class ShrineDataJson
{
    public string ID;

    public string Visual;

    public string Tags;

    public string Name;

    public string Text;

    public string Type;

    public string SacrificeType;

    public string WrongSacrificeMsg;

    public string[] Options;
}
