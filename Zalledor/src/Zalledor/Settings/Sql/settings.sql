-- The settings store of Zalledor.Settings: one JSON value per owner, context and name.
-- owner_type is the SettingOwnerType name, owner_id the owner's id within it ('' when shared).
-- A compressed value is the Base64 of the GZip of the JSON.
CREATE TABLE IF NOT EXISTS settings (
    owner_type text NOT NULL,
    owner_id text NOT NULL,
    context text NOT NULL,
    name text NOT NULL,
    value text,
    compressed boolean NOT NULL DEFAULT false,
    modified timestamp NOT NULL DEFAULT now(),
    PRIMARY KEY (owner_type, owner_id, context, name)
);
