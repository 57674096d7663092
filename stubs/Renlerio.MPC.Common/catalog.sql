-- Stand-in for the platform's catalog database: schema and a few rows.
CREATE TABLE Series (SeriesId TEXT PRIMARY KEY, Description TEXT, PublishSetId INTEGER);
CREATE TABLE Model (SeriesId TEXT, ModelId TEXT, Description TEXT, PRIMARY KEY (SeriesId, ModelId));
CREATE TABLE Category (SeriesId TEXT, ModelId TEXT, CategoryId TEXT, ClientId TEXT, Description TEXT, Required INTEGER, SeqNo INTEGER);
CREATE TABLE CategoryOption (SeriesId TEXT, ModelId TEXT, CategoryId TEXT, OptionId TEXT, Description TEXT, SeqNo INTEGER);
CREATE TABLE LineItem (HeaderType TEXT, HeaderId TEXT, LineItemId INTEGER, Xml TEXT, Locked INTEGER, PRIMARY KEY (HeaderType, HeaderId, LineItemId));

INSERT INTO Series VALUES ('CHAIR', 'Office chairs', 7);
INSERT INTO Model VALUES ('CHAIR', 'TASK', 'Task chair'), ('CHAIR', 'EXEC', 'Executive chair');
INSERT INTO Category VALUES
  ('CHAIR', 'TASK', 'FRAME', 'c1', 'Frame', 1, 1),
  ('CHAIR', 'TASK', 'COVER', 'c2', 'Cover', 1, 2),
  ('CHAIR', 'TASK', 'ARMS', 'c3', 'Armrests', 0, 3),
  ('CHAIR', 'EXEC', 'FRAME', 'c1', 'Frame', 1, 1),
  ('CHAIR', 'EXEC', 'COVER', 'c2', 'Cover', 1, 2),
  ('CHAIR', 'EXEC', 'BASE', 'c4', 'Base', 0, 3);
INSERT INTO CategoryOption VALUES
  ('CHAIR', 'TASK', 'FRAME', 'BLACK', 'Black frame', 1),
  ('CHAIR', 'TASK', 'FRAME', 'SILVER', 'Silver frame', 2),
  ('CHAIR', 'TASK', 'COVER', 'FABRIC', 'Fabric cover', 1),
  ('CHAIR', 'TASK', 'COVER', 'MESH', 'Mesh cover', 2),
  ('CHAIR', 'TASK', 'ARMS', 'FIXED', 'Fixed armrests', 1),
  ('CHAIR', 'TASK', 'ARMS', 'ADJUST', 'Adjustable armrests', 2),
  ('CHAIR', 'EXEC', 'FRAME', 'BLACK', 'Black frame', 1),
  ('CHAIR', 'EXEC', 'FRAME', 'CHROME', 'Chrome frame', 2),
  ('CHAIR', 'EXEC', 'COVER', 'FABRIC', 'Fabric cover', 1),
  ('CHAIR', 'EXEC', 'COVER', 'LEATHER', 'Leather cover', 2),
  ('CHAIR', 'EXEC', 'BASE', 'ALU', 'Aluminium base', 1),
  ('CHAIR', 'EXEC', 'BASE', 'WOOD', 'Wooden base', 2);
