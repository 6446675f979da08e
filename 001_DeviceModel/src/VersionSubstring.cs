using System;
using CoDIA.BasicDataTypes;

public class VersionSubstring
{
    public override string ToString()
    {
        string version = "1.0.2.27";
        return version.Substring(0, version.LastIndexOf('.'));
    }
}
