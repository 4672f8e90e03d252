/// <summary>
/// Note and rest lengths from shortest to longest, with None last. Checks elsewhere such as "&gt;
/// Quarter means long note" or "&lt;= Half gets a stem" depend on this order.
/// </summary>
public enum BeatLengthType
{
    TwoHundredFiftySixth = 0,
    HundredTwentyEighth = 1,
    SixtyFourth = 2,
    ThirtySecond = 3,

    SeptupletSixteenth = 4,
    TripletSixteenth = 5,
    QuintupletSixteenth = 6,
    Sixteenth = 7,

    SeptupletEighth = 8,
    TripletEighth = 9,
    QuintupletEighth = 10,
    Eighth = 11,

    SeptupletQuarter = 12,
    TripletQuarter = 13,
    QuintupletQuarter = 14,
    Quarter = 15,

    Half = 16,
    Whole = 17,
    DoubleWhole = 18,
    Longa = 19,
    Maxima = 20,

    None = 21
}
