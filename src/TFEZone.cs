/// <summary>
/// The three areas in front of the player's ship. Objects tell them apart by collider name (Area1,
/// Area2, Area3); Zone3 is the closest to the ship.
/// </summary>
public static class TFEZone
{
    public enum Zones
    {
        Zone1,
        Zone2,
        Zone3
    }
}
