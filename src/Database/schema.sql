-- Tables of the REST API. Safe to load again: existing tables and rows stay.

CREATE TABLE IF NOT EXISTS PDF (
    Id INT AUTO_INCREMENT PRIMARY KEY,
    Datei LONGBLOB NOT NULL
);

CREATE TABLE IF NOT EXISTS Stellenart (
    Id INT AUTO_INCREMENT PRIMARY KEY,
    Bezeichnung VARCHAR(100) NOT NULL
);

CREATE TABLE IF NOT EXISTS Status (
    Id INT AUTO_INCREMENT PRIMARY KEY,
    Bezeichnung VARCHAR(100) NOT NULL
);

CREATE TABLE IF NOT EXISTS Stellenangebot (
    Id INT AUTO_INCREMENT PRIMARY KEY,
    Firma_Id INT NOT NULL,
    Stellenart_Id INT NOT NULL,
    Einstelldatum DATE NOT NULL,
    PDF_Id INT NOT NULL,
    Deaktiviert DATE NULL,
    FOREIGN KEY (Stellenart_Id) REFERENCES Stellenart(Id)
);

CREATE TABLE IF NOT EXISTS Stellenangebot_Abschluss (
    Stellenangebot_Id INT NOT NULL,
    Abschluss_Id INT NOT NULL,
    PRIMARY KEY (Stellenangebot_Id, Abschluss_Id)
);

CREATE TABLE IF NOT EXISTS Stellenangebot_Taetigkeitsfeld (
    Stellenangebot_Id INT NOT NULL,
    Taetigkeitsfeld_Id INT NOT NULL,
    PRIMARY KEY (Stellenangebot_Id, Taetigkeitsfeld_Id)
);

CREATE TABLE IF NOT EXISTS Schluesselwort (
    Id INT AUTO_INCREMENT PRIMARY KEY,
    Wort VARCHAR(100) NOT NULL
);

CREATE TABLE IF NOT EXISTS Stellenangebot_Schluesselwort (
    Stellenangebot_Id INT NOT NULL,
    Schluesselwort_Id INT NOT NULL,
    PRIMARY KEY (Stellenangebot_Id, Schluesselwort_Id),
    FOREIGN KEY (Schluesselwort_Id) REFERENCES Schluesselwort(Id) ON DELETE CASCADE
);

CREATE TABLE IF NOT EXISTS Benutzer (
    Id INT AUTO_INCREMENT PRIMARY KEY,
    Winuser VARCHAR(100) NOT NULL
);

CREATE TABLE IF NOT EXISTS Benutzer_Stellenangebot (
    Benutzer_Id INT NOT NULL,
    Stellenangobt_Id INT NOT NULL,
    Status_Id INT NOT NULL,
    PRIMARY KEY (Benutzer_Id, Stellenangobt_Id),
    FOREIGN KEY (Benutzer_Id) REFERENCES Benutzer(Id),
    FOREIGN KEY (Stellenangobt_Id) REFERENCES Stellenangebot(Id),
    FOREIGN KEY (Status_Id) REFERENCES Status(Id)
);

INSERT IGNORE INTO Stellenart(Id, Bezeichnung) VALUES (1, 'Ausbildung'), (2, 'Praktikum'), (3, 'Festanstellung');
INSERT IGNORE INTO Status(Id, Bezeichnung) VALUES (1, 'Interessiert'), (2, 'Beworben'), (3, 'Abgelehnt');
