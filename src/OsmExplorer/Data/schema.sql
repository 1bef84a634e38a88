-- The road database that OsmExplorer.Data.DataRepository reads.
DROP TABLE IF EXISTS links;
DROP TABLE IF EXISTS nodes;

CREATE TABLE nodes (
    node_id bigint PRIMARY KEY,
    lat double precision NOT NULL,
    lon double precision NOT NULL
);

-- One straight stretch of a way between two nodes. direction names OsmExplorer.Spatial.TravelDirection
-- (Forward runs from from_node to to_node), category names RoadCategory. The access flags are true
-- where that traffic is permitted.
CREATE TABLE links (
    link_id bigint PRIMARY KEY,
    way_id bigint NOT NULL,
    from_node bigint NOT NULL REFERENCES nodes,
    to_node bigint NOT NULL REFERENCES nodes,
    direction text NOT NULL DEFAULT 'Both',
    category text NOT NULL,
    names text[] NOT NULL DEFAULT '{}',
    speed_mph double precision NOT NULL,
    tollway boolean NOT NULL DEFAULT false,
    tunnel boolean NOT NULL DEFAULT false,
    bridge boolean NOT NULL DEFAULT false,
    private_access boolean NOT NULL DEFAULT false,
    permissive_access boolean NOT NULL DEFAULT false,
    motor_vehicle_access boolean NOT NULL DEFAULT true,
    bicycle_access boolean NOT NULL DEFAULT true,
    moped_access boolean NOT NULL DEFAULT true,
    hazmat_access boolean NOT NULL DEFAULT true,
    truck_access boolean NOT NULL DEFAULT true,
    delivery_access boolean NOT NULL DEFAULT true,
    stop_sign boolean NOT NULL DEFAULT false,
    traffic_signal boolean NOT NULL DEFAULT false
);
