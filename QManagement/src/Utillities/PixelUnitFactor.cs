/*
 * Device-independent pixels per unit: 96 per inch, 96/2.54 per cm, 96/72 per point.
 */
namespace QManagement.Utillities;

internal struct PixelUnitFactor
{
    public const double Px = 1.0;
    public const double Inch = 96.0;
    public const double Cm = 37.795275590551181;
    public const double Pt = 1.3333333333333333;
}
