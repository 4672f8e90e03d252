/*
 * Bit flags a licence can combine; DlcAccess equals AllDlcAccess, and a value of 3 grants both.
 */
using System;

[Flags]
public enum LicenseFeatures
{
    SheetMusic = 1,
    AllDlcAccess = 2,
    DlcAccess = AllDlcAccess
}
