/*
 * Choices a route is planned with, the cost to minimise and the vehicle, and the kinds of steps in
 * directions.
 */
namespace OsmExplorer.Routing
{
    public enum RoutingStrategy
    {
        Fastest,
        Shortest
    }

    public enum VehicleType
    {
        Auto,
        Delivery,
        Truck,
        Hazmat,
        Scooter
    }

    public enum MovementType
    {
        Depart,
        Continue,
        Left,
        Right,
        UTurn,
        Arrive
    }
}
