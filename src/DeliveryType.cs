/// <summary>
/// How a delivery ended. A new DeliveryData is Normal, so Normal must be 0.
/// </summary>
public enum DeliveryType
{
    Normal,
    Bowled,
    Caught,
    LBW,
    NoBall,
    Wide,
    Boundary
}
