-- A small made-up road network: a grid of 5 rows by 7 columns of nodes, 0.005 degrees apart.
-- Node r*10+c stands in row r (south to north) and column c (west to east).
INSERT INTO nodes
SELECT r * 10 + c, 40.0 + r * 0.005, -75.0 + c * 0.005
FROM generate_series(0, 4) r, generate_series(0, 6) c;

-- East-west streets, one a row: link 1000+r*10+c runs from node (r,c) to node (r,c+1).
INSERT INTO links (link_id, way_id, from_node, to_node, category, names, speed_mph)
SELECT 1000 + r * 10 + c, 100 + r, r * 10 + c, r * 10 + c + 1,
       (ARRAY['Motorway', 'Primary', 'Residential', 'Residential', 'Secondary'])[r + 1],
       ARRAY[(ARRAY['I-99', 'Main Street', 'Elm Street', 'Oak Street', 'North Avenue'])[r + 1]],
       (ARRAY[65, 30, 25, 25, 35])[r + 1]
FROM generate_series(0, 4) r, generate_series(0, 5) c;

-- North-south streets: link 2000+c*10+r runs from node (r,c) to node (r+1,c).
INSERT INTO links (link_id, way_id, from_node, to_node, category, names, speed_mph)
SELECT 2000 + c * 10 + r, 200 + c, r * 10 + c, (r + 1) * 10 + c, 'Residential',
       ARRAY[(ARRAY['1st Street', '2nd Street', '3rd Street', '4th Street', '5th Street', '6th Street', '7th Street'])[c + 1]],
       25
FROM generate_series(0, 3) r, generate_series(0, 6) c
WHERE c IN (0, 2, 4, 6) OR (c IN (1, 3) AND r >= 1) OR (c = 5 AND r = 2);

-- The motorway's middle is a toll road with a second name, and its east end a tunnel.
UPDATE links SET tollway = true, way_id = 150, names = ARRAY['I-99', 'Turnpike'] WHERE link_id IN (1002, 1003);
UPDATE links SET tunnel = true WHERE link_id = 1005;
-- The streets' south ends are the motorway's ramps.
UPDATE links SET moped_access = false, bicycle_access = false WHERE category = 'Motorway';
UPDATE links SET category = 'Secondary', speed_mph = 45 WHERE link_id IN (2000, 2020, 2040, 2060);
-- One-way streets: 4th Street northbound, 2nd Street southbound.
UPDATE links SET direction = 'Forward' WHERE way_id = 203;
UPDATE links SET direction = 'Backward' WHERE way_id = 201;
-- Elm Street is closed to trucks between 4th and 5th Street, Oak Street to delivery vehicles
-- between 4th and 5th Street, and Elm Street to mopeds between 1st and 2nd Street.
UPDATE links SET truck_access = false WHERE link_id = 1023;
UPDATE links SET delivery_access = false WHERE link_id = 1033;
UPDATE links SET moped_access = false WHERE link_id = 1020;
-- 6th Street between Elm and Oak is a private lane; hazmat is barred from the westernmost ramp.
UPDATE links SET category = 'Service', names = ARRAY['Private Lane'], private_access = true, speed_mph = 15 WHERE link_id = 2052;
UPDATE links SET hazmat_access = false WHERE link_id = 2000;
UPDATE links SET bridge = true WHERE link_id = 2040;
UPDATE links SET traffic_signal = true WHERE link_id IN (1012, 1014);
UPDATE links SET stop_sign = true WHERE category = 'Residential' AND link_id % 2 = 0;
