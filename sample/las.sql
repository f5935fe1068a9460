-- Przykładowa baza SILP (zamiast las.mdb) dla PostgreSQL: schemat tabel używanych przez program
-- i mały las: obręb 01-23-1, oddziały 1 i 2, po trzy wydzielenia (8, 8, 8, 10, 6, 8 ha).
-- Wczytanie ponownie odtwarza stan początkowy.
SET client_encoding = 'UTF8';
SET client_min_messages = warning;

-- MID z Access
CREATE OR REPLACE FUNCTION mid(s text, start int, len int) RETURNS text
    LANGUAGE sql IMMUTABLE AS $$ SELECT substr(s, start, len) $$;

DROP TABLE IF EXISTS f_arodes, f_compartment, f_subarea, f_arod_storey, f_storey_species, f_arod_goal,
    f_parcel_land_use, f_arod_land_use, f_cutting_conf, f_cutting_condition, f_cut_assign, f_cut_assign_gtd,
    f_measure, f_arod_cue, f_arod_stand_pec, g_subarea, temp_arod_cue, fx_arod_cue;

-- Kody porównywane z literałami dopełnionymi spacjami ('ODDZ     ') są CHAR(9).
CREATE TABLE f_arodes (arodes_int_num integer PRIMARY KEY, arodes_typ_cd char(9), adress_forest varchar(50),
    temp_adress_forest varchar(50), temp_act_adress boolean);
CREATE TABLE f_compartment (arodes_int_num integer, forest_belt integer);
CREATE TABLE f_subarea (arodes_int_num integer, sub_area double precision, site_type_cd varchar(10),
    moistury_cd varchar(10), area_type_cd varchar(10), stand_struct_cd varchar(10), silviculture_cd varchar(10),
    forest_func_cd varchar(10), rotation_age integer, adrod_cutting_age integer, reconstr_period integer);
CREATE TABLE f_arod_storey (arodes_int_num integer, storey_cd varchar(10), storey_rank_order integer,
    standdensity_index varchar(10));
CREATE TABLE f_storey_species (arodes_int_num integer, storey_cd varchar(10), species_cd varchar(10),
    species_rank_order integer, species_age integer, part_cd varchar(10), volume_begining double precision);
CREATE TABLE f_arod_goal (arodes_int_num integer, goal_type_fl char(1), goal_rank_order integer, species_cd varchar(10));
CREATE TABLE f_parcel_land_use (parcel_int_num integer, shape_nr integer, soil_quality_cd varchar(10));
CREATE TABLE f_arod_land_use (arodes_int_num integer, parcel_int_num integer, shape_nr integer);
CREATE TABLE f_cutting_conf (arodes_int_num integer, nabor_gz char(1), nabor_gpz char(1), nabor_gp char(1),
    nabor_o char(1), nabor_gr char(1), pow_zast double precision, proc_popr integer, agro integer, piel integer,
    cw integer, wyzn_status_gz char(1), wyzn_status_gpz char(1), wyzn_status_gp char(1), wyzn_status_go char(1));
CREATE TABLE f_cutting_condition (arodes_int_num integer, measure_cd char(9), max_width integer,
    max_area double precision, max_width_o integer, max_area_o double precision);
CREATE TABLE f_cut_assign (arodes_int_num integer, gtd_int_num integer, site_type_cd varchar(10),
    moistury_cd varchar(10), measure_cd_first char(9), measure_cd_sec char(9), recut_period_o integer,
    recut_period_g integer, reconstr_period_o integer, reconstr_period_g integer, cut_intensiv integer);
CREATE TABLE f_cut_assign_gtd (gtd_int_num integer, rank_order integer, species_cd varchar(10));
CREATE TABLE f_measure (measure_cd char(9) PRIMARY KEY, measure_nr varchar(10));
CREATE TABLE f_arod_cue (arodes_int_num integer, measure_cd char(9), site_nr integer, cutting_area double precision,
    urgency boolean, large_timber_perc integer, cue_rank_order integer);
CREATE TABLE f_arod_stand_pec (arodes_int_num integer, forest_pec_cd varchar(10));
CREATE TABLE g_subarea (arodes_int_num integer, subarea_geom text);

-- Adres: RR-NN-O-LL-CCCCCC-WWWW-SS (7. znak = obręb, 18 pierwszych = oddział)
INSERT INTO f_arodes VALUES
 (1,  'OBRĘB',   '01-23-1', '01-23-1', false),
 (10, 'ODDZ',    '01-23-1-01-1     -    -00', '01-23-1-01-1     -    -00', true),
 (20, 'ODDZ',    '01-23-1-01-2     -    -00', '01-23-1-01-2     -    -00', true),
 (11, 'WYDZIEL', '01-23-1-01-1     -a   -00', '01-23-1-01-1     -a   -00', true),
 (12, 'WYDZIEL', '01-23-1-01-1     -b   -00', '01-23-1-01-1     -b   -00', true),
 (13, 'WYDZIEL', '01-23-1-01-1     -c   -00', '01-23-1-01-1     -c   -00', true),
 (21, 'WYDZIEL', '01-23-1-01-2     -a   -00', '01-23-1-01-2     -a   -00', true),
 (22, 'WYDZIEL', '01-23-1-01-2     -b   -00', '01-23-1-01-2     -b   -00', true),
 (23, 'WYDZIEL', '01-23-1-01-2     -c   -00', '01-23-1-01-2     -c   -00', true);

INSERT INTO f_compartment VALUES (10, 1), (20, 1);

-- Stan rębności wg ComputeCuttingDesginer (konfiguracja obrębu niżej):
-- 11 GZ 95/100 lat -> rezerwowy (IA); 12 GP 75/100 -> potencjalny (IIIA z tabeli);
-- 13 GZ KO z wykonaną IVD -> obligatoryjny; 21 GZ 92/100 z wykonaną IIIA -> potencjalny;
-- 22 GZ 45/100 -> bez stanu; 23 O, OCHR, WYŻYW 125/120 -> obligatoryjny (IIA, wartości _O).
INSERT INTO f_subarea VALUES
 (11, 8.0,  'BMśw', 'ŚW', 'D-STAN', 'JDRZEW', 'GZ', 'GOSP', 100, NULL, NULL),
 (12, 8.0,  'LMśw', 'ŚW', 'D-STAN', 'JDRZEW', 'GP', 'GOSP', 100, NULL, NULL),
 (13, 8.0,  'BMśw', 'ŚW', 'D-STAN', 'KO',     'GZ', 'GOSP', 100, NULL, 20),
 (21, 10.0, 'BMśw', 'ŚW', 'D-STAN', 'JDRZEW', 'GZ', 'GOSP', 100, NULL, 10),
 (22, 6.0,  'BMśw', 'ŚW', 'D-STAN', 'JDRZEW', 'GZ', 'GOSP', 100, NULL, NULL),
 (23, 8.0,  'Bśw',  'ŚW', 'D-STAN', 'JDRZEW', 'O',  'OCHR', 120, NULL, NULL);

INSERT INTO f_arod_storey VALUES
 (11, 'DRZEW', 1, '0.9'), (12, 'DRZEW', 1, '1.0'), (13, 'DRZEW', 1, '0.5'), (13, 'PODR', 2, '0.7'),
 (21, 'DRZEW', 1, '0.8'), (22, 'DRZEW', 1, '1.0'), (23, 'DRZEW', 1, '0.9');

INSERT INTO f_storey_species VALUES
 (11, 'DRZEW', 'SO',  1, 95,  '8',  280.0), (11, 'DRZEW', 'BRZ', 2, 95, '2', 40.0),
 (12, 'DRZEW', 'SO',  1, 75,  '10', 250.0),
 (13, 'DRZEW', 'SO',  1, 105, '10', 180.0), (13, 'PODR', 'BK', 1, 15, '10', 20.0),
 (21, 'DRZEW', 'SO',  1, 92,  '9',  300.0), (21, 'DRZEW', 'DB', 2, 92, '1', 20.0),
 (22, 'DRZEW', 'SO',  1, 45,  '10', 150.0),
 (23, 'DRZEW', 'SO',  1, 125, '10', 320.0);

INSERT INTO f_arod_goal VALUES
 (11, 'D', 1, 'SO'), (12, 'D', 1, 'DB'), (13, 'D', 1, 'SO'), (21, 'D', 1, 'SO'), (22, 'D', 1, 'SO'), (23, 'D', 1, 'SO');

INSERT INTO f_parcel_land_use VALUES (1001, 1, 'IVa'), (1001, 2, 'IVb'), (1001, 3, 'V'),
 (1002, 1, 'IVa'), (1002, 2, 'V'), (1002, 3, 'VI');
INSERT INTO f_arod_land_use VALUES (11, 1001, 1), (12, 1001, 2), (13, 1001, 3), (21, 1002, 1), (22, 1002, 2), (23, 1002, 3);

INSERT INTO f_arod_stand_pec VALUES (23, 'WYŻYW');

-- Konfiguracja rębni obrębu: nabór GZ i GPZ, minimalny stan P (rębny), dla GP S (bliskorębny starszy)
INSERT INTO f_cutting_conf VALUES (1, 'T', 'T', 'N', 'N', 'N', 0.5, 10, 1, 1, 1, 'P', 'P', 'S', 'P');

INSERT INTO f_cut_assign_gtd VALUES (1, 1, 'SO'), (2, 1, 'DB');
INSERT INTO f_cut_assign VALUES
 (1, 1, 'BMśw', 'ŚW', 'IA',   NULL,   10, 10, 5,  5,  100),
 (1, 2, 'LMśw', 'ŚW', 'IIIA', 'IIIB', 20, 10, 30, 20, 30),
 (1, 1, 'Bśw',  'ŚW', 'IIA',  NULL,   15, 10, 20, 10, 50);

INSERT INTO f_cutting_condition VALUES
 (1, 'IA', 90, 4.0, 50, 2.0), (1, 'IIA', 90, 4.0, 50, 2.0), (1, 'IIIA', 100, 6.0, 60, 4.0), (1, 'IVD', 150, 8.0, 100, 5.0);

INSERT INTO f_measure VALUES
 ('IA', '3111'), ('IB', '3112'), ('IC', '3113'), ('ID', '3114'), ('IIA', '3121'), ('IIB', '3122'), ('IIC', '3123'),
 ('IID', '3124'), ('IIIA', '3131'), ('IIIB', '3132'), ('IVA', '3141'), ('IVB', '3142'), ('IVC', '3143'),
 ('IVD', '3144'), ('V', '3150'), ('BRAK WSK', '9999');

INSERT INTO f_arod_cue VALUES (13, 'IVD', 1, 8.0, false, 30, 1), (21, 'IIIA', 1, 10.0, false, 50, 1);

-- Granice wydzieleń (metry, pierścienie zgodnie z ruchem wskazówek zegara), jak o_podst.shp
INSERT INTO g_subarea VALUES
 (11, 'MULTIPOLYGON (((500000 600000,500000 600400,500200 600400,500200 600000,500000 600000)))'),
 (12, 'MULTIPOLYGON (((500200 600000,500200 600400,500400 600400,500400 600000,500200 600000)))'),
 (13, 'MULTIPOLYGON (((500400 600000,500400 600400,500600 600400,500600 600000,500400 600000)))'),
 (21, 'MULTIPOLYGON (((500600 600000,500600 600400,500850 600400,500850 600000,500600 600000)))'),
 (22, 'MULTIPOLYGON (((500850 600000,500850 600400,501000 600400,501000 600000,500850 600000)))'),
 (23, 'MULTIPOLYGON (((501000 600000,501000 600400,501200 600400,501200 600000,501000 600000)))');
