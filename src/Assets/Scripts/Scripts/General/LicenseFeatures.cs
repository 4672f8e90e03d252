using System;

[Flags]
public enum LicenseFeatures
{
    None = 0,
    SheetMusic = 1,
    AllDlcAccess = 2,
    DlcAccess = AllDlcAccess
}
