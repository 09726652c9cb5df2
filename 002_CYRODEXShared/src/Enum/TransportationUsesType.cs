/*
 * TwoWay is 1 and OneWay 2; zero, the default, is unnamed.
 */
namespace CYRODEX.Shared.Enum;

public enum TransportationUsesType
{
    TwoWay = 1,
    OneWay = 2
}
