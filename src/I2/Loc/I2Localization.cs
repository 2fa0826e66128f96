/*
 * Two enums for localization, spreadsheet update modes and term content types, each valued from 0.
 */
using I2.Loc;
using System;
using UnityEngine;

namespace I2.Loc
{
    public enum eSpreadsheetUpdateMode
    {
        None,
        Replace,
        Merge,
        AddNewTerms
    }

    public enum eTermType
    {
        Text,
        Font,
        Texture,
        AudioClip,
        GameObject,
        Object
    }
}
