/*
 * Renders today's local date as year, month and day separated by hyphens.
 */
using System;
using CoDIA.BasicDataTypes;
using CoDIA.BasicDataTypes.Extension.Interfaces;

public class DateAsString
{
    public override string ToString()
    {
        return System.DateTime.Now.ToString("yyyy-MM-dd");
    } // ToString
}
